/*
 * Builds a fixed 400 by 130 white startup window that shows the application's product name in
 * large bold type and, below it, the product version followed by a loading note. It has no control
 * box and no taskbar entry.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dornedex.DataDirector.Core.WinForm
{
	/// <summary>
	/// Shown while the program starts: the product name and version.
	/// </summary>
	public class FormSplash : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblVersion;

		public FormSplash()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			// Layout is suspended while the labels are placed and sized, so the form lays out
			// once, at the end of the constructor.
			this.SuspendLayout();
			this.lblProduct.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
			this.lblProduct.Location = new System.Drawing.Point(20, 30);
			this.lblProduct.Size = new System.Drawing.Size(360, 40);
			// Application.ProductName and ProductVersion come from the entry assembly's
			// attributes.
			this.lblProduct.Text = Application.ProductName;
			this.lblVersion.Location = new System.Drawing.Point(22, 80);
			this.lblVersion.Size = new System.Drawing.Size(360, 20);
			this.lblVersion.Text = "Version " + Application.ProductVersion + "   Loading ...";
			this.BackColor = System.Drawing.Color.White;
			// The 360-wide labels start at x 20 and 22, so they fit within this 400 client width.
			this.ClientSize = new System.Drawing.Size(400, 130);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lblVersion);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = Application.ProductName;
			this.ResumeLayout(false);
		}
	}
}
