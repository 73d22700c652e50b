using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
namespace VELTELIX.Web
{
	/// <summary>
	/// Represents a floating container that can be anchored to any page elements. 
	/// </summary>
	[ToolboxData("<{0}:Floater runat=\"server\" Width=\"200px\" Height=\"150px\"></{0}:Floater>")]
	[Designer(typeof(App.Internal.PlaceholderTextDesigner))]
	[ToolboxBitmap(typeof(VELTELIX.Web.Floater), "Floater.bmp")]
	[ParseChildren(false)]
	[PersistChildren(true)]
	[Description("Floater floats its content out of its ordinary page layout and anchor them an anchor element.")]
	public class Floater : WebControlBase
	{
		private enum AnchorSlot
		{
			FirstSlot,
			LeftAnchorId = FirstSlot,
			LeftAnchorOffset2,
			TopAnchorId,
			TopAnchorOffset2,
			RightAnchorId,
			RightAnchorOffset2,
			BottomAnchorId,
			BottomAnchorOffset2,
			ScrollModeSlot,
			GlideModeSlot,
			SlotCount

		}

		private App.Internal.PairedStateNode stateNode;

		private App.Internal.SerializableStateBag StateBag
		{
			get
			{
				return this.stateNode.State;
			}
		}

		private App.Internal.SerializableStateBag EnsuredStateBag
		{
			get
			{
				return this.stateNode.EnsuredState;
			}
		}

		/// <summary>
		/// Gets the state of the control.
		/// </summary>
		/// <returns></returns>
		protected override App.Internal.PairedStateNode GetPart()
		{
			return this.stateNode;
		}

		/// <summary>
		/// Initialize a new instance of the Floater class.
		/// </summary>
		public Floater()
			: base(HtmlTextWriterTag.Div, typeof(App.Internal.IPanelRenderer))
		{
			this.stateNode = new App.Internal.PairedStateNode(base.GetPart(), 0, 10);
		}

		private App.Internal.IPanelRenderer GetLifecycle()
		{
			return (App.Internal.IPanelRenderer)this.GetState();
		}

		/// <summary>
		/// Gets or sets the ID of the left anchor element.
		/// </summary>
		[DefaultValue(null)]
		[Description("Gets or sets the ID of the left anchor element.")]
		public string LeftAnchorID
		{
			get { return App.Internal.SerializableStateBag.GetString(this.StateBag, 0); }
			set { this.EnsuredStateBag[0] = value; }
		}

		/// <summary>
		/// Gets or sets the ID of the top anchor element.
		/// </summary>
		[DefaultValue(null)]
		[Description("Gets or sets the ID of the top anchor element.")]
		public string TopAnchorID
		{
			get { return App.Internal.SerializableStateBag.GetString(this.StateBag, 2); }
			set { this.EnsuredStateBag[2] = value; }
		}

		/// <summary>
		/// Gets or sets the ID of the right anchor element.
		/// </summary>
		[DefaultValue(null)]
		[Description("Gets or sets the ID of the right anchor element.")]
		public string RightAnchorID
		{
			get { return App.Internal.SerializableStateBag.GetString(this.StateBag, 4); }
			set { this.EnsuredStateBag[4] = value; }
		}

		/// <summary>
		/// Gets or sets the ID of the bottom anchor element.
		/// </summary>
		[DefaultValue(null)]
		[Description("Gets or sets the ID of the bottom anchor element.")]
		public string BottomAnchorID
		{
			get { return App.Internal.SerializableStateBag.GetString(this.StateBag, 6); }
			set { this.EnsuredStateBag[6] = value; }
		}

		/// <summary>
		/// Gets or sets the offset in pixel to the left anchor.
		/// </summary>
		[DefaultValue(0)]
		[Description("Gets or sets the offset in pixel to the left anchor.")]
		public int LeftAnchorOffset
		{
			get { return App.Internal.SerializableStateBag.GetInt(this.StateBag, 1, 0); }
			set { this.EnsuredStateBag.SetInt(1, value, 0); }
		}

		/// <summary>
		/// Gets or sets the offset in pixel to the top anchor.
		/// </summary>
		[DefaultValue(0)]
		[Description("Gets or sets the offset in pixel to the top anchor.")]
		public int TopAnchorOffset
		{
			get { return App.Internal.SerializableStateBag.GetInt(this.StateBag, 3, 0); }
			set { this.EnsuredStateBag.SetInt(3, value, 0); }
		}

		/// <summary>
		/// Gets or sets the offset in pixel to the right anchor.
		/// </summary>
		[DefaultValue(0)]
		[Description("Gets or sets the offset in pixel to the right anchor.")]
		public int RightAnchorOffset
		{
			get { return App.Internal.SerializableStateBag.GetInt(this.StateBag, 5, 0); }
			set { this.EnsuredStateBag.SetInt(5, value, 0); }
		}

		/// <summary>
		/// Gets or sets the offset in pixel to the bottom anchor.
		/// </summary>
		[DefaultValue(0)]
		[Description("Gets or sets the offset in pixel to the bottom anchor.")]
		public int BottomAnchorOffset
		{
			get { return App.Internal.SerializableStateBag.GetInt(this.StateBag, 7, 0); }
			set { this.EnsuredStateBag.SetInt(7, value, 0); }
		}

		/// <summary>
		/// Gets or sets the floater scroll mode.
		/// </summary>
		[Description("Gets or sets the floater scroll mode.")]
		[DefaultValue(FloaterScrollMode.None)]
		public FloaterScrollMode ScrollMode
		{
			get { return (FloaterScrollMode)App.Internal.SerializableStateBag.GetInt(this.StateBag, 8, 0); }
			set { this.EnsuredStateBag.SetInt(8, (int)value, 0); }
		}

		/// <summary>
		/// Gets or sets whether the floater should play glide effect when it moves.
		/// </summary>
		[DefaultValue(FloaterGlideMode.Auto)]
		[Description("Gets or sets whether the floater should play glide effect when it moves.")]
		public FloaterGlideMode GlideMode
		{
			get { return (FloaterGlideMode)App.Internal.SerializableStateBag.GetInt(this.StateBag, 9, 0); }
			set { this.EnsuredStateBag.SetInt(9, (int)value, 0); }
		}

		/// <summary>
		/// Render the control.
		/// </summary>
		/// <param name="writer"></param>
		protected override void Render(HtmlTextWriter writer)
		{
			this.Attributes["style"] = "display:none";
			base.Render(writer);
			if (!this.HasState() || WebControlBase.IsRuntimeActive())
			{
				this.GetLifecycle().Render(writer);
			}
		}

		protected override void RegisterClientState()
		{
			base.RegisterClientState();
			App.Internal.SerializableStateBag state = this.EnsuredStateBag;
			App.Internal.ControlSearch.ResolveClientId(this, state, 0);
			App.Internal.ControlSearch.ResolveClientId(this, state, 2);
			App.Internal.ControlSearch.ResolveClientId(this, state, 4);
			App.Internal.ControlSearch.ResolveClientId(this, state, 6);
		}
	}
}
