/*
 * Copies a bitmap's raw rows into a managed byte array once, so pixels can be read by coordinate
 * without keeping the bitmap locked. The index and bit arithmetic assume one bit per pixel, with
 * the most significant bit first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Dornedex.DataScanner.ImageProcessing
{
	public class BitMapStructure
	{
		public const int PixelPerByte = 8;
		private byte[] byteArray;
		private int stride;

		public BitMapStructure(Bitmap bmp)
		{
			BitmapData bitMapData = bmp.LockBits(
				new Rectangle(new Point(), bmp.Size),
				ImageLockMode.ReadOnly,
				bmp.PixelFormat);
			this.stride = bitMapData.Stride;
			int byteArrayLength = this.stride * bmp.Height;
			this.byteArray = new byte[byteArrayLength];
			Marshal.Copy(bitMapData.Scan0, this.byteArray, 0, byteArrayLength);
			bmp.UnlockBits(bitMapData);
			GC.Collect();
		}
		
		#region Byte Manipulations

		/// <summary>
		/// A cleared bit counts as black. For x = 10, i is 2, so the shift moves the bit worth 32
		/// into the 128 position.
		/// </summary>
		public bool isBlackBit(int byteValue, int x)
		{
			int i = x % PixelPerByte;
			return ((byteValue << i) & 128) == 0;
		}
		
		public int GetByteValue(int x, int y)
		{
			return byteArray[getArrayIndex(x, y)];
		}

		public int GetByteValue(Point pt)
		{
			return byteArray[getArrayIndex(pt)];
		}
	
		private int getArrayIndex(int x, int y)
		{
			// Eight pixels share a byte. With stride 216, the point (10, 3) reads byte 648 + 1 =
			// 649.
			return stride * y + x / PixelPerByte;
		}

		private int getArrayIndex(Point pt)
		{
			return stride * pt.Y + pt.X / PixelPerByte;
		}
		#endregion
	}
}
