using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;

namespace VELTELIX.Web
{
    public partial class EditableLabel
    {
        /// <summary>
        /// Gets or sets the style properties when the label is not in edit mode.
        /// </summary>
        [Category("Appearance"),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint),
        PersistenceMode(PersistenceMode.InnerProperty),
        Description("Gets or sets the style properties when the label is not in edit mode."),
        Editor(typeof(App.Internal.StyleEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ElementStyle NormalStyle
        {
            get
            {
                return GetElementStyle(StyleIndex.NormalStyle2);
            }
            set
            {
                NormalStyle.Assign(value);
            }
        }

        /// <summary>
        /// Gets or sets the style properties when the label is in edit mode.
        /// </summary>
        [Category("Appearance"),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint),
        PersistenceMode(PersistenceMode.InnerProperty),
        Description("Gets or sets the style properties when the label is in edit mode."),
        Editor(typeof(App.Internal.StyleEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ElementStyle ActiveStyle
        {
            get
            {
                return GetElementStyle(StyleIndex.ActiveStyle2);
            }
            set
            {
                ActiveStyle.Assign(value);
            }
        }

        /// <summary>
        /// Gets or sets the hint text when Value is empty.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(null),
        Description("Gets or sets the hint text when Value is empty.")]
        public string Hint
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(GetStateBag(), 2);
            }
            set
            {
                EnsureStateBag()[2] = value;
            }
        }

        /// <summary>
        /// Gets or sets the text value.
        /// </summary>
        [DefaultValue(""),
        Description("Gets or sets the text value."),
        Editor(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Value
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(GetStateBag(), 3, string.Empty);
            }
            set
            {
                EnsureStateBag().SetString(3, value, string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the text format.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(null),
        Description("Gets or sets the text format.")]
        public string Format
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(GetStateBag(), 4);
            }
            set
            {
                EnsureStateBag()[4] = value;
            }
        }

        /// <summary>
        /// Gets or set the maximium number of characters allowed.
        /// </summary>
        [DefaultValue(0),
        Description("Gets or set the maximium number of characters allowed.")]
        public int MaxLength
        {
            get
            {
                return App.Internal.SerializableStateBag.GetInt(GetStateBag(), 5, 0);
            }
            set
            {
                EnsureStateBag()[5] = value;
            }
        }

        /// <summary>
        /// Specifies the name of client side JavaScript function after use edited the text.
        /// </summary>
        [DefaultValue(null),
        Description("Specifies the name of client side JavaScript function after use edited the text.")]
        public string ClientSideOnChange
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(GetStateBag(), 6);
            }
            set
            {
                EnsureStateBag()[6] = value;
            }
        }

        EventHandler EventChanged;

        /// <summary>
        /// Raised when the text has been changed.
        /// </summary>
        public event EventHandler Changed
        {
            add
            {
                EventChanged += value;
            }
            remove
            {
                EventChanged -= value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all the text should be automatically selected when entering edit mode.
        /// </summary>
        [DefaultValue(true),
        Description("Gets or sets a value indicating whether all the text should be automatically selected when entering edit mode.")]
        public bool AutoSelect
        {
            get
            {
                return App.Internal.SerializableStateBag.GetInt(GetStateBag(), 7, 1) != 0;
            }
            set
            {
                EnsureStateBag().SetInt(7, value ? 1 : 0, 1);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether editing should be allowed.
        /// </summary>
        [DefaultValue(true),
        Description("Gets or sets a value indicating whether editing should be allowed.")]
        public bool AllowEdit
        {
            get
            {
                return App.Internal.SerializableStateBag.GetInt(GetStateBag(), 8, 1) != 0;
            }
            set
            {
                EnsureStateBag().SetInt(8, value ? 1 : 0, 1);
            }
        }
    }
}
