/*
 * Lets the user choose an artist picture to preview from a list, from a typed image link or from
 * the photo chooser (camera allowed), and lets the artist's search name be changed to reload
 * pictures. Every choice is written into the shared MainViewModel as the selected artist's
 * selectedPicture before or while the app moves to PreviewPage. List and link choices navigate at
 * once and start the full-image download. The photo chooser instead sets a flag in its completion
 * callback, and the navigation happens in OnNavigatedTo when this page is shown again. Both
 * prompts are built in code, and their buttons close them through the fields that hold them.
 */
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using MPAtool2.Localization;
using MPAtool2.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace MPAtool2.Views
{
    public partial class PictureSelectPage : PhoneApplicationPage
    {
        /// <summary>
        /// Kept as fields so the button handlers, which are created before the prompt itself, can
        /// close their prompt when clicked.
        /// </summary>
        CustomPrompt linkPrompt, namePrompt;

        /// <summary>
        /// Every handler below dereferences vm.selectedArtist, so this resource must be a
        /// MainViewModel with a selected artist before any of them runs; otherwise `as` leaves vm
        /// null.
        /// </summary>
        MainViewModel vm = Application.Current.Resources["MainViewModelDataSource"] as MainViewModel;

        /// <summary>
        /// Set only when the photo chooser returns a photo, then read and cleared on the next
        /// navigation to this page.
        /// </summary>
        private bool IsTaskCallback { get; set; }

        public PictureSelectPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Cleared before navigating so that coming back from the preview page does not send
            // the user straight to it again.
            if (IsTaskCallback)
            {
                IsTaskCallback = false;
                NavigationService.Navigate(new Uri("/Views/PreviewPage.xaml", UriKind.Relative));
            }
        }

        private void ShowNameChanger(object sender, EventArgs e)
        {
            StackPanel body = new StackPanel();
            TextBox textBox = new TextBox();
            // Prefilled with the current search name so the user edits it rather than retyping it.
            textBox.Text = vm.selectedArtist.SearchName;
            body.Children.Add(textBox);
            StackPanel buttons = new StackPanel();
            buttons.Orientation = System.Windows.Controls.Orientation.Horizontal;
            Button buttonOk = new Button();
            buttonOk.Content = AppResources.Change;
            buttonOk.Width = 228;
            buttonOk.Click += delegate(object sender1, RoutedEventArgs e1)
            {
                // The new name is applied and pictures are reloaded before the prompt closes;
                // Cancel only closes it.
                vm.selectedArtist.SearchName = textBox.Text;
                vm.selectedArtist.LoadLastFMPictures();
                namePrompt.OnCompleted(new PopUpEventArgs<string, PopUpResult>());
            };
            buttons.Children.Add(buttonOk);
            Button buttonCancel = new Button();
            buttonCancel.Content = AppResources.Cancel;
            buttonCancel.Width = 228;
            buttonCancel.Click += delegate(object sender1, RoutedEventArgs e1)
            {
                namePrompt.OnCompleted(new PopUpEventArgs<string, PopUpResult>());
            };
            buttons.Children.Add(buttonCancel);
            body.Children.Add(buttons);
            // The prompt's own OK and Cancel are hidden, so closing it goes through the two
            // buttons above.
            namePrompt = new CustomPrompt { Title = AppResources.ChangeArtistTitle, Body = body, IsCancelVisible = false, IsOkVisible = false };
            namePrompt.Show();
        }

        private void ShowLinkLoader(object sender, EventArgs e)
        {
            StackPanel body = new StackPanel();
            TextBox textBox = new TextBox();
            body.Children.Add(textBox);
            StackPanel buttons = new StackPanel();
            buttons.Orientation = System.Windows.Controls.Orientation.Horizontal;
            Button buttonOk = new Button();
            buttonOk.Content = AppResources.Download;
            buttonOk.Width = 228;
            buttonOk.Click += delegate(object sender1, RoutedEventArgs e1)
            {
                Uri fullUri;
                // Text that is not an absolute URI, such as a bare "picture.jpg", leaves the
                // prompt open and changes nothing.
                if (!Uri.TryCreate(textBox.Text, UriKind.Absolute, out fullUri))
                    return;

                NavigationService.Navigate(new Uri("/Views/PreviewPage.xaml", UriKind.Relative));
                // A new picture built from the link replaces the selection, and its full-image
                // download starts right away.
                vm.selectedArtist.selectedPicture = new PictureViewModel()
                {
                    ArtistName = vm.selectedArtist.Name,
                    FullUri = fullUri
                };
                vm.selectedArtist.selectedPicture.DownloadFullImage();

                linkPrompt.OnCompleted(new PopUpEventArgs<string, PopUpResult>());
            };
            buttons.Children.Add(buttonOk);
            Button buttonCancel = new Button();
            buttonCancel.Content = AppResources.Cancel;
            buttonCancel.Width = 228;
            buttonCancel.Click += delegate(object sender1, RoutedEventArgs e1)
            {
                linkPrompt.OnCompleted(new PopUpEventArgs<string, PopUpResult>());
            };
            buttons.Children.Add(buttonCancel);
            body.Children.Add(buttons);
            linkPrompt = new CustomPrompt { Title = AppResources.LinkWindowTitle, Body = body, IsCancelVisible = false, IsOkVisible = false };
            linkPrompt.Show();
        }

        private void StartPhotoChooser(object sender, EventArgs e)
        {
            PhotoChooserTask photoChooserTask = new PhotoChooserTask();
            // Lets the user take a new photo as well as pick an existing one.
            photoChooserTask.ShowCamera = true;
            photoChooserTask.Completed += delegate(object sender2, PhotoResult e2)
            {
                // On cancel nothing changes and the flag stays false, so the user remains on this
                // page.
                if (e2.TaskResult == TaskResult.OK)
                {
                    BitmapImage bitmapResult = new BitmapImage();
                    bitmapResult.SetSource(e2.ChosenPhoto);

                    PictureViewModel item = new PictureViewModel();

                    item.ArtistName = vm.selectedArtist.Name;
                    item.Bitmap = bitmapResult;

                    // The photo is saved to isolated storage after the artist name is set on the
                    // item, and only then becomes the selection.
                    item.SaveImageToIsoStore(bitmapResult);

                    vm.selectedArtist.selectedPicture = item;
                    // Navigation is deferred to OnNavigatedTo, which runs when the chooser returns
                    // to this page.
                    IsTaskCallback = true;
                }
            };
            try
            {
                photoChooserTask.Show();
            }
            catch (InvalidOperationException ex)
            {
                // If the chooser fails to open, the full exception text is shown and the page
                // stays as it is.
                MessageBox.Show("An error occurred. " + ex.ToString());
            }
        }

        // Handle selection changed on ListBox
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If selected index is -1 (no selection) do nothing
            if ((sender as ListBox).SelectedIndex == -1)
                return;

            // Navigate to the new page
            vm.selectedArtist.selectedPicture = (sender as ListBox).SelectedItem as PictureViewModel;
            // The index is kept on the artist alongside the picture itself.
            vm.selectedArtist.SelectedIndex = (sender as ListBox).SelectedIndex;
            // The full-image download starts before the preview page is opened.
            vm.selectedArtist.selectedPicture.DownloadFullImage();
            // After navigating, the selection is reset to -1; this raises this handler again,
            // which the early return ignores, and lets the same item be chosen again.
            NavigationService.Navigate(new Uri("/Views/PreviewPage.xaml", UriKind.Relative));

            // Reset selected index to -1 (no selection)
            (sender as ListBox).SelectedIndex = -1;
        }
    }
}
