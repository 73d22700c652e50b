/*
 * Chains state nodes so each one saves, loads, tracks and commits its predecessor before itself.
 * Saved state nests as Pair(previous state, own state).
 */
using System.Web.UI;

namespace App.Internal
{
	public class PairedStateNode : StateNode
	{
		private PairedStateNode previous;
		private PairedStateNode next;

		public PairedStateNode(PairedStateNode previous, int minIndex, int maxIndex) : base(minIndex, maxIndex)
		{
			this.previous = previous;
			if (previous != null)
				previous.next = this;
		}

		public PairedStateNode Previous
		{
			get
			{
				return previous;
			}
		}

		public override void SetTracking(bool enabled)
		{
			if (previous != null)
				previous.SetTracking(enabled);
			base.SetTracking(enabled);
		}

		public override void CommitChanges()
		{
			if (previous != null)
				previous.CommitChanges();
			base.CommitChanges();
		}

		public override void LoadState(object savedState)
		{
			if (savedState != null)
			{
				Pair pair = (Pair)savedState;
				if (previous != null && pair.First != null)
					previous.LoadState(pair.First);
				base.LoadState(pair.Second);
			}
			// Only the last node in the chain has no next, so OnChainComplete runs once per node,
			// from first to last, after the whole chain has loaded.
			if (next == null)
				CompleteChain();
		}

		public override object SaveState()
		{
			Pair pair = new Pair(previous != null ? previous.SaveState() : null, base.SaveState());
			if (pair.First == null && pair.Second == null)
				return null;
			return pair;
		}

		private void CompleteChain()
		{
			if (previous != null)
				previous.CompleteChain();
			OnChainComplete();
		}

		protected virtual void OnChainComplete()
		{
		}
	}
}
