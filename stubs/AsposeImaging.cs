// Stand-in for Aspose.Imaging, a paid imaging library not to be had here: only the members that
// Scan_Presenter.ProcessConversion and the licence check call. SVG files are read with the Svg
// package; any other file throws NotSupportedException, as no served package reads CorelDRAW.
using System;
using System.Drawing.Imaging;
using Svg;

namespace Aspose.Imaging
{
    public abstract class Image : IDisposable
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }

        public static Image Load(string p_path)
        {
            if (!p_path.EndsWith(".svg", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Image format is not supported: " + p_path);
            return new VectorImage(SvgDocument.Open(p_path));
        }

        public abstract void Save(string p_path, ImageOptionsBase p_options);

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// An SVG drawing, rasterized at the options' page size when saved.
    /// </summary>
    public class VectorImage : Image
    {
        private SvgDocument m_objDocument;

        internal VectorImage(SvgDocument p_document)
        {
            m_objDocument = p_document;
            System.Drawing.SizeF objSize = p_document.GetDimensions();
            Width = (int)Math.Round(objSize.Width);
            Height = (int)Math.Round(objSize.Height);
        }

        public override void Save(string p_path, ImageOptionsBase p_options)
        {
            ImageOptions.VectorRasterizationOptions objOptions = p_options.VectorRasterizationOptions;
            using (System.Drawing.Bitmap objBitmap = m_objDocument.Draw((int)objOptions.PageWidth, (int)objOptions.PageHeight))
                objBitmap.Save(p_path, ImageFormat.Jpeg);
        }
    }

    public abstract class ImageOptionsBase
    {
        public ImageOptions.VectorRasterizationOptions VectorRasterizationOptions { get; set; }

        public ImageOptionsBase Clone()
        {
            return (ImageOptionsBase)MemberwiseClone();
        }
    }

    /// <summary>
    /// The licence stand-in always refuses: no licence is to be had here.
    /// </summary>
    public class License
    {
        public void SetLicense(string p_licensePath)
        {
            throw new InvalidOperationException("No Aspose.Imaging licence can be set: " + p_licensePath);
        }
    }
}

namespace Aspose.Imaging.ImageOptions
{
    public class JpegOptions : ImageOptionsBase
    {
    }

    public class VectorRasterizationOptions
    {
        public float PageWidth { get; set; }
        public float PageHeight { get; set; }
    }

    public class CdrRasterizationOptions : VectorRasterizationOptions
    {
    }
}
