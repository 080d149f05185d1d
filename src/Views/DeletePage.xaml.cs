/*
 * Page listing stored pictures from the shared FileBrowserData, which reloads them on each Loaded.
 * Tapping a picture records it as MainViewModel.deletePicture, asks the view model to delete it,
 * and clears the selection so the same entry can be tapped again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Coding4Fun.Phone.Controls;
using MPAtool2.ViewModel;
using MPAtool2.Data;


namespace MPAtool2.Views
{
    public partial class DeletePage : PhoneApplicationPage
    {
        CustomPrompt deleteConfirmation;
        MainViewModel vm = Application.Current.Resources["MainViewModelDataSource"] as MainViewModel;

        public DeletePage()
        {
            InitializeComponent();

            this.Loaded += (sender, e) =>
            {
                FileBrowserData fileBrowser = Application.Current.Resources["FileBrowserDataSource"] as FileBrowserData;

                fileBrowser.GetPictures();
            };
        }




        private void picList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A reset to -1 at the end re-enters this handler and is skipped here.
            if (((ListBox)sender).SelectedIndex == -1)
                return;

             // This must be set before deleting, because FileBrowser.DeleteFile removes
             // vm.deletePicture from the picture list.
             vm.deletePicture = ((ListBox)sender).SelectedItem as FileBrowserData.ImageItem;

                      
             vm.DeleteSelectedImage();
             
           
            ((ListBox)sender).SelectedIndex = -1;
        }


    }
}
