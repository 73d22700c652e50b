/*
 * Routed event arguments for closing a tab item: they add the item's index, fixed when the
 * arguments are created, and a Canceled flag that handlers may set.
 */
using System.Reflection;

namespace LorlaNor
{
	[Obfuscation(Exclude = true, Feature = "rename", ApplyToMembers = false)]
	public class TabItemCloseEventArgs : TabItemEventArgs
	{
		int itemIndex;
		/// <summary>
		/// Starts as false until a handler sets Canceled.
		/// </summary>
		bool canceled;

		/// <summary>
		/// Only code in this assembly can create these; the tab item itself goes to the base
		/// constructor.
		/// </summary>
		internal TabItemCloseEventArgs(TabItem item, int index) : base(item)
		{ 
			this.itemIndex = index; 
		}

		[Obfuscation(Exclude = true, Feature = "rename", ApplyToMembers = false)]
		public int ItemIndex
		{
			get { return this.itemIndex; }
		}


		[Obfuscation(Exclude = true, Feature = "rename", ApplyToMembers = false)]
		public bool Canceled
		{
			get { return this.canceled; }
			set { this.canceled = value; }
		}
	}
}
