/*
 * Lays out the tick marks of a slider. Each child is placed at the position of the matching value
 * in its SliderTickBar owner's Items, mapped linearly from the Minimum..Maximum range onto the
 * panel length less ReservedSpace. Measure stacks the children along the owner's Orientation.
 * Arrange chooses its axis from Placement and centres each child on its tick point. Child i is
 * paired with Items[i], so the children must line up with the items by index.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Controls.Internal;


namespace LorlaNor.Primitives
{
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class SliderTicksPanel : Panel
    {
        /// <summary>
        /// It can supply the tick information that is represented by a defined set of values.
        /// </summary>
        /// <returns>The owner of children.</returns>
        private SliderTickBar Owner
        {
            get
            {
                // This finds the ItemsControl that uses this panel as its items host. The "as"
                // cast yields null when that control is not a SliderTickBar, and the layout passes
                // then fall back to the base Panel.
                ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
                if (itemsControl == null)
                {
                    return null;
                }
                return itemsControl as SliderTickBar;
            }
        }
        /// <summary>
        /// Measures the child elements of a SliderTicksPanel in anticipation of arranging them during the ArrangeOverride pass.
        /// </summary>
        /// <param name="availableSize">An upper limit <see cref="T:System.Windows.Size"/> that should not be exceeded."/&gt;.</param>
        /// <returns>The size that the SliderTicksPanel determines it needs during layout, based on its calculations of child object allocated sizes.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            SliderTickBar owner = this.Owner;
            if (base.InternalChildren.Count == 0 || owner == null)
            {
                return base.MeasureOverride(availableSize);
            }
            // An infinite constraint lets each child report its natural size.
            Size childConstraint = new Size(double.PositiveInfinity, double.PositiveInfinity);
            Size desiredSize = default(Size);
            for (int i = 0; i < base.InternalChildren.Count; i++)
            {
                UIElement child = base.InternalChildren[i];
                child.Measure(childConstraint);
                // For example, horizontal children of 2x5 and 3x8 give a desired size of 5x8:
                // widths are added and the tallest height is kept.
                if (owner.Orientation == Orientation.Horizontal)
                {
                    desiredSize.Width += child.DesiredSize.Width;
                    if (child.DesiredSize.Height > desiredSize.Height)
                    {
                        desiredSize.Height = child.DesiredSize.Height;
                    }
                }
                else
                {
                    desiredSize.Height += child.DesiredSize.Height;
                    if (child.DesiredSize.Width > desiredSize.Width)
                    {
                        desiredSize.Width = child.DesiredSize.Width;
                    }
                }
            }
            return desiredSize;
        }

        /// <summary>
        /// Arranges the content of the SliderTicksPanel.
        /// </summary>
        /// <param name="finalSize">The size that the SliderTicksPanel computed for the position of its children in its override of the <see cref="M:System.Windows.FrameworkElement.MeasureOverride(System.Windows.Size)"/> method."/&gt;.</param>
        /// <returns>The actual <see cref="T:System.Windows.Size"/> used. </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            SliderTickBar owner = this.Owner;
            if (base.InternalChildren.Count == 0 || owner == null)
            {
                return base.ArrangeOverride(finalSize);
            }
            double range = owner.Maximum - owner.Minimum;
            if (owner.Placement == TickBarPlacement.Top || owner.Placement == TickBarPlacement.Bottom)
            {
                // When ReservedSpace takes up the whole width, no length is left for tick values
                // and this branch is skipped.
                if (!DoubleComparer.EpsilonEquals(owner.ReservedSpace, finalSize.Width))
                {
                    Size availableSize = finalSize;
                    availableSize.Width -= owner.ReservedSpace;
                    double halfReservedSpace = owner.ReservedSpace * 0.5;
                    // For example, with width 110, ReservedSpace 10 and range 0..100, this gives 1
                    // pixel per value. Tick 20 then sits at 20 + 5 = 25, or at 110 - 25 = 85 when
                    // reversed.
                    double pixelsPerValue = availableSize.Width / range;
                    for (int i = 0; i < owner.Items.Count; i++)
                    {
                        // Each item must unbox to double, and InternalChildren must hold at least
                        // as many children as Items does.
                        double tickValue = (double)owner.Items[i];
                        UIElement child = base.InternalChildren[i];
                        double tickOffset = (tickValue - owner.Minimum) * pixelsPerValue;
                        double position = (owner.IsDirectionReversed ? (finalSize.Width - (tickOffset + halfReservedSpace)) : tickOffset + halfReservedSpace);
                        Size childSize = new Size
                        {
                            Height = finalSize.Height,
                            Width = child.DesiredSize.Width
                        };
                        // This centres the child horizontally on its tick point and gives it the
                        // full panel height.
                        Point location = new Point(position - childSize.Width / 2.0, 0.0);
                        child.Arrange(new Rect(location, childSize));
                    }
                    return finalSize;
                }
            }
            if (owner.Placement == TickBarPlacement.Left || owner.Placement == TickBarPlacement.Right)
            {
                if (!DoubleComparer.EpsilonEquals(owner.ReservedSpace, finalSize.Height))
                {
                    Size availableSize = finalSize;
                    availableSize.Height -= owner.ReservedSpace;
                    double halfReservedSpace = owner.ReservedSpace * 0.5;
                    double pixelsPerValue = availableSize.Height / range;
                    for (int j = 0; j < owner.Items.Count; j++)
                    {
                        double tickValue = (double)owner.Items[j];
                        UIElement child = base.InternalChildren[j];
                        double tickOffset = (tickValue - owner.Minimum) * pixelsPerValue;
                        // Unlike the horizontal case, the normal vertical direction puts Minimum
                        // at the bottom. With height 110, ReservedSpace 10 and range 0..100, tick
                        // 20 lands at 85, or at 25 when reversed.
                        double position = (owner.IsDirectionReversed ? tickOffset + halfReservedSpace : (finalSize.Height - (tickOffset + halfReservedSpace)));
                        Size childSize = new Size
                        {
                            Width = finalSize.Width,
                            Height = child.DesiredSize.Height
                        };
                        Point location = new Point(0.0, position - childSize.Height / 2.0);
                        child.Arrange(new Rect(location, childSize));
                    }
                    return finalSize;
                }
            }
            // This is reached when ReservedSpace equals the length on the placement's axis, or
            // when Placement is none of the four sides. The children are left unarranged in this
            // pass.
            return finalSize;
        }
    }
}
