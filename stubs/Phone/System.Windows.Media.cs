// Stand-in for the phone's imaging (System.Windows.dll, and Microsoft.Phone.dll's SaveJpeg):
// bitmaps really decoded, scaled and encoded, through SkiaSharp.
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Controls;
using PhoneStandIn;
using SkiaSharp;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public abstract class Transform
    {
    }

    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal SKBitmap Pixels { get; set; }

        public int PixelWidth { get { return Pixels == null ? 0 : Pixels.Width; } }

        public int PixelHeight { get { return Pixels == null ? 0 : Pixels.Height; } }

        /// <summary>
        /// Decodes the stream from where it stands, as the phone does. It is read piece by piece:
        /// CopyTo on a file stream just written to can start over at the file's beginning.
        /// </summary>
        public void SetSource(Stream streamSource)
        {
            var data = new MemoryStream();
            var buffer = new byte[81920];
            int length;
            while ((length = streamSource.Read(buffer, 0, buffer.Length)) > 0)
            {
                data.Write(buffer, 0, length);
            }
            data.Position = 0;
            SKBitmap bitmap = SKBitmap.Decode(data);
            if (bitmap == null)
            {
                throw new InvalidOperationException("The stream holds no picture that can be decoded.");
            }
            Pixels = bitmap;
        }
    }

    /// <summary>
    /// A UriSource of the app package is read at once; a web one is downloaded in the background
    /// and decoded on the UI thread, and one that fails to load stays empty, as on the phone.
    /// </summary>
    public sealed class BitmapImage : BitmapSource
    {
        private static HttpClient web;
        private Uri uriSource;

        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                if (value == null)
                {
                    return;
                }
                if (!value.IsAbsoluteUri)
                {
                    string path = PhoneHost.ContentPath(value);
                    if (File.Exists(path))
                    {
                        using (Stream file = File.OpenRead(path))
                        {
                            SetSource(file);
                        }
                    }
                    return;
                }
                web = web ?? new HttpClient();
                AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
                web.GetByteArrayAsync(value).ContinueWith(download => operation.PostOperationCompleted(state =>
                {
                    if (download.Status == TaskStatus.RanToCompletion && uriSource == value)
                    {
                        try
                        {
                            SetSource(new MemoryStream(download.Result));
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }
                }, null));
            }
        }
    }

    /// <summary>
    /// Renders an Image at its Width x Height.
    /// </summary>
    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(UIElement element, Transform transform)
        {
            Image image = (Image)element;
            Pixels = ((BitmapSource)image.Source).Pixels.Resize(new SKImageInfo((int)image.Width, (int)image.Height), new SKSamplingOptions(SKCubicResampler.Mitchell));
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            SKBitmap pixels = bitmap.Pixels;
            if (pixels.Width != targetWidth || pixels.Height != targetHeight)
            {
                pixels = pixels.Resize(new SKImageInfo(targetWidth, targetHeight), new SKSamplingOptions(SKCubicResampler.Mitchell));
            }
            using (SKData jpeg = pixels.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                jpeg.SaveTo(targetStream);
            }
        }
    }
}
