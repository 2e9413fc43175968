namespace Dornedex.DataScanner.Core
{
	using System;
	using System.Collections;

	using Dornedex.DataScanner.Helper;
	using Dornedex.DataScanner.Configuration;

	/// <summary>
	/// The class for storing error logs.
	/// </summary>
	public class ErrorLog
	{
		private Dornedex.DataScanner.Configuration.Configuration config;

		/// <summary>
		/// Initializes instance of ErrorLog class.
		/// </summary>
		public ErrorLog(Dornedex.DataScanner.Configuration.Configuration config)
		{
			this.config = config;
		}

		/// <summary>
		/// Adds error entry into the log file.
		/// </summary>
		/// <param name="ex">The exception thrown.</param>
		public void Add(Exception ex, string tag)
		{
			// Logging must never raise into the caller, so every failure here is swallowed.
			try
			{
				// The path is the configured log directory joined with the ErrorLogFileName app
				// setting. If that setting is absent, the path ends in a backslash.
				string filePath = string.Format("{0}\\{1}",
						this.config.LogFileDirectory,
						System.Configuration.ConfigurationSettings.AppSettings["ErrorLogFileName"]);

				using (LogHelper log = new LogHelper(filePath))
				{
					ArrayList row = new ArrayList();
					// One row holds five columns in a fixed order: time, tag, source, message and
					// stack trace.
					row.Add(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
					row.Add(tag);
					row.Add(ex.Source);
					row.Add(ex.Message);
					row.Add(ex.StackTrace);
					
					log.Add(row);
				}
			}
			catch
			{
			}
		}
	}
}
