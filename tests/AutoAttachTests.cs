using System.Collections.Generic;
using System.Windows.Input;
using Xunit;

namespace MPAtool2.Tests
{
    public class AutoAttachTests
    {
        [Fact]
        public void EveryArtistGetsItsPictureAndTheCompletionPromptCanBeTurnedOff()
        {
            using (var phone = new PhoneSession())
            {
                PhoneSession.Music("Alpha", "Beta", "Gamma");
                phone.Pictures("Alpha", 300, 600);
                phone.Pictures("Beta", 600, 300);
                phone.Pictures("Gamma", 400, 400);
                phone.Start("cancel");
                var progress = new List<double>();
                PhoneSession.ViewModel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "attachProgress")
                    {
                        progress.Add(PhoneSession.ViewModel.attachProgress);
                    }
                };

                phone.Act("tap Auto attach");
                Assert.Contains("1. Alpha | image 126x252\n2. Beta | image 126x63\n3. Gamma | image 126x126\n", phone.Screen);
                phone.Act("tap start");

                Assert.Equal(3, PhoneSession.DummyTracks().Length);
                Assert.Equal(3, PhoneSession.AttachedPictures().Length);
                Assert.Equal(new[] { 1 / 3.0, 2 / 3.0 }, progress);
                Assert.Contains("--- Attachment completed ---", phone.Screen);
                phone.Act("tap don't show this again");
                phone.Act("tap ok");
                Assert.DoesNotContain("Attachment completed", phone.Screen);
                Assert.False(new AppSettings().ShowDonePrompt);
            }
        }

        [Fact]
        public void StopLetsTheCurrentPictureFinishAndStartsNoOther()
        {
            using (var phone = new PhoneSession())
            {
                PhoneSession.Music("Alpha", "Beta");
                phone.Pictures("Alpha", 300, 600);
                phone.Pictures("Beta", 300, 600);
                phone.Start("cancel");
                phone.Act("tap Auto attach");

                phone.Phone.Invoke(() =>
                {
                    ((ICommand)PhoneSession.ViewModel.AutoAttachCommand).Execute(null);
                    ((ICommand)PhoneSession.ViewModel.StopAttachCommand).Execute(null);
                });

                Assert.Contains("\tAlpha\t", Assert.Single(PhoneSession.DummyTracks()));
                Assert.False(PhoneSession.ViewModel.IsAttaching);
                Assert.DoesNotContain("Attachment completed", phone.Screen);
            }
        }

        [Fact]
        public void ArtistsWithoutPictureArePassedOverAndTheRunCompletesWithoutThumbnails()
        {
            using (var phone = new PhoneSession())
            {
                PhoneSession.Music("Alpha", "Beta", "Gamma", "Delta");
                phone.Pictures("Beta", 300, 600);
                phone.Pictures("Delta", 300, 600);
                phone.Start("cancel");
                new AppSettings().ThumbnailPreviewSetting = false;
                phone.Act("tap Auto attach");
                phone.Act("tap start");

                Assert.Equal(2, PhoneSession.DummyTracks().Length);
                Assert.Contains("--- Attachment completed ---", phone.Screen);
            }
        }

        [Fact]
        public void RunOnAnEmptyLibraryCompletesAtOnce()
        {
            using (var phone = new PhoneSession())
            {
                PhoneSession.Music();
                phone.Start("cancel");
                phone.Act("tap Auto attach");
                phone.Act("tap start");

                Assert.Contains("--- Attachment completed ---", phone.Screen);
                Assert.False(PhoneSession.ViewModel.IsAttaching);
            }
        }
    }
}
