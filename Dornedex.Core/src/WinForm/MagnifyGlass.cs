/*
 * A PictureBox that, while visible, draws an unscaled crop of its image around the source pixel
 * matching the cursor in its parent. Because the parent shows the image shrunk, this appears
 * magnified. MoveTo records the cursor and centres the box on it, and the Paint handler maps the
 * cursor into image coordinates.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Dornedex.Core.WinForm
{
	public class MagnifyGlass : PictureBox
	{
		#region Constants

		private const int BoxHeight = 300;
		private const int BoxWidth = 300;

		#endregion

		#region Data Members

		private Image image;
		private int mouseX;
		private int mouseY;

		#endregion

		#region Construction

		public MagnifyGlass()
		{
			construct(new Size(MagnifyGlass.BoxWidth, MagnifyGlass.BoxHeight));
		}

		public MagnifyGlass(Size size)
		{
			construct(size);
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
			}
		}
	
		#endregion

		#region Method

		/// <summary>
		/// Show and Hide hide the inherited members and only toggle Visible.
		/// </summary>
		public void Show()
		{
			this.Visible = true;
		}

		public void Hide()
		{
			this.Visible = false;
		}

		public void MoveTo(Point location)
		{
			mouseX = location.X;
			mouseY = location.Y;

			// Centres the box on the point: a 300×300 box moved to (400, 300) is placed at (250,
			// 150).
			this.Location = new Point(mouseX - this.Size.Width / 2, mouseY - this.Size.Height / 2);
			this.Invalidate();
		}

		private void construct(Size size)
		{
			this.BackColor = Color.White;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Size = size;
			this.Visible = false;
			this.Paint += new PaintEventHandler(magnifyGlass_Paint);
		}

		private void magnifyGlass_Paint(object sender, PaintEventArgs e)
		{
			// Painting needs Image set and a parent. Example: parent 800 wide, image 1600 wide,
			// cursor at x 400 gives 400 × 1600 / 800 − 150 = 650, so image columns 650 to 950 are
			// drawn at full scale.
			int left = (int)(mouseX * (float)image.Width / this.Parent.ClientSize.Width) - this.Size.Width / 2;
			int top = (int)(mouseY * (float)image.Height / this.Parent.ClientSize.Height) - this.Size.Height / 2;

			e.Graphics.SmoothingMode = SmoothingMode.HighSpeed;
			e.Graphics.DrawImage(image, new Rectangle(new Point(0, 0), this.Size), left, top, 
				this.Size.Width, this.Size.Height, GraphicsUnit.Pixel);
		}

		#endregion
	}
}
