/*
 * A panel that paints its image stretched to its own size and does all painting itself to avoid
 * flicker. Setting Image discards the cached bitmap. The next OnPaint renders the image into a
 * bitmap the size of the panel using bilinear interpolation. Later paints only copy that bitmap to
 * the screen.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dornedex.Core.WinForm
{
	public class NoBlinkPanel : Panel
	{
		#region Data Members

		private Image image;
		private Bitmap bitmap;

		#endregion

		#region Construction
		public NoBlinkPanel()
		{
			image = null;
			bitmap = null;
			// With UserPaint and AllPaintingInWmPaint set, plus the empty OnPaintBackground, the
			// background is never erased separately, which is what prevents the flash.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
		}

		#endregion

		#region Properties

		public Image Image
		{
			get
			{
				return image;
			}

			set
			{
				image = value;
				// Disposes the old cache so it is rebuilt from the new image on the next paint.
				if (bitmap != null) bitmap.Dispose();
				bitmap = null;
				Invalidate();
			}
		}

		#endregion

		#region Overriden Method

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle pictureBoxSize = new Rectangle(0, 0, Width, Height);
			
			// If no image set
			if (image == null)
			{
				// Background erasing is off, so without an image the panel must fill itself with
				// BackColor.
				using (SolidBrush brush = new SolidBrush(BackColor))
					e.Graphics.FillRectangle(brush, pictureBoxSize);
			}
			else
			{
				Rectangle imageSize = new Rectangle(0, 0, image.Width, image.Height);

				// Create the bitmap.
				if (bitmap == null)
				{
					// The cache keeps the panel's size at this paint. Only assigning Image
					// rebuilds it; otherwise later paints stretch it to the current size. A zero
					// width or height makes the Bitmap constructor throw.
					bitmap = new Bitmap(pictureBoxSize.Width, pictureBoxSize.Height);
					using (Graphics bmpGraphics = Graphics.FromImage(bitmap))
					{
						// Set the interpolation mode.
						bmpGraphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
						
						// Draw the image to memory.
						bmpGraphics.DrawImage(this.image, pictureBoxSize, imageSize, 
							GraphicsUnit.Pixel);
					}
				}
				
				// Paint the bitmap to screen.
				imageSize = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
				e.Graphics.DrawImage(bitmap, pictureBoxSize, imageSize, GraphicsUnit.Pixel);
			}
			
			// Calls the base so that Paint event subscribers still run after the image is drawn.
			base.OnPaint(e);
		}

		#endregion

	}
}
