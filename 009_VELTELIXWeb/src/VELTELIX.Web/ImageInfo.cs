/*
 * Holds main, hover, down and disabled image URLs plus a pixel width and height, each under an
 * ImageProperty key in a PairedStateNode. Getters read through State and setters write through
 * EnsuredState. The container reaches the node through IPartProvider.GetPart, which subclasses can
 * redirect by overriding GetPart. Localize rewrites the four URLs through a renderer, and the
 * designer editor builds an ImageButtonInfo from a picked URL.
 */
using System.Web.UI;
using App.Internal;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;

namespace VELTELIX.Web
{
	[Editor(typeof(ImageInfo.ImageEditor), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(BorderImagesConverter))]
	public class ImageInfo : IPartProvider, IPropertyFilter
	{
        private PairedStateNode objDataRow;
        /// <summary>
        /// Optional filter for FilterProperty; when null, descriptors pass through unchanged.
        /// </summary>
        internal IPropertyFilter WrappedFilter;
        private SerializableStateBag CommonData { get { return objDataRow.State; } }
		private SerializableStateBag OverrideData { get { return objDataRow.EnsuredState; } }
		StateNode IPartProvider.GetPart() { return GetPart(); } 
		/// <summary>
		/// Virtual so a subclass can supply its own node; the explicit IPartProvider.GetPart calls
		/// through it.
		/// </summary>
		protected virtual PairedStateNode GetPart() { return objDataRow; }

        public ImageInfo()
        {
            // Passes ImageUrl2 (0) and Extra (6), one past Height, the last key the properties
            // use.
            objDataRow = new PairedStateNode(null, (int)ImageProperty.ImageUrl2, (int)ImageProperty.Extra);
        }

        [Description("Gets or sets Url of the button image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string ImageUrl
        {
            get
            {
                return SerializableStateBag.GetString(CommonData, (int)ImageProperty.ImageUrl);
            }
            set
            {
                OverrideData[(int)ImageProperty.ImageUrl] = value;
            }
        }

        /// <summary>
        /// Protected so only subclasses such as ImageButtonInfo publish it; CopyFrom and Localize
        /// still handle it here.
        /// </summary>
        protected string HoverImage
        {
            get
            {
                return SerializableStateBag.GetString(CommonData, (int)ImageProperty.HoverImage);
            }
            set
            {
                OverrideData[(int)ImageProperty.HoverImage] = value;
            }
        }
        protected string DownImage
        {
            get
            {
                return SerializableStateBag.GetString(CommonData, (int)ImageProperty.DownImage);
            }
            set
            {
                OverrideData[(int)ImageProperty.DownImage] = value;
            }
        }

        [Description("Gets or sets Url of the button image when the button is disabled.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string DisabledImageUrl
        {
            get
            {
                return SerializableStateBag.GetString(CommonData, (int)ImageProperty.DisabledImage);
            }
            set
            {
                OverrideData[(int)ImageProperty.DisabledImage] = value;
            }
        }



        [Description("Gets or sets the width of the button in pixel.")]
        [DefaultValue(0)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [NotifyParentProperty(true)]
        public int Width
        {
            get
            {
                // Reads and writes both pass 0 as the third GetInt/SetInt argument, the same value
                // DefaultValue declares.
                return SerializableStateBag.GetInt(CommonData, (int)ImageProperty.Width3, 0);
            }
            set
            {
                OverrideData.SetInt((int)ImageProperty.Width3, value,0);
            }
        }

        

        [Description("Gets or sets the height of the button in pixel.")]
        [DefaultValue(0)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [NotifyParentProperty(true)]
        public int Height
        {
            get
            {
                return SerializableStateBag.GetInt(CommonData, (int)ImageProperty.Height, 0);
            }
            set
            {
                OverrideData.SetInt((int)ImageProperty.Height, value,0);
            }
        }

		/// <summary>
		/// Copies all six values through the setters, overwriting this instance's entries with
		/// baseInfo's, empty ones included.
		/// </summary>
		internal void CopyFrom(ImageInfo baseInfo)
        {
            this.ImageUrl = baseInfo.ImageUrl;
            this.DisabledImageUrl = baseInfo.DisabledImageUrl;
            this.HoverImage = baseInfo.HoverImage;
            this.DownImage = baseInfo.DownImage;
            this.Width = baseInfo.Width;
            this.Height = baseInfo.Height;
        }

        internal void Localize(IStyledRenderer renderer)
        {
            // Replaces each of the four URLs with renderer.GetStyleName of its current value;
            // Width and Height are untouched.
            this.ImageUrl = renderer.GetStyleName(this.ImageUrl);
            this.DisabledImageUrl = renderer.GetStyleName(this.DisabledImageUrl);
            this.HoverImage = renderer.GetStyleName(this.HoverImage);
            this.DownImage = renderer.GetStyleName(this.DownImage);
        }

        PropertyDescriptor IPropertyFilter.FilterProperty(PropertyDescriptor longDescriptor)
        {
            if (this.WrappedFilter == null)
                return longDescriptor;

            return this.WrappedFilter.FilterProperty(longDescriptor);
        }

        /// <summary>
        /// State keys for the properties; ImageUrl2 and ImageUrl share key 0 and so name the same
        /// slot.
        /// </summary>
        private enum ImageProperty
        {
            ImageUrl2 = 0,
            ImageUrl = 0,
            HoverImage = 1,
            DownImage = 2,
            DisabledImage = 3,
            Width3 = 4,
            Height = 5,
            Extra = 6
        }

        internal class ImageEditor : ImagePreviewEditor
        {
            protected override object ResolveValue(string value, object context)
            {
                // Always builds an ImageButtonInfo, even for plain ImageInfo properties. ImageUrl
                // is set only when a URL was chosen, so a null value yields an object with every
                // field unset.
                ImageButtonInfo obj = new ImageButtonInfo();
                if (value != null)
                    obj.ImageUrl = value;
                return obj;
            }
        }
	}
}
