using System;
using System.IO;
using System.Net;

namespace Dornedex.Utility
{
	/// <summary>
	/// Downloads a URL into memory, reporting progress after each block read.
	/// </summary>
	public class AsyncWebDownload
	{
		private const int BlockSize = 4096;

		public byte[] Download(string url, DownloadProgressHandler progress)
		{
			return Download(url, progress, null);
		}

		/// <summary>
		/// progress gets the bytes read so far and the total, or -1 as the total when the server
		/// sends no length.
		/// </summary>
		public byte[] Download(string url, DownloadProgressHandler progress, WebProxy webProxy)
		{
			WebRequest request = WebRequest.Create(url);
			if(webProxy != null)
				request.Proxy = webProxy;

			using(WebResponse response = request.GetResponse())
			using(Stream stream = response.GetResponseStream())
			using(MemoryStream content = new MemoryStream())
			{
				int totalBytes = response.ContentLength >= 0 ? (int)response.ContentLength : -1;
				byte[] buffer = new byte[BlockSize];
				int read;

				while((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					content.Write(buffer, 0, read);
					if(progress != null)
						progress((int)content.Length, totalBytes);
				}
				return content.ToArray();
			}
		}
	}
}
