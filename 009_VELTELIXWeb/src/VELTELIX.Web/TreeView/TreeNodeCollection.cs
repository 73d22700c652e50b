using System;
using System.Collections;
using System.Collections.Generic;

namespace VELTELIX.Web
{
	/// <summary>
	/// 	<para>Represents a collection of TreeNode objects. It's a helper class for the TreeNodeGroup 
	/// class.</para>
	/// </summary>
	public class TreeNodeCollection : NavigationItemCollection
	{
		internal TreeNodeCollection( TreeNode parent) : base((NavigationItem)parent)
		{
		}

		/// <summary>
		/// Returns a new TreeNode.
		/// This method overrides one declared in <see cref="VELTELIX.Web.NavigationItemCollection"/>.
		/// </summary>
		/// <returns>
		/// Returns a new TreeNode.
		/// </returns>
		internal override NavigationItem CreateItem()
		{
			return new TreeNode();
		}

		/// <summary>
		/// Adds <see cref="VELTELIX.Web.TreeNode"/> to the end of the node collection.
		/// </summary>
		public void Add(TreeNode node)
		{
			((IList)this).Add(node);
		}

		/// <summary>
		/// Adds an <see cref="VELTELIX.Web.TreeNode "/> to the end of the node collection using
		/// the specified html. This overloaded method returns a reference 
		/// to the <see cref="VELTELIX.Web.TreeNode "/> that was created using the specified arguments.
		/// </summary>
		public TreeNode Add(string itemHtml)
		{
			return (TreeNode)this.AddItemWithId(itemHtml);
		}

		/// <summary>
		/// Gets the tree node with the specified index within the collection.
		/// </summary>
		/// <returns>
		/// The tree node with the specified index within the collection.
		/// </returns>
		public new TreeNode this[int index]
		{
			get
			{
				return (TreeNode)((IList)this)[index];
			}
		}

		/// <summary>
		/// Inserts an item into the node collection at the specified index.
		/// </summary>
		public void Insert(int index, TreeNode value)
		{
			((IList)this).Insert(index, value);
		}

		/// <summary>
		/// Removes the specified node from the node collection.
		/// </summary>
		public void Remove(TreeNode value)
		{
			((IList)this).Remove(value);
		}

		/// <summary>
		/// Determines whether the specified node is contained in the collection.
		/// </summary>
		public bool Contains(TreeNode value)
		{
			return ((IList)this).Contains(value);
		}

		/// <summary>
		/// Returns the index of the specified node within the collection.
		/// </summary>
		/// <returns>
		/// The zero-based index of the node, if it exists in the collection; otherwise, -1.
		/// </returns>
		public int IndexOf(TreeNode value)
		{
			return ((IList)this).IndexOf(value);
		}
	}

}
