/*
 * Lays out a fixed-border dialog entirely in code: a message label above a top-down column of
 * buttons, which the caller adds one per AddButton call before showing it. The form and the button
 * panel both auto-size, so the window grows with each button added.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dornedex.Utility
{
	/// <summary>
	/// A modal message with buttons of the caller's choosing; ShowDialog returns the result of the
	/// button clicked.
	/// </summary>
	public class DialogBox : Form
	{
		private Label lblMessage;
		private FlowLayoutPanel panelButtons;

		public DialogBox()
		{
			this.lblMessage = new Label();
			this.panelButtons = new FlowLayoutPanel();
			this.SuspendLayout();

			this.lblMessage.Location = new Point(12, 12);
			this.lblMessage.Size = new Size(396, 80);

			this.panelButtons.FlowDirection = FlowDirection.TopDown;
			this.panelButtons.Location = new Point(12, 100);
			this.panelButtons.Size = new Size(396, 10);
			this.panelButtons.AutoSize = true;

			this.ClientSize = new Size(420, 110);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.panelButtons);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.AutoSize = true;
			this.ResumeLayout(false);
		}

		public string Caption
		{
			get { return this.Text; }
			set { this.Text = value; }
		}

		public string Message
		{
			get { return this.lblMessage.Text; }
			set { this.lblMessage.Text = value; }
		}

		public void AddButton(string text, DialogResult result)
		{
			Button button = new Button();
			button.Text = text;
			// A button that carries a DialogResult closes the modal form with that value when
			// clicked, so no click handler is needed.
			button.DialogResult = result;
			button.Size = new Size(390, 26);
			this.panelButtons.Controls.Add(button);
			// When several buttons use Cancel, the last one added is the one that answers the
			// Escape key.
			if(result == DialogResult.Cancel)
				this.CancelButton = button;
		}
	}
}
