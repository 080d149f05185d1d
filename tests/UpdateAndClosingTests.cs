/*
 * Checks the update check at start and what quitting does to the store. One session restarts the
 * app against a newer version, the same version, a missing update file and the check turned off.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MPAtool2.Tests
{
    public class UpdateAndClosingTests
    {
        [Fact]
        public void LaunchPromptsForAnotherVersionOnlyAndSaysWhenTheServerFails()
        {
            using (var phone = new PhoneSession())
            {
                // A different version with a notes line brings up the update box with forum and
                // download links.
                phone.WebFile("updates.example/MPAupdates.txt", "1.6.0\nnotes");
                phone.Start("cancel");
                Assert.Contains("--- Update ---\n1.6.0 is available.\n[forum thread]\n[download]\n", phone.Screen);
                phone.Act("tap download");
                Assert.Contains("WebBrowserTask: http://download.example/mpatool", phone.Output.ToString());
                phone.Act("quit");

                phone.WebFile("updates.example/MPAupdates.txt", "1.5.1");
                phone.Start();
                Assert.DoesNotContain("---", phone.Screen);
                phone.Act("quit");

                // Without the update file the check fails; the queued "ok" dismisses the
                // no-connection message.
                File.Delete(Path.Combine(PhoneSession.WebFolder, "updates.example/MPAupdates.txt"));
                phone.Start("ok");
                Assert.EndsWith("No connection to update server\n", phone.Output.ToString());
                new AppSettings().UpdateSetting = false;
                phone.Act("quit");

                // With UpdateSetting off, a start must send no further request to the update host.
                int requests = PhoneSession.Requests.Count(request => request.Contains("updates.example"));
                phone.Start();
                Assert.Equal(requests, PhoneSession.Requests.Count(request => request.Contains("updates.example")));
            }
        }

        [Fact]
        public void QuittingClosesTheAppAndEmptiesTheStoreRoot()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start("cancel");
                Assert.NotEmpty(PhoneSession.Store.GetFileNames());

                // Back on the main page closes the app, which leaves no files at the store's root.
                phone.Act("back");

                Assert.False(phone.Phone.IsRunning);
                Assert.Empty(PhoneSession.Store.GetFileNames());
            }
        }
    }
}
