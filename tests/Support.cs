using System;
using System.IO;
using Dornedex.DataScanner.Configuration;

namespace Tests
{
	/// <summary>Fresh folders and settings for a test.</summary>
	static class Support
	{
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ds-tests", Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>A Configuration whose data folder is a new temporary folder.</summary>
		public static Configuration NewConfiguration()
		{
			Configuration config = new Configuration();
			config.DataPath = NewFolder();
			config.LogFileDirectory = Path.Combine(config.DataPath, "Logs");
			return config;
		}
	}
}
