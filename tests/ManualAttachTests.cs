using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MPAtool2.Data;
using MPAtool2.ViewModel;
using SkiaSharp;
using Xunit;

namespace MPAtool2.Tests
{
    public class ManualAttachTests
    {
        [Fact]
        public void PickedPictureIsPreviewedAndAttached()
        {
            using (var phone = new PhoneSession())
            {
                // One track line per artist goes into music.txt on the phone storage.
                PhoneSession.Music("Alpha", "Beta Band", "Zed");
                // Sizes come in width and height pairs: 600x900 and 900x600; the loop index steps
                // by 2, so the files are picture0.jpg and picture2.jpg.
                phone.Pictures("Beta Band", 600, 900, 900, 600);
                phone.Start("cancel");
                // With Changes set to 6, the test expects the stored file to be Background7.jpg
                // and the dummy track to carry the number 7.
                new AppSettings().Changes = 6;

                phone.Act("tap Manual attach");
                phone.Act("tap Beta Band");
                // The thumbnails are 126 wide at the same aspect: 600x900 gives 900*126/600 = 189,
                // and 900x600 gives 600*126/900 = 84.
                Assert.Contains("1. image 126x189\n2. image 126x84\n", phone.Screen);
                phone.Act("select 1");

                // The preview is scaled to the default vertical resolution of 500: 600x900 becomes
                // 600*500/900 ≈ 333 wide, and the stored JPEG is 500 high.
                Assert.StartsWith("=== PreviewPage ===\nimage 333x500\n", phone.Screen);
                using (SKCodec stored = SKCodec.Create(PhoneSession.Store.OpenFile("Background7.jpg", FileMode.Open)))
                {
                    Assert.Equal(SKEncodedImageFormat.Jpeg, stored.EncodedFormat);
                    Assert.Equal(500, stored.Info.Height);
                }
                // The "ok" answers the box that apply brings up before the attach runs.
                phone.Act("tap apply", "ok");

                Assert.Contains("Attachment process completed!", phone.Output.ToString());
                // The dummy track line holds the file, the number 7, the dummy title, a duration
                // of 30000 and the artist.
                Assert.StartsWith("dummy.mp3\t7\t...dummy\t30000\tBeta Band\t", Assert.Single(PhoneSession.DummyTracks()));
                Assert.Single(PhoneSession.AttachedPictures());
                // The temporary Background7.jpg is gone after the attach, and the app is back on
                // the manual attach page.
                Assert.False(PhoneSession.Store.FileExists("Background7.jpg"));
                Assert.StartsWith("=== ManualAttachPage ===", phone.Screen);
            }
        }

        [Fact]
        public void SearchNameLinkAndPhotoChooserEachLoadPictures()
        {
            using (var phone = new PhoneSession())
            {
                PhoneSession.Music("Alpha");
                phone.Pictures("Beta Band", 400, 800);
                // The photo lives in the host's temp folder, outside the phone storage, and its
                // path is later handed to the chooser as the answer.
                string photo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
                PhoneSession.Jpeg(photo, 1000, 1000);
                phone.Start("cancel");
                phone.Act("tap Manual attach");
                phone.Act("tap Alpha");
                Assert.DoesNotContain("1. image", phone.Screen);

                phone.Act("tap edit name");
                phone.Act("type Beta Band");
                phone.Act("tap change");
                // Searching under "Beta Band" loads its 400x800 picture, whose 126-wide thumbnail
                // is 800*126/400 = 252 high.
                Assert.Contains("1. image 126x252", phone.Screen);

                phone.Act("tap link");
                phone.Act("type not a link");
                phone.Act("tap download");
                // A text that is not a link downloads nothing, and the link box stays open.
                Assert.Contains("--- Picture from a link ---", phone.Screen);
                phone.Act("type http://ws.audioscrobbler.com/2.0/artist/Beta%20Band/picture0.jpg");
                phone.Act("tap download");
                // The 400x800 picture is scaled to a height of 500, giving 250x500.
                Assert.StartsWith("=== PreviewPage ===\nimage 250x500\n", phone.Screen);

                phone.Act("back");
                // The chooser's answer is the photo's host path; 1000x1000 scales to 500x500.
                phone.Act("tap my pictures", photo);
                Assert.StartsWith("=== PreviewPage ===\nimage 500x500\n", phone.Screen);
                File.Delete(photo);
            }
        }

        [Fact]
        public void ArtistsGroupUnderTheirLetterADigitOrOther()
        {
            // The names cover a lowercase and an uppercase initial, a digit and an umlaut.
            var artists = new ObservableCollection<ArtistViewModel>(
                new[] { "beta", "Abba", "2raumwohnung", "Ärzte", "Zed" }.Select(name => new ArtistViewModel { Name = name }));

            var groups = CollectionHelpers.CreateGroupedOC(artists);

            // There are 28 groups: "#" for digits first, then a to z, then "@" for anything else.
            Assert.Equal("#abcdefghijklmnopqrstuvwxyz@", string.Concat(groups.Select(group => group.Title)));
            Assert.Equal("2raumwohnung", groups[0].Single().Name);
            Assert.Equal("Abba", groups[1].Single().Name);
            Assert.Equal("beta", groups[2].Single().Name);
            Assert.Equal("Zed", groups[26].Single().Name);
            Assert.Equal("Ärzte", groups[27].Single().Name);

            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under ru-RU a Cyrillic initial gets its own lowercase key, while "Ä" still falls
            // under "@"; the finally block puts the culture back so that later tests run under the
            // original culture.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                Assert.Equal("я", new ArtistViewModel { Name = "Ядро" }.Key);
                Assert.Equal("@", new ArtistViewModel { Name = "Ärzte" }.Key);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FeedItemsWithoutContentAreSkippedAndThePreviewFollowsTheThumbnailSetting()
        {
            using (var phone = new PhoneSession())
            {
                // The first item has a thumbnail but no media:content, so it must be skipped; the
                // second has both.
                phone.WebFile("ws.audioscrobbler.com/2.0/artist/Feed/images.rss",
                    "<rss xmlns:media=\"http://search.yahoo.com/mrss/\"><channel>"
                    + "<item><media:thumbnail url=\"http://pictures.example/lone.jpg\"/></item>"
                    + "<item><media:content url=\"http://pictures.example/full.jpg\" width=\"1000\" height=\"500\"/>"
                    + "<media:thumbnail url=\"http://pictures.example/thumbnail.jpg\"/></item>"
                    + "</channel></rss>");
                phone.Start("cancel");
                var artist = new ArtistViewModel { Name = "Feed", SearchName = "Feed" };

                // LoadLastFMPictures runs through the phone host's Invoke.
                phone.Phone.Invoke(artist.LoadLastFMPictures);
                PictureViewModel picture = Assert.Single(artist.PicturesList);
                Assert.Equal("http://pictures.example/thumbnail.jpg", picture.PreviewUri.AbsoluteUri);
                Assert.Equal("http://pictures.example/full.jpg", picture.FullUri.AbsoluteUri);
                Assert.Equal(240, picture.RectangleHeight);
                // The first picture loaded becomes the selected one.
                Assert.Same(picture, artist.selectedPicture);

                // With thumbnail preview off, the preview uses the full picture's URL.
                new AppSettings().ThumbnailPreviewSetting = false;
                phone.Phone.Invoke(artist.LoadLastFMPictures);
                Assert.Equal("http://pictures.example/full.jpg", Assert.Single(artist.PicturesList).PreviewUri.AbsoluteUri);
            }
        }

        [Fact]
        public void NextAndPreviousPictureWrapAround()
        {
            var artist = new ArtistViewModel();
            foreach (string name in new[] { "a.jpg", "b.jpg", "c.jpg" })
            {
                artist.PicturesList.Add(new PictureViewModel { IsoStoreFileName = name });
            }
            // Starting at the last of three pictures makes next wrap to 0 and previous wrap back
            // to 2.
            artist.SelectedIndex = 2;

            ((ICommand)artist.SetNextPictureCommand).Execute(null);
            Assert.Equal(0, artist.SelectedIndex);
            Assert.Equal("a.jpg", artist.selectedPicture.IsoStoreFileName);
            ((ICommand)artist.SetLastPictureCommand).Execute(null);
            Assert.Equal(2, artist.SelectedIndex);
            Assert.Equal("c.jpg", artist.selectedPicture.IsoStoreFileName);
        }

        [Fact]
        public void MissingDummyTrackShowsItsMessageAndTheStoredPictureIsDropped()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start("cancel");
                // The start copied the dummy track into the store; deleting it here sets up the
                // failure path.
                PhoneSession.Store.DeleteFile("dummy.mp3");
                var picture = new PictureViewModel { ArtistName = "Alpha" };
                bool completed = false;

                // The "ok" is queued before the call so that it answers the missing-dummy message.
                phone.Answer("ok");
                phone.Phone.Invoke(() =>
                {
                    var bitmap = new BitmapImage();
                    // A 100x200 JPEG made with SkiaSharp feeds the BitmapImage that gets saved.
                    bitmap.SetSource(new MemoryStream(new SKBitmap(100, 200).Encode(SKEncodedImageFormat.Jpeg, 90).ToArray()));
                    picture.SaveImageToIsoStore(bitmap);
                    var attacher = new PictureAttacher();
                    attacher.AttachCompleted += (sender, e) => completed = true;
                    // After this attach, the completed event must still be raised, the stored
                    // Background1.jpg and the picture's file name must be dropped, and music.txt
                    // must never be written.
                    attacher.StartAttach(picture);
                });

                Assert.Contains("The dummy track is missing.", phone.Output.ToString());
                Assert.True(completed);
                Assert.Null(picture.IsoStoreFileName);
                Assert.False(PhoneSession.Store.FileExists("Background1.jpg"));
                Assert.False(File.Exists(PhoneStandIn.PhoneStorage.PathOf("music.txt")));
            }
        }
    }
}
