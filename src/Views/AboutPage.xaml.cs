/*
 * Code-behind for the about page. The constructor shows the app icon and a short version string
 * taken from the assembly name. Most handlers reuse a single WebBrowserTask, setting its Uri and
 * then calling Show. Others open an email draft or navigate to the how-to page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Reflection;
using Microsoft.Phone.Tasks;

namespace MPAtool2.Views
{
    public partial class AboutPage : PhoneApplicationPage
    {
        WebBrowserTask webbrowser;

        // Constructor
        public AboutPage()
        {
            InitializeComponent();
            // A single task instance is shared by every link handler. Each handler overwrites Uri
            // before calling Show.
            webbrowser = new WebBrowserTask();
            CreateIcon();

            string assemblyName = Assembly.GetExecutingAssembly().FullName;

            // Extracting version information
            string version, shortVersion;
            version = (assemblyName.Split('=')[1]).Split(',')[0];
            shortVersion = (version.Split('.')[0]) + "." + (version.Split('.')[1]) + "." + (version.Split('.')[2]); // cut off "revision"

            Tile.Title = "Beta " + shortVersion;
            VersionLabel.Text = "Version " + shortVersion;
        }

        private void DonateButton_Click(object sender, RoutedEventArgs e)
        {
            webbrowser.Uri = new Uri("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID", UriKind.Absolute);
            webbrowser.Show();
        }

        private void ApplicationBarLink_Click(object sender, EventArgs e)
        {
            webbrowser.Uri = new Uri("http://forum.xda-developers.com/showthread.php?t=1377210", UriKind.Absolute);
            webbrowser.Show();
        }

        private void ApplicationBarHowTo_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/HowToPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarTwitter_Click(object sender, EventArgs e)
        {
            webbrowser.Uri = new Uri("https://twitter.com/#!/sampledev", UriKind.Absolute);
            webbrowser.Show();
        }

        private void ApplicationBarContact_Click(object sender, EventArgs e)
        {
            // Opens a prefilled email draft with an empty body. The user still has to send it.
            EmailComposeTask _emailComposeTask = new EmailComposeTask();
            _emailComposeTask.To = "contact@mpatool.example";
            _emailComposeTask.Subject = "MPATool";
            _emailComposeTask.Body = "";
            _emailComposeTask.Show();
        }

        private void BatStat_Click(object sender, MouseButtonEventArgs e)
        {
            webbrowser.Uri = new Uri("http://forum.xda-developers.com/showthread.php?t=1328730", UriKind.Absolute);
            webbrowser.Show();
        }

        /// <summary>
        /// The tile shows the application's icon.
        /// </summary>
        private void CreateIcon()
        {
            BitmapImage icon = new BitmapImage();
            icon.UriSource = new Uri("/ApplicationIcon.png", UriKind.Relative);
            Tile.Source = icon;
        }

        private void TranslationBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 at the end of this handler raises SelectionChanged
            // again, and this check ends that second call.
            if (((ListBox)sender).SelectedIndex == -1)
                return;

            // Only the last list item opens a link. Selecting any other item just clears the
            // selection.
            if (((ListBox)sender).SelectedIndex == TranslationBox.Items.Count - 1) // last item, closed besides question mark
            { // get new translators URL
                webbrowser.Uri = new Uri("http://www.getlocalization.com/MPAtool/", UriKind.Absolute);
                webbrowser.Show();
            }

            ((ListBox)sender).SelectedIndex = -1; 
        }

    }
}
