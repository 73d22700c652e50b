/*
 * Adds popup settings to Calendar: expand direction and effects, screen offsets, and shadow colour
 * and depth. Each setting lives in a numbered slot of a SerializableStateBag owned by a
 * PairedStateNode. This class builds that node on top of the one returned by Calendar's GetPart,
 * then overrides GetPart to return it. A subclass such as DatePicker that calls base.GetPart
 * therefore chains its own node on top the same way. Reads go through ReadState with a fallback
 * value, writes go through WriteState, and numeric setters clamp their input before storing it.
 */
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
    /// PopupCalendar control offers a Web Calendar popup that can be displayed using JavaScript.
    /// </summary>
    [ToolboxData("<{0}:PopupCalendar runat=\"server\"></{0}:PopupCalendar>")]
    [Description("PopupCalendar control offers a Web Calendar popup that can be displayed using JavaScript.")]
    [ToolboxBitmap(typeof(PopupCalendar), "PopupCalendar.bmp")]
    public class PopupCalendar : Calendar
    {
        /// <summary>
        /// Slot numbers 0 to 6 back the properties. PopupRangeEnd is one past the last used slot
        /// and, with ExpandDirection as the start, bounds the range given to the PairedStateNode.
        /// </summary>
        private enum PopupCalendarSlot : int
        {
            ExpandDirection = 0,
            ExpandEffect = 1,
            CollapseEffect = 2,
            OffsetX = 3,
            OffsetY = 4,
            ShadowColor = 5,
            ShadowDepth = 6,
            PopupRangeEnd = 7
        }
        /// <summary>
        /// Cached Effect instances, created on first read and also stored in their bag slots so the
        /// bag and these fields refer to the same object.
        /// </summary>
        private Effect expandEffect;
        private Effect collapseEffect;
        private const string PopupCategory = "Appearance - Popup";
        private PairedStateNode stateNode;

        /// <summary>
        /// base.GetPart() here is Calendar's node, so this class's slots sit on top of the parent's
        /// state.
        /// </summary>
        private PairedStateNode CreateStateNode()
        {
            return new PairedStateNode(base.GetPart(), ((int)(PopupCalendarSlot.ExpandDirection)), ((int)(PopupCalendarSlot.PopupRangeEnd)));
        }

        private SerializableStateBag ReadState()
        {
            return stateNode.State;
        }

        private SerializableStateBag WriteState()
        {
            return stateNode.EnsuredState;
        }

        /// <summary>
        /// Returning this class's node instead of the parent's is what lets a subclass chain onto
        /// it.
        /// </summary>
        protected override PairedStateNode GetPart()
        {
            return stateNode;
        }

        /// <summary>
        /// Every property goes through stateNode, so it must be built here before any property is
        /// touched.
        /// </summary>
        public PopupCalendar()
        {
            this.stateNode = this.CreateStateNode();
        }

        /// <summary>
        /// Specifies the Effect object that controls the effect to expand the calendar.
        /// </summary>
        [Category(PopupCategory)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(typeof(Effect), "NotSet")]
        [Description("Specifies the Effect object that controls the effect to expand the calendar.")]
        [NotifyParentProperty(true)]
        [Editor(typeof(Effect.EffectDeserializer), typeof(UITypeEditor))]
        public Effect PopupExpandEffect
        {
            get
            {
                // Even a read creates the Effect, writes it into the bag and enables tracking on
                // it, so merely reading the property adds an entry to the state.
                if (this.expandEffect == null)
                {
                    this.expandEffect = new Effect();
                    this.WriteState()[((int)(PopupCalendarSlot.ExpandEffect))] = this.expandEffect;
                    StateNode.EnableTrackingFor(this.stateNode, this.expandEffect);

                }
                return this.expandEffect;
            }
            // Copies into the existing instance instead of swapping the reference, so the object
            // held in the bag slot and tracked by the state node stays the same.
            set
            {
                this.PopupExpandEffect.CopyFrom(value);
            }
        }

        /// <summary>
        /// Specifies the Effect object that controls the effect to collapse the calendar.
        /// </summary>
        [Category(PopupCategory)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(typeof(Effect), "NotSet")]
        [Description("Specifies the Effect object that controls the effect to collapse the calendar.")]
        [Editor(typeof(Effect.EffectDeserializer), typeof(UITypeEditor))]
        public Effect PopupCollapseEffect
        {
            get
            {
                if (this.collapseEffect == null)
                {
                    this.collapseEffect = new Effect();
                    this.WriteState()[((int)(PopupCalendarSlot.CollapseEffect))] = this.collapseEffect;
                    StateNode.EnableTrackingFor(this.stateNode, this.collapseEffect);
                }
                return this.collapseEffect;
            }
            set
            {
                this.PopupCollapseEffect.CopyFrom(value);
            }
        }

        /// <summary>
        /// Specifies the direction to which the calendar displays.
        /// </summary>
        [Category(PopupCategory)]
        [Description("Specifies the direction to which the calendar displays.")]
        [DefaultValue(ExpandDirection.Bottom)]
        [Editor(typeof(ExpandDirectionEditor), typeof(UITypeEditor))]
        public ExpandDirection PopupExpandDirection
        {
            get
            {
                return (ExpandDirection)SerializableStateBag.GetInt(this.ReadState(), (int)(PopupCalendarSlot.ExpandDirection), 4);
            }
            set
            {
                this.WriteState().SetInt((int)(PopupCalendarSlot.ExpandDirection), (int)value, 4);
            }
        }

        /// <summary>
        /// Specifies the horizontal offset of the position to display this PopupCalendar. 
        /// </summary>
        [Category(PopupCategory)]
        [Description("Specifies the horizontal offset of the position to display this PopupCalendar. ")]
        [DefaultValue(int.MinValue)]
        [TypeConverter(typeof(PixelValueConverter))]
        public int PopupOffsetX
        {
            get
            {
                // No fallback is passed, unlike the string and enum getters, so the value for an
                // unset slot comes from the static helper.
                return SerializableStateBag.GetInt(this.ReadState(), (int)(PopupCalendarSlot.OffsetX));
            }
            set
            {
                // Clamps to a range of roughly ±10000. Example: -20000 becomes int.MinValue (the
                // value named in DefaultValue), 15000 becomes 10000, and -500 is kept.
                if (value < -10000)
                {
                    value = int.MinValue;
                }
                else if (value > 10000)
                {
                    value = 10000;
                }
                this.WriteState()[((int)(PopupCalendarSlot.OffsetX))] = value;
            }
        }

        /// <summary>
        /// Specifies the vertical offset of the position to display this PopupCalendar. 
        /// </summary>
        [Category(PopupCategory)]
        [Description("Specifies the vertical offset of the position to display this PopupCalendar. ")]
        [DefaultValue(int.MinValue)]
        [TypeConverter(typeof(PixelValueConverter))]
        public int PopupOffsetY
        {
            get
            {
                return SerializableStateBag.GetInt(this.ReadState(), (int)(PopupCalendarSlot.OffsetY));
            }
            set
            {
                // Same clamping as PopupOffsetX: below -10000 stores int.MinValue, above 10000
                // stores 10000.
                if (value < -10000)
                {
                    value = int.MinValue;
                }
                else if (value > 10000)
                {
                    value = 10000;
                }
                this.WriteState()[((int)(PopupCalendarSlot.OffsetY))] = value;
            }
        }

        /// <summary>
        /// Specifies the color of this calendar popup. If not set, default color(gray) is used.
        /// </summary>
        [Category(PopupCategory)]
        [TypeConverter(typeof(WebColorConverter))]
        [Description("Specifies the color of this calendar popup. If not set, default color(gray) is used.")]
        [DefaultValue(typeof(Color), "")]
        public Color PopupShadowColor
        {
            get
            {
                // The colour is stored as a string produced by InlineStyle.ColorToString and
                // turned back into a Color by InlineStyle.ParseColor on every read.
                return InlineStyle.ParseColor(SerializableStateBag.GetString(this.ReadState(), (int)(PopupCalendarSlot.ShadowColor)));
            }
            set
            {
                this.WriteState()[((int)(PopupCalendarSlot.ShadowColor))] = InlineStyle.ColorToString(value);
            }
        }

        /// <summary>
        /// Specifies the depth (in pixel) of the calendar popup. If not set, default value(3px) is used.
        /// </summary>
        [Category(PopupCategory)]
        [TypeConverter(typeof(PixelValueConverter))]
        [Description("Specifies the depth (in pixel) of the calendar popup. If not set, default value(3px) is used.")]
        [DefaultValue(int.MinValue)]
        public int PopupShadowDepth
        {
            get
            {
                return SerializableStateBag.GetInt(this.ReadState(), ((int)(PopupCalendarSlot.ShadowDepth)));
            }
            set
            {
                // Clamps to a range of roughly ±100. Example: -150 becomes int.MinValue, 150
                // becomes 100, and 5 is kept.
                if (value < -100)
                {
                    value = int.MinValue;
                }
                else if (value > 100)
                {
                    value = 100;
                }
                this.WriteState()[((int)(PopupCalendarSlot.ShadowDepth))] = value;
            }
        }
    }
}
