/*
 * Acts as one day cell in a calendar month view, with five read-only boolean states (selected,
 * disabled, weekend, outside the month, today) that only this assembly can set, plus bubbling
 * Selected and Unselected routed events. A left click takes focus and hands the click to the
 * owning calendar through the containing month. Changes to IsSelected go through one static
 * watcher, which turns the new value into a Selected or Unselected event. The month fills a button
 * with ApplyDayState, and ResetAppearance clears its style and visibility again.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controls.Internal;

namespace LorlaNor
{
	/// <exclude />
	[Obfuscation(Feature="rename", ApplyToMembers=false, Exclude=true)]
	public class CalendarDayButton : ContentControl, IThemedControl
	{
		/// <exclude />
		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty IsSelectedProperty;
		/// <summary>
		/// Each key is private and each setter internal, so bindings and styles can read these
		/// states but only code in this assembly can write them.
		/// </summary>
		private static readonly DependencyPropertyKey isSelectedPropertyKey;
		/// <exclude />
		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty IsDisabledProperty;
		private static readonly DependencyPropertyKey isDisabledPropertyKey;
		/// <exclude />
		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty IsWeekendProperty;
		private static readonly DependencyPropertyKey isWeekendPropertyKey;
		/// <exclude />
		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty IsNoneMonthProperty;
		private static readonly DependencyPropertyKey isNoneMonthPropertyKey;
		/// <exclude />
		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty IsTodayProperty;
		private static readonly DependencyPropertyKey isTodayPropertyKey;
		/// <exclude />
		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly RoutedEvent SelectedEvent;
		/// <exclude />
		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly RoutedEvent UnselectedEvent;
		/// <summary>
		/// Stays null until the month assigns it; while it is null, clicks are not forwarded and
		/// selection changes raise no events.
		/// </summary>
		internal CalendarMonth containingMonth;

		[Bindable(true)]
		[Obfuscation(Feature="rename", Exclude=true)]
		public bool IsSelected
		{
			get
			{
				return (bool) GetValue(IsSelectedProperty);
			}
			internal set
			{
				SetValue(isSelectedPropertyKey, BoxedBooleans.GetBoxed(value));
			}
		}

		[Bindable(true)]
		[Obfuscation(Feature="rename", Exclude=true)]
		public bool IsDisabled
		{
			get
			{
				return (bool) GetValue(IsDisabledProperty);
			}
			internal set
			{
				SetValue(isDisabledPropertyKey, BoxedBooleans.GetBoxed(value));
			}
		}

		[Bindable(true)]
		[Obfuscation(Feature="rename", Exclude=true)]
		public bool IsWeekend
		{
			get
			{
				return (bool) GetValue(IsWeekendProperty);
			}
			internal set
			{
				SetValue(isWeekendPropertyKey, BoxedBooleans.GetBoxed(value));
			}
		}

		[Bindable(true)]
		[Obfuscation(Feature="rename", Exclude=true)]
		public bool IsToday
		{
			get
			{
				return (bool) GetValue(IsTodayProperty);
			}
			internal set
			{
				SetValue(isTodayPropertyKey, BoxedBooleans.GetBoxed(value));
			}
		}

		[Bindable(true)]
		[Obfuscation(Feature="rename", Exclude=true)]
		public bool IsNoneMonth
		{
			get
			{
				return (bool) GetValue(IsNoneMonthProperty);
			}
			internal set
			{
				SetValue(isNoneMonthPropertyKey, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public event RoutedEventHandler Selected
		{
			add
			{
				AddHandler(SelectedEvent, value);
			}
			remove
			{
				RemoveHandler(SelectedEvent, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public event RoutedEventHandler Unselected
		{
			add
			{
				AddHandler(UnselectedEvent, value);
			}
			remove
			{
				RemoveHandler(UnselectedEvent, value);
			}
		}

		internal CalendarMonth ContainingMonth
		{
			get
			{
				return containingMonth;
			}
			set
			{
				containingMonth = value;
			}
		}

		static CalendarDayButton()
		{
			isNoneMonthPropertyKey = DependencyProperty.RegisterReadOnly("IsNoneMonth", typeof(bool), typeof(CalendarDayButton), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
			IsNoneMonthProperty = isNoneMonthPropertyKey.DependencyProperty;
			isWeekendPropertyKey = DependencyProperty.RegisterReadOnly("IsWeekend", typeof(bool), typeof(CalendarDayButton), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
			IsWeekendProperty = isWeekendPropertyKey.DependencyProperty;
			// IsSelected is the only state registered with a change callback; the other four just
			// store their value.
			isSelectedPropertyKey = DependencyProperty.RegisterReadOnly("IsSelected", typeof(bool), typeof(CalendarDayButton), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue, SelectionChangeWatcher.Instance.OnIsSelectedChanged));
			IsSelectedProperty = isSelectedPropertyKey.DependencyProperty;
			isTodayPropertyKey = DependencyProperty.RegisterReadOnly("IsToday", typeof(bool), typeof(CalendarDayButton), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
			IsTodayProperty = isTodayPropertyKey.DependencyProperty;
			isDisabledPropertyKey = DependencyProperty.RegisterReadOnly("IsDisabled", typeof(bool), typeof(CalendarDayButton), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
			IsDisabledProperty = isDisabledPropertyKey.DependencyProperty;
			// Points the default style key at this type, so the theme style keyed by
			// CalendarDayButton is applied.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarDayButton), new FrameworkPropertyMetadata(typeof(CalendarDayButton)));
			// Both events bubble, so an ancestor such as the calendar can handle them once for
			// every day cell.
			SelectedEvent = EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CalendarDayButton));
			UnselectedEvent = EventManager.RegisterRoutedEvent("Unselected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CalendarDayButton));
		}

		protected override void OnInitialized(EventArgs e)
		{
			// Runs before base.OnInitialized, so it completes before the Initialized event is
			// raised.
			ThemeHelper.EnsureThemeRegistered(this);
			base.OnInitialized(e);
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// A press already handled by an earlier handler is not forwarded to the calendar, but
			// the base method still runs either way.
			if (!e.Handled)
			{
				e.Handled = true;
				HandleMouseClick(MouseButton.Left);
			}
			base.OnMouseLeftButtonDown(e);
		}

		protected virtual void OnSelected(RoutedEventArgs e)
		{
			RaiseRoutedEvent(e);
		}

		protected virtual void OnUnselected(RoutedEventArgs e)
		{
			RaiseRoutedEvent(e);
		}

		private void HandleMouseClick(MouseButton button)
		{
			// Focus() is evaluated first. A button that cannot take focus, such as one that is not
			// focusable or not visible, never forwards the click, even when the month and the
			// calendar are set.
			if (Focus() && ContainingMonth != null && ContainingMonth.OwnerCalendar != null)
			{
				ContainingMonth.OwnerCalendar.HandleDayButtonClick(this, button);
			}
		}

		private void RaiseRoutedEvent(RoutedEventArgs e)
		{
			RaiseEvent(e);
		}

		internal void ApplyDayState(DateTime date, Style style)
		{
			// The date becomes the data context, so the template can bind to this day's DateTime;
			// the local style overrides the default style found by key.
			SetValue(FrameworkElement.DataContextProperty, date);
			SetValue(FrameworkElement.StyleProperty, style);
		}

		internal void ResetAppearance()
		{
			// Clearing the local values lets the style fall back to the themed default and
			// visibility fall back to Visible.
			ClearValue(FrameworkElement.StyleProperty);
			ClearValue(UIElement.VisibilityProperty);
		}

		[Serializable]
		private sealed class SelectionChangeWatcher
		{
			/// <summary>
			/// The watcher holds no state, so one shared instance is enough to supply the callback
			/// used in the static metadata.
			/// </summary>
			public static readonly SelectionChangeWatcher Instance = new SelectionChangeWatcher();

			internal void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				CalendarDayButton button = (CalendarDayButton) d;
				// Events are raised only while the containing month's isSyncSuspended flag is
				// true; with no month, or with the flag false, the change passes silently.
				if (button.ContainingMonth == null || !button.ContainingMonth.isSyncSuspended)
				{
					return;
				}
				// The new value picks the event. For example, false to true raises Selected with
				// this button as its source, and true to false raises Unselected.
				if ((bool) e.NewValue)
				{
					button.OnSelected(new RoutedEventArgs(SelectedEvent, button));
					return;
				}
				button.OnUnselected(new RoutedEventArgs(UnselectedEvent, button));
			}
		}
	}
}
