/*
 * Keeps eight ElementStyle slots for a navigation item and exposes them as named properties
 * (Normal through Disabled, plus an internal group style in slot 7). A slot's style is created the
 * first time it is read, stored in the nested StyleStore's EnsuredState and put under tracking.
 * StyleStore saves the slots by calling back into BuildState and hands out children through
 * GetStyle. Copy and merge methods move styles between two instances slot by slot. ApplyToControl
 * and RenderStyles pass the non-null slots to the owner's web control.
 */
using App.Internal;
using System.ComponentModel;

namespace VELTELIX.Web
{
	public class NavigationItemStyles : IPartProvider
	{
		/// <summary>
		/// This constructor leaves owner and stateNode unset, so GetStyle and GetPart cannot work
		/// on an instance built through it; usable instances come from the internal owner
		/// constructor.
		/// </summary>
		public NavigationItemStyles()
		{
			Control.ThrowConstructorNotSupported();
		}

		/// <summary>
		/// Puts the caption of style i at bag index i and skips null slots and empty captions. If
		/// no slot has a caption it returns null, so an unset group saves nothing. For example, if
		/// only Hover has caption "x", the bag holds "x" at index 1 and nothing else.
		/// </summary>
		private SerializableStateBag BuildState()
		{
			bool flag = false;
			SerializableStateBag state = new SerializableStateBag(0, this.styles.Length);
			for (int i = 0; i < this.styles.Length; i++)
			{
				if (this.styles[i] != null)
				{
					string caption = ((ICaptionedItem)this.styles[i]).Caption;
					if (StringHelpers.IsNonEmpty(caption))
					{
						state[i] = caption;
						flag = true;
					}
				}
			}
			if (!flag)
			{
				state = null;
			}
			return state;
		}

		/// <summary>
		/// The owner is handed to every ElementStyle this creates, and it must implement
		/// IComponentProvider for ApplyToControl and RenderStyles to cast it.
		/// </summary>
		internal NavigationItemStyles(object owner)
		{
			this.owner = owner;
			this.stateNode = new NavigationItemStyles.StyleStore(this);
		}

		StateNode IPartProvider.GetPart()
		{
			return this.stateNode;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ElementStyle[] StyleArray
		{
			get
			{
				return this.styles;
			}
		}

		/// <summary>
		/// The new style goes into EnsuredState at the same index as its slot. Callers must also
		/// store it in styles themselves.
		/// </summary>
		private ElementStyle CreateStyle(int index)
		{
			ElementStyle elementStyle = new ElementStyle(this.owner);
			this.stateNode.EnsuredState[index] = elementStyle;
			StateNode.EnableTrackingFor(this.stateNode, elementStyle);
			return elementStyle;
		}

		/// <summary>
		/// A getter never returns null: reading any property creates and registers that slot. After
		/// the read, the loops below treat the slot as present.
		/// </summary>
		private ElementStyle GetStyle(int index)
		{
			if (this.styles[index] == null)
			{
				this.styles[index] = this.CreateStyle(index);
			}
			return this.styles[index];
		}

		/// <summary>
		/// A non-null value is copied into the slot's own tracked instance through Assign; the
		/// passed object itself is never stored. A null value clears an existing slot, and on an
		/// empty slot it does nothing.
		/// </summary>
		private void SetStyle(int index, ElementStyle style)
		{
			if (this.styles[index] == null)
			{
				if (style != null)
				{
					this.styles[index] = this.CreateStyle(index);
					this.styles[index].Assign(style);
				}
			}
			else if (style != null)
			{
				this.styles[index].Assign(style);
			}
			else
			{
				this.styles[index] = null;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Specifies the style of the menu item in normal state.")]
		public ElementStyle Normal
		{
			get
			{
				return this.GetStyle(0);
			}
			set
			{
				this.SetStyle(0, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Specifies the style of the menu item when mouse moves over. ")]
		public ElementStyle Hover
		{
			get
			{
				return this.GetStyle(1);
			}
			set
			{
				this.SetStyle(1, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Specifies the style of the menu item when mouse is over and pressed down.")]
		public ElementStyle Expanded
		{
			get
			{
				return this.GetStyle(2);
			}
			set
			{
				this.SetStyle(2, value);
			}
		}

		[Description("Specifies the style of the menu item when it is selected.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ElementStyle Selected
		{
			get
			{
				return this.GetStyle(3);
			}
			set
			{
				this.SetStyle(3, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Specifies the style of the menu item when it is selected.")]
		public ElementStyle SelectedHover
		{
			get
			{
				return this.GetStyle(4);
			}
			set
			{
				this.SetStyle(4, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Specifies the style of the menu item when it is selected.")]
		public ElementStyle SelectedExpanded
		{
			get
			{
				return this.GetStyle(5);
			}
			set
			{
				this.SetStyle(5, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Specifies the style of the menu item when it is disabled.")]
		public ElementStyle Disabled
		{
			get
			{
				return this.GetStyle(6);
			}
			set
			{
				this.SetStyle(6, value);
			}
		}

		/// <summary>
		/// Slot 7 is internal, and CopyFrom leaves it alone unless includeGroupStyle is true.
		/// </summary>
		internal ElementStyle GroupStyle
		{
			get
			{
				return this.GetStyle(7);
			}
			set
			{
				this.SetStyle(7, value);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsEmpty
		{
			get
			{
				// The set is empty when every slot is null or holds a style that reports itself
				// empty.
				for (int i = 0; i < this.styles.Length; i++)
				{
					if (this.styles[i] != null && !this.styles[i].IsEmpty)
					{
						return false;
					}
				}
				return true;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CopyFrom(NavigationItemStyles source, bool includeGroupStyle)
		{
			for (int i = 0; i < this.styles.Length; i++)
			{
				// A null source slot clears the matching target slot through SetStyle, so this is
				// a full overwrite, not a merge.
				if (i != 7 || includeGroupStyle)
				{
					this.SetStyle(i, source.styles[i]);
				}
			}
		}

		internal void CopyGroupStyle(NavigationItemStyles source)
		{
			this.SetStyle(7, source.styles[7]);
		}

		/// <summary>
		/// Mode1 merges only the group slot, with CSS. Mode2 merges every slot with CSS. Any other
		/// mode merges every slot by joining captions instead.
		/// </summary>
		internal void MergeFrom(NavigationItemStyles source, NavigationMode mode)
		{
			if (mode == NavigationMode.Mode1)
			{
				this.MergeStyle(7, source, true);
			}
			else
			{
				for (int i = 0; i < this.styles.Length; i++)
				{
					this.MergeStyle(i, source, mode == NavigationMode.Mode2);
				}
			}
		}

		/// <summary>
		/// A null source slot leaves the target as it is, and an empty target takes a copy. Without
		/// mergeCss, the caption becomes JoinWords(source caption, target caption), with the source
		/// caption first.
		/// </summary>
		internal void MergeStyle(int index, NavigationItemStyles source, bool mergeCss)
		{
			ElementStyle[] array = source.styles;
			if (array[index] == null)
			{
				return;
			}
			if (this.styles[index] == null)
			{
				this.SetStyle(index, array[index]);
			}
			else if (mergeCss)
			{
				// The target's own non-empty CssClass wins over the source's.
				if (!StringHelpers.IsNonEmpty(this.styles[index].CssClass))
				{
					this.styles[index].CssClass = array[index].CssClass;
				}
				string cssText = this.styles[index].CssText;
				string cssText2 = array[index].CssText;
				// Both texts non-empty gives the InlineStyle sum of target then source. An empty
				// target takes the source text. A non-empty target with an empty source stays
				// unchanged.
				if (StringHelpers.IsNonEmpty(cssText))
				{
					if (StringHelpers.IsNonEmpty(cssText2))
					{
						InlineStyle inlineStyle = new InlineStyle(cssText) + new InlineStyle(cssText2);
						this.styles[index].CssText = inlineStyle.ToString();
					}
				}
				else
				{
					this.styles[index].CssText = cssText2;
				}
			}
			else
			{
				((ICaptionedItem)this.styles[index]).Caption = StringHelpers.JoinWords(((ICaptionedItem)array[index]).Caption, ((ICaptionedItem)this.styles[index]).Caption);
			}
		}

		internal void ApplyToControl(bool applyAll)
		{
			// Each call asks the owner for the control through CreateComponent and casts it to
			// WebControl.
			WebControl webControl = (WebControl)((IComponentProvider)this.owner).CreateComponent();
			for (int i = 0; i < this.styles.Length; i++)
			{
				if (this.styles[i] != null)
				{
					this.styles[i].ApplyBackgroundImage(webControl, applyAll);
				}
			}
		}

		internal void RenderStyles()
		{
			WebControl webControl = (WebControl)((IComponentProvider)this.owner).CreateComponent();
			// The control's GetState result must implement IStyledRenderer, or this cast throws
			// InvalidCastException.
			IStyledRenderer renderer = (IStyledRenderer)webControl.GetState();
			for (int i = 0; i < this.styles.Length; i++)
			{
				if (this.styles[i] != null)
				{
					renderer.ApplyElementStyle(this.styles[i], null);
				}
			}
		}

		/// <summary>
		/// Equals the literal 7 used for the group slot throughout this class.
		/// </summary>
		public const int GroupStyleIndex = 7;

		private object owner;

		private StateNode stateNode;

		/// <summary>
		/// Slot indexes: 0 Normal, 1 Hover, 2 Expanded, 3 Selected, 4 SelectedHover, 5
		/// SelectedExpanded, 6 Disabled, 7 group.
		/// </summary>
		private ElementStyle[] styles = new ElementStyle[8];

		private class StyleStore : PairedStateNode
		{
			public StyleStore(NavigationItemStyles owner) : base(null, 0, 8)
			{
				this.owner = owner;
			}

			/// <summary>
			/// The saved state is the caption bag from BuildState, or null when no slot has a
			/// caption.
			/// </summary>
			public override SerializableStateBag GetState()
			{
				return this.owner.BuildState();
			}

			protected override IPartProvider[] GetChildren()
			{
				SerializableStateBag state = this.State;
				// Always eight entries, and all of them are null when State is null. Each entry is
				// State[i] cast to IPartProvider.
				IPartProvider[] array = new IPartProvider[8];
				if (state != null)
				{
					for (int i = 0; i < array.Length; i++)
					{
						array[i] = (IPartProvider)state[i];
					}
				}
				return array;
			}

			protected override IPartProvider CreateChild(int index)
			{
				// Asking for a child goes through GetStyle, so the slot is created if it does not
				// exist yet.
				return this.owner.GetStyle(index);
			}

			private NavigationItemStyles owner;
		}
	}
}
