/*
 * Batches date selection changes for a Calendar. Between BeginUpdate and EndUpdate, SelectDate and
 * DeselectDate only record dates in two pending lists, checked against the calendar's current
 * selected date list. EndUpdate commits them: each date's selected state and the calendar's list
 * are updated, SelectedDate is aligned with FirstSelectedDate, and SelectedDates is made to match
 * the list. The pending lists are cleared after each commit, even when it throws. SelectSingleDate
 * wraps the whole begin, collect and commit sequence for one date.
 */
using System;
using System.Collections.Generic;
using LorlaNor;

namespace Controls.Internal {
    [System.Reflection.Obfuscation(ApplyToMembers=true,Feature="rename",Exclude=false)]
    class SelectedDateTracker {
        readonly Calendar calendar;
        /// <summary>
        /// Pending changes, applied by CommitChanges and emptied by ClearPending.
        /// </summary>
        readonly List<DateTime> datesToSelect;
        readonly List<DateTime> datesToDeselect;

        private bool isUpdating;

        public SelectedDateTracker(Calendar calendar) {
            this.calendar = calendar;
            this.datesToSelect = new List<DateTime>();
            this.datesToDeselect = new List<DateTime>();
        }
        public bool IsUpdating {
            get { return this.isUpdating; }
        }

        public void BeginUpdate() {
            this.isUpdating = true;
            this.datesToSelect.Clear();
            this.datesToDeselect.Clear();
        }

        internal void SelectDate(DateTime date) {
            if (!this.calendar.IsSelectableDate(date))
                return; //Not a valid date

            //Collect all the previous added dates (for unselect)
            if (this.calendar.SelectionMode == System.Windows.Controls.SelectionMode.Single && this.calendar.selectedDateList.Count > 0) {
                // In Single mode, every other already selected date is queued for deselection, so
                // selecting B while A is selected queues A out and B in.
                foreach (DateTime d in this.calendar.selectedDateList)
                    if (date != d)
                        this.datesToDeselect.Add(d);
            }

            if (!this.calendar.selectedDateList.Contains(date))
                this.datesToSelect.Add(date);
        }

        internal bool DeselectDate(DateTime date) {
            if (!this.calendar.selectedDateList.Contains(date))
                return false;

            // A date still pending selection is dropped from that list; otherwise it is queued for
            // deselection once, with no duplicates.
            if (!this.datesToSelect.Remove(date)) {
                if (!this.datesToDeselect.Contains(date))
                    this.datesToDeselect.Add(date);
            }
            return true;
        }

        public void EndUpdate() {
            // The finally resets the pending lists and IsUpdating even if committing throws.
            try {
                this.CommitChanges();
            } finally {
                this.ClearPending();
            }
        }

        void ClearPending() {
            this.isUpdating = false;
            if (this.datesToSelect.Count > 0)
                this.datesToSelect.Clear();
            if (this.datesToDeselect.Count > 0)
                this.datesToDeselect.Clear();
        }

        internal void CommitChanges() {
            // Deselections run before selections, so a date found in both lists ends up selected.
            foreach (DateTime d in this.datesToDeselect) {
                //Unselect ordinary date
                this.calendar.SetDateSelected(d, false);
                if (this.calendar.selectedDateList.Contains(d)) //Remove date from calendar
                    this.calendar.selectedDateList.Remove(d);
            }
            foreach (DateTime d in this.datesToSelect) //Select the ordinary date
            {
                this.calendar.SetDateSelected(d, true);
                if (!this.calendar.selectedDateList.Contains(d))
                    this.calendar.selectedDateList.Add(d);
            }

            // Keeps SelectedDate equal to FirstSelectedDate after the list has changed.
            if (this.calendar.SelectedDate != this.calendar.FirstSelectedDate) {
                this.calendar.SetValue(Calendar.SelectedDateProperty, this.calendar.FirstSelectedDate);
            }

            this.SyncSelectedDates();
        }

        //ensure SelectedDates holds exactly the dates of the selected date list
        void SyncSelectedDates() {
            var sdates = this.calendar.SelectedDates;

            // Stepping i back after RemoveAt rechecks the element that moved into slot i; for
            // [A,B,C] with B removed, C is checked next instead of skipped.
            for (int i = 0; i < sdates.Count; ++i) {
                var sd = sdates[i];
                if (!this.calendar.selectedDateList.Contains(sd)) {
                    sdates.RemoveAt(i);
                    --i;
                }
            }

            foreach (var sd in this.calendar.selectedDateList) {
                if (!this.calendar.SelectedDates.Contains(sd))
                    this.calendar.SelectedDates.Add(sd);
            }
        }

        internal void SelectSingleDate(DateTime date) {
            if (!this.calendar.IsSelectableDate(date))
                return; //Not a valid date

            this.BeginUpdate();
            try { //Collect the different status
                // FindIt marks that the clicked date is already selected, so it is kept rather
                // than selected again while all other dates are deselected.
                bool FindIt = false; //When a selected date is clicked again
                for (int i = 0; i < this.calendar.selectedDateList.Count; ++i) {
                    DateTime d = this.calendar.SelectedDates[i];
                    if (d != date)
                        this.DeselectDate(d);
                    else
                        FindIt = true;
                }
                if (!FindIt)
                    this.SelectDate(date);
            } finally {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Discards pending changes without applying them.
        /// </summary>
        public void Reset() {
            this.ClearPending();
        }
    }
}
