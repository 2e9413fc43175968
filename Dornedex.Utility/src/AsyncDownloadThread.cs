using System;
using System.Net;

namespace Dornedex.Utility
{
	/// <summary>
	/// Async web download thread
	/// </summary>
	public class AsyncDownloadThread
	{
		#region Events
		/// <summary>
		/// Download Complete Event
		/// </summary>
		public event DownloadCompleteHandler CompleteCallback;

		/// <summary>
		/// Download Progress Event
		/// </summary>
		public event DownloadProgressHandler ProgressCallback;
		#endregion Events

		#region Properties

		/// <summary>
		/// Specify an URL whose file will be downloaded
		/// </summary>
		public string DownloadUrl
		{
			set
			{
				this.downloadUrl = value;
			}
			get
			{
				return this.downloadUrl;
			}
		}

		/// <summary>
		/// Specify proxy server for firewall certification
		/// </summary>
		public WebProxy WebProxy
		{
			// Write-only: the proxy is read back only by Download.
			set
			{
				this.webProxy = value;
			}
		}
		#endregion Properties

		#region methods

		/// <summary>
		/// Method running in the thread and download the web file
		/// </summary>
		public void Download()
		{
			// Download does nothing, and raises no callback, unless a completion handler is
			// attached and the URL is not empty.
			if((this.CompleteCallback != null) && (downloadUrl != string.Empty))
			{
				AsyncWebDownload myDownload = new AsyncWebDownload();
				byte[] dataDownloaded;

				// The proxy overload is used only when a proxy has been assigned; otherwise the
				// download runs without one.
				if(this.webProxy != null)
					dataDownloaded = myDownload.Download(downloadUrl, this.ProgressCallback, this.webProxy);
				else
					dataDownloaded = myDownload.Download(downloadUrl, this.ProgressCallback);

				//Invoke FileDownloadSucceedExternalCallback Method
				this.CompleteCallback(dataDownloaded);
			}
		}

		#endregion methods

		#region member variables

		/// <summary>
		/// Starts empty so that calling Download before setting a URL is a no-op.
		/// </summary>
		private string downloadUrl = "";

		/// <summary>
		/// proxy server
		/// </summary>
		private WebProxy webProxy;

		#endregion member variables
	}

	/// <summary>
	/// Called with the downloaded data when the download is complete
	/// </summary>
	public delegate void DownloadCompleteHandler(byte[] dataDownloaded);

	/// <summary>
	/// Called while downloading to report the progress
	/// </summary>
	public delegate void DownloadProgressHandler(int bytesRead, int totalBytes);
}
