/*
 * Page listing artists for automatic picture attachment. On each Loaded it asks the shared
 * ArtistData to gather images. Picking an artist stores it in the shared MainViewModel and starts
 * the full download of that artist's selected picture. It then opens PreviewPage. The back key
 * trims the navigation history and returns to its oldest page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using WP7RootToolsSDK;
using MPAtool2.ViewModel;
using MPAtool2.Data;
using MPAtool2.Localization;

namespace MPAtool2.Views
{
    public partial class AutoAttachPage : PhoneApplicationPage
    {
        MainViewModel vm;
        ArtistData ad;

        public AutoAttachPage()
        {
            vm = Application.Current.Resources["MainViewModelDataSource"] as MainViewModel;
            ad = Application.Current.Resources["ArtistDataSource"] as ArtistData;

           
            InitializeComponent();

            this.Loaded += (sender, e) =>
            {
              
                // Runs on every Loaded, so returning to the page gathers the images again.
                ad.GetAllImages();

            };

             
            
        }        

       

        // Responding to the press of the hardware back key
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
         
            
            // Default back navigation is cancelled so the page can choose where to return.
            e.Cancel = true;

            // Removes the most recent entries until one remains. With three entries, two are
            // removed and GoBack lands on the first page of the app's history.
            while (this.NavigationService.BackStack.Count() > 1)
            {
                this.NavigationService.RemoveBackEntry();
            }

            this.NavigationService.GoBack();    
        }


        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting the selection at the end re-enters this handler with -1, which is ignored
            // here.
            if (((ListBox)sender).SelectedIndex == -1)
                return;

            vm.selectedArtist = ((ListBox)sender).SelectedItem as ArtistViewModel;

            // The download runs asynchronously; navigation continues without waiting for
            // DownloadCompleted.
            if (vm.selectedArtist.selectedPicture != null)
                    vm.selectedArtist.selectedPicture.DownloadFullImage();  
         

            this.NavigationService.Navigate(new Uri("/Views/PreviewPage.xaml", UriKind.Relative));

            ((ListBox)sender).SelectedIndex = -1;

        }

        private void AdvancedApplicationBarIconButton_Click(object sender, EventArgs e)
        {

        }

       
    }
}
