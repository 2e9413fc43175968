/*
 * Calls each web service client class against the local server from ServerFixture. It checks both
 * the values returned and the rows the server writes to its output folder. Covered are login
 * results, the scan zones of exam 7, saving answers for exam 8, client registration, and each
 * exam's question count and layout.
 */
using System.IO;
using Dornedex.Core.Diagnostics;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.WebService;
using Xunit;

namespace Tests
{
	public class WebServiceTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture server;
		public WebServiceTests(ServerFixture server) { this.server = server; }

		[Fact]
		public void LoginAcceptsTheRightPasswordOnly()
		{
			var config = server.NewClient();
			using (var good = new Authentication(new Token { UserName = "teacher", Password = "secret" }, config))
				Assert.Equal(1, good.Login());
			using (var wrong = new Authentication(new Token { UserName = "teacher", Password = "guess" }, config))
				Assert.Equal(0, wrong.Login());
		}

		[Fact]
		public void ScanZonesComeFromTheServerItems()
		{
			var config = server.NewClient();
			Token token = server.LogIn(config);
			using (var exams = new Exams(token, config))
			{
				// GetExamZone returns the ten answer zones of exam 7. Their labels, read order and
				// bubble type vary per zone, and the last zone is a block of length 2.
				ScanZone[] answers = exams.GetScanZone(7, "GetExamZone");
				Assert.Equal(10, answers.Length);
				Assert.Equal("ABCD", new string(answers[0].Label));
				Assert.Equal(ScanZone.enumReadOrder.Vertical, answers[0].ReadOrder);
				Assert.Equal(ScanZone.enumReadOrder.Horizontal, answers[8].ReadOrder);
				Assert.Equal(ScanZone.enumBubbleType.Block, answers[9].BubbleType);
				Assert.Equal(2, answers[9].BlockLength);
				Assert.Equal(ScanZone.enumBubbleType.Single, answers[0].BubbleType);
			}
		}

		[Fact]
		public void SetExamAnswersSavesAKnownStudentAndRefusesAnUnknownOne()
		{
			var config = server.NewClient();
			Token token = server.LogIn(config);
			var sheet = new AnswerSheet { ExamId = "8", Period = "1", TeacherId = "123", Version = "A", LocalStudentId = "1004", Answers = new[] { "A", "B" } };
			using (var exams = new Exams(token, config))
			{
				// Saving the same student twice is refused with an "already exists" message, and
				// an unknown student id is refused as well. ErrorMessage holds the reason for the
				// most recent failure.
				Assert.True(exams.SetExamAnswers(sheet));
				Assert.False(exams.SetExamAnswers(sheet));
				Assert.Contains("already exists", exams.ErrorMessage);
				sheet.LocalStudentId = "9999";
				Assert.False(exams.SetExamAnswers(sheet));
				Assert.Contains("system student ID", exams.ErrorMessage);
			}
			// The server writes each saved sheet as one tab-separated row of exam, student,
			// teacher, period and version, followed by the answers joined by a bar.
			Assert.Contains("8\t1004\t123\t1\tA\tA|B", File.ReadAllText(Path.Combine(server.OutFolder, "results.txt")));
		}

		[Fact]
		public void RegisterRecordsTheUserVersionAndHardware()
		{
			var config = server.NewClient();
			Token token = server.LogIn(config);
			// The test machine's real CPU name, speed and MAC address are sent, so the expected
			// row is built from the same values.
			LocalMachineConfiguration machine = new HardwareConfiguration().LocalMachine;
			Assert.Equal(1, new Registration(token, config).Register("2.1.0.5", machine.CpuName, machine.CpuSpeed, machine.MacAddress));
			Assert.Contains(string.Join("\t", "teacher", "2.1.0.5", machine.CpuName, machine.CpuSpeed, machine.MacAddress) + "\n",
				File.ReadAllText(Path.Combine(server.OutFolder, "registrations.txt")));
			// Characters that XML reserves arrive as they were sent.
			Assert.Equal(1, new Registration(token, config).Register("2.1.0.5", "R&D <lab> CPU", machine.CpuSpeed, machine.MacAddress));
			Assert.Contains("\tR&D <lab> CPU\t", File.ReadAllText(Path.Combine(server.OutFolder, "registrations.txt")));
		}

		[Fact]
		public void ExamQueriesAnswerForEachExam()
		{
			var config = server.NewClient();
			Token token = server.LogIn(config);
			using (var exams = new Exams(token, config))
			{
				// Exam 7 has ten questions and the plain format, and exam 8 has two questions and
				// the sequentially clustered format. The counts come back as strings.
				Assert.Equal("10", exams.GetExamSectionNumQuestions(7));
				Assert.Equal("2", exams.GetExamSectionNumQuestions(8));
				Assert.False(exams.IsSequentiallyClusteredFormat(7));
				Assert.True(exams.IsSequentiallyClusteredFormat(8));
			}
		}
	}
}
