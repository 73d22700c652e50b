/*
 * Layout geometry helpers: turning corner radii, thicknesses and sizes by a Rotation, tolerant
 * uniformity tests through DoubleComparer.AreClose, and size arithmetic that leaves infinite
 * dimensions alone. It also walks an element's tree upward, binds a property to the templated
 * parent, measures screen-relative bounds, and lists the element children of an XML node.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using System.Xml;

namespace Controls.Internal
{
    /// <summary>
    /// Extension methods.
    /// </summary>
    static class LayoutExtensions
    {
        /// <summary>
        /// Each case turns the corners clockwise by a quarter, half or three-quarter turn; for
        /// Rotate90 the old bottom-left radius becomes the top-left one. Any other Rotation value
        /// returns the input unchanged.
        /// </summary>
        public static CornerRadius RotateCornerRadius(this CornerRadius cornerRadius, Rotation rotation)
        {
            switch (rotation)
            {
                case Rotation.Rotate90:

                    return new CornerRadius(
                        cornerRadius.BottomLeft,
                        cornerRadius.TopLeft,
                        cornerRadius.TopRight,
                        cornerRadius.BottomRight);
                case Rotation.Rotate180:

                    return new CornerRadius(
                        cornerRadius.BottomRight,
                        cornerRadius.BottomLeft,
                        cornerRadius.TopLeft,
                        cornerRadius.TopRight);

                case Rotation.Rotate270:

                    return new CornerRadius(
                        cornerRadius.TopRight,
                        cornerRadius.BottomRight,
                        cornerRadius.BottomLeft,
                        cornerRadius.TopLeft);
            }

            return cornerRadius;
        }

        /// <summary>
        /// Three pairwise checks are enough, because together they link all four corners within the
        /// comparer's tolerance.
        /// </summary>
        public static bool IsUniformCornerRadius(this CornerRadius radius)
        {
            if (!DoubleComparer.AreClose(radius.BottomLeft, radius.BottomRight)) return false;
            if (!DoubleComparer.AreClose(radius.TopLeft, radius.TopRight)) return false;
            if (!DoubleComparer.AreClose(radius.BottomLeft, radius.TopRight)) return false;
            return true;
        }

        /// <summary>
        /// Follows the same clockwise convention as RotateCornerRadius; for example, (1,2,3,4)
        /// under Rotate90 becomes (4,1,2,3), since the bottom side moves to the left.
        /// </summary>
        public static Thickness RotateThickness(this Thickness thickness, Rotation rotation)
        {
            switch (rotation)
            {
                case Rotation.Rotate90:
                    return new Thickness(thickness.Bottom, thickness.Left, thickness.Top, thickness.Right);
                case Rotation.Rotate180:

                    return new Thickness(thickness.Right, thickness.Bottom, thickness.Left, thickness.Top);
                case Rotation.Rotate270:
                    return new Thickness(thickness.Top, thickness.Right, thickness.Bottom, thickness.Left);
            }

            return thickness;
        }

        public static Thickness AddThickness(this Thickness t1, Thickness t2)
        {
            return new Thickness(t1.Left + t2.Left, t1.Top + t2.Top, t1.Right + t2.Right, t1.Bottom + t2.Bottom);
        }

        public static bool IsUniformThickness(this Thickness thickness)
        {
            if (!DoubleComparer.AreClose(thickness.Left, thickness.Top)) return false;
            if (!DoubleComparer.AreClose(thickness.Top, thickness.Right)) return false;
            if (!DoubleComparer.AreClose(thickness.Right, thickness.Bottom)) return false;
            return true;
        }

        public static Size ToSize(this Thickness t)
        {
            return new Size(t.Left + t.Right, t.Top + t.Bottom);
        }

        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            // The using block disposes the enumerator even when the action throws; items are
            // visited in enumeration order.
            using (IEnumerator<T> enumerator = enumerable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    T current = enumerator.Current;
                    action(current);
                }
            }
        }

        public static Size AddSize(this Size size, Size d)
        {
            double width = size.Width;
            double height = size.Height;
            // An infinite dimension, as in an unconstrained measure, stays infinite; for example,
            // (∞,10) plus (5,5) gives (∞,15).
            if (!double.IsInfinity(width))
                width += d.Width;
            if (!double.IsInfinity(height))
                height += d.Height;
            return new Size(width, height);
        }


        public static Size SubtractSizeClamped(this Size size, Size d)
        {
            double width = size.Width;
            double height = size.Height;
            if (!double.IsInfinity(width))
                width -= d.Width;
            if (!double.IsInfinity(height))
                height -= d.Height;
            // Clamping at zero matters because Size rejects negative dimensions; for example,
            // (10,∞) minus (15,3) gives (0,∞).
            return new Size(Math.Max(width, 0), Math.Max(height, 0));
        }

        public static Size MaxSize(this Size size, Size s)
        {
            return new Size(Math.Max(size.Width, s.Width), Math.Max(size.Height, s.Height));
        }


        public static Size RotateSize(this Size size, Rotation degrees)
        {

            // Only quarter turns swap width and height; Rotate180 and any other value keep the
            // size.
            if (degrees == Rotation.Rotate90 || degrees == Rotation.Rotate270)
            {

                return new Size(size.Height, size.Width);
            }

            return size;
        }

        /// <summary>
        /// Returns a new rectangle whose surface is decreased by the input thickness.
        /// </summary>
        public static Rect DeflateRect(this Rect rect, Thickness thickness)
        {
            // Width and height are clamped at zero for the same reason as in SubtractSizeClamped.
            // A 10×10 rect at the origin with a thickness of 3 on every side becomes (3,3,4,4);
            // with a thickness of 6 its width and height become 0.
            return new Rect(rect.Left + thickness.Left,
                rect.Top + thickness.Top,
                Math.Max(0, rect.Width - thickness.Left - thickness.Right),
                Math.Max(0, rect.Height - thickness.Top - thickness.Bottom));
        }

        /// <summary>
        /// The item itself is never tested, only its ancestors. A null item, or the end of the
        /// chain, returns null.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject item) where T : DependencyObject
        {
            DependencyObject vParent = item;
            while (vParent != null)
            {
                DependencyObject vContainer = VisualTreeHelper.GetParent(vParent);
                // The visual parent is preferred; when there is none, the logical Parent of a
                // FrameworkElement continues the walk, so the search can move past the top of a
                // visual tree.
                if (vContainer != null) vParent = vContainer;
                else
                {
                    FrameworkElement elementParent = vParent as FrameworkElement;
                    vParent = elementParent != null ? elementParent.Parent : null;
                }
                T vMatchItem = vParent as T;
                if (vMatchItem != null) return vMatchItem;
            }
            return null;
        }

        /// <summary>
        /// Works like a TemplateBinding made in code, and resolves only while the element sits
        /// inside a control template.
        /// </summary>
        public static void BindToTemplatedParent(this DependencyObject element, DependencyProperty localProperty, DependencyProperty templatedParentProperty)
        {
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
            binding.RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent;
            binding.Path = new System.Windows.PropertyPath(templatedParentProperty);
            System.Windows.Data.BindingOperations.SetBinding(element, localProperty, binding);
        }

        internal static void AddRange<T>(this IList<T> list, IEnumerable<T> enumerable)
        {
            using (IEnumerator<T> enumerator = enumerable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    T current = enumerator.Current;
                    list.Add(current);
                }
            }
        }
        /// <summary>
        /// Returns the position and size of the element in screen coordinates.
        /// </summary>
        public static Rect GetScreenBounds(this UIElement element)
        {
            // Both corners go through PointToScreen, which needs the element to be connected to a
            // presentation source; the size is the difference between them.
            Point p1 = element.PointToScreen(new Point(0, 0));
            Point p2 = element.PointToScreen(new Point(element.RenderSize.Width, element.RenderSize.Height));
            return new Rect(p1, new Size(p2.X - p1.X, p2.Y - p1.Y));
        }

        /// <summary>
        /// Returns the position of the element according to the position of the reference element.
        /// </summary>
        public static Rect GetBoundsRelativeTo(this UIElement one, UIElement reference)
        {
            // The size is taken from the element itself, and only the origin is moved to the
            // reference element's screen position.
            Rect geo = one.GetScreenBounds();
            Rect rect = reference.GetScreenBounds();
            return new Rect(geo.X - rect.X, geo.Y - rect.Y, geo.Width, geo.Height);
        }

        public static XmlElement[] GetChildElements(this XmlElement node)
        {
            List<XmlElement> responses = new List<XmlElement>();
            // Only direct children that are elements are kept, so text, comments and other node
            // kinds are skipped; a node with none returns an empty array.
            foreach (object current in node.ChildNodes)
            {
                XmlElement childNode = current as XmlElement;
                if (childNode != null)
                {
                    responses.Add(childNode);
                }
            }

            return responses.ToArray();
        }
    }
}
