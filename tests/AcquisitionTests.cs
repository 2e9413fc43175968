using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Dornedex.Core.Diagnostics;
using Dornedex.DataScanner.ImageAcquisition;
using Leadtools.Twain;
using Xunit;

namespace Tests
{
	public class AcquisitionTests
	{
		[Fact]
		public void TwainScansEachFeederPageIntoAPageFile()
		{
			var config = Support.NewConfiguration();
			config.HideScannerUI = true;
			string feeder = Support.NewFolder();
			foreach (string name in new[] { "a.png", "b.png" })
				using (var page = new Bitmap(40, 60))
					page.Save(Path.Combine(feeder, name));
			// The variable is process-wide, and TwainSession reads it on every call, so the feeder
			// stays in force for any later test in the run.
			Environment.SetEnvironmentVariable(TwainSession.FeederVariable, feeder);

			var pages = new List<int>();
			using (var twain = new Twain(null, config))
			{
				twain.ProgressCallback += pages.Add;
				twain.StartUp();
				Assert.True(twain.IsDeviceOnline());
				Assert.True(twain.IsFeederLoaded());
				twain.Scan();
				// With the scanner UI hidden, the session holds what TwainLeadtools set.
				var session = (TwainSession)typeof(TwainLeadtools).GetField("twainSession",
					System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(twain);
				Func<TwainCapabilityType, object> current = type => session.GetCapability(type, TwainGetCapabilityMode.GetCurrent).OneValue.Value;
				Assert.Equal(300f, current(TwainCapabilityType.ImageXResolution));
				Assert.Equal(300f, current(TwainCapabilityType.ImageYResolution));
				Assert.Equal(TwainCapabilityValue.UnitPixels, current(TwainCapabilityType.ImageUnits));
				Assert.Equal(TwainCapabilityValue.PixelTypeBW, current(TwainCapabilityType.ImagePixelType));
				twain.ShutDown();
			}

			// One callback per image, numbered 1 and 2. Each number names the page file opened
			// below, and a height of 60 shows the file came from a 60-pixel-high feeder image.
			Assert.Equal(new[] { 1, 2 }, pages);
			foreach (int n in pages)
				using (var image = Image.FromFile(Path.Combine(config.DataPath, n + "_page.tif")))
					Assert.Equal(60, image.Height);
		}

		[Fact]
		public void HardwareConfigurationReadsThisMachine()
		{
			LocalMachineConfiguration machine = new HardwareConfiguration().LocalMachine;

			Assert.NotEqual("", machine.CpuName);
			Assert.True(ulong.Parse(machine.TotalMemory) > 0);
			var addresses = new List<string>();
			foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
				addresses.Add(BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes()).Replace('-', ':'));
			Assert.Contains(machine.MacAddress, addresses);
		}
	}
}
