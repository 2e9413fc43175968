/*
 * Shows a percentage progress bar, a message line and a Cancel button. Callers push progress
 * through UpdateProgress and subscribe to CancelCallBack to learn when Cancel is clicked. The form
 * has no control box, and the click handler only invokes the callback, so closing the form is left
 * to the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dornedex.Core.WinForm
{
	public delegate void CancelOperationCallBack();

	public class FormInProgress : System.Windows.Forms.Form
	{
		private CancelOperationCallBack cancelCallBack;
		private System.Windows.Forms.Label lblPercentCompleted;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label lblMessage;

		public event CancelOperationCallBack CancelCallBack
		{
			// Synchronized locks the instance during add and remove, so concurrent subscriptions
			// cannot drop each other's handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				cancelCallBack += value;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				cancelCallBack -= value;
			}
		}

		private System.ComponentModel.Container components = null;

		public FormInProgress()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			progressBar.Minimum = 0;
			progressBar.Maximum = 100;
			progressBar.Value = 0;
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormInProgress));
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.lblPercentCompleted = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(24, 24);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(328, 20);
			this.progressBar.Step = 1;
			this.progressBar.TabIndex = 0;
			// 
			// lblPercentCompleted
			// 
			this.lblPercentCompleted.Location = new System.Drawing.Point(360, 26);
			this.lblPercentCompleted.Name = "lblPercentCompleted";
			this.lblPercentCompleted.Size = new System.Drawing.Size(40, 16);
			this.lblPercentCompleted.TabIndex = 1;
			this.lblPercentCompleted.Text = "100%";
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(24, 48);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(328, 16);
			this.lblMessage.TabIndex = 2;
			this.lblMessage.Text = "Message";
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(320, 64);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// FormInProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(404, 96);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.lblPercentCompleted);
			this.Controls.Add(this.progressBar);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormInProgress";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Please Wait ...";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.FormInProgress_Load);
			this.ResumeLayout(false);

		}

		public void UpdateProgress(string message, int current, int total)
		{
			// Integer percentage: current 37 of total 150 gives 3700 / 150 = 24. A total of 0
			// throws, and a result outside 0 to 100 is rejected by ProgressBar.Value.
			progressBar.Value = current * 100 / total;
			lblPercentCompleted.Text = string.Format("{0}%", progressBar.Value);
			lblMessage.Text = message;
		}

		private void FormInProgress_Load(object sender, System.EventArgs e)
		{
			// On load, replaces the designer placeholder texts "100%" and "Message" with 0% and an
			// empty message.
			UpdateProgress("", 0, 100);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// With no subscriber, clicking Cancel does nothing.
			if (cancelCallBack != null)
			{
				cancelCallBack();
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
