using System.Windows.Forms;

namespace ImageViewerPro
{
    /// <summary>
    /// The "please wait" dialog that Scan_Presenter shows while it converts the listed files.
    /// </summary>
    public class frmLoading : Form
    {
        public frmLoading()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new System.Drawing.Size(980, 560);
        }
    }
}
