/*
 * Finds an element's parent. It returns the visual parent for a Visual or Visual3D, and for a
 * ContentElement the content parent or else the logical parent. Anything else gets null.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Controls.Internal
{
	internal static class ParentResolver
	{
		internal static DependencyObject GetVisualOrLogicalParent(DependencyObject element)
		{
			DependencyObject visual = element as Visual;
			if (visual == null)
			{
				visual = element as Visual3D;
			}
			ContentElement contentElement = ((visual == null) ? (element as ContentElement) : null);
			if (contentElement != null)
			{
				DependencyObject parent = ContentOperations.GetParent(contentElement);
				if (parent != null)
				{
					return parent;
				}
				// Reached only when ContentOperations found no parent. A plain ContentElement
				// without one falls through to null.
				FrameworkContentElement frameworkContentElement = contentElement as FrameworkContentElement;
				if (frameworkContentElement != null)
				{
					return frameworkContentElement.Parent;
				}
			}
			else if (visual != null)
			{
				return global::System.Windows.Media.VisualTreeHelper.GetParent(visual);
			}
			return null;
		}
	}
}
