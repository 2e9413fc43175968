/*
 * A panel that hosts a NoBlinkPanel showing one image. The image is kept inside the viewer minus
 * padding on every side and shrunk with its aspect ratio when it does not fit. A MagnifyGlass can
 * optionally be shown while the left button is held. Load or the Image setter calls load, which
 * records the aspect ratio and passes the image to the display panel and the glass. resize runs on
 * Resize or Show and sets the display panel's size. Load first calls reset, which disposes the
 * previous image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Configuration;
using System.Windows.Forms;

namespace Dornedex.Core.WinForm
{
	public class ImageViewer : Panel
	{
		#region Members

		private NoBlinkPanel picPanel;
		private Image image;	
		private double aspectRatio;
		private int padding;
		private MagnifyGlass magnifier;
		private bool isMagnified;
		private bool isMagnifyGlassEnabled;

		#endregion

		#region Construction

		public ImageViewer() : base()
		{
			isMagnified = false;

			// Load the padding data.
			try
			{
				// A missing ImageViewerPadding key makes ToString throw on null, and a non-numeric
				// value fails to parse; both fall back to 10 pixels.
				padding = int.Parse(ConfigurationSettings.AppSettings["ImageViewerPadding"].ToString());
			}
			catch 
			{
				padding = 10;
			}

			// Initialize the picture.
			picPanel = new NoBlinkPanel();
			picPanel.Location = new Point(padding, padding);
			
			// Bind the events.
			picPanel.MouseDown += new MouseEventHandler(picPanel_MouseDown);
			picPanel.MouseMove += new MouseEventHandler(picPanel_MouseMove);
			picPanel.MouseUp += new MouseEventHandler(picPanel_MouseUp);
			picPanel.BringToFront();

			// Initialize the magnify glass.
			magnifier = new MagnifyGlass();
			// The glass is attached from the start, but isMagnifyGlassEnabled begins false, so the
			// mouse handlers ignore it until MagnifyGlass(true) is called.
			picPanel.Controls.Add(magnifier);
			this.Controls.Add(picPanel);

			this.Resize += new EventHandler(imageViewer_Resize);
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
				// The display panel and the aspect ratio follow the new image, as with Load.
				if (image != null) load();
			}
		}

		public int Padding
		{
			get
			{
				return padding;
			}

			set
			{
				padding = value;
				// Only the position moves here; the display size is recomputed on the next Resize
				// or Show.
				picPanel.Location = new Point(padding, padding);
			}
		}

		#endregion

		#region Method

		/// <summary>
		/// Disabling removes and disposes the glass. Enabling creates one if needed and gives it
		/// the current image.
		/// </summary>
		public void MagnifyGlass(bool enable)
		{
			isMagnifyGlassEnabled = enable;

			if (isMagnifyGlassEnabled)
			{
				if (magnifier == null)
				{
					magnifier = new MagnifyGlass();
				}

				magnifier.Image = image;
				picPanel.Controls.Add(magnifier);
			}
			else
			{
				if (magnifier != null)
				{
					picPanel.Controls.Remove(magnifier);
					magnifier.Dispose();
					magnifier = null;
				}
			}
		}

		public void Clear()
		{
			reset();
		}

		public void Load(string file)
		{
			reset();
			// Image.FromFile keeps the file open until the image is disposed, which happens in
			// reset on the next Load or Clear.
			image = System.Drawing.Image.FromFile(file);
			load();
		}

		public void Load(Image image)
		{
			reset();
			// The viewer takes ownership: a later Load or Clear disposes this image, so the caller
			// must not keep using it.
			this.image = image;
			load();
		}

		/// <summary>
		/// Hides Control.Show; it only recomputes the picture size and does not change visibility.
		/// </summary>
		public void Show()
		{
			if (image != null)
			{
				resize();
			}
		}

		private void imageViewer_Resize(object sender, System.EventArgs e)
		{
			// The size check skips layout while the viewer has no area, for example when
			// minimized.
			if (image != null && Size.Width > 0 && Size.Height > 0)
			{
				resize();
				this.Invalidate(true);
			}
		}

		private void picPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if (isMagnifyGlassEnabled && image != null && e.Button == MouseButtons.Left)
			{
				isMagnified = true;
				// Mouse coordinates are relative to picPanel, which is also the glass's parent, so
				// MoveTo can centre the glass on the cursor directly.
				magnifier.MoveTo(new Point(e.X, e.Y));
				magnifier.Show();
				this.Invalidate(true);
				
			}
		}

		private void picPanel_MouseMove(object sender, MouseEventArgs e)
		{
			if (isMagnifyGlassEnabled && image != null && isMagnified)
			{
				magnifier.MoveTo(new Point(e.X, e.Y));
			}
		}

		private void picPanel_MouseUp(object sender, MouseEventArgs e)
		{	
			if (isMagnifyGlassEnabled && image != null)
			{
				// Any button release hides the glass, not only the left button.
				magnifier.Hide();
				isMagnified = false;
				this.Invalidate(true);
			}
		}

		private void load()
		{
			// Width over height; a 1600×1200 image gives 1.333.
			aspectRatio = (double)image.Width / image.Height;
			picPanel.Image = image;

			if (isMagnifyGlassEnabled) magnifier.Image = image;
			
			this.Invalidate(true);
		}

		private void resize()
		{
			if (image != null)
			{
				// Calculate the maximum size of the picture box.
				Size maxSize = this.Size;
				maxSize.Height -= padding * 2;
				maxSize.Width -= padding * 2;

				// Calculate the preferred size of the picture box.
				Size preferredSize = this.Size;

				if (this.Size.Height > 0 && this.Size.Width > 0)
				{
					// Unless it needs to shrink, keep the original size of the image.
					if (image.Height > maxSize.Height || image.Width > maxSize.Width)
					{
						// If the height concern.
						if (preferredSize.Width / preferredSize.Height > aspectRatio)
						{
							preferredSize.Width = (int)(preferredSize.Height * aspectRatio);
						}
						// If the with concern.
						else
						{
							// Example: viewer 820×620 with padding 10 gives a maximum of 800×600
							// for a 1600×1200 image. The integer quotient 820 / 620 = 1 is not
							// above 1.333, so the height becomes 820 / 1.333 = 615.
							preferredSize.Height = (int)(preferredSize.Width / aspectRatio);
						}
					
						// If the height exceed then shrink the height first.
						if (preferredSize.Height > maxSize.Height)
						{
							// Continuing: 615 > 600, so the width becomes 820 × 600 / 615 = 800
							// and the height 600. The width check below then finds 800 not above
							// 800.
							preferredSize.Width = (int)(preferredSize.Width * ((double)maxSize.Height / preferredSize.Height));
							preferredSize.Height = maxSize.Height;
						}
						// Otherwise the width calculated will be exceed.
						if (preferredSize.Width > maxSize.Width)
						{
							preferredSize.Height =(int)(preferredSize.Height * ((double)maxSize.Width / preferredSize.Width));
							preferredSize.Width = maxSize.Width;
						}
					}
					else
					{
						// An image that fits is shown at its natural size and never enlarged.
						preferredSize = image.Size;
					}

					// Only the size changes; the location stays at (padding, padding), so the
					// picture sits at the top left.
					picPanel.Size = preferredSize;
				}
			}
		}

		private void reset()
		{
			if (image != null) 
			{
				image.Dispose();
				image = null;
			}

			if (picPanel.Image != null) 
			{
				picPanel.Image.Dispose();
				picPanel.Image = null;
			}

			// Forces a collection right after disposing, so memory held by the released image is
			// reclaimed immediately.
			GC.Collect();
		}

		#endregion		
	}
}
