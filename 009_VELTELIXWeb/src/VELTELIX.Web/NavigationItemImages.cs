/*
 * Two indexed-state parts of a navigation item are defined here: a text part (HTML, padding,
 * alignment, wrapping) and an image part (seven state URLs, padding, width, height). Each keeps
 * its values in numbered slots of a PairedStateNode that it exposes through IPartProvider. Reads
 * go through State and writes go through EnsuredState. Padding is built lazily and registered for
 * change tracking under the node. CopyFrom overwrites values, while MergeFrom fills only the unset
 * ones. Type converters and an editor turn a string into a new instance with only Html or Url set,
 * and turn an instance back into that string. Such instances have no owning item.
 */
namespace VELTELIX.Web {
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using App.Internal;

    /// <summary>
    /// Represents the text part of navigation item.
    /// </summary>
    [TypeConverter(typeof(NavigationItemTextConverter))]
    [RefreshProperties(RefreshProperties.All)]
    public class NavigationItemText : IPropertyFilter, ITypeResolver, IPartProvider {
        /// <summary>
        /// Owning item. It is null for instances built from a string by the implicit conversion or
        /// the converter, and then FilterProperty keeps Html and Resolve returns null.
        /// </summary>
        private NavigationItem item;
        /// <summary>
        /// Wrapper over the padding bag stored in slot 1. It stays null until Padding is first
        /// read, which lets CopyFrom, MergeFrom and IsDefault tell padding that was never created
        /// apart from padding that is empty.
        /// </summary>
        private ElementPaddings paddings2;
        /// <summary>
        /// Backing state node that holds every property value in indexed slots; GetPart hands it to
        /// IPartProvider callers.
        /// </summary>
        private PairedStateNode layout2;
        /// <summary>
        /// Getters read through State and setters write through EnsuredState, so only writing a
        /// property requires the bag to exist.
        /// </summary>
        private SerializableStateBag GetState() { return this.layout2.State; }
        private SerializableStateBag GetEnsuredState() { return this.layout2.EnsuredState; }
        /// <exclude/>
        StateNode IPartProvider.GetPart() { return this.GetPart(); }
        /// <exclude/>
        protected virtual PairedStateNode GetPart() {
            return this.layout2;
        }
        private PairedStateNode CreateState() {
            return new PairedStateNode(null, 0, 5);
        }
        internal NavigationItemText(NavigationItem item) {
            this.layout2 = this.CreateState();
            this.item = item;
        }
        /// <summary>
        /// Overwrites this part with the source's values, including NotSet or Null ones. Padding is
        /// copied only when the source ever created it, and reading this.Padding then creates the
        /// target's own bag if needed.
        /// </summary>
        internal void CopyFrom(NavigationItemText toCopy) {
            if (toCopy.paddings2 != null) {
                this.Padding.CopyFrom(toCopy.Padding);
            }
            this.HorizontalAlign = toCopy.HorizontalAlign;
            this.VerticalAlign = toCopy.VerticalAlign;
            this.Html = toCopy.Html;
            this.NoWrap = toCopy.NoWrap;
        }
        /// <summary>
        /// Fills only what this part left unset and never touches Html. Example: with this
        /// HorizontalAlign Right and source Center, Right is kept; with this VerticalAlign NotSet,
        /// the source's value is taken.
        /// </summary>
        internal void MergeFrom(NavigationItemText toCopy) {
            if (toCopy.paddings2 != null) {
                this.Padding.FillMissingFrom(toCopy.paddings2);
            }
            if (this.HorizontalAlign == HorizontalAlign.NotSet) {
                this.HorizontalAlign = toCopy.HorizontalAlign;
            }
            if (this.VerticalAlign == VerticalAlign.NotSet) {
                this.VerticalAlign = toCopy.VerticalAlign;
            }
            if (this.NoWrap == NullableBool.Null) {
                this.NoWrap = toCopy.NoWrap;
            }
        }
        /// <summary>
        /// True when padding is absent or empty, both alignments are NotSet and NoWrap is Null.
        /// Html is not checked, so a part holding only Html still counts as default.
        /// </summary>
        internal bool IsDefault() {
            if (this.paddings2 != null && !this.paddings2.IsEmpty) {
                return false;
            }
            if (this.HorizontalAlign != HorizontalAlign.NotSet) {
                return false;
            }
            if (this.VerticalAlign != VerticalAlign.NotSet) {
                return false;
            }
            if (this.NoWrap != NullableBool.Null) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets or sets the HTML string that appears on the main area of the item.
        /// </summary>
        [EditorAttribute(typeof(TextDialogEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue(null)]
        [DescriptionAttribute("The HTML text that appears on main area of the item")]
        [NotifyParentProperty(true)]
        public string Html {
            get { return SerializableStateBag.GetString(this.GetState(), 0); }
            set { this.GetEnsuredState()[0] = (object)value; }
        }
        /// <summary>
        /// Gets or sets whether the text appears on the item should continue as one line or wrap into multiple lines. This property has acutal effect only when the entire item's width is explictly specified, which means, the item width does not vary by text width.
        /// </summary>
        [DefaultValue(typeof(NullableBool), "Null")]
        [DescriptionAttribute("Specifies whether the text appears on the item should continue as one line or wrap into multiple lines.")]
        public NullableBool NoWrap {
            // Stored as an int in slot 4. Null is the unset value that MergeFrom and IsDefault
            // test for.
            get { return (NullableBool)SerializableStateBag.GetInt(this.GetState(), 4, (int)NullableBool.Null); }
            set { this.GetEnsuredState()[4] = (int)value; }
        }
        /// <summary>
        /// Gets the paddings for the text part of the item.
        /// </summary>
        [DescriptionAttribute("Paddings")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public ElementPaddings Padding
        {
            get
            {
                // The first read creates the padding bag, stores it in slot 1 and enables tracking
                // for it under this node; later reads return the same wrapper. CopyFrom, MergeFrom
                // and IsDefault test paddings2 instead, so that merely checking does not create
                // padding.
                if (this.paddings2 == null)
                {
                    PaddingStateBag o = new PaddingStateBag();
                    this.paddings2 = new ElementPaddings(o);
                    this.GetEnsuredState()[1] = o;
                    StateNode.EnableTrackingFor(this.layout2, this.paddings2);
                }
                return this.paddings2;
            }
        }
        /// <summary>
        /// Gets or sets horizontal alignmnet of the text part.
        /// </summary>
        [DefaultValue(HorizontalAlign.NotSet)]
        [DescriptionAttribute("Specifies the horizontal alignment of the Text in an item.")]
        public HorizontalAlign HorizontalAlign {
            // Enum stored as an int in slot 2, with NotSet as the unset value; VerticalAlign
            // follows the same pattern in slot 3.
            get { return (HorizontalAlign)SerializableStateBag.GetInt(this.GetState(), 2, (int)HorizontalAlign.NotSet); }
            set { this.GetEnsuredState()[2] = (int)value; }
        }
        /// <summary>
        /// Gets or sets vertical alignmnet of the text part.
        /// </summary>
        [DefaultValue(VerticalAlign.NotSet)]
        [DescriptionAttribute("Specifies the vertical alignment of the Text in an item.")]
        public VerticalAlign VerticalAlign {
            get { return (VerticalAlign)SerializableStateBag.GetInt(this.GetState(), 3, (int)VerticalAlign.NotSet); }
            set { this.GetEnsuredState()[3] = (int)value; }
        }
        /// <summary>
        /// For look items the Html descriptor is dropped by returning null. Every other property,
        /// and every property of a part with no item, passes through unchanged.
        /// </summary>
        PropertyDescriptor IPropertyFilter.FilterProperty(PropertyDescriptor property) {
            if (this.item != null && this.item.IsLookItem) {
                if (property.Name == "Html") {
                    return null;
                }
            }
            return property;
        }
        /// <summary>
        /// Answers only IComponent requests, with the owning item's navigator; any other type, or a
        /// part with no item, yields null.
        /// </summary>
        object ITypeResolver.Resolve(Type type) {
            if (type == typeof(IComponent) && this.item != null) {
                return this.item.navigator;
            }
            return null;
        }
        /// <summary>
        /// Defines an implicit conversion of a System.String to NavigationItemText type.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static implicit operator NavigationItemText(string s) {
            // The result has no owning item and only Html set; every other field stays unset.
            NavigationItemText nis = new NavigationItemText(null);
            nis.Html = s;
            return nis;
        }
        /// <summary>
        /// Converts this instance to string
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return this.Html;
        }
        internal class NavigationItemTextConverter : global::App.Internal.BorderImagesConverter {
            /// <summary>
            /// The base receives a null first argument and a '|'-separated list of property names.
            /// </summary>
            public NavigationItemTextConverter() : base(null, "Html|HorizontalAlign|VerticalAlign|Paddings|") {
            }
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
                if (sourceType == typeof(string)) {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }
            /// <summary>
            /// A string becomes a new item-less part whose Html is that string; other source types
            /// are left to the base converter.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
                if (value is string) {
                    NavigationItemText jzb = new NavigationItemText(null);;
                    jzb.Html = (string)value;
                    return jzb;
                }
                return base.ConvertFrom(context, culture, value);
            }
            /// <summary>
            /// Only a NavigationItemText converted to string is handled here, by returning its
            /// Html; everything else falls to the base.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
                if (destinationType == typeof(string)) {
                    if (value is NavigationItemText) {
                        return ((NavigationItemText)value).Html;
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        /// <summary>
        /// Slot layout of the state node, from Html at 0 to NoWrap at 4.
        /// </summary>
        private enum NavigationItemTextField : int {
            Html3 = 0,
            Padding = 1,
            HorizontalAlign2 = 2,
            VerticalAlign2 = 3,
            NoWrap = 4,
            Reserved = 5,
        }
    }

    /// <summary>
    /// Contains a list of image URLs for different states of navigation item.
    /// </summary>
    [TypeConverter(typeof(NavigationItemImagesConverter))]
    [EditorAttribute(typeof(NavigationItemImagesUrlEditor), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public class NavigationItemImages : ITypeResolver, IPartProvider {
        /// <summary>
        /// Owning item, null for instances made by the converters and the URL editor. ResolveUrls
        /// reads item.navigator without a null check, so it needs a non-null item.
        /// </summary>
        private NavigationItem item;
        private ElementPaddings paddings2;
        /// <summary>
        /// Slots: 0 Url, 1 HoverUrl, 2 ExpandedUrl, 3 SelectedUrl, 4 SelectedHoverUrl, 5
        /// SelectedExpandedUrl, 6 DisabledUrl, 7 padding bag, 8 Width, 9 Height. The loops bounded
        /// by 7 cover exactly the URL slots 0 to 6.
        /// </summary>
        private PairedStateNode layout2;
        /// <summary>
        /// Slot count handed to NavigationItemImagesChildren, one more than the highest index used
        /// (9).
        /// </summary>
        private const int StateSize = 10;
        private SerializableStateBag GetState() { return this.layout2.State; }
        private SerializableStateBag GetEnsuredState() { return this.layout2.EnsuredState; }
        /// <exclude/>
        StateNode IPartProvider.GetPart() { return this.GetPart(); }
        /// <exclude/>
        protected virtual PairedStateNode GetPart() {
            return this.layout2;
        }
        private PairedStateNode CreateState() {
            return new NavigationItemImagesChildren(this);
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public NavigationItemImages() {Control.ThrowConstructorNotSupported();}
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsEmpty { get { return this.IsEmptyOrDefault(false); } }
        /// <summary>Specifies the ElementPaddings of this NavigationItemImages object.
        /// </summary>
        [DescriptionAttribute("Specifies the ElementPaddings of this NavigationItemImages object.")]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ElementPaddings Padding {
            get {
                // Same lazy creation as in NavigationItemText, but the bag goes into slot 7.
                // NavigationItemImagesChildren.CreateChild also returns this property, so a
                // request from the node creates padding too.
                if (this.paddings2 == null) {
                    PaddingStateBag o = new PaddingStateBag();
                    this.paddings2 = new ElementPaddings(o);
                    this.GetEnsuredState()[7] = o;
                    StateNode.EnableTrackingFor(this.layout2, this.paddings2);
                }
                return this.paddings2;
            }
        }
        /// <summary>
        /// Drops both the wrapper and the stored bag, so a later Padding read starts a fresh one.
        /// Writing null goes through EnsuredState, which creates the bag if it was absent.
        /// </summary>
        private void ResetPadding() {
            this.paddings2 = null;
            this.GetEnsuredState()[7] = null;
        }
        /// <summary>Specifies the Width of this NavigationItemImages object.
        /// </summary>
        [DefaultValue(int.MinValue)]
        [TypeConverter(typeof(PixelValueConverter))]
        [NotifyParentProperty(true)]
        public int Width {
            // Slot 8; MergeFrom treats int.MinValue, the declared default, as unset. Height uses
            // slot 9 the same way.
            get { return SerializableStateBag.GetInt(this.GetState(), 8); }
            set { this.GetEnsuredState()[8] = (object)value; }
        }

        /// <summary>Specifies the Height of this NavigationItemImages object.
        /// </summary>
        [DefaultValue(int.MinValue)]
        [TypeConverter(typeof(PixelValueConverter))]
        [NotifyParentProperty(true)]
        public int Height {
            get { return SerializableStateBag.GetInt(this.GetState(), 9); }
            set { this.GetEnsuredState()[9] = (object)value; }
        }

        /// <summary>Specifies Url of the image.
        /// </summary>
        [DescriptionAttribute("Specifies the Url of the image.")]
        [EditorAttribute(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        public string Url {
            // Slot 0, the base image URL, which is also the value that ToString, the converters
            // and the URL editor read or write.
            get { return SerializableStateBag.GetString(this.GetState(), 0); }
            set { this.GetEnsuredState()[0] = (object)value; }
        }
        
        /// <summary>Specifies Url of the image when mouse is positioned over the menu item.
        /// </summary>
        [DescriptionAttribute("Specifies the Url of the image when mouse is positioned over the menu item.")]
        [EditorAttribute(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        public string HoverUrl {
            get { return SerializableStateBag.GetString(this.GetState(), 1); }
            set { this.GetEnsuredState()[1] = (object)value; }
        }
        
        /// <summary>Specifies the image URL when mouse is pressed down while positioning over the menu item. 
        /// </summary>
        [DescriptionAttribute("Specifies the image URL when mouse is pressed down while positioning over the menu item. ")]
        [EditorAttribute(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        public string ExpandedUrl {
            get { return SerializableStateBag.GetString(this.GetState(), 2); }
            set { this.GetEnsuredState()[2] = (object)value; }
        }
        
        /// <summary>Specifies the image URL when menu item is in selected state. 
        /// </summary>
        [DescriptionAttribute("Specifies the image URL when menu item is in selected state. ")]
        [EditorAttribute(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        public string SelectedUrl {
            get { return SerializableStateBag.GetString(this.GetState(), 3); }
            set { this.GetEnsuredState()[3] = (object)value; }
        }
        
        /// <summary>
        /// Gets or sets the image URL when an item is in Selected state and  mouse is positioned over the item. 
        /// </summary>
        [DescriptionAttribute("Gets or sets the image URL when an item is in Selected state and  mouse is positioned over the item. ")]
        [EditorAttribute(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        public string SelectedHoverUrl {
            get { return SerializableStateBag.GetString(this.GetState(), 4); }
            set { this.GetEnsuredState()[4] = (object)value; }
        }
        
        /// <summary>
        /// Gets or sets the image URL when an item is in Selected state, and the sub group of this item is expanded. 
        /// </summary>
        [DescriptionAttribute("Gets or sets the image URL when an item is in Selected state, and the sub group of this item is expanded. ")]
        [EditorAttribute(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        public string SelectedExpandedUrl {
            get { return SerializableStateBag.GetString(this.GetState(), 5); }
            set { this.GetEnsuredState()[5] = (object)value; }
        }
        
        /// <summary>Specifies the image URL when an item's Disable property is true. 
        /// </summary>
        [DescriptionAttribute("Specifies the image URL when an item's Disable property is true. ")]
        [EditorAttribute(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        public string DisabledUrl {
            get { return SerializableStateBag.GetString(this.GetState(), 6); }
            set { this.GetEnsuredState()[6] = (object)value; }
        }
        internal NavigationItemImages(NavigationItem item) {
            this.layout2 = CreateState();
            this.item = item;
        }
        /// <summary>
        /// Overwrites this part from src: padding first, only if src created one, then the string
        /// slots, then the size. Values are replaced even when the source has none, so a target URL
        /// can be cleared.
        /// </summary>
        internal virtual void CopyFrom(NavigationItemImages src) {
            if (src.paddings2 != null) {
                this.Padding.CopyFrom(src.Padding);
            }
            // Copies slots by raw index from 0 up to MaxIndex - 3; padding, Width and Height are
            // copied separately before and after this loop.
            for (int i = 0; i < this.layout2.MaxIndex - 3; i++) {
                string mmm = SerializableStateBag.GetString(src.GetState(), i);
                this.GetEnsuredState()[i] = mmm;
            }
            this.Width = src.Width;
            this.Height = src.Height;
        }
        /// <summary>
        /// Non-empty padding makes the answer false; otherwise only the URL slots decide, so Width
        /// and Height never count. With eut true, slot 0 is ignored: a part holding only Url and no
        /// padding returns true.
        /// </summary>
        internal virtual bool IsEmptyOrDefault(bool eut) {
            if (this.paddings2 != null && !this.paddings2.IsEmpty) {
                return false;
            }
            if (this.HasNoUrls(eut)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// aep true starts the scan at slot 1, skipping Url. A missing state bag means nothing was
        /// ever written, which counts as having no URLs.
        /// </summary>
        bool HasNoUrls(bool aep) {
            int b = aep ? 1 : 0;
            if (this.GetState() == null) {
                return true;
            }
            for (int i = b; i < 7; i++) {
                if (StringHelpers.IsNonEmpty(SerializableStateBag.GetString(this.GetState(), i))) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Fills only unset values from srcImages. skipUrl skips all seven URL slots, not just Url.
        /// The URL slots are read through EnsuredState on both sides, so merging creates the state
        /// bag of the source, and of this part, if either was absent.
        /// </summary>
        internal virtual void MergeFrom(NavigationItemImages srcImages, bool skipUrl) {
            if (srcImages.paddings2 != null) {
                this.Padding.FillMissingFrom(srcImages.paddings2);
            }
            if (!skipUrl) {
                for (int i = 0; i < 7; i++) {
                    string str = (string)this.GetEnsuredState()[i];
                    if (str == null)
                        this.GetEnsuredState()[i] = srcImages.GetEnsuredState()[i];
                }
            }
            // int.MinValue marks an unset size. Example: this Width int.MinValue with source Width
            // 16 gives 16, while this Width 20 stays 20.
            if (this.Width == int.MinValue) {
                this.Width = srcImages.Width;    
            }
            if (this.Height == int.MinValue) {
                this.Height = srcImages.Height;
            }
        }
        /// <summary>
        /// Rewrites each of the seven URL slots in place with the navigator's resolved path,
        /// including slots that hold null. Nothing happens while no state bag exists or the item
        /// has no navigator.
        /// </summary>
        internal void ResolveUrls() {
            BaseNavigator pag = this.item.navigator;
            if (this.GetState() != null && pag != null)
                for (int i = 0; i < 7; i++) {
                    string mmm = SerializableStateBag.GetString(this.GetState(), i);
                    this.GetState()[i] = pag.ResolveImagePath(mmm, true);
                }
        }
        /// <summary>
        /// Converts this instance to string
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Never returns null, since a missing Url becomes the empty string.
            string imgUrl = this.Url;
            if (imgUrl == null) imgUrl = string.Empty;
            return imgUrl;
        }

        /// <exclude/>
        object ITypeResolver.Resolve(Type type) {
            // Same rule as in NavigationItemText: only IComponent requests are answered, with the
            // owning item's navigator.
            if (type == typeof(IComponent) && this.item != null) {
                return this.item.navigator;
            }
            return null;
        }

        /// <summary>
        /// State node for the image part that exposes the lazily built padding as its single child
        /// part.
        /// </summary>
        private class NavigationItemImagesChildren : PairedStateNode {
            NavigationItemImages owner;
            public NavigationItemImagesChildren(NavigationItemImages owner) : base(null, 0, StateSize) {this.owner = owner;}
            protected override IPartProvider[] GetChildren() {
                // The array always has exactly one element, which is null while no padding exists.
                return new IPartProvider[] { this.owner.paddings2 };
            }
            protected override IPartProvider CreateChild(int index) {
                // Every index yields the owner's Padding, which creates the bag and wrapper on
                // first use.
                return this.owner.Padding;
            }
        }
        /// <summary>
        /// Shared string conversion for image parts; subclasses pick only the concrete instance,
        /// through CreateItem.
        /// </summary>
        internal abstract class NavigationItemImagesConverterBase : global::App.Internal.BorderImagesConverter {
            protected abstract NavigationItemImages CreateItem();
            public NavigationItemImagesConverterBase(string propertyNames) : base(null, propertyNames) { }
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
                if (sourceType == typeof(string)) {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }
            /// <summary>
            /// A string becomes a fresh part with just Url set; the other URLs, the padding and the
            /// size stay unset.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
                if (value is string) {
                    var images = this.CreateItem();
                    images.Url = (string)value;
                    return images;
                }
                return base.ConvertFrom(context, culture, value);
            }
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
                // Accepts a NavigationItemImages or any subclass of it and returns its Url, which
                // may be null; other cases go to the base.
                if (value != null && destinationType == typeof(string)) {
                    if (typeof(NavigationItemImages).IsAssignableFrom(value.GetType())) {
                        return ((NavigationItemImages)value).Url;
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        internal class NavigationItemImagesConverter : NavigationItemImages.NavigationItemImagesConverterBase {
            /// <summary>
            /// Property names in declaration order, joined by '|' with a trailing separator, handed
            /// to the base converter.
            /// </summary>
            public const string PropertyNames = "Url|HoverUrl|ExpandedUrl|SelectedUrl|SelectedHoverUrl|SelectedExpandedUrl|DisabledUrl|Paddings|Width|Height|";
            public NavigationItemImagesConverter() : base(NavigationItemImagesConverter.PropertyNames) { }
            protected override NavigationItemImages CreateItem() {
                return new NavigationItemImages(null);
            }
        }
        internal abstract class NavigationItemImagesUrlEditorBase : ImagePreviewEditor {
            protected abstract NavigationItemImages CreateItem();
            /// <summary>
            /// Builds a new part with no item from the chosen path, setting Url only when yt is not
            /// null.
            /// </summary>
            protected override object ResolveValue(string yt, object t) {
                NavigationItemImages res = this.CreateItem();
                if (yt != null) {
                    res.Url = yt;
                }
                return res;
            }
        }

        internal class NavigationItemImagesUrlEditor : NavigationItemImagesUrlEditorBase {
            protected override NavigationItemImages CreateItem() {
                return new NavigationItemImages(null);
            }
        }
    }
}
