using System.Web;
using System.Drawing;
using System.Drawing.Design;
using System.Data;
using System.Security;
using System.Security.Cryptography;
using System.Resources;
using System.Xml.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Security.Permissions;
using App.Internal;

namespace VELTELIX.Web {
	/// <summary>
	/// Represents a slider control.
	/// </summary>
	[ToolboxData("<{0}:Slider runat=\"server\"></{0}:Slider>")]
	[ToolboxBitmap(typeof(Slider), "Slider.bmp")]
	public class Slider:SliderBase {
		#region Slider Mode
		private enum SliderMode : int {
			Default=0,
			Initial=0,
			Alternate=1,
		}
		#endregion
		#region Fields
		private PairedStateNode node;
		#endregion
		#region Properties
		private SerializableStateBag GetState() { return node.State; }
		private SerializableStateBag GetEnsuredState() { return node.EnsuredState; }
		///<summary>
		///Returns the state node of this control.
		///</summary>
		protected override PairedStateNode GetPart() {
			return node;
		}

		/// <summary>
		/// Gets or sets the slider value.
		/// </summary>
		[DefaultValue(0)]
		[System.ComponentModel.Description("Gets or sets the slider value.")]
		public decimal Value {
			get { return SerializableStateBag.GetValue<decimal>(GetState(),(int)SliderMode.Initial); }
			set { GetEnsuredState().SetOrClear<decimal>((int)SliderMode.Initial, value); }
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Initializes a new instance of Slider class.
		/// </summary>
		public Slider():base() {
			this.node=new PairedStateNode(base.GetPart(),0,1);
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Assigns properties of the specified control to the current control.
		/// </summary>
		/// <param name="control">The control which is used as a source.</param>
		public override void CopyFrom(SliderBase control) {
			base.CopyFrom(control);
			Slider sc=control as Slider;
			if(sc!=null) {
				this.Value=sc.Value;
			}
		}
		#endregion
	}
}
