/*
 * Runs a tabbed image-conversion wizard. Navigation buttons move between tabs, the preview arrows
 * page through the files listed in gv_Files, and the option controls are copied into static
 * members of Common that the conversion and preview steps read. Common.PreNext holds the shown
 * row, and every preview handler removes the old panel through RemovePreviewPanel before it builds
 * a new PictureBox inside a scrolling panel in cell (0,0). Files that GDI+ cannot open fall back
 * to ProcessConversion and to the ConvertedFiles cache of converted image paths. setCommonSettings
 * must succeed before converting or previewing goes ahead, and choosing a conversion type resets
 * the option controls to that type's defaults.
 */
using ImageViewerPro.Classes;
using SysFramework.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using SysLocalLibrary;

namespace ImageViewerPro
{
    public partial class Scan_Presenter : UserControl
    {
        /// <summary>
        /// Copies the option controls into Common and returns true only when every step has run. If
        /// a protection option is checked but its password is empty or still the placeholder, it
        /// shows an alert and returns false. Settings written before a failed check stay written,
        /// so ConversionType and the single-output choice may already be updated when false comes
        /// back.
        /// </summary>
        private bool setCommonSettings(bool p_isPreview = false)
        {
            bool isSuccessful = false;
            try
            {
                // Stores the type text exactly as the combo box shows it, such as "PDF" or "DOCX".
                // These are the same strings that cmbconversiontype_SelectedIndexChanged compares
                // against.
                Common.ConversionType = cmbconversiontype.Text;

                if (radiosinglePDF.Checked)
                {
                    Common.isSinglePDF = true;
                    // Convert.ToInt16 rounds the spinner's decimal value to a 16-bit integer. A
                    // value outside that range throws, lands in the catch below, and makes the
                    // method return false with no alert. NoOfImageCount is written only for single
                    // output; otherwise it keeps its earlier value.
                    Common.NoOfImageCount = Convert.ToInt16(numericCount.Value);
                }
                else
                    Common.isSinglePDF = false;

                //Permissions
                if (chkpermissions.Checked)
                {
                    // The grey placeholder text set by the checkbox handlers counts as no
                    // password, so a user who never typed a password is stopped here.
                    if (string.IsNullOrEmpty(txtPermissionPass.Text) || txtPermissionPass.Text.Equals("Enter Password Here"))
                    {
                        SysUtil.ShowAlert(Common.COMPANY + " " + Common.ProductName, "Please enter permission password", Choice.OK, IconType.ERROR);
                        return false;
                    }
                    Common.isPermissionPass = true;
                    Common.PermissionPass = txtPermissionPass.Text;
                }

                //Protection

                if (chkaddencryption.Checked)
                {
                    // This check runs after the permission check, so when both passwords are
                    // missing only the permission alert appears.
                    if (string.IsNullOrEmpty(txtUserPassword.Text) || txtUserPassword.Text.Equals("Enter Password Here"))
                    {
                        SysUtil.ShowAlert(Common.COMPANY + " " + Common.ProductName, "Please enter user password", Choice.OK, IconType.ERROR);
                        return false;
                    }
                    Common.UserPassword = txtUserPassword.Text;

                    // Common.isUserPassword is also set and cleared by
                    // chkaddencryption_CheckedChanged each time the box is toggled.
                    Common.isUserPassword = true;
                }
                // Margins are copied as the spinners' decimal values.
                // cmbconversiontype_SelectedIndexChanged sets them to 0 for PDF and to 2 for the
                // other types.
                Common.TopMargin = numeric_topmargin.Value;
                Common.LeftMargin = numeric_leftmargin.Value;
                Common.RightMargin = numeric_rightmargin.Value;
                Common.BottomMargin = numeric_bottommargin.Value;

                isSuccessful = true;
            }
            catch (Exception ex)
            {
                // Any exception, including the 16-bit overflow above, is logged and reported as
                // failure through the return value.
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : setCommonSettings()" + ex);
                isSuccessful = false;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Starts the background worker. Then, on the UI thread, it test-loads each file in
        /// m_objDataTable and converts the ones GDI+ rejects. It waits for the loading form, moves
        /// to tab 2, and closes the loading form through that form's own thread.
        /// </summary>
        private void sysnextpage_Click(object sender, EventArgs e)
        {
            // Removing each handler before adding it leaves exactly one subscription per event,
            // however many times the button is pressed. Removing a handler that is not attached
            // does nothing.
            m_oWorker1.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker2_DoWork);
            m_oWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker2_DoWork);
            m_oWorker1.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker2_RunWorkerCompleted);
            m_oWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker2_RunWorkerCompleted);
            // RunWorkerAsync needs an idle worker; calling it while the worker is still busy
            // throws InvalidOperationException.
            m_oWorker1.RunWorkerAsync();
            // One PictureBox is reused for every row's test load and is disposed once, after the
            // loop.
            PictureBox picbox = new PictureBox();


            // Each selected file is test-loaded into a throwaway PictureBox and released at once,
            // so the file is not left open. Files that GDI+ cannot open take the catch path, which
            // checks the licence and converts them with ProcessConversion.
            foreach (DataRow drow in m_objDataTable.Rows)
            {
                try
                {
                    picbox.Image = Image.FromFile(Convert.ToString(drow["Selected File(s)"]));
                    picbox.Image.Dispose();
                }
                catch (Exception ex)
                {
                  { 
                        try
                        {
                            // The licence check runs again for every file that fails to load. If
                            // the shared checker throws, a newly created checker repeats the
                            // check.
                            flag = m_FileProtectionAsposePDF.IsValidAsposeLicense(m_licPath);
                        }
                        catch (Exception exLic)
                        {
                            FileProtectionAsposePDF obj = new FileProtectionAsposePDF();
                            flag = obj.IsValidAsposeLicense(m_licPath);
                        }
                        // Conversion runs synchronously on the UI thread, one file at a time,
                        // while the background worker runs alongside.
                        ProcessConversion(Convert.ToString(drow["Selected File(s)"]));        
                    }
                }
            }
            // Each test image was already disposed inside the loop, so only the PictureBox itself
            // is released here.
            picbox.Dispose();

            // Invoke is synchronous, so this returns only after m_frmLoading's UI thread has run the
            // empty delegate. It is skipped once m_frmLoading is disposed, because Invoke would throw
            // then. The worker may not have made m_frmLoading's window yet, so wait for it first.
            while (m_frmLoading == null || !m_frmLoading.IsHandleCreated)
                System.Threading.Thread.Sleep(10);
            if (!m_frmLoading.IsDisposed)
                m_frmLoading.Invoke(new MethodInvoker(delegate() {  }));
            
            sysnextpage.Enabled = true;

            try
            {
                // Common.isAddNext is true only while the tab index changes. Code that runs during
                // the switch sees true; code that runs at any other time sees false.
                Common.isAddNext = true;
                tabControl_pages.SelectedIndex = 2;
                Common.isAddNext = false;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : sysnextpage_Click()" + ex);
            }

            // The close is marshalled to the loading form's thread. IsDisposed is checked again
            // because the form may have been disposed since the first check.
            if (!m_frmLoading.IsDisposed)
                m_frmLoading.Invoke(new MethodInvoker(delegate() { m_frmLoading.Close(); }));
        }

        /// <summary>
        /// Returns to tab 0, setting Common.isAddNext around the change the same way
        /// sysnextpage_Click does.
        /// </summary>
        private void sysback_Click(object sender, EventArgs e)
        {
            try
            {
                Common.isAddNext = true;

                tabControl_pages.SelectedIndex = 0;
                Common.isAddNext = false;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : sysback_Click()" + ex);
            }
        }

        /// <summary>
        /// Returns to tab 1 with the same isAddNext bracket; sysback_Click goes to tab 0 instead.
        /// </summary>
        private void btnback_Click(object sender, EventArgs e)
        {
            try
            {
                Common.isAddNext = true;

                tabControl_pages.SelectedIndex = 1;
                Common.isAddNext = false;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : btnback_Click()" + ex);
            }
        }

        /// <summary>
        /// Takes the shown panel out of the single preview cell at (0,0) and disposes it with its
        /// picture's image, so no window handle is left behind and the shown file is released.
        /// </summary>
        private void RemovePreviewPanel()
        {
            Control objPanel = tableLayoutPanel1.GetControlFromPosition(0, 0);
            tableLayoutPanel1.Controls.Remove(objPanel);
            // On the first display the cell is empty, so GetControlFromPosition returns null and
            // nothing is disposed.
            if (objPanel == null)
                return;
            // Only direct children are checked. This matches the layout the preview handlers
            // build: one PictureBox inside one Panel.
            foreach (Control objChild in objPanel.Controls)
            {
                PictureBox objPicture = objChild as PictureBox;
                if (objPicture != null && objPicture.Image != null)
                    objPicture.Image.Dispose();
            }
            objPanel.Dispose();
        }

        /// <summary>
        /// Shows row 0 of gv_Files in the preview cell and resets the position to the start, so
        /// later previous and next clicks move from there.
        /// </summary>
        private void sysfirstimage_Click(object sender, EventArgs e)
        {
            try
            {
                RemovePreviewPanel();

                // A new PictureBox is made on every click; the old one went away with the panel
                // removed above.
                PictureBox p = new PictureBox();

                try
                {
                    // Plain image files load directly. Other files fall back to the converted
                    // image path cached in ConvertedFiles, and are converted first when no cache
                    // entry exists yet.
                    p.Image = Image.FromFile(gv_Files.Rows[0].Cells[0].Value.ToString());
                }
                catch (Exception ex)
                {
                    // On a cache hit the already converted image is loaded and no conversion runs.
                    if (ConvertedFiles.ContainsKey(gv_Files.Rows[0].Cells[0].Value.ToString()))
                    {
                        string convertedvalue = null;
                        if (ConvertedFiles.ContainsKey(gv_Files.Rows[0].Cells[0].Value.ToString()))
                        {
                            if (ConvertedFiles.TryGetValue(gv_Files.Rows[0].Cells[0].Value.ToString(), out convertedvalue))
                            {
                                p.Image = Image.FromFile(convertedvalue);
                            }
                        }
                    }
                    else
                    {
                        // On a cache miss the file is converted first and the cache is read again.
                        // If conversion adds no entry, the PictureBox stays empty and a blank
                        // panel is shown.
                        ProcessConversion(gv_Files.Rows[0].Cells[0].Value.ToString());
                        string convertedvalue = null;
                        if (ConvertedFiles.ContainsKey(gv_Files.Rows[0].Cells[0].Value.ToString()))
                        {
                            if (ConvertedFiles.TryGetValue(gv_Files.Rows[0].Cells[0].Value.ToString(), out convertedvalue))
                            {
                                p.Image = Image.FromFile(convertedvalue);
                            }
                        }
                    }
                }
                // The file is also read as Base64 text, and a successful decode replaces the
                // image. For ordinary image files the decode throws, the error is logged, and the
                // image loaded above stays shown.
                try
                {
                    // Convert Base64 String to byte[]
                    string base64 = File.ReadAllText(gv_Files.Rows[0].Cells[0].Value.ToString());
                    byte[] imageBytes = Convert.FromBase64String(base64);
                    // The stream stays open, as GDI+ reads from it for as long as the image lives.
                    p.Image = Image.FromStream(new MemoryStream(imageBytes));

                }
                catch (Exception ex)
                {
                    m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name: sysfirstimage_Click()" + ex);
                }
                // Position 0 appears as 1 in the label, so with 5 rows it reads "1/5".
                Common.PreNext = 0;
                lblimagecount.Text = "1/" + gv_Files.Rows.Count.ToString();

                // AutoSize sizes the PictureBox to the image. The AutoScroll panel adds scroll
                // bars when the image is larger than the panel's 951 by 385.
                p.SizeMode = PictureBoxSizeMode.AutoSize;

                System.Windows.Forms.Panel panel1 = new Panel();
                panel1.Size = new System.Drawing.Size(951, 385);
                panel1.Location = new System.Drawing.Point(0, 0);
                panel1.AutoScroll = true;
                panel1.Controls.Add(p);
                // Placing the panel at (0,0) is what lets RemovePreviewPanel find and dispose it
                // on the next navigation.
                tableLayoutPanel1.Controls.Add(panel1, 0, 0);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : sysfirstimage_Click()" + ex);
            }
        }

        /// <summary>
        /// Shows the last row of gv_Files and sets the position to it. With no rows, index -1
        /// throws and only the outer catch logs it; by then the old panel has already been removed.
        /// </summary>
        private void syslastimage_Click(object sender, EventArgs e)
        {
            try
            {
                RemovePreviewPanel();

                PictureBox p = new PictureBox();
                try
                {
                    p.Image = Image.FromFile(gv_Files.Rows[gv_Files.Rows.Count - 1].Cells[0].Value.ToString());
                }
                catch (Exception ex)
                {
                    // Unlike the first/previous handlers, this path converts before looking in the
                    // cache, so a file already in ConvertedFiles is processed again.
                    ProcessConversion(gv_Files.Rows[gv_Files.Rows.Count - 1].Cells[0].Value.ToString());
                    if (ConvertedFiles.ContainsKey(gv_Files.Rows[gv_Files.Rows.Count - 1].Cells[0].Value.ToString()))
                    {
                        string convertedvalue = null;
                        if (ConvertedFiles.ContainsKey(gv_Files.Rows[gv_Files.Rows.Count - 1].Cells[0].Value.ToString()))
                        {
                            if (ConvertedFiles.TryGetValue(gv_Files.Rows[gv_Files.Rows.Count - 1].Cells[0].Value.ToString(), out convertedvalue))
                            {
                                p.Image = Image.FromFile(convertedvalue);
                            }
                        }
                    }
                }
                try
                {
                    // Convert Base64 String to byte[]
                    string base64 = File.ReadAllText(gv_Files.Rows[gv_Files.Rows.Count - 1].Cells[0].Value.ToString());
                    byte[] imageBytes = Convert.FromBase64String(base64);
                    // The stream stays open, as GDI+ reads from it for as long as the image lives.
                    p.Image = Image.FromStream(new MemoryStream(imageBytes));

                }
                catch (Exception ex)
                {
                    m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name: syslastimage_Click()" + ex);
                }
                // With 5 rows the position becomes 4 and the label reads "5/5".
                Common.PreNext = gv_Files.Rows.Count - 1;
                lblimagecount.Text = gv_Files.Rows.Count.ToString() + "/" + gv_Files.Rows.Count.ToString();

                p.SizeMode = PictureBoxSizeMode.AutoSize;

                System.Windows.Forms.Panel panel1 = new Panel();
                panel1.Size = new System.Drawing.Size(951, 385);
                panel1.Location = new System.Drawing.Point(0, 0);
                panel1.AutoScroll = true;
                panel1.Controls.Add(p);
                tableLayoutPanel1.Controls.Add(panel1, 0, 0);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : syslastimage_Click()" + ex);
            }
        }

        /// <summary>
        /// Records the clicked row in Common.CurrentIndex. The preview handlers here navigate by
        /// Common.PreNext and do not read this value.
        /// </summary>
        private void gv_Files_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            Common.CurrentIndex = gv_Files.CurrentCell.RowIndex;
        }

        /// <summary>
        /// Steps the preview back one row, staying on row 0 when already there. It loads the row
        /// with the same cache-first fallback as sysfirstimage_Click.
        /// </summary>
        private void sysprevious_Click(object sender, EventArgs e)
        {
            try
            {
                // The guard keeps the index from going below 0. From position 2 the index becomes
                // 1 and the label "2/N"; at position 0 it stays "1/N".
                if (Common.PreNext != 0)
                    Common.PreNext--;
                RemovePreviewPanel();
                // The label is set before the image loads, so it shows the new position even when
                // loading ends in the error log.
                lblimagecount.Text = (Common.PreNext + 1).ToString() + "/" + gv_Files.Rows.Count.ToString();
                PictureBox p = new PictureBox();

                try
                {
                    p.Image = Image.FromFile(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString());
                }
                catch (Exception ex)
                {
                    if (ConvertedFiles.ContainsKey(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString()))
                    {
                        string convertedvalue = null;
                        if (ConvertedFiles.ContainsKey(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString()))
                        {
                            if (ConvertedFiles.TryGetValue(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString(), out convertedvalue))
                            {
                                p.Image = Image.FromFile(convertedvalue);
                            }
                        }
                    }
                    else
                    {
                        ProcessConversion(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString());
                        string convertedvalue = null;
                        if (ConvertedFiles.ContainsKey(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString()))
                        {
                            if (ConvertedFiles.TryGetValue(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString(), out convertedvalue))
                            {
                                p.Image = Image.FromFile(convertedvalue);
                            }
                        }
                    }
                }
                try
                {
                    // Convert Base64 String to byte[]
                    string base64 = File.ReadAllText(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString());
                    byte[] imageBytes = Convert.FromBase64String(base64);
                    // The stream stays open, as GDI+ reads from it for as long as the image lives.
                    p.Image = Image.FromStream(new MemoryStream(imageBytes));

                }
                catch (Exception ex)
                {
                    m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name: sysprevious_Click()" + ex);
                }

                p.SizeMode = PictureBoxSizeMode.AutoSize;

                System.Windows.Forms.Panel panel1 = new Panel();
                panel1.Size = new System.Drawing.Size(951, 385);
                panel1.Location = new System.Drawing.Point(0, 0);
                panel1.AutoScroll = true;
                panel1.Controls.Add(p);
                tableLayoutPanel1.Controls.Add(panel1, 0, 0);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : sysprevious_Click()" + ex);
            }
        }

        /// <summary>
        /// Steps the preview forward one row. While Common.isFirst is true, a click shows the
        /// current row without advancing and then clears the flag.
        /// </summary>
        private void sysnext_Click(object sender, EventArgs e)
        {
            try
            {
                // For example, with 3 rows and isFirst true, the first click shows row 0 ("1/3"),
                // the next row 1 ("2/3"), then row 2 ("3/3"). Further clicks stay on row 2 and
                // leave isFirst as it is.
                if (Common.PreNext < gv_Files.Rows.Count - 1)
                {
                    if (!Common.isFirst)
                    {
                        Common.PreNext++;
                    }
                    Common.isFirst = false;
                }
                RemovePreviewPanel();

                // With a single row the label is left unchanged and the position is forced to 0.
                // With no rows the position is left alone, and the row lookup below throws into
                // the outer catch.
                if (gv_Files.Rows.Count > 1)
                    lblimagecount.Text = (Common.PreNext + 1).ToString() + "/" + gv_Files.Rows.Count.ToString();
                else if (gv_Files.Rows.Count == 1)
                    Common.PreNext = 0;

                PictureBox p = new PictureBox();
                try
                {
                    p.Image = Image.FromFile(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString());
                }
                catch (Exception ex)
                {
                    ProcessConversion(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString());
                    if (ConvertedFiles.ContainsKey(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString()))
                    {
                        string convertedvalue = null;
                        if (ConvertedFiles.ContainsKey(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString()))
                        {
                            if (ConvertedFiles.TryGetValue(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString(), out convertedvalue))
                            {
                                p.Image = Image.FromFile(convertedvalue);
                            }
                        }
                    }
                }
                try
                {
                    // Convert Base64 String to byte[]
                    string base64 = File.ReadAllText(gv_Files.Rows[Common.PreNext].Cells[0].Value.ToString());
                    byte[] imageBytes = Convert.FromBase64String(base64);
                    // The stream stays open, as GDI+ reads from it for as long as the image lives.
                    p.Image = Image.FromStream(new MemoryStream(imageBytes));

                }
                catch (Exception ex)
                {
                    m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name: sysnext_Click()" + ex);
                }

                p.SizeMode = PictureBoxSizeMode.AutoSize;

                System.Windows.Forms.Panel panel1 = new Panel();
                panel1.Size = new System.Drawing.Size(951, 385);
                panel1.Location = new System.Drawing.Point(0, 0);
                panel1.AutoScroll = true;
                panel1.Controls.Add(p);
                tableLayoutPanel1.Controls.Add(panel1, 0, 0);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : sysnext_Click()" + ex);
            }
        }

        /// <summary>
        /// Keeps the user password box in step with the checkbox and mirrors its state into
        /// Common.isUserPassword, which setCommonSettings also sets.
        /// </summary>
        private void chkaddencryption_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (chkaddencryption.Checked)
                {
                    Common.isUserPassword = true;

                    txtUserPassword.Enabled = true;
                    txtUserPassword.Focus();
                    // From here on, whatever text the box holds is masked, including the
                    // placeholder if it is still there.
                    txtUserPassword.PasswordChar = '*';
                }
                else
                {
                    Common.isUserPassword = false;

                    txtUserPassword.Enabled = false;
                    txtUserPassword.Text = null;
                    // This placeholder must match, exactly, the string setCommonSettings rejects;
                    // any other text would be taken as a password.
                    txtUserPassword.Text = "Enter Password Here";
                    txtUserPassword.ForeColor = Color.Gray;
                    // Setting PasswordChar to '\0' turns masking off so the grey placeholder can
                    // be read.
                    txtUserPassword.PasswordChar = '\0';
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name: chkaddencryption_CheckedChanged()" + ex);
            }
        }

        private void btnconvert_Click(object sender, EventArgs e)
        {
            try
            {
                // Settings must validate before the tab switch and convertImages. A missing password
                // leaves the user on the current tab.
                if (!setCommonSettings())
                    return;
                // Common.Preview set to false marks a real conversion; btnpreview_Click sets it to
                // true before showing the preview dialog.
                Common.Preview = false;
                tabControl_pages.SelectedIndex = 3;
                convertImages();

            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : btnconvert_Click()" + ex);
            }
        }

        /// <summary>
        /// Opens the preview dialog with the first one or two rows of gv_Files once the settings
        /// validate.
        /// </summary>
        private void btnpreview_Click(object sender, EventArgs e)
        {
            try
            {
                m_objLogFile.Error("Inside btn Preview Click");
                frmPreview fPr = new frmPreview();
                fPr.Text = Common.AppName + " " + Common.APPVERSION;
                // With no rows, Rows[0] throws and the catch logs it, so no dialog opens.
                fPr.row = gv_Files.Rows[0];
                if(gv_Files.Rows.Count > 1)
                    fPr.row1 = gv_Files.Rows[1];
                // The form is built before validation, so when validation fails it is disposed
                // here.
                if (!setCommonSettings(true))
                {
                    fPr.Dispose();
                    return;
                }

                Common.Preview = true;
                // ShowDialog blocks until the dialog closes. A form shown modally is not disposed
                // when it closes, which is why Dispose follows.
                fPr.ShowDialog();
                fPr.Dispose();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : btnpreview_Click()" + ex);
            }
        }

        /// <summary>
        /// Delete changes the text without raising KeyPress, so it has to be blocked here in
        /// KeyDown.
        /// </summary>
        private void cmb_pagesize_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;
        }

        /// <summary>
        /// Marking every key press as handled stops typed characters and Backspace. The page size
        /// can then come only from picking a list item or from code.
        /// </summary>
        private void cmb_pagesize_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// With no selection, SelectedItem is null and ToString throws. The exception is logged and
        /// Common.PageSize keeps its previous value.
        /// </summary>
        private void cmb_pagesize_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Common.PageSize = cmb_pagesize.SelectedItem.ToString();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : cmb_pagesize_SelectedIndexChanged()" + ex);
            }
        }

        /// <summary>
        /// The handler runs on both check and uncheck, so Common.isLandscape follows the landscape
        /// radio whichever way it changes.
        /// </summary>
        private void rdo_landscape_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Unchecking landscape means portrait.
                if (rdo_landscape.Checked)
                    Common.isLandscape = true;
                else
                    Common.isLandscape = false;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : rdo_landscape_CheckedChanged()" + ex);
            }
        }

        /// <summary>
        /// Resets the option controls to the defaults of the chosen output type. The four if blocks
        /// compare the exact combo text, so only "PDF", "DOC", "DOCX", "HTML" and "TEXT(Base64)"
        /// change anything; any other text leaves the controls as they are.
        /// </summary>
        private void cmbconversiontype_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (cmbconversiontype.Text.Equals("PDF"))
                {
                    // PDF is the only type that enables the protection group and its checkboxes
                    // and shows the preview button. Its margins start at 0, while the other types
                    // start at 2.
                    groupBox5.Enabled = true;
                    radioindividualPDF.Checked = true;
                    numericCount.Enabled = false;
                    radiosinglePDF.Enabled = true;
                    numericCount.Value = 1;

                    radioindividualPDF.Text = "Create PDF For Each Image";
                    radiosinglePDF.Text = "Create Single PDF for All Images";

                    groupBox5.Text = "PDF Settings";
                
                    groupBox1.Enabled = true;

                    chkaddencryption.Enabled = true;
                    chkpermissions.Enabled = true;

                    // Unchecking a box that was checked raises its CheckedChanged handler. For
                    // chkaddencryption that clears Common.isUserPassword and restores the grey
                    // placeholder.
                    chkaddencryption.Checked = false;
                    chkpermissions.Checked = false;

                    groupBox2.Enabled = true;
                    groupBox2.Text = "PDF Page Layout Settings";

                    cmb_pagesize.Text = "A4";
                    cmb_pagesize.Enabled = true;

                    numeric_topmargin.Value = 0;
                    numeric_topmargin.Enabled = true;

                    numeric_leftmargin.Value = 0;
                    numeric_leftmargin.Enabled = true;

                    numeric_rightmargin.Value = 0;
                    numeric_rightmargin.Enabled = true;

                    numeric_bottommargin.Value = 0;
                    numeric_bottommargin.Enabled = true;

                    rdo_portrait.Checked = true;
                    rdo_portrait.Enabled = true;

                    rdo_landscape.Enabled = true;

                    btnpreview.Visible = true;

                }
                // DOC and DOCX share one block. The separate DOC tests only choose the captions,
                // such as "Create Docx For Each Image" for DOCX.
                if (cmbconversiontype.Text.Equals("DOC") || cmbconversiontype.Text.Equals("DOCX"))
                {
                    groupBox5.Enabled = true;
                    radioindividualPDF.Checked = true;
                    radioindividualPDF.Enabled = true;
                    radiosinglePDF.Enabled = true;
                    numericCount.Enabled = false;
                    numericCount.Value = 1;

                    if (cmbconversiontype.Text.Equals("DOC"))    
                        radioindividualPDF.Text = "Create Doc For Each Image";
                    else
                        radioindividualPDF.Text = "Create Docx For Each Image";

                    if (cmbconversiontype.Text.Equals("DOC"))
                        radiosinglePDF.Text = "Create Single Doc for All Images";
                    else
                        radiosinglePDF.Text = "Create Single Docx for All Images";

                    if (cmbconversiontype.Text.Equals("DOC"))
                        groupBox5.Text = "Doc Settings";
                    else
                        groupBox5.Text = "Docx Settings";

                    // Protection is disabled and both boxes are cleared, so an earlier PDF
                    // password choice does not carry over into DOC or DOCX output.
                    groupBox1.Enabled = false;

                    chkaddencryption.Enabled = false;
                    chkpermissions.Enabled = false;

                    chkaddencryption.Checked = false;
                    chkpermissions.Checked = false;

                    if (cmbconversiontype.Text.Equals("DOC"))
  
                        groupBox2.Text = "Doc Page Layout Settings";
                    else
                        groupBox2.Text = "Docx Page Layout Settings";

                    groupBox2.Enabled = true;

                    cmb_pagesize.Text = "A4";
                    cmb_pagesize.Enabled = true;

                    numeric_topmargin.Value = 2;
                    numeric_topmargin.Enabled = true;

                    numeric_leftmargin.Value = 2;
                    numeric_leftmargin.Enabled = true;

                    numeric_rightmargin.Value = 2;
                    numeric_rightmargin.Enabled = true;

                    numeric_bottommargin.Value = 2;
                    numeric_bottommargin.Enabled = true;

                    rdo_portrait.Checked = true;
                    rdo_portrait.Enabled = true;

                    rdo_landscape.Enabled = true;

                    btnpreview.Visible = false;

                }
                // HTML keeps the choice between one file and one per image but disables page
                // layout. The layout values are still reset, to A4 with margins of 2.
                if (cmbconversiontype.Text.Equals("HTML"))
                {
                    groupBox5.Enabled = true;
                    radioindividualPDF.Checked = true;
                    radiosinglePDF.Enabled = true;
                    numericCount.Enabled = false;
                    numericCount.Value = 1;

                    radioindividualPDF.Text = "Create HTML For Each Image";
                    radiosinglePDF.Text = "Create Single HTML for All Images";

                    groupBox5.Text = "HTML Settings";

                    groupBox1.Enabled = false;

                    chkaddencryption.Enabled = false;
                    chkpermissions.Enabled = false;

                    chkaddencryption.Checked = false;
                    chkpermissions.Checked = false;

                    groupBox2.Enabled = false;
                    groupBox2.Text = "PDF Page Layout Settings";

                    cmb_pagesize.Text = "A4";
                    cmb_pagesize.Enabled = false;

                    numeric_topmargin.Value = 2;
                    numeric_topmargin.Enabled = false;

                    numeric_leftmargin.Value = 2;
                    numeric_leftmargin.Enabled = false;

                    numeric_rightmargin.Value = 2;
                    numeric_rightmargin.Enabled = false;

                    numeric_bottommargin.Value = 2;
                    numeric_bottommargin.Enabled = false;

                    rdo_portrait.Checked = true;
                    rdo_portrait.Enabled = false;

                    rdo_landscape.Enabled = false;

                    btnpreview.Visible = false;


                }
                // TEXT(Base64) allows only per-image output. The single-output radio, the count
                // and every protection and layout control are disabled, and the captions return to
                // their PDF wording while their groups are off.
                if (cmbconversiontype.Text.Equals("TEXT(Base64)"))
                {
                    radiosinglePDF.Enabled = false;
                    numericCount.Enabled = false;
                    numericCount.Value = 1;
                    radioindividualPDF.Checked = true;

                    chkaddencryption.Checked = false;
                    chkaddencryption.Enabled = false;

                    chkpermissions.Checked = false;
                    chkpermissions.Enabled = false;

                    cmb_pagesize.Text = "A4";
                    cmb_pagesize.Enabled = false;

                    numeric_topmargin.Value = 2;
                    numeric_topmargin.Enabled = false;

                    numeric_leftmargin.Value = 2;
                    numeric_leftmargin.Enabled = false;

                    numeric_rightmargin.Value = 2;
                    numeric_rightmargin.Enabled = false;

                    numeric_bottommargin.Value = 2;
                    numeric_bottommargin.Enabled = false;

                    rdo_portrait.Checked = true;
                    rdo_portrait.Enabled = false;

                    rdo_landscape.Enabled = false;

                    radioindividualPDF.Text = "Create PDF For Each Image";
                    radiosinglePDF.Text = "Create Single PDF for All Images";

                    groupBox5.Text = "PDF Settings";
                    groupBox2.Text = "PDF Page Layout Settings";

                    // Unlike the other three branches, which enable groupBox5, this one disables
                    // it.
                    groupBox5.Enabled = false;

                    groupBox1.Enabled = false;
                    groupBox2.Enabled = false;
                    btnpreview.Visible = false;


                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Class Name: " + m_strclassName + "Function Name : cmbconversiontype_SelectedIndexChanged()" + ex);
            }
        }

    }
}
