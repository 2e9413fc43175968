using System.Collections;
using System.IO;
using Dornedex.DataScanner.Helper;
using Xunit;

namespace Tests
{
	public class LogTests
	{
		[Fact]
		public void LogHelperAppendsDelimitedRowsAndKeepsTheFile()
		{
			string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "log.txt");
			using (LogHelper log = new LogHelper(file))
				log.Add(new ArrayList { 1, "a", 2 });
			using (LogHelper log = new LogHelper(file, LogHelper.DELIMITER_COMMA))
				log.Add(new ArrayList { "b", "c" });

			Assert.Equal(new[] { "1\ta\t2", "b,c" }, File.ReadAllLines(file));
		}
	}
}
