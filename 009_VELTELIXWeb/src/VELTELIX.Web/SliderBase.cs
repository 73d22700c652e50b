/*
 * Defines an abstract slider web control along with its label type and label collection. Every
 * setting lives in a keyed state bag owned by one PairedStateNode, m_metaHolder. Composite parts
 * (buttons, track, thumb, tick images and labels) are created on first read, placed in that bag
 * and registered for tracking. Scalar settings read through GetProperties with a fallback default
 * and write through GetEnsuredProperties. Client-state registration localizes each created part,
 * and rendering and design-time output go through an ISeparatorRenderer taken from GetState().
 * After OnPreRender registers for postback, Changed is raised only if IActivatable.Activate was
 * called on the instance.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Text;

using System.Web.UI;

using App.Internal;

#endregion

namespace VELTELIX.Web
{
    /// <summary>
    /// Slider control.
    /// </summary>
    [Designer(typeof(SliderBaseDesigner))]
    public abstract class SliderBase : WebControl, IActivatable, IPostBackDataHandler
    {
        #region Private Members
        /// <summary>
        /// Default upper bound returned by MaximumValue when no maximum is stored. Both the getter
        /// and the setter pass new decimal(Max) as the default, so an empty slot reads as 100.
        /// </summary>
        const int Max = 100;

        /// <summary>
        /// State node for the slider, created in the constructor as a SliderPartHost around the
        /// base control's node. Every property below reads and writes through its State and
        /// EnsuredState bags, and GetPart returns it.
        /// </summary>
        PairedStateNode m_metaHolder;

        /// <summary>
        /// Each part field stays null until its property getter first runs. RegisterClientState and
        /// SliderPartHost read these fields directly, so a part that was never touched is skipped
        /// there rather than created.
        /// </summary>
        ImageButtonInfo m_increaseButton = null;
        ImageButtonInfo m_decreaseButton = null;
        ImageButtonInfo m_track = null;
        ImageButtonInfo m_selectedTrack = null;
        ImageButtonInfo m_thumb = null;
        ImageInfo m_smallTickImage = null;
        ImageInfo m_largeTickImage = null;
        SliderLabelCollection m_labels = null;

        /// <summary>
        /// Read path for settings: the static SerializableStateBag getters take this bag together
        /// with a fallback default.
        /// </summary>
        private SerializableStateBag GetProperties()
        {
            return m_metaHolder.State;
        }

        /// <summary>
        /// Write path for settings: every setter and every lazy part getter goes through
        /// EnsuredState rather than State.
        /// </summary>
        private SerializableStateBag GetEnsuredProperties()
        {
            return m_metaHolder.EnsuredState;
        }

        /// <summary>
        /// This cast relies on the base constructor having been given typeof(ISeparatorRenderer).
        /// Rendering, design-time output and HasStyleSettings all go through it.
        /// </summary>
        private ISeparatorRenderer GetRenderer()
        {
            return (ISeparatorRenderer)GetState();
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Gets increase button settings.
        /// </summary>
        [Description("Gets or sets increase button settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [RefreshProperties(RefreshProperties.All)]
        public ImageButtonInfo IncreaseButton
        {
            // Creates the object on first read, stores it in the ensured bag under slot 1 and
            // registers it with m_metaHolder through StateNode.EnableTrackingFor. Later reads
            // return the same instance.
            get
            {
                if (m_increaseButton == null)
                {
                    m_increaseButton = new ImageButtonInfo();
                    GetEnsuredProperties()[1] = m_increaseButton;
                    StateNode.EnableTrackingFor(m_metaHolder, m_increaseButton);
                }

                return m_increaseButton;
            }
            set
            {
                // Copies into the existing instance, creating it through the getter if needed,
                // instead of swapping the reference. This keeps the object in the field, in the
                // bag and in the tracking registration one and the same.
                IncreaseButton.CopyFrom(value);
            }
        }

        /// <summary>
        /// Gets decrease button settings.
        /// </summary>
        [Description("Gets or sets decrease button settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [RefreshProperties(RefreshProperties.All)]
        public ImageButtonInfo DecreaseButton
        {
            get
            {
                // Same lazy creation as IncreaseButton, stored under slot 0.
                if (m_decreaseButton == null)
                {
                    m_decreaseButton = new ImageButtonInfo();
                    GetEnsuredProperties()[0] = m_decreaseButton;
                    StateNode.EnableTrackingFor(m_metaHolder, m_decreaseButton);
                }

                return m_decreaseButton;
            }
            set
            {
                // Copies into the held instance, as the IncreaseButton setter does.
                DecreaseButton.CopyFrom(value);
            }
        }

        /// <summary>
        /// Gets track settings.
        /// </summary>
        [Description("Gets or sets track settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [RefreshProperties(RefreshProperties.All)]
        public ImageButtonInfo Track
        {
            get
            {
                // Besides the lazy creation, attaches a TrackPropertyFilter, which hides Visible
                // and the size along the current orientation from the property list.
                if (m_track == null)
                {
                    m_track = new ImageButtonInfo();
                    m_track.WrappedFilter = new TrackPropertyFilter(this);
                    GetEnsuredProperties()[2] = m_track;
                    StateNode.EnableTrackingFor(m_metaHolder, m_track);
                }

                return m_track;
            }
            set
            {
                Track.CopyFrom(value);
            }
        }

        /// <summary>
        /// Gets selected track settings.
        /// </summary>
        [Description("Gets or sets selected track settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [RefreshProperties(RefreshProperties.All)]
        public ImageButtonInfo SelectedTrack
        {
            get
            {
                // Gets its own TrackPropertyFilter bound to this slider, so it hides the same
                // properties as Track. Stored under slot 3.
                if (m_selectedTrack == null)
                {
                    m_selectedTrack = new ImageButtonInfo();
                    m_selectedTrack.WrappedFilter = new TrackPropertyFilter(this);
                    GetEnsuredProperties()[3] = m_selectedTrack;
                    StateNode.EnableTrackingFor(m_metaHolder, m_selectedTrack);
                }

                return m_selectedTrack;
            }
            set
            {
                SelectedTrack.CopyFrom(value);
            }
        }

        /// <summary>
        /// Gets the thumb settings.
        /// </summary>
        [Description("Gets or sets the thumb settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [RefreshProperties(RefreshProperties.All)]
        public ImageButtonInfo Thumb
        {
            get
            {
                // The thumb's filter is ThumbPropertyFilter, which hides only Visible. Stored
                // under slot 4.
                if (m_thumb == null)
                {
                    m_thumb = new ImageButtonInfo();
                    m_thumb.WrappedFilter = new ThumbPropertyFilter(this);
                    GetEnsuredProperties()[4] = m_thumb;
                    StateNode.EnableTrackingFor(m_metaHolder, m_thumb);
                }

                return m_thumb;
            }
            set
            {
                Thumb.CopyFrom(value);
            }
        }
        /// <summary>
        /// Gets the image for small tick marks.
        /// </summary>
        [Description("Gets or sets the image for small tick marks.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [RefreshProperties(RefreshProperties.All)]
        public ImageInfo SmallTickImage
        {
            get
            {
                if (m_smallTickImage == null)
                {
                    m_smallTickImage = new ImageInfo();
                    // Unlike the buttons and tracks, the tick images are keyed through
                    // SliderSettingKey, and that key is negative.
                    GetEnsuredProperties()[(int)SliderSettingKey.SmallTickImage2] = m_smallTickImage;
                    StateNode.EnableTrackingFor(m_metaHolder, m_smallTickImage);
                }

                return m_smallTickImage;
            }
            set
            {
                SmallTickImage.CopyFrom(value);
            }
        }
        /// <summary>
        /// Gets the image for large tick marks.
        /// </summary>
        [Description("Gets or sets the image for large tick marks.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [RefreshProperties(RefreshProperties.All)]
        public ImageInfo LargeTickImage
        {
            get
            {
                if (m_largeTickImage == null)
                {
                    m_largeTickImage = new ImageInfo();
                    GetEnsuredProperties()[(int)SliderSettingKey.LargeTickImage2] = m_largeTickImage;
                    StateNode.EnableTrackingFor(m_metaHolder, m_largeTickImage);
                }

                return m_largeTickImage;
            }
            set
            {
                LargeTickImage.CopyFrom(value);
            }
        }

        /// <summary>
        /// Gets or sets the CSS class applied to the large tick mark value labels.
        /// </summary>
        [DefaultValue((string)null)]
        [Description("Gets or sets the CSS class applied to the large tick mark value labels.")]
        public string LargeTickValueCssClass
        {
            get
            {
                // An empty slot reads through SerializableStateBag.GetString with no default
                // argument.
                return SerializableStateBag.GetString(GetProperties(), (int)SliderSettingKey.LargeTickValueCssClass2);
            }
            set
            {
                // String settings are written straight into the bag slot; assigning null stores
                // null.
                GetEnsuredProperties()[(int)SliderSettingKey.LargeTickValueCssClass2] = value;
            }
        }
        /// <summary>
        /// Gets or sets the CSS class applied to the labels.
        /// </summary>
        [DefaultValue((string)null)]
        [Description("Gets or sets the CSS class applied to the labels.")]
        public string LabelCssClass
        {
            get
            {
                return SerializableStateBag.GetString(GetProperties(), (int)SliderSettingKey.LabelCssClass2);
            }
            set
            {
                GetEnsuredProperties()[(int)SliderSettingKey.LabelCssClass2] = value;
            }
        }
        /// <summary>
        /// Gets or sets the minimum value of the slider.
        /// </summary>
        [DefaultValue(typeof(decimal), "0")]
        [Description("Gets or sets the minimum value of the slider.")]
        public decimal MinimumValue
        {
            get
            {
                return SerializableStateBag.GetValue<decimal>(GetProperties(), (int)SliderSettingKey.MinimumValue2, decimal.Zero);
            }
            set
            {
                // Clamps down to the current maximum before storing: with MaximumValue 100,
                // setting 150 stores 100. Because of this, assignment order matters when both
                // bounds move; see CopyFrom.
                if (value > MaximumValue)
                    value = MaximumValue;

                GetEnsuredProperties().SetOrClear<decimal>((int)SliderSettingKey.MinimumValue2, value, decimal.Zero);
            }
        }

        /// <summary>
        /// Gets or sets the maximum value of the slider.
        /// </summary>
        [DefaultValue(typeof(decimal), "100")]
        [Description("Gets or sets the maximum value of the slider.")]
        public decimal MaximumValue
        {
            get
            {
                return SerializableStateBag.GetValue<decimal>(GetProperties(), (int)SliderSettingKey.MaximumValue2, new decimal(Max));
            }
            set
            {
                // Clamps up to the current minimum: with MinimumValue 20, setting 10 stores 20.
                if (value < MinimumValue)
                    value = MinimumValue;

                GetEnsuredProperties().SetOrClear<decimal>((int)SliderSettingKey.MaximumValue2, value, new decimal(Max));
            }
        }

        /// <summary>
        /// Gets or sets the small change amount.
        /// </summary>
        [DefaultValue(typeof(decimal), "2")]
        [Description("Gets or sets the small change amount.")]
        public decimal SmallChange
        {
            get
            {
                // Reads fall back to 2 when the slot is empty; the setter passes the same 2 as its
                // default.
                return SerializableStateBag.GetValue<decimal>(GetProperties(), (int)SliderSettingKey.SmallChange2, new decimal(2));
            }
            set
            {
                // No range check happens here; zero or negative steps are stored as given.
                GetEnsuredProperties().SetOrClear<decimal>((int)SliderSettingKey.SmallChange2, value, new decimal(2));
            }
        }

        /// <summary>
        /// Gets or sets the large change amount.
        /// </summary>
        [DefaultValue(typeof(decimal), "10")]
        [Description("Gets or sets the large change amount.")]
        public decimal LargeChange
        {
            get
            {
                return SerializableStateBag.GetValue<decimal>(GetProperties(), (int)SliderSettingKey.LargeChange2, new decimal(10));
            }
            set
            {
                GetEnsuredProperties().SetOrClear<decimal>((int)SliderSettingKey.LargeChange2, value, new decimal(10));
            }
        }
        /// <summary>
        /// Gets or sets the position of the tick marks that marks value at SmallChange incremental.
        /// </summary>
        [DefaultValue(SliderTickPosition.Auto)]
        [Description("Gets or sets the position of the tick marks that marks value at SmallChange incremental.")]
        public SliderTickPosition SmallTickPosition
        {
            get
            {
                // Enum values are stored as int and cast back on read. Auto is the default on both
                // the read and the write side.
                return (SliderTickPosition)SerializableStateBag.GetInt(GetProperties(), (int)SliderSettingKey.SmallTickPosition2,
                    (int)SliderTickPosition.Auto);
            }
            set
            {
                GetEnsuredProperties().SetInt((int)SliderSettingKey.SmallTickPosition2, 
                    (int)value, (int)SliderTickPosition.Auto);
            }
        }
        /// <summary>
        /// Gets or sets the position of the tick marks that marks value at LargeChange incremental.
        /// </summary>
        [DefaultValue(SliderTickPosition.Auto)]
        [Description("Gets or sets the position of the tick marks that marks value at LargeChange incremental.")]
        public SliderTickPosition LargeTickPosition
        {
            get
            {
                return (SliderTickPosition)SerializableStateBag.GetInt(GetProperties(), (int)SliderSettingKey.LargeTickPosition2, 
                    (int)SliderTickPosition.Auto);
            }
            set
            {
                GetEnsuredProperties().SetInt((int)SliderSettingKey.LargeTickPosition2, 
                    (int)value, (int)SliderTickPosition.Auto);
            }
        }

        /// <summary>
        /// Gets or sets the position of large tick values.
        /// </summary>
        [DefaultValue(SliderTickPosition.Auto)]
        [Description("Gets or sets the position of large tick values.")]
        public SliderTickPosition LargeTickValuePosition
        {
            get
            {
                return (SliderTickPosition)SerializableStateBag.GetInt(GetProperties(),
                    (int)SliderSettingKey.LargeTickValuePosition2, (int)SliderTickPosition.Auto);
            }
            set
            {
                GetEnsuredProperties().SetInt((int)SliderSettingKey.LargeTickValuePosition2,
                    (int)value, (int)SliderTickPosition.Auto);
            }
        }
        /// <summary>
        /// Gets or sets the position of the labels.
        /// </summary>
        [DefaultValue(SliderTickPosition.Auto)]
        [Description("Gets or sets the position of the labels.")]
        public SliderTickPosition LabelPosition
        {
            get
            {
                return (SliderTickPosition)SerializableStateBag.GetInt(GetProperties(),
                    (int)SliderSettingKey.LabelPosition2, (int)SliderTickPosition.Auto);
            }
            set
            {
                GetEnsuredProperties().SetInt((int)SliderSettingKey.LabelPosition2,
                    (int)value, (int)SliderTickPosition.Auto);
            }
        }

        /// <summary>
        /// Gets or sets the orientation of the slider control.
        /// </summary>
        [DefaultValue(VELTELIX.Web.Orientation.Horizontal)]
        [Description("Gets or sets the orientation of the slider control.")]
        public Orientation Orientation
        {
            get
            {
                return (Orientation)SerializableStateBag.GetInt(GetProperties(), (int)SliderSettingKey.Orientation3,
                    (int)VELTELIX.Web.Orientation.Horizontal);
            }
            set
            {
                GetEnsuredProperties().SetInt((int)SliderSettingKey.Orientation3,
                    (int)value, (int)VELTELIX.Web.Orientation.Horizontal);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the slider should be in reverse mode.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether the slider should be in reverse mode.")]
        public bool Reverse
        {
            get
            {
                // Stored as 1 or 0 and read back as true for any nonzero int, so an empty slot
                // reads as false.
                return SerializableStateBag.GetInt(GetProperties(), (int)SliderSettingKey.Reverse3, 0) != 0;
            }
            set
            {
                GetEnsuredProperties().SetInt((int)SliderSettingKey.Reverse3, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Gets a collection of SliderLabel objects that represents each slider label.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(GridColumnsEditor), typeof(UITypeEditor))]
        [Description("Gets a collection of SliderLabel objects that represents each slider label.")]
        public SliderLabelCollection Labels
        {
            get
            {
                // Get-only. The collection is created once, bound to this slider, stored under
                // LabelCollection and registered for tracking. Callers change labels through the
                // collection's own methods.
                if (m_labels == null)
                {
                    m_labels = new SliderLabelCollection(this);
                    GetEnsuredProperties()[(int)SliderSettingKey.LabelCollection] = m_labels;
                    StateNode.EnableTrackingFor(m_metaHolder, m_labels);
                }

                return m_labels;
            }
        }

        /// <summary>
        /// Gets or sets the duration of the animation to be played when slider thumb moves.
        /// </summary>
        [DefaultValue(100)]
        [Description("Gets or sets the duration of the animation to be played when slider thumb moves.")]
        public int AnimationDuration
        {
            get
            {
                return SerializableStateBag.GetInt(GetProperties(), (int)SliderSettingKey.AnimationDuration2, 100);
            }
            set
            {
                // Negative durations are replaced by the default rather than rejected: setting -5
                // stores 100, while 0 is kept.
                if (value < 0)
                {
                    value = 100;
                }

                GetEnsuredProperties().SetInt((int)SliderSettingKey.AnimationDuration2, value, 100);
            }
        }

        /// <summary>
        /// Gets or sets the name of the JavaScript function to be called when the slider's
        /// value changes on the client side.
        /// </summary>
        [DefaultValue((string)null)]
        [Description("Gets or sets the name of the JavaScript function to be called when the slider's value changes on the client side.")]
        public string ClientSideOnValueChange
        {
            get
            {
                // Holds the client function name as a plain string; nothing here checks it.
                return SerializableStateBag.GetString(GetProperties(), (int)SliderSettingKey.ClientSideOnValueChange3);
            }
            set
            {
                GetEnsuredProperties()[(int)SliderSettingKey.ClientSideOnValueChange3] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the current value on the thumb.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether to show the current value on the thumb.")]
        public bool ShowValueOnThumb
        {
            get
            {
                // Same 1/0 encoding as Reverse.
                return SerializableStateBag.GetInt(GetProperties(), (int)SliderSettingKey.ShowValueOnThumb2, 0) != 0;
            }
            set
            {
                GetEnsuredProperties().SetInt((int)SliderSettingKey.ShowValueOnThumb2, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Gets or sets the CSS class applied to value displayed on the thumb.
        /// </summary>
        [DefaultValue((string)null)]
        [Description("Gets or sets the CSS class applied to value displayed on the thumb.")]
        public string ValueCssClass
        {
            get
            {
                return SerializableStateBag.GetString(GetProperties(), (int)SliderSettingKey.ValueCssClass2);
            }
            set
            {
                GetEnsuredProperties()[(int)SliderSettingKey.ValueCssClass2] = value;
            }
        }
        #endregion
        #region Protected Members
        /// <summary>
        /// Returns the state node of this control.
        /// </summary>
        protected override PairedStateNode GetPart()
        {
            // Returns the SliderPartHost built in the constructor, not base.GetPart(); the base
            // node was passed to it as its parent.
            return m_metaHolder;
        }

        /// <summary>
        /// Constructor for SliderBase.
        /// </summary>
        protected SliderBase()
            : base(HtmlTextWriterTag.Div, typeof(ISeparatorRenderer))
        {
            // Calls base.GetPart() explicitly because this class's override returns m_metaHolder,
            // which is still null at this point.
            m_metaHolder = new SliderPartHost(this, base.GetPart());
            MarkStateChanged();
        }

        protected override void RegisterClientState()
        {
            // The renderer is fetched once and handed to each part's Localize.
            ISeparatorRenderer metadata = GetRenderer();

            // The base runs first, then each created part is localized. Parts still null are
            // skipped, and the label collection is not localized here.
            base.RegisterClientState();
            if (m_decreaseButton != null)
            {
                m_decreaseButton.Localize(metadata);
            }
            if (m_increaseButton != null)
            {
                m_increaseButton.Localize(metadata);
            }
            if (m_track != null)
            {
                m_track.Localize(metadata);
            }
            if (m_selectedTrack != null)
            {
                m_selectedTrack.Localize(metadata);
            }
            if (m_thumb != null)
            {
                m_thumb.Localize(metadata);
            }
            if (m_smallTickImage != null)
            {
                m_smallTickImage.Localize(metadata);
            }
            if (m_largeTickImage != null)
            {
                m_largeTickImage.Localize(metadata);
            }

            // Writes 1 under EnabledState only when IsEnabled is not true; an enabled slider
            // writes nothing to that slot.
            if (IsEnabled != true)
            {
                GetEnsuredProperties()[(int)SliderSettingKey.EnabledState] = 1;
            }
        }

        /// <summary>
        /// Renders the main body.
        /// </summary>
        protected override void RenderBody(HtmlTextWriter ow)
        {
            // Order: renderer header, style sheet, id attribute, renderer body, then FireUnload.
            GetRenderer().RenderHeader(ow);
            RenderStyleSheet(ow);
            AddIdAttribute(ow);
            GetRenderer().Render(ow);
            FireUnload(ow);
        }

        protected internal override string GetFallbackContent()
        {
            // Design-time output registers this control's renderer with the property filter host,
            // then renders a preview copy instead of this instance.
            DesignerServices.PropertyFilterHost.RegisterRenderer(this, (IStyledRenderer)GetState());

            // The copy receives this control's style and id, and design mode is switched on for
            // the copy rather than for this control.
            SliderBase wc = (SliderBase)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
            CopyStyleAndId(this, wc);
            wc.UpdateDesignMode();

            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            HtmlTextWriter ow = new HtmlTextWriter(sw);

            // Only the renderer's body is written, without the header, style sheet and id
            // attribute that RenderBody adds.
            wc.GetRenderer().Render(ow);

            // Both writers are flushed before the StringBuilder is read, so no buffered output is
            // lost.
            ow.Flush();
            sw.Flush();

            return sb.ToString();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registration makes the page call LoadPostData on postback even when no form field
            // carries this control's id. It is skipped when the control has no Page.
            if (Page != null)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        protected override void OnAttached()
        {
            // The cast requires the parent control to be a SliderBase; any other parent throws
            // InvalidCastException before CopyFrom runs.
            SliderBase parent = (SliderBase)ParentControl;
            CopyFrom(parent);
        }

        protected override bool HasStyleSettings()
        {
            // Style settings count as present exactly when the renderer reports the slider as
            // visible.
            return GetRenderer().IsVisible();
        }
        #endregion
        #region IPostBackDataHandler Members
        /// <summary>
        /// Occurs when the value of the slider changes.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Set by IActivatable.Activate and read by RaisePostDataChangedEvent to decide whether
        /// Changed fires.
        /// </summary>
        private bool m_idEventRaised = false;
        void IActivatable.Activate()
        {
            m_idEventRaised = true;
        }

        /// <summary>
        /// Always returns true without reading postCollection, so ASP.NET follows up with
        /// RaisePostDataChangedEvent. Whether Changed fires therefore depends only on
        /// m_idEventRaised.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey,
                System.Collections.Specialized.NameValueCollection postCollection)
        {
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            // Changed fires only if Activate was called on this instance. With no subscribers,
            // nothing happens.
            if (m_idEventRaised)
            {
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }
        #endregion
        #region Copy Members
        /// <summary>
        /// Copies the settings of another slider into this slider.
        /// </summary>
        public virtual void CopyFrom(SliderBase beforeSet)
        {
            // Size and DesignOptions are copied first, with true passed through to
            // DesignOptions.CopyFrom.
            this.Width = beforeSet.Width;
            this.Height = beforeSet.Height;

            this.DesignOptions.CopyFrom(beforeSet.DesignOptions, true);

            // Existing labels are cleared and each source label is cloned, so the two sliders
            // never share a SliderLabel instance or its state node.
            this.Labels.Clear();
            foreach (SliderLabel label in beforeSet.Labels)
            {
                this.Labels.Add(label.Clone());
            }

            this.LargeTickValueCssClass = beforeSet.LargeTickValueCssClass;
            this.LabelCssClass = beforeSet.LabelCssClass;
            
            this.SmallTickPosition = beforeSet.SmallTickPosition;
            this.LargeTickPosition = beforeSet.LargeTickPosition;
            this.LargeTickValuePosition = beforeSet.LargeTickValuePosition;
            this.LabelPosition = beforeSet.LabelPosition;
            // Reading the source's part getters creates any missing parts on the source, and the
            // target's getters do the same here. Each part then copies its own settings.
            this.DecreaseButton.CopyFrom(beforeSet.DecreaseButton);
            this.IncreaseButton.CopyFrom(beforeSet.IncreaseButton);
            this.Track.CopyFrom(beforeSet.Track);
            this.SelectedTrack.CopyFrom(beforeSet.SelectedTrack);
            this.Thumb.CopyFrom(beforeSet.Thumb);

            this.SmallTickImage.CopyFrom(beforeSet.SmallTickImage);
            this.LargeTickImage.CopyFrom(beforeSet.LargeTickImage);
            // MinimumValue is assigned twice because each bound setter clamps against the other.
            // Copying a 150..200 source into a default 0..100 target gives Min 100, then Max 200,
            // then Min 150. Copying a 10..50 source into a 500..600 target gives Min 10, Max 50,
            // Min 10; without the first Min, Max would be clamped to 500.
            this.MinimumValue = beforeSet.MinimumValue;
            this.MaximumValue =  beforeSet.MaximumValue;
            this.MinimumValue = beforeSet.MinimumValue;
            this.SmallChange = beforeSet.SmallChange;
            this.LargeChange = beforeSet.LargeChange;
            this.Orientation = beforeSet.Orientation;
            this.Reverse = beforeSet.Reverse;
            this.AnimationDuration = beforeSet.AnimationDuration;
            this.ClientSideOnValueChange = beforeSet.ClientSideOnValueChange;
            this.ShowValueOnThumb = beforeSet.ShowValueOnThumb;
            this.ValueCssClass = beforeSet.ValueCssClass;
        }

        /// <summary>
        /// These values match the defaults used by MinimumValue, MaximumValue, SmallChange and
        /// LargeChange.
        /// </summary>
        protected const decimal DefaultMinimum = 0;
        protected const decimal DefaultMaximum = 100;
        private const decimal DefaultSmallChange = 2;
        private const decimal DefaultLargeChange = 10;
        #endregion
        #region Nested Types
        /// <summary>
        /// State node that exposes the slider's eight lazily created parts as children, reading the
        /// slider's fields directly.
        /// </summary>
        private class SliderPartHost : PairedStateNode
        {
            private SliderBase m_slider;

            public SliderPartHost(SliderBase slider, PairedStateNode parent)
                : base(parent, (int)SliderSettingKey.Labels2, (int)SliderSettingKey.PartCount)
            {
                m_slider = slider;
            }

            protected override IPartProvider[] GetChildren()
            {
                // The order is fixed: increase button, decrease button, track, selected track,
                // thumb, small tick, large tick, labels. Entries for parts never created are null.
                return new IPartProvider[]
                {
                    m_slider.m_increaseButton,
                    m_slider.m_decreaseButton,
                    m_slider.m_track,
                    m_slider.m_selectedTrack,
                    m_slider.m_thumb,
                    m_slider.m_smallTickImage,
                    m_slider.m_largeTickImage,
                    m_slider.m_labels
                };
            }

            protected override IPartProvider CreateChild(int index)
            {
                // Maps index 0 to 7 onto the same order as GetChildren. It returns the existing
                // field and creates nothing, so an untouched part yields null, as does any index
                // outside 0 to 7.
                switch (index)
                {
                    case 0:
                        return m_slider.m_increaseButton;
                    case 1:
                        return m_slider.m_decreaseButton;
                    case 2:
                        return m_slider.m_track;
                    case 3:
                        return m_slider.m_selectedTrack;
                    case 4:
                        return m_slider.m_thumb;
                    case 5:
                        return m_slider.m_smallTickImage;
                    case 6:
                        return m_slider.m_largeTickImage;
                    case 7:
                        return m_slider.m_labels;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Hides the track properties that do not apply to the current orientation.
        /// </summary>
        protected class TrackPropertyFilter : IPropertyFilter
        {
            private SliderBase m_slider;

            public TrackPropertyFilter(SliderBase slider)
            {
                m_slider = slider;
            }

            /// <summary>
            /// Returning null drops the descriptor from the property list; any other descriptor
            /// passes through unchanged.
            /// </summary>
            public PropertyDescriptor FilterProperty(PropertyDescriptor descriptor)
            {
                if (descriptor.Name == "Visible")
                {
                    return null;
                }

                // Orientation is read on each call, so changing it changes which size is hidden:
                // vertical hides Height, and horizontal hides Width.
                if (m_slider.Orientation == VELTELIX.Web.Orientation.Vertical)
                {
                    if (descriptor.Name == "Height")
                    {
                        return null;
                    }
                }
                else
                {
                    if (descriptor.Name == "Width")
                    {
                        return null;
                    }
                }

                return descriptor;
            }
        }

        /// <summary>
        /// Thumb counterpart of TrackPropertyFilter. It hides only Visible and does not depend on
        /// orientation.
        /// </summary>
        private class ThumbPropertyFilter : IPropertyFilter
        {
            private SliderBase m_slider;

            public ThumbPropertyFilter(SliderBase slider)
            {
                m_slider = slider;
            }

            public PropertyDescriptor FilterProperty(PropertyDescriptor descriptor)
            {
                if (descriptor.Name == "Visible")
                {
                    return null;
                }

                return descriptor;
            }
        }

        /// <summary>
        /// Integer slot keys into the slider's state bag, some of them negative. Labels2 and
        /// LabelCollection share -9, so both names address the same slot.
        /// </summary>
        private enum SliderSettingKey
        {
            Labels2 = -9,
            LabelCollection = -9,
            LargeTickValueCssClass2 = -8,
            LabelCssClass2 = -7,
            SmallTickPosition2 = -6,
            LargeTickPosition2 = -5,
            LargeTickValuePosition2 = -4,
            LabelPosition2 = -3,
            SmallTickImage2 = -2,
            LargeTickImage2 = -1,
            IncreaseButton2 = 0,
            DecreaseButton2 = 1,
            Track2 = 2,
            SelectedTrack2 = 3,
            Thumb2 = 4,
            MinimumValue2 = 5,
            MaximumValue2 = 6,
            SmallChange2 = 7,
            LargeChange2 = 8,
            Orientation3 = 9,
            Reverse3 = 10,
            AnimationDuration2 = 11,
            EnabledState = 12,
            ClientSideOnValueChange3 = 13,
            ShowValueOnThumb2 = 14,
            ValueCssClass2 = 15,
            PartCount = 16,
        }
        #endregion
    }

    /// <summary>
    /// Represents a label for marking a value in a slider control.
    /// </summary>
    public class SliderLabel : IPartProvider
    {
        /// <summary>
        /// Each label owns a parentless node sized by LabelSettingKey.FieldCount.
        /// </summary>
        PairedStateNode m_metaHolder;

        /// <summary>
        /// Set by the collection's list when the label is added, and set to null on replacement.
        /// </summary>
        internal SliderLabelCollection owner;

        private SerializableStateBag GetProperties()
        {
            return m_metaHolder.State;
        }

        private SerializableStateBag GetEnsuredProperties()
        {
            return m_metaHolder.EnsuredState;
        }

        #region IPartProvider Members

        StateNode IPartProvider.GetPart()
        {
            return GetPart();
        }

        /// <summary>
        /// Returns the state node of this label.
        /// </summary>
        protected virtual PairedStateNode GetPart()
        {
            return m_metaHolder;
        }

        #endregion

        /// <summary>
        /// Position in the owning collection, rewritten by SliderLabelCollection.UpdateIndex. It is
        /// -1 before the label joins a collection and after replacement.
        /// </summary>
        internal int index = -1;
        
        /// <summary>
        /// Construct an instance of SliderLabel class.
        /// </summary>
        public SliderLabel()
        {
            // A fresh node per label, so a new or cloned label never shares state with another.
            m_metaHolder = new PairedStateNode(null, 0, (int)LabelSettingKey.FieldCount);
        }

        #region Public Members
        /// <summary>
        /// Gets or sets the value for which this label is displayed.
        /// </summary>
        [Description("Gets or sets the value for which this label is displayed.")]
        public decimal Value
        {
            get
            {
                return SerializableStateBag.GetValue<decimal>(GetProperties(), (int)LabelSettingKey.ValueIndex);
            }
            set
            {
                GetEnsuredProperties().SetOrClear<decimal>((int)LabelSettingKey.ValueIndex, value);
            }
        }

        /// <summary>
        /// Gets or sets the HTML text for this label.
        /// </summary>
        [Description("Gets or sets the HTML text for this label.")]
        public string Text
        {
            get
            {
                return SerializableStateBag.GetString(GetProperties(), (int)LabelSettingKey.TextIndex);
            }
            set
            {
                GetEnsuredProperties()[(int)LabelSettingKey.TextIndex] = value;
            }
        }

        #endregion
        #region Internal Members

        internal SliderLabel Clone()
        {
            // Copies only Text and Value. The clone starts with no owner and index -1 until it is
            // added to a collection.
            SliderLabel label = new SliderLabel();
            label.Text = this.Text;
            label.Value = this.Value;

            return label;
        }
        #endregion

        /// <summary>
        /// ValueAlias shares slot 0 with ValueIndex.
        /// </summary>
        private enum LabelSettingKey
        {
            ValueIndex = 0,
            ValueAlias = 0,
            TextIndex = 1,
            FieldCount = 2,
        }
    }

    /// <summary>
    /// Represents a collection of SliderLabel objects.
    /// </summary>
    public class SliderLabelCollection : IEnumerable, IList, ICollection, IPartProvider
    {
        /// <summary>
        /// Null when the collection was built with the public constructor; only the internal
        /// constructor sets it.
        /// </summary>
        private SliderBase m_slider;

        /// <summary>
        /// Backing list. Its LabelItemList subclass keeps each label's owner and index in step with
        /// adds and replacements.
        /// </summary>
        private ManagedStateList m_col;

        StateNode IPartProvider.GetPart()
        {
            // The collection has no node of its own; it hands out the backing list's node.
            return ((IPartProvider)m_col).GetPart();
        }

        /// <summary>
        /// Rewrites every label's index to its current position. Inserting at 0 into a two-label
        /// list leaves the labels numbered 0, 1, 2.
        /// </summary>
        void UpdateIndex()
        {
            for (int i = 0; i < this.Count; i++)
            {
                this[i].index = i;
            }
        }

        /// <summary>
        /// Initialize a new instance of SliderLabelCollection class.
        /// </summary>
        public SliderLabelCollection() : base()
        {
            m_col = new LabelItemList(this);
        }

        internal SliderLabelCollection(SliderBase slider)
            : base()
        {
            m_col = new LabelItemList(this);
            m_slider = slider;
        }

        /// <summary>
        /// Gets the Slider control this labels collection belongs to.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets the Slider control this labels collection belongs to.")]
        public SliderBase Slider
        {
            get
            {
                return m_slider;
            }
        }

        #region IList Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_col.GetEnumerator();
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        int IList.Add(object value)
        {
            // The IPartProvider cast makes a value of another type throw here. The return is
            // Count2 - 1, so adding to an empty collection returns 0.
            m_col.Add3((IPartProvider)value);
            return (m_col.Count2 - 1);
        }

        /// <summary>
        /// Adds a SliderLabel object.
        /// </summary>
        /// <param name="label">the label object.</param>
        /// <returns>The index of the added SliderLabel object in the collection.</returns>
        public int Add(SliderLabel label)
        {
            // Routes through the explicit IList.Add, so both entry points share the cast and the
            // index calculation.
            return ((IList)this).Add(label);
        }

        int IList.IndexOf(object value)
        {
            return m_col.IndexOfItem(value);
        }


        /// <summary>
        /// Gets the index of the specified SliderLabel object.
        /// 
        /// </summary>
        /// <param name="label">The SliderLabel object to get index of.</param>
        /// <returns>The index of the specified SliderLabel object.</returns>
        public int IndexOf(SliderLabel label)
        {
            return ((IList)this).IndexOf(label);
        }

        object IList.this[int index]
        {
            get
            {
                return m_col[index];
            }
            set
            {
                // Replacement by index is not supported, and the public indexer is get-only as
                // well. Labels change only through Add, Insert, Remove and Clear.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Removes the SliderLabel object at the specified index.
        /// </summary>
        /// <param name="index">The index of the SliderLabel object to remove.</param>
        public void RemoveAt(int index)
        {
            m_col.RemoveItemAt(index);
        }

        void IList.Insert(int index, object value)
        {
            m_col.InsertItem(index, (IPartProvider)value);
        }

        /// <summary>
        /// Inserts a SliderLabel object at the specified index.
        /// </summary>
        /// <param name="index">The index at which to insert the SliderLabel object.</param>
        /// <param name="label">The SliderLabel object to insert.</param>
        public void Insert(int index, SliderLabel label)
        {
            ((IList)this).Insert(index, label);
        }

        void IList.Remove(object value)
        {
            m_col.RemoveItem(value);
        }

        /// <summary>
        /// Removes the specified SliderLabel object.
        /// </summary>
        /// <param name="label">The SliderLabel object to remove.</param>
        public void Remove(SliderLabel label)
        {
            ((IList)this).Remove(label);
        }

        bool IList.Contains(object value)
        {
            // Any negative result from IndexOfItem counts as absent.
            return m_col.IndexOfItem(value) >= 0;
        }

        /// <summary>
        /// Searches for the specified SliderLabel in the current collection and returns a value indicating whether this object is contained in the collection.
        /// 
        /// </summary>
        /// <param name="label">The SliderLabel object to locate,</param>
        /// <returns>true if the SliderLabel object exists in this collection; otherwise, false.</returns>
        public bool Contains(SliderLabel label)
        {
            return ((IList)this).Contains(label);
        }

        /// <summary>
        /// Removes all SliderLabel objects.
        /// </summary>
        public void Clear()
        {
            m_col.ClearItems();
        }

        /// <summary>
        /// Gets a value indicating whether the collection has a fixed size.
        /// </summary>
        public bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the number of SliderLabel objects in the collection.
        /// </summary>
        public int Count
        {
            get { return m_col.Count2; }
        }

        /// <summary>
        /// Copies the SliderLabel objects to an array, starting at the specified index.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="index">The index in the array at which copying begins.</param>
        public void CopyTo(System.Array array, int index)
        {
            m_col.CopyItemsTo(array, index);
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public object SyncRoot
        {
            // The collection itself serves as the lock object.
            get { return this; }
        }

        /// <summary>
        /// Adds a range of SliderLabel objects from the specified collection.
        /// 
        /// </summary>
        /// <param name="c">A collection of SliderLabel objects to add to this collection.</param>
        public void AddRange(ICollection c)
        {
            // Each element must be a SliderLabel because foreach casts it. Items are added one at
            // a time through Add3, the same call IList.Add uses.
            foreach (SliderLabel label in c)
            {
                m_col.Add3(label);
            }
        }
        #endregion
        /// <summary>
        /// Gets a SliderLabel object from the collection according to the specified index.
        /// </summary>
        /// <param name="index">The index of the specified SliderLabel object.</param>
        /// <returns>The SliderLabel object at the specified index.</returns>
        public SliderLabel this[int index]
        {
            get
            {
                // Reads through the IList indexer and casts the result to SliderLabel.
                return (SliderLabel)((IList)this)[index];
            }
        }

        /// <summary>
        /// List subclass that builds blank labels when the base asks for one by name, and keeps
        /// owner and index current.
        /// </summary>
        private class LabelItemList : ManagedStateList
        {
            private SliderLabelCollection m_labels;

            public LabelItemList(SliderLabelCollection labels)
            {
                m_labels = labels;
            }

            protected override IPartProvider CreateItem(string name)
            {
                // The name argument is ignored; the result is always an empty label.
                return new SliderLabel();
            }

            protected override void OnItemAdded(int index, IPartProvider item)
            {
                // The base runs first, then the label is tied to this collection and every index
                // is recomputed.
                base.OnItemAdded(index, item);
                ((SliderLabel)item).owner = m_labels;
                m_labels.UpdateIndex();
            }

            /// <summary>
            /// The label passed in is detached (owner null, index -1) before the base performs the
            /// replacement.
            /// </summary>
            protected override void OnItemReplacing(int index, IPartProvider item)
            {
                ((SliderLabel)item).owner = null;
                ((SliderLabel)item).index = -1;
                base.OnItemReplacing(index, item);
            }

            protected override void OnItemRemoving(int index)
            {
                m_labels.UpdateIndex();
                base.OnItemRemoving(index);
            }
        }
    }
}
