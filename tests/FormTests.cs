using System.Windows.Forms;
using Dornedex.Core.WinForm;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.WinForm;
using Dornedex.Utility;
using Xunit;

namespace Tests
{
	public class FormTests
	{
		[Fact]
		public void FormsThatReadResourcesOpen()
		{
			var config = Support.NewConfiguration();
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
	}
}
