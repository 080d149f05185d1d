using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Http;
using PhoneStandIn;
using SkiaSharp;
using WebServer;
using Xunit;

// The app's statics, the phone's storage and the isolated store are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MPAtool2.Tests
{
    /// <summary>
    /// The app on the phone stand-in, driven as a user would, with a phone storage and a web
    /// folder of its own behind the stand-in web server, and an empty isolated store. The update
    /// file names this version, so that no update prompt comes in between.
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        public const string PictureFolder = "\\My Documents\\Zune\\Content\\0800\\";
        private static readonly StandInServer Server = StartServer();
        private readonly Queue<string> answers = new Queue<string>();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "mpatool-" + Guid.NewGuid().ToString("N"));

        public PhoneSession()
        {
            Environment.SetEnvironmentVariable("PHONE_ROOT", Path.Combine(folder, "phone"));
            Directory.CreateDirectory(PhoneStorage.Root);
            Server.Folder = Path.Combine(folder, "web");
            WebFile("updates.example/MPAupdates.txt", "1.5.1");
            IsolatedStorageFile.GetUserStoreForApplication().Remove();
            Output = new StringWriter();
            Phone = new PhoneHost(new Answers(answers), Output);
        }

        public PhoneHost Phone { get; private set; }

        public StringWriter Output { get; private set; }

        public string Screen { get { return Phone.Screen(); } }

        public static IList<string> Requests { get { return Server.Requests; } }

        public static string WebFolder { get { return Server.Folder; } }

        public static IsolatedStorageFile Store { get { return IsolatedStorageFile.GetUserStoreForApplication(); } }

        public static ViewModel.MainViewModel ViewModel { get { return (ViewModel.MainViewModel)App.Current.Resources["MainViewModelDataSource"]; } }

        /// <summary>
        /// Starts the app; the answers go to the message boxes and choosers that come up.
        /// </summary>
        public void Start(params string[] answers)
        {
            Answer(answers);
            Phone.Start(() => new App(), "/Views/MainPage.xaml");
        }

        public void Act(string action, params string[] answers)
        {
            Answer(answers);
            Phone.Act(action);
        }

        public void Answer(params string[] lines)
        {
            foreach (string line in lines)
            {
                answers.Enqueue(line);
            }
        }

        /// <summary>
        /// The music library: one track for each artist.
        /// </summary>
        public static void Music(params string[] artists)
        {
            File.WriteAllLines(PhoneStorage.PathOf("music.txt"), artists.Select(artist =>
                string.Join("\t", "song.mp3", "1", "Song", "1000", artist, "Pop", "Album", artist, "2011-01-01", "", "", "")));
        }

        /// <summary>
        /// Pictures that the stand-in last.fm holds for the artist, each a width and a height.
        /// </summary>
        public void Pictures(string artist, params int[] sizes)
        {
            for (int i = 0; i < sizes.Length; i += 2)
            {
                Jpeg(Path.Combine(Server.Folder, "ws.audioscrobbler.com/2.0/artist", artist, "picture" + i + ".jpg"), sizes[i], sizes[i + 1]);
            }
        }

        public void WebFile(string path, string text)
        {
            string file = Path.Combine(Server.Folder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public static void Jpeg(string file, int width, int height)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var bitmap = new SKBitmap(width, height))
            using (SKData jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
            {
                File.WriteAllBytes(file, jpeg.ToArray());
            }
        }

        /// <summary>
        /// The .jpg files in the music hub's picture folder and below, by phone path.
        /// </summary>
        public static string[] AttachedPictures()
        {
            string pictures = PhoneStorage.PathOf(PictureFolder);
            return !Directory.Exists(pictures) ? new string[0] : Directory.GetFiles(pictures, "*.jpg", SearchOption.AllDirectories)
                .Select(file => "\\" + Path.GetRelativePath(PhoneStorage.Root, file).Replace('/', '\\')).OrderBy(file => file).ToArray();
        }

        public static string[] DummyTracks()
        {
            return File.ReadAllLines(PhoneStorage.PathOf("music.txt")).Where(line => line.StartsWith("dummy.mp3\t")).ToArray();
        }

        public void Dispose()
        {
            if (Phone.IsRunning)
            {
                Phone.Act("quit");
            }
            Directory.Delete(folder, true);
        }

        private static StandInServer StartServer()
        {
            var server = new StandInServer(Path.GetTempPath(), 0);
            server.Start();
            var proxy = new WebProxy("http://127.0.0.1:" + server.Port);
            HttpClient.DefaultProxy = proxy;
            WebRequest.DefaultWebProxy = proxy;
            return server;
        }

        /// <summary>
        /// The user's answers; none left fails the test.
        /// </summary>
        private class Answers : TextReader
        {
            private readonly Queue<string> lines;

            public Answers(Queue<string> lines)
            {
                this.lines = lines;
            }

            public override string ReadLine()
            {
                if (lines.Count == 0)
                {
                    throw new InvalidOperationException("The app asks for an answer that the test did not give.");
                }
                return lines.Dequeue();
            }
        }
    }
}
