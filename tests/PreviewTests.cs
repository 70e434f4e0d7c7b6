/*
 * Opens the PDF preview for two images on one landscape page, draws the dialog into a bitmap and
 * locates the page and each image by colour. The page is the white area; the red and blue areas
 * are scaled to points and compared with PageLayout.Place.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ImageViewerPro.ClassLib;
using Xunit;

namespace ImageViewerPro.Tests
{
    public class PreviewTests
    {
        /// <summary>
        /// The bounds of the pixels near one colour, relative to the page, in points.
        /// </summary>
        private static RectangleF Find(Bitmap p_shot, Rectangle p_page, SizeF p_points, Color p_color)
        {
            // A pixel matches when its summed RGB difference from the colour is under 30; an empty
            // match makes Min throw.
            var lstPixels = (from x in Enumerable.Range(p_page.Left, p_page.Width) from y in Enumerable.Range(p_page.Top, p_page.Height)
                             let c = p_shot.GetPixel(x, y) where Math.Abs(c.R - p_color.R) + Math.Abs(c.G - p_color.G) + Math.Abs(c.B - p_color.B) < 30 select new Point(x, y)).ToList();
            // Points per pixel from widths, also used for heights; a 421-pixel page at 842 points
            // gives 2.
            float fltScale = p_points.Width / p_page.Width;
            // Adding one to the maxima makes the far edge include the last pixel.
            return RectangleF.FromLTRB((lstPixels.Min(p => p.X) - p_page.Left) * fltScale, (lstPixels.Min(p => p.Y) - p_page.Top) * fltScale,
                (lstPixels.Max(p => p.X) + 1 - p_page.Left) * fltScale, (lstPixels.Max(p => p.Y) + 1 - p_page.Top) * fltScale);
        }

        [Fact]
        public void PreviewDrawsTheFirstPdfPageWithTheSettingsApplied()
        {
            using (Harness objHarness = new Harness("photo.jpg", "pic.png"))
            {
                objHarness.Get<ComboBox>("cmbconversiontype").SelectedItem = "PDF";
                objHarness.Get<RadioButton>("radiosinglePDF").Checked = true;
                // Two images per page, landscape, and one-point margins on all sides.
                objHarness.Get<NumericUpDown>("numericCount").Value = 2;
                objHarness.Get<RadioButton>("rdo_landscape").Checked = true;
                foreach (string strMargin in new[] { "numeric_topmargin", "numeric_leftmargin", "numeric_rightmargin", "numeric_bottommargin" })
                    objHarness.Get<NumericUpDown>(strMargin).Value = 1;
                Bitmap objShot = null;
                Assert.NotNull(objHarness.ClickModal("btnpreview", p_dialog =>
                {
                    objShot = new Bitmap(p_dialog.ClientSize.Width, p_dialog.ClientSize.Height);
                    p_dialog.DrawToBitmap(objShot, new Rectangle(Point.Empty, p_dialog.ClientSize));
                }));
                SizeF objPoints = PageLayout.PageSize();
                Assert.Equal(842, objPoints.Width);
                // Passing the shot's own size gives a scale of 1, so the white page's bounds stay
                // in pixels.
                Rectangle objPage = Rectangle.Round(Find(objShot, new Rectangle(Point.Empty, objShot.Size), objShot.Size, Color.White));
                // The page's pixel shape must match its point shape to two decimal places.
                Assert.Equal(objPoints.Height / objPoints.Width, (float)objPage.Height / objPage.Width, 2);
                RectangleF objRed = Find(objShot, objPage, objPoints, Color.Red);
                RectangleF objBlue = Find(objShot, objPage, objPoints, Color.Blue);
                // Place takes an image size, its index and the count per page; photo.jpg is 40x30
                // and pic.png 50x20.
                RectangleF objRedBand = PageLayout.Place(new SizeF(40, 30), 0, 2);
                RectangleF objBlueBand = PageLayout.Place(new SizeF(50, 20), 1, 2);
                foreach (var objPair in new[] { (objRed, objRedBand), (objBlue, objBlueBand) })
                    // Scaling up blurs about half a source pixel at each edge.
                    Assert.True(RectangleF.Inflate(objPair.Item2, 3, 3).Contains(objPair.Item1) && objPair.Item1.Contains(RectangleF.Inflate(objPair.Item2, -10, -10)), objPair.Item1 + " is not " + objPair.Item2);
            }
        }
    }
}
