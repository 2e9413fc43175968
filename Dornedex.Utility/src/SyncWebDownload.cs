using System;
using System.Net;
using System.IO;

namespace Dornedex.Utility
{
	/// <summary>
	/// Class for getting the file synchronously from an url.
	/// </summary>
	public class SyncWebDownload : IDisposable
	{
		string filePath;
		string url;
		WebProxy webProxy;
        string header;

		string errorMessage;

        /// <summary>
        /// Path to the destination file.
        /// </summary>        
		public string DestinationPath
		{
			set
			{
				filePath = value;
			}        
		}

        /// <summary>
        /// URL of the source file.
        /// </summary>        
		public string SourceUrl
		{
			set
			{
				url = value;
			}        
		}

        /// <summary>
        /// Source file web proxy.
        /// </summary>        
        public WebProxy WebProxy
		{
			set
			{
				webProxy = value;
			}        
		}        

        /// <summary>
        /// Source file web header.
        /// </summary>        
		public string Header
		{
			set
			{
				header = value;
			}        
		}

        /// <summary>
        /// Error Massage returned from inner functions and methods of the class.
        /// </summary>        
		public string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
		}

        /// <summary>
        /// URL Connecting Timeout (Default is 30 seconds).
        /// </summary>
        public int ConnectionTimeout
        {
            set
            {
                connectionTimeout = value;
            }
        }
        
		/// <summary>
		/// Gets the file synchronously from an url to a destination path.
		/// </summary>
		/// <returns></returns>
		public Boolean GetFile()
		{			
			// Only an empty string is rejected here; a null path or URL passes and fails inside
			// download, where the exception text becomes ErrorMessage.
			if (filePath == String.Empty)
			{
				errorMessage = "Destination file path is empty.";
				return false;
			}
			
			if (url == String.Empty)
			{
				errorMessage = "URL of the source file is empty.";
				return false;
			}											
		
			return download();		
		}

		/// <summary>
		/// Main download method.
		/// </summary>
		/// <returns>True if the the download is successful and false if not.</returns>
		bool download()
		{
			try
			{			
				// Request the file and get response stream.
				WebRequest webRequest = WebRequest.Create(url);

				if (webProxy != null)
					webRequest.Proxy = webProxy;

				// Headers.Add(string) expects the "name:value" form; anything else throws and ends
				// up in ErrorMessage.
				if (header != null)
					webRequest.Headers.Add(header);
                
                // The value is in milliseconds, so the default 30000 is 30 seconds.
                webRequest.Timeout = connectionTimeout;

				WebResponse uriResponse = webRequest.GetResponse();
				
				// Create binary reader to read file content as bytes.
				byte[] content = new byte[0];
				byte[] buffer = new byte[0];

				using (BinaryReader binaryReader = new BinaryReader(uriResponse.GetResponseStream())) 
				{
					// ReadBytes returns fewer than 1024 bytes only at the end of the stream, and
					// an empty array ends the loop; 2500 bytes arrive as 1024, 1024 and 452.
					while ((buffer = binaryReader.ReadBytes(1024)).Length > 0) 
					{               
						// Add new block to content
						byte[] tempContent = new byte[content.Length + buffer.Length];
						Array.Copy(content, tempContent, content.Length);
						Array.Copy(buffer, 0, tempContent, content.Length, buffer.Length);

						content = tempContent;
					}
				}
				// The response is closed once read, before the file is written, so a failure
				// below does not keep the connection.
				uriResponse.Close();
			
				// FileMode.Create replaces any existing file at this path.
				using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
				using (BinaryWriter wr = new BinaryWriter(fileStream))
				{
					// Write bytes to binary writer
					for (int i = 0; i < content.Length; i++)
					{
						wr.Write(content[i]);
					}
				}
			
				webRequest = null;
			
				return File.Exists(filePath);
			}
			catch (Exception ex)
			{
				// Any failure returns false; the message stays until another failure replaces it.
				errorMessage = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Disposed Flag
		/// </summary>
		bool isDisposed = false;

        /// <summary>
        /// Connection Timeout in milliseconds
        /// </summary>
        int connectionTimeout = 30000;

		/// <summary>
		/// Disposes of this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
        /// Dispose Managed and Unmanaged objects if not already done.
		/// </summary>
		/// <param name="disposing">Indicates whether a managed and unmanaged objects should
		/// be released.</param>
		protected virtual void Dispose(Boolean disposing)
		{
			if (!isDisposed)
			{
				if (disposing)
				{				
					errorMessage = null;
					webProxy = null;
				}
			}

			// Later Dispose calls skip the clearing above.
			isDisposed = true;
		}
	}
}
