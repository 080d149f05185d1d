// Stand-in for ZuneLib.dll, the phone's native music library that the app reaches over COM. It
// is compiled into the app (there is no COM here). Adding a track reads the mp3 and the
// background picture from the app's isolated storage, appends the track to
// PHONE_ROOT/music.txt and copies the picture into the music hub's picture folder.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices;
using PhoneStandIn;

namespace MPAtool2
{
    public class CZuneLibClass : IZuneLibInterface
    {
        private const string PictureFolder = "\\My Documents\\Zune\\Content\\0800\\";

        public int GetZuneSyncStatus()
        {
            return 0;
        }

        /// <summary>
        /// A missing mp3 fails with 0x80330004.
        /// </summary>
        public void AddMusicToZuneLibrary(string pathToMp3File, int trackNumber, string trackTitle, int trackDurationMSec,
            string trackArtistName, string trackGenreTitle, string albumTitle, string albumArtistName,
            string albumReleaseDateIso8601, string pathToAlbumCoverArtImage, string pathToTrackArtistBackgroundImage,
            string pathToAlbumArtistBackgroundImage)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(pathToMp3File))
                {
                    throw new COMException("0x80330004");
                }
                string picture = PhoneStorage.PathOf(PictureFolder + Guid.NewGuid().ToString("N") + ".jpg");
                Directory.CreateDirectory(Path.GetDirectoryName(picture));
                using (Stream background = store.OpenFile(pathToTrackArtistBackgroundImage, FileMode.Open))
                using (Stream copy = File.Create(picture))
                {
                    background.CopyTo(copy);
                }
                string[] fields = { pathToMp3File, trackNumber.ToString(), trackTitle, trackDurationMSec.ToString(),
                    trackArtistName, trackGenreTitle, albumTitle, albumArtistName, albumReleaseDateIso8601,
                    pathToAlbumCoverArtImage, pathToTrackArtistBackgroundImage, pathToAlbumArtistBackgroundImage };
                Directory.CreateDirectory(PhoneStorage.Root);
                File.AppendAllText(PhoneStorage.PathOf("music.txt"), string.Join("\t", fields) + "\n");
            }
        }

        public int FlushMusicToZuneLibrary()
        {
            return 0;
        }
    }
}
