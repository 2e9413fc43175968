/*
 * Runs a modal calibration dialog that scans one document through the Twain wrapper, shows the
 * page in a panel and draws four dashed red lines marking the registration-mark margins, which the
 * user moves with arrow buttons. OnLoad defers onLoaded to Application.Idle, which asks for the
 * paper size, sets the combo box (writing config.PaperSize) and starts btnScan_Click. Each scanned
 * page arrives through twain_ProgressCallback, which loads the image file from config.DataPath and
 * fits the panel to it, and imagePanel_Paint draws the lines from four inch-valued margin fields.
 * Those fields are read from the pixel values in config in FormCalibrate_Load and written back in
 * btnSave_Click. cleanUp deletes scanned files and runs before each scan, on save and whenever the
 * form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Configuration;

using Dornedex.DataScanner.Helper;
using Dornedex.DataScanner.Configuration;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.WebService;
using Dornedex.DataScanner.ImageAcquisition;
using Dornedex.DataScanner.ImageProcessing;
using Dornedex.Utility;

using Dornedex.Core.WinForm;
using static Dornedex.Core.Type.Paper;

namespace Dornedex.DataScanner.WinForm
{
	/// <summary>
	/// Summary description for FormCalibrate.
	/// </summary>
	public class FormCalibrate : Form
	{
		/// <summary>
		/// Created in the constructor with this form and the shared config; its ProgressCallback
		/// hands over each scanned page.
		/// </summary>
		private Twain twain;
		/// <summary>
		/// Created in FormCalibrate_Load rather than by the designer; its Image is the page on
		/// screen and is null whenever no scan is loaded.
		/// </summary>
		private NoBlinkPanel imagePanel;
		private Configuration.Configuration config;

		/// <summary>
		/// Indexes into cbPaperSize items, matching the AddRange order: Letter first, Legal second.
		/// </summary>
		private const int LetterPaperIndex = 0;
		private const int LegalPaperIndex = 1;
		/// <summary>
		/// Read from app settings; used as the file-name suffix after the page number and inside
		/// the regex pattern in cleanUp.
		/// </summary>
		private string fileTemplate;

		/// <summary>
		/// Margins kept in inches while editing; converted from config pixels on load and back to
		/// pixels only on save.
		/// </summary>
		private decimal topMargin;
		private decimal bottomMargin;
		private decimal leftMargin;
		private decimal rightMargin;
		/// <summary>
		/// Each arrow click moves a line by 0.05 inch, and the click guards keep a margin that
		/// starts within 0 to 3.0 inside that range; for example 2.95 plus one In click gives 3.00,
		/// and a further In click is refused because 3.00 exceeds 2.95.
		/// </summary>
		private const decimal MarginIncrement = 0.05m;
		private const decimal MaxMargin = 3.0m;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.GroupBox groupMargins;
		private System.Windows.Forms.Button btnScan;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.ComboBox cbPaperSize;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox cbAlwaysCalibrate;
		private System.Windows.Forms.Panel panelControls;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblRightMargin;
		private System.Windows.Forms.Label lblLeftMargin;
		private System.Windows.Forms.Label lblBottomMargin;
		private System.Windows.Forms.Label lblTopMargin;
		private System.Windows.Forms.Button btnRightIn;
		private System.Windows.Forms.Button btnRightOut;
		private System.Windows.Forms.Button btnLeftOut;
		private System.Windows.Forms.Button btnLeftIn;
		private System.Windows.Forms.Button btnBottomOut;
		private System.Windows.Forms.Button btnTopIn;
		private System.Windows.Forms.Button btnBottomIn;
		private System.Windows.Forms.Button btnTopOut;
		private System.Windows.Forms.PictureBox picSample;
		private System.Windows.Forms.Label lblDirection;
		private System.Windows.Forms.Label lblDirectionContent;

		
		public FormCalibrate(Configuration.Configuration config)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.config = config;
			this.twain = new Twain(this, config);

			// Subscribed before any scan so the first page is not missed.
			this.twain.ProgressCallback += new ImageAcquisitionProgressEventHandler(twain_ProgressCallback);

			// determine the file name to save the images
			this.fileTemplate = System.Configuration.ConfigurationSettings.AppSettings["CalibrationImageFileTemplate"];

			// Starts as No; btnSave_Click is the only place that sets OK, so callers can tell
			// whether settings were saved.
			this.DialogResult = DialogResult.No;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// The Idle handler runs after pending messages such as the first paint are processed, so
		/// the paper-size prompt and the scan start once the form is up.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			Application.Idle += new EventHandler(onLoaded);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormCalibrate));
			this.panelMain = new System.Windows.Forms.Panel();
			this.groupMargins = new System.Windows.Forms.GroupBox();
			this.lblDirection = new System.Windows.Forms.Label();
			this.picSample = new System.Windows.Forms.PictureBox();
			this.btnRightIn = new System.Windows.Forms.Button();
			this.btnRightOut = new System.Windows.Forms.Button();
			this.btnLeftOut = new System.Windows.Forms.Button();
			this.btnLeftIn = new System.Windows.Forms.Button();
			this.btnBottomOut = new System.Windows.Forms.Button();
			this.btnTopIn = new System.Windows.Forms.Button();
			this.btnBottomIn = new System.Windows.Forms.Button();
			this.btnTopOut = new System.Windows.Forms.Button();
			this.lblRightMargin = new System.Windows.Forms.Label();
			this.lblLeftMargin = new System.Windows.Forms.Label();
			this.lblBottomMargin = new System.Windows.Forms.Label();
			this.lblTopMargin = new System.Windows.Forms.Label();
			this.lblDirectionContent = new System.Windows.Forms.Label();
			this.btnScan = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.cbPaperSize = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cbAlwaysCalibrate = new System.Windows.Forms.CheckBox();
			this.panelControls = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupMargins.SuspendLayout();
			this.panelControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMain
			// 
			this.panelMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelMain.BackColor = System.Drawing.SystemColors.Control;
			this.panelMain.Location = new System.Drawing.Point(184, 32);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(424, 536);
			this.panelMain.TabIndex = 0;
			// 
			// groupMargins
			// 
			this.groupMargins.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.groupMargins.Controls.Add(this.picSample);
			this.groupMargins.Controls.Add(this.lblDirectionContent);
			this.groupMargins.Controls.Add(this.lblDirection);
			this.groupMargins.Controls.Add(this.btnRightIn);
			this.groupMargins.Controls.Add(this.btnRightOut);
			this.groupMargins.Controls.Add(this.btnLeftOut);
			this.groupMargins.Controls.Add(this.btnLeftIn);
			this.groupMargins.Controls.Add(this.btnBottomOut);
			this.groupMargins.Controls.Add(this.btnTopIn);
			this.groupMargins.Controls.Add(this.btnBottomIn);
			this.groupMargins.Controls.Add(this.btnTopOut);
			this.groupMargins.Controls.Add(this.lblRightMargin);
			this.groupMargins.Controls.Add(this.lblLeftMargin);
			this.groupMargins.Controls.Add(this.lblBottomMargin);
			this.groupMargins.Controls.Add(this.lblTopMargin);
			this.groupMargins.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupMargins.Location = new System.Drawing.Point(8, 88);
			this.groupMargins.Name = "groupMargins";
			this.groupMargins.Size = new System.Drawing.Size(168, 376);
			this.groupMargins.TabIndex = 21;
			this.groupMargins.TabStop = false;
			this.groupMargins.Text = "Registration Mark Margins";
			this.groupMargins.Resize += new System.EventHandler(this.FormCalibrate_Resize);
			// 
			// lblDirection
			// 
			this.lblDirection.Location = new System.Drawing.Point(8, 137);
			this.lblDirection.Name = "lblDirection";
			this.lblDirection.Size = new System.Drawing.Size(128, 16);
			this.lblDirection.TabIndex = 51;
			this.lblDirection.Text = "Calibration Directions:";
			// 
			// picSample
			// 
			this.picSample.Image = ((System.Drawing.Image)(resources.GetObject("picSample.Image")));
			this.picSample.Location = new System.Drawing.Point(8, 248);
			this.picSample.Name = "picSample";
			this.picSample.Size = new System.Drawing.Size(56, 96);
			this.picSample.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picSample.TabIndex = 50;
			this.picSample.TabStop = false;
			// 
			// btnRightIn
			// 
			this.btnRightIn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnRightIn.ForeColor = System.Drawing.Color.Transparent;
			this.btnRightIn.Image = ((System.Drawing.Image)(resources.GetObject("btnRightIn.Image")));
			this.btnRightIn.Location = new System.Drawing.Point(92, 64);
			this.btnRightIn.Name = "btnRightIn";
			this.btnRightIn.Size = new System.Drawing.Size(20, 20);
			this.btnRightIn.TabIndex = 49;
			this.btnRightIn.Click += new System.EventHandler(this.btnRightIn_Click);
			// 
			// btnRightOut
			// 
			this.btnRightOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnRightOut.ForeColor = System.Drawing.Color.Transparent;
			this.btnRightOut.Image = ((System.Drawing.Image)(resources.GetObject("btnRightOut.Image")));
			this.btnRightOut.Location = new System.Drawing.Point(110, 64);
			this.btnRightOut.Name = "btnRightOut";
			this.btnRightOut.Size = new System.Drawing.Size(20, 20);
			this.btnRightOut.TabIndex = 48;
			this.btnRightOut.Click += new System.EventHandler(this.btnRightOut_Click);
			// 
			// btnLeftOut
			// 
			this.btnLeftOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnLeftOut.ForeColor = System.Drawing.Color.Transparent;
			this.btnLeftOut.Image = ((System.Drawing.Image)(resources.GetObject("btnLeftOut.Image")));
			this.btnLeftOut.Location = new System.Drawing.Point(26, 64);
			this.btnLeftOut.Name = "btnLeftOut";
			this.btnLeftOut.Size = new System.Drawing.Size(20, 20);
			this.btnLeftOut.TabIndex = 47;
			this.btnLeftOut.Click += new System.EventHandler(this.btnLeftOut_Click);
			// 
			// btnLeftIn
			// 
			this.btnLeftIn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnLeftIn.ForeColor = System.Drawing.Color.Transparent;
			this.btnLeftIn.Image = ((System.Drawing.Image)(resources.GetObject("btnLeftIn.Image")));
			this.btnLeftIn.Location = new System.Drawing.Point(44, 64);
			this.btnLeftIn.Name = "btnLeftIn";
			this.btnLeftIn.Size = new System.Drawing.Size(20, 20);
			this.btnLeftIn.TabIndex = 46;
			this.btnLeftIn.Click += new System.EventHandler(this.btnLeftIn_Click);
			// 
			// btnBottomOut
			// 
			this.btnBottomOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnBottomOut.ForeColor = System.Drawing.Color.Transparent;
			this.btnBottomOut.Image = ((System.Drawing.Image)(resources.GetObject("btnBottomOut.Image")));
			this.btnBottomOut.Location = new System.Drawing.Point(70, 96);
			this.btnBottomOut.Name = "btnBottomOut";
			this.btnBottomOut.Size = new System.Drawing.Size(20, 20);
			this.btnBottomOut.TabIndex = 45;
			this.btnBottomOut.Click += new System.EventHandler(this.btnBottomOut_Click);
			// 
			// btnTopIn
			// 
			this.btnTopIn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnTopIn.ForeColor = System.Drawing.Color.Transparent;
			this.btnTopIn.Image = ((System.Drawing.Image)(resources.GetObject("btnTopIn.Image")));
			this.btnTopIn.Location = new System.Drawing.Point(70, 48);
			this.btnTopIn.Name = "btnTopIn";
			this.btnTopIn.Size = new System.Drawing.Size(20, 20);
			this.btnTopIn.TabIndex = 44;
			this.btnTopIn.Click += new System.EventHandler(this.btnTopIn_Click);
			// 
			// btnBottomIn
			// 
			this.btnBottomIn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnBottomIn.ForeColor = System.Drawing.Color.Transparent;
			this.btnBottomIn.Image = ((System.Drawing.Image)(resources.GetObject("btnBottomIn.Image")));
			this.btnBottomIn.Location = new System.Drawing.Point(70, 78);
			this.btnBottomIn.Name = "btnBottomIn";
			this.btnBottomIn.Size = new System.Drawing.Size(20, 20);
			this.btnBottomIn.TabIndex = 43;
			this.btnBottomIn.Click += new System.EventHandler(this.btnBottomIn_Click);
			// 
			// btnTopOut
			// 
			this.btnTopOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnTopOut.ForeColor = System.Drawing.Color.Transparent;
			this.btnTopOut.Image = ((System.Drawing.Image)(resources.GetObject("btnTopOut.Image")));
			this.btnTopOut.Location = new System.Drawing.Point(70, 30);
			this.btnTopOut.Name = "btnTopOut";
			this.btnTopOut.Size = new System.Drawing.Size(20, 20);
			this.btnTopOut.TabIndex = 42;
			this.btnTopOut.Click += new System.EventHandler(this.btnTopOut_Click);
			// 
			// lblRightMargin
			// 
			this.lblRightMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblRightMargin.Location = new System.Drawing.Point(124, 80);
			this.lblRightMargin.Name = "lblRightMargin";
			this.lblRightMargin.Size = new System.Drawing.Size(32, 24);
			this.lblRightMargin.TabIndex = 41;
			this.lblRightMargin.Text = "Right";
			this.lblRightMargin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLeftMargin
			// 
			this.lblLeftMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLeftMargin.Location = new System.Drawing.Point(12, 80);
			this.lblLeftMargin.Name = "lblLeftMargin";
			this.lblLeftMargin.Size = new System.Drawing.Size(36, 24);
			this.lblLeftMargin.TabIndex = 40;
			this.lblLeftMargin.Text = "Left";
			this.lblLeftMargin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblBottomMargin
			// 
			this.lblBottomMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblBottomMargin.Location = new System.Drawing.Point(62, 113);
			this.lblBottomMargin.Name = "lblBottomMargin";
			this.lblBottomMargin.Size = new System.Drawing.Size(40, 16);
			this.lblBottomMargin.TabIndex = 39;
			this.lblBottomMargin.Text = "Bottom";
			this.lblBottomMargin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblTopMargin
			// 
			this.lblTopMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTopMargin.Location = new System.Drawing.Point(70, 16);
			this.lblTopMargin.Name = "lblTopMargin";
			this.lblTopMargin.Size = new System.Drawing.Size(24, 16);
			this.lblTopMargin.TabIndex = 38;
			this.lblTopMargin.Text = "Top";
			this.lblTopMargin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblDirectionContent
			// 
			this.lblDirectionContent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.lblDirectionContent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDirectionContent.ForeColor = System.Drawing.Color.Red;
			this.lblDirectionContent.Location = new System.Drawing.Point(8, 154);
			this.lblDirectionContent.Name = "lblDirectionContent";
			this.lblDirectionContent.Size = new System.Drawing.Size(150, 70);
			this.lblDirectionContent.TabIndex = 29;
			this.lblDirectionContent.Tag = "";
			this.lblDirectionContent.Text = "some instructions";
			// 
			// btnScan
			// 
			this.btnScan.BackColor = System.Drawing.Color.LightBlue;
			this.btnScan.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnScan.Location = new System.Drawing.Point(8, 48);
			this.btnScan.Name = "btnScan";
			this.btnScan.Size = new System.Drawing.Size(168, 23);
			this.btnScan.TabIndex = 22;
			this.btnScan.Text = "Re-scan Document";
			this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
			// 
			// btnSave
			// 
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSave.BackColor = System.Drawing.SystemColors.Control;
			this.btnSave.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnSave.Location = new System.Drawing.Point(8, 472);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(168, 23);
			this.btnSave.TabIndex = 24;
			this.btnSave.Text = "Save Settings";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// cbPaperSize
			// 
			this.cbPaperSize.Items.AddRange(new object[] {
															 "Letter (8.5\" x 11\")",
															 "Legal (8.5\" x 14\")"});
			this.cbPaperSize.Location = new System.Drawing.Point(8, 16);
			this.cbPaperSize.Name = "cbPaperSize";
			this.cbPaperSize.Size = new System.Drawing.Size(168, 21);
			this.cbPaperSize.TabIndex = 26;
			this.cbPaperSize.Text = "Select Paper Size";
			this.cbPaperSize.SelectedIndexChanged += new System.EventHandler(this.cbPaperSize_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(8, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 30;
			this.label2.Text = "Paper Size";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbAlwaysCalibrate
			// 
			this.cbAlwaysCalibrate.Location = new System.Drawing.Point(8, 5);
			this.cbAlwaysCalibrate.Name = "cbAlwaysCalibrate";
			this.cbAlwaysCalibrate.Size = new System.Drawing.Size(248, 24);
			this.cbAlwaysCalibrate.TabIndex = 31;
			this.cbAlwaysCalibrate.Text = "Always calibrate before scanning documents";
			// 
			// panelControls
			// 
			this.panelControls.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.panelControls.Controls.Add(this.groupMargins);
			this.panelControls.Controls.Add(this.btnScan);
			this.panelControls.Controls.Add(this.btnSave);
			this.panelControls.Controls.Add(this.btnCancel);
			this.panelControls.Controls.Add(this.label2);
			this.panelControls.Controls.Add(this.cbPaperSize);
			this.panelControls.Location = new System.Drawing.Point(0, 32);
			this.panelControls.Name = "panelControls";
			this.panelControls.Size = new System.Drawing.Size(184, 536);
			this.panelControls.TabIndex = 32;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnCancel.Location = new System.Drawing.Point(8, 504);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(168, 23);
			this.btnCancel.TabIndex = 25;
			this.btnCancel.Text = "Close Without Saving";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// FormCalibrate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(610, 576);
			this.Controls.Add(this.panelControls);
			this.Controls.Add(this.cbAlwaysCalibrate);
			this.Controls.Add(this.panelMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCalibrate";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Registration Mark Margins Calibration";
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.FormCalibrate_Load);
			this.groupMargins.ResumeLayout(false);
			this.panelControls.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Builds the instruction text, creates the image panel, loads margins and selects Letter,
		/// which fires cbPaperSize_SelectedIndexChanged and writes Letter into config before
		/// onLoaded can change it.
		/// </summary>
		private void FormCalibrate_Load(object sender, System.EventArgs e)
		{
			// build the string that goes in the directions control
			StringBuilder sb = new StringBuilder();
			lblDirectionContent.Text = sb.Append("1. Use the arrows above to adjust the location of each ").Append(
				"of the four dotted red lines.\n\n2. Make the red lines form a perimeter around the ").Append(
				"registration marks.\n\n3. Ensure the red lines are as close to the marks as possible "
				).Append("(see example below).\n\n4. Once you have calibrated the document, click ").Append(
				"[ Save Settings ] to return to scanning.").ToString();

			// create blinkless panel
			imagePanel = new NoBlinkPanel();
			imagePanel.Paint += new PaintEventHandler(imagePanel_Paint);

			imagePanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			imagePanel.BackColor = Color.White;
			imagePanel.BorderStyle = BorderStyle.FixedSingle;
			// Starts at panelMain's size; resizeImagePanel later narrows it to the image's aspect
			// ratio.
			imagePanel.Size = panelMain.Size;
			imagePanel.Visible = true;
			imagePanel.BringToFront();

			panelMain.Controls.Add(imagePanel);

			// restore the app color
			this.BackColor = SystemColors.Control;

			// Config stores margins in pixels; the editor works in inches so the 0.05 step and 3.0
			// limit apply.
			topMargin = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkTopMargin);
			bottomMargin = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkBottomMargin);
			leftMargin = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkLeftMargin);
			rightMargin = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkRightMargin);

			this.cbAlwaysCalibrate.Checked = config.AlwaysCalibrateRegMarkMargins;
			this.cbPaperSize.SelectedIndex = FormCalibrate.LetterPaperIndex;

			// Hooked so cleanUp deletes scanned files and the image however the form closes,
			// including Cancel.
			Closing += new System.ComponentModel.CancelEventHandler(this.FormCalibrate_Closing);

			// No image is loaded yet, so the arrows and Save start disabled.
			updateBtnControls();
		}

		/// <summary>
		/// Wired to groupMargins.Resize; keeps the sample picture just below the anchored
		/// instructions label as that label grows.
		/// </summary>
		private void FormCalibrate_Resize(object sender, EventArgs e)
		{
			picSample.Location = new Point(picSample.Location.X, lblDirectionContent.Location.Y + lblDirectionContent.Height);
		}

		private void FormCalibrate_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			cleanUp();
		}

		// set paper size based on user selection (letter/legal)
		private void cbPaperSize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Any other index, such as -1, leaves config.PaperSize unchanged.
			switch(cbPaperSize.SelectedIndex)
			{
				case FormCalibrate.LetterPaperIndex:
					this.config.PaperSize = PaperFormat.Letter;
					break;
				case FormCalibrate.LegalPaperIndex:
					this.config.PaperSize = PaperFormat.Legal;
					break;
			}
		}

		// scan a registration markedform using the current margin settings
		private void btnScan_Click(object sender, System.EventArgs e)
		{
			// cleanUp runs first to drop the previous page; on failure a warning is shown, and the
			// finally block always shuts the scanner down, refreshes the buttons and shows the
			// directions hint, even after a failure.
			try
			{
				// get rid of last document
				this.cleanUp();

				this.twain.StartUp();
				this.twain.FileTemplate = this.fileTemplate;
				this.twain.Scan();
			}
			catch
			{
				MessageHelper.Warning("Failed scanning document.\n\nCalibration cannot be completed.");
			}
			finally
			{
				this.twain.ShutDown();
				updateBtnControls();
				MessageHelper.Information("If it is necessary to adjust the Registration Marks, please read the Calibration Directions.");
			}
		}

		/// <summary>
		/// The file name is the page number followed by fileTemplate, e.g. page 2 gives "2" plus
		/// the template, which is the form cleanUp's regex matches.
		/// </summary>
		private void twain_ProgressCallback(int pageNumber)
		{
			string imageFile = Path.Combine(config.DataPath, pageNumber + this.fileTemplate);

			// add image to panel, releasing the one of the page before
			if(this.imagePanel.Image != null)
				this.imagePanel.Image.Dispose();
			// The previous image is disposed first because Image.FromFile keeps its file open
			// until disposal.
			this.imagePanel.Image = Image.FromFile(imageFile);

			// proper size for this.groupImage
			this.resizeImagePanel();
		}

		/// <summary>
		/// Out moves the top line toward the edge; at 0.05 one click gives 0.00 and further clicks
		/// are refused. Invalidate forces a repaint with the new line.
		/// </summary>
		private void btnTopOut_Click(object sender, System.EventArgs e)
		{
			if(topMargin >= FormCalibrate.MarginIncrement)
			{
				topMargin -= FormCalibrate.MarginIncrement;
				this.imagePanel.Invalidate();
			}
		}

		/// <summary>
		/// The other In and Out handlers below follow this pattern for their own margin.
		/// </summary>
		private void btnTopIn_Click(object sender, System.EventArgs e)
		{
			if(topMargin <= FormCalibrate.MaxMargin - FormCalibrate.MarginIncrement)
			{
				topMargin += FormCalibrate.MarginIncrement;
				this.imagePanel.Invalidate();
			}		
		}

		private void btnRightOut_Click(object sender, System.EventArgs e)
		{
			if(rightMargin >= FormCalibrate.MarginIncrement)
			{
				rightMargin -= FormCalibrate.MarginIncrement;
				this.imagePanel.Invalidate();
			}		
		}

		private void btnRightIn_Click(object sender, System.EventArgs e)
		{
			if(rightMargin <= FormCalibrate.MaxMargin - FormCalibrate.MarginIncrement)
			{
				rightMargin += FormCalibrate.MarginIncrement;
				this.imagePanel.Invalidate();
			}		
		}

		private void btnLeftOut_Click(object sender, System.EventArgs e)
		{
			if(leftMargin >= FormCalibrate.MarginIncrement)
			{
				leftMargin -= FormCalibrate.MarginIncrement;
				this.imagePanel.Invalidate();
			}		
		}

		private void btnLeftIn_Click(object sender, System.EventArgs e)
		{
			if(leftMargin <= FormCalibrate.MaxMargin - FormCalibrate.MarginIncrement)
			{
				leftMargin += FormCalibrate.MarginIncrement;
				this.imagePanel.Invalidate();
			}		
		}

		private void btnBottomOut_Click(object sender, System.EventArgs e)
		{
			if(bottomMargin >= FormCalibrate.MarginIncrement)
			{
				bottomMargin -= FormCalibrate.MarginIncrement;
				this.imagePanel.Invalidate();
			}		
		}

		private void btnBottomIn_Click(object sender, System.EventArgs e)
		{
			if(bottomMargin <= FormCalibrate.MaxMargin - FormCalibrate.MarginIncrement)
			{
				bottomMargin += FormCalibrate.MarginIncrement;
				this.imagePanel.Invalidate();
			}		
		}

		/// <summary>
		/// Inches are converted back to pixels and saved before cleanUp disposes the image; setting
		/// DialogResult to OK closes the modal form.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			this.config.AlwaysCalibrateRegMarkMargins = this.cbAlwaysCalibrate.Checked;
			this.config.RegistrationMarkTopMargin = Configuration.Configuration.MarginInchToPixel(topMargin);
			this.config.RegistrationMarkBottomMargin = Configuration.Configuration.MarginInchToPixel(bottomMargin);
			this.config.RegistrationMarkLeftMargin = Configuration.Configuration.MarginInchToPixel(leftMargin);
			this.config.RegistrationMarkRightMargin = Configuration.Configuration.MarginInchToPixel(rightMargin);
			this.config.SaveConfiguration();

			this.cleanUp();

			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Only closes; config.PaperSize may already be changed in memory, but SaveConfiguration is
		/// not called here.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		// main paint handler - paint image etc
		private void imagePanel_Paint(object sender, PaintEventArgs e)
		{
			// With no scan loaded nothing is drawn beyond the white background.
			if(this.imagePanel.Image != null)
				updateImagePanel(e.Graphics);
		}

		// make border lines, on the graphics of the paint that is under way
		private void updateImagePanel(Graphics panel)
		{
			try
			{
				// build pen
				using(Pen redPen = new Pen(Color.Red, 1))
				{
					redPen.DashStyle = DashStyle.Dash;

					int panelWidth = imagePanel.Width;
					int panelHeight = imagePanel.Height;

					// rx and ry scale image pixels to panel pixels; e.g. panel width 400 and image
					// width 800 give rx 0.5, so a left margin converting to 100 pixels draws at x
					// 50.
					float rx = ((float)panelWidth / (float)imagePanel.Image.Width);
					float ry = ((float) panelHeight / (float)imagePanel.Image.Height);

					// The right and bottom lines are pulled 3 panel pixels further inward; the
					// left and top lines are not.
					int offset = 3;

					// left line
					float leftx1 = rx*Configuration.Configuration.MarginInchToPixel(leftMargin);
					float lefty1 = ry*Configuration.Configuration.MarginInchToPixel(topMargin);

					float leftx2 = rx*Configuration.Configuration.MarginInchToPixel(leftMargin);
					// Bottom and right positions are measured back from the panel's far edges.
					float lefty2 = panelHeight - ry*Configuration.Configuration.MarginInchToPixel(bottomMargin) - offset;

					panel.DrawLine(redPen, leftx1, lefty1, leftx2, lefty2);

					// right line
					float rightx1 = panelWidth - rx*Configuration.Configuration.MarginInchToPixel(rightMargin) - offset;
					float righty1 = ry*Configuration.Configuration.MarginInchToPixel(topMargin);

					float rightx2 = panelWidth - rx*Configuration.Configuration.MarginInchToPixel(rightMargin) - offset;
					float righty2 = panelHeight - ry*Configuration.Configuration.MarginInchToPixel(bottomMargin) - offset;

					panel.DrawLine(redPen, rightx1, righty1, rightx2, righty2);

					// top line
					float topx1 = rx*Configuration.Configuration.MarginInchToPixel(leftMargin);
					float topy1 = ry*Configuration.Configuration.MarginInchToPixel(topMargin);

					float topx2 = panelWidth - rx*Configuration.Configuration.MarginInchToPixel(rightMargin) - offset;
					float topy2 = ry*Configuration.Configuration.MarginInchToPixel(topMargin);

					panel.DrawLine(redPen, topx1, topy1, topx2, topy2);

					// bottom line
					float botx1 = rx*Configuration.Configuration.MarginInchToPixel(leftMargin);
					float boty1 = panelHeight - ry*Configuration.Configuration.MarginInchToPixel(bottomMargin) - offset;

					float botx2 = panelWidth - rx*Configuration.Configuration.MarginInchToPixel(rightMargin) - offset;
					float boty2 = panelHeight - ry*Configuration.Configuration.MarginInchToPixel(bottomMargin) - offset;

					panel.DrawLine(redPen, botx1, boty1, botx2, boty2);
				}
			}
			catch(Exception e)
			{
				// Any drawing failure is shown to the user instead of being raised from the paint
				// event.
				MessageBox.Show(e.Message);
			}
		}

		// resize back panel (image panel) based on image height after scanning
		private void resizeImagePanel()
		{
			// Keeps the height and sets width to height times aspect ratio; with the designer
			// sizes, a 1700 by 2200 image gives ar about 0.773, width 414 and x = (424 - 414) / 2
			// = 5.
			if(this.imagePanel.Image != null)
			{
				Size size = this.imagePanel.Size;
				double ar = (double)this.imagePanel.Image.Width/(double)this.imagePanel.Image.Height;

				size.Width = (int)(size.Height*ar);
				
				this.imagePanel.Size = size;

				// center it in the panel
				int x = (this.panelMain.Size.Width - size.Width)/2;
				this.imagePanel.Location = new Point(x, this.imagePanel.Location.Y);
			}
		}

		/// <summary>
		/// Unsubscribes first because Idle fires repeatedly; this keeps the prompt to a single run.
		/// </summary>
		private void onLoaded(object sender, EventArgs args)
		{
			Application.Idle -= new EventHandler(onLoaded);

			DialogBox dialogBox = new DialogBox();
			dialogBox.Caption = "Load Document ...";
			dialogBox.AddButton("Calibrate Letter Size (8 1/2 x 11)", DialogResult.Yes);
			dialogBox.AddButton("Calibrate Legal Size (8 1/2 x 14)", DialogResult.No);
			dialogBox.AddButton("Cancel", DialogResult.Cancel);
			dialogBox.Message = "Please put only one answer document onto the Automatic Document Feeder.\n\nThis should" +
				" be one of the answer documents you want to process.";

			// Yes selects Letter, Cancel closes, and any other result, No included, selects Legal.
			DialogResult result = dialogBox.ShowDialog();

			if(result == DialogResult.Cancel)
			{
				Close();
			}
			else
			{
				if(result == DialogResult.Yes)
				{
					this.cbPaperSize.SelectedIndex = FormCalibrate.LetterPaperIndex;
				}
				else
				{
					this.cbPaperSize.SelectedIndex = FormCalibrate.LegalPaperIndex;
				}

				// The scan handler ignores its arguments, so null is passed.
				this.btnScan_Click(null, null);
			}
		}

		// fix memory problems after scanning (see Hack below)
		private void cleanUp()
		{
			// Any exception is swallowed, so a failed delete leaves files in place without a
			// message.
			try
			{
				// must dispose or you will get a memory problem next scan
				if(this.imagePanel.Image != null)
				{
					this.imagePanel.Image.Dispose();
					this.imagePanel.Image = null;
				}

				// Hack - delete file from last scan if still there
				// test for numbers followed by file template i.e 000.png150-reg.jpg
				string regExStr = string.Format("^[0-9]+{0}$", this.fileTemplate);
				// Every file in DataPath is tested, and only names of one or more digits followed
				// by fileTemplate are deleted.
				DirectoryInfo di = new DirectoryInfo(config.DataPath);

				foreach(FileInfo fi in di.GetFiles())
				{
					if( Regex.IsMatch(fi.Name, regExStr))
						fi.Delete();
				}
			}
			catch{}
		}

		/// <summary>
		/// Scan and Cancel stay enabled; the arrows and Save work only while an image is shown.
		/// </summary>
		private void updateBtnControls()
		{
			bool noImage = this.imagePanel.Image == null;

			this.btnRightOut.Enabled = !noImage;
			this.btnRightIn.Enabled = !noImage;
			this.btnLeftOut.Enabled = !noImage;
			this.btnLeftIn.Enabled = !noImage;
			this.btnBottomOut.Enabled = !noImage;
			this.btnTopIn.Enabled = !noImage;
			this.btnTopOut.Enabled = !noImage;
			this.btnBottomIn.Enabled = !noImage;
			this.btnSave.Enabled = !noImage;
		}
	}
}
