/*
 * Draws one page of the configured size, scaled to the window, with its margin frame and the
 * images of row and row1 placed in their bands exactly as PageLayout places them for the PDF, DOC
 * and DOCX writers. The images are read once in OnLoad, painted on every repaint and disposed with
 * the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ImageViewerPro.ClassLib;
using log4net;

namespace ImageViewerPro
{
    /// <summary>
    /// Shows the first page as the PDF conversion will write it, with the images of row and row1.
    /// </summary>
    public class frmPreview : Form
    {
        public DataGridViewRow row;
        public DataGridViewRow row1;

        private static readonly ILog m_objLogFile = LogManager.GetLogger(typeof(frmPreview));
        private string m_strclassName = "frmPreview";
        private Image[] m_arrImages;

        public frmPreview()
        {
            ClientSize = new Size(700, 700);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.DimGray;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            // row and row1 must be set before the form is shown; an unset row leaves its slot
            // null.
            m_arrImages = new Image[] { ReadImage(row), ReadImage(row1) };
            base.OnLoad(e);
        }

        private Image ReadImage(DataGridViewRow p_row)
        {
            try
            {
                // Cells[0] holds the file path. A file that cannot be read is logged and leaves
                // its band empty.
                return p_row == null ? null : Image.FromFile(p_row.Cells[0].Value.ToString());
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : ReadImage()" + ex);
                return null;
            }
        }

        protected override void Dispose(bool p_disposing)
        {
            // The images hold their files open until they are disposed.
            if (p_disposing && m_arrImages != null)
                foreach (Image objImage in m_arrImages)
                    if (objImage != null)
                        objImage.Dispose();
            base.Dispose(p_disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                SizeF objPage = PageLayout.PageSize();
                // Fits the page into the client area less 10 pixels on each side. For A4 in a
                // 700x700 window the scale is min(680/595, 680/842), about 0.81, and the page is
                // then centred.
                float fltScale = Math.Min((ClientSize.Width - 20) / objPage.Width, (ClientSize.Height - 20) / objPage.Height);
                e.Graphics.TranslateTransform((ClientSize.Width - objPage.Width * fltScale) / 2, (ClientSize.Height - objPage.Height * fltScale) / 2);
                e.Graphics.ScaleTransform(fltScale, fltScale);
                // From here on, drawing is in page points.
                e.Graphics.FillRectangle(Brushes.White, 0, 0, objPage.Width, objPage.Height);
                RectangleF objArea = PageLayout.ContentArea();
                // A zero-width pen draws one pixel wide, whatever the scale.
                using (Pen objMargin = new Pen(Color.LightGray, 0))
                    e.Graphics.DrawRectangle(objMargin, objArea.X, objArea.Y, objArea.Width, objArea.Height);
                int intBands = PageLayout.ImagesPerPage();
                // Only two images are held, so at most two bands are filled. With one image per
                // page, only row's image shows.
                for (int intBand = 0; intBand < Math.Min(intBands, m_arrImages.Length); intBand++)
                    if (m_arrImages[intBand] != null)
                        e.Graphics.DrawImage(m_arrImages[intBand], PageLayout.Place(m_arrImages[intBand].Size, intBand, intBands));
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : OnPaint()" + ex);
            }
        }
    }
}
