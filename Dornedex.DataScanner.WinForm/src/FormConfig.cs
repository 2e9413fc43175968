/*
 * Edits a Configuration object through a three-tab dialog and saves it. FormConfig_Load copies
 * config into the controls, converting the timeout from milliseconds to seconds and the margins
 * from pixels to inches. Its checkbox assignments fire the proxy CheckedChanged handlers, which
 * enable or disable the dependent inputs. btnSave_Click checks the server and proxy inputs one at
 * a time and stops at the first bad field. It then writes the values back into config, calls
 * SaveConfiguration, creates the data and log folders and files, and closes once config reports
 * itself configured. The Browse buttons write straight into config before any Save, the log file
 * paths are recomputed from config.LogFileDirectory on each use, and the margin spin boxes drive a
 * dashed preview drawn on panelPaper.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using Dornedex.DataScanner.Configuration;
using Dornedex.DataScanner.Helper;

namespace Dornedex.DataScanner.WinForm
{
	/// <summary>
	/// Configuration dialog for server connection, scanning preferences and other options.
	/// </summary>
	public class FormConfig: System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblProtocol;
		/// <summary>
		/// Read-only in the designer, with 443 as its text, so the port normally comes from config
		/// in Load; Save still parses and range-checks it.
		/// </summary>
		private System.Windows.Forms.TextBox txtPort;
		/// <summary>
		/// Disabled in the designer and limited to HTTPS and HTTP, so its value comes from config
		/// through FindStringExact in Load; Save reads SelectedItem.
		/// </summary>
		private System.Windows.Forms.ComboBox cbProtocol;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.Label lblUrl;
		private System.Windows.Forms.Label lblSiteName;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.TextBox txtUrl;
		private System.Windows.Forms.TextBox txtSiteName;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabConnection;
		private System.Windows.Forms.TabPage tabPreference;
		private System.Windows.Forms.Label lblPercentMarked;
		private System.Windows.Forms.Label lblMarkedThreshold;
		/// <summary>
		/// Hidden in the designer, and Load never sets it from config.
		/// </summary>
		private System.Windows.Forms.CheckBox cbUseMultiThread;
		private System.Windows.Forms.CheckBox cbHideScannerUI;
		private System.Windows.Forms.Button btnClearSummaryLog;
		private System.Windows.Forms.CheckBox cbUseLogSummary;
		private System.Windows.Forms.CheckBox cbUseProxyServer;
		private System.Windows.Forms.Label lblProxyAddress;
		private System.Windows.Forms.TextBox txtProxyAddress;
		private System.Windows.Forms.TextBox txtProxyPort;
		private System.Windows.Forms.Label lblProxyPort;
		private System.Windows.Forms.Label lblProxyUserName;
		private System.Windows.Forms.TextBox txtProxyUserName;
		private System.Windows.Forms.Label lblProxyPassword;
		private System.Windows.Forms.TextBox txtProxyPassword;
		private System.Windows.Forms.CheckBox cbRequireProxyLogin;
		private System.Windows.Forms.GroupBox groupProxyServer;
		private System.Windows.Forms.GroupBox groupDataDirectorServer;
		private System.Windows.Forms.CheckBox cbApproveBlankResult;
		private System.Windows.Forms.CheckBox cbEnableAutoUpdate;
		private System.Windows.Forms.Label lblDownloadDirectory;
		/// <summary>
		/// One instance serves both the download and the log Browse handlers.
		/// </summary>
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.TextBox txtDownloadDirectory;
		private System.Windows.Forms.TextBox txtProxyDomain;
		private System.Windows.Forms.Label lblProxyDomain;
		private System.Windows.Forms.Button btnBrowseDownloadDirectory;
		/// <summary>
		/// Range 30 to 100 with ticks every 5; saved as MarkedThreshold and echoed in
		/// lblPercentMarked.
		/// </summary>
		private System.Windows.Forms.TrackBar trackBarMarkedThreshold;
		private System.Windows.Forms.Button btnBrowseLogFilesDirectory;
		private System.Windows.Forms.Label lblLogFilesDirectory;
		private System.Windows.Forms.TextBox txtLogFilesDirectory;
		private System.Windows.Forms.CheckBox cbUseWindowsLogin;
		private System.Windows.Forms.TabPage tabOthers;
		private System.Windows.Forms.GroupBox groupRegistrationMarks;
		/// <summary>
		/// Load disables this when the NewExamTemplateVersion setting is blank, and otherwise
		/// relabels it with that version.
		/// </summary>
		private System.Windows.Forms.CheckBox cbUseNewTemplate;
		private System.Windows.Forms.Label lblTopMargin;
		private System.Windows.Forms.Label lblBottomMargin;
		private System.Windows.Forms.Label lblLeftMargin;
		private System.Windows.Forms.Label lblRightMargin;
		/// <summary>
		/// White panel used as a page preview; panelPaper_Paint and the margin handlers draw the
		/// dashed boundaries on it.
		/// </summary>
		private System.Windows.Forms.Panel panelPaper;
		/// <summary>
		/// Checked and disabled in the designer, and neither Load nor Save reads or writes it; the
		/// error log file is created on every Save regardless.
		/// </summary>
		private System.Windows.Forms.CheckBox cbEnableErrorLog;
		private System.Windows.Forms.Button btnClearErrorLog;
		private System.Windows.Forms.CheckBox cbEnableUploadLog;
		private System.Windows.Forms.Button btnClearDataUploadLog;
		private System.Windows.Forms.Label lblEnableErrorLog;
		private System.Windows.Forms.Button btnDefaultRegMarkMargins;
		private System.Windows.Forms.Label lblMarginUnit;
		/// <summary>
		/// The four margin spin boxes run from 0 to 3 inches in steps of 0.05 with two decimals;
		/// numericUpDown_Leave clamps typed values and snaps them to that step.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownTopMargin;
		private System.Windows.Forms.NumericUpDown numericUpDownBottomMargin;
		private System.Windows.Forms.NumericUpDown numericUpDownLeftMargin;
		private System.Windows.Forms.NumericUpDown numericUpDownRightMargin;
		private System.Windows.Forms.GroupBox groupUnmarkedBubbleSensitivity;
		/// <summary>
		/// Range 5 to 50, with a small change and tick spacing of 5; saved as UnmarkedThreshold.
		/// </summary>
		private System.Windows.Forms.TrackBar trackBarUnmarkedThreshold;
		private System.Windows.Forms.Label lblUnmarkedThreshold;
		private System.Windows.Forms.GroupBox groupMarkedBubbleSensitivity;
		private System.Windows.Forms.Label lblConnectionTimeout;
		/// <summary>
		/// Seconds from 30 to 120 in steps of 10; config holds the same value in milliseconds.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownConnectionTimeout;
		private System.Windows.Forms.Label lblPercentUnmarked;
		private System.Windows.Forms.Button btnCalibrate;
		private System.Windows.Forms.CheckBox cbAlwaysCalibrate;
		private System.Windows.Forms.Button btnDefaultMarkedDensity;
		private System.Windows.Forms.Button btnDefaultUnmarkedDensity;
		private System.Windows.Forms.CheckBox cbApproveMulti;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// constant definition
		private const float MarginInchPerUnit = 0.25F;		// unit of margin increments/decrements

		// class scope member variables
		private Configuration.Configuration config;			// configuration object

		// log file paths, in the log folder that config holds at the time
		private string summaryLogFile { get { return string.Format("{0}\\{1}",this.config.LogFileDirectory, System.Configuration.ConfigurationSettings.AppSettings["SummaryLogFileName"]); } }
		/// <summary>
		/// Same folder as the summary log, with the ErrorLogFileName setting; Save creates this
		/// file whether or not any log option is on.
		/// </summary>
		private string errorLogFile { get { return string.Format("{0}\\{1}",this.config.LogFileDirectory, System.Configuration.ConfigurationSettings.AppSettings["ErrorLogFileName"]); } }
		/// <summary>
		/// Upload log path from UploadLogFileName; its Clear button also removes the per-commit
		/// files matched in deleteCommitResultsLogFiles.
		/// </summary>
		private string uploadLogFile { get { return string.Format("{0}\\{1}",this.config.LogFileDirectory, System.Configuration.ConfigurationSettings.AppSettings["UploadLogFileName"]); } }

		// class object's state
		private bool isCancelled;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="config">Configuration object</param>
		public FormConfig(Configuration.Configuration config)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Load reads this object, and Save, Browse and calibration write into it, so it has to
			// be non-null by the time the form is shown.
			this.config = config;
		}

		/// <summary>
		/// IsCancelled flag
		/// </summary>
		/// <returns>true if user cancelled the form, otherwise false</returns>
		public bool IsCancelled
		{
			// Only btnCancel_Click sets the flag; closing through Save or the title bar leaves it
			// false.
			get { return isCancelled;}
		}
		
		/// <summary>
		/// enable connection tab of form
		/// </summary>
		public bool EnableConnection
		{	
			// Only true has an effect: it selects the connection tab, and false leaves the
			// selection unchanged.
			set{ 
				if(value)
					tabControl1.SelectedTab = tabConnection;
			}
		}

		/// <summary>
		/// enable preference tab of form
		/// </summary>
		public bool EnablePreference
		{
			// Only true selects the preferences tab.
			set{ 
				if(value)
					tabControl1.SelectedTab = tabPreference;
			}
		}

		/// <summary>
		/// enable others tab of form
		/// </summary>
		public bool EnableOthers
		{
			// Only true selects the others tab.
			set{ 
				// When several of these properties are set to true, the last one set decides the
				// visible tab.
				if(value)
					tabControl1.SelectedTab = tabOthers;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed disposal also releases the designer container; base.Dispose runs in both
			// cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConfig));
			this.lblProtocol = new System.Windows.Forms.Label();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.cbProtocol = new System.Windows.Forms.ComboBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.lblUrl = new System.Windows.Forms.Label();
			this.txtUrl = new System.Windows.Forms.TextBox();
			this.lblSiteName = new System.Windows.Forms.Label();
			this.txtSiteName = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabConnection = new System.Windows.Forms.TabPage();
			this.groupProxyServer = new System.Windows.Forms.GroupBox();
			this.cbUseWindowsLogin = new System.Windows.Forms.CheckBox();
			this.txtProxyDomain = new System.Windows.Forms.TextBox();
			this.lblProxyDomain = new System.Windows.Forms.Label();
			this.cbRequireProxyLogin = new System.Windows.Forms.CheckBox();
			this.txtProxyPassword = new System.Windows.Forms.TextBox();
			this.lblProxyPassword = new System.Windows.Forms.Label();
			this.txtProxyUserName = new System.Windows.Forms.TextBox();
			this.lblProxyUserName = new System.Windows.Forms.Label();
			this.lblProxyPort = new System.Windows.Forms.Label();
			this.txtProxyPort = new System.Windows.Forms.TextBox();
			this.txtProxyAddress = new System.Windows.Forms.TextBox();
			this.lblProxyAddress = new System.Windows.Forms.Label();
			this.cbUseProxyServer = new System.Windows.Forms.CheckBox();
			this.groupDataDirectorServer = new System.Windows.Forms.GroupBox();
			this.tabPreference = new System.Windows.Forms.TabPage();
			this.panelPaper = new System.Windows.Forms.Panel();
			this.groupUnmarkedBubbleSensitivity = new System.Windows.Forms.GroupBox();
			this.btnDefaultUnmarkedDensity = new System.Windows.Forms.Button();
			this.trackBarUnmarkedThreshold = new System.Windows.Forms.TrackBar();
			this.lblPercentUnmarked = new System.Windows.Forms.Label();
			this.lblUnmarkedThreshold = new System.Windows.Forms.Label();
			this.groupRegistrationMarks = new System.Windows.Forms.GroupBox();
			this.btnCalibrate = new System.Windows.Forms.Button();
			this.lblMarginUnit = new System.Windows.Forms.Label();
			this.numericUpDownRightMargin = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownLeftMargin = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownBottomMargin = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownTopMargin = new System.Windows.Forms.NumericUpDown();
			this.btnDefaultRegMarkMargins = new System.Windows.Forms.Button();
			this.lblRightMargin = new System.Windows.Forms.Label();
			this.lblLeftMargin = new System.Windows.Forms.Label();
			this.lblBottomMargin = new System.Windows.Forms.Label();
			this.lblTopMargin = new System.Windows.Forms.Label();
			this.groupMarkedBubbleSensitivity = new System.Windows.Forms.GroupBox();
			this.btnDefaultMarkedDensity = new System.Windows.Forms.Button();
			this.trackBarMarkedThreshold = new System.Windows.Forms.TrackBar();
			this.lblPercentMarked = new System.Windows.Forms.Label();
			this.lblMarkedThreshold = new System.Windows.Forms.Label();
			this.tabOthers = new System.Windows.Forms.TabPage();
			this.cbApproveMulti = new System.Windows.Forms.CheckBox();
			this.cbAlwaysCalibrate = new System.Windows.Forms.CheckBox();
			this.numericUpDownConnectionTimeout = new System.Windows.Forms.NumericUpDown();
			this.lblConnectionTimeout = new System.Windows.Forms.Label();
			this.lblEnableErrorLog = new System.Windows.Forms.Label();
			this.btnClearDataUploadLog = new System.Windows.Forms.Button();
			this.cbEnableUploadLog = new System.Windows.Forms.CheckBox();
			this.btnClearErrorLog = new System.Windows.Forms.Button();
			this.cbEnableErrorLog = new System.Windows.Forms.CheckBox();
			this.lblLogFilesDirectory = new System.Windows.Forms.Label();
			this.txtLogFilesDirectory = new System.Windows.Forms.TextBox();
			this.btnBrowseDownloadDirectory = new System.Windows.Forms.Button();
			this.lblDownloadDirectory = new System.Windows.Forms.Label();
			this.txtDownloadDirectory = new System.Windows.Forms.TextBox();
			this.btnBrowseLogFilesDirectory = new System.Windows.Forms.Button();
			this.cbEnableAutoUpdate = new System.Windows.Forms.CheckBox();
			this.cbUseLogSummary = new System.Windows.Forms.CheckBox();
			this.btnClearSummaryLog = new System.Windows.Forms.Button();
			this.cbUseMultiThread = new System.Windows.Forms.CheckBox();
			this.cbUseNewTemplate = new System.Windows.Forms.CheckBox();
			this.cbApproveBlankResult = new System.Windows.Forms.CheckBox();
			this.cbHideScannerUI = new System.Windows.Forms.CheckBox();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.tabControl1.SuspendLayout();
			this.tabConnection.SuspendLayout();
			this.groupProxyServer.SuspendLayout();
			this.groupDataDirectorServer.SuspendLayout();
			this.tabPreference.SuspendLayout();
			this.groupUnmarkedBubbleSensitivity.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarUnmarkedThreshold)).BeginInit();
			this.groupRegistrationMarks.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRightMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownLeftMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBottomMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTopMargin)).BeginInit();
			this.groupMarkedBubbleSensitivity.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarMarkedThreshold)).BeginInit();
			this.tabOthers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownConnectionTimeout)).BeginInit();
			this.SuspendLayout();
			// 
			// lblProtocol
			// 
			this.lblProtocol.BackColor = System.Drawing.SystemColors.Control;
			this.lblProtocol.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProtocol.Location = new System.Drawing.Point(272, 56);
			this.lblProtocol.Name = "lblProtocol";
			this.lblProtocol.Size = new System.Drawing.Size(56, 23);
			this.lblProtocol.TabIndex = 1;
			this.lblProtocol.Text = "Protocol:";
			// 
			// txtPort
			// 
			this.txtPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtPort.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtPort.Location = new System.Drawing.Point(328, 24);
			this.txtPort.MaxLength = 5;
			this.txtPort.Name = "txtPort";
			this.txtPort.ReadOnly = true;
			this.txtPort.Size = new System.Drawing.Size(64, 21);
			this.txtPort.TabIndex = 1;
			this.txtPort.Text = "443";
			// 
			// cbProtocol
			// 
			this.cbProtocol.Enabled = false;
			this.cbProtocol.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbProtocol.Items.AddRange(new object[] {
															"HTTPS",
															"HTTP"});
			this.cbProtocol.Location = new System.Drawing.Point(328, 56);
			this.cbProtocol.Name = "cbProtocol";
			this.cbProtocol.Size = new System.Drawing.Size(64, 21);
			this.cbProtocol.TabIndex = 0;
			this.cbProtocol.Text = "HTTPS";
			// 
			// lblPort
			// 
			this.lblPort.BackColor = System.Drawing.SystemColors.Control;
			this.lblPort.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPort.Location = new System.Drawing.Point(288, 24);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(40, 16);
			this.lblPort.TabIndex = 0;
			this.lblPort.Text = "Port:";
			// 
			// lblUrl
			// 
			this.lblUrl.BackColor = System.Drawing.SystemColors.Control;
			this.lblUrl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblUrl.Location = new System.Drawing.Point(16, 24);
			this.lblUrl.Name = "lblUrl";
			this.lblUrl.Size = new System.Drawing.Size(56, 16);
			this.lblUrl.TabIndex = 2;
			this.lblUrl.Text = "Address:";
			// 
			// txtUrl
			// 
			this.txtUrl.BackColor = System.Drawing.SystemColors.Window;
			this.txtUrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtUrl.CharacterCasing = System.Windows.Forms.CharacterCasing.Lower;
			this.txtUrl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtUrl.Location = new System.Drawing.Point(80, 24);
			this.txtUrl.MaxLength = 50;
			this.txtUrl.Name = "txtUrl";
			this.txtUrl.Size = new System.Drawing.Size(184, 21);
			this.txtUrl.TabIndex = 0;
			this.txtUrl.Text = "www.scanserver.example";
			// 
			// lblSiteName
			// 
			this.lblSiteName.BackColor = System.Drawing.SystemColors.Control;
			this.lblSiteName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSiteName.Location = new System.Drawing.Point(16, 56);
			this.lblSiteName.Name = "lblSiteName";
			this.lblSiteName.Size = new System.Drawing.Size(64, 16);
			this.lblSiteName.TabIndex = 4;
			this.lblSiteName.Text = "Site Name:";
			// 
			// txtSiteName
			// 
			this.txtSiteName.BackColor = System.Drawing.SystemColors.Window;
			this.txtSiteName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtSiteName.CharacterCasing = System.Windows.Forms.CharacterCasing.Lower;
			this.txtSiteName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtSiteName.Location = new System.Drawing.Point(80, 56);
			this.txtSiteName.MaxLength = 50;
			this.txtSiteName.Name = "txtSiteName";
			this.txtSiteName.Size = new System.Drawing.Size(184, 21);
			this.txtSiteName.TabIndex = 1;
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCancel.Location = new System.Drawing.Point(232, 376);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnSave
			// 
			this.btnSave.BackColor = System.Drawing.SystemColors.Control;
			this.btnSave.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnSave.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnSave.Location = new System.Drawing.Point(144, 376);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 24);
			this.btnSave.TabIndex = 6;
			this.btnSave.Text = "Save";
			this.btnSave.UseVisualStyleBackColor = false;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.tabConnection,
																					  this.tabPreference,
																					  this.tabOthers});
			this.tabControl1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(432, 362);
			this.tabControl1.TabIndex = 0;
			// 
			// tabConnection
			// 
			this.tabConnection.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.groupProxyServer,
																						this.groupDataDirectorServer});
			this.tabConnection.Location = new System.Drawing.Point(4, 25);
			this.tabConnection.Name = "tabConnection";
			this.tabConnection.Size = new System.Drawing.Size(424, 323);
			this.tabConnection.TabIndex = 0;
			this.tabConnection.Text = "Server Connections";
			// 
			// groupProxyServer
			// 
			this.groupProxyServer.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.cbUseWindowsLogin,
																						  this.txtProxyDomain,
																						  this.lblProxyDomain,
																						  this.cbRequireProxyLogin,
																						  this.txtProxyPassword,
																						  this.lblProxyPassword,
																						  this.txtProxyUserName,
																						  this.lblProxyUserName,
																						  this.lblProxyPort,
																						  this.txtProxyPort,
																						  this.txtProxyAddress,
																						  this.lblProxyAddress,
																						  this.cbUseProxyServer});
			this.groupProxyServer.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupProxyServer.Location = new System.Drawing.Point(8, 104);
			this.groupProxyServer.Name = "groupProxyServer";
			this.groupProxyServer.Size = new System.Drawing.Size(408, 208);
			this.groupProxyServer.TabIndex = 7;
			this.groupProxyServer.TabStop = false;
			this.groupProxyServer.Text = "Proxy Server";
			// 
			// cbUseWindowsLogin
			// 
			this.cbUseWindowsLogin.Enabled = false;
			this.cbUseWindowsLogin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbUseWindowsLogin.Location = new System.Drawing.Point(168, 80);
			this.cbUseWindowsLogin.Name = "cbUseWindowsLogin";
			this.cbUseWindowsLogin.Size = new System.Drawing.Size(160, 16);
			this.cbUseWindowsLogin.TabIndex = 11;
			this.cbUseWindowsLogin.Text = "Use Windows login account";
			this.cbUseWindowsLogin.CheckedChanged += new System.EventHandler(this.cbUseWindowsLogin_CheckedChanged);
			// 
			// txtProxyDomain
			// 
			this.txtProxyDomain.BackColor = System.Drawing.SystemColors.Window;
			this.txtProxyDomain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtProxyDomain.Enabled = false;
			this.txtProxyDomain.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtProxyDomain.Location = new System.Drawing.Point(80, 168);
			this.txtProxyDomain.MaxLength = 50;
			this.txtProxyDomain.Name = "txtProxyDomain";
			this.txtProxyDomain.Size = new System.Drawing.Size(184, 21);
			this.txtProxyDomain.TabIndex = 8;
			// 
			// lblProxyDomain
			// 
			this.lblProxyDomain.Enabled = false;
			this.lblProxyDomain.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProxyDomain.Location = new System.Drawing.Point(16, 168);
			this.lblProxyDomain.Name = "lblProxyDomain";
			this.lblProxyDomain.Size = new System.Drawing.Size(56, 23);
			this.lblProxyDomain.TabIndex = 10;
			this.lblProxyDomain.Text = "Domain:";
			// 
			// cbRequireProxyLogin
			// 
			this.cbRequireProxyLogin.Enabled = false;
			this.cbRequireProxyLogin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbRequireProxyLogin.Location = new System.Drawing.Point(16, 80);
			this.cbRequireProxyLogin.Name = "cbRequireProxyLogin";
			this.cbRequireProxyLogin.Size = new System.Drawing.Size(120, 16);
			this.cbRequireProxyLogin.TabIndex = 5;
			this.cbRequireProxyLogin.Text = "Require user login";
			this.cbRequireProxyLogin.CheckedChanged += new System.EventHandler(this.cbRequireProxyLogin_CheckedChanged);
			// 
			// txtProxyPassword
			// 
			this.txtProxyPassword.BackColor = System.Drawing.SystemColors.Window;
			this.txtProxyPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtProxyPassword.Enabled = false;
			this.txtProxyPassword.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtProxyPassword.Location = new System.Drawing.Point(80, 136);
			this.txtProxyPassword.MaxLength = 50;
			this.txtProxyPassword.Name = "txtProxyPassword";
			this.txtProxyPassword.PasswordChar = '*';
			this.txtProxyPassword.Size = new System.Drawing.Size(184, 21);
			this.txtProxyPassword.TabIndex = 7;
			// 
			// lblProxyPassword
			// 
			this.lblProxyPassword.Enabled = false;
			this.lblProxyPassword.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProxyPassword.Location = new System.Drawing.Point(16, 136);
			this.lblProxyPassword.Name = "lblProxyPassword";
			this.lblProxyPassword.Size = new System.Drawing.Size(56, 23);
			this.lblProxyPassword.TabIndex = 7;
			this.lblProxyPassword.Text = "Password:";
			// 
			// txtProxyUserName
			// 
			this.txtProxyUserName.BackColor = System.Drawing.SystemColors.Window;
			this.txtProxyUserName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtProxyUserName.Enabled = false;
			this.txtProxyUserName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtProxyUserName.Location = new System.Drawing.Point(80, 104);
			this.txtProxyUserName.MaxLength = 50;
			this.txtProxyUserName.Name = "txtProxyUserName";
			this.txtProxyUserName.Size = new System.Drawing.Size(184, 21);
			this.txtProxyUserName.TabIndex = 6;
			// 
			// lblProxyUserName
			// 
			this.lblProxyUserName.Enabled = false;
			this.lblProxyUserName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProxyUserName.Location = new System.Drawing.Point(16, 104);
			this.lblProxyUserName.Name = "lblProxyUserName";
			this.lblProxyUserName.Size = new System.Drawing.Size(64, 23);
			this.lblProxyUserName.TabIndex = 5;
			this.lblProxyUserName.Text = "Username:";
			// 
			// lblProxyPort
			// 
			this.lblProxyPort.Enabled = false;
			this.lblProxyPort.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProxyPort.Location = new System.Drawing.Point(288, 48);
			this.lblProxyPort.Name = "lblProxyPort";
			this.lblProxyPort.Size = new System.Drawing.Size(40, 23);
			this.lblProxyPort.TabIndex = 4;
			this.lblProxyPort.Text = "Port:";
			// 
			// txtProxyPort
			// 
			this.txtProxyPort.BackColor = System.Drawing.SystemColors.Window;
			this.txtProxyPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtProxyPort.Enabled = false;
			this.txtProxyPort.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtProxyPort.Location = new System.Drawing.Point(328, 48);
			this.txtProxyPort.MaxLength = 5;
			this.txtProxyPort.Name = "txtProxyPort";
			this.txtProxyPort.Size = new System.Drawing.Size(64, 21);
			this.txtProxyPort.TabIndex = 4;
			// 
			// txtProxyAddress
			// 
			this.txtProxyAddress.BackColor = System.Drawing.SystemColors.Window;
			this.txtProxyAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtProxyAddress.Enabled = false;
			this.txtProxyAddress.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtProxyAddress.Location = new System.Drawing.Point(80, 48);
			this.txtProxyAddress.MaxLength = 255;
			this.txtProxyAddress.Name = "txtProxyAddress";
			this.txtProxyAddress.Size = new System.Drawing.Size(184, 21);
			this.txtProxyAddress.TabIndex = 3;
			// 
			// lblProxyAddress
			// 
			this.lblProxyAddress.Enabled = false;
			this.lblProxyAddress.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProxyAddress.Location = new System.Drawing.Point(16, 48);
			this.lblProxyAddress.Name = "lblProxyAddress";
			this.lblProxyAddress.Size = new System.Drawing.Size(56, 23);
			this.lblProxyAddress.TabIndex = 1;
			this.lblProxyAddress.Text = "Address:";
			// 
			// cbUseProxyServer
			// 
			this.cbUseProxyServer.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbUseProxyServer.Location = new System.Drawing.Point(16, 24);
			this.cbUseProxyServer.Name = "cbUseProxyServer";
			this.cbUseProxyServer.Size = new System.Drawing.Size(376, 16);
			this.cbUseProxyServer.TabIndex = 2;
			this.cbUseProxyServer.Text = "Use a proxy server for your Internet connection";
			this.cbUseProxyServer.CheckedChanged += new System.EventHandler(this.cbUseProxyServer_CheckedChanged);
			// 
			// groupDataDirectorServer
			// 
			this.groupDataDirectorServer.Controls.AddRange(new System.Windows.Forms.Control[] {
																								   this.txtPort,
																								   this.cbProtocol,
																								   this.lblPort,
																								   this.lblUrl,
																								   this.txtUrl,
																								   this.lblSiteName,
																								   this.txtSiteName,
																								   this.lblProtocol});
			this.groupDataDirectorServer.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupDataDirectorServer.Location = new System.Drawing.Point(8, 8);
			this.groupDataDirectorServer.Name = "groupDataDirectorServer";
			this.groupDataDirectorServer.Size = new System.Drawing.Size(408, 90);
			this.groupDataDirectorServer.TabIndex = 6;
			this.groupDataDirectorServer.TabStop = false;
			this.groupDataDirectorServer.Text = "Data Director Server";
			// 
			// tabPreference
			// 
			this.tabPreference.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.panelPaper,
																						this.groupUnmarkedBubbleSensitivity,
																						this.groupRegistrationMarks,
																						this.groupMarkedBubbleSensitivity});
			this.tabPreference.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tabPreference.Location = new System.Drawing.Point(4, 25);
			this.tabPreference.Name = "tabPreference";
			this.tabPreference.Size = new System.Drawing.Size(424, 323);
			this.tabPreference.TabIndex = 1;
			this.tabPreference.Text = "Scanning Preferences";
			// 
			// panelPaper
			// 
			this.panelPaper.BackColor = System.Drawing.Color.White;
			this.panelPaper.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelPaper.Location = new System.Drawing.Point(242, 120);
			this.panelPaper.Name = "panelPaper";
			this.panelPaper.Size = new System.Drawing.Size(152, 192);
			this.panelPaper.TabIndex = 49;
			this.panelPaper.Paint += new System.Windows.Forms.PaintEventHandler(this.panelPaper_Paint);
			// 
			// groupUnmarkedBubbleSensitivity
			// 
			this.groupUnmarkedBubbleSensitivity.Controls.AddRange(new System.Windows.Forms.Control[] {
																										  this.btnDefaultUnmarkedDensity,
																										  this.trackBarUnmarkedThreshold,
																										  this.lblPercentUnmarked,
																										  this.lblUnmarkedThreshold});
			this.groupUnmarkedBubbleSensitivity.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupUnmarkedBubbleSensitivity.Location = new System.Drawing.Point(220, 8);
			this.groupUnmarkedBubbleSensitivity.Name = "groupUnmarkedBubbleSensitivity";
			this.groupUnmarkedBubbleSensitivity.Size = new System.Drawing.Size(192, 96);
			this.groupUnmarkedBubbleSensitivity.TabIndex = 47;
			this.groupUnmarkedBubbleSensitivity.TabStop = false;
			this.groupUnmarkedBubbleSensitivity.Text = "Unmarked Bubble Sensitivity";
			// 
			// btnDefaultUnmarkedDensity
			// 
			this.btnDefaultUnmarkedDensity.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnDefaultUnmarkedDensity.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnDefaultUnmarkedDensity.Location = new System.Drawing.Point(48, 68);
			this.btnDefaultUnmarkedDensity.Name = "btnDefaultUnmarkedDensity";
			this.btnDefaultUnmarkedDensity.Size = new System.Drawing.Size(100, 20);
			this.btnDefaultUnmarkedDensity.TabIndex = 36;
			this.btnDefaultUnmarkedDensity.Text = "Reset to Default";
			this.btnDefaultUnmarkedDensity.Click += new System.EventHandler(this.btnDefaultUnmarkedDensity_Click);
			// 
			// trackBarUnmarkedThreshold
			// 
			this.trackBarUnmarkedThreshold.Location = new System.Drawing.Point(8, 30);
			this.trackBarUnmarkedThreshold.Maximum = 50;
			this.trackBarUnmarkedThreshold.Minimum = 5;
			this.trackBarUnmarkedThreshold.Name = "trackBarUnmarkedThreshold";
			this.trackBarUnmarkedThreshold.Size = new System.Drawing.Size(176, 42);
			this.trackBarUnmarkedThreshold.SmallChange = 5;
			this.trackBarUnmarkedThreshold.TabIndex = 44;
			this.trackBarUnmarkedThreshold.TickFrequency = 5;
			this.trackBarUnmarkedThreshold.Value = 15;
			this.trackBarUnmarkedThreshold.Scroll += new System.EventHandler(this.trackBarUnmarkedThreshold_Scroll);
			// 
			// lblPercentUnmarked
			// 
			this.lblPercentUnmarked.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblPercentUnmarked.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPercentUnmarked.Location = new System.Drawing.Point(136, 18);
			this.lblPercentUnmarked.Name = "lblPercentUnmarked";
			this.lblPercentUnmarked.Size = new System.Drawing.Size(40, 15);
			this.lblPercentUnmarked.TabIndex = 45;
			this.lblPercentUnmarked.Text = "20%";
			this.lblPercentUnmarked.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblUnmarkedThreshold
			// 
			this.lblUnmarkedThreshold.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblUnmarkedThreshold.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblUnmarkedThreshold.Location = new System.Drawing.Point(16, 18);
			this.lblUnmarkedThreshold.Name = "lblUnmarkedThreshold";
			this.lblUnmarkedThreshold.Size = new System.Drawing.Size(120, 15);
			this.lblUnmarkedThreshold.TabIndex = 40;
			this.lblUnmarkedThreshold.Text = "Min. Density Difference";
			this.lblUnmarkedThreshold.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupRegistrationMarks
			// 
			this.groupRegistrationMarks.Controls.AddRange(new System.Windows.Forms.Control[] {
																								 this.btnCalibrate,
																								 this.lblMarginUnit,
																								 this.numericUpDownRightMargin,
																								 this.numericUpDownLeftMargin,
																								 this.numericUpDownBottomMargin,
																								 this.numericUpDownTopMargin,
																								 this.btnDefaultRegMarkMargins,
																								 this.lblRightMargin,
																								 this.lblLeftMargin,
																								 this.lblBottomMargin,
																								 this.lblTopMargin});
			this.groupRegistrationMarks.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupRegistrationMarks.Location = new System.Drawing.Point(8, 114);
			this.groupRegistrationMarks.Name = "groupRegistrationMarks";
			this.groupRegistrationMarks.Size = new System.Drawing.Size(192, 198);
			this.groupRegistrationMarks.TabIndex = 14;
			this.groupRegistrationMarks.TabStop = false;
			this.groupRegistrationMarks.Text = "Registration Mark Margins";
			// 
			// btnCalibrate
			// 
			this.btnCalibrate.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnCalibrate.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCalibrate.Location = new System.Drawing.Point(48, 167);
			this.btnCalibrate.Name = "btnCalibrate";
			this.btnCalibrate.Size = new System.Drawing.Size(100, 20);
			this.btnCalibrate.TabIndex = 14;
			this.btnCalibrate.Text = "Calibrate";
			this.btnCalibrate.Click += new System.EventHandler(this.btnCalibrate_Click);
			// 
			// lblMarginUnit
			// 
			this.lblMarginUnit.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMarginUnit.Location = new System.Drawing.Point(78, 16);
			this.lblMarginUnit.Name = "lblMarginUnit";
			this.lblMarginUnit.Size = new System.Drawing.Size(104, 16);
			this.lblMarginUnit.TabIndex = 13;
			this.lblMarginUnit.Text = "Measured in Inches";
			this.lblMarginUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownRightMargin
			// 
			this.numericUpDownRightMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numericUpDownRightMargin.DecimalPlaces = 2;
			this.numericUpDownRightMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.numericUpDownRightMargin.Increment = new System.Decimal(new int[] {
																					   5,
																					   0,
																					   0,
																					   131072});
			this.numericUpDownRightMargin.Location = new System.Drawing.Point(96, 110);
			this.numericUpDownRightMargin.Maximum = new System.Decimal(new int[] {
																					 3,
																					 0,
																					 0,
																					 0});
			this.numericUpDownRightMargin.Name = "numericUpDownRightMargin";
			this.numericUpDownRightMargin.Size = new System.Drawing.Size(64, 21);
			this.numericUpDownRightMargin.TabIndex = 12;
			this.numericUpDownRightMargin.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.numericUpDownRightMargin.Value = new System.Decimal(new int[] {
																				   25,
																				   0,
																				   0,
																				   131072});
			this.numericUpDownRightMargin.ValueChanged += new System.EventHandler(this.numericUpDownMargin_ValueChanged);
			this.numericUpDownRightMargin.Leave += new System.EventHandler(this.numericUpDown_Leave);
			// 
			// numericUpDownLeftMargin
			// 
			this.numericUpDownLeftMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numericUpDownLeftMargin.DecimalPlaces = 2;
			this.numericUpDownLeftMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.numericUpDownLeftMargin.Increment = new System.Decimal(new int[] {
																					  5,
																					  0,
																					  0,
																					  131072});
			this.numericUpDownLeftMargin.Location = new System.Drawing.Point(96, 86);
			this.numericUpDownLeftMargin.Maximum = new System.Decimal(new int[] {
																					3,
																					0,
																					0,
																					0});
			this.numericUpDownLeftMargin.Name = "numericUpDownLeftMargin";
			this.numericUpDownLeftMargin.Size = new System.Drawing.Size(64, 21);
			this.numericUpDownLeftMargin.TabIndex = 11;
			this.numericUpDownLeftMargin.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.numericUpDownLeftMargin.Value = new System.Decimal(new int[] {
																				  25,
																				  0,
																				  0,
																				  131072});
			this.numericUpDownLeftMargin.ValueChanged += new System.EventHandler(this.numericUpDownMargin_ValueChanged);
			this.numericUpDownLeftMargin.Leave += new System.EventHandler(this.numericUpDown_Leave);
			// 
			// numericUpDownBottomMargin
			// 
			this.numericUpDownBottomMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numericUpDownBottomMargin.DecimalPlaces = 2;
			this.numericUpDownBottomMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.numericUpDownBottomMargin.Increment = new System.Decimal(new int[] {
																						5,
																						0,
																						0,
																						131072});
			this.numericUpDownBottomMargin.Location = new System.Drawing.Point(96, 62);
			this.numericUpDownBottomMargin.Maximum = new System.Decimal(new int[] {
																					  3,
																					  0,
																					  0,
																					  0});
			this.numericUpDownBottomMargin.Name = "numericUpDownBottomMargin";
			this.numericUpDownBottomMargin.Size = new System.Drawing.Size(64, 21);
			this.numericUpDownBottomMargin.TabIndex = 10;
			this.numericUpDownBottomMargin.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.numericUpDownBottomMargin.Value = new System.Decimal(new int[] {
																					50,
																					0,
																					0,
																					131072});
			this.numericUpDownBottomMargin.ValueChanged += new System.EventHandler(this.numericUpDownMargin_ValueChanged);
			this.numericUpDownBottomMargin.Leave += new System.EventHandler(this.numericUpDown_Leave);
			// 
			// numericUpDownTopMargin
			// 
			this.numericUpDownTopMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numericUpDownTopMargin.DecimalPlaces = 2;
			this.numericUpDownTopMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.numericUpDownTopMargin.Increment = new System.Decimal(new int[] {
																					 5,
																					 0,
																					 0,
																					 131072});
			this.numericUpDownTopMargin.Location = new System.Drawing.Point(96, 38);
			this.numericUpDownTopMargin.Maximum = new System.Decimal(new int[] {
																				   3,
																				   0,
																				   0,
																				   0});
			this.numericUpDownTopMargin.Name = "numericUpDownTopMargin";
			this.numericUpDownTopMargin.Size = new System.Drawing.Size(64, 21);
			this.numericUpDownTopMargin.TabIndex = 9;
			this.numericUpDownTopMargin.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.numericUpDownTopMargin.Value = new System.Decimal(new int[] {
																				 50,
																				 0,
																				 0,
																				 131072});
			this.numericUpDownTopMargin.ValueChanged += new System.EventHandler(this.numericUpDownMargin_ValueChanged);
			this.numericUpDownTopMargin.Leave += new System.EventHandler(this.numericUpDown_Leave);
			// 
			// btnDefaultRegMarkMargins
			// 
			this.btnDefaultRegMarkMargins.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnDefaultRegMarkMargins.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnDefaultRegMarkMargins.Location = new System.Drawing.Point(48, 143);
			this.btnDefaultRegMarkMargins.Name = "btnDefaultRegMarkMargins";
			this.btnDefaultRegMarkMargins.Size = new System.Drawing.Size(100, 20);
			this.btnDefaultRegMarkMargins.TabIndex = 8;
			this.btnDefaultRegMarkMargins.Text = "Reset to Default";
			this.btnDefaultRegMarkMargins.Click += new System.EventHandler(this.btnDefaultRegMarkMargins_Click);
			// 
			// lblRightMargin
			// 
			this.lblRightMargin.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblRightMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblRightMargin.Location = new System.Drawing.Point(32, 112);
			this.lblRightMargin.Name = "lblRightMargin";
			this.lblRightMargin.Size = new System.Drawing.Size(32, 16);
			this.lblRightMargin.TabIndex = 7;
			this.lblRightMargin.Text = "Right";
			this.lblRightMargin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLeftMargin
			// 
			this.lblLeftMargin.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblLeftMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLeftMargin.Location = new System.Drawing.Point(32, 88);
			this.lblLeftMargin.Name = "lblLeftMargin";
			this.lblLeftMargin.Size = new System.Drawing.Size(24, 16);
			this.lblLeftMargin.TabIndex = 6;
			this.lblLeftMargin.Text = "Left";
			this.lblLeftMargin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblBottomMargin
			// 
			this.lblBottomMargin.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblBottomMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblBottomMargin.Location = new System.Drawing.Point(32, 64);
			this.lblBottomMargin.Name = "lblBottomMargin";
			this.lblBottomMargin.Size = new System.Drawing.Size(40, 16);
			this.lblBottomMargin.TabIndex = 5;
			this.lblBottomMargin.Text = "Bottom";
			this.lblBottomMargin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblTopMargin
			// 
			this.lblTopMargin.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblTopMargin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTopMargin.Location = new System.Drawing.Point(32, 40);
			this.lblTopMargin.Name = "lblTopMargin";
			this.lblTopMargin.Size = new System.Drawing.Size(32, 16);
			this.lblTopMargin.TabIndex = 4;
			this.lblTopMargin.Text = "Top";
			this.lblTopMargin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupMarkedBubbleSensitivity
			// 
			this.groupMarkedBubbleSensitivity.Controls.AddRange(new System.Windows.Forms.Control[] {
																									   this.btnDefaultMarkedDensity,
																									   this.trackBarMarkedThreshold,
																									   this.lblPercentMarked,
																									   this.lblMarkedThreshold});
			this.groupMarkedBubbleSensitivity.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupMarkedBubbleSensitivity.Location = new System.Drawing.Point(8, 8);
			this.groupMarkedBubbleSensitivity.Name = "groupMarkedBubbleSensitivity";
			this.groupMarkedBubbleSensitivity.Size = new System.Drawing.Size(192, 96);
			this.groupMarkedBubbleSensitivity.TabIndex = 13;
			this.groupMarkedBubbleSensitivity.TabStop = false;
			this.groupMarkedBubbleSensitivity.Text = "Marked Bubble Sensitivity";
			// 
			// btnDefaultMarkedDensity
			// 
			this.btnDefaultMarkedDensity.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnDefaultMarkedDensity.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnDefaultMarkedDensity.Location = new System.Drawing.Point(48, 68);
			this.btnDefaultMarkedDensity.Name = "btnDefaultMarkedDensity";
			this.btnDefaultMarkedDensity.Size = new System.Drawing.Size(100, 20);
			this.btnDefaultMarkedDensity.TabIndex = 35;
			this.btnDefaultMarkedDensity.Text = "Reset to Default";
			this.btnDefaultMarkedDensity.Click += new System.EventHandler(this.btnDefaultMarkedDensity_Click);
			// 
			// trackBarMarkedThreshold
			// 
			this.trackBarMarkedThreshold.Location = new System.Drawing.Point(8, 30);
			this.trackBarMarkedThreshold.Maximum = 100;
			this.trackBarMarkedThreshold.Minimum = 30;
			this.trackBarMarkedThreshold.Name = "trackBarMarkedThreshold";
			this.trackBarMarkedThreshold.Size = new System.Drawing.Size(176, 42);
			this.trackBarMarkedThreshold.TabIndex = 34;
			this.trackBarMarkedThreshold.TickFrequency = 5;
			this.trackBarMarkedThreshold.Value = 60;
			this.trackBarMarkedThreshold.Scroll += new System.EventHandler(this.trackBarMarkedThreshold_Scroll);
			// 
			// lblPercentMarked
			// 
			this.lblPercentMarked.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblPercentMarked.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPercentMarked.Location = new System.Drawing.Point(112, 15);
			this.lblPercentMarked.Name = "lblPercentMarked";
			this.lblPercentMarked.Size = new System.Drawing.Size(64, 18);
			this.lblPercentMarked.TabIndex = 33;
			this.lblPercentMarked.Text = "100%";
			this.lblPercentMarked.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblMarkedThreshold
			// 
			this.lblMarkedThreshold.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblMarkedThreshold.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMarkedThreshold.Location = new System.Drawing.Point(16, 15);
			this.lblMarkedThreshold.Name = "lblMarkedThreshold";
			this.lblMarkedThreshold.Size = new System.Drawing.Size(136, 17);
			this.lblMarkedThreshold.TabIndex = 1;
			this.lblMarkedThreshold.Text = "Minimum Density";
			this.lblMarkedThreshold.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabOthers
			// 
			this.tabOthers.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.cbApproveMulti,
																					this.cbAlwaysCalibrate,
																					this.numericUpDownConnectionTimeout,
																					this.lblConnectionTimeout,
																					this.lblEnableErrorLog,
																					this.btnClearDataUploadLog,
																					this.cbEnableUploadLog,
																					this.btnClearErrorLog,
																					this.cbEnableErrorLog,
																					this.lblLogFilesDirectory,
																					this.txtLogFilesDirectory,
																					this.btnBrowseDownloadDirectory,
																					this.lblDownloadDirectory,
																					this.txtDownloadDirectory,
																					this.btnBrowseLogFilesDirectory,
																					this.cbEnableAutoUpdate,
																					this.cbUseLogSummary,
																					this.btnClearSummaryLog,
																					this.cbUseMultiThread,
																					this.cbUseNewTemplate,
																					this.cbApproveBlankResult,
																					this.cbHideScannerUI});
			this.tabOthers.Location = new System.Drawing.Point(4, 25);
			this.tabOthers.Name = "tabOthers";
			this.tabOthers.Size = new System.Drawing.Size(424, 333);
			this.tabOthers.TabIndex = 2;
			this.tabOthers.Text = "Others";
			// 
			// cbApproveMulti
			// 
			this.cbApproveMulti.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbApproveMulti.Location = new System.Drawing.Point(8, 311);
			this.cbApproveMulti.Name = "cbApproveMulti";
			this.cbApproveMulti.Size = new System.Drawing.Size(200, 19);
			this.cbApproveMulti.TabIndex = 52;
			this.cbApproveMulti.Text = "Approve multiple answers";
			// 
			// cbAlwaysCalibrate
			// 
			this.cbAlwaysCalibrate.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbAlwaysCalibrate.Location = new System.Drawing.Point(8, 286);
			this.cbAlwaysCalibrate.Name = "cbAlwaysCalibrate";
			this.cbAlwaysCalibrate.Size = new System.Drawing.Size(248, 24);
			this.cbAlwaysCalibrate.TabIndex = 51;
			this.cbAlwaysCalibrate.Text = "Always calibrate before scanning documents";
			// 
			// numericUpDownConnectionTimeout
			// 
			this.numericUpDownConnectionTimeout.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.numericUpDownConnectionTimeout.Increment = new System.Decimal(new int[] {
																							 10,
																							 0,
																							 0,
																							 0});
			this.numericUpDownConnectionTimeout.Location = new System.Drawing.Point(232, 104);
			this.numericUpDownConnectionTimeout.Maximum = new System.Decimal(new int[] {
																						   120,
																						   0,
																						   0,
																						   0});
			this.numericUpDownConnectionTimeout.Minimum = new System.Decimal(new int[] {
																						   30,
																						   0,
																						   0,
																						   0});
			this.numericUpDownConnectionTimeout.Name = "numericUpDownConnectionTimeout";
			this.numericUpDownConnectionTimeout.Size = new System.Drawing.Size(64, 21);
			this.numericUpDownConnectionTimeout.TabIndex = 50;
			this.numericUpDownConnectionTimeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.numericUpDownConnectionTimeout.Value = new System.Decimal(new int[] {
																						 30,
																						 0,
																						 0,
																						 0});
			this.numericUpDownConnectionTimeout.Leave += new System.EventHandler(this.numericUpDownConnectionTimeout_Leave);
			// 
			// lblConnectionTimeout
			// 
			this.lblConnectionTimeout.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblConnectionTimeout.Location = new System.Drawing.Point(8, 106);
			this.lblConnectionTimeout.Name = "lblConnectionTimeout";
			this.lblConnectionTimeout.Size = new System.Drawing.Size(232, 24);
			this.lblConnectionTimeout.TabIndex = 49;
			this.lblConnectionTimeout.Text = "Server Connection Timeout (seconds)";
			// 
			// lblEnableErrorLog
			// 
			this.lblEnableErrorLog.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblEnableErrorLog.Location = new System.Drawing.Point(24, 225);
			this.lblEnableErrorLog.Name = "lblEnableErrorLog";
			this.lblEnableErrorLog.Size = new System.Drawing.Size(88, 16);
			this.lblEnableErrorLog.TabIndex = 48;
			this.lblEnableErrorLog.Text = "Enable error log";
			// 
			// btnClearDataUploadLog
			// 
			this.btnClearDataUploadLog.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnClearDataUploadLog.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnClearDataUploadLog.Location = new System.Drawing.Point(279, 264);
			this.btnClearDataUploadLog.Name = "btnClearDataUploadLog";
			this.btnClearDataUploadLog.Size = new System.Drawing.Size(64, 20);
			this.btnClearDataUploadLog.TabIndex = 47;
			this.btnClearDataUploadLog.Text = "Clear Log";
			this.btnClearDataUploadLog.Click += new System.EventHandler(this.btnClearDataUploadLog_Click);
			// 
			// cbEnableUploadLog
			// 
			this.cbEnableUploadLog.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbEnableUploadLog.Location = new System.Drawing.Point(8, 263);
			this.cbEnableUploadLog.Name = "cbEnableUploadLog";
			this.cbEnableUploadLog.Size = new System.Drawing.Size(296, 24);
			this.cbEnableUploadLog.TabIndex = 46;
			this.cbEnableUploadLog.Text = "Enable logs for committing results";
			this.cbEnableUploadLog.CheckedChanged += new System.EventHandler(this.cbEnableUploadLog_CheckedChanged);
			// 
			// btnClearErrorLog
			// 
			this.btnClearErrorLog.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnClearErrorLog.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnClearErrorLog.Location = new System.Drawing.Point(112, 220);
			this.btnClearErrorLog.Name = "btnClearErrorLog";
			this.btnClearErrorLog.Size = new System.Drawing.Size(64, 20);
			this.btnClearErrorLog.TabIndex = 45;
			this.btnClearErrorLog.Text = "Clear Log";
			this.btnClearErrorLog.Click += new System.EventHandler(this.btnClearErrorLog_Click);
			// 
			// cbEnableErrorLog
			// 
			this.cbEnableErrorLog.Checked = true;
			this.cbEnableErrorLog.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbEnableErrorLog.Enabled = false;
			this.cbEnableErrorLog.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbEnableErrorLog.Location = new System.Drawing.Point(8, 220);
			this.cbEnableErrorLog.Name = "cbEnableErrorLog";
			this.cbEnableErrorLog.Size = new System.Drawing.Size(16, 24);
			this.cbEnableErrorLog.TabIndex = 44;
			// 
			// lblLogFilesDirectory
			// 
			this.lblLogFilesDirectory.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLogFilesDirectory.Location = new System.Drawing.Point(8, 56);
			this.lblLogFilesDirectory.Name = "lblLogFilesDirectory";
			this.lblLogFilesDirectory.Size = new System.Drawing.Size(168, 16);
			this.lblLogFilesDirectory.TabIndex = 42;
			this.lblLogFilesDirectory.Text = "Log Files Directory";
			// 
			// txtLogFilesDirectory
			// 
			this.txtLogFilesDirectory.BackColor = System.Drawing.SystemColors.Window;
			this.txtLogFilesDirectory.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtLogFilesDirectory.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtLogFilesDirectory.Location = new System.Drawing.Point(8, 72);
			this.txtLogFilesDirectory.Name = "txtLogFilesDirectory";
			this.txtLogFilesDirectory.ReadOnly = true;
			this.txtLogFilesDirectory.Size = new System.Drawing.Size(348, 21);
			this.txtLogFilesDirectory.TabIndex = 41;
			// 
			// btnBrowseDownloadDirectory
			// 
			this.btnBrowseDownloadDirectory.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnBrowseDownloadDirectory.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnBrowseDownloadDirectory.Location = new System.Drawing.Point(360, 24);
			this.btnBrowseDownloadDirectory.Name = "btnBrowseDownloadDirectory";
			this.btnBrowseDownloadDirectory.Size = new System.Drawing.Size(56, 20);
			this.btnBrowseDownloadDirectory.TabIndex = 25;
			this.btnBrowseDownloadDirectory.Text = "Browse";
			this.btnBrowseDownloadDirectory.Click += new System.EventHandler(this.btnBrowseDownloadDirectory_Click);
			// 
			// lblDownloadDirectory
			// 
			this.lblDownloadDirectory.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDownloadDirectory.Location = new System.Drawing.Point(8, 8);
			this.lblDownloadDirectory.Name = "lblDownloadDirectory";
			this.lblDownloadDirectory.Size = new System.Drawing.Size(168, 16);
			this.lblDownloadDirectory.TabIndex = 24;
			this.lblDownloadDirectory.Text = "Default Download Directory";
			// 
			// txtDownloadDirectory
			// 
			this.txtDownloadDirectory.BackColor = System.Drawing.SystemColors.Window;
			this.txtDownloadDirectory.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtDownloadDirectory.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtDownloadDirectory.Location = new System.Drawing.Point(8, 24);
			this.txtDownloadDirectory.Name = "txtDownloadDirectory";
			this.txtDownloadDirectory.ReadOnly = true;
			this.txtDownloadDirectory.Size = new System.Drawing.Size(348, 21);
			this.txtDownloadDirectory.TabIndex = 23;
			// 
			// btnBrowseLogFilesDirectory
			// 
			this.btnBrowseLogFilesDirectory.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnBrowseLogFilesDirectory.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnBrowseLogFilesDirectory.Location = new System.Drawing.Point(360, 72);
			this.btnBrowseLogFilesDirectory.Name = "btnBrowseLogFilesDirectory";
			this.btnBrowseLogFilesDirectory.Size = new System.Drawing.Size(56, 20);
			this.btnBrowseLogFilesDirectory.TabIndex = 43;
			this.btnBrowseLogFilesDirectory.Text = "Browse";
			this.btnBrowseLogFilesDirectory.Click += new System.EventHandler(this.btnBrowseLogFilesDirectory_Click);
			// 
			// cbEnableAutoUpdate
			// 
			this.cbEnableAutoUpdate.Checked = true;
			this.cbEnableAutoUpdate.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbEnableAutoUpdate.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbEnableAutoUpdate.Location = new System.Drawing.Point(8, 136);
			this.cbEnableAutoUpdate.Name = "cbEnableAutoUpdate";
			this.cbEnableAutoUpdate.Size = new System.Drawing.Size(272, 24);
			this.cbEnableAutoUpdate.TabIndex = 19;
			this.cbEnableAutoUpdate.Text = "Check for version update during program startup";
			// 
			// cbUseLogSummary
			// 
			this.cbUseLogSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbUseLogSummary.Location = new System.Drawing.Point(8, 242);
			this.cbUseLogSummary.Name = "cbUseLogSummary";
			this.cbUseLogSummary.Size = new System.Drawing.Size(256, 24);
			this.cbUseLogSummary.TabIndex = 17;
			this.cbUseLogSummary.Text = "Enable summary log for document processing";
			this.cbUseLogSummary.CheckedChanged += new System.EventHandler(this.cbUseLogSummary_CheckedChanged);
			// 
			// btnClearSummaryLog
			// 
			this.btnClearSummaryLog.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnClearSummaryLog.Enabled = false;
			this.btnClearSummaryLog.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnClearSummaryLog.Location = new System.Drawing.Point(279, 240);
			this.btnClearSummaryLog.Name = "btnClearSummaryLog";
			this.btnClearSummaryLog.Size = new System.Drawing.Size(64, 20);
			this.btnClearSummaryLog.TabIndex = 18;
			this.btnClearSummaryLog.Text = "Clear Log";
			this.btnClearSummaryLog.Click += new System.EventHandler(this.btnClearSummaryLog_Click);
			// 
			// cbUseMultiThread
			// 
			this.cbUseMultiThread.Checked = true;
			this.cbUseMultiThread.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbUseMultiThread.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbUseMultiThread.Location = new System.Drawing.Point(224, 158);
			this.cbUseMultiThread.Name = "cbUseMultiThread";
			this.cbUseMultiThread.Size = new System.Drawing.Size(196, 24);
			this.cbUseMultiThread.TabIndex = 16;
			this.cbUseMultiThread.Text = "Always use multi-threads (hidden)";
			this.cbUseMultiThread.Visible = false;
			// 
			// cbUseNewTemplate
			// 
			this.cbUseNewTemplate.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbUseNewTemplate.Location = new System.Drawing.Point(8, 200);
			this.cbUseNewTemplate.Name = "cbUseNewTemplate";
			this.cbUseNewTemplate.Size = new System.Drawing.Size(400, 24);
			this.cbUseNewTemplate.TabIndex = 0;
			this.cbUseNewTemplate.Text = "Use a different exam template";
			// 
			// cbApproveBlankResult
			// 
			this.cbApproveBlankResult.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbApproveBlankResult.Location = new System.Drawing.Point(8, 180);
			this.cbApproveBlankResult.Name = "cbApproveBlankResult";
			this.cbApproveBlankResult.Size = new System.Drawing.Size(200, 24);
			this.cbApproveBlankResult.TabIndex = 22;
			this.cbApproveBlankResult.Text = "Approve blank answers";
			// 
			// cbHideScannerUI
			// 
			this.cbHideScannerUI.Checked = true;
			this.cbHideScannerUI.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbHideScannerUI.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbHideScannerUI.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.cbHideScannerUI.Location = new System.Drawing.Point(8, 158);
			this.cbHideScannerUI.Name = "cbHideScannerUI";
			this.cbHideScannerUI.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbHideScannerUI.Size = new System.Drawing.Size(196, 24);
			this.cbHideScannerUI.TabIndex = 15;
			this.cbHideScannerUI.Text = "Hide scanner program menu";
			// 
			// FormConfig
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(450, 416);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tabControl1,
																		  this.btnCancel,
																		  this.btnSave});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormConfig";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = " Configuration";
			this.Load += new System.EventHandler(this.FormConfig_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabConnection.ResumeLayout(false);
			this.groupProxyServer.ResumeLayout(false);
			this.groupProxyServer.PerformLayout();
			this.groupDataDirectorServer.ResumeLayout(false);
			this.groupDataDirectorServer.PerformLayout();
			this.tabPreference.ResumeLayout(false);
			this.groupUnmarkedBubbleSensitivity.ResumeLayout(false);
			this.groupUnmarkedBubbleSensitivity.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarUnmarkedThreshold)).EndInit();
			this.groupRegistrationMarks.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRightMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownLeftMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBottomMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTopMargin)).EndInit();
			this.groupMarkedBubbleSensitivity.ResumeLayout(false);
			this.groupMarkedBubbleSensitivity.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarMarkedThreshold)).EndInit();
			this.tabOthers.ResumeLayout(false);
			this.tabOthers.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownConnectionTimeout)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Form load event handler (load data to controls)
		/// </summary>
		private void FormConfig_Load(object sender, System.EventArgs e)
		{
			// load data to UI controls

			int index = cbProtocol.FindStringExact(config.Protocol);
			// FindStringExact ignores case and returns -1 when config.Protocol matches neither
			// item; in that case the combo box keeps the state the designer gave it.
			if(index >= 0)
				cbProtocol.SelectedIndex = index;
			// txtPort is read-only, so this text is what Save parses back into config.Port.
			txtPort.Text = config.Port.ToString();

			txtUrl.Text = config.BaseUrl;
			txtSiteName.Text = config.SiteName;
			// Setting Checked raises cbUseProxyServer_CheckedChanged when the value changes, which
			// enables the proxy inputs before they are filled.
			cbUseProxyServer.Checked = config.UseProxyServer;
			// Proxy fields are filled only when the proxy is enabled, and credentials only when
			// login is required without Windows login. In every other case those boxes start
			// empty.
			if(cbUseProxyServer.Checked)
			{
				txtProxyAddress.Text = config.ProxyAddress;
				txtProxyPort.Text = config.ProxyPort.ToString();
				// Each Checked assignment raises its handler only when the value changes. Login is
				// set before Windows login so that Windows login decides last: with both true, the
				// first handler enables the credential boxes and the second disables them again.
				cbRequireProxyLogin.Checked = config.RequireProxyLogin;
				cbUseWindowsLogin.Checked = config.UseWindowsLogin;
				if(cbRequireProxyLogin.Checked && !cbUseWindowsLogin.Checked)
				{
					txtProxyUserName.Text = config.ProxyUserName;
					txtProxyPassword.Text = config.ProxyPassword;
					txtProxyDomain.Text = config.ProxyDomain;
				}
			}
			// Math.Max only guards the lower bound. A stored threshold below 30 becomes 30, but a
			// value above the track bar's Maximum (100 here, 50 for unmarked) makes the Value
			// setter throw.
			trackBarMarkedThreshold.Value = Math.Max(trackBarMarkedThreshold.Minimum,config.MarkedThreshold);
			trackBarUnmarkedThreshold.Value = Math.Max(trackBarUnmarkedThreshold.Minimum, config.UnmarkedThreshold);
			// ConnectionTimeout is held in milliseconds and shown in seconds. Integer division
			// drops the remainder, so 45500 shows as 45. Math.Max lifts a stored value below 30
			// seconds (including 0) up to the control's minimum.
			numericUpDownConnectionTimeout.Value = Math.Max(numericUpDownConnectionTimeout.Minimum, (decimal)(config.ConnectionTimeout/1000));
			// Each changed value raises numericUpDownMargin_ValueChanged and redraws the preview;
			// a converted margin outside 0 to 3 inches makes the Value setter throw, since nothing
			// clamps it here.
			numericUpDownTopMargin.Value = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkTopMargin);
			numericUpDownBottomMargin.Value = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkBottomMargin);
			numericUpDownLeftMargin.Value = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkLeftMargin);
			numericUpDownRightMargin.Value = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkRightMargin);
			// The labels switch from the designer text to the "60 %" form with a space, the same
			// format the scroll and reset handlers use.
			lblPercentMarked.Text = string.Format("{0} %",trackBarMarkedThreshold.Value);
			lblPercentUnmarked.Text = string.Format("{0} %",trackBarUnmarkedThreshold.Value);
			cbHideScannerUI.Checked = config.HideScannerUI;
			cbUseLogSummary.Checked = config.UseSummaryLog;
			cbEnableUploadLog.Checked =config.UseUploadLog;
			// With logging off, the Clear button stays disabled even if an old summary file
			// exists.
			btnClearSummaryLog.Enabled = cbUseLogSummary.Checked && File.Exists(summaryLogFile);
			btnClearDataUploadLog.Enabled = cbEnableUploadLog.Checked && File.Exists(uploadLogFile);
			cbApproveBlankResult.Checked = config.ApproveBlankResult;
			cbApproveMulti.Checked = config.ApproveMultiResult;
			cbEnableAutoUpdate.Checked = config.EnableAutoUpdate;
			cbUseNewTemplate.Checked = config.UseNewExamTemplate;
			cbAlwaysCalibrate.Checked = config.AlwaysCalibrateRegMarkMargins;
			// The NewExamTemplateVersion key must be present: a missing key returns null and Trim
			// would throw. A blank value disables the template option.
			string newTemplateVersion = System.Configuration.ConfigurationSettings.AppSettings["NewExamTemplateVersion"];
			if(newTemplateVersion.Trim().Length > 0)
			{
				// The setting is read again and shown untrimmed; only the emptiness test uses the
				// trimmed copy.
				cbUseNewTemplate.Text = string.Format("Use exam template version {0}",System.Configuration.ConfigurationSettings.AppSettings["NewExamTemplateVersion"]);
			}
			else
				cbUseNewTemplate.Enabled = false;

			// An empty download folder falls back to the user's desktop. An empty log folder falls
			// back to the DefaultLogFolderName folder under DataPath.
			txtDownloadDirectory.Text = (config.DownloadDirectory != string.Empty)?config.DownloadDirectory:Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
			// The :S format items have no effect on string arguments. These fallback paths only
			// fill the text boxes; they reach config when Save copies the text boxes back.
			txtLogFilesDirectory.Text = (config.LogFileDirectory != string.Empty)?config.LogFileDirectory:string.Format("{0:S}\\{1:S}",config.DataPath,System.Configuration.ConfigurationSettings.AppSettings["DefaultLogFolderName"]);
			// Enter triggers Save; no CancelButton is assigned, so Escape does not cancel.
			this.AcceptButton = btnSave;
			// Background colours must follow the enabled states set above, so this call runs last.
			updateProxyServerInputBgColor();
		}

		/// <summary>
		/// Save button click event handler 
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// Only the server inputs are reset here. Proxy box colours are driven by their enabled
			// state in updateProxyServerInputBgColor.
			resetInputBgColor();						// restore input box to white 

			// client input validations 
			int port = -1;
			// Any parse failure leaves the port at -1, so the range check below rejects it rather
			// than the save proceeding with a bad value.
			try
			{
				// int.Parse throws on empty, non-digit or out-of-range text such as "99999999999",
				// and the catch turns each of those into -1.
				port = int.Parse(txtPort.Text.Trim());
			}
			catch
			{
				port = -1;
			}
			// ToString is called on SelectedItem, so an item must be selected; Load selects one
			// when config.Protocol matches an item.
			string protocol = cbProtocol.SelectedItem.ToString();
			string baseUrl = txtUrl.Text.Trim().ToLower().Replace("/","").Replace("\\","").Replace("https","").Replace("http","").Replace(":","");
			// Only the space character is removed inside the name, so "north campus" is saved as
			// "northcampus".
			string siteName = txtSiteName.Text.Trim().Replace(" ","");


			// check for data director server
			if(baseUrl.Length == 0)
			{
				// Each check focuses and reddens one control and then returns, so one save reports
				// at most one problem; the reset at the top of the handler clears the previous red
				// box.
				txtUrl.Focus();
				txtUrl.BackColor = ConstantHelper.INPUT_ERROR_BGCOLOR;
				MessageHelper.Comment("Please specify the base URL.","Invalid Input");
				return;
			}
			// The port limits come from app settings on every save, and the same keys supply the
			// numbers shown in the message.
			if(port < Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["MinTcpPort"]) || port > Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["MaxTcpPort"]))
			{
				// A missing MinTcpPort or MaxTcpPort converts to 0, because Convert.ToInt32 of
				// null is 0, so a missing maximum rejects every port. The -1 from a failed parse
				// falls below any non-negative minimum.
				txtPort.Focus();
				txtPort.BackColor = ConstantHelper.INPUT_ERROR_BGCOLOR;
				MessageHelper.Comment(string.Format("Invalid Port.\n\nPort must be between {0} and {1}",System.Configuration.ConfigurationSettings.AppSettings["MinTcpPort"],System.Configuration.ConfigurationSettings.AppSettings["MaxTcpPort"]),"Invalid Input");
				return;
			}
			// The site name is only required when Windows login is not ticked. The same exemption
			// applies to the protocol check below.
			if(siteName.Length == 0 && !cbUseWindowsLogin.Checked)
			{
				// With Windows login ticked, an empty name passes and is saved as an empty string.
				txtSiteName.Focus();
				txtSiteName.BackColor = ConstantHelper.INPUT_ERROR_BGCOLOR;
				MessageHelper.Comment("Please specify the site name.","Invalid Input");
				return;
			}
			if(protocol.Length == 0 && !cbUseWindowsLogin.Checked)
			{
				cbProtocol.Focus();
				// resetInputBgColor restores this colour on the next Save attempt.
				cbProtocol.BackColor = ConstantHelper.INPUT_ERROR_BGCOLOR;
				MessageHelper.Comment("Please select a connection protocol.","Invalid Input");
				return;
			}

			// check for proxy server
			if(cbUseProxyServer.Checked)
			{
				// Non-numeric text becomes -1, which is meant to fail the port range check that
				// follows.
				int proxyPort = (GeneralHelper.IsNumeric(txtProxyPort.Text.Trim()))?int.Parse(txtProxyPort.Text.Trim()):-1 ;
				string proxyAddress = txtProxyAddress.Text.Trim().Replace("https","").Replace("http","").Replace(":","").Replace("//","");
				// The credential boxes are read whether or not they are enabled, so disabled boxes
				// contribute whatever text they hold, which is usually empty after Load.
				string proxyUserName = txtProxyUserName.Text.Trim();
				string proxyPassword = txtProxyPassword.Text.Trim();
				string proxyDomain = txtProxyDomain.Text.Trim();

				if(proxyAddress.Length == 0)
				{
					txtProxyAddress.Focus();
					txtProxyAddress.BackColor = ConstantHelper.INPUT_ERROR_BGCOLOR;
					MessageHelper.Comment("Please specify the proxy server address.","Invalid Input");
					return;
				}
				if(proxyPort < Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["MinTcpPort"]) || proxyPort > Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["MaxTcpPort"]))
				{
					txtProxyPort.Focus();
					txtProxyPort.BackColor = ConstantHelper.INPUT_ERROR_BGCOLOR;
					MessageHelper.Comment(string.Format("Invalid Port.\n\nPort must be between {0} and {1}",System.Configuration.ConfigurationSettings.AppSettings["MinTcpPort"],System.Configuration.ConfigurationSettings.AppSettings["MaxTcpPort"]),"Invalid Input");
					return;
				}
				// A username is required only when login is required and Windows login is off. An
				// empty password is accepted.
				if(!cbUseWindowsLogin.Checked && cbRequireProxyLogin.Checked && proxyUserName.Length == 0)
				{
					txtProxyUserName.Focus();
					txtProxyUserName.BackColor = ConstantHelper.INPUT_ERROR_BGCOLOR;
					MessageHelper.Comment("Please specify the proxy server username.","Invalid Input");
					return;
				}
				
				// set config's proxy server settings 
				config.ProxyPort = proxyPort;
				// Proxy values in config are overwritten only inside this branch. Turning the
				// proxy off keeps the earlier address, port and credentials in config, while
				// UseProxyServer is saved as false.
				config.ProxyAddress = proxyAddress;
				config.ProxyUserName = proxyUserName;
				config.ProxyPassword = proxyPassword;
				config.ProxyDomain = proxyDomain;
			}

			// set config's member variables based on user inputs
			config.Protocol = protocol;
			config.Port = port;
			// The normalized forms are stored, so the next Load shows the cleaned address rather
			// than what was typed.
			config.BaseUrl = baseUrl;
			config.SiteName = siteName;
			// The seconds value written here is always replaced by the millisecond value assigned
			// further down, before the save.
			config.ConnectionTimeout = (int)numericUpDownConnectionTimeout.Value;
			// The track bar values are already within their ranges, 30 to 100 and 5 to 50.
			config.MarkedThreshold = trackBarMarkedThreshold.Value;
			config.UnmarkedThreshold = trackBarUnmarkedThreshold.Value;
			// The search height and width are not editable here and are taken from app settings on
			// every save.
			config.RegistrationMarkSearchHeight = Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["RegistrationMarkSearchHeight"]);
			// A missing setting converts to 0, and non-numeric text throws a FormatException that
			// this handler does not catch.
			config.RegistrationMarkSearchWidth = Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["RegistrationMarkSearchWidth"]);
			// Values go back to pixels; numericUpDown_Leave has already snapped a typed value to
			// the 0.05 step if focus left the box before the click.
			config.RegistrationMarkTopMargin = Configuration.Configuration.MarginInchToPixel(numericUpDownTopMargin.Value);
			config.RegistrationMarkBottomMargin = Configuration.Configuration.MarginInchToPixel(numericUpDownBottomMargin.Value);
			config.RegistrationMarkLeftMargin = Configuration.Configuration.MarginInchToPixel(numericUpDownLeftMargin.Value);
			config.RegistrationMarkRightMargin = Configuration.Configuration.MarginInchToPixel(numericUpDownRightMargin.Value);
			config.HideScannerUI = cbHideScannerUI.Checked;
			config.UseSummaryLog = cbUseLogSummary.Checked;
			config.UseUploadLog = cbEnableUploadLog.Checked;
			config.UseProxyServer = cbUseProxyServer.Checked;
			// The login and Windows login flags are saved from their checkboxes even while those
			// are disabled, keeping whatever checked state they had.
			config.RequireProxyLogin = cbRequireProxyLogin.Checked;
			config.UseWindowsLogin = cbUseWindowsLogin.Checked;
			config.ApproveBlankResult = cbApproveBlankResult.Checked;
			config.ApproveMultiResult = cbApproveMulti.Checked;
			config.EnableAutoUpdate = cbEnableAutoUpdate.Checked;
			config.UseNewExamTemplate = cbUseNewTemplate.Checked;
			// The desktop or default log path that Load filled in is stored here as an explicit
			// folder.
			config.DownloadDirectory = txtDownloadDirectory.Text.Trim();
			config.LogFileDirectory = txtLogFilesDirectory.Text.Trim();
			// This later assignment is the value that persists, converted back to milliseconds, so
			// 60 in the box is stored as 60000. It replaces the seconds value set a few lines
			// earlier.
			config.ConnectionTimeout = (int)numericUpDownConnectionTimeout.Value * 1000;
			config.AlwaysCalibrateRegMarkMargins = cbAlwaysCalibrate.Checked;
			// This setting is always stored as false from this dialog.
			config.VerifyExamId = false;							// obsolete feature
			// Multi-threading is always stored as on, whatever the hidden checkbox holds.
			config.UseMultiThread = true;							// use multi-threads always (hidden)

			// If the save fails without IsError reporting an error, the code falls through and
			// still creates folders and may close the dialog.
			if(!config.SaveConfiguration())				// save settings
			{
				// on error, inform the user via message box
				if(config.IsError())
				{
					// The warning shows config's own message, and the dialog stays open for
					// correction.
					MessageHelper.Warning(config.ErrorMessage);
					return;
				}
			}

			// update dirs and log files
			try
			{
				// Folders and log files are created after a successful save. Any IO failure is
				// swallowed, so the dialog can still close without these files existing.
				if(!Directory.Exists(config.DataPath)) 
					Directory.CreateDirectory(config.DataPath);
				// CreateDirectory also creates any missing parent folders, so the log folder need
				// not sit under DataPath.
				if(!Directory.Exists(config.LogFileDirectory)) 
					Directory.CreateDirectory(config.LogFileDirectory);

				// The error log file is always created. Summary and upload logs are created only
				// when their options are on.
				if(!File.Exists(errorLogFile)) File.Create(errorLogFile).Close();
				// File.Create returns an open stream; Close releases it so this dialog does not
				// hold the new empty file open.
				if(config.UseSummaryLog && !File.Exists(summaryLogFile)) File.Create(summaryLogFile).Close();
				if(config.UseUploadLog && !File.Exists(uploadLogFile)) File.Create(uploadLogFile).Close();
			}
			catch{}

			// The dialog closes only once config reports itself configured. Otherwise it stays
			// open with the values already written into config.
			if(config.IsConfigured()) Close();
		}

		/// <summary>
		/// Cancel button click event handler 
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// if not configured, confirm whether to cancel configuration
			if(!config.IsConfigured())
			{
				// Shown only while config is not yet configured; once it is configured, Cancel
				// closes without asking.
				string cancelMessage = "Configuration is not complete. This program will not start until it is properly configured.\n\n Are you sure you want to cancel?";
				if(MessageBox.Show(cancelMessage, "Cancel Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
					return;
			}
			
			// set cancelled flag to true
			isCancelled = true;
			// A folder chosen with Browse in this session is already in config and is not rolled
			// back here.
			Close();
		}

		/// <summary>
		/// Clear error log button click event handler 
		/// </summary>
		private void btnClearErrorLog_Click(object sender, System.EventArgs e)
		{
			// Deleting an absent file is skipped. The button stays disabled for the rest of this
			// dialog session.
			if(File.Exists(errorLogFile)) File.Delete(errorLogFile);
			// This button starts enabled from the designer with no file check, unlike the other
			// two Clear buttons.
			btnClearErrorLog.Enabled = false;
		}

		/// <summary>
		/// Clear summary log button click event handler 
		/// </summary>
		private void btnClearSummaryLog_Click(object sender, System.EventArgs e)
		{
			if(File.Exists(summaryLogFile)) File.Delete(summaryLogFile);
			// Toggling the summary checkbox can enable it again, but only if the file exists by
			// then.
			btnClearSummaryLog.Enabled = false;
		}

		/// <summary>
		/// Clear upload log button click event handler 
		/// </summary>
		private void btnClearDataUploadLog_Click(object sender, System.EventArgs e)
		{
			// Besides the main upload log, the per-commit log files in the log folder are also
			// removed.
			if(File.Exists(uploadLogFile)) File.Delete(uploadLogFile);
			// delete other logs
			deleteCommitResultsLogFiles();
			// Reached only if the helper finds the log folder; a missing folder makes the helper
			// throw first.
			btnClearDataUploadLog.Enabled = false;
		}

		/// <summary>
		/// Summary log checkbox checked change event handler 
		/// </summary>
		private void cbUseLogSummary_CheckedChanged(object sender, System.EventArgs e)
		{
			// Clear is offered only when logging is on and the file exists, the same rule applied
			// on load.
			btnClearSummaryLog.Enabled = cbUseLogSummary.Checked && File.Exists(summaryLogFile);
		}

		/// <summary>
		/// Enable upload log checkbox checked change event handler 
		/// </summary>
		private void cbEnableUploadLog_CheckedChanged(object sender, System.EventArgs e)
		{
			btnClearDataUploadLog.Enabled = cbEnableUploadLog.Checked && File.Exists(uploadLogFile);
		}

		/// <summary>
		/// Use proxy server checkbox check event handler 
		/// </summary>
		private void cbUseProxyServer_CheckedChanged(object sender, System.EventArgs e)
		{
			// The address, port and login checkbox follow the proxy checkbox directly. The
			// credential boxes also need login to be required and Windows login to be off.
			cbRequireProxyLogin.Enabled = lblProxyAddress.Enabled = txtProxyAddress.Enabled = lblProxyPort.Enabled = txtProxyPort.Enabled = cbUseProxyServer.Checked;
			// Example: with the proxy on, login required and Windows login off, all six credential
			// controls are enabled; ticking Windows login then disables them.
			lblProxyUserName.Enabled = lblProxyPassword.Enabled = lblProxyDomain.Enabled = txtProxyUserName.Enabled = txtProxyPassword.Enabled = txtProxyDomain.Enabled = (cbRequireProxyLogin.Enabled && cbRequireProxyLogin.Checked && !cbUseWindowsLogin.Checked);
			// Windows login can only be chosen while login is required and the proxy is on.
			cbUseWindowsLogin.Enabled = cbRequireProxyLogin.Enabled && cbRequireProxyLogin.Checked;
			// Runs after the enabled flags change, so the gray or white background matches them.
			updateProxyServerInputBgColor();
		}

		/// <summary>
		/// Require user login to proxy server checkbox check event handler 
		/// </summary>
		private void cbRequireProxyLogin_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unticking "require login" disables the Windows login choice but keeps its checked
			// state.
			cbUseWindowsLogin.Enabled = cbRequireProxyLogin.Checked;
			// Example: with login required and Windows login ticked, the credential controls stay
			// disabled; unticking login disables them whatever Windows login holds.
			lblProxyUserName.Enabled = lblProxyPassword.Enabled = lblProxyDomain.Enabled = txtProxyUserName.Enabled = txtProxyPassword.Enabled = txtProxyDomain.Enabled = (!cbUseWindowsLogin.Checked && cbRequireProxyLogin.Checked);
			updateProxyServerInputBgColor();
		}

		/// <summary>
		/// Use Windows login account checkbox check event handler 
		/// </summary>
		private void cbUseWindowsLogin_CheckedChanged(object sender, System.EventArgs e)
		{
			// This enables the credential boxes whenever Windows login is cleared, without
			// checking the proxy or login-required state.
			txtProxyUserName.Enabled = txtProxyPassword.Enabled = txtProxyDomain.Enabled = !cbUseWindowsLogin.Checked;
			// Only the text boxes change here; their labels keep the state the other two handlers
			// set.
			updateProxyServerInputBgColor();
		}

		/// <summary>
		/// Browse downloads directory button click event handler 
		/// </summary>
		private void btnBrowseDownloadDirectory_Click(object sender, System.EventArgs e)
		{
			// show folder browser
			if(config.DownloadDirectory.Trim() != string.Empty) folderBrowserDialog1.SelectedPath = config.DownloadDirectory.Trim();
			else folderBrowserDialog1.RootFolder = Environment.SpecialFolder.DesktopDirectory;
			folderBrowserDialog1.ShowNewFolderButton = true;
			// The choice is taken only on OK; cancelling the folder dialog leaves config and the
			// text box unchanged.
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				// The chosen folder is written to config immediately, before Save. Cancelling the
				// dialog leaves it in the in-memory config.
				config.DownloadDirectory = folderBrowserDialog1.SelectedPath;
				txtDownloadDirectory.Text = config.DownloadDirectory;
			}		
		}

		/// <summary>
		/// Browse log files directory button click event handler 
		/// </summary>
		private void btnBrowseLogFilesDirectory_Click(object sender, System.EventArgs e)
		{
			// show folder browser
			if(config.LogFileDirectory.Trim() != string.Empty ) folderBrowserDialog1.SelectedPath = config.LogFileDirectory.Trim();
			// When no log folder is set, the dialog keeps whatever path or root it was given by
			// the previous Browse call, because the same dialog instance is shared.
			folderBrowserDialog1.ShowNewFolderButton = true;
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				// The log path properties now resolve to this folder, so the Clear buttons and the
				// commit-log search use it at once, but their enabled states are not rechecked
				// here.
				config.LogFileDirectory = folderBrowserDialog1.SelectedPath;
				txtLogFilesDirectory.Text = config.LogFileDirectory;
			}		
		}
		
		/// <summary>
		/// Marked bubble density trackbar scroll event handler 
		/// </summary>
		private void trackBarMarkedThreshold_Scroll(object sender, System.EventArgs e)
		{
			// TrackBar raises Scroll for mouse and keyboard moves, not for Value set in code, so
			// code that sets Value has to update this label itself.
			lblPercentMarked.Text = string.Format("{0} %",trackBarMarkedThreshold.Value);
		}

		/// <summary>
		/// Unmarked bubble density trackbar scroll event handler 
		/// </summary>
		private void trackBarUnmarkedThreshold_Scroll(object sender, System.EventArgs e)
		{
			lblPercentUnmarked.Text = string.Format("{0} %",trackBarUnmarkedThreshold.Value);
		}

		/// <summary>
		/// Connection timeout numeric up down leave event handler 
		/// </summary>
		private void numericUpDownConnectionTimeout_Leave(object sender, System.EventArgs e)
		{
			// Values typed past the limits are pulled back to the bounds when focus leaves the
			// control.
			if(numericUpDownConnectionTimeout.Value > numericUpDownConnectionTimeout.Maximum)
			{
				// Returning after this clamp skips the minimum check, which cannot also apply.
				numericUpDownConnectionTimeout.Value = numericUpDownConnectionTimeout.Maximum;
				return;
			}
			if(numericUpDownConnectionTimeout.Value < numericUpDownConnectionTimeout.Minimum)
			{
				numericUpDownConnectionTimeout.Value = numericUpDownConnectionTimeout.Minimum;
			}
		}

		/// <summary>
		/// Margins numeric up down value change event handler 
		/// </summary>
		private void numericUpDownMargin_ValueChanged(object sender, System.EventArgs e)
		{
			// Drawing straight onto the panel updates the preview immediately instead of waiting
			// for the next Paint.
			using(Graphics g = panelPaper.CreateGraphics())
			{
				// Pixels drawn through CreateGraphics are not kept; a later Paint redraws them
				// through panelPaper_Paint.
				updatePaperPreview(g);
			}
		}

		/// <summary>
		/// Margins numeric up downs leave event handler 
		/// </summary>
		private void numericUpDown_Leave(object sender, System.EventArgs e)
		{
			// The sender is cast to NumericUpDown, so this handler must only be attached to
			// NumericUpDown controls. After clamping, the value is snapped to the nearest
			// Increment with banker's rounding: 0.37 becomes 0.35, and 0.375 (7.5 steps) becomes
			// 0.40.
			var numericUpDown = (NumericUpDown)sender;
			if(numericUpDown.Value > numericUpDown.Maximum)
			{
				// For the margin boxes, the bounds 0 and 3 are already multiples of 0.05, so
				// returning without the rounding step loses nothing.
				numericUpDown.Value = numericUpDown.Maximum;
				return;
			}
			if(numericUpDown.Value < numericUpDown.Minimum)
			{
				numericUpDown.Value = numericUpDown.Minimum;
				return;
			}
			// round the value to the nearest increment
			numericUpDown.Value = Math.Round(numericUpDown.Value/numericUpDown.Increment)*numericUpDown.Increment;
		}

		/// <summary>
		/// Reset marked density to default button click event handler 
		/// </summary>
		private void btnDefaultMarkedDensity_Click(object sender, System.EventArgs e)
		{
			// The MarkedBubbleDensity setting must lie within 30 to 100, or the Value setter
			// throws.
			trackBarMarkedThreshold.Value = Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["MarkedBubbleDensity"]);
			// Needed because setting Value in code does not raise Scroll.
			lblPercentMarked.Text = string.Format("{0} %",trackBarMarkedThreshold.Value);
		}

		/// <summary>
		/// Reset unmarked density to default button click event handler 
		/// </summary>
		private void btnDefaultUnmarkedDensity_Click(object sender, System.EventArgs e)
		{
			// The UnmarkedBubbleDensity setting must lie within 5 to 50, or the Value setter
			// throws.
			trackBarUnmarkedThreshold.Value = Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["UnmarkedBubbleDensity"]);
			lblPercentUnmarked.Text = string.Format("{0} %",trackBarUnmarkedThreshold.Value);
		}

		/// <summary>
		/// Reset registration mark margins to default button click event handler 
		/// </summary>
		private void btnDefaultRegMarkMargins_Click(object sender, System.EventArgs e)
		{
			// Default margins in settings are in inches and must be within 0 to 3, the range of
			// the spin boxes.
			numericUpDownTopMargin.Value = Convert.ToDecimal(System.Configuration.ConfigurationSettings.AppSettings["DefaultRegistrationMarkTopMargin"]);
			// Convert.ToDecimal parses with the current culture, and a missing setting gives 0.
			numericUpDownBottomMargin.Value = Convert.ToDecimal(System.Configuration.ConfigurationSettings.AppSettings["DefaultRegistrationMarkBottomMargin"]);
			numericUpDownLeftMargin.Value = Convert.ToDecimal(System.Configuration.ConfigurationSettings.AppSettings["DefaultRegistrationMarkLeftMargin"]);
			numericUpDownRightMargin.Value = Convert.ToDecimal(System.Configuration.ConfigurationSettings.AppSettings["DefaultRegistrationMarkRightMargin"]);
			// ValueChanged fires only for boxes whose value actually changed, so this draw covers
			// the case where none did.
			using(Graphics g = panelPaper.CreateGraphics())
			{
				updatePaperPreview(g);
			}
		}

		/// <summary>
		/// Calibrate margins button click event handler 
		/// </summary>
		private void btnCalibrate_Click(object sender, System.EventArgs e)
		{
			// The calibration form writes margins into config in pixel units, and they are
			// converted back to inches for display.
			FormCalibrate f = new FormCalibrate(config);
			// The margins are reread only on OK; any other result leaves the boxes as they were.
			if(f.ShowDialog() == DialogResult.OK) 
			{
				numericUpDownTopMargin.Value = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkTopMargin);
				numericUpDownBottomMargin.Value = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkBottomMargin);
				numericUpDownLeftMargin.Value = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkLeftMargin);
				numericUpDownRightMargin.Value = Configuration.Configuration.MarginPixelToInch(config.RegistrationMarkRightMargin);
				using(Graphics g = panelPaper.CreateGraphics())
				{
					updatePaperPreview(g);
				}
			}
			// A form shown with ShowDialog is not disposed when it closes, so it is released here.
			f.Dispose();
		}

		/// <summary>
		/// Paper preview panel paint event handler
		/// </summary>
		private void panelPaper_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Repaints the boundaries when the panel is first shown or uncovered.
			updatePaperPreview(e.Graphics);
		}
		
		/// <summary>
		/// Restore input box to white (used in save event handler) 
		/// </summary>
		private void resetInputBgColor()
		{
			// restore input box to white
			cbProtocol.BackColor = ConstantHelper.INPUT_DEFAULT_BGCOLOR;
			txtPort.BackColor = ConstantHelper.INPUT_DEFAULT_BGCOLOR;
			txtUrl.BackColor = ConstantHelper.INPUT_DEFAULT_BGCOLOR;
			txtSiteName.BackColor = ConstantHelper.INPUT_DEFAULT_BGCOLOR;
			return;
		}

		/// <summary>
		/// Change proxy server textbox input background color (editable=white/read-only=gray)
		/// </summary>
		private void updateProxyServerInputBgColor()
		{
			// Called after every enabled-state change in Load and the proxy handlers; disabled
			// boxes get the standard control gray.
			txtProxyAddress.BackColor = (txtProxyAddress.Enabled)?ConstantHelper.INPUT_DEFAULT_BGCOLOR:SystemColors.Control;
			txtProxyPort.BackColor = (txtProxyPort.Enabled)?ConstantHelper.INPUT_DEFAULT_BGCOLOR:SystemColors.Control;
			txtProxyUserName.BackColor = (txtProxyUserName.Enabled)?ConstantHelper.INPUT_DEFAULT_BGCOLOR:SystemColors.Control; 
			txtProxyPassword.BackColor = (txtProxyPassword.Enabled)?ConstantHelper.INPUT_DEFAULT_BGCOLOR:SystemColors.Control; 
			txtProxyDomain.BackColor = (txtProxyDomain.Enabled)?ConstantHelper.INPUT_DEFAULT_BGCOLOR:SystemColors.Control; 
		}

		/// <summary>
		/// Redraw paper preview with registration marks boundaries
		/// </summary>
		private void updatePaperPreview(Graphics g)
		{
			// Clearing first erases the previous boundaries, which matters when this runs through
			// CreateGraphics outside Paint.
			g.Clear(Color.White);
			using(Pen pen = new Pen(Color.Red,1))
			{
				pen.DashStyle = DashStyle.Dash;
				// ClientRectangle excludes the single-line border, so the 152 by 192 panel gives
				// about 150 by 190.
				int panelWidth = panelPaper.ClientRectangle.Width;
				int panelHeight = panelPaper.ClientRectangle.Height;
				// The preview maps a letter page of 8.5 by 11 inches at 300 pixels per inch (2550
				// by 3300 page pixels) onto the panel. With a client width of 150, one page pixel
				// is about 0.059 panel pixels.
				float widthScale = panelWidth/(8.5F*300);
				// With a client height of 190, this is about 0.058 panel pixels per page pixel.
				float heightScale = panelHeight/(11F*300);
				float xAxis1,yAxis1,xAxis2,yAxis2;
				const float PenSize = 1;
				// left boundary
				xAxis1= widthScale*Configuration.Configuration.MarginInchToPixel(numericUpDownLeftMargin.Value);
				yAxis1= heightScale*Configuration.Configuration.MarginInchToPixel(numericUpDownTopMargin.Value);
				xAxis2= widthScale*Configuration.Configuration.MarginInchToPixel(numericUpDownLeftMargin.Value);
				// PenSize is subtracted on the far edges so a zero margin still draws the line on
				// the last visible pixel instead of just outside the panel.
				yAxis2= panelHeight-heightScale*Configuration.Configuration.MarginInchToPixel(numericUpDownBottomMargin.Value)-PenSize;
				// The left line runs from the top margin down to the bottom margin at the left
				// margin's x.
				g.DrawLine(pen,xAxis1,yAxis1,xAxis2,yAxis2);

				// right boundary
				xAxis1= panelWidth-widthScale*Configuration.Configuration.MarginInchToPixel(numericUpDownRightMargin.Value)-PenSize;
				yAxis1= heightScale*Configuration.Configuration.MarginInchToPixel(numericUpDownTopMargin.Value);
				xAxis2= panelWidth-widthScale*Configuration.Configuration.MarginInchToPixel(numericUpDownRightMargin.Value)-PenSize;
				yAxis2= panelHeight-heightScale*Configuration.Configuration.MarginInchToPixel(numericUpDownBottomMargin.Value)-PenSize;
				// The right line mirrors the left, measured in from the panel's right edge.
				g.DrawLine(pen,xAxis1,yAxis1,xAxis2,yAxis2);

				// top boundary
				xAxis1= widthScale*Configuration.Configuration.MarginInchToPixel(numericUpDownLeftMargin.Value);
				yAxis1= heightScale*Configuration.Configuration.MarginInchToPixel(numericUpDownTopMargin.Value);
				xAxis2= panelWidth-widthScale*Configuration.Configuration.MarginInchToPixel(numericUpDownRightMargin.Value)-PenSize;
				yAxis2= heightScale*Configuration.Configuration.MarginInchToPixel(numericUpDownTopMargin.Value);
				// The top line spans from the left boundary to the right boundary at the top
				// margin's y, so the four lines meet as a rectangle.
				g.DrawLine(pen,xAxis1,yAxis1,xAxis2,yAxis2);

				// bottom boundary
				xAxis1= widthScale*Configuration.Configuration.MarginInchToPixel(numericUpDownLeftMargin.Value);
				yAxis1= panelHeight-heightScale*Configuration.Configuration.MarginInchToPixel(numericUpDownBottomMargin.Value)-PenSize;
				xAxis2= panelWidth-widthScale*Configuration.Configuration.MarginInchToPixel(numericUpDownRightMargin.Value)-PenSize;
				yAxis2= panelHeight-heightScale*Configuration.Configuration.MarginInchToPixel(numericUpDownBottomMargin.Value)-PenSize;
				// The bottom line closes the rectangle at the y where both side lines end.
				g.DrawLine(pen,xAxis1,yAxis1,xAxis2,yAxis2);
			}
		}

		/// <summary>
		/// Delete the log files written while committing results
		/// </summary>
		private void deleteCommitResultsLogFiles() 
		{
			// The prefix from settings is placed into the pattern unescaped, so any regex
			// characters in it act as pattern syntax. Only names made of the prefix followed by
			// digits, dots and underscores match: with prefix P, "P_001.2" is deleted but "P.log"
			// is not.
			string fileNameRegex = string.Format(@"^{0}([0-9]|[._])+$",System.Configuration.ConfigurationSettings.AppSettings["CommitResultsLogFileNamePrefix"]);
			// The folder is read from config at click time. A folder picked with Browse in this
			// session is already in config, so it is the one searched.
			DirectoryInfo logDirectory = new DirectoryInfo(config.LogFileDirectory);
			// GetFiles lists only the top folder and throws DirectoryNotFoundException when the
			// folder is missing. By then the upload log is already deleted, but the commit logs
			// stay in place.
			FileInfo[] fileInfoCollection = logDirectory.GetFiles();
			for(int i=0; i<fileInfoCollection.Length; i++)
			{
				FileInfo file = fileInfoCollection[i];
				// Matching is case-sensitive by default, so a file whose prefix differs only in
				// case is kept.
				if(Regex.IsMatch(file.Name, fileNameRegex))
					file.Delete();
			}
		}
	}
}
