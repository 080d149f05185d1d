/*
 * Covers start-up and the main menu. The first start shows the welcome prompt, opens the how-to
 * page and copies dummy.mp3 into the isolated store, and a later start in the same session goes
 * straight to the main page. The other tests cover AppSettings defaults and persistence, including
 * what Reset keeps, and FileBrowser's dummy copy and store clearing. Restarts within one
 * PhoneSession keep the store and phone storage, which is what makes the second start differ from
 * the first.
 */
using System.IO;
using Xunit;

namespace MPAtool2.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void FirstStartWelcomesAndOpensTheHowToPageAndTheMenuOpensEachPage()
        {
            using (var phone = new PhoneSession())
            {
                // The "ok" accepts the welcome prompt, after which the how-to page opens and the
                // dummy track is in the store.
                phone.Start("ok");

                Assert.Contains("*** Welcome ***", phone.Output.ToString());
                Assert.StartsWith("=== HowToPage ===", phone.Screen);
                Assert.True(PhoneSession.Store.FileExists("dummy.mp3"));
                phone.Act("back");
                // Each of these menu entries must leave the main page, and back returns to it for
                // the next entry.
                foreach (string entry in new[] { "Manual attach", "Auto attach", "Settings", "About" })
                {
                    phone.Act("tap " + entry);
                    Assert.DoesNotContain("MainPage", phone.Screen);
                    phone.Act("back");
                }
                phone.Act("tap Delete pictures");
                Assert.Contains("--- Delete pictures ---", phone.Screen);
                phone.Act("back");
                // After Delete pictures and back, the main menu is shown again, with About as its
                // fifth entry.
                Assert.Contains("5. About | version, translations and changelog", phone.Screen);
                phone.Act("quit");

                // No answers are queued, so the test fails if this second start brings up any
                // prompt.
                phone.Start();
                Assert.StartsWith("=== MainPage ===", phone.Screen);
            }
        }

        [Fact]
        public void AppSettingsKeepValuesAcrossStartsAndResetKeepsLaunchAndCounter()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start("cancel");
                var settings = new AppSettings();
                // These are the defaults after a first start, in the order of the list below;
                // isFirstLaunch is already false at this point.
                Assert.Equal(new object[] { true, true, true, false, 70, 500, 0, false, true },
                    new object[] { settings.ThumbnailPreviewSetting, settings.UpdateSetting, settings.BrowseDatabaseSetting, settings.HTTPSSetting,
                        settings.CompressionSetting, settings.ResolutionSetting, settings.Changes, settings.isFirstLaunch, settings.ShowDonePrompt });
                settings.ResolutionSetting = 800;
                settings.HTTPSSetting = true;
                settings.Changes = 4;
                // Quitting and starting again checks that the changed values were stored and not
                // only held in memory.
                phone.Act("quit");

                phone.Start();
                settings = new AppSettings();
                Assert.Equal(800, settings.ResolutionSetting);
                Assert.True(settings.HTTPSSetting);
                // Reset brings the defaults back but keeps Changes at 4 and isFirstLaunch false.
                settings.Reset();
                Assert.Equal(500, settings.ResolutionSetting);
                Assert.False(settings.HTTPSSetting);
                Assert.Equal(4, settings.Changes);
                Assert.False(settings.isFirstLaunch);
            }
        }

        [Fact]
        public void DummyIsCopiedOnceAndClearingLeavesSubfolders()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start("cancel");
                // Overwriting the dummy with a "kept" marker shows that the copy call leaves an
                // existing dummy.mp3 alone.
                using (var writer = new StreamWriter(PhoneSession.Store.OpenFile("dummy.mp3", FileMode.Create)))
                {
                    writer.Write("kept");
                }
                new FileBrowser().CopyMp3DummyToIsolatedStorage();
                using (var reader = new StreamReader(PhoneSession.Store.OpenFile("dummy.mp3", FileMode.Open)))
                {
                    Assert.Equal("kept", reader.ReadToEnd());
                }

                PhoneSession.Store.CreateDirectory("folder");
                PhoneSession.Store.CreateFile("folder/inside.jpg").Dispose();
                // Clearing removes only the files at the store's root, so the file inside the
                // subfolder survives.
                new FileBrowser().ClearIsolatedStorage();
                Assert.Empty(PhoneSession.Store.GetFileNames());
                Assert.True(PhoneSession.Store.FileExists("folder/inside.jpg"));
            }
        }
    }
}
