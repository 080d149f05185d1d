using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MPAtool2.ViewModel;
using MPAtool2.Localization;
using System.Net;
using Coding4Fun.Phone.Controls;
using System.Reflection;
using Microsoft.Phone.Tasks;
using System.IO;

namespace MPAtool2
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Creates the ViewModel.
        /// </summary>
        private static MainViewModel viewModel = null;

        /// <summary>
        /// Provides easy access to the ViewModel.
        /// </summary>
        /// <returns></returns>
        public static MainViewModel ViewModel
        {
            get
            {
                // Delay loading until first accessed.
                if (viewModel == null)
                    viewModel = new MainViewModel();

                return viewModel;
            }
        }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // The dummy MP3 is copied on every fresh launch because Application_Closing empties
            // isolated storage. Reactivation does not run this, and the file also survives
            // deactivation.
            FileBrowser browser = new FileBrowser();
            browser.CopyMp3DummyToIsolatedStorage();

            // The update check runs on launch only. Returning from the background never repeats
            // it.
            checkForUpdate();
        }

        private void checkForUpdate()
        {
            AppSettings settings = new AppSettings();
            // When the setting is off, no request is made and no prompt can appear.
            if (settings.UpdateSetting)
            {
                WebClient updateChecker = new WebClient();
                Uri updateUrl = new Uri("http://updates.example/MPAupdates.txt");

                updateChecker.OpenReadAsync(updateUrl);
                updateChecker.OpenReadCompleted += (s, e) =>
                {

                    string assemblyName = Assembly.GetExecutingAssembly().FullName;
                    var thisVersionWPart = assemblyName.Split('=')[1];
                    var thisVersion = thisVersionWPart.Split(',')[0];
                    //further transition to MAJOR.MINOR.BUILD
                    string thisVersionFinal = thisVersion.Split('.')[0] + "." + thisVersion.Split('.')[1] + "." + thisVersion.Split('.')[2];

                    try
                    {
                        // Reading e.Result throws when the download failed or was cancelled. That
                        // lands in the catch below instead of reaching the prompt.
                        StreamReader stream = new StreamReader(e.Result);

                        // Only the first line of the response is used, and it is also shown to the
                        // user in front of the prompt text.
                        string webVersion = stream.ReadLine();
                        stream.Close();


                        // This is a plain string comparison, so any first line other than the
                        // local three-part version shows the prompt. A trailing space or a fourth
                        // version part also counts as different.
                        if (!(webVersion == thisVersionFinal))
                        {
                            // Both buttons share this one task, and each click sets its Uri right
                            // before Show.
                            var webbrowser = new WebBrowserTask();
                            
                            CustomPrompt updatePrompt = new CustomPrompt();
                            // With OK and Cancel hidden, the two link buttons are the prompt's own
                            // actions.
                            updatePrompt.IsCancelVisible = false;
                            updatePrompt.IsOkVisible = false;
                            updatePrompt.Title = AppResources.UpdatePromptTitle;
                            
                            StackPanel updatePromptPanel = new StackPanel();
                            
                            TextBlock updatePromptText = new TextBlock();
                            updatePromptText.Text = webVersion + " " + AppResources.UpdatePromptDesc;
                            updatePromptText.Margin = new Thickness(12);
                            updatePromptPanel.Children.Add(updatePromptText);
                            
                            StackPanel updatePromptButtonPanel = new StackPanel();
                            updatePromptButtonPanel.Orientation = Orientation.Vertical;
                            
                            Button updatePromptXDAButton = new Button();
                            updatePromptXDAButton.Content = AppResources.UpdatePromptXDAButton;
                            updatePromptXDAButton.Width = 228;
                            updatePromptXDAButton.Click += (s1, e1) =>
                            {
                                webbrowser.Uri = new Uri("http://forum.example/mpatool");
                                webbrowser.Show();
                            };
                            updatePromptButtonPanel.Children.Add(updatePromptXDAButton);
                            
                            Button updatePromptDLButton = new Button();
                            updatePromptDLButton.Content = AppResources.Download;
                            updatePromptDLButton.Width = 228;
                            updatePromptDLButton.Click += (s1, e1) =>
                            {
                                webbrowser.Uri = new Uri("http://download.example/mpatool");
                                webbrowser.Show();
                            };
                            updatePromptButtonPanel.Children.Add(updatePromptDLButton);
                            
                            updatePromptPanel.Children.Add(updatePromptButtonPanel);
                            
                            updatePrompt.Body = updatePromptPanel;
                            updatePrompt.Show();
                        }
                        
                    }
                    catch (Exception)
                    {
                        // Any failure while reading the response or building the prompt ends here,
                        // including having no network.
                        MessageBox.Show("No connection to update server");
                    }
                };
            }
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // Isolated storage is emptied only on closing, not on deactivation. The dummy copied
            // at launch stays available while the app is merely in the background.
            FileBrowser browser = new FileBrowser();
            browser.ClearIsolatedStorage();
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
