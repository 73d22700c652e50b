/*
 * Observable list of dates that silently ignores an insert when no calendar is attached, when the
 * date is already present, or when the calendar rejects it as unselectable.
 */
using System;
using System.Collections.ObjectModel;

namespace Controls.Internal
{
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
	internal class SelectedDateCollection : ObservableCollection<DateTime>
	{
		private readonly LorlaNor.Calendar calendar;

		internal SelectedDateCollection(LorlaNor.Calendar calendar)
		{
			this.calendar = calendar;
		}

		protected override void InsertItem(int index, DateTime date)
		{
			if (calendar == null)
			{
				return;
			}
			if (Contains(date) || !calendar.IsSelectableDate(date))
			{
				return;
			}
			// In single mode a second date is dropped rather than replacing the first.
			if (calendar.SelectionMode == System.Windows.Controls.SelectionMode.Single && Count == 1)
			{
				return;
			}
			base.InsertItem(index, date);
		}
	}
}
