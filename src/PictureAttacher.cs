/*
 * Attaches a picture to an artist by adding a placeholder track to the media library through the
 * ZuneLib COM interface, with the picture file as the artist background image. StartAttach
 * downloads the full image first if it has not been stored yet, and Attach then runs when the
 * download finishes. After the add attempt the stored file is deleted, and AttachCompleted is
 * raised whether the attempt succeeded or failed. Only one picture can be handled at a time,
 * because the current picture is kept in the shared pvm field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MPAtool2.ViewModel;
using System.Reflection;
using System.IO.IsolatedStorage;
using MPAtool2.Localization;

namespace MPAtool2
{
    public class PictureAttacher
    {
        CZuneLibClass cls;
        IZuneLibInterface intrfc;

        public event EventHandler AttachCompleted;
        protected virtual void OnAttachCompleted(EventArgs e)
        {
            if (AttachCompleted != null)
            {
                AttachCompleted(this, e);
            }
        }
        MainViewModel vm = Application.Current.Resources["MainViewModelDataSource"] as MainViewModel;
        PictureViewModel pvm;

        public PictureAttacher()
        {
            // Uses reflection to call the non-public RegisterComDll so that ZuneLib.dll is
            // registered before CZuneLibClass is created. Any failure here throws from the
            // constructor.
            Assembly asm = Assembly.Load("Microsoft.Phone.InteropServices, Version=7.0.0.0, Culture=neutral, PublicKeyToken=24eec0d8c86cda1e");
            Type type = asm.GetType("Microsoft.Phone.InteropServices.ComBridge");
            MethodInfo mi = type.GetMethod("RegisterComDll", BindingFlags.Static | BindingFlags.NonPublic);
            mi.Invoke(null, new object[] { "ZuneLib.dll", new Guid("5894B867-A492-4539-BC82-53CABEC5E711") });
            this.cls = new CZuneLibClass();

            this.intrfc = (IZuneLibInterface)cls;
        }

        /// <summary>
        /// A null picture raises completion straight away. Otherwise Attach runs either after
        /// DownloadCompleted fires or directly, if the file is already in isolated storage.
        /// </summary>
        public void StartAttach(PictureViewModel picture)
        {
            if (picture != null)
            {
                this.pvm = picture;
                if (pvm.IsoStoreFileName == null)
                {
                    pvm.DownloadCompleted += new EventHandler(this.Attach);
                    pvm.DownloadFullImage();
                }
                else
                {
                    this.Attach(null, null);
                }
            }
            else
            {
                this.OnAttachCompleted(new EventArgs());
            }
        }

        private void Attach(Object sender, EventArgs e)
        {
            // Unsubscribing also runs on the direct-call path. Removing a handler that was never
            // added has no effect.
            this.pvm.DownloadCompleted -= this.Attach;

            string filename = pvm.IsoStoreFileName;

            // The track number comes from the file name: the text after the first 'd' and before
            // the next '.'. For example, "d7.jpg" gives "7.jpg", then "7", then 7, and the genre
            // becomes " dummy7". A parse failure throws inside this try and is reported as an
            // unknown error.
            try
            {
                //empty tag-placeholders will be filled with dummys
                intrfc.AddMusicToZuneLibrary("dummy.mp3", Convert.ToInt32((filename.Split('d')[1]).Split('.')[0]), "...dummy",
                    30000, pvm.ArtistName, " dummy" + Convert.ToInt32((filename.Split('d')[1]).Split('.')[0]).ToString(), "...dummy", "...dummy", "2011-01-01",
                    "dummycover.jpg", filename, filename);
            }
            catch (Exception ex)
            {
                string message;
                // Two known exception messages map to localized texts, and any other message is
                // shown with a prefix.
                switch (ex.Message)
                {
                    case "0x80330001":
                        message = AppResources.ZuneError;
                        break;
                    case "0x80330004":
                        message = AppResources.DummyError;
                        break;
                    default:
                        message = "unknown Error: " + ex.Message;
                        break;
                }
                System.Windows.MessageBox.Show(message);
            }

            // Runs even after an error, so the downloaded file is always removed. Clearing
            // IsoStoreFileName forces a new download on the next attach.
            this.CleanUp(filename);

            this.OnAttachCompleted(new EventArgs());
        }

        /// <summary>
        /// delete files, no need to keep filesize here, after attaching
        /// </summary>
        /// <param name="_filename">isostore filename</param>
        public void CleanUp(string _filename)
        {
            // Relies on pvm, which StartAttach has already set.
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (isoStore.FileExists(_filename))
            {
                isoStore.DeleteFile(_filename);
            }
            pvm.IsoStoreFileName = null;
        }
    }
}
