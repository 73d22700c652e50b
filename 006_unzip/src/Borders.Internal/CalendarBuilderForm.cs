/*
 * Edits a Grid control through a builder form whose main page is a GridEditorForm, with the
 * preview turned off. The edited control is exposed as a typed Grid property over the base
 * EditedControl. Loading a named scheme copies that catalog grid's settings onto the current grid,
 * and GetAvailableControls lists every grid the catalog returns. Cloning wraps the given control
 * as a child of a new Grid, while copying settings between two grids uses CopyFromEx.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VELTELIX.Web;

namespace Borders.Internal
{
	/// <summary>
	/// Summary description for CalendarBuilderForm.
	/// </summary>
	internal class CalendarBuilderForm : BaseBuilderForm
	{
		/// <summary>
		/// Stays null because InitializeComponent never creates a container, so Dispose skips it
		/// through its null check.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CalendarBuilderForm() : base()
		{
			InitializeComponent();
			this.HidePreview = true;
		}

		//====================================================================================
		// Dispose()
		//====================================================================================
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

		//====================================================================================
		// InitializeComponent()
		//====================================================================================
		private void InitializeComponent()
		{
			//
			// CalendarBuilderForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(620, 498);
			this.DockPadding.All = 8;
			this.MinimumSize = new System.Drawing.Size(600, 480);
			this.Name = "CalendarBuilder";
			this.Text = "CalendarBuilder";
		}

		//====================================================================================
		// CreateMainPage()
		//====================================================================================
		protected override DesignerBaseControl CreateMainPage()
		{
			return new GridEditorForm();
		}
		
		//====================================================================================
		// Grid
		//====================================================================================
		public VELTELIX.Web.Grid Grid
		{
			get
			{
				// A null EditedControl comes back as null, but a WebControl that is not a Grid
				// makes this cast throw.
				return (VELTELIX.Web.Grid)this.EditedControl; 
			}

			set
			{
				this.EditedControl = value;
			}
		}
		
		//====================================================================================
		// CloneControl()
		//====================================================================================
		protected override WebControl CloneControl(WebControl c)
		{
			// The clone is a new default Grid that holds the passed control as a child; no
			// settings are copied here.
			VELTELIX.Web.Grid grid = new VELTELIX.Web.Grid();
			((CalendarAdapter)grid).AddChild(c);
			return grid;
		}

		//====================================================================================
		// CopyControlSettings()
		//====================================================================================
		protected override void CopyControlSettings(WebControl dest, WebControl src)
		{
			VELTELIX.Web.Grid destGrid = (VELTELIX.Web.Grid)dest;
			VELTELIX.Web.Grid srcGrid = (VELTELIX.Web.Grid)src;
			// Both casts throw unless both arguments are Grids; this copy passes true as the
			// second flag, while LoadControl passes false for both.
			destGrid.CopyFromEx(srcGrid, true, false);
		}
		
		//====================================================================================
		// LoadControl()
		//====================================================================================	
		public override void LoadControl(string name, bool skinOnly)
		{
			VELTELIX.Web.Grid grid = this.Grid;
			VELTELIX.Web.Grid scheme = GridCatalog.GetGrid(name);
			// An unknown name gives null from GetGrid, leaving the grid's current settings as they
			// are.
			if(scheme != null)
			{
				grid.CopyFromEx(scheme, false, false);
			}
			// Runs whether or not a scheme was found, so the grid always ends up with the skin ID
			// "None".
			grid.ControlSkinID = "None";
		}
		
		//====================================================================================
		// CreateControl()
		//====================================================================================
		public override object CreateControl(string skinID)
		{
			return new VELTELIX.Web.Grid();
		}
		
		//====================================================================================
		// GetAvailableControls()
		//====================================================================================
		public override VELTELIX.Web.WebControl[] GetAvailableControls()
		{
			// Hands back the catalog's array as is.
			VELTELIX.Web.WebControl[] controls = GridCatalog.GetAllGrids();
			return controls;
		}
	}
}
