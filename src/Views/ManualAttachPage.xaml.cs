/*
 * Page with a grouped LongListSelector of artists bound through App.ViewModel. Choosing an artist
 * stores it as the shared MainViewModel.selectedArtist and opens PictureSelectPage. Each time the
 * page is navigated to, the selection is cleared. That way picking the same artist again still
 * raises SelectionChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MPAtool2.ViewModel;
using MPAtool2.Localization;
using MPAtool2.Data;

namespace MPAtool2.Views
{
    public partial class ManualAttachPage : PhoneApplicationPage
    {
        LongListSelector currentSelector;
        MainViewModel vm = Application.Current.Resources["MainViewModelDataSource"] as MainViewModel;


        // Constructor
        public ManualAttachPage()
        {
            InitializeComponent();

            currentSelector = longlist;


            this.DataContext = App.ViewModel;

            this.Loaded += new RoutedEventHandler(Page_Loaded);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            // Without this, the artist chosen before leaving would stay selected and could not
            // trigger navigation again.
            longlist.SelectedItem = null;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
           
        }


        private void LongListSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If selected item is null (no selection) do nothing
             if (e.AddedItems == null || e.AddedItems.Count < 1)
                return;

             // Selected entries arrive as LongListSelectorItem wrappers with the artist in Item;
             // other entries are ignored. An Item that is not an ArtistViewModel sets
             // selectedArtist to null.
             LongListSelectorItem item = e.AddedItems[0] as LongListSelectorItem;
             if (item == null)
             {
                 return;
             }

              vm.selectedArtist = item.Item as ArtistViewModel;
              this.NavigationService.Navigate(new System.Uri("/Views/PictureSelectPage.xaml", UriKind.Relative));
       
        }







    }
}
