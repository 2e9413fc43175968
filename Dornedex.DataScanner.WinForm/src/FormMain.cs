/*
 * Drives a whole scan session. The login panel gives way to the work panel once the server accepts
 * the user and a site is chosen. Loading an exam then builds an ImageProcessor from the downloaded
 * template and zones. During a scan, each page the Twain object reports is read by the processor,
 * either inline or on a new thread. The result comes back through processedSheets and BeginInvoke
 * and is stored in documents, keyed by the page number as a string. The review, recapture, clear
 * and commit loops all read keys 1 to documents.Count, so pages are expected to be numbered from 1
 * with no gaps.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using Dornedex.Core.Diagnostics;
using Dornedex.Core.Type;
using Dornedex.Core.WinForm;
using Dornedex.DataScanner.Core;
using Dornedex.DataScanner.Helper;
using Dornedex.DataScanner.ImageAcquisition;
using Dornedex.DataScanner.ImageProcessing;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.WebService;
using Dornedex.Utility;

namespace Dornedex.DataScanner.WinForm
{
	/// <summary>
	/// The main window: log in, choose an exam, scan and read its answer sheets, review and
	/// approve them, and commit the results.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		#region Controls

		private MenuStrip menuMain;
		private ToolStripMenuItem menuLogOut;
		private Panel panelLogin;
		private TextBox txtUserName;
		private TextBox txtPassword;
		private Button btnLogin;
		private Panel panelWork;
		private Label lblSite;
		private ListBox lstExams;
		private Button btnLoadExam;
		private Button btnScan;
		private Button btnCommit;
		private Button btnClear;
		private ListBox lstDocuments;
		private ImageViewer imageViewer;
		private DataGridView gridSheet;
		private CheckBox chkApprove;
		private TrackBar trackBarSensitivity;
		private Label lblSensitivity;
		private Button btnRecaptureCurrent;
		private Button btnRecaptureAll;

		#endregion

		#region Fields

		/// <summary>
		/// Set in FormMain_Load and passed to every dialog and web call; logError checks it for
		/// null.
		/// </summary>
		private Configuration.Configuration config;
		/// <summary>
		/// Non-null only between a successful login and logOut; FormMain_Closing and logOut use
		/// that to tell whether a session is open.
		/// </summary>
		private Token token;
		/// <summary>
		/// Null until an exam loads; updateButtons enables Scan only while it is set.
		/// </summary>
		private ImageProcessor processor;
		/// <summary>
		/// Maps the page number, as a string, to its AnswerSheet. Handlers that change a sheet
		/// store it back under its key. clearDocuments replaces the whole object.
		/// </summary>
		private ListHelper documents = new ListHelper();
		/// <summary>
		/// Hand-off between reader threads and the window's thread: a sheet is stored here under
		/// the lock and taken out by updateImageProcessingProgress.
		/// </summary>
		private Hashtable processedSheets = new Hashtable();
		private FormInProgress formInProgress;
		private string templateFile;
		/// <summary>
		/// The highest page number Twain has reported so far.
		/// </summary>
		private int pagesScanned;
		/// <summary>
		/// Counts stored sheets; it is raised only on the window's thread, and the scan's wait loop
		/// compares it with pagesScanned.
		/// </summary>
		private int pagesDone;
		/// <summary>
		/// Set by the progress form's cancel, so the wait loop stops without waiting for readers
		/// that are still running.
		/// </summary>
		private bool waitCancelled;
		/// <summary>
		/// True while the grid and checkbox are filled from a sheet, so chkApprove_CheckedChanged
		/// ignores the change that this causes.
		/// </summary>
		private bool showingSheet;

		#endregion

		public FormMain()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// The work panel starts hidden, and btnLogin_Click and logOut swap it with the login
		/// panel. The three Configuration menu items pass tab 0, 1 and 2 to showConfiguration.
		/// Double-clicking an exam runs the same handler as Load Exam.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			this.menuMain = new MenuStrip();
			ToolStripMenuItem menuFile = new ToolStripMenuItem("&File");
			ToolStripMenuItem menuConfiguration = new ToolStripMenuItem("&Configuration");
			menuConfiguration.DropDownItems.Add("&Connection", null, delegate { showConfiguration(0); });
			menuConfiguration.DropDownItems.Add("&Preferences", null, delegate { showConfiguration(1); });
			menuConfiguration.DropDownItems.Add("&Others", null, delegate { showConfiguration(2); });
			this.menuLogOut = new ToolStripMenuItem("&Log Out", null, delegate { logOut(); });
			this.menuLogOut.Enabled = false;
			menuFile.DropDownItems.Add(menuConfiguration);
			menuFile.DropDownItems.Add("&Select Scanner", null, new EventHandler(this.menuSelectScanner_Click));
			menuFile.DropDownItems.Add(this.menuLogOut);
			menuFile.DropDownItems.Add("E&xit", null, delegate { Close(); });
			this.menuMain.Items.Add(menuFile);

			// Login
			this.panelLogin = new Panel();
			this.panelLogin.Location = new Point(20, 40);
			this.panelLogin.Size = new Size(320, 140);
			this.txtUserName = new TextBox();
			this.txtUserName.Location = new Point(110, 10);
			this.txtUserName.Size = new Size(190, 22);
			this.txtPassword = new TextBox();
			this.txtPassword.Location = new Point(110, 45);
			this.txtPassword.Size = new Size(190, 22);
			this.txtPassword.PasswordChar = '*';
			this.btnLogin = new Button();
			this.btnLogin.Text = "Log In";
			this.btnLogin.Location = new Point(110, 85);
			this.btnLogin.Size = new Size(100, 28);
			this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
			this.panelLogin.Controls.Add(newLabel("User Name:", 0, 13, 100));
			this.panelLogin.Controls.Add(this.txtUserName);
			this.panelLogin.Controls.Add(newLabel("Password:", 0, 48, 100));
			this.panelLogin.Controls.Add(this.txtPassword);
			this.panelLogin.Controls.Add(this.btnLogin);
			this.AcceptButton = this.btnLogin;

			// Exams, documents and review
			this.panelWork = new Panel();
			this.panelWork.Location = new Point(0, 28);
			this.panelWork.Size = new Size(1180, 740);
			this.panelWork.Visible = false;
			this.lblSite = newLabel("", 10, 5, 400);
			this.lstExams = new ListBox();
			this.lstExams.Location = new Point(10, 30);
			this.lstExams.Size = new Size(250, 150);
			this.lstExams.DoubleClick += new EventHandler(this.btnLoadExam_Click);
			this.btnLoadExam = newButton("Load Exam", 10, 185, new EventHandler(this.btnLoadExam_Click));
			this.btnScan = newButton("Scan", 10, 225, new EventHandler(this.btnScan_Click));
			this.btnCommit = newButton("Commit Results", 10, 260, new EventHandler(this.btnCommit_Click));
			this.btnClear = newButton("Clear Data and Start Over", 10, 295, new EventHandler(this.btnClear_Click));
			this.lstDocuments = new ListBox();
			this.lstDocuments.Location = new Point(10, 340);
			this.lstDocuments.Size = new Size(250, 380);
			this.lstDocuments.SelectedIndexChanged += new EventHandler(this.lstDocuments_SelectedIndexChanged);
			this.imageViewer = new ImageViewer();
			this.imageViewer.Location = new Point(270, 30);
			this.imageViewer.Size = new Size(560, 690);
			this.gridSheet = new DataGridView();
			this.gridSheet.Location = new Point(840, 30);
			this.gridSheet.Size = new Size(330, 500);
			this.gridSheet.AllowUserToAddRows = false;
			this.gridSheet.AllowUserToDeleteRows = false;
			this.gridSheet.RowHeadersVisible = false;
			this.gridSheet.Columns.Add("Field", "Field");
			this.gridSheet.Columns.Add("Value", "Value");
			this.gridSheet.Columns[0].ReadOnly = true;
			this.gridSheet.Columns[1].Width = 180;
			this.gridSheet.CellEndEdit += new DataGridViewCellEventHandler(this.gridSheet_CellEndEdit);
			this.chkApprove = new CheckBox();
			this.chkApprove.Text = "Approve this document";
			this.chkApprove.Location = new Point(840, 540);
			this.chkApprove.Size = new Size(250, 24);
			this.chkApprove.CheckedChanged += new EventHandler(this.chkApprove_CheckedChanged);
			this.lblSensitivity = newLabel("Bubble Sensitivity", 840, 575, 330);
			this.trackBarSensitivity = new TrackBar();
			this.trackBarSensitivity.Location = new Point(840, 595);
			this.trackBarSensitivity.Size = new Size(330, 45);
			this.trackBarSensitivity.Minimum = 30;
			this.trackBarSensitivity.Maximum = 100;
			this.trackBarSensitivity.TickFrequency = 5;
			this.trackBarSensitivity.ValueChanged += new EventHandler(this.trackBarSensitivity_ValueChanged);
			this.btnRecaptureCurrent = newButton("Recapture Current", 840, 645, new EventHandler(this.btnRecaptureCurrent_Click));
			this.btnRecaptureAll = newButton("Recapture All", 1010, 645, new EventHandler(this.btnRecaptureAll_Click));
			this.btnRecaptureAll.Width = 160;
			this.btnRecaptureCurrent.Width = 160;
			this.panelWork.Controls.AddRange(new Control[] { this.lblSite, this.lstExams, this.btnLoadExam, this.btnScan,
				this.btnCommit, this.btnClear, this.lstDocuments, this.imageViewer, this.gridSheet, this.chkApprove,
				this.lblSensitivity, this.trackBarSensitivity, this.btnRecaptureCurrent, this.btnRecaptureAll });

			this.ClientSize = new Size(1180, 770);
			this.Controls.Add(this.panelWork);
			this.Controls.Add(this.panelLogin);
			this.Controls.Add(this.menuMain);
			this.MainMenuStrip = this.menuMain;
			this.Font = new Font("Tahoma", 8.25F);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = Application.ProductName;
			this.Load += new EventHandler(this.FormMain_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
			this.ResumeLayout(false);
		}

		private static Label newLabel(string text, int x, int y, int width)
		{
			Label label = new Label();
			label.Text = text;
			label.Location = new Point(x, y);
			label.Size = new Size(width, 20);
			return label;
		}

		/// <summary>
		/// Every button made here is 250 by 30; the two recapture buttons are narrowed to 160
		/// afterwards.
		/// </summary>
		private static Button newButton(string text, int x, int y, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.Location = new Point(x, y);
			button.Size = new Size(250, 30);
			button.Click += click;
			return button;
		}

		#endregion

		#region Approval rule

		/// <summary>
		/// A read sheet is approved when its teacher and student ids were read and each answer is
		/// marked once; a blank answer passes only with ApproveBlankResult, a multiple mark only
		/// with ApproveMultiResult.
		/// </summary>
		public static bool IsApproved(AnswerSheet sheet, Configuration.Configuration config)
		{
			// Example: with both ids read and the answers "A", "" and "B,C", the sheet fails when
			// ApproveMultiResult is false, even with ApproveBlankResult true; with both flags
			// true, it passes.
			if (!isIdRead(sheet.TeacherId) || !isIdRead(sheet.LocalStudentId))
				return false;
			foreach (string answer in sheet.Answers)
			{
				// Trim makes an answer of spaces only count as blank.
				if (answer.Trim().Length == 0)
				{
					if (!config.ApproveBlankResult)
						return false;
				}
				else if (answer.IndexOf(',') >= 0)
				{
					if (!config.ApproveMultiResult)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// An id is read when every digit has exactly one mark: no blank and no comma in it.
		/// </summary>
		private static bool isIdRead(string id)
		{
			// Example: "12 4" has a blank digit and "12,34" a multiple mark, so neither counts as
			// read; null and "" fail as well.
			return id != null && id.Length > 0 && id.IndexOf(' ') < 0 && id.IndexOf(',') < 0;
		}

		/// <summary>
		/// A sheet whose marks were not found comes back with empty answers; OMR gives at least
		/// the unmarked identifier.
		/// </summary>
		private static bool isProcessed(AnswerSheet sheet)
		{
			// A null Answers array counts as not processed; Array.Exists stops at the first
			// non-empty answer.
			return sheet.Answers != null && Array.Exists(sheet.Answers, delegate(string a) { return a.Length > 0; });
		}

		#endregion

		#region Start, settings and login

		private void FormMain_Load(object sender, EventArgs e)
		{
			config = new Configuration.Configuration();
			// When the saved configuration can't be loaded, the dialog opens with its connection
			// section enabled before anything else can run.
			if (!config.LoadConfiguration())
			{
				using (FormConfig formConfig = new FormConfig(config))
				{
					formConfig.EnableConnection = true;
					formConfig.ShowDialog(this);
				}
				// FormConfig closes unconfigured only when the user cancels it.
				if (!config.IsConfigured())
				{
					Close();
					return;
				}
			}
			// A TrackBar throws ArgumentOutOfRangeException for a Value outside 30 to 100, so the
			// threshold is clamped first; a threshold of 20 becomes 30. Setting the value also
			// runs trackBarSensitivity_ValueChanged, which updates the label while processor is
			// still null.
			trackBarSensitivity.Value = Math.Max(trackBarSensitivity.Minimum, Math.Min(trackBarSensitivity.Maximum, config.MarkedThreshold));
		}

		/// <summary>
		/// The tab number picks the single section FormConfig enables: 0 connection, 1 preferences,
		/// 2 others.
		/// </summary>
		private void showConfiguration(int tab)
		{
			using (FormConfig formConfig = new FormConfig(config))
			{
				formConfig.EnableConnection = tab == 0;
				formConfig.EnablePreference = tab == 1;
				formConfig.EnableOthers = tab == 2;
				formConfig.ShowDialog(this);
			}
		}

		private void menuSelectScanner_Click(object sender, EventArgs e)
		{
			try
			{
				// A Twain object is created for this one dialog and disposed afterwards; any
				// failure becomes a warning instead of leaving the menu handler.
				using (Twain twain = new Twain(this, config))
					twain.SelectSource();
			}
			catch (Exception ex)
			{
				MessageHelper.Warning(ex.Message);
			}
		}

		private void btnLogin_Click(object sender, EventArgs e)
		{
			// Each attempt starts a new token.
			token = new Token();
			token.UserName = txtUserName.Text.Trim();
			token.Password = txtPassword.Text;

			int result;
			string errorMessage;
			using (new WaitCursorHelper())
			using (Authentication authentication = new Authentication(token, config))
			{
				// Only a result of 1 counts as success.
				result = authentication.Login();
				errorMessage = authentication.ErrorMessage;
			}
			if (result != 1)
			{
				// The server's own message is preferred; the generic text covers a null or empty
				// one.
				string message = string.IsNullOrEmpty(errorMessage) ? "Invalid user name or password." : errorMessage;
				try
				{
					// Thrown and caught, as UploadResultThread does, so that the error log gets
					// its source and stack trace.
					throw new Exception(message);
				}
				catch (Exception ex)
				{
					logError(ex, "Login");
				}
				MessageBox.Show(this, message, "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Cleared so that logOut and FormMain_Closing see no session to end.
				token = null;
				return;
			}

			using (FormSelectSite formSelectSite = new FormSelectSite(config, token))
			{
				formSelectSite.ShowDialog(this);
				// Cancelling site selection logs out at once, because the server session is
				// already open.
				if (!formSelectSite.IsSelected)
				{
					logOut();
					return;
				}
			}

			try
			{
				LocalMachineConfiguration machine = new HardwareConfiguration().LocalMachine;
				// Registering this machine is best effort: a failure is logged, and login goes on.
				new Registration(token, config).Register(Application.ProductVersion, machine.CpuName, machine.CpuSpeed, machine.MacAddress);
			}
			catch (Exception ex)
			{
				logError(ex, "Register");
			}

			if (config.EnableAutoUpdate)
			{
				VersionUpdater updater = new VersionUpdater();
				// The update check uses the VersionFileUrl app setting and the same proxy settings
				// as getProxy.
				if (updater.CheckUpdate(ConfigurationSettings.AppSettings["VersionFileUrl"], Application.ProductVersion, getProxy()))
					updater.DownloadFile();
			}

			lblSite.Text = string.Format("{0} - {1} ({2})", token.UserName, token.SiteName, token.ViewName);
			lstExams.Items.Clear();
			// A failure to fetch the exams still opens the work panel, with an empty list and a
			// warning.
			try
			{
				using (new WaitCursorHelper())
				{
					foreach (ListItem exam in GetExams(config, token))
						lstExams.Items.Add(exam);
				}
			}
			catch (Exception ex)
			{
				logError(ex, "GetExams");
				MessageHelper.Warning(ex.Message);
			}
			panelLogin.Visible = false;
			panelWork.Visible = true;
			menuLogOut.Enabled = true;
			updateButtons();
		}

		/// <summary>
		/// The chosen site's exams, each a list item of its name with the exam id as value.
		/// </summary>
		public static ArrayList GetExams(Configuration.Configuration config, Token token)
		{
			// Calls the WS_METHOD_GETEXAMS method on soap_server.php under the configured web
			// path, then makes a ListItem from each returned item row. int.Parse throws on a
			// non-numeric examid, and btnLogin_Click catches and reports that.
			ArrayList exams = new ArrayList();
			SoapHelper soap = new SoapHelper(config, token);
			string webPath = config.GetWebPath();
			soap.CallSoapServer(webPath, webPath, "soap_server.php", new ConstantHelper().WS_METHOD_GETEXAMS);
			foreach (DataRow row in soap.GetXmlElementArray("item").Rows)
				exams.Add(new ListItem(row["name"].ToString(), int.Parse(row["examid"].ToString())));
			return exams;
		}

		private void logOut()
		{
			if (token != null)
			{
				// A failed server logout is logged; the local state below is reset either way.
				try
				{
					using (Authentication authentication = new Authentication(token, config))
						authentication.Logout();
				}
				catch (Exception ex)
				{
					logError(ex, "Logout");
				}
			}
			token = null;
			// With processor cleared, Scan stays disabled after the next login until an exam
			// loads.
			processor = null;
			// This also deletes the scanned page images on disk.
			clearDocuments();
			lstExams.Items.Clear();
			txtPassword.Text = string.Empty;
			panelWork.Visible = false;
			panelLogin.Visible = true;
			menuLogOut.Enabled = false;
		}

		private void FormMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (token != null)
				logOut();
		}

		private WebProxy getProxy()
		{
			// Null means the web calls use no proxy.
			if (!config.UseProxyServer)
				return null;
			WebProxy proxy = new WebProxy(config.ProxyAddress, config.ProxyPort);
			// With login required, the proxy uses either the Windows user's credentials or the
			// configured user name, password and domain.
			if (config.RequireProxyLogin)
				proxy.Credentials = config.UseWindowsLogin ? CredentialCache.DefaultCredentials
					: new NetworkCredential(config.ProxyUserName, config.ProxyPassword, config.ProxyDomain);
			return proxy;
		}

		#endregion

		#region Exam

		private void btnLoadExam_Click(object sender, EventArgs e)
		{
			ListItem exam = lstExams.SelectedItem as ListItem;
			if (exam == null)
				return;

			// The exam id goes into the token first, because LoadExam reads it there for every
			// download.
			token.ExamId = (int)exam.Value;
			// Pages from the previous exam, and their image files, are cleared before the new exam
			// loads.
			clearDocuments();
			string error = null;
			using (FormPleaseWait formPleaseWait = new FormPleaseWait())
			{
				formPleaseWait.Show(this);
				// DoEvents lets the please-wait form paint before the downloads hold up this
				// thread.
				Application.DoEvents();
				try
				{
					processor = LoadExam(config, token, out error);
					if (processor != null)
						processor.ProgressCallBack += new ImageProcessingProgressCallBack(this.processor_ProgressCallBack);
				}
				catch (Exception ex)
				{
					error = ex.Message;
					logError(ex, "LoadExam");
				}
			}
			// The error is shown after the wait form is gone. A template whose marks weren't found
			// still leaves processor set, so Scan stays enabled.
			if (error != null)
				MessageHelper.Warning(error);
			lblSite.Text = string.Format("{0} - {1} ({2}) - {3}", token.UserName, token.SiteName, token.ViewName, exam.Text);
			updateButtons();
		}

		/// <summary>
		/// Downloads the exam's template, paper size and zones, and registers the template with a
		/// new ImageProcessor. error tells what failed; a template whose marks aren't found still
		/// gives the processor, with the error set.
		/// </summary>
		public static ImageProcessor LoadExam(Configuration.Configuration config, Token token, out string error)
		{
			error = null;
			ConstantHelper constants = new ConstantHelper();
			using (Exams exams = new Exams(token, config))
			{
				if (!exams.GetExamTemplate(token.ExamId))
				{
					error = exams.ErrorMessage;
					return null;
				}
				// The exam's paper size is written into the shared configuration before the
				// processor is created from that configuration.
				config.PaperSize = exams.GetPaperSize(token.ExamId);

				// Each zone is stored under a fixed name; ListHelper.Add would throw on a repeated
				// name.
				ListHelper zones = new ListHelper();
				zones.Add("answer", exams.GetScanZone(token.ExamId, constants.WS_METHOD_GETEXAMZONE));
				zones.Add("period", exams.GetScanZone(token.ExamId, constants.WS_METHOD_GETPERIODZONE));
				zones.Add("version", exams.GetScanZone(token.ExamId, constants.WS_METHOD_GETVERSIONZONE));
				zones.Add("teacherId", exams.GetScanZone(token.ExamId, constants.WS_METHOD_GETTEACHERIDZONE));
				zones.Add("localStudentId", exams.GetScanZone(token.ExamId, constants.WS_METHOD_GETSTUDENTIDZONE));

				ImageProcessor processor = new ImageProcessor(config);
				processor.ZoneDefinition = zones;
				// The template is read from DataPath joined with the ExamTemplate app setting;
				// btnScan_Click registers the same path again after calibration.
				if (!processor.RegisterTemplate(templatePath(config)))
					error = "The registration marks of the exam template were not found.";
				return processor;
			}
		}

		private static string templatePath(Configuration.Configuration config)
		{
			return Path.Combine(config.DataPath, ConfigurationSettings.AppSettings["ExamTemplate"]);
		}

		private string pageFile(int pageNumber)
		{
			// The page number is put in front of the setting's text; with a setting of ".tif",
			// page 3 becomes DataPath\3.tif. Twain is given the same setting as FileTemplate, so
			// its files and this path agree.
			return Path.Combine(config.DataPath, pageNumber + ConfigurationSettings.AppSettings["ImageFileTemplate"]);
		}

		#endregion

		#region Scan

		private void btnScan_Click(object sender, EventArgs e)
		{
			if (processor == null)
				return;

			if (config.AlwaysCalibrateRegMarkMargins)
			{
				using (FormCalibrate formCalibrate = new FormCalibrate(config))
					formCalibrate.ShowDialog(this);
				// The template is registered again so that the newly calibrated margins apply.
				processor.RegisterTemplate(templatePath(config));
			}

			pagesScanned = 0;
			pagesDone = 0;
			waitCancelled = false;
			// The slider's current value is applied before any page is read.
			processor.MarkedThreshold = trackBarSensitivity.Value;
			// A new scan replaces the previous batch and deletes its image files.
			clearDocuments();

			// Created before the Twain session so that progress can be reported into it; it is
			// shown only once the scanner checks pass.
			formInProgress = new FormInProgress();
			formInProgress.CancelCallBack += new CancelOperationCallBack(this.formInProgress_CancelCallBack);
			try
			{
				using (Twain twain = new Twain(this, config))
				{
					twain.StartUp();
					twain.FileTemplate = ConfigurationSettings.AppSettings["ImageFileTemplate"];
					if (!twain.IsDeviceOnline())
					{
						MessageHelper.Warning("The scanner is not online.");
						// Returning inside try still runs finally, which closes the progress form;
						// pagesScanned is still 0, so no summary is shown.
						return;
					}
					if (!twain.IsFeederLoaded())
					{
						MessageHelper.Warning("Please put the answer documents onto the document feeder.");
						return;
					}
					twain.ProgressCallback += new ImageAcquisitionProgressEventHandler(this.twain_ProgressCallback);
					formInProgress.Show(this);
					twain.Scan();
					twain.ShutDown();
				}

				// Pages are read on their own threads; wait for the rest of the batch.
				while (pagesDone < pagesScanned && !waitCancelled)
				{
					// Only the BeginInvoke'd updates raise pagesDone, and DoEvents is what runs
					// them on this thread; without it, the loop would never end when pages are
					// read on their own threads.
					Application.DoEvents();
					Thread.Sleep(20);
				}
			}
			catch (Exception ex)
			{
				logError(ex, "Scan");
				MessageHelper.Warning(ex.Message);
			}
			finally
			{
				formInProgress.Close();
				formInProgress = null;
			}

			// pagesScanned stays 0 when the scanner checks failed or no page was reported.
			if (pagesScanned > 0)
				showSummary();
			updateButtons();
		}

		private void formInProgress_CancelCallBack()
		{
			waitCancelled = true;
		}

		private void twain_ProgressCallback(int pageNumber)
		{
			// The page number is taken as the count scanned so far, which holds while pages arrive
			// numbered 1, 2, 3 in order.
			pagesScanned = pageNumber;
			BeginInvoke(new UpdateImageAcquisitionProgressCallBack(this.updateImageAcquisitionProgress));
			// With UseMultiThread, each page is read on a new thread; otherwise it is read inside
			// this callback. Either way, the result arrives through processor_ProgressCallBack.
			if (config.UseMultiThread)
				new Thread(new ParameterizedThreadStart(processor.ProcessImage)).Start(pageNumber);
			else
				processor.ProcessImage(pageNumber);
		}

		private void updateImageAcquisitionProgress()
		{
			// This also runs through BeginInvoke, possibly after finally has cleared
			// formInProgress; the null check covers that.
			if (formInProgress != null)
				formInProgress.UpdateProgress(string.Format("Scanned {0}, read {1}", pagesScanned, pagesDone), pagesDone, pagesScanned);
		}

		/// <summary>
		/// Runs on the page's own thread when UseMultiThread is set; the sheet is handed to the
		/// window's thread.
		/// </summary>
		private void processor_ProgressCallBack(int pageNumber, AnswerSheet sheet)
		{
			// Several reader threads may store their pages at once, so the table is locked.
			lock (processedSheets.SyncRoot)
				processedSheets[pageNumber] = sheet;
			// Without multithreading, this already runs on the window's thread, so the update is
			// called directly.
			if (InvokeRequired)
				BeginInvoke(new UpdateImageProcessingProgressCallBack(this.updateImageProcessingProgress), new object[] { pageNumber });
			else
				updateImageProcessingProgress(pageNumber);
		}

		private void updateImageProcessingProgress(int pageNumber)
		{
			AnswerSheet sheet;
			lock (processedSheets.SyncRoot)
			{
				// The sheet is taken and removed under one lock, so each page is handled once.
				sheet = (AnswerSheet)processedSheets[pageNumber];
				processedSheets.Remove(pageNumber);
			}
			keepSheet(pageNumber, sheet);
			pagesDone++;
			updateImageAcquisitionProgress();
			refreshDocumentList();
		}

		/// <summary>
		/// Stamps the site and exam ids from the token and works out approval again with the
		/// current configuration. A re-read page therefore loses any approval set by hand.
		/// </summary>
		private void keepSheet(int pageNumber, AnswerSheet sheet)
		{
			sheet.SiteId = token.SiteId.ToString();
			sheet.ExamId = token.ExamId.ToString();
			sheet.Approved = IsApproved(sheet, config);
			documents[pageNumber.ToString()] = sheet;
		}

		private void showSummary()
		{
			int processed = 0, approved = 0;
			// Disapproved means everything not approved, unprocessed pages included.
			for (int i = 1; i <= documents.Count; i++)
			{
				AnswerSheet sheet = (AnswerSheet)documents[i.ToString()];
				if (isProcessed(sheet)) processed++;
				if (sheet.Approved) approved++;
			}

			if (config.UseSummaryLog)
			{
				try
				{
					// One summary line per scan: the time, site, exam, and the scanned, processed,
					// approved and disapproved counts.
					using (LogHelper log = new LogHelper(Path.Combine(config.LogFileDirectory, ConfigurationSettings.AppSettings["SummaryLogFileName"])))
						log.Add(new ArrayList(new object[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), token.SiteId, token.ExamId,
							documents.Count, processed, approved, documents.Count - approved }));
				}
				catch (Exception ex)
				{
					logError(ex, "SummaryLog");
				}
			}

			using (FormScanSummary formScanSummary = new FormScanSummary())
			{
				formScanSummary.DocumentsScanned = documents.Count;
				formScanSummary.DocumentsProcessed = processed;
				formScanSummary.DocumentsApproved = approved;
				formScanSummary.DocumentsDisapproved = documents.Count - approved;
				formScanSummary.ShowDialog(this);
			}
		}

		#endregion

		#region Review

		private void refreshDocumentList()
		{
			// The selection is remembered because Items.Clear resets it. Restoring it raises
			// SelectedIndexChanged, which reloads the image and the grid.
			int selected = lstDocuments.SelectedIndex;
			lstDocuments.BeginUpdate();
			lstDocuments.Items.Clear();
			for (int i = 1; i <= documents.Count; i++)
			{
				AnswerSheet sheet = (AnswerSheet)documents[i.ToString()];
				// Saved takes precedence over approved, and approved over processed; an entry
				// reads like "3. 1234 (approved)".
				string state = sheet.Committed ? "saved" : sheet.Approved ? "approved" : isProcessed(sheet) ? "not approved" : "not processed";
				lstDocuments.Items.Add(new ListItem(string.Format("{0}. {1} ({2})", i, sheet.LocalStudentId, state), i));
			}
			if (selected >= 0 && selected < lstDocuments.Items.Count)
				lstDocuments.SelectedIndex = selected;
			lstDocuments.EndUpdate();
			updateButtons();
		}

		private int selectedPage
		{
			// 0 means nothing is selected; pages start at 1, so 0 never names a page.
			get { return lstDocuments.SelectedItem == null ? 0 : (int)((ListItem)lstDocuments.SelectedItem).Value; }
		}

		private void lstDocuments_SelectedIndexChanged(object sender, EventArgs e)
		{
			int page = selectedPage;
			if (page == 0)
				return;
			AnswerSheet sheet = (AnswerSheet)documents[page.ToString()];

			try
			{
				imageViewer.Load(ImageHelper.ConvertToGdiPlusImage(pageFile(page)));
				imageViewer.MagnifyGlass(true);
				imageViewer.Show();
			}
			catch (Exception ex)
			{
				// A page image that fails to load leaves the viewer empty, but the grid is still
				// filled below.
				imageViewer.Clear();
				logError(ex, "ImageViewer");
			}

			showingSheet = true;
			gridSheet.Rows.Clear();
			gridSheet.Rows.Add("Period", sheet.Period);
			gridSheet.Rows.Add("Version", sheet.Version);
			gridSheet.Rows.Add("Teacher ID", sheet.TeacherId);
			gridSheet.Rows.Add("Student ID", sheet.LocalStudentId);
			// Rows 0 to 3 hold the fixed fields and the answers start at row 4, the layout
			// gridSheet_CellEndEdit depends on.
			for (int i = 0; i < sheet.Answers.Length; i++)
				gridSheet.Rows.Add("Q" + (i + 1), sheet.Answers[i]);
			chkApprove.Checked = sheet.Approved;
			// Committed sheets can be viewed but not edited or re-approved.
			chkApprove.Enabled = !sheet.Committed;
			gridSheet.ReadOnly = sheet.Committed;
			showingSheet = false;
			updateButtons();
		}

		private void gridSheet_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			int page = selectedPage;
			if (page == 0)
				return;
			AnswerSheet sheet = (AnswerSheet)documents[page.ToString()];
			string value = Convert.ToString(gridSheet.Rows[e.RowIndex].Cells[1].Value) ?? string.Empty;
			switch (e.RowIndex)
			{
				case 0: sheet.Period = value; break;
				case 1: sheet.Version = value; break;
				case 2: sheet.TeacherId = value; break;
				case 3: sheet.LocalStudentId = value; break;
				// Example: editing row 6 sets Answers[2], the answer shown as Q3.
				default: sheet.Answers[e.RowIndex - 4] = value; break;
			}
			documents[page.ToString()] = sheet;
			// The list shows the sheet again, which refills the grid: not inside the grid's own event.
			BeginInvoke(new MethodInvoker(refreshDocumentList));
		}

		private void chkApprove_CheckedChanged(object sender, EventArgs e)
		{
			int page = selectedPage;
			if (showingSheet || page == 0)
				return;
			AnswerSheet sheet = (AnswerSheet)documents[page.ToString()];
			// Approval set by hand overrides the rule until the page is read again.
			sheet.Approved = chkApprove.Checked;
			documents[page.ToString()] = sheet;
			refreshDocumentList();
		}

		private void trackBarSensitivity_ValueChanged(object sender, EventArgs e)
		{
			lblSensitivity.Text = string.Format("Bubble Sensitivity: {0} %", trackBarSensitivity.Value);
			// The new threshold applies to pages read from now on; pages already read change only
			// when recaptured.
			if (processor != null)
				processor.MarkedThreshold = trackBarSensitivity.Value;
		}

		private void btnRecaptureCurrent_Click(object sender, EventArgs e)
		{
			if (selectedPage > 0)
				recapture(selectedPage);
			refreshDocumentList();
			// The handler is called directly so the image and grid show the re-read sheet even
			// when the selected index did not change.
			lstDocuments_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void btnRecaptureAll_Click(object sender, EventArgs e)
		{
			using (new WaitCursorHelper())
				for (int i = 1; i <= documents.Count; i++)
					recapture(i);
			refreshDocumentList();
			lstDocuments_SelectedIndexChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Reads a processed, unsaved page again with the current bubble sensitivity.
		/// </summary>
		private void recapture(int pageNumber)
		{
			AnswerSheet sheet = (AnswerSheet)documents[pageNumber.ToString()];
			// Pages that weren't processed are skipped, and so are committed ones, so saved
			// results are never re-read.
			if (processor != null && isProcessed(sheet) && !sheet.Committed)
				keepSheet(pageNumber, processor.ReprocessImage(pageNumber));
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(this, "Clear all scanned documents?", "Clear Data and Start Over", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				clearDocuments();
		}

		private void clearDocuments()
		{
			imageViewer.Clear();
			gridSheet.Rows.Clear();
			// The files are deleted before documents is replaced, because this loop uses the old
			// Count. A file that can't be deleted is logged, and the rest are still tried.
			for (int i = 1; i <= documents.Count; i++)
			{
				try { File.Delete(pageFile(i)); }
				catch (Exception ex) { logError(ex, "Clear"); }
			}
			documents = new ListHelper();
			refreshDocumentList();
		}

		private void updateButtons()
		{
			btnScan.Enabled = processor != null;
			// Commit, Clear and Recapture All need at least one page.
			btnCommit.Enabled = documents.Count > 0;
			btnClear.Enabled = documents.Count > 0;
			btnRecaptureAll.Enabled = documents.Count > 0;
			btnRecaptureCurrent.Enabled = lstDocuments.SelectedItem != null;
		}

		#endregion

		#region Commit

		private void btnCommit_Click(object sender, EventArgs e)
		{
			string errorMessage;
			DataTable resultTable = Upload(documents, token, config, out errorMessage);
			// A non-empty errorMessage means the upload as a whole failed, so no sheet is marked
			// committed.
			if (errorMessage.Length > 0)
			{
				MessageHelper.Warning(errorMessage);
				return;
			}

			string failures = MarkCommitted(documents, resultTable);
			if (config.UseUploadLog)
				logCommit(resultTable);
			refreshDocumentList();
			// For example, "5 result(s) saved to DataDirector." followed by the refused students,
			// with a warning icon when any were refused.
			MessageBox.Show(this, string.Format("{0} result(s) saved to DataDirector.{1}", countSaved(resultTable),
				failures.Length > 0 ? "\n\nNot saved:\n" + failures : ""), "Commit Results", MessageBoxButtons.OK,
				failures.Length > 0 ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
		}

		/// <summary>
		/// Sends the approved, unsaved sheets through FormUploadResults, shown until it is done.
		/// </summary>
		public static DataTable Upload(ListHelper documents, Token token, Configuration.Configuration config, out string errorMessage)
		{
			using (FormUploadResults formUploadResults = new FormUploadResults(documents, token, config))
			{
				// Shown modeless, so this method can keep looping below.
				formUploadResults.Show();
				// The form's threads hand their updates to this thread, so it keeps pumping
				// messages until the upload and the last of those updates end.
				while (formUploadResults.InProgress)
				{
					Application.DoEvents();
					Thread.Sleep(20);
				}
				errorMessage = formUploadResults.ErrorMessage;
				return formUploadResults.ResultTable;
			}
		}

		/// <summary>
		/// Marks each approved, unsaved sheet that the server saved (result 1) as committed, and
		/// returns a line for each student it refused.
		/// </summary>
		public static string MarkCommitted(ListHelper documents, DataTable resultTable)
		{
			System.Text.StringBuilder failures = new System.Text.StringBuilder();
			foreach (DataRow row in resultTable.Rows)
			{
				string studentId = row["localstudentid"].ToString();
				string result = row["result"].ToString();
				if (result != "1")
				{
					failures.AppendFormat("{0}: {1}\n", studentId, ResultMessage(result));
					continue;
				}
				// Each accepted row marks only the first matching approved, unsaved sheet, so two
				// sheets with the same student id need two accepted rows.
				for (int i = 1; i <= documents.Count; i++)
				{
					AnswerSheet sheet = (AnswerSheet)documents[i.ToString()];
					if (sheet.Approved && !sheet.Committed && sheet.LocalStudentId == studentId)
					{
						sheet.Committed = true;
						documents[i.ToString()] = sheet;
						break;
					}
				}
			}
			return failures.ToString();
		}

		/// <summary>
		/// The server's result codes, as Exams.SetExamAnswers reads them.
		/// </summary>
		public static string ResultMessage(string result)
		{
			switch (result)
			{
				// Unknown codes fall through to the database text with the raw code; "7" gives
				// "Database Error: 7".
				case "1": return "Saved.";
				case "2": return "Failed to retrieve the system student ID for this student.";
				case "3": return "An exam record in DataDirector for this student already exists.";
				case "4": return "Incorrect exam Id or site Id.";
				default: return string.Format("Database Error: {0}", result);
			}
		}

		private static int countSaved(DataTable resultTable)
		{
			// Counts rows whose result is "1", the same test MarkCommitted applies.
			return resultTable.Rows.Count == 0 ? 0 : resultTable.Select("result = '1'").Length;
		}

		/// <summary>
		/// Refused sheets go to the upload log; the whole result to a commit log of its own.
		/// </summary>
		private void logCommit(DataTable resultTable)
		{
			try
			{
				// Each commit writes a new file named from the prefix plus the time to the second.
				string commitLog = Path.Combine(config.LogFileDirectory, ConfigurationSettings.AppSettings["CommitResultsLogFileNamePrefix"]
					+ DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss"));
				using (LogHelper upload = new LogHelper(Path.Combine(config.LogFileDirectory, ConfigurationSettings.AppSettings["UploadLogFileName"])))
				using (LogHelper commit = new LogHelper(commitLog))
				{
					foreach (DataRow row in resultTable.Rows)
					{
						ArrayList line = new ArrayList(new object[] { row["localstudentid"], ResultMessage(row["result"].ToString()) });
						commit.Add(line);
						// Every row goes to the commit log, but only refused rows go to the upload
						// log.
						if (row["result"].ToString() != "1")
							upload.Add(line);
					}
				}
			}
			catch (Exception ex)
			{
				logError(ex, "CommitLog");
			}
		}

		#endregion

		private void logError(Exception ex, string tag)
		{
			// Before a configuration exists there is nowhere to log to, so the error is dropped.
			if (config != null)
				new ErrorLog(config).Add(ex, tag);
		}
	}
}
