using System.Drawing;

namespace ImageViewerPro.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// The loading dialog's picture; the embedded GIF is a blank placeholder.
        /// </summary>
        internal static Image gears_an
        {
            get { return Image.FromStream(typeof(Resources).Assembly.GetManifestResourceStream("ImageViewerPro.Properties.gears_an.gif")); }
        }
    }
}
