using System.IO;
using Leadtools.Kernel.Codecs;
using Xunit;

namespace Tests
{
	public class CodecTests
	{
		[Fact]
		public void SavedPageReadsBackWithItsSizeAndPixels()
		{
			var redirects = new KernelCodecsRedirects();
			string file = Path.Combine(Support.NewFolder(), "page.pdf");
			var page = new BitmapHandle { XResolution = 300, YResolution = 300 };
			page.Allocate(120, 60, 24);
			// A row is ((120×24+31)/32)×4 = 360 bytes. Setting bytes +1 and +2 (green and red) to
			// zero in the top-left 60×30 pixels leaves pure blue on white.
			for (int y = 0; y < 30; y++)
				for (int x = 0; x < 60; x++)
					page.Data[y * page.BytesPerLine + x * 3 + 2] = page.Data[y * page.BytesPerLine + x * 3 + 1] = 0;  // blue top left

			var codec = new Codec();
			Assert.Equal(1, codec.fltSave(new SAVEDISPATCH { pszFile = file, pRedirects = redirects, pBitmap = page, nBits = 24 }));

			var info = new INFODISPATCH { pszFile = file, pRedirects = redirects, nPage = 1, nResolution = 300 };
			Assert.Equal(1, codec.fltInfo(info));
			Assert.Equal(new[] { 1, 120, 60 }, new[] { info.nTotalPages, info.nWidth, info.nHeight });

			var load = new LOADDISPATCH { pszFile = file, pRedirects = redirects, nPage = 1, nResolution = 300, pBitmap = new BitmapHandle() };
			Assert.Equal(1, codec.fltLoad(load));
			Assert.Equal(new[] { 120, 60 }, new[] { load.pBitmap.Width, load.pBitmap.Height });
			// Byte-for-byte equality means the page comes back at 300 dpi with no loss or
			// resampling.
			Assert.Equal(page.Data, load.pBitmap.Data);

			Assert.Equal(-9, codec.fltInfo(new INFODISPATCH { pszFile = file, pRedirects = redirects, nPage = 2 }));
		}

		[Fact]
		public void DeletePageIsRefusedWhileTheFeatureIsLocked()
		{
			string file = Path.Combine(Support.NewFolder(), "page.pdf");
			File.WriteAllText(file, "%PDF-1.4");
			Assert.Equal(-408, new Codec().fltDeletePage(new DELETEPAGEDISPATCH { pszFile = file, pRedirects = new KernelCodecsRedirects(), nPage = 1 }));
			Assert.Equal("%PDF-1.4", File.ReadAllText(file));
		}
	}
}
