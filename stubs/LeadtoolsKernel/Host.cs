// Stand-in for the LEADTOOLS imaging host (Leadtools.Kernel), which loads filter plug-ins such as
// the PDF codec in Leadtools.Codecs.Pdf and calls them with its dispatch objects. Only the members
// the codec uses are here, written from its calls. The host's licence check holds no unlock and no
// key: every feature reports locked.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Leadtools.Kernel
{
	public static class KernelMethods
	{
		/// <summary>True while a feature is locked; nothing unlocks one here.</summary>
		public static bool L_IsSupportLocked(int feature)
		{
			return true;
		}
	}
}

namespace Leadtools.Kernel.Codecs.Interfaces
{
	/// <summary>A filter's entries; the host calls them with its dispatch objects.</summary>
	public abstract class DefaultCodec
	{
		public abstract int fltInfo(object pDispatch);
		public abstract int fltLoad(object pDispatch);
		public abstract int fltSave(object pDispatch);
		public abstract int fltDeletePage(object pDispatch);
	}
}

namespace Leadtools.Kernel.Codecs
{
	/// <summary>The host's file access, which a filter uses instead of opening files itself.</summary>
	public class KernelCodecsRedirects
	{
		public virtual Stream Open(string fileName, FileMode mode, FileAccess access, FileShare share)
		{
			try { return new FileStream(fileName, mode, access, share); }
			catch (IOException) { return null; }
		}

		public virtual long Seek(Stream stream, long offset, SeekOrigin origin) { return stream.Seek(offset, origin); }

		public virtual int Read(Stream stream, IntPtr buffer, int count)
		{
			byte[] data = new byte[count];
			int total = 0, read;
			while (total < count && (read = stream.Read(data, total, count - total)) > 0)
				total += read;
			Marshal.Copy(data, 0, buffer, total);
			return total;
		}

		public virtual int Write(Stream stream, IntPtr buffer, int count)
		{
			byte[] data = new byte[count];
			Marshal.Copy(buffer, data, 0, count);
			stream.Write(data, 0, count);
			return count;
		}

		public virtual void Close(Stream stream) { stream.Close(); }
	}

	/// <summary>
	/// A bitmap of the host: rows of BytesPerLine bytes, top row first when ViewPerspective is 1;
	/// 24 bits a pixel are blue, green, red.
	/// </summary>
	public class BitmapHandle
	{
		public int Width;
		public int Height;
		public int BitsPerPixel;
		public int ViewPerspective = 1;
		public int XResolution = 300;
		public int YResolution = 300;
		public byte[] Data;

		public int BytesPerLine { get { return ((Width * BitsPerPixel + 31) / 32) * 4; } }

		/// <summary>Makes room for the pixels; all white.</summary>
		public void Allocate(int width, int height, int bitsPerPixel)
		{
			Width = width;
			Height = height;
			BitsPerPixel = bitsPerPixel;
			Data = new byte[BytesPerLine * height];
			for (int i = 0; i < Data.Length; i++) Data[i] = 0xFF;
		}
	}

	public struct RGBQUAD
	{
		public byte rgbBlue;
		public byte rgbGreen;
		public byte rgbRed;
		public byte rgbReserved;
	}

	public class SAVEFILEOPTION
	{
		public int Flags;
	}

	public class SAVEFILESTRUCT
	{
		public RGBQUAD[] aOutPalette = new RGBQUAD[256];
	}

	public class INFODISPATCH
	{
		public string pszFile;
		public KernelCodecsRedirects pRedirects;
		public int nPage;
		public int nResolution;
		// Filled by the filter.
		public int nTotalPages;
		public int nWidth;
		public int nHeight;
		public int nBitsPerPixel;
		public int nXResolution;
		public int nYResolution;
	}

	public class LOADDISPATCH
	{
		public string pszFile;
		public KernelCodecsRedirects pRedirects;
		public int nPage;
		public int nResolution;
		public BitmapHandle pBitmap;
	}

	public class SAVEDISPATCH
	{
		public string pszFile;
		public KernelCodecsRedirects pRedirects;
		public int nFormat;
		public int nBits;
		public uint uFlags;
		public BitmapHandle pBitmap;
		public object pfnCallback;
		public object pUserData;
		public SAVEFILEOPTION pSaveFileOption = new SAVEFILEOPTION();
		public SAVEFILESTRUCT pSaveFile = new SAVEFILESTRUCT();

		/// <summary>
		/// Copies nLines rows of bitmap from row nRow on (0 the top row) to the address pBuffer,
		/// BytesPerLine bytes a row; returns 1.
		/// </summary>
		public int SaveFileGetRows(BitmapHandle pBitmap, BitmapHandle bitmap, long pBuffer, uint nRow, int nLines, uint uFlags, object pfnCallback, object pUserData, SAVEFILESTRUCT pSaveFile)
		{
			int bytes = bitmap.BytesPerLine;
			for (int i = 0; i < nLines; i++)
				Marshal.Copy(bitmap.Data, ((int)nRow + i) * bytes, new IntPtr(pBuffer + (long)i * bytes), bytes);
			return 1;
		}
	}

	public class DELETEPAGEDISPATCH
	{
		public string pszFile;
		public KernelCodecsRedirects pRedirects;
		public int nPage;
	}
}
