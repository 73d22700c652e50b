/*
 * Wraps another tree node under a string label and reports the wrapped node's children directly as
 * its own.
 */
using VELTELIX.Base;
using Pdf.Internal;
namespace Pdf.Internal
{
	internal class NamedNode : BaseObject, ITreeNode
	{
		public NamedNode(string dx, ITreeNode dy)
		{
			this.name = dx;
			this.node = dy;
		}

		ITreeNode[] ITreeNode.Children
		{
			get
			{
				return this.node.Children;
			}
		}

		private string name;

		private ITreeNode node;
	}
}
