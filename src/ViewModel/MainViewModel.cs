/*
 * Holds the page state and commands for attaching artist pictures and for deleting image files,
 * and reports every property change through PropertyChanged. Deletions and attach runs go through
 * a FileBrowser created once in the constructor, and a new PictureAttacher is created for each
 * run. An automatic run walks the ArtistListTemp list in the ArtistDataSource resource one artist
 * at a time: each AttachCompleted event starts the next attach, and clearing IsAttaching ends the
 * chain. Deletions are only carried out from confirmation prompts that are built in code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Shapes;
using Microsoft.Practices.Prism.Commands;
using WP7RootToolsSDK;
using System.Linq;
using MPAtool2.Data;
using MPAtool2.Localization;
using Coding4Fun.Phone.Controls;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.IsolatedStorage;

namespace MPAtool2.ViewModel
{
    public class MainViewModel : INotifyPropertyChanged
    {
        #region Properties
        private ArtistViewModel selectedArtistValue = null;

        /// <summary>
        /// The value must not be null, because the setter reads its selectedPicture right away.
        /// Last.fm pictures are loaded only when the artist has no picture chosen yet.
        /// </summary>
        public ArtistViewModel selectedArtist
        {
            get { return selectedArtistValue; }
            set
            {
                selectedArtistValue = value;
                if (selectedArtist.selectedPicture == null)
                    selectedArtist.LoadLastFMPictures();
                OnPropertyChanged("selectedArtist");
            }
        }
        
        /// <summary>
        /// This is the image that the delete prompt shows and removes. DeleteSelectedImage reads it
        /// both when the prompt is built and again when OK is clicked.
        /// </summary>
        private FileBrowserData.ImageItem deletePictureValue = null;

        public FileBrowserData.ImageItem deletePicture
        {
            get { return deletePictureValue; }
            set
            {
                deletePictureValue = value;
                OnPropertyChanged("deletePicture");
            }
        }
        
        
        private bool IsSingleAttachModeValue = false;

        public bool IsSingleAttachMode
        {
            get { return IsSingleAttachModeValue; }
            set
            {
                IsSingleAttachModeValue = value;
                OnPropertyChanged("IsSingleAttachMode");
            }
        }
        
        private bool IsAttachingValue = false;

        public bool IsAttaching
        {
            get { return IsAttachingValue; }
            set
            {
                IsAttachingValue = value;
                OnPropertyChanged("IsAttaching");
            }
        }

        private double attachProgressValue = 0.0;

        public double attachProgress
        {
            get { return attachProgressValue; }
            set
            {
                attachProgressValue = value;
                OnPropertyChanged("attachProgress");
            }
        }
        
        private bool HasRootAccessValue = false;

        public bool HasRootAccess
        {
            get { return HasRootAccessValue; }
            set
            {
                HasRootAccessValue = value;
                OnPropertyChanged("HasRootAccess");
            }
        }
        #endregion

        public DelegateCommand SingleAttachCommand { get; private set; }

        public DelegateCommand AutoAttachCommand { get; private set; }

        public DelegateCommand StopAttachCommand { get; private set; }

        public DelegateCommand DeleteLastImageCommand { get; private set; }

        public DelegateCommand DeleteAllImagesCommand { get; private set; }

        public DelegateCommand DeleteSelectedImageCommand { get; private set; }


        /// <summary>
        /// This is the position in ArtistListTemp of the artist currently being attached during an
        /// automatic run.
        /// </summary>
        private int attachIndex = 0;

        /// <summary>
        /// StartAutoAttach overwrites this with the list count, so the initial 100 only lasts until
        /// the first run.
        /// </summary>
        private int attachIndexMax = 100;

        private PictureAttacher attacher = null;
        
        private FileBrowser rootService = null;
        
        public MainViewModel()
        {
            AutoAttachCommand = new DelegateCommand(StartAutoAttach);
            SingleAttachCommand = new DelegateCommand(StartSingleAttach);
            DeleteLastImageCommand = new DelegateCommand(DeleteLastPlayedImage);
            DeleteAllImagesCommand = new DelegateCommand(DeleteAllImages);
            StopAttachCommand = new DelegateCommand(StopAttach);
            DeleteSelectedImageCommand = new DelegateCommand(DeleteSelectedImage);
            rootService = new FileBrowser();
            // Root access is checked once, when the view model is built, and is not checked again
            // later.
            HasRootAccess = WP7RootToolsSDK.Environment.HasRootAccess();
        }

        public void DeleteSelectedImage()
        {
            // The prompt's own OK and Cancel buttons are hidden. The two buttons added below end
            // the prompt through OnCompleted with empty event args.
            var deleteConfirmation = new CustomPrompt();
            deleteConfirmation.IsCancelVisible = false;
            deleteConfirmation.IsOkVisible = false;
            deleteConfirmation.Title = AppResources.DeleteConfirmTitle;
            
            StackPanel deleteConfirmationPanel = new StackPanel();
            
            TextBlock deleteConfirmationTextBlock = new TextBlock();
            deleteConfirmationTextBlock.Text = AppResources.DeleteConfirmDesc1;
            deleteConfirmationTextBlock.Margin = new Thickness(12);
            deleteConfirmationPanel.Children.Add(deleteConfirmationTextBlock);
            
            Image deleteConfirmationImage = new Image();
            // deletePicture must already be set before this method is called;
            // DeleteLastPlayedImage only calls it after finding a match.
            deleteConfirmationImage.Source = deletePicture.Bitmap;
            deleteConfirmationImage.Margin = new Thickness(12, 0, 12, 0);
            deleteConfirmationImage.MaxHeight = 552;
            deleteConfirmationImage.Stretch = Stretch.Uniform;
            deleteConfirmationPanel.Children.Add(deleteConfirmationImage);
            
            TextBlock deleteConfirmationTextBlock2 = new TextBlock();
            deleteConfirmationTextBlock2.Text = AppResources.DeleteConfirmDesc2;
            deleteConfirmationTextBlock2.Margin = new Thickness(12);
            deleteConfirmationPanel.Children.Add(deleteConfirmationTextBlock2);
            
            StackPanel deleteConfirmationButtonPanel = new StackPanel();
            deleteConfirmationButtonPanel.Orientation = Orientation.Vertical;
            
            Button deleteConfirmationYesButton = new Button();
            deleteConfirmationYesButton.Content = AppResources.Ok;
            deleteConfirmationYesButton.Width = 228;
            deleteConfirmationYesButton.Click += (s, e) =>
            {
                // The path is checked with FileSystem before the file is deleted, so a file that
                // is already gone is skipped. The prompt is still completed in that case.
                if (FileSystem.FileExists(deletePicture.Path))
                {
                    rootService.DeleteFile(deletePicture.Path);
                }
                deleteConfirmation.OnCompleted(new PopUpEventArgs<string, PopUpResult>());
            };
            deleteConfirmationButtonPanel.Children.Add(deleteConfirmationYesButton);
            
            Button deleteConfirmationNoButton = new Button();
            deleteConfirmationNoButton.Content = AppResources.Cancel;
            deleteConfirmationNoButton.Width = 228;
            deleteConfirmationNoButton.Click += (s, e) =>
            {
                deleteConfirmation.OnCompleted(new PopUpEventArgs<string, PopUpResult>());
            };
            deleteConfirmationButtonPanel.Children.Add(deleteConfirmationNoButton);
            
            deleteConfirmationPanel.Children.Add(deleteConfirmationButtonPanel);
            
            deleteConfirmation.Body = deleteConfirmationPanel;
            deleteConfirmation.Show();
        }

        public void DeleteLastPlayedImage()
        {
            // The last-played path is compared by exact string equality against each picture's
            // Path.
            var lastPlayed = rootService.GetLastPlayedImagePath();
            FileBrowserData fileBrowserData = App.Current.Resources["FileBrowserDataSource"] as FileBrowserData;
            // The picture list is reloaded before searching, so the match is made against the
            // current files rather than an older list.
            fileBrowserData.GetPictures();
            List<FileBrowserData.ImageItem> imageList = fileBrowserData.PictureList.ToList();
            // deletePicture is reset first, so that a picture from an earlier call cannot be
            // deleted when nothing matches this time.
            deletePicture = null;

            foreach (FileBrowserData.ImageItem i in imageList)
            {
                // If more than one entry has the same path, the last one in the list is kept.
                if (i.Path == lastPlayed)
                {
                    deletePicture = i;
                }
            }
            // The prompt opens only when a picture matches. Nothing is deleted until the user
            // confirms there.
            if (deletePicture != null)
            {
                DeleteSelectedImage();
            }
        }


        public void DeleteAllImages()
        {
            MessageBoxResult result = MessageBox.Show(AppResources.DeleteAllDesc, AppResources.DeleteConfirmTitle, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                // After OK, every .jpg file in this one folder is deleted. Files in its subfolders
                // are not touched.
                var folder = FileSystem.GetFolder("\\My Documents\\Zune\\Content\\0800\\");
                var fileEntry = rootService.GetFilesWithTypeXFromFolder(folder, ".jpg");

                foreach (var file in fileEntry)
                {
                    rootService.DeleteFile(file.Path);
                }
                
            }
        }

        public void StartSingleAttach()
        {
            // A fresh attacher is made on each call, and its completion only shows the message box
            // in OnAttachCompletedSingle.
            attacher = new PictureAttacher();
            
            attacher.AttachCompleted += OnAttachCompletedSingle;

            attacher.StartAttach(selectedArtist.selectedPicture);
        }

        protected void OnAttachCompletedSingle(object sender, EventArgs e)
        {
            MessageBox.Show("The background has been set to your medialibrary.\n\nOpen the music hub to delete the created dummy file.", "Attachment process completed!", MessageBoxButton.OK);
        }

        public void StartAutoAttach()
        {
            ArtistData data = App.Current.Resources["ArtistDataSource"] as ArtistData;
            
            IsAttaching = true;
            attachIndex = 0;
            attachIndexMax = data.ArtistListTemp.Count;
            attacher = new PictureAttacher();
            // The handler captures data, so the whole run uses the same ArtistData instance even
            // if the resource changes later.
            attacher.AttachCompleted += (sender, e) => this.OnAttachCompleted(data);

            //only if there is a picture, the first with a picture will attach; else the run goes on
            if (attachIndexMax > 0 && data.ArtistListTemp[attachIndex].selectedPicture != null)
                attacher.StartAttach(data.ArtistListTemp[attachIndex].selectedPicture);
            else
                this.OnAttachCompleted(data);
            
        }

        /// <summary>
        /// This advances the run by one artist for each completion. For example, with 4 artists,
        /// the first three completions move attachIndex to 1, 2 and 3 and set attachProgress to
        /// 0.25, 0.5 and 0.75. The fourth completion finds 3 &lt; 3 false and finishes the run.
        /// </summary>
        protected void OnAttachCompleted(ArtistData data)
        {
            //next number until the picture limit is reached
            if (attachIndex < attachIndexMax-1)
            {
                //increment the counter
                attachIndex++;

                //update the progress bar
                attachProgress = (double)attachIndex / attachIndexMax;

                // After StopAttach the index and progress still move forward, but no further
                // attach is started. The chain then ends without reaching the done prompt.
                if (IsAttaching)
                    attacher.StartAttach(data.ArtistListTemp[attachIndex].selectedPicture);

            }
            else
            {
                // The run is only marked finished here, when the last artist has completed.
                IsAttaching = false;

                var autoAttachCompletedNotification = new CustomPrompt();
                autoAttachCompletedNotification.IsCancelVisible = false;
                autoAttachCompletedNotification.IsOkVisible = false;
                autoAttachCompletedNotification.Title = AppResources.AttachCompletedTitle;
                
                StackPanel panel = new StackPanel();
                
                TextBlock notifydesc = new TextBlock();
                notifydesc.TextWrapping = TextWrapping.Wrap;
                notifydesc.Text = AppResources.AttachCompletedDesc;
                notifydesc.Margin = new Thickness(12);
                panel.Children.Add(notifydesc);

                CheckBox checkBox = new CheckBox();
                checkBox.Content = AppResources.AttachCheckBox;

                AppSettings settings = new AppSettings();
                checkBox.IsChecked = !settings.ShowDonePrompt;
                checkBox.IsChecked = false;
                panel.Children.Add(checkBox);
                
                Button okButton = new Button();
                okButton.Content = AppResources.Ok;
                okButton.Width = 228;
                okButton.HorizontalAlignment = HorizontalAlignment.Left;
                okButton.Click += (s1, e1) =>
                {
                    // The setting is stored as the inverse of the check box. A checked box turns
                    // the done prompt off for later runs.
                    settings.ShowDonePrompt = !(bool)checkBox.IsChecked;

                    autoAttachCompletedNotification.OnCompleted(new PopUpEventArgs<string, PopUpResult>());
                };
                panel.Children.Add(okButton);
                
                
                autoAttachCompletedNotification.Body = panel;
                // The prompt is always built but is only shown while the ShowDonePrompt setting is
                // on.
                if (settings.ShowDonePrompt)
                    autoAttachCompletedNotification.Show();
            }
        }

        /// <summary>
        /// This only clears the flag. An attach already running still completes, and
        /// OnAttachCompleted then declines to start the next one.
        /// </summary>
        private void StopAttach()
        {
            IsAttaching = false;
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check skips the call when nothing has subscribed to PropertyChanged yet.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
