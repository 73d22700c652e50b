/*
 * Manages one level of saved control state: a lazily created SerializableStateBag bounded by
 * minIndex and maxIndex, plus child nodes that subclasses supply through GetChildren. SaveState
 * returns the bag's state alone when there are no child nodes, and otherwise an array with the bag
 * in slot 0 and child i in slot i+1. It returns null when every slot is empty. LoadState mirrors
 * that layout and turns tracking on first, and SetTracking and CommitChanges recurse into every
 * child node.
 */
namespace App.Internal
{
	public class StateNode
	{
		private bool trackingEnabled;
		private SerializableStateBag state;
		private int minIndex;
		private int maxIndex;

		public StateNode(int minIndex, int maxIndex)
		{
			this.minIndex = minIndex;
			this.maxIndex = maxIndex;
		}

		public int MinIndex
		{
			get
			{
				return minIndex;
			}
		}

		public int MaxIndex
		{
			get
			{
				return maxIndex;
			}
		}

		protected virtual IPartProvider[] GetChildren()
		{
			return null;
		}

		protected virtual IPartProvider CreateChild(int index)
		{
			return null;
		}

		public virtual SerializableStateBag GetState()
		{
			return state;
		}

		private StateNode[] GetChildNodes(bool keepEmpty)
		{
			// With keepEmpty false, the result is null when no child yields a node; LoadState
			// passes true so it can still walk the slots and fill gaps with CreateChild.
			IPartProvider[] children = GetChildren();
			if (children == null)
				return null;

			bool found = false;
			StateNode[] nodes = new StateNode[children.Length];
			for (int i = 0; i < children.Length; i++)
			{
				if (children[i] != null)
					nodes[i] = children[i].GetPart();
				if (nodes[i] != null)
					found = true;
			}
			if (!found && !keepEmpty)
				nodes = null;
			return nodes;
		}

		private SerializableStateBag EnsureState(object savedState)
		{
			if (state == null)
			{
				// A bag created after tracking was turned on starts tracking at once, so later
				// writes count as changes.
				state = new SerializableStateBag(minIndex, maxIndex);
				if (trackingEnabled)
					state.SetTrackChanges(true);
			}
			if (savedState != null)
				state.LoadState((string)savedState);
			return state;
		}

		public void InitializeState()
		{
			EnsureState(null);
		}

		public SerializableStateBag EnsuredState
		{
			get
			{
				return EnsureState(null);
			}
		}

		public SerializableStateBag State
		{
			get
			{
				return state;
			}
		}

		public virtual void CommitChanges()
		{
			if (state != null)
				state.MarkAllDirty();

			StateNode[] nodes = GetChildNodes(false);
			if (nodes != null)
			{
				foreach (StateNode node in nodes)
				{
					if (node != null)
						node.CommitChanges();
				}
			}
		}

		public virtual bool IsTrackingEnabled
		{
			get
			{
				return trackingEnabled;
			}
		}

		public virtual void SetTracking(bool enabled)
		{
			trackingEnabled = enabled;
			if (state != null)
				state.SetTrackChanges(enabled);

			StateNode[] nodes = GetChildNodes(false);
			if (nodes != null)
			{
				foreach (StateNode node in nodes)
				{
					if (node != null)
						node.SetTracking(enabled);
				}
			}
		}

		public static void EnableTrackingFor(StateNode node, IPartProvider provider)
		{
			// Tracking is passed from node to the provider's node only when node already tracks;
			// otherwise nothing changes.
			if (node.IsTrackingEnabled)
			{
				node = provider.GetPart();
				if (node != null)
					node.SetTracking(true);
			}
		}

		public virtual object SaveState()
		{
			StateNode[] nodes = GetChildNodes(false);
			if (nodes == null)
			{
				if (state != null)
					return state.SaveState();
				return null;
			}

			object[] result = new object[nodes.Length + 1];
			if (state != null)
				result[0] = state.SaveState();
			for (int i = 0; i < nodes.Length; i++)
			{
				if (nodes[i] != null)
					result[i + 1] = nodes[i].SaveState();
			}
			for (int i = 0; i < result.Length; i++)
			{
				if (result[i] != null)
					return result;
			}
			return null;
		}

		public virtual void LoadState(object savedState)
		{
			if (savedState == null)
				return;

			// Turning tracking on before loading means restored values and later edits are both
			// saved again.
			this.SetTracking(true);
			StateNode[] nodes = GetChildNodes(true);
			if (nodes == null || !(savedState is object[]))
			{
				EnsureState(savedState);
				return;
			}

			object[] states = (object[])savedState;
			if (states.Length != 0 && states[0] != null)
				EnsureState(states[0]);

			for (int i = 0; i < nodes.Length; i++)
			{
				if (states.Length > i + 1 && states[i + 1] != null)
				{
					StateNode node = nodes[i];
					if (node == null)
					{
						// A child missing at load time is created through CreateChild only when
						// its slot holds saved state.
						IPartProvider child = CreateChild(i);
						if (child != null)
							node = child.GetPart();
					}
					if (node != null)
						node.LoadState(states[i + 1]);
				}
			}
		}

		public static void ResolveEntry(SerializableStateBag bag, int index)
		{
			// Replaces a captioned item in the bag with its Caption; an empty slot is left as
			// null.
			ICaptionedItem item = (ICaptionedItem)bag[index];
			if (item != null)
				bag[index] = item.Caption;
		}

		public static VELTELIX.Web.ElementStyle GetOrCreateElementStyle(object owner, SerializableStateBag bag, int index)
		{
			VELTELIX.Web.ElementStyle style = (VELTELIX.Web.ElementStyle)bag[index];
			// The first request creates the style and stores it in the slot, so later calls return
			// the same instance.
			if (style == null)
			{
				style = new VELTELIX.Web.ElementStyle(owner);
				bag[index] = style;
			}
			return style;
		}
	}
}
