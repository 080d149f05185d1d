/*
 * Loads the JPG pictures from one fixed phone folder into an observable list for display.
 * GetPictures gets the matching files from the root tools file browser and copies each one into
 * the application's isolated storage under its file name. It then builds a bitmap from the copied
 * bytes and adds it to the list with the source path. IsPicturesLoaded is false while a load runs
 * and becomes true after the last item is added, and both properties raise PropertyChanged when
 * set, so a bound view can tell a running load from a finished one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WP7RootToolsSDK;

namespace MPAtool2.Data
{
    public class FileBrowserData : INotifyPropertyChanged
    {
        /// <summary>
        /// Pairs the phone path of a picture with the bitmap decoded from its isolated storage
        /// copy.
        /// </summary>
        public class ImageItem
        {
                 string path;
                 public string Path 
                 {
                     get
                     {
                         return path;
                     }
                     set
                     {
                         path = value;
                     }
                 }

                 System.Windows.Media.Imaging.BitmapImage bitmap;
                 public System.Windows.Media.Imaging.BitmapImage Bitmap
                 {
                     get
                     {
                         return bitmap;
                     }
                     set
                     {
                         bitmap = value;
                     }
                 }
        }

        private ObservableCollection<ImageItem> PictureListValue = null;
        public ObservableCollection<ImageItem> PictureList
        {
            get
            {
                return PictureListValue;
            }
            set
            {
                PictureListValue = value;
                OnPropertyChanged("PictureList");
            }
        }        


        /// <summary>
        /// The backing field is public, so assigning it directly skips the PropertyChanged notice
        /// that the private setter raises.
        /// </summary>
        public bool IsPicturesLoadedValue;
        public bool IsPicturesLoaded
        { 
            get{
                return IsPicturesLoadedValue;
            }
            private set{
                IsPicturesLoadedValue = value;
                OnPropertyChanged("IsPicturesLoaded");
            }
        }

        FileBrowser rootService = new FileBrowser();

        public FileBrowserData()
        {
            PictureList = new ObservableCollection<ImageItem>();
            IsPicturesLoaded = false;
        }

        /// <summary>
        /// Runs synchronously on the calling thread. The list is cleared first, so a second call
        /// replaces the items rather than appending to them. If a copy throws, IsPicturesLoaded
        /// stays false and the list holds only the items added before the failure.
        /// </summary>
        public void GetPictures()
        {
            IsPicturesLoaded = false;
            PictureList.Clear();

            // Get all JPG pictures in the current folder
            Folder currentFolder = FileSystem.GetFolder("\\My Documents\\Zune\\Content\\0800\\");
            // Only entries of the .jpg type are returned, and each one is copied in the loop
            // below.
            List<FileSystemEntry> imageFiles = rootService.GetFilesWithTypeXFromFolder(currentFolder, ".jpg");

            //copy folder on phone to isolated storage
            foreach (var image in imageFiles)
            {
                FileStream file = new FileStream(image.Path);
                var imageItem = new ImageItem()
                {
                    Bitmap = CopyBitmapToIsolatedStorage(image),
                    Path = image.Path
                };
                PictureList.Add(imageItem);
                file.Close();
            }

            IsPicturesLoaded = true;
        }

        /// <summary>
        /// Copies the file at item.Path into isolated storage under item.Name, then decodes the
        /// bitmap from that copy rather than from the phone path. Any earlier copy with the same
        /// name is deleted first and replaced.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage CopyBitmapToIsolatedStorage(FileSystemEntry item)
        {
            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();

            using (System.IO.IsolatedStorage.IsolatedStorageFile iso = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            {
                string fileName = item.Name;
                //if the file exists already, delete it so FileCopy doesn't throw an error
                if (iso.FileExists(fileName))
                { 
                    iso.DeleteFile(fileName); 
                }

                //copy pictures on phone into isolated storage
                FileStream file = new FileStream(item.Path);

                using (System.IO.IsolatedStorage.IsolatedStorageFileStream fileStream = iso.CreateFile(fileName))
                {
                    //load image to stream
                    byte[] imgBuffer = new byte[file.Length];
                    int l;
                    // The buffer is as long as the whole source file, so one read usually fills it
                    // and the next read returns 0, which ends the loop. Shorter reads are written
                    // piece by piece using their length l.
                    while ((l = file.Read(imgBuffer, 0, imgBuffer.Length)) > 0)
                    {
                        fileStream.Write(imgBuffer, 0, l);
                    }
                    // The stream is still open after writing; the bitmap is read from its start
                    // before it is disposed.
                    fileStream.Position = 0;
                    image.SetSource(fileStream);
                    file.Close();
                }
            }

            return image;
        }

        #region INOTIFYPROPERTYCHANGE STUFF
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event when no handler is attached, for example
            // while the constructor sets the initial values.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
