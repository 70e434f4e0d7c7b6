using ImageViewerPro.ClassLib;
using ImageViewerPro.Classes;
using log4net;
using Microsoft.Win32;
using Paloma;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aspose.Imaging;
using Aspose.Imaging.ImageOptions;
using SysLocalLibrary;

namespace ImageViewerPro
{
    public partial class Scan_Presenter : UserControl
    {
        private static readonly ILog m_objLogFile = LogManager.GetLogger(typeof(Scan_Presenter));
        private string m_strclassName = "Scan_Presenter";
        // Source path to the JPEG that ProcessConversion made of it.
        internal Dictionary<string, string> ConvertedFiles = new Dictionary<string, string>();
        private DataRow Row;
        private frmLoading m_frmLoading;
        internal DataTable m_objDataTable = new DataTable();
        private bool flag;
        private FileProtectionAsposePDF m_FileProtectionAsposePDF = new FileProtectionAsposePDF();
        // The Aspose.Imaging licence file beside the executable.
        private string m_licPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Aspose.Imaging.lic");
        private BackgroundWorker m_oWorker1 = new BackgroundWorker();
        private IContainer components = null;

        public Scan_Presenter()
        {
            InitializeComponent();
            m_objDataTable.Columns.Add("Selected File(s)");
            gv_Files.DataSource = m_objDataTable;
            cmbconversiontype.SelectedIndex = 0;
        }

        /// <summary>
        /// Writes every listed image in the chosen conversion type beside its source file and
        /// lists each written file on the Output page. A file that cannot be read is left out.
        /// </summary>
        private void convertImages()
        {
            List<string> lstSources = new List<string>();
            List<System.Drawing.Image> lstImages = new List<System.Drawing.Image>();
            try
            {
                lstOutputFiles.Items.Clear();
                foreach (DataRow drow in m_objDataTable.Rows)
                {
                    string strSource = Convert.ToString(drow["Selected File(s)"]);
                    System.Drawing.Image objImage = LoadImage(strSource);
                    if (objImage == null)
                    {
                        m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : convertImages() cannot read " + strSource);
                        continue;
                    }
                    lstSources.Add(strSource);
                    lstImages.Add(objImage);
                }
                foreach (string strWritten in ImageWriter.Write(lstSources, lstImages))
                    lstOutputFiles.Items.Add(strWritten);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : convertImages()" + ex);
            }
            finally
            {
                foreach (System.Drawing.Image objImage in lstImages)
                    objImage.Dispose();
            }
        }

        /// <summary>
        /// Reads a listed file's image as the View page does: its text decoded from Base64, else
        /// the file itself, else the JPEG that ProcessConversion made of it. Null when none reads.
        /// </summary>
        private System.Drawing.Image LoadImage(string p_file)
        {
            try
            {
                return System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(File.ReadAllText(p_file))));
            }
            catch (Exception)
            {
            }
            try
            {
                return System.Drawing.Image.FromFile(p_file);
            }
            catch (Exception)
            {
            }
            if (!ConvertedFiles.ContainsKey(p_file))
                ProcessConversion(p_file);
            string strConverted;
            if (ConvertedFiles.TryGetValue(p_file, out strConverted))
                return System.Drawing.Image.FromFile(strConverted);
            return null;
        }

        /// <summary>
        /// The page count can only be edited for single-PDF output with a conversion type other
        /// than "HTML"; otherwise it is disabled and reset to 1.
        /// </summary>
        private void radiosinglePDF_CheckedChanged(object sender, EventArgs e)
        {
            if (radiosinglePDF.Checked)
            {
                if (!cmbconversiontype.Text.Equals("HTML"))
                {
                    numericCount.Enabled = true;
                }
                else
                {
                    numericCount.Enabled = false;

                    numericCount.Value = 1;
                }
            }
            else
            {
                numericCount.Enabled = false;
                numericCount.Value = 1;
            }
        }

        private void chkpermissions_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (chkpermissions.Checked)
                {
                    Common.isPermissionPass = true;
                    txtPermissionPass.Enabled = true;
                    txtPermissionPass.Focus();
                    txtPermissionPass.PasswordChar = '*';
                }
                else
                {
                    Common.isPermissionPass = false;
                    txtPermissionPass.Text = null;
                    txtPermissionPass.Enabled = false;
                    // Puts back the grey placeholder and turns the password mask off so the hint
                    // text can be read.
                    txtPermissionPass.Text = "Enter Password Here";
                    txtPermissionPass.ForeColor = System.Drawing.Color.Gray;
                    txtPermissionPass.PasswordChar = '\0';
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + this.m_strclassName + "Function Name: chkpermissions_CheckedChanged()" + ex);
            }
        }

        private void cmbconversiontype_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;

        }

        /// <summary>
        /// Swallowing every key press keeps the combo box from taking typed text, so the type can
        /// only come from the list.
        /// </summary>
        private void cmbconversiontype_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Loads the file with Aspose.Imaging and saves it as JPEG in a "Converted" folder next to
        /// the executing assembly; if the load or save throws, the file is treated as Targa
        /// instead. Only the first successful result per source path is recorded in ConvertedFiles.
        /// </summary>
        private void ProcessConversion(String p_source)
        {            
            // With the tables as built, this yields one vector entry ("cdr") and one raster entry
            // ("jpg"), so the nested loops run exactly once.
            var (availableVectorImageFormats, availableImageFormats) = GetAvailableImageFormats();

            // convert files
            foreach (var vectorImageFormat in availableVectorImageFormats)
            {
                var vectorRasterizationOptions = vectorImageFormat.Value;               

                foreach (var availableImageFormat in availableImageFormats)
                {                   

                    // the Converted folder beside the executable

                    var convertedPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Converted";
                    if (!Directory.Exists(convertedPath))
                    {
                        Directory.CreateDirectory(convertedPath);
                    }
                    // A source converted before keeps its file. A new one is named by the count of
                    // recorded files and its file name with the extension, so sources of one name
                    // with other extensions or from other folders never share a file.
                    convertedPath = ConvertedFiles.ContainsKey(p_source) ? ConvertedFiles[p_source] : convertedPath + "\\" + ConvertedFiles.Count + "_" + Path.GetFileName(p_source) + ".jpg";
                    try
                    {
                        using (var image = Aspose.Imaging.Image.Load(p_source))
                        {
                            // Create new instance of ImageOptionsBase
                            Aspose.Imaging.ImageOptionsBase imageOptions = availableImageFormat.Value.Clone();

                            // and set VectorRasterizationOptions if needed
                            if (image is VectorImage)
                            {
                                // This is the same options instance held in the format table, not
                                // a copy, so the page size set here stays on it for any later use.
                                // The page is sized to the image's own width and height, so the
                                // drawing is rasterized at its native size.
                                vectorRasterizationOptions.PageWidth = image.Width;
                                vectorRasterizationOptions.PageHeight = image.Height;
                                imageOptions.VectorRasterizationOptions = vectorRasterizationOptions;
                            }

                            image.Save(convertedPath, imageOptions);
                            // The first recorded result for a source path is kept; a later
                            // conversion of the same path still writes the file but leaves the
                            // entry unchanged.
                            if (!ConvertedFiles.ContainsKey(p_source))
                                ConvertedFiles.Add(p_source, convertedPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // Targa fallback for files Aspose.Imaging could not load or save.
                            Bitmap bitmap = TargaImage.LoadTargaImage(p_source);
                            // Saved under the name the main path chose, so "a.tga" becomes
                            // "0_a.tga.jpg" when it is the first file recorded.
                            try
                            {
                                bitmap.Save(convertedPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                                if (!ConvertedFiles.ContainsKey(p_source))
                                    ConvertedFiles.Add(p_source, convertedPath);
                            }
                            catch (Exception e)
                            {
                                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : ProcessConversion() cannot save " + convertedPath + " " + e);
                            }
                            bitmap.Dispose();
                        }
                        catch (Exception e)
                        {
                            m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : ProcessConversion() cannot convert " + p_source + " " + e);
                        }
                    }

                }               
            }
        }

        /// <summary>
        /// Returns vector rasterization options and raster save options, each keyed by an
        /// extension. Both multipage and base raster tables are empty, so only the extended entries
        /// reach the result.
        /// </summary>
        private (Dictionary<string, VectorRasterizationOptions>, Dictionary<string, ImageOptionsBase>) GetAvailableImageFormats()
        {
            // 1. Raster image formats

            var extendedRasterFormats = new Dictionary<string, ImageOptionsBase>
            {
                { "jpg", new JpegOptions() },
            };

            var multipageFormats = new Dictionary<string, (ImageOptionsBase, VectorRasterizationOptions)>();

            var availableRasterFormats = new Dictionary<string, ImageOptionsBase>();

            // The last ToDictionary throws on a repeated key, so no extension may appear in more
            // than one table.
            var availableImageFormats = multipageFormats
                .ToDictionary(kv => kv.Key, kv => kv.Value.Item1)
                .Union(availableRasterFormats)
                .Concat(extendedRasterFormats)
                .ToDictionary(kv => kv.Key, kv => kv.Value);

            // 2. Vector image formats

            var extendedVectorOptions = new Dictionary<string, VectorRasterizationOptions>
            {
                { "cdr", new CdrRasterizationOptions() },
            };

            // generate available options 
            var availableVectorImageFormats = extendedVectorOptions
                .Union(multipageFormats.ToDictionary(kv => kv.Key, kv => kv.Value.Item2))
                .ToDictionary(kv => kv.Key, kv => kv.Value);

            return (availableVectorImageFormats, availableImageFormats);
        }
        private void backgroundWorker3_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread while reading the current row's "Selected File(s)" value
            // as the source path.
            ProcessConversion(Convert.ToString(Row["Selected File(s)"]));           
        }

        private void backgroundWorker3_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void backgroundWorker4_DoWork(object sender, DoWorkEventArgs e)
        {           
        }

        private void backgroundWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            m_frmLoading = new frmLoading();
            PictureBox pb1 = new PictureBox();
            pb1.Image = ImageViewerPro.Properties.Resources.gears_an;
            pb1.Location = new System.Drawing.Point(this.Width / 2 - 50, this.Height / 2 - 100);
            pb1.Size = new System.Drawing.Size(73, 68);
            m_frmLoading.Controls.Add(pb1);
            // ShowDialog blocks this worker until the dialog closes; RunWorkerCompleted then
            // disposes it.
            m_frmLoading.ShowDialog();
            
        }

        private void backgroundWorker2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!m_frmLoading.IsDisposed)
                m_frmLoading.Dispose();
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
