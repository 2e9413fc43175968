/*
 * Drives the scanning client end to end against the local server from ServerFixture: listing
 * exams, loading exam 7's template and zones, reading drawn answer sheets, judging approval and
 * uploading results. The helpers loadExam7 and process keep the order of calls the main window
 * needs. They set the thresholds, log in, set ExamId on the token and load the exam. They then
 * save a page image under the name the processor reads and collect the sheet it reports through
 * ProgressCallBack.
 */
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Dornedex.Core.Type;
using Dornedex.DataScanner.Core;
using Dornedex.DataScanner.Helper;
using Dornedex.DataScanner.ImageProcessing;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.WebService;
using Dornedex.DataScanner.WinForm;
using Xunit;

namespace Tests
{
	/// <summary>
	/// All tests here share one server and port, but each builds its own configuration with a fresh
	/// data folder, so no test sees another test's files.
	/// </summary>
	public class ScanTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture server;
		public ScanTests(ServerFixture server) { this.server = server; }

		ImageProcessor loadExam7(out Dornedex.DataScanner.Configuration.Configuration config, out Token token)
		{
			config = server.NewClient();
			// The marked threshold of 40 and unmarked threshold of 20 are set before the exam is
			// loaded, and a null error string is the only success signal checked.
			config.MarkedThreshold = 40;
			config.UnmarkedThreshold = 20;
			token = server.LogIn(config);
			// The exam reaches LoadExam only through the token, so ExamId must be set before the
			// call.
			token.ExamId = 7;
			string error;
			ImageProcessor processor = FormMain.LoadExam(config, token, out error);
			Assert.Null(error);
			return processor;
		}

		/// <summary>Puts the page where the scanner leaves page n, and reads it as the main window does.</summary>
		static AnswerSheet process(ImageProcessor processor, Dornedex.DataScanner.Configuration.Configuration config, Bitmap page, int n)
		{
			// The file name ties the image to page n.
			page.Save(Path.Combine(config.DataPath, n + "_page.tif"), ImageFormat.Png);
			AnswerSheet result = new AnswerSheet();
			// The handler keeps the last sheet reported, so an empty AnswerSheet comes back if
			// none is reported. Each call adds a further handler to the same processor.
			processor.ProgressCallBack += (p, sheet) => result = sheet;
			processor.ProcessImage(n);
			return result;
		}

		[Fact]
		public void LoginListsTheSiteExams()
		{
			var config = server.NewClient();
			Token token = server.LogIn(config);
			// Exams come back in server order as ListItem entries: the text is the exam name and
			// Value is the exam id, which is 7 for the first.
			ArrayList exams = FormMain.GetExams(config, token);
			Assert.Equal(new[] { "Math Quiz 1", "Reading Check" }, new[] { exams[0].ToString(), exams[1].ToString() });
			Assert.Equal(7, ((ListItem)exams[0]).Value);
		}

		[Fact]
		public void ExamLoadsItsTemplateAndZones()
		{
			Dornedex.DataScanner.Configuration.Configuration config;
			Token token;
			// Loading the exam also sets the paper size on the configuration and writes the
			// template image into the data folder, as the next two checks show.
			Assert.NotNull(loadExam7(out config, out token));
			Assert.Equal(Paper.PaperFormat.Letter, config.PaperSize);
			Assert.True(File.Exists(Path.Combine(config.DataPath, "ExamTemplate.png")));
		}

		[Fact]
		public void PrintedSheetReadsItsIdsAndAnswers()
		{
			Dornedex.DataScanner.Configuration.Configuration config;
			Token token;
			ImageProcessor processor = loadExam7(out config, out token);
			// Fed slightly shifted and skewed, as a scanner does.
			Bitmap scan = new Bitmap(2550, 3300);
			// Draw renders exam 7 filled in for teacher 123, period 2, version A and student 1001.
			// An empty answer leaves a question unmarked, and ABCD marks four bubbles.
			using (Bitmap printed = server.Server.Draw(7, "123", "2", "A", "1001", "A//C/ABCD/A/B/T/F/C/42".Split('/')))
			using (Graphics g = Graphics.FromImage(scan))
			{
				g.Clear(Color.White);
				// A shift of 12 pixels right and 8 up plus a 0.3 degree turn means the reader must
				// locate the registration marks instead of assuming where the page sits.
				g.TranslateTransform(12, -8);
				g.RotateTransform(0.3f);
				g.DrawImage(printed, 0, 0, 2550, 3300);
			}

			AnswerSheet sheet = process(processor, config, scan, 1);

			Assert.Equal("123", sheet.TeacherId);
			Assert.Equal("1001", sheet.LocalStudentId);
			Assert.Equal("2", sheet.Period);
			Assert.Equal("A", sheet.Version);
			// The expected answers show how the reader encodes them: a blank question reads as a
			// single space, several marks are joined by commas, and the T/F and numeric zones give
			// their label text.
			Assert.Equal(new[] { "A", " ", "C", "A,B,C,D", "A", "B", "T", "F", "C", "42" }, sheet.Answers);
			// A second pass over page 1 must give the same answers as the first.
			Assert.Equal(sheet.Answers, processor.ReprocessImage(1).Answers);
		}

		[Fact]
		public void SheetWithoutMarksComesBackUnprocessed()
		{
			Dornedex.DataScanner.Configuration.Configuration config;
			Token token;
			ImageProcessor processor = loadExam7(out config, out token);
			Bitmap blank = new Bitmap(2550, 3300);
			using (Graphics g = Graphics.FromImage(blank)) g.Clear(Color.White);

			AnswerSheet sheet = process(processor, config, blank, 2);

			// Without registration marks nothing is read, so the fields stay as empty strings,
			// unlike the single space that a readable but unmarked question gives.
			Assert.Equal("", sheet.LocalStudentId);
			Assert.All(sheet.Answers, a => Assert.Equal("", a));
		}

		[Fact]
		public void ApprovalNeedsBothIdsAndOneMarkEachUnlessAllowed()
		{
			// IsApproved needs both ids present and free of spaces and exactly one mark per
			// answer. ApproveBlankResult relaxes the blank-answer rule and ApproveMultiResult the
			// several-marks rule.
			var config = Support.NewConfiguration();
			AnswerSheet sheet = new AnswerSheet { TeacherId = "123", LocalStudentId = "1001", Answers = new[] { "A", "B" } };
			Assert.True(FormMain.IsApproved(sheet, config));
			sheet.LocalStudentId = "10 1";
			Assert.False(FormMain.IsApproved(sheet, config));
			sheet.LocalStudentId = "1001";
			sheet.TeacherId = "";
			Assert.False(FormMain.IsApproved(sheet, config));
			sheet.TeacherId = "123";

			sheet.Answers = new[] { "A", " " };
			Assert.False(FormMain.IsApproved(sheet, config));
			config.ApproveBlankResult = true;
			Assert.True(FormMain.IsApproved(sheet, config));

			sheet.Answers = new[] { "A,B", "C" };
			Assert.False(FormMain.IsApproved(sheet, config));
			config.ApproveMultiResult = true;
			Assert.True(FormMain.IsApproved(sheet, config));
		}

		/// <summary>
		/// Keys are 1-based position strings, so documents["1"] later picks the first sheet passed.
		/// </summary>
		static ListHelper sheets(params AnswerSheet[] documents)
		{
			ListHelper list = new ListHelper();
			for (int i = 0; i < documents.Length; i++)
				list.Add((i + 1).ToString(), documents[i]);
			return list;
		}

		static AnswerSheet sheet(string student, bool approved, bool committed)
		{
			// Every sheet is for exam 7, teacher 123, period 1 and version A with the same ten
			// answers. Only the student and the two flags vary.
			return new AnswerSheet { Approved = approved, Committed = committed, ExamId = "7", Period = "1", TeacherId = "123",
				Version = "A", LocalStudentId = student, Answers = new[] { "A", "B", "C", "D", "A", "B", "T", "F", "C", "42" } };
		}

		[Fact]
		public void CommitSendsApprovedUnsavedSheetsAndMarksThemSaved()
		{
			var config = server.NewClient();
			Token token = server.LogIn(config);
			token.ExamId = 7;
			// Only the first and fourth sheets are approved and not yet committed, and the fourth
			// names student 9998, whom the server cannot map to a system id.
			ListHelper documents = sheets(sheet("1002", true, false), sheet("1003", true, true), sheet("1004", false, false), sheet("9998", true, false));

			string error;
			DataTable result = FormMain.Upload(documents, token, config, out error);
			Assert.Equal("", error);

			// The two rows match the two sheets sent, so the committed and the unapproved sheets
			// were skipped.
			Assert.Equal(2, result.Rows.Count);
			// MarkCommitted sets Committed from the result rows and returns the refusals as text
			// in the form id: message.
			string failures = FormMain.MarkCommitted(documents, result);
			Assert.True(((AnswerSheet)documents["1"]).Committed);
			Assert.False(((AnswerSheet)documents["3"]).Committed);
			Assert.Contains("9998: Failed to retrieve the system student ID", failures);
		}

		[Fact]
		public void UploadThreadCountsSuccessesAndLogsRefusedSheets()
		{
			var config = server.NewClient();
			Token token = server.LogIn(config);
			string logFile = Path.Combine(config.LogFileDirectory, "upload.log");
			int succeeded = 0;
			using (var log = new LogHelper(logFile))
			using (var exams = new Exams(token, config))
			{
				// The three sheets are one the server accepts, one with an unknown student and one
				// that is not approved.
				var upload = new UploadResultThread(sheets(sheet("1001", true, false), sheet("9999", true, false), sheet("1002", false, false)), exams, log, 7, false);
				upload.ProgressCallback += (ok, done, total) => succeeded = ok;
				upload.Start();
			}
			// These checks run after the using block, so by then the upload has reported its count
			// and the log has been disposed.
			Assert.Equal(1, succeeded);
			// Only the refused sheet is logged, as its student id and the server's message joined
			// by a tab. The unapproved sheet leaves no row.
			Assert.Equal(new[] { "9999\tFailed to retrieve the system student ID for this student." }, File.ReadAllLines(logFile));
		}
	}
}
