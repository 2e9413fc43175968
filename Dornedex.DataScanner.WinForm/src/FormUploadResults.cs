/*
 * Shows a small topmost dialog while answer sheets are uploaded on a background thread, with a
 * second thread refreshing the progress bar from the first thread's counter. Loading the form
 * starts both threads. The upload thread picks the approved, not yet committed sheets from the
 * document list and sends them to the exams service in one call. It stores the returned table, or
 * an empty table and an error message on failure. InProgress turns false once both threads end,
 * and ResultTable and ErrorMessage then hold the outcome.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Xml.Xsl;
using System.Threading;
using System.Text.RegularExpressions;

using Dornedex.DataScanner.Core;
using Dornedex.DataScanner.Helper;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.WebService;
using Dornedex.DataScanner.Configuration;

namespace Dornedex.DataScanner.WinForm
{
	public class FormUploadResults : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPercentCompleted;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label lblProcessed;
		private ListHelper documents = null;
		private Token token = null;
		private Configuration.Configuration config = null;
		/// <summary>
		/// Number of sheets picked for upload; set back to 0 when the upload fails.
		/// </summary>
		private int cntSucceeded;
		/// <summary>
		/// Written by the upload thread and read by the UI thread as the progress bar value; it
		/// counts every document examined, so it ends at documents.Count.
		/// </summary>
		private int cntProcessed;
		private Exams exam;
		private Thread uploadThread;
		private Thread uiThread;
		private DataTable resultTable;
		private string errorMessage;

		private System.ComponentModel.Container components = null;

		public FormUploadResults(ListHelper documents, Token token, Configuration.Configuration config)
		{
			InitializeComponent();
			this.documents = documents;
			this.token = token;
			this.config = config;
			this.exam = new Exams(token, config);
			errorMessage = string.Empty;
		}

		public bool InProgress
		{
			// False before the upload thread has been created as well as after it and the
			// thread that shows its progress end.
			get { return ((uploadThread != null) ? uploadThread.IsAlive || uiThread.IsAlive : false); }
		}

		public DataTable ResultTable
		{
			get { return resultTable; }
		}

		public string ErrorMessage
		{
			get { return errorMessage; }
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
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
			this.lblPercentCompleted = new System.Windows.Forms.Label();
			this.lblProcessed = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// lblPercentCompleted
			// 
			this.lblPercentCompleted.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPercentCompleted.Location = new System.Drawing.Point(360, 26);
			this.lblPercentCompleted.Name = "lblPercentCompleted";
			this.lblPercentCompleted.Size = new System.Drawing.Size(40, 16);
			this.lblPercentCompleted.TabIndex = 8;
			this.lblPercentCompleted.Text = "0 %";
			// 
			// lblProcessed
			// 
			this.lblProcessed.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProcessed.Location = new System.Drawing.Point(24, 48);
			this.lblProcessed.Name = "lblProcessed";
			this.lblProcessed.Size = new System.Drawing.Size(288, 20);
			this.lblProcessed.TabIndex = 7;
			this.lblProcessed.Text = "label1";
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(24, 24);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(328, 20);
			this.progressBar.TabIndex = 6;
			// 
			// FormUploadResults
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 16);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(404, 80);
			this.ControlBox = false;
			this.Controls.Add(this.lblPercentCompleted);
			this.Controls.Add(this.lblProcessed);
			this.Controls.Add(this.progressBar);
			this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormUploadResults";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Message";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.FormUploadResults_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FormUploadResults_Load(object sender, System.EventArgs e)
		{
			lblProcessed.Text = "";
			lblPercentCompleted.Text = "";
			progressBar.Minimum = 0;
			// With Maximum equal to documents.Count, the bar is full once every document has been
			// examined; with no documents, Minimum and Maximum are both 0.
			progressBar.Maximum = documents.Count;
			progressBar.Value = 0;
			// The upload thread is created first so that updateUI's loop finds it and is alive to
			// poll.
			uploadThread = new Thread(new ThreadStart(uploadAllRecords));
			uploadThread.Priority = ThreadPriority.Highest;
			uploadThread.Start();
			uiThread = new Thread(new ThreadStart(updateUI));
			uiThread.Priority = ThreadPriority.Highest;
			uiThread.Start();
		}

		private void updateUI()
		{
			// The controls are changed on the form's own thread, which the caller keeps pumping.
			// BeginInvoke posts there even while the form is still loading, when Invoke may run
			// the call in place; EndInvoke waits for it.
			this.EndInvoke(this.BeginInvoke(new MethodInvoker(delegate { this.Text = "Please wait ..."; })));
			// The loop stops when the upload thread ends, on success or after an exception.
			while ((uploadThread != null) && (uploadThread.IsAlive))
			{
				this.EndInvoke(this.BeginInvoke(new MethodInvoker(delegate
				{
					progressBar.Value = cntProcessed;
					lblProcessed.Text = "Saving results to DataDirector.";
				})));
				// Polls about every 20 ms.
				Thread.Sleep(20);
			}
		}

		private void uploadAllRecords()
		{
			errorMessage = string.Empty;
			ArrayList answerSheets = new ArrayList();
			// Documents are looked up by 1-based string keys, so three documents give "1", "2" and
			// "3".
			for (int i=1; i <= documents.Count; i++)
			{
				AnswerSheet answerSheet = (AnswerSheet)documents[i.ToString()];
				if ((answerSheet.Approved) && !answerSheet.Committed)
				{
					answerSheets.Add(answerSheet);
					cntSucceeded++;
				}
				cntProcessed++;
			}
			
			try
			{
				// With nothing selected the service is not called, and an empty table is the
				// result.
				if(answerSheets.Count > 0)
				{
					resultTable = exam.SetStudentResponses(token.ExamId, answerSheets);
				}
				else
				{
					resultTable = new DataTable();
				}
			}
			catch (System.Net.WebException webEx) 
			{
					 resultTable = new DataTable();
					 cntSucceeded = 0;
					 // The form is hidden on its own thread before the error message is set.
					 this.EndInvoke(this.BeginInvoke(new MethodInvoker(this.Hide)));
					 // A message containing "timed-out" gets extra advice about the connection
					 // timeout setting.
					 if (System.Text.RegularExpressions.Regex.IsMatch(webEx.Message, "timed-out")) 
					 {
						 errorMessage = string.Format("{0}\n\nTry increasing the Internet Connection Timeout setting in Configuration.\n\nThen, commit the results again.", webEx.Message);
						 logError(webEx, "WebException");
					 }
					 else
					 {
						 errorMessage = webEx.Message;
						 logError(webEx, "WebException");
					 }
				}
			catch (Exception ex) {
				resultTable = new DataTable();
				cntSucceeded = 0;
				this.EndInvoke(this.BeginInvoke(new MethodInvoker(this.Hide)));
				errorMessage = ex.Message;
				logError(ex, "UploadAllRecords Exception");
			}
		}

		/// <summary>
		/// Builds a new ErrorLog from the stored configuration on each call.
		/// </summary>
		private void logError(Exception ex, string tag)
		{
			ErrorLog log = new ErrorLog(config);
			log.Add(ex, tag);
		}

	}
}
