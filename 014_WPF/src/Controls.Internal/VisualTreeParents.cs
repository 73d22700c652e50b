/*
 * Maps a DependencyObject to the element that stands for it in the visual tree, climbing from
 * content elements through their content parents. The type tests share DependencyObjectType values
 * cached once in the static constructor. FindVisualAncestor stops at the first Visual or Visual3D,
 * while FindVisualParent climbs past plain Visuals to the first UIElement, and its skip3D flag
 * makes 3D elements end the search with null.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Controls.Internal
{
    static class VisualTreeParents
    {
        /// <summary>
        /// Resolved once so every Is* check compares against the same cached DependencyObjectType
        /// values.
        /// </summary>
        static VisualTreeParents()
        {
            contentElementType = DependencyObjectType.FromSystemType(typeof(ContentElement));
            uiElementType = DependencyObjectType.FromSystemType(typeof(UIElement));
            uiElement3DType = DependencyObjectType.FromSystemType(typeof(UIElement3D));
        }
        /// <summary>
        /// A UIElement, a UIElement3D, or any other Visual or Visual3D is returned unchanged; a
        /// ContentElement is replaced by the result for its content parent; anything else, or null,
        /// gives null.
        /// </summary>
        public static DependencyObject FindVisualAncestor(DependencyObject element)
        {
            DependencyObject dependencyObject = null;
            if (element != null)
            {
                if (VisualTreeParents.IsVisual(element))
                {
                    dependencyObject = (Visual)element;
                }
                else
                {
                    if (VisualTreeParents.IsVisual3D(element))
                    {
                        dependencyObject = (Visual3D)element;
                    }
                    else
                    {
                        // A ContentElement has no visual parent of its own, so the walk goes
                        // through ContentOperations.GetParent; with no content parent the result
                        // stays null.
                        if (VisualTreeParents.IsContentElement(element))
                        {
                            DependencyObject parent = ContentOperations.GetParent((ContentElement)element);
                            if (parent != null)
                            {
                                dependencyObject = VisualTreeParents.FindVisualAncestor(parent);
                            }
                        }
                        else
                        {
                            // Reached for objects that are neither UIElement, UIElement3D nor
                            // ContentElement; plain Visuals and Visual3Ds are returned, everything
                            // else gives null.
                            dependencyObject = (element as Visual);
                            if (dependencyObject == null)
                            {
                                dependencyObject = (element as Visual3D);
                            }
                        }
                    }
                }
            }
            return dependencyObject;
        }
        /// <summary>
        /// True only for UIElement instances; Visuals that are not UIElements fail here and reach
        /// the later cast branches.
        /// </summary>
        internal static bool IsVisual(DependencyObject element)
        {
            return uiElementType.IsInstanceOfType(element);
        }
        internal static bool IsContentElement(DependencyObject element)
        {
            return contentElementType.IsInstanceOfType(element);
        }
        internal static bool IsVisual3D(DependencyObject element)
        {
            return uiElement3DType.IsInstanceOfType(element);
        }
        /// <summary>
        /// Same as the two-argument overload with 3D elements allowed.
        /// </summary>
        internal static DependencyObject FindVisualParent(DependencyObject element)
        {
            return VisualTreeParents.FindVisualParent(element, false);
        }
        public static DependencyObject FindVisualParent(DependencyObject element, bool skip3D)
        {
            DependencyObject dependencyObject = null;
            if (element != null)
            {
                // A UIElement ends the search at once, so the element itself comes back when it
                // already qualifies.
                if (VisualTreeParents.IsVisual(element))
                {
                    return element;
                }
                // With skip3D set, a UIElement3D is not returned and, not being a Visual, ends the
                // search with null.
                if (VisualTreeParents.IsVisual3D(element) && !skip3D)
                {
                    return element;
                }
                if (VisualTreeParents.IsContentElement(element))
                {
                    DependencyObject parent = ContentOperations.GetParent((ContentElement)element);
                    if (parent != null)
                    {
                        return VisualTreeParents.FindVisualParent(parent, skip3D);
                    }
                    return dependencyObject;
                }
                else
                {
                    // A plain Visual is never returned itself; the search moves to its visual
                    // parent and yields null at the root of the tree.
                    Visual visual;
                    if ((visual = (element as Visual)) != null)
                    {
                        DependencyObject parent2 = VisualTreeHelper.GetParent(visual);
                        if (parent2 != null)
                        {
                            dependencyObject = VisualTreeParents.FindVisualParent(parent2, skip3D);
                        }
                        return dependencyObject;
                    }
                    Visual3D visual3D;
                    // Non-UIElement 3D visuals are climbed like plain Visuals, but only when
                    // skip3D is false; otherwise the result is null.
                    if (!skip3D && (visual3D = (element as Visual3D)) != null)
                    {
                        DependencyObject parent = VisualTreeHelper.GetParent(visual3D);
                        if (parent != null)
                        {
                            dependencyObject = VisualTreeParents.FindVisualParent(parent, skip3D);
                        }
                    }
                }
            }
            return dependencyObject;
        }
        
        private static DependencyObjectType contentElementType;
        private static DependencyObjectType uiElementType;
        private static DependencyObjectType uiElement3DType;
    }
}
