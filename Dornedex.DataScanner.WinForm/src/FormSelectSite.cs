/*
 * Lets the user pick one site or group entry returned by a SOAP server, and records the choice in
 * a token shared with the caller. On load, the token's site id is reset to -1 and a wait form is
 * shown. GetSites then runs on a worker thread while the UI thread pumps messages until that
 * thread ends. GetSites fills the list rows and their hashtable tags through helpers that Invoke
 * onto the UI thread. Selecting a row calls GetSelectedItem, which asks the server to set the
 * affiliation and copies the row's details into the token. IsSelected reports the outcome after
 * the dialog closes.
 */
using System;
using Dornedex.DataScanner.Configuration;
using Dornedex.DataScanner.Helper;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.WebService;
using Dornedex.Utility;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Resources;
using Dornedex.Core.WinForm;

namespace Dornedex.DataScanner.WinForm
{
	/// <summary>
	/// Summary description for FormSelectSite.
	/// </summary>
	public class FormSelectSite : Form
	{
		private Label lblInstruction1;
		private Label lblInstruction2;
		private ListView lvSite;
		private ColumnHeader colHeader1;
		private ColumnHeader colHeader2;
		private ColumnHeader colHeader3;
		private Button btnCancel;

		private Configuration.Configuration config;
		/// <summary>
		/// Shared with the caller; SiteId, SiteName, ViewName and UserType are written here.
		/// </summary>
		private Type.Token token;

		/// <summary>
		/// Ids taken from the selected row's tag and sent by SetUserGroupSiteAff.
		/// </summary>
		private int usaId;
		/// <summary>
		/// Stays 0 when the selected row carries no group id.
		/// </summary>
		private int ugaId;
		/// <summary>
		/// Column of the last sort. Because it starts at 0 and Sorting starts as None, a first
		/// click on column 0 still sorts ascending.
		/// </summary>
		private int sortedColIndex;

		/// <summary>
		/// This is required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormSelectSite(Configuration.Configuration config, Type.Token token)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.config = config;
			this.token = token;
		}

		/// <summary>
		/// False after Load resets SiteId to -1, and stays false unless the server returns a site
		/// id of 0 or more.
		/// </summary>
		public bool IsSelected
		{
			get 
			{
				return(token.SiteId >= 0);
			}
		}

		public int SiteCount{ get { return( lvSite.Items.Count); } }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormSelectSite));
			this.lblInstruction1 = new System.Windows.Forms.Label();
			this.lblInstruction2 = new System.Windows.Forms.Label();
			this.lvSite = new System.Windows.Forms.ListView();
			this.colHeader1 = new System.Windows.Forms.ColumnHeader();
			this.colHeader2 = new System.Windows.Forms.ColumnHeader();
			this.colHeader3 = new System.Windows.Forms.ColumnHeader();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInstruction1
			// 
			this.lblInstruction1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblInstruction1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblInstruction1.Location = new System.Drawing.Point(8, 8);
			this.lblInstruction1.Name = "lblInstruction1";
			this.lblInstruction1.Size = new System.Drawing.Size(504, 16);
			this.lblInstruction1.TabIndex = 1;
			this.lblInstruction1.Text = "instruction 1";
			// 
			// lblInstruction2
			// 
			this.lblInstruction2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblInstruction2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblInstruction2.ForeColor = System.Drawing.Color.Green;
			this.lblInstruction2.Location = new System.Drawing.Point(8, 32);
			this.lblInstruction2.Name = "lblInstruction2";
			this.lblInstruction2.Size = new System.Drawing.Size(504, 40);
			this.lblInstruction2.TabIndex = 2;
			this.lblInstruction2.Text = "instruction 2";
			// 
			// lvSite
			// 
			this.lvSite.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lvSite.Alignment = System.Windows.Forms.ListViewAlignment.Default;
			this.lvSite.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvSite.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvSite.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.colHeader1,
																					 this.colHeader2,
																					 this.colHeader3});
			this.lvSite.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lvSite.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvSite.FullRowSelect = true;
			this.lvSite.GridLines = true;
			this.lvSite.LabelWrap = false;
			this.lvSite.Location = new System.Drawing.Point(8, 72);
			this.lvSite.MultiSelect = false;
			this.lvSite.Name = "lvSite";
			this.lvSite.Size = new System.Drawing.Size(504, 376);
			this.lvSite.TabIndex = 3;
			this.lvSite.View = System.Windows.Forms.View.Details;
			this.lvSite.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvSite_ColumnClick);
			this.lvSite.SelectedIndexChanged += new System.EventHandler(this.lvSite_SelectedIndexChanged);
			// 
			// colHeader1
			// 
			this.colHeader1.Text = "Site Name";
			this.colHeader1.Width = 250;
			// 
			// colHeader2
			// 
			this.colHeader2.Text = "Site ID";
			this.colHeader2.Width = 75;
			// 
			// colHeader3
			// 
			this.colHeader3.Text = "Available Groups/Views";
			this.colHeader3.Width = 150;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCancel.Location = new System.Drawing.Point(224, 464);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// FormSelectSite
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 16);
			this.ClientSize = new System.Drawing.Size(522, 498);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lvSite);
			this.Controls.Add(this.lblInstruction2);
			this.Controls.Add(this.lblInstruction1);
			this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSelectSite";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Site or Group";
			this.TopMost = true;
			this.Resize += new System.EventHandler(this.FormSelectSite_Resize);
			this.Load += new System.EventHandler(this.FormSelectSite_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void GetSites ()
		{
			try
			{
				string serverUrl = config.GetWebPath();
				SoapHelper sh = new SoapHelper(config, token);

				System.Configuration.Configuration rootWebConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None); 
				string methodName;
				// The app setting "UIVersion" picks the server method. The value "12" selects one
				// name and any other value selects the other.
				if (rootWebConfig.AppSettings.Settings["UIVersion"].Value == "12")
					methodName = "GetUserGroupSiteAff";
				else
					methodName = "GetUserGroupSiteAff123";
				sh.CallSoapServer (serverUrl, serverUrl, "soap_server.php", methodName);
				// Each "item" element becomes a row with district, school, usertype, siteid and
				// usaid, and optionally groupname and ugaid.
				DataTable dt = sh.GetXmlElementArray ("item");

				for  (int x = 0; x<dt.Rows.Count; x++)
				{
					Hashtable h = new Hashtable ();

					string	district	= (string)dt.Rows[x]["district"];
					string	school		= (string)dt.Rows[x]["school"];
					string	userType	= (string)dt.Rows[x]["usertype"];
					// A teacher gets "My Students" and any other user type gets "All Students". A
					// non-empty groupname below replaces this.
					string	viewName	= (userType == "teacher") ? "My Students" : "All Students";
					// An empty school falls back to the district name.
					string	siteName		= (school.Length > 0) ? school : district;
					int		siteID		= int.Parse((string)dt.Rows[x]["siteid"]);

					// A missing groupname column or an unparsable ugaid is swallowed here.
					// viewName may already hold the group name while no ugaid key is stored.
					try
					{
						if (dt.Rows[x]["groupname"].ToString().Length > 0)
						{
							viewName = (string)dt.Rows[x]["groupname"];
							h.Add("ugaid", int.Parse((string)dt.Rows[x]["ugaid"]));
						}
					}
					catch{}

					// A parse failure here skips the rest of the loop and goes to the outer catch.
					h.Add("usaid", int.Parse(dt.Rows[x]["usaid"].ToString()));
					h.Add("sitename", siteName);
					h.Add("usertype", userType);
					h.Add("viewname", viewName);

					// The cell order matches the column headers: name, id, view.
					updateSiteItems (new ListViewItem (new string [] {
                                              siteName,
                                              siteID.ToString(),
                                              viewName
                                              }));

					// Index x matches the item just added, because items are appended in loop
					// order.
					updateSiteItemsTag (h, x);
				}

                // With a single choice the site is taken without user input and the dialog closes,
                // on the dialog's own thread. BeginInvoke posts there even while the dialog is
                // still loading, when Invoke may run the call in place; EndInvoke waits for it.
                this.EndInvoke(this.BeginInvoke(new MethodInvoker(delegate
                {
                    // Zero rows or several rows leave the dialog open for the user.
                    if (lvSite.Items.Count == 1)
                    {
                        lvSite.Items[0].Selected = true;
                        GetSelectedItem();
                        Close();
                    }
                })));
			}
			catch (Exception ex)
			{
				// Rows added before the failure remain in the list.
				MessageBox.Show(ex.Message, "SOAP Server Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

        private delegate void updateSiteItemsTagDelegate ( Hashtable thisH, int thisPosition );
        /// <summary>
        /// When called from the worker thread, Invoke blocks until the UI thread has set the tag.
        /// </summary>
        private void updateSiteItemsTag ( Hashtable thisH, int thisPosition )
        {
            if (this.lvSite.InvokeRequired)
            {
                updateSiteItemsTagDelegate d = new updateSiteItemsTagDelegate(updateSiteItemsTag );
                this.lvSite.Invoke(d, new object[] {thisH, thisPosition} );
            }
            else lvSite.Items[thisPosition].Tag = thisH;
        }

		private delegate void updateSiteItemsDelegate ( ListViewItem newListViewItem );
		/// <summary>
		/// Called from the worker thread, it marshals the add onto the UI thread and waits for it.
		/// </summary>
		private void updateSiteItems ( ListViewItem newListViewItem)
		{
			if (lvSite.InvokeRequired)
			{
				updateSiteItemsDelegate d = new updateSiteItemsDelegate(updateSiteItems );
				this.lvSite.Invoke(d, new object[] { newListViewItem } );
			}
			else
			{
				this.lvSite.Items.Add(newListViewItem);
			}
		}

		private void GetSelectedItem ()
		{
            // With nothing selected, the token is left unchanged.
            if (lvSite.SelectedItems.Count > 0)
            {
                Hashtable h = (Hashtable)lvSite.SelectedItems[0].Tag;
                this.usaId = (int)h["usaid"];
                this.ugaId = h.ContainsKey("ugaid") ? (int)h["ugaid"] : 0;

				// A usaId of 0 or less skips the server call, so SiteId keeps its prior value (-1
				// after Load) and the failure message appears.
				if (usaId > 0)
					token.SiteId = SetUserGroupSiteAff ();

                // For example, a returned 5 copies name, view and user type into the token, while
                // -1 from an error shows the message.
                if (token.SiteId >= 0)
                {
                    token.SiteName = (string)h["sitename"];
					token.ViewName = (string)h["viewname"];
					token.UserType = (string)h["usertype"];
                }
                else
                {
                    MessageBox.Show("Site selection failed.", "Critical Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
		}

		/// <summary>
		/// Sends usaid and ugaid and parses the "return" element as the site id. Any exception
		/// shows a message and yields -1.
		/// </summary>
		private int SetUserGroupSiteAff ()
		{
			try
			{
				ListHelper par = new ListHelper ();
				par.Add ("usaid", usaId);
				par.Add ("ugaid", ugaId);
				string serverUrl = config.GetWebPath();
				SoapHelper sh = new SoapHelper (config, token);
				ConstantHelper ch = new ConstantHelper ();

				sh.CallSoapServer (serverUrl, serverUrl, "soap_server.php", ch.WS_METHOD_SETSITE, par);

                return int.Parse(sh.GetXmlElementValue("return"));
			}
			catch (Exception ex)
			{
				MessageBox.Show("SetUserGroupSiteAff: " + ex.Message, "Critical Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return -1;
			}
		}

		private void FormSelectSite_Resize(object sender, System.EventArgs e)
		{
			// The list fills the height left after the button, both labels and a 50 px margin. For
			// example, 498 - 23 - 16 - 40 - 50 = 369.
			this.lvSite.Height = this.ClientSize.Height - this.btnCancel.Height - this.lblInstruction1.Height - this.lblInstruction2.Height - 50;
		}

		private void FormSelectSite_Load(object sender, System.EventArgs e)
		{
			lblInstruction1.Text = "Please select the site or group that you would like to work within.\n";
			lblInstruction2.Text = "Clicking \"My Students\" grants you access only to students that you teach/have taught.\n" +
								   "Clicking \"All Students\" grants you access to all students at the site.\n";
			// Reset so that IsSelected stays false unless a selection succeeds.
			token.SiteId = -1;

			using (FormPleaseWait formPleaseWait = new FormPleaseWait ())
			{
				formPleaseWait.Show ();
				Thread thread = new Thread (new ThreadStart (GetSites));
				thread.Start ();

				// Pumping messages keeps the wait form painted and lets the worker's Invoke calls
				// run. Load returns only after GetSites ends.
				while (thread.IsAlive)
					Application.DoEvents ();
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void lvSite_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            GetSelectedItem();
            // On failure the dialog stays open so another row can be chosen.
            if (token.SiteId >= 0) Close();
		}

		private void lvSite_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Clicking the same column reverses the order, and a new column starts ascending.
			if (sortedColIndex == e.Column)
			{
				// Determine what the last sort order was and sort in the opposite direction
				if (lvSite.Sorting == SortOrder.Ascending)
				{
					lvSite.Sorting = SortOrder.Descending;
				}
				else
				{
					lvSite.Sorting = SortOrder.Ascending;
				}
			}
			else
			{
				// New column, sort ascending
				lvSite.Sorting = SortOrder.Ascending;
			}
			
			sortedColIndex = e.Column;

			// Call the sort method to manually sort
			lvSite.ListViewItemSorter = new ListViewItemComparer(e.Column, lvSite.Sorting);
			lvSite.Sort();
		}
	}
}
