// Stand-in for the Paloma TargaImage reader: the Pfim package decodes the Targa file and its 24- or
// 32-bit pixels are copied into a System.Drawing.Bitmap.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Pfim;

namespace Paloma
{
    public class TargaImage
    {
        public static Bitmap LoadTargaImage(string p_fileName)
        {
            using (IImage objTarga = global::Pfim.Pfim.FromFile(p_fileName))
            {
                PixelFormat enmFormat = objTarga.Format == Pfim.ImageFormat.Rgba32 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
                Bitmap objBitmap = new Bitmap(objTarga.Width, objTarga.Height, enmFormat);
                BitmapData objData = objBitmap.LockBits(new Rectangle(0, 0, objTarga.Width, objTarga.Height), ImageLockMode.WriteOnly, enmFormat);
                int intRowBytes = objTarga.Width * objTarga.BitsPerPixel / 8;
                for (int intRow = 0; intRow < objTarga.Height; intRow++)
                    Marshal.Copy(objTarga.Data, intRow * objTarga.Stride, objData.Scan0 + intRow * objData.Stride, intRowBytes);
                objBitmap.UnlockBits(objData);
                return objBitmap;
            }
        }
    }
}
