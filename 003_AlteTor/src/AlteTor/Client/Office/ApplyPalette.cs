/*
 * Dialog that recolours the active Excel chart from a palette loaded by a ColourLovers instance.
 * ShowApplyPalette stores the application's active chart and workbook in fields and then shows the
 * form modally. The palette label loads a file and previews up to seven colours. The Apply button
 * then takes one of two paths: either it writes the colours into the workbook's colour table and
 * points each series at those slots, or it gives each series a picture fill from generated tile
 * images. Both paths turn screen updating off while they work, and turn it back on both on success
 * and in their catch.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;


namespace AlteTor.Client.Office
{
    internal class ApplyPalette : System.Windows.Forms.Form
    {

        private System.Windows.Forms.Label lblPalette;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label txtPalette;
        private System.Windows.Forms.Label lblColourLover;
        private System.Windows.Forms.PictureBox picCol1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton optApply0;
        private System.Windows.Forms.RadioButton optApply1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cboGridline;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.PictureBox picCol2;
        private System.Windows.Forms.PictureBox picCol3;
        private System.Windows.Forms.PictureBox picCol5;
        private System.Windows.Forms.PictureBox picCol4;
        private System.Windows.Forms.PictureBox picCol7;
        private System.Windows.Forms.PictureBox picCol6;

        /// <summary>
        /// Created only in ShowApplyPalette, and the click handlers dereference it, so the form
        /// must be opened through that method rather than a bare ShowDialog.
        /// </summary>
        private ColourLovers mocl = null;
        /// <summary>
        /// These hold the chart and workbook that were active when the dialog opened, and later
        /// changes go to them rather than to whatever is active when Apply is pressed.
        /// </summary>
        private Chart mcht = null;
        private Workbook mwk = null;

        private System.ComponentModel.IContainer components = null;

        public ApplyPalette()
        {
            InitializeComponent();
        }

        private void cmdClose_Click(object eventSender, System.EventArgs eventArgs)
        {
            this.Close();
        }

        private void cmdOK_Click(object eventSender, System.EventArgs eventArgs)
        {
            try
            {
                // PaletteFile stays null until a palette loads, and SelectPalette resets it to
                // null for an unrecognised extension, so this check also catches a failed load.
                if (string.IsNullOrEmpty(mocl.PaletteFile))
                {
                    UI.Exclaim("Select a palette first");
                    return;
                }
                if (optApply0.Checked)
                {
                    ApplytocolorTable();
                }
                else if (optApply1.Checked)
                {
                    Applytiles(cboGridline.SelectedIndex);
                }
                else { UI.Inform("Select how to apply the palette"); }
            }
            catch
                (System.Exception ex)
            {
                UI.ErrorHandler(ex, "Applying palette");
            }
        }

        public bool ShowApplyPalette()
        {
            _Application app = AddinModule.CurrentInstance.ExcelApp;
            mocl = new ColourLovers();
            mocl.ExcelApp = app;
            mcht = app.ActiveChart;
            mwk = app.ActiveWorkbook;
            ShowDialog();
            return false;
        }

        private void ApplytocolorTable()
        {
            Series mcs = null;
            try
            {
                mcht.Application.ScreenUpdating = false;
                int colorsToChange = mocl.ColourList.Count;
                for (int i = 0; i < colorsToChange; i++)
                {
                    //We change the colorindex to an actual color...
                    //this needs to be either System.Drawing.Color or
                    //a COLORREF represented by a long

                    var myColor = mocl.ColourList[i];

                    // Palette colour i goes into table slots 17+i and 25+i, and the loop below
                    // sets interiors to 16+j and borders to 24+j. So series 1 gets colour 0 in
                    // both (slots 17 and 25), series 2 gets colour 1, and so on.
                    mwk.Colors[17 + i] = myColor;
                    mwk.Colors[25 + i] = myColor;
                }


                SeriesCollection mscs = mcht.SeriesCollection(Type.Missing) as SeriesCollection;

                for (int j = 1; j <= mscs.Count; j++)
                {
                    mcs = mscs.Item(j);
                    mcs.Border.ColorIndex = 24 + j;
                    // An interior failure is swallowed so one series cannot stop the loop, and
                    // that series still keeps its new border index.
                    try
                    {
                        mcs.Interior.ColorIndex = 16 + j;
                        mcs.Interior.Pattern = XlConstants.xlSolid;
                    }
                    catch { }
                }
                mcht.Application.ScreenUpdating = true;
            }
            catch (System.Exception ex)
            {
                mcht.Application.ScreenUpdating = true;
                UI.ErrorHandler(ex, "Setting colour table");
            }
        }

        private void Applytiles(int intThickness)
        {
            Series mcs = null;
            Axis vcAxis = (Microsoft.Office.Interop.Excel.Axis)(mcht.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary));

            // SelectedIndex is -1 when nothing is chosen, and clamping turns that into 0, the
            // solid tiles. Index 1, 2 and 3 pick the 25, 50 and 100 pixel tall tiles, each with
            // one white top row.
            if (intThickness < 0) { intThickness = 0; }
            //Make sure we've got palette bitmaps
            mocl.MakePaletteBitmaps();

            // The axis lookup and bitmap generation above sit outside this try, so their
            // exceptions reach cmdOK_Click's catch with screen updating untouched.
            try
            {
                mcht.Application.ScreenUpdating = false;
                SeriesCollection mscs = mcht.SeriesCollection(Type.Missing) as SeriesCollection;
                for (int j = 1; j <= mscs.Count; j++)
                {
                    // Series are 1-based and colours 0-based, so series j uses ColourList[j-1].
                    // Series beyond the palette's length are left as they were.
                    if (j > mocl.ColourList.Count) { break; }
                    mcs = mscs.Item(j);

                    mcs.Border.ColorIndex = XlConstants.xlColorIndexNone;
                    try
                    {

                        // The value axis MajorUnit is passed as the picture unit argument. A
                        // failed fill is swallowed so later series still get theirs.
                        mcs.Fill.UserPicture(mocl.PalettePicturePath(mocl.ColourList[j - 1], intThickness), 3, vcAxis.MajorUnit, 7);
                    }
                    catch { }

                }

                // Gridlines are shown only for solid tiles, whose images carry no white line, and
                // only then are they given index 15 hairline styling.
                vcAxis.HasMajorGridlines = (intThickness == 0);     //don't show gridlines in solid version
                vcAxis.HasMinorGridlines = false;

                if (vcAxis.HasMajorGridlines)
                {
                    vcAxis.MajorGridlines.Border.ColorIndex = 15;
                    vcAxis.MajorGridlines.Border.Weight = XlBorderWeight.xlHairline;
                    vcAxis.MajorGridlines.Border.LineStyle = XlLineStyle.xlContinuous;

                }
                mcht.Application.ScreenUpdating = true;

            }
            catch (System.Exception ex)
            {
                mcht.Application.ScreenUpdating = true;
                UI.ErrorHandler(ex, "Applying tiles to chart:");
            }


        }

        private void lblPalette_Click(object sender, EventArgs e)
        {
            if (mocl.SelectPalette())
            {
                txtPalette.Text = mocl.PaletteFile;
                for (int i = 0; i <= 6; i++)
                {
                    // Stops early when the palette has fewer than seven colours; colours past the
                    // seventh get no swatch.
                    if (i == mocl.ColourList.Count) { break; }
                    this.picCol(i).BackColor = mocl.ColourList[i];
                }
            }
        }

        /// <summary>
        /// Maps 0 to 6 onto picCol1 to picCol7 and returns null for anything else, so callers must
        /// keep i within 0..6.
        /// </summary>
        private PictureBox picCol(int i)
        {
            switch (i)
            {
                case 0:
                    return picCol1;
                case 1:
                    return picCol2;
                case 2:
                    return picCol3;
                case 3:
                    return picCol4;
                case 4:
                    return picCol5;
                case 5:
                    return picCol6;
                case 6:
                    return picCol7;
                default:
                    return null;
            }
        }
        private void lblColourLover_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.colourlovers.com");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblPalette = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPalette = new System.Windows.Forms.Label();
            this.lblColourLover = new System.Windows.Forms.Label();
            this.picCol1 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.optApply0 = new System.Windows.Forms.RadioButton();
            this.optApply1 = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.cboGridline = new System.Windows.Forms.ComboBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.picCol2 = new System.Windows.Forms.PictureBox();
            this.picCol3 = new System.Windows.Forms.PictureBox();
            this.picCol5 = new System.Windows.Forms.PictureBox();
            this.picCol4 = new System.Windows.Forms.PictureBox();
            this.picCol7 = new System.Windows.Forms.PictureBox();
            this.picCol6 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picCol1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol6)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPalette
            // 
            this.lblPalette.AutoSize = true;
            this.lblPalette.BackColor = System.Drawing.Color.White;
            this.lblPalette.Font = new System.Drawing.Font("Verdana", 9F);
            this.lblPalette.Location = new System.Drawing.Point(16, 19);
            this.lblPalette.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblPalette.Name = "lblPalette";
            this.lblPalette.Size = new System.Drawing.Size(255, 14);
            this.lblPalette.TabIndex = 0;
            this.lblPalette.Text = "Click here to select the palette to apply";
            this.lblPalette.Click += new System.EventHandler(this.lblPalette_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.White;
            this.label2.Font = new System.Drawing.Font("Verdana", 9F);
            this.label2.Location = new System.Drawing.Point(16, 59);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 14);
            this.label2.TabIndex = 1;
            this.label2.Text = "Palette:";
            // 
            // txtPalette
            // 
            this.txtPalette.AutoSize = true;
            this.txtPalette.BackColor = System.Drawing.Color.White;
            this.txtPalette.Font = new System.Drawing.Font("Verdana", 9F);
            this.txtPalette.Location = new System.Drawing.Point(109, 59);
            this.txtPalette.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.txtPalette.Name = "txtPalette";
            this.txtPalette.Size = new System.Drawing.Size(45, 14);
            this.txtPalette.TabIndex = 2;
            this.txtPalette.Text = "label3";
            // 
            // lblColourLover
            // 
            this.lblColourLover.AutoSize = true;
            this.lblColourLover.BackColor = System.Drawing.Color.White;
            this.lblColourLover.Font = new System.Drawing.Font("Verdana", 9F);
            this.lblColourLover.Location = new System.Drawing.Point(16, 190);
            this.lblColourLover.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblColourLover.Name = "lblColourLover";
            this.lblColourLover.Size = new System.Drawing.Size(465, 14);
            this.lblColourLover.TabIndex = 3;
            this.lblColourLover.Text = "or, click here to go to Colourlovers.com to select and download a palette";
            this.lblColourLover.Click += new System.EventHandler(this.lblColourLover_Click);
            // 
            // picCol1
            // 
            this.picCol1.Location = new System.Drawing.Point(21, 93);
            this.picCol1.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.picCol1.Name = "picCol1";
            this.picCol1.Size = new System.Drawing.Size(99, 64);
            this.picCol1.TabIndex = 4;
            this.picCol1.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.White;
            this.label4.Font = new System.Drawing.Font("Verdana", 9F);
            this.label4.Location = new System.Drawing.Point(16, 228);
            this.label4.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(256, 14);
            this.label4.TabIndex = 5;
            this.label4.Text = "How do you want to apply this palette?";
            // 
            // optApply0
            // 
            this.optApply0.AutoSize = true;
            this.optApply0.BackColor = System.Drawing.Color.White;
            this.optApply0.Font = new System.Drawing.Font("Verdana", 9F);
            this.optApply0.Location = new System.Drawing.Point(21, 257);
            this.optApply0.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.optApply0.Name = "optApply0";
            this.optApply0.Size = new System.Drawing.Size(788, 18);
            this.optApply0.TabIndex = 6;
            this.optApply0.TabStop = true;
            this.optApply0.Text = "Change the color table for this workbook. (This will affect every chart in the workbook that uses the default chart colors.)";
            this.optApply0.UseVisualStyleBackColor = false;
            // 
            // optApply1
            // 
            this.optApply1.AutoSize = true;
            this.optApply1.BackColor = System.Drawing.Color.White;
            this.optApply1.Font = new System.Drawing.Font("Verdana", 9F);
            this.optApply1.Location = new System.Drawing.Point(21, 292);
            this.optApply1.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.optApply1.Name = "optApply1";
            this.optApply1.Size = new System.Drawing.Size(389, 18);
            this.optApply1.TabIndex = 7;
            this.optApply1.TabStop = true;
            this.optApply1.Text = "Use Pictures for each chart series (Affects this chart only.)";
            this.optApply1.UseVisualStyleBackColor = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.White;
            this.label5.Font = new System.Drawing.Font("Verdana", 9F);
            this.label5.Location = new System.Drawing.Point(16, 332);
            this.label5.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(209, 14);
            this.label5.TabIndex = 8;
            this.label5.Text = "Use white 'gridlines' in pictures?";
            // 
            // cboGridline
            // 
            this.cboGridline.FormattingEnabled = true;
            this.cboGridline.Items.AddRange(new object[] {
            "None",
            "Thick",
            "Medium",
            "Thin"});
            this.cboGridline.Location = new System.Drawing.Point(248, 332);
            this.cboGridline.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.cboGridline.Name = "cboGridline";
            this.cboGridline.Size = new System.Drawing.Size(245, 22);
            this.cboGridline.TabIndex = 9;
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(471, 381);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(102, 27);
            this.cmdOK.TabIndex = 10;
            this.cmdOK.Text = "Apply";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(608, 381);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 26);
            this.cmdClose.TabIndex = 11;
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // picCol2
            // 
            this.picCol2.Location = new System.Drawing.Point(139, 93);
            this.picCol2.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.picCol2.Name = "picCol2";
            this.picCol2.Size = new System.Drawing.Size(99, 64);
            this.picCol2.TabIndex = 12;
            this.picCol2.TabStop = false;
            // 
            // picCol3
            // 
            this.picCol3.Location = new System.Drawing.Point(257, 93);
            this.picCol3.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.picCol3.Name = "picCol3";
            this.picCol3.Size = new System.Drawing.Size(99, 64);
            this.picCol3.TabIndex = 13;
            this.picCol3.TabStop = false;
            // 
            // picCol5
            // 
            this.picCol5.Location = new System.Drawing.Point(503, 93);
            this.picCol5.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.picCol5.Name = "picCol5";
            this.picCol5.Size = new System.Drawing.Size(99, 64);
            this.picCol5.TabIndex = 14;
            this.picCol5.TabStop = false;
            // 
            // picCol4
            // 
            this.picCol4.Location = new System.Drawing.Point(382, 93);
            this.picCol4.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.picCol4.Name = "picCol4";
            this.picCol4.Size = new System.Drawing.Size(99, 64);
            this.picCol4.TabIndex = 15;
            this.picCol4.TabStop = false;
            // 
            // picCol7
            // 
            this.picCol7.Location = new System.Drawing.Point(751, 93);
            this.picCol7.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.picCol7.Name = "picCol7";
            this.picCol7.Size = new System.Drawing.Size(99, 64);
            this.picCol7.TabIndex = 16;
            this.picCol7.TabStop = false;
            // 
            // picCol6
            // 
            this.picCol6.Location = new System.Drawing.Point(628, 93);
            this.picCol6.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.picCol6.Name = "picCol6";
            this.picCol6.Size = new System.Drawing.Size(99, 64);
            this.picCol6.TabIndex = 17;
            this.picCol6.TabStop = false;
            // 
            // ApplyPalette
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(875, 429);
            this.Controls.Add(this.picCol6);
            this.Controls.Add(this.picCol7);
            this.Controls.Add(this.picCol4);
            this.Controls.Add(this.picCol5);
            this.Controls.Add(this.picCol3);
            this.Controls.Add(this.picCol2);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cboGridline);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.optApply1);
            this.Controls.Add(this.optApply0);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.picCol1);
            this.Controls.Add(this.lblColourLover);
            this.Controls.Add(this.txtPalette);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblPalette);
            this.Font = new System.Drawing.Font("Verdana", 9F);
            this.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.Name = "ApplyPalette";
            this.Text = "ApplyPalette";
            ((System.ComponentModel.ISupportInitialize)(this.picCol1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCol6)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
