/*
 * End-to-end tests that drive the main window through its controls and convert generated files in
 * each format. The results are checked with PdfSharp, the Open XML SDK or plain text matching, and
 * one test checks PageLayout's arithmetic directly. Harness builds the files and the window;
 * Convert picks a type and mode, clicks Convert and reads back the listed outputs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using Body = DocumentFormat.OpenXml.Wordprocessing.Body;
using Drawing = DocumentFormat.OpenXml.Wordprocessing.Drawing;
using PageMargin = DocumentFormat.OpenXml.Wordprocessing.PageMargin;
using PageSize = DocumentFormat.OpenXml.Wordprocessing.PageSize;
using ImageViewerPro.ClassLib;
using ImageViewerPro.Classes;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace ImageViewerPro.Tests
{
    public class ConvertTests
    {
        private static readonly string[] FILES = { "photo.jpg", "pic.png", "shot.tga" };

        /// <summary>
        /// Picks the type and output as a user does on the Settings page, clicks Convert and
        /// returns the files that the Output page lists.
        /// </summary>
        private static string[] Convert(Harness p_harness, string p_type, int p_perPage = 0)
        {
            p_harness.Get<ComboBox>("cmbconversiontype").SelectedItem = p_type;
            // A per-page count switches on single-file mode, which puts every image into one file
            // named after the first source.
            if (p_perPage > 0)
            {
                p_harness.Get<RadioButton>("radiosinglePDF").Checked = true;
                p_harness.Get<NumericUpDown>("numericCount").Value = p_perPage;
            }
            p_harness.Click("btnconvert");
            // Tab index 3 is the Output page, where a finished conversion is expected to land.
            Assert.Equal(3, p_harness.Page);
            return p_harness.Get<ListBox>("lstOutputFiles").Items.Cast<string>().ToArray();
        }

        [Fact]
        public void PdfHoldsTwoImagesAPageOnLandscapeLetterWithBothPasswords()
        {
            using (Harness objHarness = new Harness(FILES))
            {
                objHarness.Get<ComboBox>("cmbconversiontype").SelectedItem = "PDF";
                objHarness.Get<ComboBox>("cmb_pagesize").SelectedItem = "Letter";
                objHarness.Get<RadioButton>("rdo_landscape").Checked = true;
                objHarness.Get<CheckBox>("chkaddencryption").Checked = true;
                objHarness.Get<TextBox>("txtUserPassword").Text = "user";
                objHarness.Get<CheckBox>("chkpermissions").Checked = true;
                objHarness.Get<TextBox>("txtPermissionPass").Text = "owner";
                // Three images at two per page give two pages, all in one file named after
                // photo.jpg.
                string[] arrWritten = Convert(objHarness, "PDF", 2);
                Assert.Equal(new[] { objHarness.FilePath("photo.jpg.pdf") }, arrWritten);
                // Opening without a password is expected to fail, and so is opening for
                // modification with the user password alone; the owner password opens the file.
                Assert.ThrowsAny<Exception>(() => PdfReader.Open(arrWritten[0], PdfDocumentOpenMode.Import));
                Assert.ThrowsAny<Exception>(() => PdfReader.Open(arrWritten[0], "user", PdfDocumentOpenMode.Modify));
                using (PdfDocument objDocument = PdfReader.Open(arrWritten[0], "owner", PdfDocumentOpenMode.Import))
                {
                    Assert.Equal(2, objDocument.PageCount);
                    // Landscape turns Letter's 612x792 points into 792x612.
                    Assert.Equal(792, objDocument.Pages[0].Width.Point, 1);
                    Assert.Equal(612, objDocument.Pages[0].Height.Point, 1);
                }
            }
        }

        [Fact]
        public void DocxPerImageCarriesPageSizeMarginsAndTheImage()
        {
            using (Harness objHarness = new Harness(FILES))
            {
                string[] arrWritten = Convert(objHarness, "DOCX");
                // One file per image, in source order, so arrWritten[1] is pic.png.docx.
                Assert.Equal(FILES.Select(f => objHarness.FilePath(f + ".docx")), arrWritten);
                using (WordprocessingDocument objDocument = WordprocessingDocument.Open(arrWritten[1], false))
                {
                    Body objBody = objDocument.MainDocumentPart.Document.Body;
                    // A4 is 595x842 pt, which at 20 twips per point gives 11900x16840. The 1134
                    // twips on the left is a 2 cm margin.
                    Assert.Equal(11900u, objBody.Descendants<PageSize>().Single().Width.Value);
                    Assert.Equal(16840u, objBody.Descendants<PageSize>().Single().Height.Value);
                    Assert.Equal(1134u, objBody.Descendants<PageMargin>().Single().Left.Value);
                    Assert.Single(objBody.Descendants<Drawing>());
                    Assert.Single(objDocument.MainDocumentPart.ImageParts);
                }
            }
        }

        [Fact]
        public void DocIsRichTextWithPaperSizeAndOnePicturePerImage()
        {
            using (Harness objHarness = new Harness(FILES))
            {
                objHarness.Get<ComboBox>("cmbconversiontype").SelectedItem = "DOC";
                objHarness.Get<ComboBox>("cmb_pagesize").SelectedItem = "A5";
                // A5 is 420x595 pt, or 8400x11900 twips. Three pictures over two pages leave
                // exactly one page break.
                string strRtf = File.ReadAllText(Convert(objHarness, "DOC", 2).Single());
                Assert.StartsWith("{\\rtf1\\ansi\\paperw8400\\paperh11900\\margl1134", strRtf);
                Assert.Equal(3, Regex.Matches(strRtf, "\\\\pngblip").Count);
                Assert.Single(Regex.Matches(strRtf, "\\\\page\\n"));
            }
        }

        [Fact]
        public void HtmlLeavesOutAnUnreadableFileAndHoldsAnImgPerPicture()
        {
            using (Harness objHarness = new Harness("broken.png", "photo.jpg", "pic.png", "shot.tga"))
            {
                // broken.png cannot be read, so the test expects the single file to be named after
                // photo.jpg and to hold only the three readable images.
                string[] arrWritten = Convert(objHarness, "HTML", 1);
                Assert.Equal(new[] { objHarness.FilePath("photo.jpg.html") }, arrWritten);
                Assert.Equal(3, Regex.Matches(File.ReadAllText(arrWritten[0]), "<img src=\"data:image/png;base64,").Count);
            }
        }

        [Fact]
        public void Base64TextDecodesBackToTheSourceBytes()
        {
            using (Harness objHarness = new Harness(FILES))
            {
                string[] arrWritten = Convert(objHarness, "TEXT(Base64)");
                for (int intIndex = 0; intIndex < FILES.Length; intIndex++)
                    Assert.Equal(File.ReadAllBytes(objHarness.FilePath(FILES[intIndex])), System.Convert.FromBase64String(File.ReadAllText(arrWritten[intIndex])));
            }
        }

        [Fact]
        public void LayoutFitsEachImageInItsBandKeepingItsAspect()
        {
            // Common is static, so the layout settings are set here before use.
            Common.PageSize = "A4";
            Common.isLandscape = false;
            Common.TopMargin = Common.BottomMargin = Common.LeftMargin = Common.RightMargin = 2.54m;
            // Inside 72 pt margins A4 leaves 451 x 698 pt: two bands of 349 pt.
            Func<RectangleF, string> rounded = r => string.Join(" ", new[] { r.X, r.Y, r.Width, r.Height }.Select(v => Math.Round(v, 2)));
            // 200x100 scales by min(451/200, 349/100) = 2.255 to 451x225.5 and is centred at y 72
            // + (349 - 225.5)/2 = 133.75.
            Assert.Equal("72 133.75 451 225.5", rounded(PageLayout.Place(new SizeF(200, 100), 0, 2)));
            // 100x200 scales by min(4.51, 1.745) to 174.5x349. Band 1 starts at y 72 + 349 = 421,
            // and the picture is centred at x 72 + (451 - 174.5)/2 = 210.25.
            Assert.Equal("210.25 421 174.5 349", rounded(PageLayout.Place(new SizeF(100, 200), 1, 2)));
        }
    }
}
