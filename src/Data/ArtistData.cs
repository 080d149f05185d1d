/*
 * Builds the artist list for the UI from the device media library when the object is constructed,
 * except in the design tool. LoadArtists copies each library artist into an ArtistViewModel, and
 * CollectionHelpers.CreateGroupedOC then sorts and buckets that flat list into letter groups held
 * in ArtistList. GetAllImages asks every artist in the flat list to load its pictures, and does
 * this only once per instance.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Xna.Framework.Media;
using MPAtool2.ViewModel;

namespace MPAtool2.Data
{
    public class ArtistData : INotifyPropertyChanged
    {
        /// <summary>
        /// The flat, ungrouped list. GetAllImages walks it, and the grouped ArtistList is built
        /// from it.
        /// </summary>
        ObservableCollection<ArtistViewModel> ArtistListTempValue = null;
        public ObservableCollection<ArtistViewModel> ArtistListTemp
        {
            get { return ArtistListTempValue; }
            set 
            {
                ArtistListTempValue = value;
                OnPropertyChanged("ArtistListTemp");
            }
        }

        /// <summary>
        /// The setter skips the PropertyChanged notification when it is given the same collection
        /// instance.
        /// </summary>
        ObservableCollection<GroupedOC<ArtistViewModel>> ArtistListValue = null;
        public ObservableCollection<GroupedOC<ArtistViewModel>> ArtistList
        {
            get
            {
                return ArtistListValue;
            }
            set
            {
                if (this.ArtistListValue == value)
                    return;

                this.ArtistListValue = value;
                this.OnPropertyChanged("ArtistList");
            }
        } 

        public bool IsArtistsLoaded { get; private set; }
        public bool IsAutoArtistsLoaded { get; private set; }

        public ArtistData()
	    {
            this.IsArtistsLoaded = false;
            if (!System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                ArtistListTemp = new ObservableCollection<ArtistViewModel>();
                // LoadArtists enumerates the whole library synchronously, so construction blocks
                // until every artist has been copied.
                ArtistListTemp = LoadArtists();
                ArtistList = CollectionHelpers.CreateGroupedOC(ArtistListTemp); 
            }
	    }

        public ObservableCollection<ArtistViewModel> LoadArtists()
        {
            ObservableCollection<ArtistViewModel> artists = new ObservableCollection<ArtistViewModel>();

            MediaLibrary library = new MediaLibrary();
            foreach (Artist artist in library.Artists)
            {
                ArtistViewModel artistItem = new ArtistViewModel();
                artistItem.Name = artist.Name;
                artistItem.SearchName = artist.Name;
                // Skips the artist named "...dummy", which is the placeholder album artist name
                // that PictureAttacher passes when it adds an entry to the library.
                if (artistItem.Name != "...dummy")
                { 
                    artists.Add(artistItem); 
                }
            }

            this.IsArtistsLoaded = true;

            return artists;
        }

        public void GetAllImages()
        {
            if (this.IsAutoArtistsLoaded == false)
            {
                foreach (var _artist in ArtistListTemp)
                {
                    _artist.LoadLastFMPictures();
                }
                // The flag is set only after the loop finishes, so if any call throws, the next
                // call starts again from the first artist.
                this.IsAutoArtistsLoaded = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
