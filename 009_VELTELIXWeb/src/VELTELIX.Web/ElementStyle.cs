/*
 * Holds a CSS class name and inline CSS text for a web UI element and exposes typed properties
 * (colors, borders, background, font, paddings) that read and write individual declarations of
 * that text. Class and text live in slots 0 and 1 of an internal state node, and a lazily parsed
 * InlineStyle caches the text. SyncInlineStyle writes that cache back to slot 1 whenever it has
 * been changed, before the text is read or state is saved. After ApplyStyle, the style switches to
 * detached mode, where class and text getters read private fields instead of the state node.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.Caching;
using System.Security;
using System.Security.Permissions;
using System.Web.UI.HtmlControls;
using System.Drawing.Design;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Policy;
using System.Windows.Forms.Design;
using System.Xml.XPath;
using System.Web.UI.WebControls.WebParts;
using App.Internal;
using WebColorConverter = System.Web.UI.WebControls.WebColorConverter;
namespace VELTELIX.Web {
	[Serializable]
	[TypeConverter(typeof(ElementStyle.StylePropertyConverter))]
	public class ElementStyle : App.Internal.ITypeResolver, App.Internal.IPartProvider, App.Internal.IEnabledState, App.Internal.ICaptionedItem {
		private object owner;
		private string caption;
		private EmptyState emptyState;
		/// <summary>
		/// Switches this style to detached mode for good. From then on, the CssClass and CssText
		/// getters return the copied fields, and SyncInlineStyle no longer writes to the state
		/// node.
		/// </summary>
		void App.Internal.ICaptionedItem.ApplyStyle (ElementStyle style) {
			isDetached=true;
			if (style != null) {
				detachedCssClass=style.CssClass;
				detachedCssText=style.CssText;
				inlineStyle=new InlineStyle(detachedCssText);
			}
			else {
				detachedCssClass=null;
				detachedCssText=null;
				inlineStyle=null;
			}
		}
		ElementStyle App.Internal.ICaptionedItem.GetStyle () {
			// CreateInstance is virtual so a subclass can make the copy its own type before CopyTo
			// fills it.
			ElementStyle copy=CreateInstance();
			CopyTo(copy);
			return copy;
		}
		protected virtual ElementStyle CreateInstance () {
			return new ElementStyle();
		}
		protected void CopyTo (ElementStyle target) {
			target.CssClass=CssClass;
			target.CssText=CssText;
			// The inline style is cloned after CssText is assigned, because the CssText setter
			// discards the target's cached inlineStyle.
			if (inlineStyle != null) {
				target.inlineStyle=inlineStyle.Clone();
			}
			target.caption=caption;
		}
		bool App.Internal.ICaptionedItem.IsVisible {
			get {
				// The style counts as visible when it has inline text, or when the parsed inline
				// style has an important declaration.
				if (StringHelpers.IsNonEmpty(this.CssText)) {
					return true;
				}
				if (inlineStyle != null) {
					if (inlineStyle.HasImportant()) {
						return true;
					}
				}
				return false;
			}
		}
		StateNode App.Internal.IPartProvider.GetPart () {
			return stateNode;
		}
		/// <summary>
		/// Writes the parsed inline style back to slot 1 only when attached and the cache is dirty,
		/// and clears the dirty flag so the same text is not written twice.
		/// </summary>
		private void SyncInlineStyle () {
			if (!isDetached) {
				if (inlineStyle != null) {
					if (inlineStyle.IsDirty) {
						inlineStyle.IsDirty=false;
						stateNode.EnsuredState[1]=inlineStyle.ToString();
					}
				}
			}
		}
		private string detachedCssClass;
		private string detachedCssText;
		/// <summary>Specifies CSS style's class name.</summary>
		[Description("Specifies CSS style's class name.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public virtual string CssClass {
			get {
				// Slot 0 of the state node holds the class name.
				if (isDetached) {
					return detachedCssClass;
				}
				return SerializableStateBag.GetString(stateNode.State,0);
			}
			set {
				if (isDetached) {
					detachedCssClass=value;
				}
				stateNode.EnsuredState[0]=value;
			}
		}
		/// <summary>Specify inline CSS text.</summary>
		[Editor(typeof(StyleEditor),typeof(UITypeEditor))]
		[NotifyParentProperty(true)]
		[Description("Specify inline CSS text.")]
		[RefreshProperties(RefreshProperties.All)]
		public virtual string CssText {
			get {
				if (isDetached) {
					return detachedCssText;
				}
				// Flushes pending edits made through InlineStyle before slot 1 is read, so the
				// returned text includes them.
				SyncInlineStyle();
				return SerializableStateBag.GetString(stateNode.State,1);
			}
			set {
				if (isDetached) {
					detachedCssText=value;
					inlineStyle=new InlineStyle(value);
				}
				stateNode.EnsuredState[1]=value;
				// Dropping the cache makes the next InlineStyle access reparse the text that was
				// just stored.
				if (inlineStyle != null) {
					inlineStyle=null;
				}
			}
		}
		/// <summary>Gets or sets background color of a Web UI element.</summary>
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(Color),"")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(WebColorConverter))]
		[Description("Gets or sets background color of a Web UI element.")]
		public virtual Color BackColor {
			get {
				return InlineStyle.ParseColor(this.InlineStyle["background-color"]);
			}
			set {
				// Color.Empty is the unset value and removes the declaration instead of writing an
				// empty color.
				if (value == Color.Empty) {
					this.InlineStyle.Remove("background-color");
				}
				else {
					this.InlineStyle["background-color"]=InlineStyle.ColorToString(value);
				}
			}
		}
		/// <summary>Gets or sets fore color (text color) of an UI element.</summary>
		[Description("Gets or sets fore color (text color) of an UI element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(Color),"")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(WebColorConverter))]
		[NotifyParentProperty(true)]
		public virtual Color ForeColor {
			get {
				return InlineStyle.ParseColor(this.InlineStyle["color"]);
			}
			set {
				if (value == Color.Empty) {
					this.InlineStyle.Remove("color");
				}
				else {
					this.InlineStyle["color"]=InlineStyle.ColorToString(value);
				}
			}
		}
		/// <summary>Gets or sets border color. </summary>
		[Description("Gets or sets border color. ")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(Color),"")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(WebColorConverter))]
		[NotifyParentProperty(true)]
		public virtual Color BorderColor {
			get {
				// A single color is reported only when all four side colors are equal and present;
				// for example, top red and left blue gives Color.Empty.
				string[] sides=new string[] {this.InlineStyle["border-top-color"],this.InlineStyle["border-left-color"],
				this.InlineStyle["border-right-color"],this.InlineStyle["border-bottom-color"],};
				string first=sides[0];
				for (int index=1;index < sides.Length;index++) {
					if (first != sides[index]) {
						return Color.Empty;
					}
				}
				if (first != null) {
					return InlineStyle.ParseColor(first);
				}
				return Color.Empty;
			}
			set {
				// Clearing removes each side declaration separately, while setting writes the
				// border-color shorthand.
				if (value == Color.Empty) {
					this.InlineStyle.Remove("border-top-color");
					this.InlineStyle.Remove("border-left-color");
					this.InlineStyle.Remove("border-right-color");
					this.InlineStyle.Remove("border-bottom-color");
				}
				else {
					this.InlineStyle["border-color"]=InlineStyle.ColorToString(value);
				}
			}
		}
		/// <summary>Gets or sets border style.</summary>
		[DefaultValue(BorderStyle.NotSet)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Gets or sets border style.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public virtual BorderStyle BorderStyle {
			get {
				string[] sides=new string[] {this.InlineStyle["border-top-style"],this.InlineStyle["border-left-style"],
				this.InlineStyle["border-right-style"],this.InlineStyle["border-bottom-style"],};
				string first=sides[0];
				for (int index=1;index < sides.Length;index++) {
					if (first != sides[index]) {
						return BorderStyle.NotSet;
					}
				}
				if (first != null) {
					// The side value is matched to the enum name ignoring case, so "solid" gives
					// BorderStyle.Solid.
					BorderStyle parsed=(BorderStyle)Enum.Parse(typeof(BorderStyle),first,true);
					if (Enum.IsDefined(typeof(BorderStyle),parsed)) {
						return parsed;
					}
				}
				return BorderStyle.NotSet;
			}
			set {
				if (value == BorderStyle.NotSet) {
					this.InlineStyle.Remove("border-top-style");
					this.InlineStyle.Remove("border-left-style");
					this.InlineStyle.Remove("border-right-style");
					this.InlineStyle.Remove("border-bottom-style");
				}
				else {
					// The enum name is lowercased to form the CSS keyword, for example Dashed
					// becomes "dashed".
					this.InlineStyle["border-style"]=value.ToString().ToLower();
				}
			}
		}
		/// <summary>Gets or sets border width.</summary>
		[DefaultValue(int.MinValue)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Gets or sets border width.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(PixelValueConverter))]
		public virtual int BorderWidth {
			get {
				string[] sides=new string[] {this.InlineStyle["border-top-width"],this.InlineStyle["border-left-width"],
				this.InlineStyle["border-right-width"],this.InlineStyle["border-bottom-width"],};
				string first=sides[0];
				for (int index=1;index < sides.Length;index++) {
					if (first != sides[index]) {
						return int.MinValue;
					}
				}
				// Only a value ending in "px" (any case) with at least one character before the
				// suffix is parsed. For example, "3px" gives 3, while "3em", "px" or "xpx" give
				// int.MinValue.
				if (first != null&&first.Length > 2) {
					if (String.Compare(first.Substring(first.Length-2),"px",true)== 0) {
						try {
							return int.Parse(first.Substring(0,first.Length-2),CultureInfo.InvariantCulture);
						}
						catch {
						}
					}
				}
				return int.MinValue;
			}
			set {
				if (value == Int32.MinValue) {
					this.InlineStyle.Remove("border-top-width");
					this.InlineStyle.Remove("border-left-width");
					this.InlineStyle.Remove("border-right-width");
					this.InlineStyle.Remove("border-bottom-width");
				}
				else {
					this.InlineStyle["border-width"]=value.ToString()+"px";
				}
			}
		}
		/// <summary>Gets or sets background image URL.</summary>
		[Description("Gets or sets background image URL.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(ImagePreviewEditor),typeof(UITypeEditor))]
		[NotifyParentProperty(true)]
		public string BackgroundImage {
			get {
				string image=this.InlineStyle["background-image"];
				// Stored values shorter than five characters are treated as no image. Longer ones
				// are mapped through CssHelpers.GetAlias.
				if (image==null||image.Length < 5) {
					return null;
				}
				return DesignerServices.CssHelpers.GetAlias(image);
			}
			set {
				if (value == null||value == string.Empty) {
					this.InlineStyle.Remove("background-image");
					return;
				}
				// The URL is HTML-encoded and wrapped, so "a.png" is stored as url('a.png').
				this.InlineStyle["background-image"]=String.Format("url('{0}')",HttpUtility.HtmlEncode(value));
			}
		}
		/// <summary>The style of the background image.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(BackgroundImageStyle.NotSet)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The style of the background image.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public BackgroundImageStyle BackgroundImageStyle {
			get {
				string repeat=this.InlineStyle["background-repeat"];
				if (repeat==null) {
					return BackgroundImageStyle.NotSet;
				}
				// "repeat" maps to Fill and "repeat-y" to SideBar. Any other present value is
				// reported as Custom.
				switch (repeat) {
					case "repeat":
						return BackgroundImageStyle.Fill;
					case "repeat-y":
						return BackgroundImageStyle.SideBar;
				}
				return BackgroundImageStyle.Custom;
			}
			set {
				// Custom has no case here, so assigning it leaves background-repeat as it is.
				switch (value) {
					case BackgroundImageStyle.NotSet:
						this.InlineStyle.Remove("background-repeat");
						break;
					case BackgroundImageStyle.SideBar:
						this.InlineStyle["background-repeat"]="repeat-y";
						break;
					case BackgroundImageStyle.Fill:
						this.InlineStyle["background-repeat"]="repeat";
						break;
				}
			}
		}
		protected FontInfo fontInfo;
		/// <summary>Gets the font of an UI element.</summary>
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets the font of an UI element.")]
		[RefreshProperties(RefreshProperties.All)]
		public FontInfo Font {
			get {
				if (fontInfo == null) {
					// The FontInfo is created once and bound to this style through
					// ElementFontStyle, so its changes go to this style's declarations.
					fontInfo=new FontInfo(new ElementFontStyle(this));
				}
				return fontInfo;
			}
		}
		private ElementPaddings paddings;
		/// <summary>Gets ElementPaddings of an UI element.</summary>
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets ElementPaddings of an UI element.")]
		[RefreshProperties(RefreshProperties.All)]
		public ElementPaddings Paddings {
			get {
				if (paddings == null) {
					// Created once. The accessor reads and writes padding declarations on this
					// style's InlineStyle.
					paddings=new ElementPaddings(new PaddingsAccessor(this));
				}
				return paddings;
			}
		}
		private InlineStyle inlineStyle;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public InlineStyle InlineStyle {
			get {
				// The parsed cache is built lazily from CssText and is reused until CssText is
				// assigned again.
				if (inlineStyle == null) {
					inlineStyle=new InlineStyle(this.CssText);
				}
				return inlineStyle;
			}
			set {
				// The passed object is serialized and marked clean, then stored as text. The
				// CssText setter drops the cache, so the next read reparses that text instead of
				// keeping the passed object.
				string cssText=value == null?null:value.ToString();
				if (value != null) {
					value.IsDirty=false;
				}
				this.CssText=cssText;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool IsEmpty {
			get {
				// Once Activate has cached a state, that cached answer is returned even if class
				// or text change later.
				if (emptyState != EmptyState.Unknown) {
					return emptyState == EmptyState.Empty;
				}
				// Without a cached state, the style is empty when both the class name and the
				// inline text are null or empty.
				return !StringHelpers.IsNonEmpty(this.CssClass)&&!StringHelpers.IsNonEmpty(CssText);
			}
		}
		bool IEnabledState.IsEnabled {
			get {
				return IsEmpty;
			}
		}
		void App.Internal.ICaptionedItem.Activate () {
			// Fixes the empty state at its current value, and only the first call while it is
			// Unknown does this.
			if (emptyState == EmptyState.Unknown) {
				emptyState=(IsEmpty ? EmptyState.Empty:EmptyState.NotEmpty);
			}
		}
		private StateNode stateNode;
		/// <summary>Initializes a new instance of the ElementStyle class.</summary>
		public ElementStyle () {
			// Every instance gets its own state node tied back to it, so state saving can flush
			// the inline style cache.
			stateNode=new InlineValueStore(this);
		}
		internal ElementStyle (object owner) : this() {
			this.owner=owner;
		}
		private bool isDetached;
		internal void ApplyBackgroundImage (WebControl control,bool designMode) {
			// In design mode, styling is handed to CssHelpers.SetStyle and the runtime image
			// handling below is skipped.
			if (designMode) {
				DesignerServices.CssHelpers.SetStyle(this);
				return;
			}
			if (inlineStyle != null||this.CssText != null) {
				string image=this.BackgroundImage;
				if (image != null) {
					// With renderer state, the image is turned into client script; otherwise it is
					// resolved to a rendered name that is also registered on the control as a CSS
					// class.
					if (control.HasState()) {
						string script=((IStyledRenderer)control.GetState()).GetClientScript(image);
						this.InlineStyle.SetBackgroundImage(script);
					}
					else {
						string resolved=DesignerServices.CssHelpers.GetRenderedName((IStyledRenderer)control.GetState(),image);
						this.InlineStyle.SetBackgroundImage(resolved);
						control.RegisterCssClass(resolved);
					}
				}
			}
		}
		/// <summary>Assign the properties of the specific style to the current style.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Assign (ElementStyle style) {
			// Copies caption, class and text through the setters. A null source clears class and
			// text but keeps the current caption.
			if (style != null) {
				caption=style.caption;
				this.CssClass=style.CssClass;
				this.CssText=style.CssText;
			}
			else {
				this.CssClass=null;
				this.CssText=null;
			}
		}
		object ITypeResolver.Resolve (Type type) {
			// Only IComponent is resolved: a component provider owner is asked to create one, a
			// component owner is returned itself, and every other case gives null.
			if (type == typeof(IComponent)) {
				if (owner != null) {
					if (owner is IComponentProvider) {
						return ((IComponentProvider)owner).CreateComponent();
					}
					if (owner is IComponent) {
						return owner;
					}
				}
			}
			return null;
		}
		string ICaptionedItem.Caption {
			get {
				return caption;
			}
			set {
				caption=value;
			}
		}
		private class StyleFlags {
			public const int Unset=0;
			public const int Set=1;
		}
		/// <summary>
		/// State node for the two style slots. It flushes the parsed inline style before tracking
		/// changes, before saving while tracking, and before state is read.
		/// </summary>
		private class InlineValueStore : App.Internal.StateNode {
			private ElementStyle owner;
			public InlineValueStore (ElementStyle style) : base(0,2) {
				owner=style;
			}
			public override void SetTracking (bool enabled) {
				owner.SyncInlineStyle();
				base.SetTracking(enabled);
			}
			public override object SaveState () {
				if (IsTrackingEnabled) {
					owner.SyncInlineStyle();
				}
				return base.SaveState();
			}
			public override App.Internal.SerializableStateBag GetState () {
				owner.SyncInlineStyle();
				string cssText=owner.CssText;
				string caption=((ICaptionedItem)owner).Caption;
				// A two-entry bag of caption and inline text is returned only when either is
				// non-empty; otherwise null, so an unused style contributes no state.
				if (StringHelpers.IsNonEmpty(caption)||StringHelpers.IsNonEmpty(cssText)) {
					App.Internal.SerializableStateBag bag=new App.Internal.SerializableStateBag(2);
					bag[0]=caption;
					bag[1]=cssText;
					return bag;
				}
				return null;
			}
		}
		internal class StylePropertyConverter : BorderImagesConverter {
			/// <summary>
			/// The base converter receives the names of the properties it exposes, separated by
			/// '|'.
			/// </summary>
			public StylePropertyConverter () : base(null,
				"CssClass|CssText|BorderStyle|\r\n\t\t\t\tBorderWidth|BorderColor|BackColor|ForeColor|BackgroundImage|BackgroundImageStyle|Font|Paddings") {
			}
		}
		/// <summary>
		/// Adapts the four padding sides to the indexed-store interface, keeping each side as a
		/// "padding-&lt;side&gt;" declaration in pixels.
		/// </summary>
		private class PaddingsAccessor : App.Internal.IIndexedStore, App.Internal.IPartProvider {
			private ElementStyle style;
			internal PaddingsAccessor (ElementStyle style) {
				this.style=style;
			}
			private InlineStyle Inline {
				get {
					return style.InlineStyle;
				}
			}
			StateNode App.Internal.IPartProvider.GetPart () {
				return null;
			}
			/// <summary>
			/// Kind0 to Kind3 map to left, top, right and bottom. Any other kind gives an empty
			/// name, so the key becomes just "padding-".
			/// </summary>
			private string GetSideName (ResultKind side) {
				switch (side) {
					case ResultKind.Kind0:
						return "left";
					case ResultKind.Kind1:
						return "top";
					case ResultKind.Kind2:
						return "right";
					case ResultKind.Kind3:
						return "bottom";
				}
				return "";
			}
			public int FindIndex (ResultKind side) {
				string padding=Inline["padding-"+GetSideName(side)];
				// Uses the same pixel rule as BorderWidth: "8px" gives 8, and anything unparsable
				// gives int.MinValue.
				if (padding != null&&padding.Length > 2) {
					if (String.Compare(padding.Substring(padding.Length-2),"px",true)== 0) {
						try {
							return int.Parse(padding.Substring(0,padding.Length-2),CultureInfo.InvariantCulture);
						}
						catch {
						}
					}
				}
				return int.MinValue;
			}
			public void SetIndex (ResultKind side,int value) {
				string name="padding-"+GetSideName(side);
				// int.MinValue removes the side; any other value is written in pixels, so 4
				// becomes "4px".
				if (value == int.MinValue) {
					Inline.Remove(name);
					return;
				}
				Inline[name]=value.ToString()+"px";
			}
		}
		/// <summary>
		/// Unknown means IsEmpty is computed each time; Activate replaces it with Empty or
		/// NotEmpty.
		/// </summary>
		private enum EmptyState {
			Unknown=0,
			Empty=1,
			NotEmpty=2,
		}
	}
}
