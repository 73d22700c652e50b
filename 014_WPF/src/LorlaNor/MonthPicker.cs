using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace LorlaNor
{
    /// <summary>
    /// Picks a month of a year: a drop-down list of the month names (current culture) bound to
    /// <see cref="DisplayDate"/>. The Calendar's template uses it to jump to a month.
    /// </summary>
    public class MonthPicker : ComboBox
    {
        public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register("DisplayDate", typeof(DateTime), typeof(MonthPicker),
            new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((MonthPicker)d).SelectedIndex = ((DateTime)e.NewValue).Month - 1));

        public MonthPicker()
        {
            foreach (string name in CultureInfo.CurrentCulture.DateTimeFormat.MonthNames)
                if (name.Length > 0)
                    Items.Add(name);
            SelectedIndex = DisplayDate.Month - 1;
        }

        /// <summary>Gets or sets the month shown (its day is kept where the month allows).</summary>
        public DateTime DisplayDate { get { return (DateTime)GetValue(DisplayDateProperty); } set { SetValue(DisplayDateProperty, value); } }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            DateTime date = DisplayDate;
            int month = SelectedIndex + 1;
            if (month >= 1 && month != date.Month)
                DisplayDate = new DateTime(date.Year, month, Math.Min(date.Day, DateTime.DaysInMonth(date.Year, month)));
        }
    }
}
