#region Using directives

using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using App.Internal;

#endregion

namespace VELTELIX.Web
{
    /// <summary>
    /// DatePicker control provides a masked date edit box and a drop down calendar (PopupCalendar) in a single control.
    /// </summary>
    [ToolboxData("<{0}:DatePicker runat=\"server\"></{0}:DatePicker>")]
    [Description("DatePicker control provides a masked date edit box and a drop down calendar in a single control.")]
    [ToolboxBitmap(typeof(DatePicker), "DatePicker.bmp")]
    public class DatePicker : PopupCalendar
    {
        private enum DatePickerSlot : int
        {
            RangeStart = -4,
            PopupImageVisible2 = -4,
            PopupImageWidth2 = -3,
            PopupImageHeight2 = -2,
            PickerStyle2 = -1,
            PopupImageUrl2 = 0,
            PopupHoverImageUrl2 = 1,
            PopupDownImageUrl2 = 2,
            PickerFormat2 = 3,
            PickerHint2 = 4,
            DisableTextBox2 = 5,
            AMDesignator2 = 6,
            PMDesignator2 = 7,
            PopupTrigger2 = 8,
            ClientSideOnFocus2 = 9,
            ClientSideOnBlur2 = 10,
            PickerRangeEnd = 11
        }

        private const string DefaultPickerFormat = "MM/dd/yyyy";
        private const string DefaultImageUrl = "00040001";
        private const string DefaultDownImageUrl = "00040002";
        private const string PickerCategory = "Appearance - Picker";
        private PairedStateNode stateNode;

        private PairedStateNode CreateStateNode()
        {
            return new PairedStateNode(base.GetPart(), ((int)(DatePickerSlot.RangeStart)), ((int)(DatePickerSlot.PickerRangeEnd)));
        }

        private SerializableStateBag ReadState()
        {
            return stateNode.State;
        }

        private SerializableStateBag WriteState()
        {
            return stateNode.EnsuredState;
        }

        protected override PairedStateNode GetPart()
        {
            return stateNode;
        }

        public DatePicker()
        {
            this.stateNode = this.CreateStateNode();
        }

        /// <summary>
        /// Specifies if the button to display the PopupCalendar is visible.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Specifies if the button to display the PopupCalendar is visible.")]
        [DefaultValue(true)]
        public bool PopupImageVisible
        {
            get
            {
                return SerializableStateBag.GetInt(ReadState(), ((int)(DatePickerSlot.PopupImageVisible2)), 1) != 0;
            }
            set
            {
                WriteState().SetInt(((int)(DatePickerSlot.PopupImageVisible2)), value == true ? 1 : 0, 1);
            }
        }

        /// <summary>
        /// Specifies the CSS style of the TextBox which is used to display the selected dates from the PopupCalendar.
        /// </summary>
        [Category(PickerCategory)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Specifies the CSS style of the TextBox which is used to display the selected dates from the PopupCalendar.")]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle PickerStyle
        {
            get
            {
                return StateNode.GetOrCreateElementStyle(this, WriteState(), (int)(DatePickerSlot.PickerStyle2));
            }
            set
            {
                PickerStyle.Assign(value);
            }
        }

        /// <summary>
        /// Specifies the URL of the image displayed on the button. The button is used to trigger the PopupCalendar to display.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Specifies the URL of the image displayed on the button. The button is used to trigger the PopupCalendar to display.")]
        [DefaultValue(DefaultImageUrl)]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        public string PopupImageUrl
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), ((int)(DatePickerSlot.PopupImageUrl2)), DefaultImageUrl);
            }
            set
            {
                WriteState().SetString((int)(DatePickerSlot.PopupImageUrl2), value, DefaultImageUrl);
            }
        }

        /// <summary>
        /// Specifies the URL of the image to display when mouse is position over the button. The button is used to trigger the PopupCalendar to display.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Specifies the URL of the image to display when mouse is position over the button. The button is used to trigger the PopupCalendar to display.")]
        [DefaultValue(DefaultImageUrl)]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        public string PopupHoverImageUrl
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)(DatePickerSlot.PopupHoverImageUrl2), DefaultImageUrl);
            }
            set
            {
                WriteState().SetString((int)(DatePickerSlot.PopupHoverImageUrl2), value, DefaultImageUrl);
            }
        }

        /// <summary>
        /// Specifies the URL of the image to display when mouse is pressed down over the button. The button is used to trigger the PopupCalendar to display.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Specifies the URL of the image to display when mouse is pressed down over the button. The button is used to trigger the PopupCalendar to display.")]
        [DefaultValue(DefaultDownImageUrl)]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        public string PopupDownImageUrl
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)(DatePickerSlot.PopupDownImageUrl2), DefaultDownImageUrl);
            }
            set
            {
                WriteState().SetString((int)(DatePickerSlot.PopupDownImageUrl2), value, DefaultDownImageUrl);
            }
        }

        /// <summary>
        /// Specifies the width of the image to display on the button when mouse is pressed down over the button. The button is used to trigger the PopupCalendar to display.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Specifies the width of the image to display on the button when mouse is pressed down over the button. The button is used to trigger the PopupCalendar to display.")]
        [DefaultValue(int.MinValue)]
        [TypeConverter(typeof(PixelValueConverter))]
        public int PopupImageWidth
        {
            get
            {
                return SerializableStateBag.GetInt(ReadState(), ((int)(DatePickerSlot.PopupImageWidth2)));
            }
            set
            {
                WriteState()[((int)(DatePickerSlot.PopupImageWidth2))] = value;
            }
        }

        /// <summary>
        /// Specifies the height of the image to display on the button when mouse is pressed down over the button. The button is used to trigger the PopupCalendar to display.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Specifies the height of the image to display on the button when mouse is pressed down over the button. The button is used to trigger the PopupCalendar to display.")]
        [DefaultValue(int.MinValue)]
        [TypeConverter(typeof(PixelValueConverter))]
        public int PopupImageHeight
        {
            get
            {
                return SerializableStateBag.GetInt(ReadState(), ((int)(DatePickerSlot.PopupImageHeight2)));
            }
            set
            {
                WriteState()[((int)(DatePickerSlot.PopupImageHeight2))] = value;
            }
        }

        /// <summary>
        /// Specifies the format of the selected dates to display on the picker TextBox.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Specifies the format of the selected dates to display on the picker TextBox.")]
        [DefaultValue("MM/dd/yyyy")]
        public string PickerFormat
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), ((int)(DatePickerSlot.PickerFormat2)), DefaultPickerFormat)
                    ;
            }
            set
            {
                WriteState().SetString((int)(DatePickerSlot.PickerFormat2), value, DefaultPickerFormat);
            }
        }

        /// <summary>
        /// Specifies the string initially displays in the TextBox that receives the selected date. Date format string is commonly used as PickerHint.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Specifies the string initially displays in the TextBox that receives the selected date. Date format string is commonly used as PickerHint.")]
        [DefaultValue(null)]
        public string PickerHint
        {
            get
            {
                return SerializableStateBag.GetString(this.ReadState(), (int)(DatePickerSlot.PickerHint2));
            }
            set
            {
                this.WriteState().SetString((int)(DatePickerSlot.PickerHint2), value, null);
            }
        }

        /// <summary>
        /// Gets or sets whether the text box should be disabled.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Gets or sets whether the text box should be disabled.")]
        [DefaultValue(false)]
        public bool DisableTextBox
        {
            get
            {
                return SerializableStateBag.GetInt(this.ReadState(), (int)(DatePickerSlot.DisableTextBox2), 0) != 0;
            }
            set
            {
                this.WriteState().SetInt((int)(DatePickerSlot.DisableTextBox2), value == true ? 1 : 0, 0);
            }
        }

        /// <summary>
        /// Gets or sets the A.M. designator.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Gets or sets the A.M. designator.")]
        [DefaultValue(null)]
        public string AMDesignator
        {
            get
            {
                return SerializableStateBag.GetString(this.ReadState(), ((int)(DatePickerSlot.AMDesignator2)), null);
            }
            set
            {
                this.WriteState().SetString((int)(DatePickerSlot.AMDesignator2), value, null);
            }
        }

        /// <summary>
        /// Gets or sets the P.M. designator.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Gets or sets the P.M. designator.")]
        [DefaultValue(null)]
        public string PMDesignator
        {
            get
            {
                return SerializableStateBag.GetString(this.ReadState(), (int)(DatePickerSlot.PMDesignator2), null);
            }
            set
            {
                this.WriteState().SetString((int)(DatePickerSlot.PMDesignator2), value, null);
            }
        }

        /// <summary>
        /// Gets or sets which action triggers the date picker popup.
        /// </summary>
        [Category(PickerCategory)]
        [Description("Gets or sets which action triggers the date picker popup.")]
        [DefaultValue(DatePickerPopupTrigger.Default)]
        public DatePickerPopupTrigger PopupTrigger
        {
            get
            {
                return (DatePickerPopupTrigger)SerializableStateBag.GetInt(this.ReadState(), (int)(DatePickerSlot.PopupTrigger2), 0);
            }
            set
            {
                this.WriteState().SetInt((int)(DatePickerSlot.PopupTrigger2), (int)value, 0);
            }
        }

        /// <summary>
        /// Specifies the total width in pixel of this DatePicker. 
        /// </summary>
        [Category(PickerCategory)]
        [Description("Specifies the total width in pixel of this DatePicker. ")]
        [Browsable(true)]
        public override Unit Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        /// <summary>
        /// Specifies the name of client side JavaScript function which is called when calendar receives focus.
        /// </summary>
        [Category("Behavior")]
        [Description("Specifies the name of client side JavaScript function which is called when calendar receives focus.")]
        [DefaultValue(null)]
        public string ClientSideOnFocus
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), ((int)(DatePickerSlot.ClientSideOnFocus2)));
            }
            set
            {
                WriteState()[((int)(DatePickerSlot.ClientSideOnFocus2))] = value;
            }
        }

        /// <summary>
        /// Specifies the name of client side JavaScript function which is called when calendar loses focus.
        /// </summary>
        [Category("Behavior")]
        [Description("Specifies the name of client side JavaScript function which is called when calendar loses focus.")]
        [DefaultValue(null)]
        public string ClientSideOnBlur
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), ((int)(DatePickerSlot.ClientSideOnBlur2)));
            }
            set
            {
                WriteState()[((int)(DatePickerSlot.ClientSideOnBlur2))] = value;
            }
        }

        protected override void RegisterClientState()
        {
            base.RegisterClientState();
            PopupImageUrl = ResolveImagePath(PopupImageUrl);
            PopupHoverImageUrl = ResolveImagePath(PopupHoverImageUrl);
            PopupDownImageUrl = ResolveImagePath(PopupDownImageUrl);

            System.Globalization.DateTimeFormatInfo localDateTimeFormatInfo = System.Globalization.DateTimeFormatInfo.CurrentInfo;
            if (AMDesignator == null)
            {
                AMDesignator = localDateTimeFormatInfo.AMDesignator;
            }
            if (PMDesignator == null)
            {
                PMDesignator = localDateTimeFormatInfo.PMDesignator;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void CopyFrom(Calendar source, bool copyAll)
        {
            base.CopyFrom(source, copyAll);
            if (source is PopupCalendar)
            {
                PopupCalendar popupCalendar = (PopupCalendar)source;
                PopupExpandDirection = popupCalendar.PopupExpandDirection;
                PopupExpandEffect = popupCalendar.PopupExpandEffect;
                PopupCollapseEffect = popupCalendar.PopupCollapseEffect;
                PopupOffsetX = popupCalendar.PopupOffsetX;
                PopupOffsetY = popupCalendar.PopupOffsetY;
                PopupShadowColor = popupCalendar.PopupShadowColor;
            }
            if (source is DatePicker)
            {
                DatePicker datePicker = (DatePicker)source;
                PopupImageWidth = datePicker.PopupImageWidth;
                PopupImageHeight = datePicker.PopupImageHeight;
                PickerStyle.Assign(datePicker.PickerStyle);
                PopupImageUrl = datePicker.PopupImageUrl;
                PopupHoverImageUrl = datePicker.PopupHoverImageUrl;
                PopupDownImageUrl = datePicker.PopupDownImageUrl;
                PickerFormat = datePicker.PickerFormat;
                PickerHint = datePicker.PickerHint;
                ClientSideOnFocus = datePicker.ClientSideOnFocus;
                ClientSideOnBlur = datePicker.ClientSideOnBlur;
                MaxValidDate = datePicker.MaxValidDate;
                MinValidDate = datePicker.MinValidDate;
            }
        }
    }
}
