/*
 * Bindable view model for one picture, holding preview, full and thumbnail URIs plus a BitmapImage
 * that loads from the preview URI. DownloadFullImage ensures a stored copy exists in one of three
 * ways. It reuses an existing stored file, saves the already decoded preview, or downloads FullUri
 * with WebClient. SaveImageToIsoStore scales the image to the configured height and writes a JPEG
 * under a counter-based name. It then reloads Bitmap from that file and sets IsFullLoaded.
 * DownloadCompleted is raised at the end of each of these paths, including a failed download.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using System.IO;
using MPAtool2.Data;

namespace MPAtool2.ViewModel
{
    public class PictureViewModel : INotifyPropertyChanged
    {
        #region public fields and properties


        public Uri PreviewUri
        {
            get { return PreviewUriValue; }
            set
            {
                PreviewUriValue = value;
                // Pointing the bitmap at the new URI starts its load; this relies on Bitmap being
                // non-null, which the constructor guarantees.
                this.Bitmap.UriSource = this.PreviewUri;

                this.OnPropertyChanged("PreviewUri");
            }
        }

        public Uri FullUri
        {
            get { return FullUriValue; }
            set
            {
                FullUriValue = value;
                this.OnPropertyChanged("FullUri");
            }
        }

        public Uri ThumbnailUri
        {
            get { return ThumbnailUriValue; }
            set
            {
                ThumbnailUriValue = value;
                this.OnPropertyChanged("ThumbnailUri");
            }
        }

        public int RectangleHeight
        {
            get { return RectangleHeightValue; }
            set
            {
                RectangleHeightValue = value;
                this.OnPropertyChanged("RectangleHeight");
            }
        }

        private WebClient webclient;

        public BitmapImage Bitmap
        {
            get { return BitmapValue; }
            set
            {
                BitmapValue = value;
                this.OnPropertyChanged("Bitmap");
            }
        }



        public string IsoStoreFileName
        {
            get { return IsoStoreFileNameValue; }
            set
            {
                IsoStoreFileNameValue = value;
                this.OnPropertyChanged("IsoStoreFileName");
            }
        }

        public bool IsFullLoaded
        {
            get { return IsFullLoadedValue; }
            set
            {
                IsFullLoadedValue = value;
                this.OnPropertyChanged("IsFullLoaded");
            }
        }
        #endregion

        /// <summary>
        /// Raised after DownloadFullImage finishes on every path, also when a download fails.
        /// Listeners can tell the outcomes apart by IsoStoreFileName and IsFullLoaded.
        /// </summary>
        public event EventHandler DownloadCompleted;
        protected virtual void OnDownloadCompleted(EventArgs e)
        {
            EventHandler handler = DownloadCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }





        #region  privat definierte Felder
        /// <summary>
        /// A null IsoStoreFileNameValue means no stored copy exists yet; DownloadFullImage uses
        /// that to decide whether to work.
        /// </summary>
        private Uri PreviewUriValue = null;
        private Uri FullUriValue = null;
        private Uri ThumbnailUriValue = null;
        private int RectangleHeightValue = 0;
        private BitmapImage BitmapValue = null;
        private string IsoStoreFileNameValue = null;
        private bool IsFullLoadedValue = false;
        /// <summary>
        /// Plain field, so changes to it raise no PropertyChanged.
        /// </summary>
        public string ArtistName;
        #endregion

        /// <summary>
        /// Replaced by a new AppSettings on every save, which reads the current resolution,
        /// compression and counter.
        /// </summary>
        AppSettings appsettings;

        #region Constructor
        public PictureViewModel()
        {
            this.Bitmap = new BitmapImage();
        }
        #endregion

        #region public methods

        public void DownloadFullImage() 
        {
            // Once a stored file name is set, the picture counts as done and is never downloaded
            // or saved again.
            if (IsoStoreFileName != null)
            {
                OnDownloadCompleted(new EventArgs());
                return;
            }


            // If the full image is the preview and has already decoded (PixelHeight not 0), it is
            // saved from memory with no download.
            if (this.FullUri == this.PreviewUri && this.Bitmap.PixelHeight != 0 )
            {
                this.SaveImageToIsoStore(this.Bitmap);
                OnDownloadCompleted(new EventArgs());
                return;
            }

            // A new WebClient is created for each download and kept in the field.
            webclient = new WebClient();


            webclient.OpenReadAsync(FullUri);

            // Event when src WebStream is opened
            webclient.OpenReadCompleted += (sender, e) =>
            {
                // src stream
               Stream strm = null;
               try
               {
                  

                  // e.Result throws if the request failed. The catch then returns, but the finally
                  // block still closes the stream and raises DownloadCompleted, leaving
                  // IsoStoreFileName null.
                  strm = e.Result;

                  // Create new image
                  BitmapImage img = new BitmapImage();

                  // Set source to src stream
                  img.SetSource(strm);

                  // call SaveImageToIsoStore with new image
                  this.SaveImageToIsoStore(img);
               }
               catch (Exception)
               {
                   return;
               }
               finally
               {
                   // Close src stream
                   if (strm != null) { strm.Close(); }
                   OnDownloadCompleted(new EventArgs());
               }
            };
        }

    

        public void SaveImageToIsoStore(BitmapImage bitmapImage)
        {

            appsettings = new AppSettings();

            int resolution = appsettings.ResolutionSetting;
            int compression = appsettings.CompressionSetting;
            
           
            // The file name comes from the incremented counter: if Changes was 4 it becomes 5 and
            // the file is Background5.jpg, replacing any existing file with that name.
            appsettings.Changes++; 
            IsoStoreFileName = "Background"+ appsettings.Changes.ToString() + ".jpg";


            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();

            if (store.FileExists(IsoStoreFileName))
            {
                store.DeleteFile(IsoStoreFileName);
            }


            IsolatedStorageFileStream outFile = store.CreateFile(this.IsoStoreFileName);

            // Width keeps the aspect ratio at a height equal to the resolution setting. With
            // integer math, an 800×600 source at resolution 480 gives 480*800/600 = 640. A
            // PixelHeight of 0 throws DivideByZeroException.
            Image img = new Image
            {
                Width = Math.Abs(resolution * bitmapImage.PixelWidth / bitmapImage.PixelHeight), 
                Height = resolution,
                Visibility = Visibility.Visible,
                Source = bitmapImage

            };

            // Rendering the sized Image element gives a bitmap at the scaled dimensions, so the
            // JPEG is written at those dimensions, not the source's.
            WriteableBitmap target = new WriteableBitmap(img, null);

           
            // The compression setting is passed as the JPEG quality, and the orientation argument
            // is 0.
            target.SaveJpeg(outFile, target.PixelWidth, target.PixelHeight, 0, compression );
            // Bitmap is reloaded from the start of the saved file, so it shows the scaled,
            // compressed result rather than the source.
            outFile.Position = 0;
            this.Bitmap.SetSource(outFile);

            // IsFullLoaded is set only after Bitmap has been reloaded from the saved file.
            this.IsFullLoaded = true;

            outFile.Close();

        }





        #endregion

             #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                // Raise the PropertyChanged event, passing the name of the property whose value has changed.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion




    }
}
