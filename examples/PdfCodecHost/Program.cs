// Example: does the host's part for the PDF filter plug-in and no more. It opens the PDF named on
// the command line through KernelCodecsRedirects, calls the filter's four entries through Codec
// and prints what comes back.
//   mono PdfCodecHost.exe <file.pdf> [page]
using System;
using Leadtools.Kernel.Codecs;

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.Error.WriteLine("usage: PdfCodecHost <file.pdf> [page]");
			return 2;
		}
		var redirects = new KernelCodecsRedirects();
		var codec = new Codec();
		int page = args.Length > 1 ? int.Parse(args[1]) : 1;

		var info = new INFODISPATCH { pszFile = args[0], pRedirects = redirects, nPage = page };
		Console.WriteLine("fltInfo: {0}  pages {1}, page {2}: {3} x {4} pixels at {5} dpi", codec.fltInfo(info), info.nTotalPages, page, info.nWidth, info.nHeight, info.nXResolution);

		var load = new LOADDISPATCH { pszFile = args[0], pRedirects = redirects, nPage = page, pBitmap = new BitmapHandle() };
		Console.WriteLine("fltLoad: {0}  bitmap {1} x {2}, {3} bits a pixel", codec.fltLoad(load), load.pBitmap.Width, load.pBitmap.Height, load.pBitmap.BitsPerPixel);

		string copy = args[0] + ".page" + page + ".pdf";
		var save = new SAVEDISPATCH { pszFile = copy, pRedirects = redirects, pBitmap = load.pBitmap, nBits = load.pBitmap.BitsPerPixel };
		Console.WriteLine("fltSave: {0}  {1}", codec.fltSave(save), copy);

		Console.WriteLine("fltDeletePage: {0}", codec.fltDeletePage(new DELETEPAGEDISPATCH { pszFile = copy, pRedirects = redirects, nPage = 1 }));
		return 0;
	}
}
