using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Dornedex.DataScanner.Helper
{
    /// <summary>
    /// Image conversions for the scanned pages and the exam template.
    /// </summary>
    public sealed class ImageHelper
    {
        /// <summary>
        /// Pixels darker than this (0 to 255) become black.
        /// </summary>
        private const int BLACK_LEVEL = 128;

        private ImageHelper( )
        {
        }

        /// <summary>
        /// Returns a new 1bpp bitmap of the same size whose palette is [black, white], so a 0 bit
        /// is a black pixel; the source is left as it is.
        /// </summary>
        public static Bitmap ConvertToBitonal( Bitmap original )
        {
            int width = original.Width;
            int height = original.Height;
            byte[] source;
            int sourceStride;

            using ( Bitmap rgb = new Bitmap( width, height, PixelFormat.Format32bppArgb ) )
            {
                using ( Graphics g = Graphics.FromImage( rgb ) )
                {
                    g.Clear( Color.White );
                    g.DrawImage( original, 0, 0, width, height );
                }
                BitmapData data = rgb.LockBits( new Rectangle( 0, 0, width, height ), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb );
                sourceStride = data.Stride;
                source = new byte[ sourceStride * height ];
                Marshal.Copy( data.Scan0, source, 0, source.Length );
                rgb.UnlockBits( data );
            }

            Bitmap bitonal = new Bitmap( width, height, PixelFormat.Format1bppIndexed );
            BitmapData bits = bitonal.LockBits( new Rectangle( 0, 0, width, height ), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed );
            byte[] target = new byte[ bits.Stride * height ];

            for ( int y = 0; y < height; y++ )
            {
                for ( int x = 0; x < width; x++ )
                {
                    int i = y * sourceStride + x * 4;
                    // Blue, green and red, weighted as luminance.
                    int level = ( source[ i ] * 114 + source[ i + 1 ] * 587 + source[ i + 2 ] * 299 ) / 1000;
                    if ( level >= BLACK_LEVEL )
                        target[ y * bits.Stride + x / 8 ] |= ( byte ) ( 0x80 >> ( x % 8 ) );
                }
            }

            Marshal.Copy( target, 0, bits.Scan0, target.Length );
            bitonal.UnlockBits( bits );
            return bitonal;
        }

        /// <summary>
        /// Reads the file's image into a new bitmap; the file is not held open afterwards.
        /// </summary>
        public static Bitmap ConvertToGdiPlusImage( string fileName )
        {
            using ( MemoryStream stream = new MemoryStream( File.ReadAllBytes( fileName ) ) )
            using ( Image image = Image.FromStream( stream ) )
            {
                return new Bitmap( image );
            }
        }
    }
}
