/*
 * Shows a summary of one scanning batch and, when some documents failed, explains why they failed
 * and how to fix them. The caller sets the four counts through write-only properties before the
 * form is shown. The Load handler copies them into labels, derives the unprocessed count, shows
 * only the error rows that apply and resizes the form to match. The Why and How buttons each put a
 * fixed RTF text into the explanation box. Print sends that box's plain text to a printer, using a
 * reader field that carries the position from one page event to the next.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Drawing.Printing;
using System.IO;

#endregion




namespace Dornedex.DataScanner.WinForm
{
	/// <summary>
	/// Summary dialog shown after scanning. It shows the counts and, on errors, explanations that
	/// can be printed.
	/// </summary>
	public class FormScanSummary : System.Windows.Forms.Form
	{
		#region Private Variables

		/// <summary>
		/// The counts start at zero, so a setter left uncalled shows 0 in Load and counts as no
		/// error in the checks there.
		/// </summary>
		private int numScanned;
		private int numProcessed;
		private int numApproved;
		private int numDisapproved;
		/// <summary>
		/// Keeps the read position between PrintPage calls so each page continues where the last
		/// one stopped.
		/// </summary>
		private StringReader printReader;

		/// <summary>
		/// The lblNum labels hold the fixed captions, while the labels named without Num hold the
		/// figures that Load writes.
		/// </summary>
		private System.Windows.Forms.Label lblNumScanned;
		private System.Windows.Forms.Label lblNumProcessed;
		private System.Windows.Forms.Label lblNumApproved;
		private System.Windows.Forms.Label lblNumDisapproved;
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Panel panelNotApproved;
		private System.Windows.Forms.Label lblScanned;
		private System.Windows.Forms.Label lblProcessed;
		private System.Windows.Forms.Label lblApproved;
		private System.Windows.Forms.Label lblDisapproved;
		private System.Windows.Forms.Panel panelExplanation;
		private System.Windows.Forms.Label lblNotProcessed;
		private System.Windows.Forms.Label lblNumNotProcessed;
		private System.Windows.Forms.RichTextBox rtbExplanation;
		private System.Windows.Forms.Button btnWhyUnprocessed;
		private System.Windows.Forms.Button btnFixUnprocessed;
		private System.Windows.Forms.Button btnFixNotApproved;
		private System.Windows.Forms.Button btnWhyNotApproved;
		private System.Windows.Forms.GroupBox groupBoxError;
		private System.Windows.Forms.Button btnPrint;

		#endregion

		private System.ComponentModel.Container components = null;

		#region Constructor

		/// <summary>
		/// InitializeComponent builds the controls and wires Load and the click handlers, so the
		/// counts can be set any time after construction and before Show.
		/// </summary>
		public FormScanSummary()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion

		#region Public Variables

		/// <summary>
		/// These count properties are write-only and are read only in Load, so set them before the
		/// form is shown.
		/// </summary>
		public int DocumentsScanned
		{
			set {numScanned = value;}
		}

		/// <summary>
		/// Load compares this with DocumentsScanned, and the unprocessed row appears only when this
		/// value is smaller; a larger value shows no unprocessed error.
		/// </summary>
		public int DocumentsProcessed
		{
			set {numProcessed = value;}
		}

		public int DocumentsApproved
		{
			set {numApproved = value;}
		}

		/// <summary>
		/// This count is set on its own and is not derived from the other counts.
		/// </summary>
		public int DocumentsDisapproved
		{
			set {numDisapproved = value;}
		}

		#endregion

		#region Clean Up

		/// <summary>
		/// Disposing is true when called through Dispose() rather than from the finalizer, and only
		/// then are the managed components released before the base form cleans up its controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Window Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormScanSummary));
			this.lblNumScanned = new System.Windows.Forms.Label();
			this.lblNumProcessed = new System.Windows.Forms.Label();
			this.lblNumApproved = new System.Windows.Forms.Label();
			this.lblNumDisapproved = new System.Windows.Forms.Label();
			this.panelMain = new System.Windows.Forms.Panel();
			this.groupBoxError = new System.Windows.Forms.GroupBox();
			this.btnWhyUnprocessed = new System.Windows.Forms.Button();
			this.btnFixNotApproved = new System.Windows.Forms.Button();
			this.btnWhyNotApproved = new System.Windows.Forms.Button();
			this.lblNotProcessed = new System.Windows.Forms.Label();
			this.lblNumNotProcessed = new System.Windows.Forms.Label();
			this.lblDisapproved = new System.Windows.Forms.Label();
			this.btnFixUnprocessed = new System.Windows.Forms.Button();
			this.lblApproved = new System.Windows.Forms.Label();
			this.lblProcessed = new System.Windows.Forms.Label();
			this.lblScanned = new System.Windows.Forms.Label();
			this.panelNotApproved = new System.Windows.Forms.Panel();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.panelExplanation = new System.Windows.Forms.Panel();
			this.rtbExplanation = new System.Windows.Forms.RichTextBox();
			this.btnPrint = new System.Windows.Forms.Button();
			this.panelMain.SuspendLayout();
			this.groupBoxError.SuspendLayout();
			this.panelNotApproved.SuspendLayout();
			this.panelExplanation.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblNumScanned
			// 
			this.lblNumScanned.Location = new System.Drawing.Point(6, 19);
			this.lblNumScanned.Name = "lblNumScanned";
			this.lblNumScanned.Size = new System.Drawing.Size(180, 16);
			this.lblNumScanned.TabIndex = 0;
			this.lblNumScanned.Text = "Number of documents scanned :";
			// 
			// lblNumProcessed
			// 
			this.lblNumProcessed.Location = new System.Drawing.Point(6, 43);
			this.lblNumProcessed.Name = "lblNumProcessed";
			this.lblNumProcessed.Size = new System.Drawing.Size(180, 16);
			this.lblNumProcessed.TabIndex = 1;
			this.lblNumProcessed.Text = "Number of documents processed :";
			// 
			// lblNumApproved
			// 
			this.lblNumApproved.Location = new System.Drawing.Point(6, 67);
			this.lblNumApproved.Name = "lblNumApproved";
			this.lblNumApproved.Size = new System.Drawing.Size(180, 16);
			this.lblNumApproved.TabIndex = 2;
			this.lblNumApproved.Text = "Number of documents approved :";
			// 
			// lblNumDisapproved
			// 
			this.lblNumDisapproved.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNumDisapproved.ForeColor = System.Drawing.Color.Red;
			this.lblNumDisapproved.Location = new System.Drawing.Point(8, 69);
			this.lblNumDisapproved.Name = "lblNumDisapproved";
			this.lblNumDisapproved.Size = new System.Drawing.Size(208, 16);
			this.lblNumDisapproved.TabIndex = 3;
			this.lblNumDisapproved.Text = "Number of documents NOT approved :";
			// 
			// panelMain
			// 
			this.panelMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelMain.Controls.Add(this.groupBoxError);
			this.panelMain.Controls.Add(this.lblApproved);
			this.panelMain.Controls.Add(this.lblProcessed);
			this.panelMain.Controls.Add(this.lblScanned);
			this.panelMain.Controls.Add(this.lblNumScanned);
			this.panelMain.Controls.Add(this.lblNumProcessed);
			this.panelMain.Controls.Add(this.lblNumApproved);
			this.panelMain.Location = new System.Drawing.Point(8, 8);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(520, 136);
			this.panelMain.TabIndex = 4;
			// 
			// groupBoxError
			// 
			this.groupBoxError.Controls.Add(this.btnWhyUnprocessed);
			this.groupBoxError.Controls.Add(this.lblNumDisapproved);
			this.groupBoxError.Controls.Add(this.btnFixNotApproved);
			this.groupBoxError.Controls.Add(this.btnWhyNotApproved);
			this.groupBoxError.Controls.Add(this.lblNotProcessed);
			this.groupBoxError.Controls.Add(this.lblNumNotProcessed);
			this.groupBoxError.Controls.Add(this.lblDisapproved);
			this.groupBoxError.Controls.Add(this.btnFixUnprocessed);
			this.groupBoxError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBoxError.ForeColor = System.Drawing.Color.Red;
			this.groupBoxError.Location = new System.Drawing.Point(232, 8);
			this.groupBoxError.Name = "groupBoxError";
			this.groupBoxError.Size = new System.Drawing.Size(280, 120);
			this.groupBoxError.TabIndex = 16;
			this.groupBoxError.TabStop = false;
			this.groupBoxError.Text = "Errors";
			// 
			// btnWhyUnprocessed
			// 
			this.btnWhyUnprocessed.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnWhyUnprocessed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnWhyUnprocessed.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnWhyUnprocessed.Location = new System.Drawing.Point(16, 33);
			this.btnWhyUnprocessed.Name = "btnWhyUnprocessed";
			this.btnWhyUnprocessed.Size = new System.Drawing.Size(48, 24);
			this.btnWhyUnprocessed.TabIndex = 12;
			this.btnWhyUnprocessed.Text = "Why?";
			this.btnWhyUnprocessed.Click += new System.EventHandler(this.btnWhyUnprocessed_Click);
			// 
			// btnFixNotApproved
			// 
			this.btnFixNotApproved.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnFixNotApproved.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnFixNotApproved.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnFixNotApproved.Location = new System.Drawing.Point(88, 85);
			this.btnFixNotApproved.Name = "btnFixNotApproved";
			this.btnFixNotApproved.Size = new System.Drawing.Size(80, 24);
			this.btnFixNotApproved.TabIndex = 15;
			this.btnFixNotApproved.Text = "How do I fix?";
			this.btnFixNotApproved.Click += new System.EventHandler(this.btnFixNotApproved_Click);
			// 
			// btnWhyNotApproved
			// 
			this.btnWhyNotApproved.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnWhyNotApproved.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnWhyNotApproved.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnWhyNotApproved.Location = new System.Drawing.Point(16, 85);
			this.btnWhyNotApproved.Name = "btnWhyNotApproved";
			this.btnWhyNotApproved.Size = new System.Drawing.Size(48, 24);
			this.btnWhyNotApproved.TabIndex = 14;
			this.btnWhyNotApproved.Text = "Why?";
			this.btnWhyNotApproved.Click += new System.EventHandler(this.btnWhyNotApproved_Click);
			// 
			// lblNotProcessed
			// 
			this.lblNotProcessed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNotProcessed.ForeColor = System.Drawing.Color.Red;
			this.lblNotProcessed.Location = new System.Drawing.Point(224, 17);
			this.lblNotProcessed.Name = "lblNotProcessed";
			this.lblNotProcessed.Size = new System.Drawing.Size(48, 16);
			this.lblNotProcessed.TabIndex = 10;
			this.lblNotProcessed.Text = "0";
			// 
			// lblNumNotProcessed
			// 
			this.lblNumNotProcessed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNumNotProcessed.ForeColor = System.Drawing.Color.Red;
			this.lblNumNotProcessed.Location = new System.Drawing.Point(8, 17);
			this.lblNumNotProcessed.Name = "lblNumNotProcessed";
			this.lblNumNotProcessed.Size = new System.Drawing.Size(208, 16);
			this.lblNumNotProcessed.TabIndex = 9;
			this.lblNumNotProcessed.Text = "Number of documents NOT processed :";
			// 
			// lblDisapproved
			// 
			this.lblDisapproved.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDisapproved.ForeColor = System.Drawing.Color.Red;
			this.lblDisapproved.Location = new System.Drawing.Point(224, 69);
			this.lblDisapproved.Name = "lblDisapproved";
			this.lblDisapproved.Size = new System.Drawing.Size(48, 16);
			this.lblDisapproved.TabIndex = 8;
			this.lblDisapproved.Text = "0";
			// 
			// btnFixUnprocessed
			// 
			this.btnFixUnprocessed.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnFixUnprocessed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnFixUnprocessed.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnFixUnprocessed.Location = new System.Drawing.Point(88, 33);
			this.btnFixUnprocessed.Name = "btnFixUnprocessed";
			this.btnFixUnprocessed.Size = new System.Drawing.Size(80, 24);
			this.btnFixUnprocessed.TabIndex = 13;
			this.btnFixUnprocessed.Text = "How do I fix?";
			this.btnFixUnprocessed.Click += new System.EventHandler(this.btnFixUnprocessed_Click);
			// 
			// lblApproved
			// 
			this.lblApproved.Location = new System.Drawing.Point(182, 67);
			this.lblApproved.Name = "lblApproved";
			this.lblApproved.Size = new System.Drawing.Size(48, 16);
			this.lblApproved.TabIndex = 5;
			this.lblApproved.Text = "0";
			// 
			// lblProcessed
			// 
			this.lblProcessed.Location = new System.Drawing.Point(182, 43);
			this.lblProcessed.Name = "lblProcessed";
			this.lblProcessed.Size = new System.Drawing.Size(48, 16);
			this.lblProcessed.TabIndex = 4;
			this.lblProcessed.Text = "0";
			// 
			// lblScanned
			// 
			this.lblScanned.Location = new System.Drawing.Point(182, 19);
			this.lblScanned.Name = "lblScanned";
			this.lblScanned.Size = new System.Drawing.Size(48, 16);
			this.lblScanned.TabIndex = 3;
			this.lblScanned.Text = "0";
			// 
			// panelNotApproved
			// 
			this.panelNotApproved.Controls.Add(this.lblMessage);
			this.panelNotApproved.Location = new System.Drawing.Point(8, 144);
			this.panelNotApproved.Name = "panelNotApproved";
			this.panelNotApproved.Size = new System.Drawing.Size(544, 32);
			this.panelNotApproved.TabIndex = 5;
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessage.Location = new System.Drawing.Point(8, 8);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(496, 16);
			this.lblMessage.TabIndex = 7;
			this.lblMessage.Text = "ATTENTION : Please review and approve each disapproved document.";
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnOk.Location = new System.Drawing.Point(445, 472);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(76, 23);
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// panelExplanation
			// 
			this.panelExplanation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelExplanation.Controls.Add(this.rtbExplanation);
			this.panelExplanation.Location = new System.Drawing.Point(8, 176);
			this.panelExplanation.Name = "panelExplanation";
			this.panelExplanation.Size = new System.Drawing.Size(520, 288);
			this.panelExplanation.TabIndex = 7;
			// 
			// rtbExplanation
			// 
			this.rtbExplanation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rtbExplanation.AutoSize = true;
			this.rtbExplanation.BackColor = System.Drawing.Color.White;
			this.rtbExplanation.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.rtbExplanation.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.rtbExplanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rtbExplanation.Location = new System.Drawing.Point(8, 8);
			this.rtbExplanation.Name = "rtbExplanation";
			this.rtbExplanation.ReadOnly = true;
			this.rtbExplanation.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.rtbExplanation.Size = new System.Drawing.Size(504, 272);
			this.rtbExplanation.TabIndex = 1;
			this.rtbExplanation.Text = "";
			// 
			// btnPrint
			// 
			this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrint.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnPrint.Location = new System.Drawing.Point(17, 472);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(76, 23);
			this.btnPrint.TabIndex = 8;
			this.btnPrint.Text = "Print";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// FormScanSummary
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(538, 504);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.panelExplanation);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.panelNotApproved);
			this.Controls.Add(this.panelMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FormScanSummary";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Scanning Summary";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.FormScanSummary_Load);
			this.panelMain.ResumeLayout(false);
			this.groupBoxError.ResumeLayout(false);
			this.panelNotApproved.ResumeLayout(false);
			this.panelExplanation.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Events

		/// <summary>
		/// Only closes the form and sets no DialogResult of its own.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Traced height changes, with the banner 32 high and the explanation panel 288 high: with
		/// disapproved documents, -32 then +32 leaves the height as designed; with only unprocessed
		/// documents, -32 and the explanation panel moves up to the banner's place; with no errors,
		/// -32 then -288 removes 320 in all.
		/// </summary>
		private void FormScanSummary_Load(object sender, System.EventArgs e)
		{
			lblScanned.Text = numScanned.ToString();
			lblProcessed.Text = numProcessed.ToString();
			lblApproved.Text = numApproved.ToString();

			// The form is first shrunk by the height of the not-approved banner. It is grown back
			// only when disapproved documents exist, so the height ends up right in either case.
			this.Height -= panelNotApproved.Height;
			// Hide and disable everything first. Each branch below then turns on only its own row,
			// so a clean batch shows no error controls at all.
			panelExplanation.Visible = panelNotApproved.Visible = lblNumNotProcessed.Enabled = lblNumDisapproved.Enabled = lblNotProcessed.Enabled = lblDisapproved.Enabled = btnFixNotApproved.Enabled = btnFixUnprocessed.Enabled = btnWhyNotApproved.Enabled = btnWhyUnprocessed.Enabled = groupBoxError.Visible = false;

			// Show the error box if any documents were left unprocessed or any were disapproved.
			this.groupBoxError.Visible = numProcessed < numScanned || numDisapproved > 0;

			// Documents unprocessed
			if (this.numProcessed < this.numScanned)
			{
				// This branch runs only when processed is less than scanned, so the count is
				// always positive, e.g. 40 scanned and 37 processed gives 3.
				this.lblNotProcessed.Text = (this.numScanned - this.numProcessed).ToString();
				// The explanation panel becomes visible but stays empty until a Why or How button
				// writes into it.
				panelExplanation.Visible = btnWhyUnprocessed.Enabled = lblNumNotProcessed.Enabled = lblNotProcessed.Enabled = btnFixUnprocessed.Enabled = true;
			}

			// Documents disapproved
			if (this.numDisapproved > 0)
			{
				this.lblDisapproved.Text = this.numDisapproved.ToString();
				panelExplanation.Visible = panelNotApproved.Visible = lblNumDisapproved.Enabled = lblDisapproved.Enabled = btnFixNotApproved.Enabled = btnWhyNotApproved.Enabled = true;
				// Restores the 32 taken off at the start, so the banner at its designed place and
				// the explanation panel below it both fit.
				this.Height += panelNotApproved.Height;				
			}
			else
				panelExplanation.Location = panelNotApproved.Location;

			// With no errors the explanation area is removed as well, leaving just the counts and
			// the buttons.
			if (!this.groupBoxError.Visible)
				this.Height -= panelExplanation.Height;

		}

		/// <summary>
		/// Each of these four handlers maps one button to one explanation method, and a click
		/// replaces whatever text the box showed before.
		/// </summary>
		private void btnWhyUnprocessed_Click(object sender, System.EventArgs e)
		{
			this.showWhyNotProcessed();
		}

		private void btnFixUnprocessed_Click(object sender, System.EventArgs e)
		{
			this.showHowToFixNotProcessed();
		}

		private void btnWhyNotApproved_Click(object sender, System.EventArgs e)
		{
			this.showWhyNotApproved();
		}

		private void btnFixNotApproved_Click(object sender, System.EventArgs e)
		{
			this.showHowToFixNotApproved();
		}

		/// <summary>
		/// Each show method builds one complete RTF document and assigns it to Rtf, where \b and
		/// \b0 turn bold on and off and \par starts a new line.
		/// </summary>
		private void showWhyNotProcessed()
		{
			// Create an explanation
			StringBuilder explanation = new StringBuilder();
			// Assigning the RTF replaces whatever explanation was shown before.
			this.rtbExplanation.Rtf = explanation.Append(@"{\rtf1\ansi " +
				   @"\b UNPROCESSED DOCUMENTS \b0 \par" +
				   @"{\par Documents will not process if registration marks (T's) could not be identified.\par}" +
				   @"{\par Causes include: \par}" +
				   @"{\par - Poorly printed answer documents (margins too small, too big, etc.)}" +
				   @"{\par - Unclear, missing or marked T's}" +
				   @"{\par - Incorrectly fed documents (upside down, backwards, etc.)}" +
				   @"{\par - Scanner has skewed the documents during scanning}" +
				   @"{\par - Sheet feed guides are stuck}").ToString();
		}

		/// <summary>
		/// Same pattern as the unprocessed text, and it replaces it in the same box.
		/// </summary>
		private void showWhyNotApproved()
		{
			// Create an explanation
			StringBuilder explanation = new StringBuilder();
			this.rtbExplanation.Rtf = explanation.Append(@"{\rtf1\ansi " +
				@"\b UNAPPROVED DOCUMENTS \b0 \par" +
				@"{\par Documents are not approved if bubble marks are unrecognizable.\par}" +
				@"{\par Causes include: \par}" +
				@"{\par - Bubbles filled too lightly}" +
				@"{\par - Incomplete bubbles}" +
				@"{\par - Questions not bubbled at all (blank)}" +
				@"{\par - Missing information (Student ID, Teacher ID)}" +
				@"{\par - Scanner has skewed the sheet during scanning}").ToString();
		}

		/// <summary>
		/// \tab indents the numbered sub-steps under each troubleshooting item.
		/// </summary>
		private void showHowToFixNotProcessed()
		{
			// Create an explanation
			StringBuilder explanation = new StringBuilder();
			this.rtbExplanation.Rtf = explanation.Append(@"{\rtf1\ansi " +
				@"\b UNPROCESSED DOCUMENTS \b0 \par" +
				@"{\par Troubleshooting: \par}" +
				@"{\par - Rescan: Click \b[ Clear Data and Start Over ] \b0, then rescan.}" +
				@"{\par - Adjust Sheet Feed Guides: Readjust the scanner guides on the document feeder. It may help to move them back and forth a few times. Rescan after adjustment.}" +
				@"{\par - Calibrate DataScanner: From the main DataScanner menu...}" +
				@"{\par \tab 1. Click File -> Configuration -> Preferences -> Calibrate}" +
				@"{\par \tab 2. Follow the calibration directions.}" +
				@"{\par \tab 3. Click \b [ Save Settings ] \b0.}" +
				@"{\par \tab 4. Click \b [ Save ] \b0.}" +
				@"{\par \tab 5. Rescan \b ALL \b0 documents.}" +
				@"{\par - Clean the scanner: Clean the scanner glass and rollers.}" +
				@"{\par - Printing: Check to ensure the documents were printed correctly:}" +
				@"{\par \tab 1. Was a laser printer used? Was the ink/toner low?}" +
				@"{\par \tab 2. Was Adobe Reader 6.0 or higher used to print?}" +
				@"{\par \tab 3. Were the documents \b scaled \b0 or \b fit \b0 to printer margins?}" +
				@"{\par \tab 4. Was the appropriate paper used - 8 1/2 x 11 or 8 1/2 x 14?}" +
				@"{\par \tab 5. Are all 6 T's dark and visible on the answer documents? }" +
				@"{\par - Update to the most recent version of DataScanner.}" +
				@"{\par - Restart DataScanner. \par \par}").ToString();
		}

		/// <summary>
		/// The steps are written as literal numbers in the text, so adding or removing a step means
		/// renumbering the later ones by hand.
		/// </summary>
		private void showHowToFixNotApproved()
		{
			// Create an explanation
			StringBuilder explanation = new StringBuilder();
			this.rtbExplanation.Rtf = explanation.Append(@"{\rtf1\ansi " +
				@"\b UNAPPROVED DOCUMENTS \b0 \par" +
				@"{\par Troubleshooting: \par}" +
				@"{\par 1. From the section \b Bubble Sensitivity\b0 ...}" +
				@"{\par     - Increase or decrease the sensitivity, then click \b[ Recapture Current ]\b0  or \b[ Recapture All ]\b0}" +
				@"{\par     - Increase Sensitivity = Stricter Results }" + 
				@"{\par     - Decrease Sensitivity = More Liberal Results}" +
				@"{\par \par " +
				@"\tab \tab \b OR \b0 \par}" +
				@"{\par 2. Review the responses on the left, click the appropriate cell on the right, then type the actual response.}" +
				@"{\par 3. Click the check box next to \b [ Approve this document ]\b0. \par\par}" +
				@"{\par In some cases, it may be necessary to...\par}" +
				@"{\par 1. Rescan the document(s)}" +
				@"{\par \par " +
				@"\tab \tab \b OR \b0 \par}" +
				@"{\par 2. Calibrate the document(s)}" +
				@"{\par \par " +
				@"\tab \tab \b OR \b0 \par}" +
				@"{\par 3. Restart DataScanner}").ToString();
		}

		/// <summary>
		/// What gets printed is rtbExplanation.Text, the plain text without RTF bold, so an empty
		/// box gives a single page with nothing on it.
		/// </summary>
		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			using (PrintDialog pd = new PrintDialog())
			{
				// Set options for the Print Dialog.
				PrintDocument doc = new PrintDocument();
				// This name is the job name shown in the print queue.
				doc.DocumentName = "Scanning Summary Explanation";
				// This hides the print-to-file option in the dialog.
				pd.AllowPrintToFile = false;
				// Linking the document makes the printer and page choices from the dialog apply to
				// doc.
				pd.Document = doc;

				// Determine if the user selected a printer, pages, etc.,
				// and clicked OK.
				if (pd.ShowDialog() == DialogResult.OK)
				{
					// Start each job from a fresh reader. It is created on the first page and then
					// kept across page events.
					printReader = null;
					doc.PrintPage += new PrintPageEventHandler(this.doc_PrintPage);
					// Print raises PrintPage once per page until a handler sets HasMorePages to
					// false.
					doc.Print();
				}
			}
		}

		#endregion

		/// <summary>
		/// Draws one page of the explanation text per call and reports whether another page
		/// follows.
		/// </summary>
		private void doc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) 
		{ 
			// A cancelled page draws nothing and leaves the reader where it stopped.
			if (!e.Cancel) 
			{ 
				// linesPerPage stays fractional, so with a margin height of 900 and a line height
				// of 13 it is 69.2, and lines start while count is 0 through 69.
				float linesPerPage = 0; 
				float yPos = 0; 
				int count = 0; 
				float leftMargin = e.MarginBounds.Left; 
				float topMargin = e.MarginBounds.Top; 
				string line = null; 
				// Every line is drawn in the box's font at regular weight, because the plain text
				// carries no RTF formatting.
				Font pf = rtbExplanation.Font; 
				
					// Print each line of the text. 
				
				if (printReader == null)
					printReader = new StringReader(rtbExplanation.Text);
				// A new brush is made for each page and disposed at the end of the same call.
				SolidBrush br = new SolidBrush(Color.Black); 
				
					// Calculate the number of lines per page. 
				
				linesPerPage = e.MarginBounds.Height/pf.GetHeight(e.Graphics); 
				
				// Print each line of the text. 
				
				while (((count < linesPerPage) && ((line=printReader.ReadLine()) != null))) 
					
				{ 
					// Since count moves by wrapped lines, each new line starts below all the
					// wrapped rows of the line before it.
					yPos = topMargin + (count*pf.GetHeight(e.Graphics)); 
					// The text is drawn into a rectangle as wide as the margins, so a long line
					// wraps instead of being clipped.
					e.Graphics.DrawString(line, pf, br, new RectangleF(leftMargin, yPos, e.MarginBounds.Width, (float)e.MarginBounds.Height)); 
					// Advance by the estimated number of wrapped lines rather than by one. For
					// example, 200 characters at 8.25 on a width of 650 gives 1650 / 650 = 2.54,
					// rounded up to 3 lines. An empty line still takes one line.
					count += Math.Max(1, (int)Math.Ceiling( (double)(line.Length*pf.Size) / e.MarginBounds.Width)); 
					
				} 
				
				// If there are more lines, print another page. 
				
				if (printReader.Peek() != -1) 
					e.HasMorePages=true; 
				else 
				{
					// The last page is reached when Peek finds no more characters left in the
					// text.
					e.HasMorePages = false; 
					// Clear the reader so the next print job starts from the top.
					printReader = null;
				}

				// Disposed here because the brush was created for this page only.
				br.Dispose();
			} 
		} 
} // END - class FormScanSummary
} // END - namespace Dornedex.DataScanner.WinForm
