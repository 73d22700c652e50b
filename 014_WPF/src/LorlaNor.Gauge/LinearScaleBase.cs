using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Shapes;
using Controls.Internal;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// The common base class of linear scale controls.
    /// </summary>
    [System.Reflection.Obfuscation(Feature="rename",
        Exclude=true, ApplyToMembers=false)]
    [TemplatePart(Name = "PART_MainBorder", Type = typeof(Border))]
    [StyleTypedProperty(Property = "LineStyle",
        StyleTargetType = typeof(Rectangle))]
    public abstract partial class LinearScaleBase : ScaleBase
    {
        /// <summary>
        /// When implemented in a derived class, gets the RangeBar control.
        /// </summary>
        internal abstract LinearRangeBar RangeBar
        {
            get;
        }
        /// <summary>
        /// When implemented in a derived class, gets the items host control.
        /// </summary>
        internal abstract ItemsControl  ItemsHost
        {
            get;
        }
        /// <summary>
        /// When implemented in a derived class, gets the minor label's bar.
        /// </summary>
        internal abstract TickBarBase MinorLabelBar
        {
            get;
        }
        /// <summary>
        /// When implemented in a derived class, gets the major label's bar.
        /// </summary>
        internal abstract TickBarBase MajorLabelBar
        {
            get;
        }
        /// <summary>
        /// When implemented in a derived class, gets the minor tick's bar.
        /// </summary>
        internal abstract TickBarBase MinorTickBar
        {
            get;
        }
        /// <summary>
        /// When implemented in a derived class, gets the major tick's bar.
        /// </summary>
        internal abstract TickBarBase MajorTickBar
        {
            get;
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application 
        /// code or internal processes (such as a rebuilding layout pass) call 
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. 
        /// In simplest terms, this means the method is called just before a UI element displays
        /// in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.mainBorder != null)
                this.mainBorder.Child = null;
            this.mainBorder = this.GetTemplateChild("PART_MainBorder") as Border;
            if (this.mainBorder != null)
            {
                this.internalCanvas = new LinearScaleHost(this);
                this.mainBorder.Child = this.internalCanvas;
            }
        }

        /// <summary>
        /// Invalidates the visual of the range bar.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance 
        /// containing the event data.</param>
        internal override void OnRangesChanged(object sender, EventArgs e)
        {
            if (this.internalCanvas == null || this.RangeBar == null)
                return;
            this.RangeBar.InvalidateVisual();
        }

        internal void InvalidateContent()
        {
            if (this.internalCanvas == null)
                return;
            this.internalCanvas.InvalidateMeasure();
            this.internalCanvas.InvalidateArrange(); 
        }
        //------------------------------------fields-------------------------
        private LinearScaleHost internalCanvas = null;
        private Border mainBorder = null;
    }
}
