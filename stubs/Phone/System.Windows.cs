// Stand-in for the phone's System.Windows.dll (Silverlight for Windows Phone 7.1): the
// application object, the element base classes and the small types that the app and its views
// use. Nothing is laid out or drawn: the screen is text (PhoneStandIn.PhoneHost).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Windows.Resources;
using PhoneStandIn;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            ApplicationLifetimeObjects = new List<object>();
            Host = new SilverlightHost();
        }

        public ResourceDictionary Resources { get; private set; }

        public IList ApplicationLifetimeObjects { get; private set; }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Reads a content file of the app package, or gives null when there is none.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = PhoneHost.ContentPath(uriResource);
            if (!File.Exists(path))
            {
                return null;
            }
            return new StreamResourceInfo(File.OpenRead(path));
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        internal bool OnUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            if (UnhandledException != null)
            {
                UnhandledException(this, args);
            }
            return args.Handled;
        }
    }

    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        /// <summary>
        /// The value is only stored: no counter is shown. On the phone, setting it to true draws
        /// the frame-rate counter over the app.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex)
        {
            ExceptionObject = ex;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// A missing key gives null, as on the phone.
    /// </summary>
    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    /// <summary>
    /// Prints its caption and text and reads the user's answer line: ok or cancel.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return PhoneHost.Current.Ask(caption, messageBoxText, button);
        }
    }

    public enum Visibility { Visible, Collapsed }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum TextWrapping { NoWrap, Wrap }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement
    {
        private Visibility visibility;

        public UIElement()
        {
            Opacity = 1;
        }

        public Visibility Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                OnChanged("Visibility");
            }
        }

        public double Opacity { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonUp;

        /// <summary>
        /// Raised with a property's name when it changes, for the bindings that read or write it.
        /// </summary>
        internal event Action<string> Changed;

        internal void OnChanged(string propertyName)
        {
            if (Changed != null)
            {
                Changed(propertyName);
            }
        }

        // The text screen (PhoneStandIn.PhoneHost): what this element shows, what a tap on it reads
        // and does, and the elements inside it in tree order.

        internal virtual string ScreenText { get { return null; } }

        internal virtual string TapText { get { return MouseLeftButtonUp != null ? ScreenText : null; } }

        internal virtual void Tap()
        {
            MouseLeftButtonUp(this, new MouseButtonEventArgs());
        }

        internal virtual IEnumerable<UIElement> LogicalChildren { get { yield break; } }

        /// <summary>
        /// A list's numbered entries, among its logical children; null for other elements.
        /// </summary>
        internal virtual IList<UIElement> Entries { get { return null; } }

        internal virtual void SelectEntry(int index)
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        private FrameworkElement parent;

        public FrameworkElement()
        {
            Resources = new ResourceDictionary();
            Width = double.NaN;
            Height = double.NaN;
            MaxHeight = double.PositiveInfinity;
        }

        public ResourceDictionary Resources { get; private set; }

        public Thickness Margin { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double MaxHeight { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public FrameworkElement Parent
        {
            get { return parent; }
            internal set
            {
                parent = value;
                if (!hasDataContext)
                {
                    RefreshBindings();
                }
            }
        }

        /// <summary>
        /// Inherited from the parent until set here.
        /// </summary>
        public object DataContext
        {
            get { return hasDataContext ? dataContext : (parent != null ? parent.DataContext : null); }
            set
            {
                dataContext = value;
                hasDataContext = true;
                RefreshBindings();
            }
        }

        public event RoutedEventHandler Loaded;

        internal void OnLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// The x:Name entries of the XAML file whose root this element is.
        /// </summary>
        internal Dictionary<string, object> NameScope { get; set; }

        internal List<BindingExpression> Bindings = new List<BindingExpression>();

        public object FindName(string name)
        {
            object found;
            if (NameScope != null && NameScope.TryGetValue(name, out found))
            {
                return found;
            }
            return parent != null ? parent.FindName(name) : null;
        }

        /// <summary>
        /// Evaluates the bindings here and below again, down to the elements that hold their own
        /// DataContext.
        /// </summary>
        private void RefreshBindings()
        {
            foreach (BindingExpression binding in Bindings)
            {
                binding.Refresh();
            }
            foreach (UIElement child in LogicalChildren)
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null && !element.hasDataContext)
                {
                    element.RefreshBindings();
                }
            }
        }
    }

    /// <summary>
    /// Made anew for each item of a list, its DataContext the item.
    /// </summary>
    public class DataTemplate
    {
        /// <summary>
        /// This is a settable function rather than the method of the phone's DataTemplate, which
        /// returns a DependencyObject. A call reads the same in both: template.LoadContent().
        /// </summary>
        internal Func<FrameworkElement> LoadContent { get; set; }
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

// Named only by the app's using lines.
namespace System.Windows.Ink { internal class InkNamespace { } }
namespace System.Windows.Media.Animation { internal class AnimationNamespace { } }
namespace System.Windows.Documents { internal class DocumentsNamespace { } }
namespace System.Windows.Shapes { internal class ShapesNamespace { } }

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs
    {
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }

    public enum BindingMode { OneWay, OneTime, TwoWay }

    public class Binding
    {
        public string Path { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public BindingMode Mode { get; set; }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }
    }
}
