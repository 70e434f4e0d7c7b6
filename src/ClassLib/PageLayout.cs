using System;
using System.Collections.Generic;
using System.Drawing;
using ImageViewerPro.Classes;

namespace ImageViewerPro.ClassLib
{
    /// <summary>
    /// Places images on the pages of the PDF, DOC and DOCX output and of the preview, in points.
    /// </summary>
    public static class PageLayout
    {
        /// <summary>
        /// Common.PageSize in points, turned when Common.isLandscape.
        /// </summary>
        public static SizeF PageSize()
        {
            SizeF objSize;
            switch (Common.PageSize)
            {
                case "A3": objSize = new SizeF(842, 1191); break;
                case "A5": objSize = new SizeF(420, 595); break;
                case "Letter": objSize = new SizeF(612, 792); break;
                case "Legal": objSize = new SizeF(612, 1008); break;
                default: objSize = new SizeF(595, 842); break;
            }
            return Common.isLandscape ? new SizeF(objSize.Height, objSize.Width) : objSize;
        }

        public static int ImagesPerPage()
        {
            return Common.isSinglePDF ? Common.NoOfImageCount : 1;
        }

        public static float Points(decimal p_centimetres)
        {
            return (float)p_centimetres * 72f / 2.54f;
        }

        /// <summary>
        /// The space inside the margins.
        /// </summary>
        public static RectangleF ContentArea()
        {
            SizeF objPage = PageSize();
            return RectangleF.FromLTRB(Points(Common.LeftMargin), Points(Common.TopMargin), objPage.Width - Points(Common.RightMargin), objPage.Height - Points(Common.BottomMargin));
        }

        /// <summary>
        /// Cuts the space inside the margins into p_bands equal bands, top to bottom, and fits an
        /// image of p_image's size into band p_band, keeping its aspect ratio, centred.
        /// </summary>
        public static RectangleF Place(SizeF p_image, int p_band, int p_bands)
        {
            RectangleF objArea = ContentArea();
            float fltBand = objArea.Height / p_bands;
            float fltScale = Math.Min(objArea.Width / p_image.Width, fltBand / p_image.Height);
            SizeF objFit = new SizeF(p_image.Width * fltScale, p_image.Height * fltScale);
            return new RectangleF(new PointF(objArea.Left + (objArea.Width - objFit.Width) / 2, objArea.Top + p_band * fltBand + (fltBand - objFit.Height) / 2), objFit);
        }

        /// <summary>
        /// Cuts the images into pages of ImagesPerPage() and places each in its band.
        /// </summary>
        public static List<List<(Image Image, RectangleF Place)>> Pages(List<Image> p_images)
        {
            List<List<(Image, RectangleF)>> lstPages = new List<List<(Image, RectangleF)>>();
            int intPerPage = ImagesPerPage();
            for (int intIndex = 0; intIndex < p_images.Count; intIndex++)
            {
                if (intIndex % intPerPage == 0)
                    lstPages.Add(new List<(Image, RectangleF)>());
                lstPages[lstPages.Count - 1].Add((p_images[intIndex], Place(p_images[intIndex].Size, intIndex % intPerPage, intPerPage)));
            }
            return lstPages;
        }
    }
}
