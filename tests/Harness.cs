using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ImageViewerPro.Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImageViewerPro.Tests
{
    /// <summary>
    /// Starts the program's window, as Program does, on image files made for the test and clicks
    /// through it as a user would.
    /// </summary>
    internal class Harness : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ivp-" + Guid.NewGuid().ToString("N"));
        public readonly Form MainForm;

        public Harness(params string[] p_files)
        {
            // Common is static: put back what a fresh start has.
            Common.isFirst = true;
            Common.PreNext = 0;
            Common.isUserPassword = Common.isPermissionPass = Common.isLandscape = false;
            Common.PageSize = "A4";
            Directory.CreateDirectory(Folder);
            foreach (string strFile in p_files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Folder, strFile)));
                Make(Path.Combine(Folder, strFile));
            }
            MainForm = Program.CreateMainForm(p_files.Select(f => Path.Combine(Folder, f)).ToArray());
            MainForm.Show();
            Pump();
        }

        /// <summary>
        /// photo.jpg 40x30, pic.png 50x20, shot.tga 24x16 (green, its bottom row blue), drawing.svg 60x40, encoded.txt (the
        /// Base64 of a 10x70 PNG); any other name gets bytes that are no image.
        /// </summary>
        private static void Make(string p_path)
        {
            switch (Path.GetFileName(p_path))
            {
                case "photo.jpg": Solid(40, 30, Color.Red).Save(p_path, ImageFormat.Jpeg); break;
                case "pic.png": Solid(50, 20, Color.Blue).Save(p_path, ImageFormat.Png); break;
                case "shot.tga":
                    byte[] arrTga = new byte[18 + 24 * 16 * 3];
                    arrTga[2] = 2;
                    arrTga[12] = 24;
                    arrTga[14] = 16;
                    arrTga[16] = 24;
                    // Bottom-up: the first row stored is the blue bottom row; the rest is green.
                    for (int i = 18; i < arrTga.Length; i += 3)
                        arrTga[i < 18 + 24 * 3 ? i : i + 1] = 200;
                    File.WriteAllBytes(p_path, arrTga);
                    break;
                case "drawing.svg":
                    File.WriteAllText(p_path, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"60\" height=\"40\"><rect width=\"60\" height=\"40\" fill=\"#c00\"/></svg>");
                    break;
                case "encoded.txt":
                    MemoryStream objPng = new MemoryStream();
                    Solid(10, 70, Color.Black).Save(objPng, ImageFormat.Png);
                    File.WriteAllText(p_path, Convert.ToBase64String(objPng.ToArray()));
                    break;
                default: File.WriteAllText(p_path, "no image"); break;
            }
        }

        private static Bitmap Solid(int p_width, int p_height, Color p_color)
        {
            Bitmap objBitmap = new Bitmap(p_width, p_height);
            using (Graphics objGraphics = Graphics.FromImage(objBitmap))
                objGraphics.Clear(p_color);
            return objBitmap;
        }

        public string FilePath(string p_file)
        {
            return Path.Combine(Folder, p_file);
        }

        public T Get<T>(string p_name) where T : Control
        {
            return (T)MainForm.Controls.Find(p_name, true)[0];
        }

        public int Page
        {
            get { return Get<TabControl>("tabControl_pages").SelectedIndex; }
        }

        /// <summary>
        /// Turns to the button's page and clicks it.
        /// </summary>
        public void Click(string p_button)
        {
            Button objButton = Get<Button>(p_button);
            Get<TabControl>("tabControl_pages").SelectedTab = (TabPage)objButton.Parent;
            Pump();
            objButton.PerformClick();
            Pump();
        }

        /// <summary>
        /// Clicks a button that opens a modal window, hands that window to p_inspect once shown,
        /// then closes it. Returns the window's title, or null when none opened.
        /// </summary>
        public string ClickModal(string p_button, Action<Form> p_inspect = null)
        {
            string strTitle = null;
            Timer objTimer = new Timer { Interval = 300 };
            objTimer.Tick += (s, e) =>
            {
                Form objDialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != MainForm && !(f is frmLoading));
                if (objDialog == null)
                    return;
                objTimer.Stop();
                strTitle = objDialog.Text;
                p_inspect?.Invoke(objDialog);
                objDialog.Close();
            };
            objTimer.Start();
            Click(p_button);
            objTimer.Stop();
            return strTitle;
        }

        public static void Pump(int p_milliseconds = 100)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(p_milliseconds);
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            while (DateTime.Now < dtEnd);
        }

        public void Dispose()
        {
            MainForm.Close();
            MainForm.Dispose();
        }
    }
}
