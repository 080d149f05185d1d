// Part of the phone stand-in: the host, which plays the phone's part for the app. It runs the
// app on one UI thread, starts and ends it, shows its screen as text and reads the user's
// actions, one a line (README.md).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using BindableAppBar;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneStandIn
{
    public class PhoneHost
    {
        private readonly TextReader input;
        private readonly TextWriter output;
        private UiThread ui;
        private Exception failure;

        public PhoneHost(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
            Popups = new List<CustomPrompt>();
            PendingLimit = TimeSpan.FromSeconds(30);
        }

        internal static PhoneHost Current { get; private set; }

        internal PhoneApplicationFrame Frame { get; private set; }

        /// <summary>
        /// The open popups, the newest last.
        /// </summary>
        internal List<CustomPrompt> Popups { get; private set; }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// How long the next action waits for the app's pending work, such as a download.
        /// </summary>
        public TimeSpan PendingLimit { get; set; }

        /// <summary>
        /// The folder of the app package's content files.
        /// </summary>
        internal static string ContentPath(Uri uri)
        {
            string folder = Path.GetDirectoryName(Application.Current.GetType().Assembly.Location);
            return Path.Combine(folder, uri.OriginalString.TrimStart('/'));
        }

        /// <summary>
        /// Creates the app on the UI thread, raises Launching and navigates to the start page.
        /// </summary>
        public void Start(Func<Application> createApp, string startPage)
        {
            Current = this;
            IsolatedStorageSettings.Reset();
            Popups.Clear();
            ui = new UiThread(OnFailure);
            IsRunning = true;
            Invoke(() =>
            {
                Application app = createApp();
                Frame = (PhoneApplicationFrame)app.GetType().GetProperty("RootFrame").GetValue(app);
                PhoneApplicationService.Current.OnLaunching();
                Frame.Navigate(new Uri(startPage, UriKind.Relative));
            });
        }

        /// <summary>
        /// Runs the action on the UI thread, then waits until the app is idle.
        /// </summary>
        public void Invoke(Action action)
        {
            Post(action);
            ui.WaitIdle(PendingLimit);
            Exception reported = failure;
            failure = null;
            if (reported != null)
            {
                ExceptionDispatchInfo.Capture(reported).Throw();
            }
        }

        /// <summary>
        /// One user action: tap TEXT, select N, type TEXT, back or quit. One that finds nothing
        /// to act on throws an ActionException.
        /// </summary>
        public void Act(string line)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1);
            Invoke(() =>
            {
                switch (verb)
                {
                    case "tap":
                        Tap(argument);
                        break;
                    case "select":
                        Select(int.Parse(argument));
                        break;
                    case "type":
                        Type(argument);
                        break;
                    case "back":
                        Back();
                        break;
                    case "quit":
                        Quit();
                        break;
                    default:
                        throw new ActionException("Unknown action: " + line);
                }
            });
        }

        /// <summary>
        /// The example start's loop: the screen after every action, until quit or the end of the
        /// input, which quits.
        /// </summary>
        public void Run()
        {
            output.Write(Screen());
            string line;
            while (IsRunning && (line = input.ReadLine()) != null)
            {
                try
                {
                    Act(line);
                }
                catch (ActionException e)
                {
                    output.WriteLine(e.Message);
                }
                if (IsRunning)
                {
                    output.Write(Screen());
                }
            }
            if (IsRunning)
            {
                Act("quit");
            }
        }

        /// <summary>
        /// The page's type name, then what it shows in tree order, its application bar, and the
        /// open popups.
        /// </summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            var appBar = new List<string>();
            screen.AppendLine("=== " + Frame.Content.GetType().Name + " ===");
            Print(Frame.Content, screen, appBar);
            if (appBar.Count > 0)
            {
                screen.AppendLine("app bar: " + string.Join(" | ", appBar));
            }
            foreach (CustomPrompt popup in Popups)
            {
                Print(popup, screen, appBar);
            }
            return screen.ToString();
        }

        private static void Print(UIElement element, StringBuilder screen, List<string> appBar)
        {
            if (element.Visibility == Visibility.Collapsed)
            {
                return;
            }
            if (element is BindableApplicationBarButton)
            {
                appBar.Add(element.TapText);
                return;
            }
            if (!string.IsNullOrEmpty(element.ScreenText))
            {
                screen.AppendLine(element.ScreenText);
            }
            IList<UIElement> entries = element.Entries;
            foreach (UIElement child in element.LogicalChildren)
            {
                int entry = entries == null ? -1 : entries.IndexOf(child);
                if (entry >= 0)
                {
                    screen.AppendLine((entry + 1) + ". " + string.Join(" | ", Texts(child)));
                }
                else
                {
                    Print(child, screen, appBar);
                }
            }
        }

        /// <summary>
        /// The shown texts of the element and of what it holds, in tree order.
        /// </summary>
        private static IEnumerable<string> Texts(UIElement element)
        {
            return Descendants(element).Select(shown => shown.ScreenText).Where(text => !string.IsNullOrEmpty(text));
        }

        /// <summary>
        /// The open popup's elements first, then the page's, in tree order.
        /// </summary>
        private IEnumerable<UIElement> Targets()
        {
            return Enumerable.Reverse(Popups).Concat(new UIElement[] { Frame.Content }).SelectMany(Descendants);
        }

        private static IEnumerable<UIElement> Descendants(UIElement element)
        {
            if (element.Visibility == Visibility.Collapsed)
            {
                return new UIElement[0];
            }
            return new[] { element }.Concat(element.LogicalChildren.SelectMany(Descendants));
        }

        private void Tap(string text)
        {
            foreach (UIElement element in Targets())
            {
                if (element.TapText == text)
                {
                    element.Tap();
                    return;
                }
                IList<UIElement> entries = element.Entries;
                for (int entry = 0; entries != null && entry < entries.Count; entry++)
                {
                    if (Texts(entries[entry]).Contains(text))
                    {
                        element.SelectEntry(entry);
                        return;
                    }
                }
            }
            throw new ActionException("Nothing to tap: " + text);
        }

        private void Select(int number)
        {
            UIElement list = Targets().FirstOrDefault(element => element.Entries != null);
            if (list == null || number < 1 || number > list.Entries.Count)
            {
                throw new ActionException("No entry " + number);
            }
            list.SelectEntry(number - 1);
        }

        private void Type(string text)
        {
            TextBox box = Targets().OfType<TextBox>().FirstOrDefault();
            if (box == null)
            {
                throw new ActionException("No text box");
            }
            box.Text = text;
        }

        /// <summary>
        /// Closes the newest popup; else the page may cancel, or the frame goes back, or on the
        /// first page the app ends.
        /// </summary>
        private void Back()
        {
            if (Popups.Count > 0)
            {
                Popups.RemoveAt(Popups.Count - 1);
                return;
            }
            var args = new CancelEventArgs();
            Frame.Content.BackKeyPress(args);
            if (args.Cancel)
            {
                return;
            }
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
            }
            else
            {
                Quit();
            }
        }

        private void Quit()
        {
            PhoneApplicationService.Current.OnClosing();
            IsRunning = false;
            ui.Stop();
        }

        /// <summary>
        /// An exception on the UI thread that the app does not handle ends it, as on the phone.
        /// </summary>
        private void OnFailure(Exception exception)
        {
            if (!(exception is ActionException) && Application.Current.OnUnhandledException(exception))
            {
                return;
            }
            failure = exception;
            if (!(exception is ActionException))
            {
                IsRunning = false;
                ui.Stop();
            }
        }

        internal void Post(Action action)
        {
            ui.Post(action);
        }

        internal void Write(string text)
        {
            output.WriteLine(text);
        }

        internal string ReadLine()
        {
            return input.ReadLine();
        }

        /// <summary>
        /// A message box: its caption, if any, and text, then the answer line; cancel cancels
        /// where the box offers it.
        /// </summary>
        internal MessageBoxResult Ask(string caption, string text, MessageBoxButton button)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                Write("*** " + caption + " ***");
            }
            Write(text);
            string answer = ReadLine();
            return button == MessageBoxButton.OKCancel && answer != "ok" ? MessageBoxResult.Cancel : MessageBoxResult.OK;
        }
    }

    /// <summary>
    /// A user action that finds nothing to act on; the app goes on.
    /// </summary>
    public class ActionException : Exception
    {
        public ActionException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The phone's storage: a folder, PHONE_ROOT, else phone/ in the working folder.
    /// </summary>
    public static class PhoneStorage
    {
        public static string Root
        {
            get { return Environment.GetEnvironmentVariable("PHONE_ROOT") ?? Path.Combine(Directory.GetCurrentDirectory(), "phone"); }
        }

        /// <summary>
        /// The file of a phone path such as \My Documents\Zune\Content\0800\x.jpg.
        /// </summary>
        public static string PathOf(string phonePath)
        {
            return Path.Combine(Root, phonePath.Replace('\\', '/').TrimStart('/'));
        }
    }

    /// <summary>
    /// The UI thread and its SynchronizationContext: posted work runs on it in order, and it
    /// counts the operations started on it (a WebClient's download, a picture's) until they
    /// complete.
    /// </summary>
    internal class UiThread : SynchronizationContext
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly object gate = new object();
        private readonly Action<Exception> onFailure;
        private int pending;
        private bool busy;
        private bool stopped;
        private DateTime lastWork;

        public UiThread(Action<Exception> onFailure)
        {
            this.onFailure = onFailure;
            new Thread(Loop) { IsBackground = true, Name = "UI" }.Start();
        }

        public void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void OperationStarted()
        {
            lock (gate)
            {
                pending++;
            }
        }

        public override void OperationCompleted()
        {
            lock (gate)
            {
                pending--;
                Monitor.PulseAll(gate);
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public void Stop()
        {
            lock (gate)
            {
                stopped = true;
                queue.Clear();
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Returns when nothing is queued or running and no operation is pending, or when
        /// operations have been pending with nothing to run for longer than the limit.
        /// </summary>
        public void WaitIdle(TimeSpan limit)
        {
            lock (gate)
            {
                while (!stopped && (busy || queue.Count > 0 || (pending > 0 && DateTime.UtcNow - lastWork < limit)))
                {
                    Monitor.Wait(gate, 100);
                }
            }
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (queue.Count == 0 && !stopped)
                    {
                        Monitor.Wait(gate);
                    }
                    if (stopped)
                    {
                        return;
                    }
                    action = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    onFailure(exception);
                }
                lock (gate)
                {
                    busy = false;
                    lastWork = DateTime.UtcNow;
                    Monitor.PulseAll(gate);
                }
            }
        }
    }
}
