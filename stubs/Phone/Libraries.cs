// Small working replacements for the outside libraries that the app uses and that no package
// serves here: the phone toolkit's controls, Coding4Fun's prompt and round button, Prism's
// DelegateCommand and a bindable application bar. Only the members that the app's code and
// views use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using PhoneStandIn;

namespace Microsoft.Phone.Controls
{
    public class PerformanceProgressBar : ProgressBar
    {
    }

    public class HubTile : Control
    {
        public string Title { get; set; }

        public ImageSource Source { get; set; }

        internal override string ScreenText { get { return Title; } }
    }

    /// <summary>
    /// Shows its header and content; a tap on the header switches it.
    /// </summary>
    public class ToggleSwitch : ContentControl
    {
        private bool? isChecked = false;

        public object Header { get; set; }

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnChanged("IsChecked");
            }
        }

        internal override string ScreenText { get { return Header + ": " + ContentText; } }

        internal override string TapText { get { return Header as string; } }

        internal override void Tap()
        {
            IsChecked = isChecked != true;
        }
    }

    public class LongListSelectorItem
    {
        public LongListSelectorItem(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }

    /// <summary>
    /// A grouped list, its items the groups: each group that holds items shows its header, then
    /// its items, which are the entries. A selection is reported as a LongListSelectorItem around
    /// the entry.
    /// </summary>
    public class LongListSelector : ItemsControl
    {
        private readonly List<UIElement> children = new List<UIElement>();
        private readonly List<UIElement> entries = new List<UIElement>();
        private readonly List<object> entryItems = new List<object>();
        private object selectedItem;

        public DataTemplate GroupHeaderTemplate { get; set; }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                object removed = selectedItem;
                selectedItem = value;
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new SelectionChangedEventArgs(
                        removed == null ? new object[0] : new[] { new LongListSelectorItem(removed) },
                        value == null ? new object[0] : new[] { new LongListSelectorItem(value) }));
                }
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        internal override void Generate()
        {
            children.Clear();
            entries.Clear();
            entryItems.Clear();
            foreach (IEnumerable group in Items)
            {
                if (!group.Cast<object>().Any())
                {
                    continue;
                }
                children.Add(Show(group, GroupHeaderTemplate));
                foreach (object item in group)
                {
                    UIElement entry = Show(item, ItemTemplate);
                    children.Add(entry);
                    entries.Add(entry);
                    entryItems.Add(item);
                }
            }
        }

        internal override IEnumerable<UIElement> LogicalChildren { get { return children; } }

        internal override IList<UIElement> Entries { get { return entries; } }

        internal override void SelectEntry(int index)
        {
            SelectedItem = entryItems[index];
        }
    }
}

namespace Coding4Fun.Phone.Controls
{
    public enum PopUpResult { Cancelled, NoResponse, UserDismissed, Ok }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
    }

    /// <summary>
    /// A popup over the page with a title and a body of the app's own; it is shown after the page
    /// on the screen, and taps reach it first.
    /// </summary>
    [ContentProperty("Body")]
    public class CustomPrompt : ContentControl
    {
        public string Title { get; set; }

        // The prompt that shows each body: an element shows in one place only, until that prompt
        // lets it go.
        private static readonly ConditionalWeakTable<object, CustomPrompt> Presenters = new ConditionalWeakTable<object, CustomPrompt>();

        public object Body
        {
            get { return Content; }
            set
            {
                CustomPrompt presenter;
                if (Content != null && Presenters.TryGetValue(Content, out presenter) && presenter == this)
                {
                    Presenters.Remove(Content);
                }
                Content = value;
            }
        }

        public bool IsOkVisible { get; set; }

        public bool IsCancelVisible { get; set; }

        public void Show()
        {
            CustomPrompt presenter;
            if (Body is UIElement)
            {
                if (Presenters.TryGetValue(Body, out presenter) && presenter != this)
                {
                    throw new InvalidOperationException("Element is already the child of another element.");
                }
                Presenters.AddOrUpdate(Body, this);
            }
            PhoneHost.Current.Popups.Add(this);
        }

        public void Hide()
        {
            PhoneHost.Current.Popups.Remove(this);
        }

        public void OnCompleted(PopUpEventArgs<string, PopUpResult> result)
        {
            Hide();
        }

        internal override string ScreenText { get { return "--- " + Title + " ---"; } }
    }

    public class RoundButton : Button
    {
    }
}

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            this.executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            executeMethod();
        }
    }
}

namespace BindableAppBar
{
    /// <summary>
    /// The page's application bar; its buttons are shown on the last line of the screen.
    /// </summary>
    public class BindableApplicationBar : Panel
    {
    }

    /// <summary>
    /// A button of the application bar: its Text is its content.
    /// </summary>
    public class BindableApplicationBarButton : ButtonBase
    {
        public string Text
        {
            get { return ContentText; }
            set { Content = value; }
        }
    }
}
