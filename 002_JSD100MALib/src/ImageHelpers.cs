/*
 * Converts GDI+ Icon and Bitmap objects into WPF BitmapFrame images by writing each into an
 * in-memory stream, decoding that stream with a WPF decoder and returning the first decoded frame.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace JSD100MALib
{
    public class ImageHelpers
    {
        public static BitmapFrame BmpFrameFromIco(Icon ico)
        {
            MemoryStream ms = new MemoryStream();
            ico.Save(ms);
            IconBitmapDecoder decoder = new IconBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);
            // Only the first frame is returned, so an icon holding several sizes yields just the
            // first one the decoder lists.
            return decoder.Frames[0];
        }

        public static BitmapFrame BmpFrameFromBmp(Bitmap bmp)
        {
            MemoryStream ms = new MemoryStream();
            // Re-encoding as PNG gives BitmapDecoder.Create one known format to detect, whatever
            // the source bitmap held.
            bmp.Save(ms, ImageFormat.Png); 
            BitmapDecoder decoder = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);
            return decoder.Frames[0];
        }


    }
}
