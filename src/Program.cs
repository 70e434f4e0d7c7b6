/*
 * Starts the application on a single window that holds a Scan_Presenter, listing each command-line
 * argument as a file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ImageViewerPro.Classes;

namespace ImageViewerPro
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(CreateMainForm(args));
        }

        /// <summary>
        /// The main window: one Scan_Presenter listing the files given, as full paths.
        /// </summary>
        internal static Form CreateMainForm(string[] p_files)
        {
            Form objForm = new Form();
            objForm.Text = Common.AppName + " " + Common.APPVERSION;
            Scan_Presenter objPresenter = new Scan_Presenter();
            // The client area is sized from the presenter before docking, so the window opens at
            // the presenter's size.
            objForm.ClientSize = objPresenter.Size;
            objPresenter.Dock = DockStyle.Fill;
            objForm.Controls.Add(objPresenter);
            foreach (string strFile in p_files)
                objPresenter.m_objDataTable.Rows.Add(Path.GetFullPath(strFile));
            return objForm;
        }
    }
}
