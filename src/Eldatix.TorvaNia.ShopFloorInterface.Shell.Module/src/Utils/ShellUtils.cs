/*
 * Small helpers: download a URL into an in-memory stream, copy a screen rectangle into a new
 * 32-bit ARGB bitmap, and map letter and digit WPF keys to characters.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Windows.Input;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Utils
{
    static class ShellUtils
    {
        public static Stream GetStreamFromUrl(string url)
        {
            byte[] imageData = null;

            // The whole response is read into a byte array first, so the returned MemoryStream
            // needs no connection and the WebClient is disposed right away.
            using (var wc = new WebClient())
                imageData = wc.DownloadData(url);

            return new MemoryStream(imageData);
        }

        public static Bitmap CaptureScreen(double x, double y, double width, double height)
        {
            // Convert.ToInt32 rounds to the nearest integer with ties to even, e.g. 10.5 becomes
            // 10 and 11.5 becomes 12.
            var startX = Convert.ToInt32(x);
            var startY = Convert.ToInt32(y);

            var destinationWidth = Convert.ToInt32(width);
            var destinationHeight = Convert.ToInt32(height);

            Bitmap ret = new Bitmap(destinationWidth, destinationHeight, PixelFormat.Format32bppArgb);
            using (Graphics graph = Graphics.FromImage(ret))
            {
                graph.CopyFromScreen(startX,
                    startY, 0, 0,
                    new System.Drawing.Size(destinationWidth, destinationHeight),
                    CopyPixelOperation.SourceCopy);
            }

            // The caller owns the returned bitmap and must dispose it.
            return ret;
        }
    }

    static class KeyExtensions
    {

        public static char ToChar(this Key key)
        {
            char convertedKey = '\0';

            if (key >= Key.A && key <= Key.Z)
            {
                // Relies on Key.A to Key.Z and D0 to D9 being consecutive values, e.g. Key.C gives
                // 'a' + 2 = 'c'. Letters always come out lowercase, and any other key returns
                // '\0'.
                convertedKey = (char)('a' + (key - Key.A));
            }
            else if (key >= Key.D0 && key <= Key.D9)
            {
                convertedKey = (char)('0' + (key - Key.D0));
            }

            return convertedKey;
        }

    }
}
