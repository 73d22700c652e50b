using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Controls.Internal;

namespace LorlaNor
{
	/// <summary>
	/// Represents a control that lets the user select a date. 
	/// </summary>
	[TemplatePart(Name = "PART_SelectedDateTextBox", Type = typeof (TextBox))]
	[TemplatePart(Name = "PART_DropDownTarget", Type = typeof (FrameworkElement))]
#if !RIA
	[System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
#endif
	[StyleTypedProperty(Property = "CalendarStyle", StyleTargetType = typeof (Calendar))]
	public class DatePicker : Control, IThemedControl, IDateRangeControl
	{
		private const string DefaultPickerFormat = "d";

		/// <summary>
		/// Dependency property backing Picker's IsDropDownOpen property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty IsDropDownOpenProperty =
			DependencyProperty.Register(
				"IsDropDownOpen",
				typeof (bool),
				typeof (DatePicker),
				new FrameworkPropertyMetadata(BoxedBooleans.FalseValue)
				);

		/// <summary>
		/// Dependency property backing Picker's SelectedDate property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty SelectedDateProperty =
			DependencyProperty.Register(
				"SelectedDate",
				typeof (DateTime?),
				typeof (DatePicker),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					(o, e) => ((DatePicker) o).OnSelectedDateChanged((DateTime?) e.OldValue, (DateTime?) e.NewValue),
					(o, v) =>
					{
						var newDate = (DateTime?) v;
						var picker = (DatePicker) o;
						return newDate != null && picker.IsInDisabledRange(newDate.Value)
						       	? picker.FindClosestNonDisabledDate(newDate.Value)
						       	: v;
					})
				);

		/// <summary>
		/// Dependency property backing Picker's MinDate property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty MinDateProperty =
			DependencyProperty.Register(
				"MinDate",
				typeof (DateTime),
				typeof (DatePicker),
				new FrameworkPropertyMetadata(
					DateTime.MinValue,
					(o, e) =>
					{
						var picker = (DatePicker) o;
						picker.CoerceValue(MaxDateProperty);
						picker.CoerceValue(SelectedDateProperty);
						picker.OnMinDateChanged((DateTime) e.OldValue, (DateTime) e.NewValue);
					})
				);

		/// <summary>
		/// Dependency property backing Picker's MaxDate property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty MaxDateProperty =
			DependencyProperty.Register(
				"MaxDate",
				typeof (DateTime),
				typeof (DatePicker),
				new FrameworkPropertyMetadata(
					DateTime.MaxValue,
					(o, e) =>
					{
						var picker = (DatePicker) o;
						picker.CoerceValue(SelectedDateProperty);
						picker.OnMaxDateChanged((DateTime) e.OldValue, (DateTime) e.NewValue);
					},
					(o, v) =>
						((DateTime) v < ((DatePicker) o).MinDate) ? ((DatePicker) o).MinDate : v)
				);

		/// <summary>
		/// Dependency property backing Picker's PickerFormat property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty PickerFormatProperty =
			DependencyProperty.Register(
				"PickerFormat",
				typeof (string),
				typeof (DatePicker),
				new FrameworkPropertyMetadata(
					DefaultPickerFormat,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					(o, e) =>
					{
						var picker = (o as DatePicker);
						if (picker.PickerEditor == null) return;
						picker.PickerEditor.ClearValue(MaskedEdit.TextProperty);
						picker.CreateMaskedEditSegments();
						picker.UpdateDateTextBox();
					},
					(o, v) =>
					{
						var format = (v != null ? v.ToString() : null);
						if (string.IsNullOrEmpty(format))
							return DefaultPickerFormat;
						// Test if it is valid
						try
						{
							DateTime.Today.ToString(format);
						}
						catch (Exception)
						{
							return DefaultPickerFormat;
						}
						return v;
					})
				);

		/// <summary>
		/// Dependency property backing Picker's FirstDayOfWeek property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty FirstDayOfWeekProperty = Calendar.FirstDayOfWeekProperty.AddOwner(
			typeof (DatePicker));

		/// <summary>
		/// Dependency property backing Picker's DayHeaderFormat property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty DayHeaderFormatProperty = Calendar.DayHeaderFormatProperty.AddOwner(
			typeof (DatePicker));

		/// <summary>
		/// Dependency property backing Picker's DisabledDaysOfWeek property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty DisabledDaysOfWeekProperty =
			Calendar.DisabledDaysOfWeekProperty.AddOwner(typeof (DatePicker),
			                                             new FrameworkPropertyMetadata((d, e) =>
			                                             	((DatePicker) d).CoerceValue(SelectedDateProperty))
				);

		/// <summary>
		/// Dependency property backing Picker's CalenderStyle property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty CalendarStyleProperty =
			DependencyProperty.Register("CalendarStyle",
			                            typeof (Style),
			                            typeof (DatePicker),
			                            new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Dependency property backing the <see cref="CalendarButtonStyle"/> property.
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly DependencyProperty CalendarButtonStyleProperty =
			DependencyProperty.Register("CalendarButtonStyle",
			                            typeof (Style),
			                            typeof (DatePicker),
			                            new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Dependency property for the <see cref="SelectedDateChanged"/> event. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public static readonly RoutedEvent SelectedDateChangedEvent =
			EventManager.RegisterRoutedEvent(
				"SelectedDateChanged",
				RoutingStrategy.Bubble,
				typeof (RoutedPropertyChangedEventHandler<DateTime?>),
				typeof (DatePicker));

		static DatePicker()
		{
			HorizontalAlignmentProperty.OverrideMetadata(typeof (DatePicker),
			                                             new FrameworkPropertyMetadata(HorizontalAlignment.Center));
			VerticalAlignmentProperty.OverrideMetadata(typeof (DatePicker),
			                                           new FrameworkPropertyMetadata(VerticalAlignment.Center));
			DefaultStyleKeyProperty.OverrideMetadata(typeof (DatePicker),
			                                         new FrameworkPropertyMetadata(typeof (DatePicker)));
			EventManager.RegisterClassHandler(typeof (DatePicker), Calendar.SelectedDateChangedEvent,
			                                  new RoutedEventHandler(OnCalendarSelectedDateChanged));
		}

		// Closes the drop-down once a date has been picked in the calendar
		private static void OnCalendarSelectedDateChanged(object sender, RoutedEventArgs e)
		{
			var picker = sender as DatePicker;
			if (picker != null && picker._dropDownTarget != null)
				DropDownService.SetIsOpen(picker._dropDownTarget, false);
		}

		/// <summary>
		/// Gets or sets the drop-down state of this <see cref="DatePicker"/>. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public bool IsDropDownOpen
		{
			get { return (bool) GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, BoxedBooleans.GetBoxed(value)); }
		}

		/// <summary>
		/// Specifies which days are disabled (flags field).
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public DayOfWeekFlags DisabledDaysOfWeek
		{
			get { return (DayOfWeekFlags) GetValue(DisabledDaysOfWeekProperty); }
			set { SetValue(DisabledDaysOfWeekProperty, value); }
		}

		/// <summary>
		/// Specifies the format for the value displayed by the <see cref="DatePicker"/> control.
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public string PickerFormat
		{
			get { return (string) GetValue(PickerFormatProperty); }
			set { SetValue(PickerFormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets the first day of the week.
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public DayOfWeek FirstDayOfWeek
		{
			get { return (DayOfWeek) GetValue(FirstDayOfWeekProperty); }
			set { SetValue(FirstDayOfWeekProperty, value); }
		}

		/// <summary>
		/// Gets or sets the format all day headers in the calendar.
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public DayNameFormat DayHeaderFormat
		{
			get { return (DayNameFormat) GetValue(DayHeaderFormatProperty); }
			set { SetValue(DayHeaderFormatProperty, value); }
		}

		/// <summary>
		/// Gets or sets the Style to apply to the Calendar. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public Style CalendarStyle
		{
			get { return (Style) GetValue(CalendarStyleProperty); }
			set { SetValue(CalendarStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="Style"/> that is applied to the calendar button when the <see cref="DatePicker"/> is
		/// displayed.
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public Style CalendarButtonStyle
		{
			get { return (Style) GetValue(CalendarButtonStyleProperty); }
			set { SetValue(CalendarButtonStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the minimum allowed date. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public DateTime MinDate
		{
			get { return (DateTime) GetValue(MinDateProperty); }
			set { SetValue(MinDateProperty, value); }
		}

		/// <summary>
		/// Gets or sets the maximum allowed date. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public DateTime MaxDate
		{
			get { return (DateTime) GetValue(MaxDateProperty); }
			set { SetValue(MaxDateProperty, value); }
		}

		/// <summary>
		/// Gets or sets the currently selected date. This is a dependency property. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		[System.ComponentModel.Bindable(true)]
		public DateTime? SelectedDate
		{
			get { return (DateTime?) GetValue(SelectedDateProperty); }
			set { SetValue(SelectedDateProperty, value); }
		}

		/// <inheritdoc />
		#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public DateRangeCollection DisabledDates
		{
			get
			{
				if (_disabledDates == null)
				{
					_disabledDates = new DateRangeCollection();
					_disabledDates.CollectionChanged += DisabledDates_CollectionChanged;
				}
				return _disabledDates;
			}
		}

		/// <summary>
		/// Fired when <see cref="SelectedDate"/> has changed. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		public event RoutedPropertyChangedEventHandler<DateTime?> SelectedDateChanged
		{
			add { AddHandler(SelectedDateChangedEvent, value); }
			remove { RemoveHandler(SelectedDateChangedEvent, value); }
		}

		/// <summary>
		/// A helper method to raise the SelectedDateChanged event.
		/// </summary>
		internal static RoutedPropertyChangedEventArgs<DateTime?> CreateSelectedDateChangedArgs(DependencyObject target,
		                                                                                        DateTime? oldDate,
		                                                                                        DateTime? newDate)
		{
			if (target == null)
			{
				return null;
			}
			var e = new RoutedPropertyChangedEventArgs<DateTime?>(oldDate, newDate);
			e.RoutedEvent = SelectedDateChangedEvent;
			RoutedEventHelper.RaiseRoutedEvent(target, e);
			return e;
		}

		private void DisabledDates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_calendar == null)
				return;
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (DateRange c in e.NewItems)
						_calendar.DisabledDates.Add(c);
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (DateRange c in e.OldItems)
						_calendar.DisabledDates.Remove(c);
					break;
				case NotifyCollectionChangedAction.Replace:
					foreach (DateRange c in e.OldItems)
						_calendar.DisabledDates.Remove(c);
					foreach (DateRange c in e.NewItems)
						_calendar.DisabledDates.Add(c);
					break;
				case NotifyCollectionChangedAction.Reset:
					_calendar.DisabledDates.Clear();
					foreach (DateRange c in DisabledDates)
						_calendar.DisabledDates.Add(c);
					break;
			}
			this.CoerceValue(SelectedDateProperty);
		}
		/// <summary>
		/// This method is invoked when the <see cref="MinDate"/> property changes. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		protected virtual void OnMinDateChanged(DateTime oldMinDate, DateTime newMinDate)
		{
		}

		/// <summary>
		/// This method is invoked when the <see cref="MaxDate"/> property changes. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		protected virtual void OnMaxDateChanged(DateTime oldMaxDate, DateTime newMaxDate)
		{
		}

		/// <summary>
		/// This method is invoked when the <see cref="SelectedDate"/> property changes. 
		/// </summary>
#if !RIA
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
#endif
		protected virtual void OnSelectedDateChanged(DateTime? oldSelectedDate, DateTime? newSelectedDate)
		{
			CreateSelectedDateChangedArgs(this, oldSelectedDate, newSelectedDate);
			UpdateDateTextBox();
		}

		/// <summary>
		/// Makes sure the theme is registered before initialization. 
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			ThemeHelper.EnsureThemeRegistered(this);
			base.OnInitialized(e);
		}

		/// <summary>
		/// Retrieves the template parts. 
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_dropDownTarget = GetTemplateChild("PART_DropDownTarget") as FrameworkElement;
			PickerEditor = ThemeHelper.FindRequiredElement<MaskedEdit>(this, "PART_SelectedDateTextBox");
			PickerEditor.TextChanged += new RoutedEventHandler(PickerEditor_TextChanged);
			CreateMaskedEditSegments();
			CoerceValue(SelectedDateProperty);
			UpdateDateTextBox();
			_calendar = ThemeHelper.FindRequiredElement<Calendar>(this, "PART_Calendar");
			foreach (var dr in DisabledDates)
				_calendar.DisabledDates.Add(dr);
		}

		private void PickerEditor_TextChanged(object sender, RoutedEventArgs e)
		{
			if (SelectedDate != null) return;

			try
			{
				var culture = Language.GetEquivalentCulture();
				DateTime newDate;
				if (DateTime.TryParseExact(PickerEditor.Text, PickerFormat, culture, DateTimeStyles.None, out newDate))
				{
					_internalValueChange = true;
					SelectedDate = newDate;
				}
			}
			finally
			{
				_internalValueChange = false;
			}
		}

		// Determines whether a DateTime falls inside the disable date range
		private bool IsInDisabledRange(DateTime date)
		{
			return Calendar.IsDateDisabled(this, date)
			       || (date < MinDate) || (date > MaxDate);
		}

		// finds closest non disabled date to current (argument) date
		private DateTime? FindClosestNonDisabledDate(DateTime current)
		{
			if (current < MinDate || current <= MaxDate)
			{
				if (current < MinDate)
					current = MinDate;
				for (DateTime c = current; c <= MaxDate; c = c.AddDays(+1))
					if (!Calendar.IsDateDisabled(this, c))
						return c;
			}
			if (current > MaxDate)
			{
				for (DateTime c = MaxDate; c >= MinDate; c = c.AddDays(-1))
					if (!Calendar.IsDateDisabled(this, c))
						return c;
			}
			// all dates are disabled !
			return null;
		}

		/// <summary>
		/// Shows the selected date in the editor using the <see cref="PickerFormat"/>.
		/// </summary>
		private void UpdateDateTextBox()
		{
			// Component has not been loaded yet
			if (PickerEditor == null)
				return;
			if (SelectedDate == null)
			{
				// Clear the text box
				PickerEditor.ClearValue(MaskedEdit.TextProperty);
				return;
			}
			var culture = Language.GetEquivalentCulture();
			string value = SelectedDate.Value.ToString(PickerFormat, culture);
			PickerEditor.Text = value;
		}

		// Remove masking bits of masked edit control and create segments based on a pattern usually
		// retrieved from a culture
		private void CreateMaskedEditSegments()
		{
			// Component has not been loaded yet
			if (PickerEditor == null)
				return;
			foreach (MaskedEditSegment child in PickerEditor.Items)
			{
				if (child.Tag != null)
					child.ValueChanged -= Child_ValueChanged;
			}
			PickerEditor.Items.Clear();
			// Clear all previously added day items
			numericSegments.Clear();
			// Tokenize the format, culture format of the required language
			string pickerFormat = (string.IsNullOrEmpty(PickerFormat) || !IsValidFormat(PickerFormat))
			                      	? DefaultPickerFormat
			                      	: PickerFormat;
			string cultureFormat;
			DateTimeFormatInfo info = Language.GetEquivalentCulture().DateTimeFormat;
			switch (pickerFormat)
			{
				case "d":
					cultureFormat = info.ShortDatePattern;
					break;
				case "D":
					cultureFormat = info.LongDatePattern;
					break;
				case "t":
					cultureFormat = info.ShortTimePattern;
					break;
				case "T":
					cultureFormat = info.LongTimePattern;
					break;
				case "f":
					cultureFormat = info.LongDatePattern + " " + info.ShortTimePattern;
					break;
				case "F":
					cultureFormat = info.FullDateTimePattern;
					break;
				case "g":
					cultureFormat = info.ShortDatePattern + " " + info.ShortTimePattern;
					break;
				case "G":
					cultureFormat = info.ShortDatePattern + " " + info.LongTimePattern;
					break;
				case "M":
				case "m":
					cultureFormat = info.MonthDayPattern;
					break;
				case "R":
				case "r":
					cultureFormat = RemoveQuoteCharsFromString(info.RFC1123Pattern, '\'');
					break;
				case "s":
					cultureFormat = info.SortableDateTimePattern;
					break;
				case "u":
					cultureFormat = RemoveQuoteCharsFromString(info.UniversalSortableDateTimePattern, '\'');
					break;
				case "Y":
				case "y":
					cultureFormat = info.YearMonthPattern;
					break;
				default:
					cultureFormat = pickerFormat;
					break;
			}
			IEnumerable<FormatToken> tokens = DateFormatParser.Tokenize(cultureFormat);

			var segments = new List<MaskedEditSegment>(GetSegmentsFromToken(tokens));
			foreach (var segment in segments)
				PickerEditor.Items.Add(segment);
			// Hook the value changes of the editable segments
			foreach (var segment in segments)
			{
				// Don't shift on these tokens
				if (!(segment is StaticMaskedEditSegment))
				{
					if (segment.Tag != null)
					{
						switch (segment.Tag.ToString())
						{
							case "Month":
							case "Day":
							case "Year":
							case "Hour":
							case "Minute":
							case "Second":
							case "AMDesignator":
								segment.ValueChanged += Child_ValueChanged;
								break;
						}
					}
				}
			}
		}

		private DateTime GetCurrentDateTime(out bool dateSetBefore)
		{
			// On selection of value by Tab key
			if (SelectedDate != null)
			{
				dateSetBefore = true;
				return SelectedDate.Value;
			}
			// User has yet to enter any DateTime
			dateSetBefore = false;
			return DateTime.Today;
		}

		// A value of one specific segment has been changed, changed this onto the underlying date. On tab shifting,
		// don't take this route.
		private void Child_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			var maskEditSegment = (MaskedEditSegment) sender;
			// Masked segment has an empty value
			if (_internalValueChange || maskEditSegment.Value == null) return;
			bool dateSetBefore;
			DateTime dateTime = GetCurrentDateTime(out dateSetBefore);
			if (!dateSetBefore)
				return;
			try
			{
				_internalValueChange = true;
				string tag = maskEditSegment.Tag.ToString();
				switch (tag)
				{
					case "Day":
						int newDay = Convert.ToInt32(maskEditSegment.Value);
						SelectedDate = dateTime.AddDays(newDay - dateTime.Day);
						break;
					case "Month":
						// The UI does not return a string but an integer
						int newMonth;
						int.TryParse(maskEditSegment.Value.ToString(), out newMonth);
						// choice segment values are zero-based
						if (maskEditSegment is ChoiceMaskedEditSegment)
							newMonth++;
						int change = newMonth - dateTime.Month;
						DateTime newDate = dateTime.AddMonths(change);
						// The number of days differs per month
						int newDaysInMonth = DateTime.DaysInMonth(newDate.Year, newDate.Month);
						for (int i = 0; i < numericSegments.Count; i++)
							numericSegments[i].Maximum = newDaysInMonth;
						SelectedDate = newDate;
						break;
					case "Year":
						int newYear = int.Parse(maskEditSegment.Value.ToString());
						var yearSegment = maskEditSegment as NumericMaskedEditSegment;
						if (yearSegment != null && yearSegment.Digits == 2)
							newYear = Language.GetEquivalentCulture().Calendar.ToFourDigitYear(newYear);
						DateTime newYearDate = dateTime.AddYears(newYear - dateTime.Year);
						SelectedDate = newYearDate;
						break;
					case "Hour":
						int newHour = int.Parse(maskEditSegment.Value.ToString());
						SelectedDate = dateTime.AddHours(newHour - dateTime.Hour);
						break;
					case "Minute":
						int newMinute = int.Parse(maskEditSegment.Value.ToString());
						SelectedDate = dateTime.AddMinutes(newMinute - dateTime.Minute);
						break;
					case "Second":
						int newSecond = int.Parse(maskEditSegment.Value.ToString());
						SelectedDate = dateTime.AddSeconds(newSecond - dateTime.Second);
						break;
					case "AMDesignator":
						double change1 = int.Parse(maskEditSegment.Value.ToString()) == 0 ? -12 : 12;
						SelectedDate = dateTime.AddHours(change1);
						break;
				}
			}
			finally
			{
				_internalValueChange = false;
			}
		}

		// Remove quote characters from a string using a passed char (could be done with a Char[] but lets
		// not be overkill here)
		private string RemoveQuoteCharsFromString(string source, char c)
		{
			var builder = new StringBuilder();
			for (int i = 0; i < source.Length; i++)
			{
				if (source[i] == c)
					continue;
				builder.Append(source[i]);
			}
			return builder.ToString();
		}

		private IEnumerable<MaskedEditSegment> GetSegmentsFromToken(IEnumerable<FormatToken> tokens)
		{
			var maskedSegments = new List<MaskedEditSegment>();
			CultureInfo info = this.Language.GetEquivalentCulture();
			foreach (var token in tokens)
			{
				switch (token.Kind)
				{
					case TokenKind.Day:
						{
							MaskedEditSegment maskSegment = GetMaskedSegmentFromDayTokenSize(token.DayLength, info);
							// Only the numeric day segments are hooked up to the date.
							if (token.DayLength == DayFormat.Single || token.DayLength == DayFormat.Double)
							{
								maskSegment.Tag = "Day";
								numericSegments.Add((NumericMaskedEditSegment) maskSegment);
							}
							maskedSegments.Add(maskSegment);
							break;
						}
					case TokenKind.Month:
						{
							MaskedEditSegment maskSegment = GetMaskedSegmentFromMonthTokenSize(token.MonthLength, info);
							maskSegment.Tag = "Month";
							maskedSegments.Add(maskSegment);
							break;
						}
					case TokenKind.Year:
						{
							MaskedEditSegment maskSegment = GetMaskedSegmentFromYearTokenSize(token.YearLength);
							maskSegment.Tag = "Year";
							maskedSegments.Add(maskSegment);
							break;
						}
					case TokenKind.Static:
						{
							var maskedSegment = new StaticMaskedEditSegment();
							maskedSegment.Value = token.Text;
							maskedSegments.Add(maskedSegment);
							break;
						}
					case TokenKind.Hour:
						{
							MaskedEditSegment maskSegment = GetMaskedSegmentFromHourTokenSize(token.HourFormat);
							maskSegment.Tag = "Hour";
							maskedSegments.Add(maskSegment);
							break;
						}
					case TokenKind.Minute:
						{
							MaskedEditSegment maskSegment = GetMaskedSegmentFromMinuteTokenSize(token.MinuteLength);
							maskSegment.Tag = "Minute";
							maskedSegments.Add(maskSegment);
							break;
						}
					case TokenKind.Second:
						{
							MaskedEditSegment maskSegment = GetMaskedSegmentFromSecondTokenSize(token.SecondLength);
							maskSegment.Tag = "Second";
							maskedSegments.Add(maskSegment);
							break;
						}
					case TokenKind.AmPm:
						{
							MaskedEditSegment maskSegment = GetMaskedSegmentsFromAMPMTokenSize(info);
							maskSegment.Tag = "AMDesignator";
							maskedSegments.Add(maskSegment);
							break;
						}
				}
			}
			return maskedSegments;
		}

		private static MaskedEditSegment GetMaskedSegmentFromDayTokenSize(DayFormat size, CultureInfo info)
		{
			MaskedEditSegment returnSegment = null;
			switch (size)
			{
				case DayFormat.Single:
					returnSegment = new NumericMaskedEditSegment();
					((NumericMaskedEditSegment) returnSegment).Minimum = 1;
					((NumericMaskedEditSegment) returnSegment).Maximum = 31;
					((NumericMaskedEditSegment) returnSegment).Digits = 2;
					break;
				case DayFormat.Double:
					returnSegment = new NumericMaskedEditSegment();
					((NumericMaskedEditSegment) returnSegment).Minimum = 1;
					((NumericMaskedEditSegment) returnSegment).Maximum = 31;
					((NumericMaskedEditSegment) returnSegment).Digits = 2;
					break;
				case DayFormat.Abbreviated:
					returnSegment = GetChoiceSegmentFromArray(info.DateTimeFormat.AbbreviatedDayNames);
					returnSegment.IsEnabled = false;
					break;
				case DayFormat.Full:
					returnSegment = GetChoiceSegmentFromArray(info.DateTimeFormat.DayNames);
					returnSegment.IsEnabled = false;
					break;
			}
			return returnSegment;
		}

		private static MaskedEditSegment GetMaskedSegmentFromHourTokenSize(HourFormat size)
		{
			var returnSegment = new NumericMaskedEditSegment();
			switch (size)
			{
				case HourFormat.Hour12:
				case HourFormat.Hour12Padded:
					returnSegment.Minimum = 1;
					returnSegment.Maximum = 12;
					returnSegment.Digits = 2;
					break;
				case HourFormat.Hour24:
				case HourFormat.Hour24Padded:
					returnSegment.Minimum = 0;
					returnSegment.Maximum = 23;
					returnSegment.Digits = 2;
					break;
			}
			return returnSegment;
		}

		private static MaskedEditSegment GetMaskedSegmentFromSecondTokenSize(SecondFormat size)
		{
			var returnSegment = new NumericMaskedEditSegment();
			returnSegment.Minimum = 0;
			returnSegment.Maximum = 59;
			returnSegment.Digits = 2;
			return returnSegment;
		}

		private static MaskedEditSegment GetMaskedSegmentFromMinuteTokenSize(MinuteFormat size)
		{
			var returnSegment = new NumericMaskedEditSegment();
			returnSegment.Minimum = 0;
			returnSegment.Maximum = 59;
			returnSegment.Digits = 2;
			return returnSegment;
		}

		private MaskedEditSegment GetMaskedSegmentsFromAMPMTokenSize(CultureInfo info)
		{
			var returnSegment = new ChoiceMaskedEditSegment();
			returnSegment.Choices = info.DateTimeFormat.AMDesignator + "|" + info.DateTimeFormat.PMDesignator;
			return returnSegment;
		}

		private static MaskedEditSegment GetMaskedSegmentFromMonthTokenSize(MonthFormat size, CultureInfo info)
		{
			MaskedEditSegment returnSegment = null;
			switch (size)
			{
				case MonthFormat.Single:
					returnSegment = new NumericMaskedEditSegment();
					((NumericMaskedEditSegment) returnSegment).Minimum = 1;
					((NumericMaskedEditSegment) returnSegment).Maximum = 12;
					((NumericMaskedEditSegment) returnSegment).Digits = 2;
					break;
				case MonthFormat.Double:
					returnSegment = new NumericMaskedEditSegment();
					((NumericMaskedEditSegment) returnSegment).Minimum = 1;
					((NumericMaskedEditSegment) returnSegment).Maximum = 12;
					((NumericMaskedEditSegment) returnSegment).Digits = 2;
					break;
				case MonthFormat.Abbreviated:
					returnSegment = GetChoiceSegmentFromArray(info.DateTimeFormat.AbbreviatedMonthNames);
					break;
				case MonthFormat.Full:
					returnSegment = GetChoiceSegmentFromArray(info.DateTimeFormat.MonthNames);
					break;
			}
			return returnSegment;
		}

		private MaskedEditSegment GetMaskedSegmentFromYearTokenSize(YearFormat size)
		{
			var returnSegment = new NumericMaskedEditSegment();
			returnSegment.Minimum = MinDate.Year;
			returnSegment.Maximum = MaxDate.Year;
			switch (size)
			{
				case YearFormat.Two:
					returnSegment.Digits = 2;
					break;
				case YearFormat.Three:
					returnSegment.Digits = 3;
					break;
				case YearFormat.Four:
					returnSegment.Digits = 4;
					break;
				case YearFormat.Five:
					returnSegment.Digits = 5;
					break;
			}
			return returnSegment;
		}

		private static ChoiceMaskedEditSegment GetChoiceSegmentFromArray(string[] stringArray)
		{
			string choices = "";
			for (int i = 0; i < stringArray.Length; i++)
				choices += i != stringArray.Length - 1 ? stringArray[i] + "|" : stringArray[i];
			var choiceSegment = new ChoiceMaskedEditSegment();
			choiceSegment.Choices = choices;
			return choiceSegment;
		}

		private bool IsValidFormat(string format)
		{
			// Test if it is valid
			try
			{
				DateTime.Today.ToString(format);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// Specifies whether this <see cref="DatePicker"/> object should internally change its value. 
		/// </summary>
		private bool _internalValueChange;

		/// <summary>
		/// The calendar control of the template. 
		/// </summary>
		private Calendar _calendar;

		/// <summary>
		/// Contains the picker's disabled dates. Defined as lazy-init property. 
		/// </summary>
		private DateRangeCollection _disabledDates;

		/// <summary>
		/// The inner masked edit on which the numeric formats are used. 
		/// </summary>
		internal MaskedEdit PickerEditor { get; private set; }

		/// <summary>
		/// Outer-most visual that a Drop-down list is allowed to cover. 
		/// </summary>
		private FrameworkElement _dropDownTarget;

		private readonly List<NumericMaskedEditSegment> numericSegments = new List<NumericMaskedEditSegment>();

		#region IDateRangeControl Members

		System.DateTime IDateRangeControl.MinDate
		{
			get { return this.MinDate; }
			set { this.MinDate = value; }
		}

		System.DateTime IDateRangeControl.MaxDate
		{
			get { return this.MaxDate; }
			set { this.MaxDate = value; }
		}

		DayOfWeekFlags IDateRangeControl.DisabledDaysOfWeek
		{
			get { return this.DisabledDaysOfWeek; }
			set { this.DisabledDaysOfWeek = value; }
		}

		DateRangeCollection IDateRangeControl.DateRanges
		{
			get { return this.DisabledDates; }
		}

		#endregion

		private static class DateFormatParser
		{
			private static int _currentPosition;
			private static int _tokenLength;
			private static string _format;

			internal static IEnumerable<FormatToken> Tokenize(string dateTimeFormat)
			{
				if (string.IsNullOrEmpty(dateTimeFormat))
					throw new ArgumentNullException("dateTimeFormat");
				List<FormatToken> returnTokens = new List<FormatToken>();
				_currentPosition = 0;
				_tokenLength = dateTimeFormat.Length;
				_format = dateTimeFormat;
				while (_currentPosition < _tokenLength)
				{
					FormatToken token = new FormatToken();
					// Get a new char
					char c = GetNextChar();
					switch (c)
					{
						case 'h':
							token.Kind = TokenKind.Hour;
							if (HasMoreChars())
							{
								if (GetNextChar() == 'h')
								{
									token.Text = "hh";
									token.HourFormat = HourFormat.Hour12Padded;
									returnTokens.Add(token);
									continue;
								}
								_currentPosition--;
							}
							token.Text = "h";
							token.HourFormat = HourFormat.Hour12;
							returnTokens.Add(token);
							continue;
						case 'H':
							token.Kind = TokenKind.Hour;
							if (HasMoreChars())
							{
								if (GetNextChar() == 'H')
								{
									token.Text = "HH";
									token.HourFormat = HourFormat.Hour24Padded;
									returnTokens.Add(token);
									continue;
								}
								_currentPosition--;
							}
							token.Text = "H";
							token.HourFormat = HourFormat.Hour24;
							returnTokens.Add(token);
							continue;
						case 'm':
							token.Kind = TokenKind.Minute;
							if (HasMoreChars())
							{
								if (GetNextChar() == 'm')
								{
									token.Text = "mm";
									token.MinuteLength = MinuteFormat.Double;
									returnTokens.Add(token);
									continue;
								}
								_currentPosition--;
							}
							token.Text = "m";
							token.MinuteLength = MinuteFormat.Single;
							returnTokens.Add(token);
							continue;
						case 's':
							token.Kind = TokenKind.Second;
							if (HasMoreChars())
							{
								if (GetNextChar() == 's')
								{
									token.Text = "ss";
									token.SecondLength = SecondFormat.Double;
									returnTokens.Add(token);
									continue;
								}
								_currentPosition--;
							}
							token.Text = "s";
							token.SecondLength = SecondFormat.Single;
							returnTokens.Add(token);
							continue;
						case 't':
							// tt
							_currentPosition++;
							token.Kind = TokenKind.AmPm;
							token.Text = "tt";
							returnTokens.Add(token);
							continue;
						case 'd':
							StringBuilder builder = new StringBuilder(c.ToString());
							while (HasMoreChars())
							{
								c = GetNextChar();
								if (c == 'd')
									builder.Append(c);

								else
								{
									_currentPosition--;
									break;
								}
							}
							FormatToken dayToken = new FormatToken();
							dayToken.Kind = TokenKind.Day;
							dayToken.Text = builder.ToString();
							switch (builder.Length)
							{
								case 1:
									dayToken.DayLength = DayFormat.Single;
									break;
								case 2:
									dayToken.DayLength = DayFormat.Double;
									break;
								case 3:
									dayToken.DayLength = DayFormat.Abbreviated;
									break;
								case 4:
									dayToken.DayLength = DayFormat.Full;
									break;
								default:
									throw new Exception("Check your date format validation routine.");
							}
							returnTokens.Add(dayToken);
							break;
						case 'M':
							StringBuilder builder1 = new StringBuilder(c.ToString());
							while (HasMoreChars())
							{
								c = GetNextChar();
								if (c == 'M')
									builder1.Append(c.ToString());
								else
								{
									_currentPosition--;
									break;
								}
							}
							FormatToken monthToken = new FormatToken();
							monthToken.Text = builder1.ToString();
							monthToken.Kind = TokenKind.Month;
							switch (builder1.Length)
							{
								case 1:
									monthToken.MonthLength = MonthFormat.Single;
									break;
								case 2:
									monthToken.MonthLength = MonthFormat.Double;
									break;
								case 3:
									monthToken.MonthLength = MonthFormat.Abbreviated;
									break;
								case 4:
									monthToken.MonthLength = MonthFormat.Full;
									break;
								default:
									throw new Exception("Check your date format validation routine.");
							}
							returnTokens.Add(monthToken);
							break;
						case 'y':
							StringBuilder builder2 = new StringBuilder(c.ToString());
							while (HasMoreChars())
							{
								c = GetNextChar();
								if (c == 'y')
									builder2.Append(c);
								else
								{
									_currentPosition--;
									break;
								}
							}
							FormatToken yearToken = new FormatToken();
							yearToken.Kind = TokenKind.Year;
							switch (builder2.Length)
							{
								case 1:
									yearToken.YearLength = YearFormat.Single;
									break;
								case 2:
									yearToken.YearLength = YearFormat.Two;
									break;
								case 3:
									yearToken.YearLength = YearFormat.Three;
									break;
								case 4:
									yearToken.YearLength = YearFormat.Four;
									break;
								case 5:
									yearToken.YearLength = YearFormat.Five;
									break;
								default:
									throw new Exception("Check your date format validation routine.");
							}
							returnTokens.Add(yearToken);
							break;
						default:
							StringBuilder builder3 = new StringBuilder(c.ToString());
							var availableSpecialChars = new List<char> {'d', 'M', 'm', 's', 'y', 'h', 'H', 't'};
							while (HasMoreChars())
							{
								c = GetNextChar();
								if (availableSpecialChars.Contains(c))
								{
									_currentPosition--;
									break;
								}
								builder3.Append(c.ToString());
							}
							FormatToken staticToken = new FormatToken();
							staticToken.Kind = TokenKind.Static;
							staticToken.Text = builder3.ToString();
							returnTokens.Add(staticToken);
							break;
					}
				}
				return returnTokens;
			}

			private static char GetNextChar()
			{
				if (_currentPosition < _tokenLength)
					return _format[_currentPosition++];
				throw new Exception("End of format reached.");
			}

			private static bool HasMoreChars()
			{
				return _currentPosition < _tokenLength;
			}
		}

		private class FormatToken
		{
			private string _text;
			private TokenKind _kind;
			private DayFormat _dayLength;
			private MonthFormat _monthLength;
			private YearFormat _yearLength;
			private SecondFormat _secondLength;
			private MinuteFormat _minuteLength;
			private HourFormat _hourFormat;

			public string Text
			{
				get { return _text; }
				set { _text = value; }
			}

			public TokenKind Kind
			{
				get { return _kind; }
				set { _kind = value; }
			}

			public DayFormat DayLength
			{
				get { return _dayLength; }
				set { _dayLength = value; }
			}

			public MonthFormat MonthLength
			{
				get { return _monthLength; }
				set { _monthLength = value; }
			}

			public YearFormat YearLength
			{
				get { return _yearLength; }
				set { _yearLength = value; }
			}

			public SecondFormat SecondLength
			{
				get { return _secondLength; }
				set { _secondLength = value; }
			}

			public MinuteFormat MinuteLength
			{
				get { return _minuteLength; }
				set { _minuteLength = value; }
			}

			public HourFormat HourFormat
			{
				get { return _hourFormat; }
				set { _hourFormat = value; }
			}
		}

		private enum TokenKind
		{
			Day = 0,
			Month = 1,
			Year = 2,
			Static = 3,
			AmPm = 4,
			Second = 5,
			Minute = 6,
			Hour = 7
		}

		private enum DayFormat
		{
			Single = 0,
			Double = 1,
			Abbreviated = 2,
			Full = 3
		}

		private enum MonthFormat
		{
			Single = 0,
			Double = 1,
			Abbreviated = 2,
			Full = 3
		}

		private enum YearFormat
		{
			Single = 0,
			Two = 1,
			Three = 2,
			Four = 3,
			Five = 4
		}

		private enum MinuteFormat
		{
			Single = 0,
			Double = 1
		}

		private enum SecondFormat
		{
			Single = 0,
			Double = 1
		}

		private enum HourFormat
		{
			Hour12 = 0,
			Hour12Padded = 1,
			Hour24 = 2,
			Hour24Padded = 3
		}
	}
}
