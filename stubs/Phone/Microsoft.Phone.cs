// Stand-in for the phone's Microsoft.Phone.dll (pages, the frame that navigates between them,
// the application service and the tasks) and for the navigation types of its System.Windows.dll.
// Navigation runs as on the phone: later, on the UI thread, and pages left behind stay alive on
// the back stack.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using PhoneStandIn;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; private set; }

        public Uri Uri { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class JournalEntry
    {
        internal JournalEntry(Uri source, PhoneApplicationPage page)
        {
            Source = source;
            Page = page;
        }

        public Uri Source { get; private set; }

        internal PhoneApplicationPage Page { get; private set; }
    }

    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack { get { return frame.CanGoBack; } }

        public IEnumerable<JournalEntry> BackStack { get { return frame.BackStack; } }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }

        public JournalEntry RemoveBackEntry()
        {
            return frame.RemoveBackEntry();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void BackKeyPress(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }
    }

    public class PhoneApplicationFrame : FrameworkElement
    {
        // The newest entry last.
        private readonly List<JournalEntry> backStack = new List<JournalEntry>();
        private Uri currentSource;

        public PhoneApplicationPage Content { get; private set; }

        public bool CanGoBack { get { return backStack.Count > 0; } }

        public IEnumerable<JournalEntry> BackStack { get { return Enumerable.Reverse(backStack).ToList(); } }

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>
        /// Makes the page of that XAML's x:Class; a page that can't be made raises
        /// NavigationFailed, and fails the app unless that is handled.
        /// </summary>
        public bool Navigate(Uri source)
        {
            PhoneHost.Current.Post(() =>
            {
                PhoneApplicationPage page;
                try
                {
                    page = XamlLoader.CreatePage(source);
                }
                catch (Exception exception)
                {
                    var args = new NavigationFailedEventArgs(source, exception);
                    if (NavigationFailed != null)
                    {
                        NavigationFailed(this, args);
                    }
                    if (!args.Handled)
                    {
                        throw;
                    }
                    return;
                }
                if (Content != null)
                {
                    backStack.Add(new JournalEntry(currentSource, Content));
                }
                Show(page, source);
            });
            return true;
        }

        public void GoBack()
        {
            PhoneHost.Current.Post(() =>
            {
                JournalEntry entry = RemoveBackEntry();
                Show(entry.Page, entry.Source);
            });
        }

        public JournalEntry RemoveBackEntry()
        {
            JournalEntry entry = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return entry;
        }

        /// <summary>
        /// Shows the current page again, as when a chooser returns to it.
        /// </summary>
        internal void Return()
        {
            Show(Content, currentSource);
        }

        /// <summary>
        /// Only the page being shown hears of the navigation. In this stub, the page being left
        /// gets neither OnNavigatingFrom nor OnNavigatedFrom, unlike the phone, which calls both on
        /// it.
        /// </summary>
        private void Show(PhoneApplicationPage page, Uri source)
        {
            Content = page;
            currentSource = source;
            page.NavigationService = new NavigationService(this);
            var args = new NavigationEventArgs(page, source);
            page.NavigatedTo(args);
            if (Navigated != null)
            {
                Navigated(this, args);
            }
            page.OnLoaded();
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The host raises Launching at the start and Closing when the app ends; the app is never sent
    /// to the background here, so Activated and Deactivated are not raised.
    /// </summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        /// <summary>
        /// Setting this has no effect in this stub, unlike the phone, where Disabled keeps the
        /// screen from locking while the user is idle.
        /// </summary>
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void OnLaunching()
        {
            if (Launching != null)
            {
                Launching(this, new LaunchingEventArgs());
            }
        }

        internal void OnClosing()
        {
            if (Closing != null)
            {
                Closing(this, new ClosingEventArgs());
            }
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    /// <summary>
    /// Prints the page it opens.
    /// </summary>
    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            PhoneHost.Current.Write("WebBrowserTask: " + Uri);
        }
    }

    /// <summary>
    /// Prints the mail it opens.
    /// </summary>
    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Show stores the Body but does not print it in this stub, unlike the phone, whose compose
        /// screen opens with the body already in the new mail.
        /// </summary>
        public string Body { get; set; }

        public void Show()
        {
            PhoneHost.Current.Write("EmailComposeTask: to " + To + ", subject " + Subject);
        }
    }

    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; set; }
    }

    /// <summary>
    /// Asks the user for the path of a picture (an empty line cancels), reports it, then returns
    /// to the page, which is navigated to again.
    /// </summary>
    public class PhotoChooserTask
    {
        /// <summary>
        /// This stub ignores it, unlike the phone, whose chooser then also offers a button to take
        /// a new picture with the camera.
        /// </summary>
        public bool ShowCamera { get; set; }

        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            PhoneHost.Current.Post(() =>
            {
                PhoneHost.Current.Write("PhotoChooserTask: the path of a picture?");
                string path = PhoneHost.Current.ReadLine();
                var result = new PhotoResult { TaskResult = TaskResult.Cancel };
                if (!string.IsNullOrEmpty(path))
                {
                    result = new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = File.OpenRead(path) };
                }
                if (Completed != null)
                {
                    Completed(this, result);
                }
                PhoneHost.Current.Frame.Return();
            });
        }
    }
}
