/*
 * Holds the data for a tree-node move notification: the moved node, its old parent and two
 * neighbouring nodes. All four are set once by the constructor and exposed only through read-only
 * properties, so a handler cannot change what it receives.
 */
namespace VELTELIX.Web{
using System;

/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeMovedEventArgs"]/*' />
public sealed class TreeNodeMovedEventArgs : System.EventArgs{
	private TreeNode m_Node;
	private TreeNode m_OldParent;
	private TreeNode m_PreviousNode;
	private TreeNode m_NextNode;

	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeMovedEventArgs.TreeNodeMovedEventArgs"]/*' />
	public TreeNodeMovedEventArgs(
		TreeNode node ,
		TreeNode oldParent ,
		TreeNode previousNode ,
		TreeNode nextNode
		){
		
		// The arguments are stored as given, with no null checks, so any of the four properties
		// returns null if the caller passed null.
		m_Node = node;
		m_OldParent = oldParent;
		m_PreviousNode = previousNode;
		m_NextNode = nextNode;
		return;
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeMovedEventArgs.Node"]/*' />
	public TreeNode Node{
		get{
			return m_Node;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeMovedEventArgs.OldParent"]/*' />
	public TreeNode OldParent{
		get{
			return m_OldParent;
		}
	}
	
	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeMovedEventArgs.PreviousNode"]/*' />
	public TreeNode PreviousNode{
		get{
			return m_PreviousNode;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeMovedEventArgs.NextNode"]/*' />
	public TreeNode NextNode{
		get{
			return m_NextNode;
		}
	}
}

}
