/*
 * Preview page that shows the current time, weekday and date in the current culture, as on a lock
 * screen, set once when the page is built. Its buttons go back, go back past the previous page,
 * open AutoAttachPage, open PictureSelectPage, or switch the shared view model out of single
 * attach mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using MPAtool2.ViewModel;
using System.Windows.Resources;
using MPAtool2.Localization;
using Coding4Fun.Phone.Controls;

namespace MPAtool2.Views
{
    public partial class PreviewPage : PhoneApplicationPage
    {
     
        public PreviewPage()
        {
            InitializeComponent();

            // The texts are filled only in the constructor, so they do not update while the page
            // stays open; "t" is the short time pattern and "m" the month-day pattern.
            clock.Text = DateTime.Now.ToString("t", System.Globalization.CultureInfo.CurrentCulture);
            // DayOfWeek counts from Sunday as 0, matching the order of DayNames.
            day.Text = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DayNames[(int)DateTime.Now.DayOfWeek];
            date.Text = DateTime.Now.ToString("m", System.Globalization.CultureInfo.CurrentCulture);
          
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }

       
       

      

        private void SingleAttachApplyButton_Click(object sender, EventArgs e)
        {
            // Removing the most recent history entry before GoBack returns two pages back,
            // skipping the page that opened this one.
            NavigationService.RemoveBackEntry();
            NavigationService.GoBack();
           
        }

        private void AutoAttachApplyButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/AutoAttachPage.xaml", UriKind.Relative));
        }

        private void RoundButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/PictureSelectPage.xaml", UriKind.Relative));
        
        }

        private void RoundButton_Click_1(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = Application.Current.Resources["MainViewModelDataSource"] as MainViewModel;
            // Only the mode flag changes here; no navigation follows.
            vm.IsSingleAttachMode = false;
        }

       




    }
}
