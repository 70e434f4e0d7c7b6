/*
 * Tests drive the viewer's main form through a Harness that builds files by name in a folder,
 * clicks named controls and reports the current tab as Page. Each test starts a fresh Harness and
 * disposes it at the end. The tests cover file listing on the first page, conversion of Targa and
 * SVG files on Next, image navigation on the viewer page, how the settings page reacts to
 * conversion type and password boxes, and the back buttons. Expected image sizes are tied to file
 * order, so names and sizes must be kept in step.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ImageViewerPro.Classes;
using Xunit;

namespace ImageViewerPro.Tests
{
    public class PresenterTests
    {
        /// <summary>
        /// The order matters: the grid test compares rows in this order, and the viewer test's
        /// sizes follow it index by index.
        /// </summary>
        private static readonly string[] FILES = { "photo.jpg", "pic.png", "shot.tga", "drawing.svg", "encoded.txt" };

        [Fact]
        public void StartListsEveryFileInTheGrid()
        {
            using (Harness objHarness = new Harness(FILES))
            {
                DataGridView gvFiles = objHarness.Get<DataGridView>("gv_Files");
                // The first cell of each row must hold the full path from FilePath, in the same
                // order the files were given.
                Assert.Equal(FILES.Select(objHarness.FilePath), gvFiles.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()));
            }
        }

        [Fact]
        public void NextConvertsEachTargaAndSvgToItsOwnFileThenClosesTheDialogAndTurnsToSettings()
        {
            // Each name appears twice in different folders, so converted outputs must be keyed by
            // full source path or one would overwrite the other.
            string[] arrFiles = { "shot.tga", "drawing.svg", "sub/shot.tga", "sub/drawing.svg" };
            using (Harness objHarness = new Harness(arrFiles))
            {
                // The same names in another folder, at other sizes.
                byte[] arrTarga = File.ReadAllBytes(objHarness.FilePath("shot.tga"));
                // Bytes 12 and 14 are the low bytes of the Targa width and height, so 24x16
                // becomes 16x24; both hold 384 pixels, so the pixel data still fits.
                arrTarga[12] = 16;
                arrTarga[14] = 24;
                File.WriteAllBytes(objHarness.FilePath("sub/shot.tga"), arrTarga);
                // Replacing 60 with 30 halves the drawing's width and leaves its height of 40, as
                // the fourth expected size shows.
                File.WriteAllText(objHarness.FilePath("sub/drawing.svg"), File.ReadAllText(objHarness.FilePath("drawing.svg")).Replace("60", "30"));
                objHarness.Click("sysnextpage");
                Harness.Pump(500);
                // Page 2 is the settings tab, which Next must reach once conversion ends.
                Assert.Equal(2, objHarness.Page);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is frmLoading);
                // ConvertedFiles maps each full source path to the path of its converted image.
                var dicConverted = objHarness.MainForm.Controls.OfType<Scan_Presenter>().Single().ConvertedFiles;
                Size[] arrSizes = { new Size(24, 16), new Size(60, 40), new Size(16, 24), new Size(30, 40) };
                for (int intIndex = 0; intIndex < arrFiles.Length; intIndex++)
                    using (Image objImage = Image.FromFile(dicConverted[objHarness.FilePath(arrFiles[intIndex])]))
                        Assert.Equal(arrSizes[intIndex], objImage.Size);
                using (Bitmap objTarga = (Bitmap)Image.FromFile(dicConverted[objHarness.FilePath("shot.tga")]))
                {
                    // Green, with its bottom row bluer than its top as JPEG keeps it.
                    Assert.True(objTarga.GetPixel(5, 5).G > 180);
                    // With a 16-row image, y 15 is the bottom row and y 0 the top; the gap of 30
                    // in blue allows for compression noise while still catching a flipped image.
                    Assert.True(objTarga.GetPixel(5, 15).B > objTarga.GetPixel(5, 0).B + 30);
                }
            }
        }

        [Fact]
        public void NextOnASingleReadableFileWaitsForTheDialogBeforeClosingIt()
        {
            // A single PNG needs no conversion, yet Next must still reach settings and close the
            // loading dialog.
            using (Harness objHarness = new Harness("pic.png"))
            {
                objHarness.Click("sysnextpage");
                Harness.Pump(500);
                Assert.Equal(2, objHarness.Page);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is frmLoading);
            }
        }

        [Fact]
        public void ViewerShowsEachImageAndStopsAtBothEnds()
        {
            using (Harness objHarness = new Harness(FILES))
            {
                // Sizes follow FILES order; the last is for encoded.txt.
                Size[] arrSizes = { new Size(40, 30), new Size(50, 20), new Size(24, 16), new Size(60, 40), new Size(10, 70) };
                // Each call captures the panel and image in cell (0,0), clicks, then checks that
                // both were disposed and the new image is the expected one.
                Action<string, int> shows = (p_button, p_index) =>
                {
                    Control objShown = objHarness.Get<TableLayoutPanel>("tableLayoutPanel1").GetControlFromPosition(0, 0);
                    Image objShownImage = objShown == null ? null : ((PictureBox)objShown.Controls[0]).Image;
                    objHarness.Click(p_button);
                    // The panel and image it replaces are released.
                    if (objShown != null)
                    {
                        Assert.True(objShown.IsDisposed);
                        // A disposed GDI+ Image throws ArgumentException on Width, which shows the
                        // old image was released.
                        Assert.Throws<ArgumentException>(() => objShownImage.Width);
                    }
                    // The counter is one-based, e.g. index 4 shows 5/5.
                    Assert.Equal((p_index + 1) + "/5", objHarness.Get<Label>("lblimagecount").Text);
                    PictureBox objPicture = (PictureBox)objHarness.Get<TableLayoutPanel>("tableLayoutPanel1").GetControlFromPosition(0, 0).Controls[0];
                    Assert.Equal(arrSizes[p_index], objPicture.Image.Size);
                };
                for (int intIndex = 0; intIndex < 5; intIndex++)
                    shows("sysnext", intIndex);
                // At the last image Next stays on index 4 but still replaces the panel, as the
                // disposal check requires.
                shows("sysnext", 4);
                shows("sysprevious", 3);
                shows("sysfirstimage", 0);
                // Previous on the first image stays on index 0.
                shows("sysprevious", 0);
                shows("syslastimage", 4);
            }
        }

        /// <summary>
        /// Each row gives a type, whether the single-file radio, the protection group and the
        /// layout group are enabled, and the top margin expected.
        /// </summary>
        [Theory]
        [InlineData("PDF", true, true, true, 0)]
        [InlineData("DOCX", true, false, true, 2)]
        [InlineData("HTML", true, false, false, 2)]
        [InlineData("TEXT(Base64)", false, false, false, 2)]
        public void EachConversionTypeSetsThePanel(string p_type, bool p_single, bool p_protection, bool p_layout, int p_margin)
        {
            using (Harness objHarness = new Harness("pic.png"))
            {
                objHarness.Get<TabControl>("tabControl_pages").SelectedIndex = 2;
                // DOC differs from every tested type, so the next assignment is always a real
                // change and the handler runs.
                objHarness.Get<ComboBox>("cmbconversiontype").SelectedItem = "DOC";
                objHarness.Get<ComboBox>("cmbconversiontype").SelectedItem = p_type;
                Assert.Equal(p_single, objHarness.Get<RadioButton>("radiosinglePDF").Enabled);
                Assert.Equal(p_protection, objHarness.Get<GroupBox>("groupBox1").Enabled);
                Assert.Equal(p_layout, objHarness.Get<GroupBox>("groupBox2").Enabled);
                Assert.Equal(p_type == "PDF", objHarness.Get<Button>("btnpreview").Visible);
                Assert.Equal(p_margin, objHarness.Get<NumericUpDown>("numeric_topmargin").Value);
                // Every switch resets the choice to individual files, even for PDF.
                Assert.True(objHarness.Get<RadioButton>("radioindividualPDF").Checked);
            }
        }

        [Fact]
        public void PasswordBoxesUnlockAndMaskWithTheirCheckBoxes()
        {
            using (Harness objHarness = new Harness("pic.png"))
            {
                foreach (string strBox in new[] { "chkaddencryption:txtUserPassword", "chkpermissions:txtPermissionPass" })
                {
                    CheckBox chkBox = objHarness.Get<CheckBox>(strBox.Split(':')[0]);
                    TextBox txtPassword = objHarness.Get<TextBox>(strBox.Split(':')[1]);
                    Assert.False(txtPassword.Enabled);
                    chkBox.Checked = true;
                    Assert.True(txtPassword.Enabled);
                    Assert.Equal('*', txtPassword.PasswordChar);
                    txtPassword.Text = "secret";
                    chkBox.Checked = false;
                    Assert.False(txtPassword.Enabled);
                    // Unchecking restores the placeholder text and '\0', which turns masking off.
                    Assert.Equal("Enter Password Here", txtPassword.Text);
                    Assert.Equal('\0', txtPassword.PasswordChar);
                }
            }
        }

        /// <summary>
        /// Rows cover an empty user password on convert, a permission password left at its
        /// placeholder, and an empty one on preview.
        /// </summary>
        [Theory]
        [InlineData("btnconvert", "chkaddencryption", "txtUserPassword", "")]
        [InlineData("btnconvert", "chkpermissions", "txtPermissionPass", "Enter Password Here")]
        [InlineData("btnpreview", "chkpermissions", "txtPermissionPass", "")]
        public void MissingPasswordAlertsAndStaysOnSettings(string p_button, string p_checkBox, string p_textBox, string p_text)
        {
            using (Harness objHarness = new Harness("pic.png"))
            {
                objHarness.Get<CheckBox>(p_checkBox).Checked = true;
                objHarness.Get<TextBox>(p_textBox).Text = p_text;
                // The value ClickModal returns must match the company and product caption.
                Assert.Equal(Common.COMPANY + " " + Common.ProductName, objHarness.ClickModal(p_button));
                Assert.Equal(2, objHarness.Page);
                // Only the source file remains, so nothing was written.
                Assert.Equal(new[] { objHarness.FilePath("pic.png") }, Directory.GetFiles(objHarness.Folder));
            }
        }

        [Fact]
        public void BackButtonsTurnToFilesAndView()
        {
            using (Harness objHarness = new Harness("pic.png"))
            {
                objHarness.Click("sysback");
                Assert.Equal(0, objHarness.Page);
                objHarness.Click("btnback");
                Assert.Equal(1, objHarness.Page);
            }
        }
    }
}
