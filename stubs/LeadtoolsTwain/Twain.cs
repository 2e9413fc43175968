// Stand-in for a TWAIN scanner driven through LEADTOOLS (Leadtools, Leadtools.Twain): neither the
// SDK nor a scanner is here. The paper feeder is a folder of page images named by the environment
// variable DATASCANNER_FEEDER; Acquire hands each image in it, in name order, to AcquirePage.
// Only the members TwainLeadtools calls are here, written from its calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Leadtools
{
	public interface IRasterImage : IDisposable
	{
		Image ConvertToGdiPlusImage();
	}
}

namespace Leadtools.Twain
{
	public enum TwainCapabilityType { ImageXResolution, ImageYResolution, ImageUnits, ImagePixelType, ImageSupportedSizes, FeederLoaded, DeviceOnline }
	public enum TwainGetCapabilityMode { GetCurrent, GetValues }
	public enum TwainSetCapabilityMode { Set }
	public enum TwainCapabilityValue { UnitInches, UnitPixels, PixelTypeBW, PixelTypeRgb, SupportedSizeUSLetter, SupportedSizeUSLegal }
	public enum TwainExceptionCode { Cancel, NotAvailable, CapabilityUnsupported }

	[Flags]
	public enum TwainUserInterfaceFlags { None = 0, Show = 1, Modal = 2 }

	public class TwainException : Exception
	{
		public TwainException(TwainExceptionCode code, string message) : base(message) { Code = code; }
		public TwainExceptionCode Code { get; private set; }
	}

	public class TwainOneValue
	{
		public object Value { get; set; }
	}

	public class TwainCapability
	{
		public TwainCapability() { OneValue = new TwainOneValue(); }
		internal TwainCapabilityType Type;
		public TwainOneValue OneValue { get; private set; }
	}

	public class TwainAcquirePageEventArgs : EventArgs
	{
		public TwainAcquirePageEventArgs(IRasterImage image) { Image = image; }
		public IRasterImage Image { get; private set; }
	}

	public delegate void TwainAcquirePageEventHandler(object sender, TwainAcquirePageEventArgs e);

	/// <summary>A page read from the feeder folder.</summary>
	internal class FeederPage : IRasterImage
	{
		private readonly string file;
		public FeederPage(string file) { this.file = file; }

		public Image ConvertToGdiPlusImage()
		{
			using (var stream = new MemoryStream(File.ReadAllBytes(file)))
			using (var image = Image.FromStream(stream))
				return new Bitmap(image);
		}

		public void Dispose() { }
	}

	public class TwainSession
	{
		public const string FeederVariable = "DATASCANNER_FEEDER";
		private static readonly string[] pageExtensions = { ".png", ".bmp", ".tif", ".tiff", ".jpg", ".gif" };

		private readonly Dictionary<TwainCapabilityType, object> capabilities = new Dictionary<TwainCapabilityType, object>();
		private bool started;

		public event TwainAcquirePageEventHandler AcquirePage;

		private static string feeder { get { return Environment.GetEnvironmentVariable(FeederVariable); } }

		/// <summary>
		/// Ignores owner and checks only that the feeder variable is set, whereas LEADTOOLS checks
		/// that a TWAIN source manager is installed.
		/// </summary>
		public static bool IsAvailable(IWin32Window owner)
		{
			return !string.IsNullOrEmpty(feeder);
		}

		/// <summary>Starting a session sets the scanner's own defaults again.</summary>
		public void Startup(IWin32Window owner, string manufacturer, string productFamily, string version, string application)
		{
			capabilities[TwainCapabilityType.ImageXResolution] = 200f;
			capabilities[TwainCapabilityType.ImageYResolution] = 200f;
			capabilities[TwainCapabilityType.ImageUnits] = TwainCapabilityValue.UnitInches;
			capabilities[TwainCapabilityType.ImagePixelType] = TwainCapabilityValue.PixelTypeRgb;
			capabilities[TwainCapabilityType.ImageSupportedSizes] = TwainCapabilityValue.SupportedSizeUSLetter;
			started = true;
		}

		public void Shutdown()
		{
			started = false;
		}

		/// <summary>
		/// Shows a message naming the feeder folder, where LEADTOOLS opens the TWAIN source
		/// manager's Select Source dialog.
		/// </summary>
		public void SelectSource()
		{
			MessageBox.Show("Folder feeder: " + feeder, "Select Source");
		}

		public TwainCapability GetCapability(TwainCapabilityType type, TwainGetCapabilityMode mode)
		{
			checkStarted();
			var capability = new TwainCapability { Type = type };
			if (type == TwainCapabilityType.DeviceOnline)
				capability.OneValue.Value = Directory.Exists(feeder);
			else if (type == TwainCapabilityType.FeederLoaded)
				capability.OneValue.Value = pages().Any();
			else
				capability.OneValue.Value = capabilities[type];
			return capability;
		}

		public void SetCapability(TwainCapability capability, TwainSetCapabilityMode mode)
		{
			checkStarted();
			if (!capabilities.ContainsKey(capability.Type))
				throw new TwainException(TwainExceptionCode.CapabilityUnsupported, "Capability is read-only: " + capability.Type);
			capabilities[capability.Type] = capability.OneValue.Value;
		}

		/// <summary>An empty feeder ends as a cancelled scan.</summary>
		public void Acquire(TwainUserInterfaceFlags flags)
		{
			checkStarted();
			string[] files = pages().ToArray();
			if (files.Length == 0)
				throw new TwainException(TwainExceptionCode.Cancel, "The feeder is empty.");
			// The flags are ignored, so no driver dialog ever appears, unlike a TWAIN source,
			// which shows its own interface when Show is set.
			foreach (string file in files)
				if (AcquirePage != null)
					AcquirePage(this, new TwainAcquirePageEventArgs(new FeederPage(file)));
		}

		private IEnumerable<string> pages()
		{
			if (!Directory.Exists(feeder))
				return Enumerable.Empty<string>();
			return Directory.GetFiles(feeder)
				.Where(f => pageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
				.OrderBy(f => f, StringComparer.Ordinal);
		}

		private void checkStarted()
		{
			if (!started)
				throw new TwainException(TwainExceptionCode.NotAvailable, "The session is not started.");
		}
	}
}
