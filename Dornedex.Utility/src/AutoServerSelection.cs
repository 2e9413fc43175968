using System;
using System.IO;
using System.Net;

namespace Dornedex.Utility
{
	/// <summary>
	/// Finds the server cluster of a site in the client-cluster map, a text file with one
	/// "site=cluster id" line per site.
	/// </summary>
	public sealed class AutoServerSelection
	{
		private AutoServerSelection()
		{
		}

		/// <summary>
		/// Downloads the map from mapUrl into mapPath and returns the cluster id for siteName
		/// (case-insensitive), or an empty string when the site is not listed or no map can be had.
		/// </summary>
		public static string GetServerAddress(string mapUrl, string mapPath, string siteName, WebProxy webProxy)
		{
			try
			{
				using(SyncWebDownload download = new SyncWebDownload())
				{
					download.SourceUrl = mapUrl;
					download.DestinationPath = mapPath;
					download.WebProxy = webProxy;
					if(!download.GetFile())
						return string.Empty;
				}

				foreach(string line in File.ReadAllLines(mapPath))
				{
					int separator = line.IndexOf('=');
					if(separator > 0
						&& string.Compare(line.Substring(0, separator).Trim(), siteName, true) == 0)
						return line.Substring(separator + 1).Trim();
				}
			}
			catch
			{
			}
			return string.Empty;
		}
	}
}
