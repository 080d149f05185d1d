using System;
using Microsoft.Phone.Controls;

namespace MPAtool2.Views
{
    /// <summary>
    /// Useful page for setting up application specific settings
    /// </summary>

    public partial class SettingsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Every AppSettings instance reads the same IsolatedStorageSettings.ApplicationSettings,
        /// so resetting through a fresh instance changes the values every page sees.
        /// </summary>
        private void BindableApplicationBarButton_Click(object sender, EventArgs e)
        {
            AppSettings mysettings = new AppSettings();
            mysettings.Reset();
        }
    }
}
