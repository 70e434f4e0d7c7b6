/*
 * Turns a list of loaded images into output files in the format named by Common.ConversionType:
 * one file per image or, in single-file mode, one file for all of them. Write picks each file's
 * name and the writer to call. The PDF, DOCX and Rich Text writers take their pages, band
 * rectangles and page size from PageLayout in points, then convert these to each format's own
 * unit. The HTML writer ignores layout. Every writer encodes images through Png, and all of them
 * read the static Common fields when they run, so those fields must be set before Write is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using ImageViewerPro.Classes;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace ImageViewerPro.ClassLib
{
    /// <summary>
    /// Writes images as Common.ConversionType beside their source files: PDF, DOC (Rich Text),
    /// DOCX, HTML or TEXT(Base64).
    /// </summary>
    public static class ImageWriter
    {
        /// <summary>
        /// Inline picture markup for DOCX. {0} and {1} are the width and height in EMU, {2} is the
        /// shape id used by both docPr and cNvPr, and {3} is the relationship id of the embedded
        /// image part. The markup holds no other braces, so string.Format can fill it as it stands.
        /// </summary>
        private const string DRAWING_XML = "<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
            + "<wp:inline><wp:extent cx=\"{0}\" cy=\"{1}\"/><wp:docPr id=\"{2}\" name=\"Picture {2}\"/><a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\">"
            + "<pic:pic><pic:nvPicPr><pic:cNvPr id=\"{2}\" name=\"Picture {2}\"/><pic:cNvPicPr/></pic:nvPicPr><pic:blipFill><a:blip r:embed=\"{3}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
            + "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{0}\" cy=\"{1}\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>";

        /// <summary>
        /// Writes p_images, read from p_sources, and returns the full paths written. Each output
        /// is named after its source's whole file name; a single output after the first source.
        /// </summary>
        public static List<string> Write(List<string> p_sources, List<Image> p_images)
        {
            List<string> lstWritten = new List<string>();
            string strType = Common.ConversionType;
            // In single-file mode one step takes every image, so the loop runs once; otherwise
            // each image gets its own file. With an empty list in single-file mode this is zero,
            // but the loop test fails first, so it never runs.
            int intPerFile = Common.isSinglePDF ? p_images.Count : 1;
            for (int intFirst = 0; intFirst < p_images.Count; intFirst += intPerFile)
            {
                // p_sources must line up with p_images index for index, since the output name
                // comes from the source at the group's first index.
                List<Image> lstImages = p_images.GetRange(intFirst, intPerFile);
                // The extension is appended to the whole source name, so photo.jpg becomes
                // photo.jpg.pdf. TEXT(Base64) is the one type whose extension is not its own
                // lower-cased name.
                string strPath = p_sources[intFirst] + (strType == "TEXT(Base64)" ? ".txt" : "." + strType.ToLower());
                // Any type other than the four named here falls to the last branch. That branch
                // writes the Base64 of the source file's bytes rather than of the decoded image,
                // so the text decodes back to the original file.
                if (strType == "PDF")
                    WritePdf(strPath, lstImages);
                else if (strType == "DOCX")
                    WriteDocx(strPath, lstImages);
                else if (strType == "DOC")
                    WriteRtf(strPath, lstImages);
                else if (strType == "HTML")
                    WriteHtml(strPath, lstImages);
                else
                    File.WriteAllText(strPath, Convert.ToBase64String(File.ReadAllBytes(p_sources[intFirst])));
                lstWritten.Add(strPath);
            }
            return lstWritten;
        }

        /// <summary>
        /// Encodes an image as PNG in memory and rewinds the stream, so that readers starting at
        /// the current position, such as XImage.FromStream and FeedData, see the whole image.
        /// </summary>
        private static MemoryStream Png(Image p_image)
        {
            MemoryStream objStream = new MemoryStream();
            p_image.Save(objStream, ImageFormat.Png);
            objStream.Position = 0;
            return objStream;
        }

        /// <summary>
        /// Converts points to twips at 20 per point, rounded: A4's 595 pt width gives 11900.
        /// </summary>
        private static int Twips(float p_points)
        {
            return (int)Math.Round(p_points * 20);
        }

        /// <summary>
        /// Adds one PDF page per PageLayout page, all of the configured size, and draws each image
        /// at its band rectangle. PDF units are points, so the rectangles need no conversion.
        /// </summary>
        private static void WritePdf(string p_path, List<Image> p_images)
        {
            using (PdfDocument objDocument = new PdfDocument())
            {
                SizeF objSize = PageLayout.PageSize();
                foreach (var lstPage in PageLayout.Pages(p_images))
                {
                    PdfPage objPage = objDocument.AddPage();
                    objPage.Width = XUnit.FromPoint(objSize.Width);
                    objPage.Height = XUnit.FromPoint(objSize.Height);
                    using (XGraphics objGraphics = XGraphics.FromPdfPage(objPage))
                        foreach (var objPlaced in lstPage)
                            objGraphics.DrawImage(XImage.FromStream(Png(objPlaced.Image)), objPlaced.Place.X, objPlaced.Place.Y, objPlaced.Place.Width, objPlaced.Place.Height);
                }
                // The user password is needed to open the file. The owner password is set only
                // when permissions are on, and it comes with printing, changes, content extraction
                // and annotations turned off. Both are applied before Save.
                if (Common.isUserPassword)
                    objDocument.SecuritySettings.UserPassword = Common.UserPassword;
                if (Common.isPermissionPass)
                {
                    objDocument.SecuritySettings.OwnerPassword = Common.PermissionPass;
                    objDocument.SecuritySettings.PermitPrint = false;
                    objDocument.SecuritySettings.PermitModifyDocument = false;
                    objDocument.SecuritySettings.PermitExtractContent = false;
                    objDocument.SecuritySettings.PermitAnnotations = false;
                }
                objDocument.Save(p_path);
            }
        }

        /// <summary>
        /// Builds the body one centred picture paragraph per image, in page order, storing each
        /// image as its own PNG part. The section properties are appended last, as the body's final
        /// element. The package is written when the using block disposes it.
        /// </summary>
        private static void WriteDocx(string p_path, List<Image> p_images)
        {
            using (WordprocessingDocument objDocument = WordprocessingDocument.Create(p_path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                MainDocumentPart objMain = objDocument.AddMainDocumentPart();
                Body objBody = new Body();
                // Counts pictures across all pages. It numbers the shapes from 1, and because it
                // is zero only before the first picture, it tells which page needs no break.
                int intId = 0;
                foreach (var lstPage in PageLayout.Pages(p_images))
                {
                    // The first image of every page after the first starts a new page.
                    bool blnPageBreak = intId > 0;
                    foreach (var objPlaced in lstPage)
                    {
                        ImagePart objPart = objMain.AddImagePart(ImagePartType.Png);
                        objPart.FeedData(Png(objPlaced.Image));
                        ParagraphProperties objProperties = new ParagraphProperties(new Justification { Val = JustificationValues.Center });
                        if (blnPageBreak)
                            objProperties.PrependChild(new PageBreakBefore());
                        blnPageBreak = false;
                        intId++;
                        // Converts points to EMU at 12700 per point: a picture 225.5 pt wide is
                        // 2863850 EMU.
                        string strDrawing = string.Format(DRAWING_XML, (long)(objPlaced.Place.Width * 12700), (long)(objPlaced.Place.Height * 12700), intId, objMain.GetIdOfPart(objPart));
                        objBody.Append(new Paragraph(objProperties, new Run(new Drawing(strDrawing))));
                    }
                }
                SizeF objSize = PageLayout.PageSize();
                // Top and Bottom take signed values while Left and Right take unsigned ones, hence
                // the casts. A 2 cm margin is 56.69 pt, which is 1134 twips.
                objBody.Append(new SectionProperties(
                    new PageSize { Width = (uint)Twips(objSize.Width), Height = (uint)Twips(objSize.Height), Orient = Common.isLandscape ? PageOrientationValues.Landscape : PageOrientationValues.Portrait },
                    new PageMargin { Top = Twips(PageLayout.Points(Common.TopMargin)), Left = (uint)Twips(PageLayout.Points(Common.LeftMargin)), Right = (uint)Twips(PageLayout.Points(Common.RightMargin)), Bottom = Twips(PageLayout.Points(Common.BottomMargin)), Header = 0U, Footer = 0U, Gutter = 0U }));
                objMain.Document = new Document(objBody);
            }
        }

        /// <summary>
        /// Word's binary format has no served writer, so the .doc holds Rich Text, which Word opens
        /// as a document.
        /// </summary>
        private static void WriteRtf(string p_path, List<Image> p_images)
        {
            SizeF objSize = PageLayout.PageSize();
            StringBuilder sbRtf = new StringBuilder();
            // Doubled braces are literal in the format string. The header sets paper size and
            // margins in twips, so A5 portrait gives paperw8400 and paperh11900, and it adds
            // \landscape when the page is turned.
            sbRtf.AppendFormat("{{\\rtf1\\ansi\\paperw{0}\\paperh{1}\\margl{2}\\margr{3}\\margt{4}\\margb{5}{6}\n", Twips(objSize.Width), Twips(objSize.Height),
                Twips(PageLayout.Points(Common.LeftMargin)), Twips(PageLayout.Points(Common.RightMargin)), Twips(PageLayout.Points(Common.TopMargin)), Twips(PageLayout.Points(Common.BottomMargin)),
                Common.isLandscape ? "\\landscape" : "");
            // Empty for the first page, so a \page break goes only between pages.
            string strPageBreak = "";
            foreach (var lstPage in PageLayout.Pages(p_images))
            {
                sbRtf.Append(strPageBreak);
                strPageBreak = "\\page\n";
                // Each picture is its own centred paragraph. picw and pich give the pixel size,
                // picwgoal and pichgoal the placed size in twips, and the PNG bytes follow as hex
                // digits with BitConverter's dashes removed.
                foreach (var objPlaced in lstPage)
                    sbRtf.AppendFormat("{{\\pard\\qc{{\\pict\\pngblip\\picw{0}\\pich{1}\\picwgoal{2}\\pichgoal{3}\n{4}}}\\par}}\n", objPlaced.Image.Width, objPlaced.Image.Height,
                        Twips(objPlaced.Place.Width), Twips(objPlaced.Place.Height), BitConverter.ToString(Png(objPlaced.Image).ToArray()).Replace("-", ""));
            }
            // The closing brace ends the group opened by {\rtf1.
            File.WriteAllText(p_path, sbRtf.Append("}").ToString());
        }

        /// <summary>
        /// Lists every image in order as an inline base64 PNG, with no page size, margins or bands.
        /// </summary>
        private static void WriteHtml(string p_path, List<Image> p_images)
        {
            StringBuilder sbHtml = new StringBuilder("<!DOCTYPE html>\n<html><body>\n");
            foreach (Image objImage in p_images)
                sbHtml.Append("<img src=\"data:image/png;base64," + Convert.ToBase64String(Png(objImage).ToArray()) + "\"/><br/>\n");
            File.WriteAllText(p_path, sbHtml.Append("</body></html>\n").ToString());
        }
    }
}
