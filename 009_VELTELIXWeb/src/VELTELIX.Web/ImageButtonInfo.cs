/*
 * Publishes the hover and pressed image URLs, which ImageInfo keeps protected, as
 * designer-editable properties over the same state slots.
 */
using System.ComponentModel;
using System.Drawing.Design;
using App.Internal;

namespace VELTELIX.Web
{
    public class ImageButtonInfo : ImageInfo
    {
        [Description("Gets or sets Url of the button image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string HoverImageUrl
        {
            get
            {
                // Backed by ImageInfo's HoverImage slot, so ImageInfo's CopyFrom and Localize
                // already cover it.
                return HoverImage;
            }
            set
            {
                HoverImage = value;
            }
        }

        [Description("Gets or sets Url of the button image when the button is pressed.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string DownImageUrl
        {
            get
            {
                return DownImage;
            }
            set
            {
                DownImage = value;
            }
        }
    }
}
