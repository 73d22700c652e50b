/*
 * Edits a NavigatorAutoSelectSource value through a four-item checklist. The ItemCheck handler
 * keeps the checks consistent, and AutoSelect maps check states to and from the flags.
 */
namespace App.Internal
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	internal class NavAutoSelectUI : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckedListBox cbOptions;
		private System.ComponentModel.Container components = null;

		public NavAutoSelectUI()
		{
			InitializeComponent();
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

		private void InitializeComponent()
		{
			this.cbOptions = new System.Windows.Forms.CheckedListBox();
			this.SuspendLayout();
			// 
			// cbOptions
			// 
			this.cbOptions.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.cbOptions.CheckOnClick = true;
			this.cbOptions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbOptions.IntegralHeight = false;
			this.cbOptions.Items.AddRange(new object[] {
														"NavigateUrl",
														"NavigateUrlExact",
														"ItemClick",
														"Auto"});
			this.cbOptions.Location = new System.Drawing.Point(0, 0);
			this.cbOptions.Name = "cbOptions";
			this.cbOptions.Size = new System.Drawing.Size(176, 88);
			this.cbOptions.TabIndex = 1;
			this.cbOptions.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.cbOptions_ItemCheck);
			// 
			// NavAutoSelectUI
			// 
			this.Controls.Add(this.cbOptions);
			this.Name = "NavAutoSelectUI";
			this.Size = new System.Drawing.Size(176, 88);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// ItemCheck fires before the state changes. Checking Auto (index 3) clears the other three
		/// items, and checking any other item clears Auto. Items 0 and 1 exclude each other through
		/// 1-e.Index. Any nested ItemCheck raised by these unchecks carries NewValue Unchecked and
		/// is ignored.
		/// </summary>
		private void cbOptions_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(e.NewValue == System.Windows.Forms.CheckState.Checked)
			{
				if(e.Index == 3)
				{
					this.cbOptions.SetItemChecked(0, false);
					this.cbOptions.SetItemChecked(1, false);
					this.cbOptions.SetItemChecked(2, false);
				}
				else
				{
					this.cbOptions.SetItemChecked(3, false);
				}
				if(e.Index < 2)
					this.cbOptions.SetItemChecked(1-e.Index, false);
			}
		}
		public VELTELIX.Web.NavigatorAutoSelectSource AutoSelect
		{
			get
			{
				VELTELIX.Web.NavigatorAutoSelectSource val = VELTELIX.Web.NavigatorAutoSelectSource.None;
				// Item 0 takes precedence over item 1, and Auto replaces any other flags.
				if(this.cbOptions.GetItemChecked(0))
					val |= VELTELIX.Web.NavigatorAutoSelectSource.NavigateUrl;
				else if(this.cbOptions.GetItemChecked(1))
					val |= VELTELIX.Web.NavigatorAutoSelectSource.NavigateUrlExact;
				if(this.cbOptions.GetItemChecked(2))
					val |= VELTELIX.Web.NavigatorAutoSelectSource.ItemClick;
				if(this.cbOptions.GetItemChecked(3))
					val = VELTELIX.Web.NavigatorAutoSelectSource.Auto;
				return val;
			}
			set
			{
				// Bits 1, 2, 4 and 8 map to items 0 to 3. Items are only checked, never cleared,
				// and each check runs the ItemCheck handler. With bits 1 and 8, item 0 is checked
				// first, then checking Auto clears it.
				int flags = (int)value;
				if((flags & 1) != 0)
					this.cbOptions.SetItemChecked(0, true);
				else if((flags & 2) != 0)
					this.cbOptions.SetItemChecked(1, true);

				if((flags & 4) != 0)
					this.cbOptions.SetItemChecked(2, true);
				if((flags & 8) != 0)
					this.cbOptions.SetItemChecked(3, true);
			}
		}
	}
}
