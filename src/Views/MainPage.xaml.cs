/*
 * Code-behind for the start page: a menu list whose tapped row picks a destination page or opens a
 * delete prompt, plus a welcome message on first launch. The shared MainViewModel is taken from
 * the application resources, and the menu sets its attach mode before navigating. The delete
 * prompt borrows its body content from deletePromptTemplate, so that content is detached from the
 * prompt each time the prompt closes or is rebuilt.
 */
using System;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows;
namespace MPAtool2.Views
{
    public partial class MainPage : PhoneApplicationPage
    {
        MPAtool2.ViewModel.MainViewModel vm;
        Coding4Fun.Phone.Controls.CustomPrompt deletePrompt;

        public MainPage()
        {
            // The as cast gives null if the resource is missing or has another type. Cases 0 and 1
            // below dereference vm.
            vm = Application.Current.Resources["MainViewModelDataSource"] as MPAtool2.ViewModel.MainViewModel;

            InitializeComponent();

            // Runs on each Loaded event but shows the welcome message only while isFirstLaunch is
            // true. The flag is then cleared whether the user pressed OK or Cancel.
            Loaded += (sender, e) => {
                AppSettings appsettings = new AppSettings();
                if (appsettings.isFirstLaunch) {
                    if (MessageBox.Show(Localization.AppResources.WelcomeMessage, Localization.AppResources.Welcome, MessageBoxButton.OKCancel) == MessageBoxResult.OK) {
                        NavigationService.Navigate(new Uri("/Views/HowToPage.xaml", UriKind.Relative));
                    }
                    appsettings.isFirstLaunch = false;
                }
            };
        }

        /// <summary>
        /// Row indexes 0 to 4 map to manual attach, auto attach, delete prompt, settings and about,
        /// and any other index does nothing. The selection is reset to -1 at the end so the same
        /// row can be tapped again. The -1 check at the top keeps that reset from running the
        /// switch a second time.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox)sender).SelectedIndex == -1) return;

            switch(((ListBox)sender).SelectedIndex)
            { 
                case 0:
                    vm.IsSingleAttachMode = true;
                    NavigationService.Navigate(new Uri("/Views/ManualAttachPage.xaml", UriKind.Relative));
                    break;
                case 1:
                    vm.IsSingleAttachMode = false;
                    NavigationService.Navigate(new Uri("/Views/AutoAttachPage.xaml", UriKind.Relative));
                    break;
                case 2: ShowDeletPrompt();
                    break;
                case 3:
                    NavigationService.Navigate(new Uri("/Views/SettingsPage.xaml", UriKind.Relative));
                    break;
                case 4: 
                    NavigationService.Navigate(new Uri("/Views/AboutPage.xaml", UriKind.Relative));
                    break;
            }

            ((ListBox)sender).SelectedIndex = -1;
        }

        private void ShowDeletPrompt()
        {
            // A prompt closed with the back key still holds the body; it is released first.
            if (deletePrompt != null)
            {
                deletePrompt.Body = null;
            }

            // A new prompt is built on each call with both built-in buttons hidden, so it closes
            // only through the click handlers below.
            deletePrompt = new Coding4Fun.Phone.Controls.CustomPrompt();
            deletePrompt.Title = deletePromptTemplate.Title;
            deletePrompt.IsCancelVisible = false;
            deletePrompt.IsOkVisible = false;

            // The body is detached again on close or before the next prompt, because the same
            // template content cannot sit in two prompts at once.
            deletePrompt.Body = deletePromptTemplate.Body;
            deletePrompt.Show();
        }

        private void DeletePrompt_Click(object sender, RoutedEventArgs e)
        {
            // OnCompleted is called with empty event args before Hide. The body is then released
            // so the next prompt can take it.
            deletePrompt.OnCompleted(new Coding4Fun.Phone.Controls.PopUpEventArgs<string,Coding4Fun.Phone.Controls.PopUpResult>());
            deletePrompt.Hide();
            deletePrompt.Body = null;
        }

        private void DeletePrompt_Browse_Click(object sender, RoutedEventArgs e)
        {
            // Navigation is requested first, then the prompt is hidden and its body released.
            NavigationService.Navigate(new Uri("/Views/DeletePage.xaml", UriKind.Relative));
            deletePrompt.Hide();
            deletePrompt.Body = null;
        }

        /// <summary>
        /// Repeats the welcome check from the constructor's Loaded lambda. Once isFirstLaunch is
        /// cleared, neither check shows the message again.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            AppSettings appsettings = new AppSettings();
            if (appsettings.isFirstLaunch)
            {
                if (MessageBox.Show(Localization.AppResources.WelcomeMessage, Localization.AppResources.Welcome, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    NavigationService.Navigate(new Uri("/Views/HowToPage.xaml", UriKind.Relative));
                }
                appsettings.isFirstLaunch = false;
            }
        }
    }
}
