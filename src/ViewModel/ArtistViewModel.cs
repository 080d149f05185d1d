/*
 * Holds one artist for the views: a display name, a search name, a grouping key, and a list of
 * pictures fetched from the Last.fm images RSS feed for the search name. LoadLastFMPictures clears
 * the list and starts an asynchronous download. The completion handler parses the feed into
 * PictureViewModel items, marks the load as done and picks a random picture as the current
 * selection. The next and previous commands then move SelectedIndex around the list, wrapping at
 * either end, and set selectedPicture to match. Every public setter raises PropertyChanged, so
 * bound views follow each step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.ComponentModel;
using System.Xml.Linq;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;

namespace MPAtool2.ViewModel
{
    public class ArtistViewModel : INotifyPropertyChanged 
    {
        private string NameValue = null;
        public string Name
        {
            get
            {
                return NameValue;
            }
            set
            {
                NameValue = value;
                OnPropertyChanged("Name");
            }
        }

        private string KeyValue = null;
        /// <summary>
        /// Computed from the first character of Name on first read and then cached, so later
        /// changes to Name do not change it, and no PropertyChanged is raised for it. Name must be
        /// non-empty at that first read. "Zed" gives "z" and "7th" gives "#". A first letter in the
        /// Cyrillic range а to я is kept only when the current culture is ru-RU, and anything else
        /// gives "@".
        /// </summary>
        public string Key
        {
            get
            { 
                  if(KeyValue == null)
                  {
                      char _key = Char.ToLower(Name[0]);

                      if (_key >= 'a' && _key <= 'z')
                      {
                          KeyValue = _key.ToString();
                      }
                      else if(Char.IsDigit(_key)) 
                      {
                          KeyValue = "#";
                      }
                      else if (System.Globalization.CultureInfo.CurrentCulture.Name == "ru-RU" && _key >= '\u0430' && _key <= '\u044F')
                      {
                          KeyValue = _key.ToString();
                      }
                      else
                      {
                          KeyValue = "@";
                      }
                  }
                  return KeyValue;
            }
        }

        private string SearchNameValue = null;
        public string SearchName
        {
            get
            {
                return SearchNameValue;
            }
            set
            {
                SearchNameValue = value;
                OnPropertyChanged("SearchName");
            }
        }


        private ObservableCollection<PictureViewModel> PicturesListValue = null;
        public ObservableCollection<PictureViewModel> PicturesList
        {
            get
            {
                return PicturesListValue;
            }
            set
            {
                PicturesListValue = value;
                OnPropertyChanged("PicturesList");
            }
        }

        /// <summary>
        /// Counts the items added by the last completed load. It is reset to 0 when a load starts,
        /// and the navigation commands leave it alone.
        /// </summary>
        private int picCountValue = 0;
        public int picCount
        {
            get
            {
                return picCountValue;
            }
            set
            {
                picCountValue = value;
                OnPropertyChanged("picCount");
            }
        }

        /// <summary>
        /// Index of the current picture in PicturesList. The commands keep it between 0 and Count -
        /// 1 by wrapping.
        /// </summary>
        private int SelectedIndexValue = 0;
        public int SelectedIndex
        {
            get
            {
                return SelectedIndexValue;
            }
            set
            {
                SelectedIndexValue = value;
                OnPropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// One client is reused for every load. Its completion handler is attached for each request
        /// and detached when that request finishes.
        /// </summary>
        private WebClient webClient = null;

        private bool IsPicturesLoadedValue = false;
        public bool IsPicturesLoaded
        {
            get
            {
                return IsPicturesLoadedValue;
            }
            set
            {
                IsPicturesLoadedValue = value;
                OnPropertyChanged("IsPicturesLoaded");
            }
        }

        private PictureViewModel selectedPictureValue = null;
        public PictureViewModel selectedPicture
        {
            get
            {
                return selectedPictureValue;
            }
            set
            {
                selectedPictureValue = value;
                OnPropertyChanged("selectedPicture");
            }
        }

        public DelegateCommand SetNextPictureCommand { get; private set; }
        public DelegateCommand SetLastPictureCommand { get; private set; }

        public ArtistViewModel()
        {
            IsPicturesLoaded = false;
            PicturesList = new ObservableCollection<PictureViewModel>();
            webClient = new WebClient();
            SetNextPictureCommand = new DelegateCommand(SetNextPicture);
            SetLastPictureCommand = new DelegateCommand(SetLastPicture);
        }

        public void LoadLastFMPictures()
        {
            PicturesList.Clear();
            picCount = 0;
            string httpsSuffix = "";

            AppSettings appsettings = new AppSettings();
            if (appsettings.HTTPSSetting)
                httpsSuffix = "s";

            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadCompleted);
            webClient.DownloadStringAsync(new Uri("http"+ httpsSuffix + "://ws.audioscrobbler.com/2.0/artist/" + SearchName + "/images.rss"));
        }

        void webClient_DownloadCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Detaching here keeps the handler from piling up, because each LoadLastFMPictures
            // call attaches it again.
            webClient.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(webClient_DownloadCompleted);
            // On a download error or cancellation nothing is parsed and IsPicturesLoaded keeps its
            // old value. The selection code below still runs, on the list that was cleared when
            // the load started.
            if ((e.Error == null) && (!e.Cancelled))
            {
                AppSettings appsettings = new AppSettings();

                // Any parse failure is caught and its text shown in a message box. This includes a
                // missing url, width or height attribute, a non-numeric size, or more than one
                // content element in an item. Items added before the failure stay in the list.
                try
                {
                    //Result will be the XML response
                    XElement lastFMResult = XElement.Parse(e.Result);
                    IEnumerable<XElement> descendants = lastFMResult.Descendants(XName.Get("item"));
                    foreach (var item in descendants)
                    {
                        // The content and thumbnail elements are in the Media RSS namespace; an
                        // item without content or thumbnail is skipped.
                        XElement imageContent = item.Descendants(XName.Get("content", "http://search.yahoo.com/mrss/")).SingleOrDefault();
                        XElement thumbContent = item.Descendants(XName.Get("thumbnail", "http://search.yahoo.com/mrss/")).SingleOrDefault();
                        if (imageContent != null && thumbContent != null)
                        {
                            string fullUri = imageContent.Attribute(XName.Get("url")).Value;
                            string thumbnailUri = thumbContent.Attribute(XName.Get("url")).Value;
                            int imgWidth = Convert.ToInt32(imageContent.Attribute(XName.Get("width")).Value);
                            int imgHeight = Convert.ToInt32(imageContent.Attribute(XName.Get("height")).Value);
                            // Height over width: 500x1000 gives 2, 1000x500 gives 0.5.
                            double scaleFactor = (double)imgHeight / imgWidth;
                            string previewUri;

                            // The preview uses the thumbnail URL in thumbnail mode and the full
                            // image URL otherwise. FullUri and ThumbnailUri are set either way.
                            if (appsettings.ThumbnailPreviewSetting) 
                            {
                                previewUri = thumbContent.Attribute(XName.Get("url")).Value;
                            }
                            else
                            {
                                previewUri = imageContent.Attribute(XName.Get("url")).Value;
                            }

                            PictureViewModel picItem = new PictureViewModel();
                            picItem.ArtistName = this.Name;
                            picItem.PreviewUri = new Uri(previewUri);
                            picItem.FullUri = new Uri(fullUri);
                            picItem.ThumbnailUri = new Uri(thumbnailUri);
                            // Height follows from a 480 pixel display width times the ratio, e.g.
                            // 2 * 480 = 960 and 0.5 * 480 = 240.
                            picItem.RectangleHeight = (int)(scaleFactor * 480);

                            PicturesList.Add(picItem);

                            picCount++;
                        }
                    }
                    IsPicturesLoaded = true;
                }
                catch (Exception err)
                {
                    System.Windows.MessageBox.Show(err.ToString());
                }
            }

            // Picks a random starting picture. The upper bound of Next is exclusive, so Next(0,
            // maxIndex + 1) returns 0 to maxIndex, that is 0 to 4 for five pictures. With one
            // picture maxIndex is 0 and the index stays 0. With none, selectedPicture keeps its
            // previous value.
            Random picturePicker = new Random();

            SelectedIndex = 0;
            int maxIndex = PicturesList.Count() - 1;

            if (maxIndex > 0)
            {
                SelectedIndex = picturePicker.Next(0, maxIndex + 1);
            }

            if(PicturesList.Count > 0)
                selectedPicture = PicturesList[SelectedIndex];
        }

        /// <summary>
        /// Moves forward and wraps at the end, so with three pictures index 2 goes back to 0. It
        /// then calls DownloadFullImage on the new selection. An empty list makes the command do
        /// nothing.
        /// </summary>
        void SetNextPicture()
        {
            if (PicturesList.Count == 0) return;

            if(SelectedIndex < PicturesList.Count - 1)
                SelectedIndex++;
            else
                SelectedIndex = 0;

            selectedPicture = PicturesList[SelectedIndex];
            selectedPicture.DownloadFullImage();
        }

        /// <summary>
        /// Mirrors SetNextPicture: index 0 wraps to the last item, which is 2 for three pictures.
        /// </summary>
        void SetLastPicture()
        {
            if (PicturesList.Count == 0) return;

            if (SelectedIndex > 0)
                SelectedIndex--;
            else
                SelectedIndex = PicturesList.Count - 1;

            selectedPicture = PicturesList[SelectedIndex];
            selectedPicture.DownloadFullImage();
        }

        /// <summary>
        /// Shifts code points from 0x3040 to 0x309F up by 0x60, so 0x3042 becomes 0x30A2. Every
        /// other character is lowercased with invariant rules.
        /// </summary>
        private char GetJapaneseGroupChar(char _key)
        {
            int code = _key;  // ひらがな
            if (code >= 0x3040 && code <= 0x309F)
            {
                return (char)(code + 0x60);
            }
            else
            {
                return Char.ToLowerInvariant(_key);  /*default*/
            }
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
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
