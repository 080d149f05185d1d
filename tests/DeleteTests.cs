using System.IO;
using System.Linq;
using PhoneStandIn;
using WP7RootToolsSDK;
using Xunit;

namespace MPAtool2.Tests
{
    public class DeleteTests
    {
        /// <summary>
        /// Two pictures sit at the folder's top level and one sits in a subfolder, so deletion and
        /// listing are also checked below the top level; the registry line names the picture at
        /// index 1.
        /// </summary>
        private static readonly string[] Pictures =
        {
            PhoneSession.PictureFolder + "a.jpg", PhoneSession.PictureFolder + "b.jpg", PhoneSession.PictureFolder + "sub\\c.jpg"
        };

        private static PhoneSession StartWithPictures()
        {
            var phone = new PhoneSession();
            foreach (string picture in Pictures)
            {
                // Each picture is 300 wide and 500 high, which is where every "image 300x500" on
                // the screens comes from.
                PhoneSession.Jpeg(PhoneStorage.PathOf(picture), 300, 500);
            }
            // The registry value names Pictures[1], so that is the picture the last-played action
            // offers and deletes.
            File.WriteAllText(PhoneStorage.PathOf("registry.txt"),
                "HKEY_CURRENT_USER\\Software\\Microsoft\\Zune\\MusicVideoHub\\BackgroundImagePath=" + Pictures[1] + "\n");
            // The queued "cancel" answers the message box that a fresh start raises; the test
            // fails if the app asks for an answer that was not queued.
            phone.Start("cancel");
            phone.Act("tap Delete pictures");
            return phone;
        }

        [Fact]
        public void LastPlayedPictureIsDeletedOnOkAndNotOfferedOnceGone()
        {
            using (PhoneSession phone = StartWithPictures())
            {
                phone.Act("tap delete last played");
                Assert.Contains("--- Delete ---\nDelete this picture?\nimage 300x500\n", phone.Screen);
                // After "ok", only Pictures[1] is gone, and the sorted list of remaining phone
                // paths holds the other two.
                phone.Act("tap ok");
                Assert.Equal(new[] { Pictures[0], Pictures[2] }, PhoneSession.AttachedPictures());

                phone.Act("tap Delete pictures");
                phone.Act("tap delete last played");
                // The registry still names the deleted file, so the action now brings up no box;
                // no "---" header shows on the screen.
                Assert.DoesNotContain("---", phone.Screen);
            }
        }

        [Fact]
        public void DeleteAllEmptiesThePictureFolderOnOkOnly()
        {
            using (PhoneSession phone = StartWithPictures())
            {
                phone.Act("back");
                phone.Act("tap Delete pictures");
                // The "cancel" is queued with the tap and answers the confirmation, so all three
                // pictures must remain.
                phone.Act("tap delete all", "cancel");
                Assert.Equal(3, PhoneSession.AttachedPictures().Length);

                phone.Act("tap Delete pictures");
                phone.Act("tap delete all", "ok");
                Assert.Empty(PhoneSession.AttachedPictures());
            }
        }

        [Fact]
        public void BrowsedPictureIsDeletedAndLeavesTheList()
        {
            using (PhoneSession phone = StartWithPictures())
            {
                phone.Act("tap browse");
                // The browse list numbers every picture, the one in the subfolder included, and
                // shows each picture's size and phone path.
                Assert.Contains("1. image 300x500 | " + Pictures[0] + "\n2. image 300x500 | " + Pictures[1] + "\n3. image 300x500 | " + Pictures[2] + "\n", phone.Screen);
                phone.Act("tap " + Pictures[2]);
                phone.Act("tap ok");

                Assert.Equal(new[] { Pictures[0], Pictures[1] }, PhoneSession.AttachedPictures());
                // The deleted entry and its number must leave the list that is still on screen.
                Assert.DoesNotContain("3.", phone.Screen);
                Assert.DoesNotContain(Pictures[2], phone.Screen);
            }
        }

        [Fact]
        public void FileSearchGoesIntoSubfoldersAndMatchesTheExtensionAnywhere()
        {
            using (new PhoneSession())
            {
                // b.png must be skipped, c.jpg.bak must be found because the extension may stand
                // anywhere in the name, and d.jpg lies two folders down.
                foreach (string file in new[] { "a.jpg", "b.png", "c.jpg.bak", "sub/deeper/d.jpg" })
                {
                    string path = PhoneStorage.PathOf("\\folder\\" + file);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, "");
                }

                var found = new FileBrowser().GetFilesWithTypeXFromFolder(FileSystem.GetFolder("\\folder\\"), ".jpg");

                // The results come back as phone paths with backslashes, in the order shown.
                Assert.Equal(new[] { "\\folder\\a.jpg", "\\folder\\c.jpg.bak", "\\folder\\sub\\deeper\\d.jpg" }, found.Select(file => file.Path));
            }
        }
    }
}
