using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Net;

namespace Dornedex.Utility
{
	/// <summary>
	/// Summary description for AsyncWebDownloadForm.
	/// </summary>
	public class AsyncWebDownloadForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label lblBytesDownloaded;
		private System.Windows.Forms.Label lblPercentCompleted;
		private System.ComponentModel.Container components = null;

		private Button btnCancel;

		//thread calling download logic
		private Thread downloadThread;

		//specified destination path
		private string filePath;

		//required url file
		private string url;

		//proxy server
		private WebProxy webProxy;
		#region Constructors

		/// <summary>
		/// 自定义的构造函数
		/// </summary>
		public AsyncWebDownloadForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Sets the destination path of the downloaded file.
		/// </summary>
		/// <value>Specify the relative path of the destination file</value>
		public string DestinationPath
		{
			set
			{
				this.filePath = value;
			}
		}

		/// <summary>
		/// Sets the source URL of the download file.
		/// </summary>
		/// <value>Specify the source URL of the file</value>
		public string SourceUrl
		{
			set
			{
				this.url = value;
			}
		}

		/// <summary>
		/// Specify proxy server for firewall certification
		/// </summary>
		public WebProxy WebProxy
		{
			set
			{
				this.webProxy = value;
			}
		}

		/// <summary>
		/// Get whether the thread is alive
		/// </summary>
		public bool IsAlive
		{
			get
			{
				return this.downloadThread.IsAlive;
			}
		}
		#endregion Properties

		#region Override Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion Override Methods

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AsyncWebDownloadForm));
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.lblBytesDownloaded = new System.Windows.Forms.Label();
			this.lblPercentCompleted = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(24, 24);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(328, 20);
			this.progressBar.TabIndex = 0;
			// 
			// lblBytesDownloaded
			// 
			this.lblBytesDownloaded.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblBytesDownloaded.Location = new System.Drawing.Point(24, 48);
			this.lblBytesDownloaded.Name = "lblBytesDownloaded";
			this.lblBytesDownloaded.Size = new System.Drawing.Size(288, 20);
			this.lblBytesDownloaded.TabIndex = 4;
			this.lblBytesDownloaded.Text = "label1";
			// 
			// lblPercentCompleted
			// 
			this.lblPercentCompleted.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPercentCompleted.Location = new System.Drawing.Point(360, 24);
			this.lblPercentCompleted.Name = "lblPercentCompleted";
			this.lblPercentCompleted.Size = new System.Drawing.Size(40, 16);
			this.lblPercentCompleted.TabIndex = 5;
			this.lblPercentCompleted.Text = "0 %";
			// 
			// btnCancel
			// 
			this.btnCancel.Enabled = false;
			this.btnCancel.Location = new System.Drawing.Point(328, 56);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Visible = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// AsyncWebDownloadForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(404, 80);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblPercentCompleted);
			this.Controls.Add(this.lblBytesDownloaded);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AsyncWebDownloadForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Download";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AsyncWebDownloadForm_Closing);
			this.Load += new System.EventHandler(this.AsyncWebDownloadForm_Load);
			this.ResumeLayout(false);
		}
		#endregion Windows Form Designer generated code

		#region Appending Methods

		/// <summary>
		/// In the downloading, change the progress. This method continue invokes by downloaded thread while downloading the file.
		/// </summary>
		/// <param name="bytesSoFar">the number of bytes which has been downloaded</param>
		/// <param name="totalBytes">the number of bytes of the file</param>
		private void downloadProgressCallback(int bytesSoFar, int totalBytes)
		{
			try
			{
				if(totalBytes != -1)
				{
					this.progressBar.Minimum = 0;
					this.progressBar.Maximum = totalBytes;
					this.progressBar.Value = bytesSoFar;

					lblPercentCompleted.Text = (Math.Ceiling(((double)bytesSoFar / totalBytes) * 100)).ToString() + " %";
					lblBytesDownloaded.Text = string.Format("Received: {0:S} of {1:S}", unitConvert(bytesSoFar), unitConvert(totalBytes));
				}
				else
				{
					this.progressBar.Visible = false;

					lblBytesDownloaded.Text = string.Format("Received: {0:S} of unknown file size", unitConvert(bytesSoFar));
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, this.ToString());
			}
		}

		/// <summary>
		/// 将获得的数据写入到指定目录。在下载成功后调用此方法
		/// </summary>
		/// <param name="dataDownloaded">下载的数据</param>
		private void downloadCompleteCallback(byte[] dataDownloaded)
		{
			try
			{
				if(!this.progressBar.Visible)
				{
					this.progressBar.Visible = true;
					this.progressBar.Minimum = 0;
					this.progressBar.Value = this.progressBar.Maximum = 1;
				}

				using(FileStream stream = new FileStream(this.filePath, FileMode.Create))
				using(BinaryWriter writer = new BinaryWriter(stream))
				{
					for(int i = 0; i < dataDownloaded.Length; i++)
						writer.Write(dataDownloaded[i]);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, this.ToString());
			}
			finally
			{
				//close the progress window
				this.Hide();
				Close();
			}
		}

		#endregion Appending Methods

		#region Event Handlers

		/// <summary>
		/// Download the file while loading the form
		/// </summary>
		/// <param name="sender">event source</param>
		/// <param name="e">event args</param>
		private void AsyncWebDownloadForm_Load(object sender, System.EventArgs e)
		{
			lblBytesDownloaded.Text = "";
			lblPercentCompleted.Text = "";
			this.progressBar.Minimum = 0;
			this.progressBar.Maximum = 0;
			this.progressBar.Value = 0;

			AsyncDownloadThread download = new AsyncDownloadThread();
			download.DownloadUrl = this.url;
			download.WebProxy = this.webProxy;
			// The download thread hands each callback to the form's own thread and waits for it:
			// the controls may only be used on the thread that made them. BeginInvoke posts there
			// even while the form is still loading, when Invoke may run the call in place.
			download.CompleteCallback += delegate(byte[] data) { this.EndInvoke(this.BeginInvoke(new Dornedex.Utility.DownloadCompleteHandler(this.downloadCompleteCallback), new object[] { data })); };
			download.ProgressCallback += delegate(int bytesSoFar, int totalBytes) { this.EndInvoke(this.BeginInvoke(new Dornedex.Utility.DownloadProgressHandler(this.downloadProgressCallback), new object[] { bytesSoFar, totalBytes })); };
			downloadThread = new Thread(new ThreadStart(download.Download));
			downloadThread.Start();
		}

		/// <summary>
		/// Cancel the downloading
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">event args</param>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// prohibit exit by clicking "Close" button while the download shows; the form closes
		/// itself once it is hidden or the download is cancelled
		/// </summary>
		/// <param name="sender">event source</param>
		/// <param name="e">event args</param>
		private void AsyncWebDownloadForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = this.Visible && this.downloadThread != null;
		}

  /// <summary>
  /// cancel downloading the file
  /// </summary>
  private void cancel()
  {
   if(this.downloadThread != null && this.downloadThread.IsAlive)
    this.downloadThread.Abort();

   this.downloadThread = null;

   this.Close();
  }
		#endregion Event Handlers

		#region Utilities

		/// <summary>
		/// Convert File bytes to appopriate unit display(kb/mb/gb)
		/// </summary>
		/// <param name="bytes">file bytes</param>
		/// <returns>unit name even bytes, kb, mb or gb</returns>
		private string unitConvert(int bytes)
		{
			double GB = 1024 * 1024 * 1024;
			double MB = 1024 * 1024;
			double KB = 1024;

			if(bytes >= GB)
				return (Convert.ToString(Math.Round((bytes / GB),1)) + " GB");
			else if(bytes >= MB)
				return (Convert.ToString(Math.Round((bytes / MB),1)) + " MB");
			else if(bytes >= KB)
				return (Convert.ToString(Math.Ceiling(bytes / KB)) + " KB");
			else
				return (bytes.ToString() +" bytes");
		}

		#endregion Utilities

	}
}
