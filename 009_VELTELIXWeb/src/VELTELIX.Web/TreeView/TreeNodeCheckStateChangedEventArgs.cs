/*
 * Carries the data for a tree node check-state change event. It holds the node and the CheckState
 * given to the constructor, both fixed at construction and exposed read-only.
 */
namespace VELTELIX.Web{
using System;

/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeCheckStateChangedEventArgs"]/*' />
public class TreeNodeCheckStateChangedEventArgs : System.EventArgs{
	private TreeNode m_Node;
	/// <summary>
	/// Only the prior state is stored; nothing in this class records the new one.
	/// </summary>
	private CheckState m_OldCheckState;

	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeCheckStateChangedEventArgs.TreeNodeCheckStateChangedEventArgs"]/*' />
	public TreeNodeCheckStateChangedEventArgs( TreeNode node , CheckState oldCheckState ){
		m_Node = node;
		m_OldCheckState = oldCheckState;
	    return;
	}
	
	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeCheckStateChangedEventArgs.Node"]/*' />
	public TreeNode Node{
		get{
			return m_Node;
		}
	}
		
	/// <include file='../doc.xml' path='docs/doc[@for="TreeNodeCheckStateChangedEventArgs.OldCheckState"]/*' />
	public CheckState OldCheckState{
		get{
			return m_OldCheckState;
		}
	}
}

}
