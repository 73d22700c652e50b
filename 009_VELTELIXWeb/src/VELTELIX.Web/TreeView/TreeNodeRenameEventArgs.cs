/*
 * Hands a renamed node and its text from before the rename to event handlers; both values are set
 * by the constructor and can only be read afterwards.
 */
namespace VELTELIX.Web{
using System;

/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeRenameEventArgs"]/*' />
public sealed class TreeNodeRenameEventArgs : System.EventArgs{
	private TreeNode m_Node;
	private string m_OldText;

	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeRenameEventArgs.TreeNodeRenameEventArgs"]/*' />
	public TreeNodeRenameEventArgs( TreeNode node , string oldText ){
		// Neither argument is checked, so a null node or null old text reaches handlers unchanged.
		m_Node = node;
		m_OldText = oldText;
		return;
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeRenameEventArgs.Node"]/*' />
	public TreeNode Node{
		get{
			return m_Node;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeRenameEventArgs.OldText"]/*' />
	public string OldText{
		get{
			return m_OldText;
		}
	}

}

}
