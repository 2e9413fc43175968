/*
 * Opens the WinForms screens on the test thread and checks them against a shared server fixture,
 * or against a listener that never answers. The tests that watch threads record the managed thread
 * id inside form events. They then pump Application.DoEvents until the form closes or finishes, so
 * an event raised on a worker thread would show up as a different id. The calibration and viewer
 * tests reach the NoBlinkPanel through the control tree and inspect what it draws or how it is
 * sized.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Dornedex.Core.WinForm;
using Dornedex.DataScanner.Helper;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.WebService;
using Dornedex.DataScanner.WinForm;
using Dornedex.Utility;
using Xunit;

namespace Tests
{
	/// <summary>
	/// xUnit builds one ServerFixture for all tests of this class and hands it to the constructor.
	/// </summary>
	public class FormTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture server;
		public FormTests(ServerFixture server) { this.server = server; }

		[Fact]
		public void FormsThatReadResourcesOpen()
		{
			var config = Support.NewConfiguration();
			// The forms are only constructed, never shown. A non-null Icon afterwards shows that
			// each one read its resources.
			Form[] forms = {
				new FormInProgress(), new FormPleaseWait(), new FormSelectSite(config, new Token()),
				new FormScanSummary(), new FormCalibrate(config), new FormConfig(config),
				new AsyncWebDownloadForm() };
			foreach (Form form in forms)
			{
				Assert.NotNull(form.Icon);
				form.Dispose();
			}
		}

		[Fact]
		public void OnlySiteIsTakenAndItsDialogClosesOnItsOwnThread()
		{
			var config = server.NewClient();
			Token token = new Token { UserName = "admin", Password = "admin" };
			using (var authentication = new Authentication(token, config))
				Assert.Equal(1, authentication.Login());
			var threads = new List<int>();
			using (var formSelectSite = new FormSelectSite(config, token))
			{
				((ListView)formSelectSite.Controls["lvSite"]).SelectedIndexChanged += delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
				formSelectSite.FormClosed += delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
				// Shown without a modal loop, which would also run the load prompts that other
				// tests' calibration forms left waiting for the first idle.
				formSelectSite.Show();
				// Nothing here clicks or closes the form, so the loop ends only when the form
				// picks the only site and disposes itself.
				while (!formSelectSite.IsDisposed)
					Application.DoEvents();
			}
			// Exactly two events are expected, the selection change and the close, and both must
			// run on this thread.
			Assert.Equal(2, threads.Count);
			Assert.All(threads, thread => Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread));
			Assert.Equal(101, token.SiteId);
			Assert.Equal("Lincoln High", token.SiteName);
		}

		[Fact]
		public void UploadShowsItsProgressAndHidesOnTheFormsThread()
		{
			// A server that takes the request and never answers, so the upload times out.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			var config = Support.NewConfiguration();
			config.Protocol = "http";
			config.BaseUrl = "127.0.0.1";
			config.Port = ((IPEndPoint)silent.LocalEndpoint).Port;
			config.SiteName = "demo";
			config.ConnectionTimeout = 1500;
			var documents = new ListHelper();
			documents.Add("1", new AnswerSheet { Approved = true, ExamId = "7", Period = "1", TeacherId = "123", Version = "A",
				LocalStudentId = "1001", Answers = new[] { "A", "B" } });
			var threads = new List<int>();
			using (var formUploadResults = new FormUploadResults(documents, new Token { ExamId = 7 }, config))
			{
				formUploadResults.TextChanged += delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
				formUploadResults.VisibleChanged += delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
				formUploadResults.Show();
				// InProgress stays true until the upload ends, and the short sleep keeps the
				// pumping loop from spinning.
				while (formUploadResults.InProgress)
				{
					Application.DoEvents();
					Thread.Sleep(20);
				}
				// With one document the bar reaches 1 even though the upload failed, and the
				// failure leaves an error message.
				Assert.Equal(1, ((ProgressBar)formUploadResults.Controls["progressBar"]).Value);
				Assert.NotEqual("", formUploadResults.ErrorMessage);
				Assert.False(formUploadResults.Visible);
			}
			silent.Stop();
			Assert.All(threads, thread => Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread));
		}

		[Fact]
		public void CalibrationDrawsTheMarginLinesInItsPaint()
		{
			using (var formCalibrate = new FormCalibrate(Support.NewConfiguration()))
			{
				// Shown without a modal loop, so the load prompt that waits for the first idle
				// does not come up.
				formCalibrate.Show();
				NoBlinkPanel imagePanel = null;
				// A breadth-first search for the first NoBlinkPanel. If there were none, Dequeue
				// on the emptied queue would throw.
				var controls = new Queue<Control>(new Control[] { formCalibrate });
				while (imagePanel == null)
				{
					Control control = controls.Dequeue();
					imagePanel = control as NoBlinkPanel;
					foreach (Control child in control.Controls) controls.Enqueue(child);
				}
				// The page is all white, so an exactly red pixel can only come from the margin
				// lines drawn in the paint.
				var page = new Bitmap(1700, 2200);
				using (Graphics g = Graphics.FromImage(page)) g.Clear(Color.White);
				imagePanel.Image = page;
				using (var shot = new Bitmap(imagePanel.Width, imagePanel.Height))
				{
					imagePanel.DrawToBitmap(shot, new Rectangle(0, 0, shot.Width, shot.Height));
					bool red = false;
					for (int x = 0; x < shot.Width && !red; x++)
						for (int y = 0; y < shot.Height && !red; y++)
							red = shot.GetPixel(x, y).ToArgb() == Color.Red.ToArgb();
					Assert.True(red);
				}
			}
		}

		[Fact]
		public void ImageSetOnTheViewerShowsFittedWithinItsPadding()
		{
			using (var imageViewer = new ImageViewer { Size = new Size(560, 690) })
			using (var page = new Bitmap(1700, 2200))
			{
				imageViewer.Image = page;
				imageViewer.Show();
				var picPanel = (NoBlinkPanel)imageViewer.Controls[0];
				Assert.Same(page, picPanel.Image);
				// The padding leaves at most 670 of the 690 height. 670×1700/2200 ≈ 517.7 rounds
				// to a width of 518, which fits the 560 width, so the panel keeps the page's
				// shape.
				Assert.Equal(new Size(518, 670), picPanel.Size);
			}
		}
	}
}
