/*
 * Pairs a string tag with an inner tree node and reports that inner node's children as its own,
 * unchanged.
 */
using VELTELIX.Base;
using Pdf.Internal;
namespace Pdf.Internal
{
	internal class TaggedNode : BaseObject, ITreeNode
	{
		public TaggedNode(string dz, ITreeNode ea)
		{
			this.tag = dz;
			this.node = ea;
		}

		ITreeNode[] ITreeNode.Children
		{
			get
			{
				return this.node.Children;
			}
		}

		private string tag;

		private ITreeNode node;
	}
}
