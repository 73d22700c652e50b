using System.Web.UI;
using System.ComponentModel;
using App.Internal;
using System.Drawing;
using System.Drawing.Design;

namespace VELTELIX.Web
{
	/// <summary>
	/// A RangeSlider can be used to collect different range values from the users with different UI look.
	/// </summary>
	[ToolboxData("<{0}:RangeSlider runat=\"server\"></{0}:RangeSlider>")]
	[ToolboxBitmap(typeof(RangeSlider), "RangeSlider.bmp")]
	public class RangeSlider : SliderBase {
		
		private enum RangeSliderSlot {
			Default = 0,
			LowValue2 = 0,
			HighValue2,
			EnableRangeDrag2,
			SlotCount
		}
		
		private PairedStateNode _propAgent;
		
		private SerializableStateBag _GetPropHolder() {
			return _propAgent.State;
		}
		private SerializableStateBag _GetPropHolderDef() {
			return _propAgent.EnsuredState;
		}
		protected override PairedStateNode GetPart() {
			return _propAgent;
		}
		
		public RangeSlider():base() {
			_propAgent = new PairedStateNode(base.GetPart(), 0, (int)RangeSliderSlot.SlotCount);
		}
		
		/// <summary>
		/// The low end of the range.
		/// </summary>
		[DefaultValue(0)]
		[System.ComponentModel.Description("Gets or sets the low end of the range.")]
		public decimal LowValue {
			get{ return SerializableStateBag.GetValue<decimal>(_GetPropHolder(), (int)RangeSliderSlot.LowValue2, 0);}
			set{ _GetPropHolderDef().SetOrClear<decimal>((int)RangeSliderSlot.LowValue2, value, 0);}
		}
		/// <summary>
		/// The high end of the range.
		/// </summary>
		[DefaultValue(100)]
		[System.ComponentModel.Description("Gets or sets the high end of the range.")]
		public decimal HighValue {
			get{ return SerializableStateBag.GetValue<decimal>(_GetPropHolder(), (int)RangeSliderSlot.HighValue2, 100);}
			set{ _GetPropHolderDef().SetOrClear<decimal>((int)RangeSliderSlot.HighValue2, value, 100);}
		}
		/// <summary>
		/// Whether to allow the selected range section to be dragged.
		/// </summary>
		[DefaultValue(false)]
		[System.ComponentModel.Description("Gets or sets a value indicating whether to allow the selected range section to be dragged.")]
		public bool EnableRangeDrag {
			get{ return SerializableStateBag.GetValue<bool>(_GetPropHolder(), (int)RangeSliderSlot.EnableRangeDrag2);}
			set{ _GetPropHolderDef().SetOrClear<bool>((int)RangeSliderSlot.EnableRangeDrag2, value);}
		}
		
		public override void CopyFrom(SliderBase instance) {
			base.CopyFrom(instance);
			RangeSlider c = instance as RangeSlider;
			if(c != null) {
				this.LowValue = c.LowValue;
				this.HighValue = c.HighValue;
				this.EnableRangeDrag = c.EnableRangeDrag;
			}
		}
	}
}
