// Stand-in for the web servers that the app reaches: one small HTTP server that the phone's
// proxy setting (http_proxy) sends every request to. http://HOST/PATH is the file FOLDER/HOST/PATH;
// last.fm's http://ws.audioscrobbler.com/2.0/artist/NAME/images.rss, where no such file is, is
// an RSS document built from the pictures in that artist's folder. It speaks no TLS, so a
// request for an https address is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using SkiaSharp;

namespace WebServer
{
    public class StandInServer
    {
        private static readonly XNamespace Media = "http://search.yahoo.com/mrss/";
        private const int ThumbnailWidth = 126;
        private readonly TcpListener listener;
        private readonly List<string> requests = new List<string>();

        public StandInServer(string folder, int port)
        {
            Folder = folder;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public string Folder { get; set; }

        /// <summary>
        /// Where each request line is written, if anywhere.
        /// </summary>
        public TextWriter Log { get; set; }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>
        /// The request lines received so far, the newest last.
        /// </summary>
        public IList<string> Requests
        {
            get
            {
                lock (requests)
                {
                    return requests.ToList();
                }
            }
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Answer(client));
                }
            });
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine();
                string host = null;
                string header;
                while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                {
                    if (header.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                    {
                        host = header.Substring(5).Trim();
                    }
                }
                if (requestLine == null)
                {
                    return;
                }
                lock (requests)
                {
                    requests.Add(requestLine);
                    if (Log != null)
                    {
                        Log.WriteLine(requestLine);
                    }
                }
                string[] parts = requestLine.Split(' ');
                if (parts[0] != "GET")
                {
                    Send(stream, "502 Bad Gateway", "text/plain", Encoding.ASCII.GetBytes("Only plain http GET is served here."));
                    return;
                }
                Uri uri = parts[1].StartsWith("/") ? new Uri("http://" + host + parts[1]) : new Uri(parts[1]);
                byte[] body = Read(uri);
                if (body == null)
                {
                    Send(stream, "404 Not Found", "text/plain", new byte[0]);
                }
                else
                {
                    Send(stream, "200 OK", uri.AbsolutePath.EndsWith(".rss") ? "application/rss+xml" : "application/octet-stream", body);
                }
            }
        }

        private static void Send(Stream stream, string status, string contentType, byte[] body)
        {
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType
                + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// The file of the address, a picture's thumbnail (?thumbnail) or an artist's images.rss;
        /// null when there is none.
        /// </summary>
        private byte[] Read(Uri uri)
        {
            string path = Path.Combine(Folder, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
            if (File.Exists(path))
            {
                return uri.Query == "?thumbnail" ? Thumbnail(path) : File.ReadAllBytes(path);
            }
            string artist = Path.GetDirectoryName(path);
            if (uri.Host == "ws.audioscrobbler.com" && Path.GetFileName(path) == "images.rss" && Directory.Exists(artist))
            {
                return Encoding.UTF8.GetBytes(ImagesFeed(uri, artist).ToString());
            }
            return null;
        }

        /// <summary>
        /// One item a picture, by file name: its address, width and height, and its thumbnail's
        /// address.
        /// </summary>
        private static XDocument ImagesFeed(Uri feed, string artist)
        {
            var channel = new XElement("channel", new XElement("title", Path.GetFileName(artist)));
            foreach (string picture in Directory.GetFiles(artist).OrderBy(file => file, StringComparer.Ordinal))
            {
                using (SKCodec codec = SKCodec.Create(picture))
                {
                    if (codec == null)
                    {
                        continue;
                    }
                    string url = new Uri(feed, Uri.EscapeDataString(Path.GetFileName(picture))).AbsoluteUri;
                    channel.Add(new XElement("item",
                        new XElement("title", Path.GetFileName(picture)),
                        new XElement(Media + "content", new XAttribute("url", url),
                            new XAttribute("width", codec.Info.Width), new XAttribute("height", codec.Info.Height)),
                        new XElement(Media + "thumbnail", new XAttribute("url", url + "?thumbnail"))));
                }
            }
            return new XDocument(new XElement("rss", new XAttribute("version", "2.0"),
                new XAttribute(XNamespace.Xmlns + "media", Media.NamespaceName), channel));
        }

        /// <summary>
        /// The picture scaled to the thumbnail width, as a JPEG.
        /// </summary>
        private static byte[] Thumbnail(string path)
        {
            using (SKBitmap picture = SKBitmap.Decode(path))
            using (SKBitmap thumbnail = picture.Resize(new SKImageInfo(ThumbnailWidth, Math.Max(1, picture.Height * ThumbnailWidth / picture.Width)), new SKSamplingOptions(SKCubicResampler.Mitchell)))
            using (SKData jpeg = thumbnail.Encode(SKEncodedImageFormat.Jpeg, 80))
            {
                return jpeg.ToArray();
            }
        }
    }
}
