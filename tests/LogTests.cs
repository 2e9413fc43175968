/*
 * Checks the log writers against the files they leave on disk. LogHelper writes each ArrayList as
 * one row joined by its delimiter, a tab unless another is given. ErrorLog writes a caught
 * exception as a single tab-separated row in Error.log under the configuration's log folder.
 */
using System;
using System.Collections;
using System.IO;
using Dornedex.DataScanner.Core;
using Dornedex.DataScanner.Helper;
using Xunit;

namespace Tests
{
	public class LogTests
	{
		[Fact]
		public void LogHelperAppendsDelimitedRowsAndKeepsTheFile()
		{
			// The random folder in this path is never created by the test, so the first LogHelper
			// has to create the directory as well as the file.
			string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "log.txt");
			using (LogHelper log = new LogHelper(file))
				log.Add(new ArrayList { 1, "a", 2 });
			// Opening the same path again appends instead of truncating, so the file ends with the
			// tab-joined row followed by the comma-joined one.
			using (LogHelper log = new LogHelper(file, LogHelper.DELIMITER_COMMA))
				log.Add(new ArrayList { "b", "c" });

			Assert.Equal(new[] { "1\ta\t2", "b,c" }, File.ReadAllLines(file));
		}

		[Fact]
		public void ErrorLogWritesAThrownExceptionAsOneRow()
		{
			var config = Support.NewConfiguration();
			try { throw new InvalidOperationException("Marks not found."); }
			catch (Exception ex) { new ErrorLog(config).Add(ex, "Scan"); }

			string[] rows = File.ReadAllLines(Path.Combine(config.LogFileDirectory, "Error.log"));
			Assert.Single(rows);
			string[] columns = rows[0].Split('\t');
			// The first column must parse as a date and time, and the two-minute window allows for
			// slow runs without fixing an exact time.
			Assert.True(DateTime.Parse(columns[0]) > DateTime.Now.AddMinutes(-2));
			// Column 2 is the caller's label, column 3 is the exception's Source (the throwing
			// assembly, Tests here), column 4 is the message, and column 5 holds the stack trace,
			// which names this method.
			Assert.Equal(new[] { "Scan", "Tests", "Marks not found." }, new[] { columns[1], columns[2], columns[3] });
			Assert.Contains("ErrorLogWritesAThrownExceptionAsOneRow", columns[4]);
		}
	}
}
