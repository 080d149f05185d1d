// Stand-in for the controls of the phone's System.Windows.dll that the app's code and views
// use. Each one keeps its values and raises its events; what it shows is its line on the text
// screen (PhoneStandIn.PhoneHost).
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            // An element that already has a parent is simply given this panel as its new parent;
            // Silverlight throws InvalidOperationException when an element that is already the
            // child of another element is added.
            base.InsertItem(index, item);
            ((FrameworkElement)item).Parent = owner;
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        internal override IEnumerable<UIElement> LogicalChildren { get { return Children; } }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Grid : Panel
    {
    }

    public class Control : FrameworkElement
    {
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                FrameworkElement element = value as FrameworkElement;
                if (element != null)
                {
                    element.Parent = this;
                }
            }
        }

        internal string ContentText { get { return content is UIElement || content == null ? null : content.ToString(); } }

        internal override IEnumerable<UIElement> LogicalChildren
        {
            get
            {
                if (content is UIElement)
                {
                    yield return (UIElement)content;
                }
            }
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                content = value;
                ((FrameworkElement)value).Parent = this;
            }
        }

        internal override IEnumerable<UIElement> LogicalChildren
        {
            get
            {
                if (content != null)
                {
                    yield return content;
                }
            }
        }
    }

    /// <summary>
    /// A tap runs the Click handlers, then the command.
    /// </summary>
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        public ICommand Command { get; set; }

        internal override string ScreenText { get { return "[" + ContentText + "]"; } }

        internal override string TapText { get { return ContentText; } }

        internal override void Tap()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs());
            }
            // The command always gets null as its parameter; on the phone, ButtonBase passes its
            // CommandParameter to CanExecute and Execute.
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ButtonBase
    {
        private bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnChanged("IsChecked");
            }
        }

        internal override string ScreenText { get { return (isChecked == true ? "[x] " : "[ ] ") + ContentText; } }

        internal override void Tap()
        {
            IsChecked = isChecked != true;
            base.Tap();
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }

        public TextWrapping TextWrapping { get; set; }

        internal override string ScreenText { get { return Text; } }
    }

    public class TextBox : Control
    {
        private string text = "";

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnChanged("Text");
            }
        }

        internal override string ScreenText { get { return "text box: " + text; } }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }

        public Stretch Stretch { get; set; }

        internal override string ScreenText
        {
            get
            {
                BitmapSource bitmap = Source as BitmapSource;
                return bitmap == null ? "image" : "image " + bitmap.PixelWidth + "x" + bitmap.PixelHeight;
            }
        }
    }

    public class RangeBase : Control
    {
        private double value;

        public RangeBase()
        {
            Maximum = 1;
            LargeChange = 1;
        }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double LargeChange { get; set; }

        public double Value
        {
            get { return value; }
            set
            {
                // Any value is stored as given. Silverlight's RangeBase coerces Value into the
                // range from Minimum to Maximum.
                this.value = value;
                OnChanged("Value");
            }
        }
    }

    /// <summary>
    /// Shows its value; a tap moves it up by LargeChange, at most to Maximum, as a tap on the
    /// track beside the thumb does.
    /// </summary>
    public class Slider : RangeBase
    {
        internal override string ScreenText { get { return "slider " + Math.Round(Value); } }

        internal override string TapText { get { return ScreenText; } }

        internal override void Tap()
        {
            Value = Math.Min(Maximum, Value + LargeChange);
        }
    }

    public class ProgressBar : RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }

    public class ItemCollection : Collection<object>
    {
        private readonly ItemsControl owner;
        private bool filling;

        internal ItemCollection(ItemsControl owner)
        {
            this.owner = owner;
        }

        internal void Fill(IEnumerable items)
        {
            filling = true;
            Clear();
            foreach (object item in items)
            {
                Add(item);
            }
            filling = false;
        }

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            if (!filling)
            {
                owner.Generate();
            }
        }
    }

    /// <summary>
    /// Its entries are the items given in XAML, or those of ItemsSource, each shown through
    /// ItemTemplate; a change of the source collection shows the entries anew.
    /// </summary>
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        private readonly List<UIElement> containers = new List<UIElement>();
        private IEnumerable itemsSource;
        private DataTemplate itemTemplate;

        public ItemsControl()
        {
            Items = new ItemCollection(this);
        }

        public ItemCollection Items { get; private set; }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                Generate();
            }
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                // Items is refilled from the new source and stays writable. Silverlight instead
                // throws InvalidOperationException when ItemsSource is set while Items is not
                // empty, and when Items is changed while ItemsSource is in use.
                if (itemsSource is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)itemsSource).CollectionChanged -= OnSourceChanged;
                }
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)itemsSource).CollectionChanged += OnSourceChanged;
                }
                OnSourceChanged(null, null);
            }
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Items.Fill(itemsSource ?? new object[0]);
            Generate();
        }

        internal virtual void Generate()
        {
            containers.Clear();
            foreach (object item in Items)
            {
                containers.Add(Show(item, itemTemplate));
            }
        }

        /// <summary>
        /// An element item shows itself; another one through the template, or as its text.
        /// </summary>
        internal UIElement Show(object item, DataTemplate template)
        {
            FrameworkElement container = item as FrameworkElement;
            if (container == null)
            {
                container = template != null ? template.LoadContent() : new TextBlock { Text = item.ToString() };
                container.DataContext = item;
            }
            container.Parent = this;
            return container;
        }

        internal override IEnumerable<UIElement> LogicalChildren { get { return containers; } }

        internal override IList<UIElement> Entries { get { return containers; } }
    }

    public class ListBox : ItemsControl
    {
        private int selectedIndex = -1;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex)
                {
                    return;
                }
                object removed = SelectedItem;
                selectedIndex = value;
                object added = SelectedItem;
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new SelectionChangedEventArgs(removed == null ? new object[0] : new[] { removed }, added == null ? new object[0] : new[] { added }));
                }
            }
        }

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null; }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        internal override void Generate()
        {
            // Every rebuild drops the selection without raising SelectionChanged, including a
            // rebuild from a new ItemTemplate or from any change of the source. On the phone, a
            // new template keeps the selection, and removing the selected item raises
            // SelectionChanged.
            selectedIndex = -1;
            base.Generate();
        }

        internal override void SelectEntry(int index)
        {
            SelectedIndex = index;
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }

        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
