/*
 * Lets an imaging host read, render, save and trim PDF files, handing the PDF reading to the
 * external Ghostscript program and writing simple raster PDFs itself. The entries that read a PDF
 * copy it through the host's redirects into a temporary file, run gs on it through ghostscript,
 * parse its output and delete their temporary files in a finally block. fltSave goes the other
 * way: it pulls rows from the host's bitmap, packs and reorders them, and builds the file with
 * rasterPdf and flate. A failed Ghostscript run throws IOException, which the catching entries
 * turn into a return code.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

using Leadtools.Kernel.Codecs;

/// <summary>
/// The filter entries: pages are read and rendered by Ghostscript (Debian's gs), and saved as
/// raster PDF pages by the writer below. Return codes: 1 success, -5 write error, -9 not a
/// readable PDF or no such page, -14 file not opened.
/// </summary>
internal partial class Module
{
   /// <summary>
   /// Each thread has its own copy, which stays null until L_AllocThreadData runs on that same
   /// thread.
   /// </summary>
   [ThreadStatic]
   private static THREADDATA threadData;

   private const int DefaultResolution = 300;

   public static void L_AllocThreadData ( )
   {
      // A second call on the same thread keeps the data already there.
      if ( threadData == null )
         threadData = new THREADDATA();
   }

   public static void L_FreeThreadData ( )
   {
      threadData = null;
   }

   /// <summary>
   /// The page count, and the size of page nPage (from 1) in pixels at nResolution (300 when 0).
   /// </summary>
   public static int fltInfo ( INFODISPATCH pDispatch )
   {
      // Ghostscript only ever reads this temporary copy, never the host's file directly.
      string file = copyToTemp(pDispatch.pRedirects, pDispatch.pszFile);
      if ( file == null )
         return(-14);
      try
      {
         int resolution = pDispatch.nResolution > 0 ? pDispatch.nResolution : DefaultResolution;
         int page = Math.Max(1, pDispatch.nPage);
         // Ghostscript prints two lines: the page count, then the requested page's MediaBox, such
         // as [0 0 612 792]. --permit-file-read lets -dSAFER still open this one file.
         string[] answer = ghostscript(string.Format("-q -dNODISPLAY -dSAFER --permit-file-read=\"{0}\" -c \"({0}) (r) file runpdfbegin pdfpagecount = {1} pdfgetpage /MediaBox pget pop == quit\"", file, page)).Split('\n');
         int pages = int.Parse(answer[0].Trim());
         // Brackets, spaces and a carriage return are stripped before the four numbers are parsed,
         // with the invariant culture so the decimal point reads the same in every locale.
         double[] box = Array.ConvertAll(answer[1].Trim('[', ']', ' ', '\r').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), v => double.Parse(v, CultureInfo.InvariantCulture));
         if ( page > pages )
            return(-9);
         pDispatch.nTotalPages = pages;
         // MediaBox is in points, 72 to the inch: a 612-point width at 300 dpi gives 612 * 300 /
         // 72 = 2550 pixels.
         pDispatch.nWidth = (int)Math.Round((box[2] - box[0]) * resolution / 72);
         pDispatch.nHeight = (int)Math.Round((box[3] - box[1]) * resolution / 72);
         pDispatch.nBitsPerPixel = 24;
         pDispatch.nXResolution = pDispatch.nYResolution = resolution;
         return(1);
      }
      catch ( Exception )
      {
         // A parse failure and a Ghostscript error alike count as an unreadable PDF.
         return(-9);
      }
      finally
      {
         File.Delete(file);
      }
   }

   /// <summary>
   /// Renders page nPage (from 1) at nResolution (300 when 0) into the host's bitmap, 24 bits a
   /// pixel, top row first.
   /// </summary>
   public static int fltLoad ( LOADDISPATCH pDispatch )
   {
      string file = copyToTemp(pDispatch.pRedirects, pDispatch.pszFile);
      if ( file == null )
         return(-14);
      // Ghostscript writes the page next to the temporary copy, so both are removed in finally.
      string image = file + ".ppm";
      try
      {
         int resolution = pDispatch.nResolution > 0 ? pDispatch.nResolution : DefaultResolution;
         int page = Math.Max(1, pDispatch.nPage);
         ghostscript(string.Format("-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=ppmraw -r{0} -dFirstPage={1} -dLastPage={1} -sOutputFile=\"{2}\" \"{3}\"", resolution, page, image, file));
         byte[] ppm = File.ReadAllBytes(image);
         // P6 header: magic, width, height, maximum value, each after white space or comments.
         Match header = Regex.Match(Encoding.ASCII.GetString(ppm, 0, Math.Min(ppm.Length, 512)), @"^P6(?:\s+|#[^\n]*\n)*(\d+)(?:\s+|#[^\n]*\n)*(\d+)(?:\s+|#[^\n]*\n)*(\d+)\s");
         if ( !header.Success )
            return(-9);
         int width = int.Parse(header.Groups[1].Value), height = int.Parse(header.Groups[2].Value);
         BitmapHandle bitmap = pDispatch.pBitmap;
         bitmap.Allocate(width, height, 24);
         bitmap.XResolution = bitmap.YResolution = resolution;
         // 1 marks the rows as stored top row first, the order the PPM gives them.
         bitmap.ViewPerspective = 1;
         for ( int y = 0; y < height; y++ )
            for ( int x = 0; x < width; x++ )
            {
               // PPM rows are width * 3 bytes with no padding, and the first row starts at
               // header.Length, just past the white-space byte after the maximum value. The host's
               // rows are BytesPerLine bytes, padded to four: width 5 gives 15 against 16.
               int from = header.Length + (y * width + x) * 3, to = y * bitmap.BytesPerLine + x * 3;
               // PPM gives red, green, blue and the host keeps blue, green, red, so the first and
               // third bytes trade places.
               bitmap.Data[to] = ppm[from + 2];
               bitmap.Data[to + 1] = ppm[from + 1];
               bitmap.Data[to + 2] = ppm[from];
            }
         return(1);
      }
      catch ( Exception )
      {
         return(-9);
      }
      finally
      {
         File.Delete(file);
         File.Delete(image);
      }
   }

   /// <summary>
   /// Writes the host's bitmap (1, 8 or 24 bits a pixel) as a one-page raster PDF, the rows read
   /// through SaveFileGetRows and compressed with Flate.
   /// </summary>
   public static unsafe int fltSave ( SAVEDISPATCH pDispatch )
   {
      BitmapHandle bitmap = pDispatch.pBitmap;
      int bits = bitmap.BitsPerPixel;
      // Other depths are refused before any file is opened.
      if ( bits != 1 && bits != 8 && bits != 24 )
         return(-9);
      // The PDF wants rows packed only to whole bytes: 1001 pixels at 1 bit take (1001 + 7) / 8 =
      // 126 bytes, without the host's four-byte padding.
      int rowBytes = (bitmap.Width * bits + 7) / 8;
      byte[] pixels = new byte[rowBytes * bitmap.Height];
      byte[] row = new byte[bitmap.BytesPerLine];
      fixed ( byte * pRow = row )
      {
         for ( int y = 0; y < bitmap.Height; y++ )
         {
            // Rows are asked for top first, whichever way the bitmap holds them.
            uint line = (uint)(bitmap.ViewPerspective == 1 ? y : bitmap.Height - 1 - y);
            int nRet = pDispatch.SaveFileGetRows(bitmap, bitmap, (long)pRow, line, 1, pDispatch.uFlags, pDispatch.pfnCallback, pDispatch.pUserData, pDispatch.pSaveFile);
            if ( nRet < 1 )
               return(nRet);
            // Within each pixel, i - i % 3 + 2 - i % 3 reads byte 2 for 0, 1 for 1 and 0 for 2;
            // for i = 5 it reads row[3].
            for ( int i = 0; i < rowBytes; i++ )
               // 24 bits: blue, green, red to PDF's red, green, blue.
               pixels[y * rowBytes + i] = bits == 24 ? row[i - i % 3 + 2 - i % 3] : row[i];
         }
      }

      // The output is opened only after every row has been read, so a failed read leaves no new
      // file.
      System.IO.Stream stream = pDispatch.pRedirects.Open(pDispatch.pszFile, FileMode.Create, FileAccess.Write, FileShare.None);
      if ( stream == null )
         return(-14);
      try
      {
         // Page size in points is pixels * 72 / dpi: 2550 pixels at 300 dpi give 612 points, so
         // the page keeps the bitmap's physical size.
         byte[] pdf = rasterPdf(pixels, bitmap.Width, bitmap.Height, bits,
            bitmap.Width * 72.0 / bitmap.XResolution, bitmap.Height * 72.0 / bitmap.YResolution);
         fixed ( byte * p = pdf )
            if ( pDispatch.pRedirects.Write(stream, new IntPtr(p), pdf.Length) != pdf.Length )
               return(-5);
         return(1);
      }
      finally
      {
         pDispatch.pRedirects.Close(stream);
      }
   }

   /// <summary>
   /// Reads the PDF held in FileHandle and writes it back without page nPage (from 1), the
   /// pages copied by Ghostscript.
   /// </summary>
   public static unsafe int DeletePage ( System.IO.Stream FileHandle, DELETEPAGEDISPATCH pDispatch, int nPage )
   {
      string file = Path.GetTempFileName(), result = file + ".pdf";
      try
      {
         copy(pDispatch.pRedirects, FileHandle, file);
         int pages = int.Parse(ghostscript(string.Format("-q -dNODISPLAY -dSAFER --permit-file-read=\"{0}\" -c \"({0}) (r) file runpdfbegin pdfpagecount = quit\"", file)).Trim());
         // A one-page file is refused, because removing its page would leave none.
         if ( nPage < 1 || nPage > pages || pages == 1 )
            return(-9);
         // With 5 pages, deleting page 3 keeps 1-2,4-, page 1 keeps 2- and page 5 keeps 1-4.
         string list = nPage == 1 ? "2-" : nPage == pages ? "1-" + (pages - 1) : string.Format("1-{0},{1}-", nPage - 1, nPage + 1);
         ghostscript(string.Format("-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=pdfwrite -sPageList={0} -sOutputFile=\"{1}\" \"{2}\"", list, result, file));
         byte[] pdf = File.ReadAllBytes(result);
         pDispatch.pRedirects.Seek(FileHandle, 0, SeekOrigin.Begin);
         fixed ( byte * p = pdf )
            if ( pDispatch.pRedirects.Write(FileHandle, new IntPtr(p), pdf.Length) != pdf.Length )
               return(-5);
         return(1);
      }
      catch ( Exception )
      {
         return(-9);
      }
      finally
      {
         File.Delete(file);
         File.Delete(result);
      }
   }

   /// <summary>
   /// Copies the file, read through the host's redirects, to a temporary file for Ghostscript;
   /// null when it cannot be opened.
   /// </summary>
   private static string copyToTemp ( KernelCodecsRedirects redirects, string fileName )
   {
      System.IO.Stream stream = redirects.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
      if ( stream == null )
         return(null);
      string file = Path.GetTempFileName();
      try
      {
         // The host's stream is closed in finally; the caller owns the returned file and deletes
         // it.
         copy(redirects, stream, file);
      }
      finally
      {
         redirects.Close(stream);
      }
      return(file);
   }

   /// <summary>
   /// Copies the rest of the stream, read through the host's redirects, into the file.
   /// </summary>
   private static unsafe void copy ( KernelCodecsRedirects redirects, System.IO.Stream stream, string file )
   {
      using ( FileStream target = File.Create(file) )
      {
         byte[] buffer = new byte[65536];
         int read;
         // The buffer is pinned because the redirects fill it through a raw address; a read of 0
         // bytes ends the copy.
         fixed ( byte * p = buffer )
            while ( (read = redirects.Read(stream, new IntPtr(p), buffer.Length)) > 0 )
               target.Write(buffer, 0, read);
      }
   }

   private static string ghostscript ( string arguments )
   {
      ProcessStartInfo start = new ProcessStartInfo("gs", arguments);
      start.UseShellExecute = false;
      start.RedirectStandardOutput = true;
      start.RedirectStandardError = true;
      using ( Process gs = Process.Start(start) )
      {
         string output = gs.StandardOutput.ReadToEnd();
         string errors = gs.StandardError.ReadToEnd();
         gs.WaitForExit();
         // The exception carries Ghostscript's error text; the callers catch it and return a code.
         if ( gs.ExitCode != 0 )
            throw new IOException(errors);
         return(output);
      }
   }

   /// <summary>
   /// A one-page PDF showing the image over the whole page of the given size in points.
   /// </summary>
   private static byte[] rasterPdf ( byte[] pixels, int width, int height, int bits, double pageWidth, double pageHeight )
   {
      byte[] image = flate(pixels);
      string size = string.Format(CultureInfo.InvariantCulture, "{0:0.####} {1:0.####}", pageWidth, pageHeight);
      // The cm matrix stretches the image's unit square over the page: for a 612 by 792 page it
      // reads q 612 0 0 792 0 0 cm /Im0 Do Q.
      string contents = "q " + size.Replace(" ", " 0 0 ") + " 0 0 cm /Im0 Do Q";
      // Object numbers are array index plus one, which the references 2 0 R through 5 0 R rely on,
      // so the order must stay.
      string[] objects = {
         "<< /Type /Catalog /Pages 2 0 R >>",
         "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
         "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + size + "] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>",
         string.Format("<< /Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /{2} /BitsPerComponent {3} /Filter /FlateDecode /Length {4} >>\nstream\n",
            width, height, bits == 24 ? "DeviceRGB" : "DeviceGray", bits == 24 ? 8 : bits, image.Length),
         "<< /Length " + contents.Length + " >>\nstream\n" + contents + "\nendstream" };

      using ( MemoryStream pdf = new MemoryStream() )
      {
         long[] offsets = new long[objects.Length];
         Action<string> write = text => { byte[] b = Encoding.ASCII.GetBytes(text); pdf.Write(b, 0, b.Length); };
         write("%PDF-1.4\n");
         for ( int i = 0; i < objects.Length; i++ )
         {
            // Each object's byte offset is recorded before it is written, for the cross-reference
            // table.
            offsets[i] = pdf.Position;
            write(string.Format("{0} 0 obj\n{1}", i + 1, objects[i]));
            // Object 4 is the image: its text ends with stream, so the compressed bytes follow it
            // directly and their count matches its /Length.
            if ( i == 3 )
            {
               pdf.Write(image, 0, image.Length);
               write("\nendstream");
            }
            write("\nendobj\n");
         }
         long xref = pdf.Position;
         // Entry 0 is the required free entry, so the count is objects.Length + 1 = 6.
         write(string.Format("xref\n0 {0}\n0000000000 65535 f \n", objects.Length + 1));
         // Ten-digit offsets make each entry exactly 20 bytes, the fixed width the table needs.
         foreach ( long offset in offsets )
            write(offset.ToString("D10") + " 00000 n \n");
         write(string.Format("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Length + 1, xref));
         return(pdf.ToArray());
      }
   }

   /// <summary>
   /// zlib data (header, deflate, Adler-32) as FlateDecode reads it.
   /// </summary>
   private static byte[] flate ( byte[] data )
   {
      using ( MemoryStream output = new MemoryStream() )
      {
         // 0x78 0x9C is the zlib header for deflate with the default window; DeflateStream itself
         // writes raw deflate only.
         output.WriteByte(0x78);
         output.WriteByte(0x9C);
         // leaveOpen keeps output usable after disposing the deflate stream, which flushes its
         // last block before the checksum is appended.
         using ( DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true) )
            deflate.Write(data, 0, data.Length);
         uint a = 1, b = 0;
         foreach ( byte value in data )
         {
            // The Adler-32 is taken over the uncompressed data: for the single byte 0x01, a = 2
            // and b = 2, giving 0x00020002, written most significant byte first.
            a = (a + value) % 65521;
            b = (b + a) % 65521;
         }
         uint adler = (b << 16) | a;
         output.WriteByte((byte)(adler >> 24));
         output.WriteByte((byte)(adler >> 16));
         output.WriteByte((byte)(adler >> 8));
         output.WriteByte((byte)adler);
         return(output.ToArray());
      }
   }
}
