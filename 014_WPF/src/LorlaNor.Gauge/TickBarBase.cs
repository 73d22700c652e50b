/*
 * Computes the scale values at which a linear gauge draws tick marks and generates
 * TickmarkPresenter containers for its items. The range, interval, display-mode and first/last
 * dependency properties route their changes through the shared ChangeHandlers instance into
 * RebuildTicks. RebuildTicks replaces the Ticks collection with a new one each time rather than
 * editing it in place. UpdateTickKind picks a draw phase from the attached scale's orientation and
 * the reversed flag, and each container created afterwards receives it. BindToScaleAndOptions
 * binds these properties two-way to a scale and an options object, and ClearBindings removes
 * bindings on them.
 */
namespace LorlaNor.Gauge
{
	using Controls.Internal;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;

	[Obfuscation(Feature="rename", Exclude=true, ApplyToMembers=false)]
	public class TickBarBase : ItemsControl
	{
		/// <summary>
		/// Cached draw phase handed to each new TickmarkPresenter; UpdateTickKind compares against
		/// it so ticks are rebuilt only when the phase really changes.
		/// </summary>
		private DrawPhase drawPhase;

		/// <summary>
		/// Internal reversed flag, separate from the IsDirectionReversed dependency property; it
		/// selects the reversed draw phases and changes which major values RebuildTicks keeps.
		/// </summary>
		private bool isReversed;

		private LinearScaleBase linearScale;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty MinimumProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty MaximumProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty MajorIntervalProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty MinorIntervalProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty TicksDisplayProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty OrientationProperty;

		public static readonly DependencyProperty TickTypeProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty IsDirectionReversedProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty ShowFirstProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty ShowLastProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty ShapeStyleProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty LabelStyleProperty;

		[Obfuscation(Feature="rename", Exclude=true)]
		public static readonly DependencyProperty LabelStringFormatProperty;

		internal static readonly DependencyProperty TicksProperty;

		/// <summary>
		/// Read only inside RebuildTicks, and its setter does not rebuild, so a new value takes
		/// effect on the next rebuild.
		/// </summary>
		private bool minorTicksOnly;

		[Obfuscation(Feature="rename", Exclude=true)]
		public double Minimum
		{
			get
			{
				return (double)this.GetValue(TickBarBase.MinimumProperty);
			}
			set
			{
				this.SetValue(TickBarBase.MinimumProperty, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public double Maximum
		{
			get
			{
				return (double)this.GetValue(TickBarBase.MaximumProperty);
			}
			set
			{
				this.SetValue(TickBarBase.MaximumProperty, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public double MajorInterval
		{
			get
			{
				return (double)this.GetValue(TickBarBase.MajorIntervalProperty);
			}
			set
			{
				this.SetValue(TickBarBase.MajorIntervalProperty, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public double MinorInterval
		{
			get
			{
				return (double)this.GetValue(TickBarBase.MinorIntervalProperty);
			}
			set
			{
				this.SetValue(TickBarBase.MinorIntervalProperty, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public TicksDisplay TicksDisplay
		{
			get
			{
				return (TicksDisplay)this.GetValue(TickBarBase.TicksDisplayProperty);
			}
			set
			{
				this.SetValue(TickBarBase.TicksDisplayProperty, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public Orientation Orientation
		{
			get
			{
				return (Orientation)this.GetValue(TickBarBase.OrientationProperty);
			}
			set
			{
				this.SetValue(TickBarBase.OrientationProperty, value);
			}
		}

		public TickmarkType TickType
		{
			get
			{
				return (TickmarkType)this.GetValue(TickBarBase.TickTypeProperty);
			}
			set
			{
				this.SetValue(TickBarBase.TickTypeProperty, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public bool IsDirectionReversed
		{
			get
			{
				return (bool)this.GetValue(TickBarBase.IsDirectionReversedProperty);
			}
			set
			{
				this.SetValue(TickBarBase.IsDirectionReversedProperty, BoxedBooleans.GetBoxed(value));
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public bool ShowFirst
		{
			get
			{
				return (bool)this.GetValue(TickBarBase.ShowFirstProperty);
			}
			set
			{
				this.SetValue(TickBarBase.ShowFirstProperty, BoxedBooleans.GetBoxed(value));
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public bool ShowLast
		{
			get
			{
				return (bool)this.GetValue(TickBarBase.ShowLastProperty);
			}
			set
			{
				this.SetValue(TickBarBase.ShowLastProperty, BoxedBooleans.GetBoxed(value));
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public System.Windows.Style ShapeStyle
		{
			get
			{
				return (System.Windows.Style)this.GetValue(TickBarBase.ShapeStyleProperty);
			}
			set
			{
				this.SetValue(TickBarBase.ShapeStyleProperty, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public System.Windows.Style LabelStyle
		{
			get
			{
				return (System.Windows.Style)this.GetValue(TickBarBase.LabelStyleProperty);
			}
			set
			{
				this.SetValue(TickBarBase.LabelStyleProperty, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		public string LabelStringFormat
		{
			get
			{
				return (string)this.GetValue(TickBarBase.LabelStringFormatProperty);
			}
			set
			{
				this.SetValue(TickBarBase.LabelStringFormatProperty, value);
			}
		}

		/// <summary>
		/// Minimum, Maximum, Orientation and IsDirectionReversed reuse existing properties through
		/// AddOwner with this type's own defaults. With the defaults (range 0 to 10, major 10,
		/// minor 2) the majors are 0 and 10 and the minors 2, 4, 6, 8. Orientation and
		/// IsDirectionReversed only invalidate measure and have no rebuild callback.
		/// </summary>
		static TickBarBase()
		{
			TickBarBase.MinimumProperty = RangeBase.MinimumProperty.AddOwner(typeof(TickBarBase), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(TickBarBase.ChangeHandlers.Instance.OnMinimumChanged)));
			TickBarBase.MaximumProperty = RangeBase.MaximumProperty.AddOwner(typeof(TickBarBase), new FrameworkPropertyMetadata(10.0, new PropertyChangedCallback(TickBarBase.ChangeHandlers.Instance.OnMaximumChanged)));
			TickBarBase.MajorIntervalProperty = DependencyProperty.Register("MajorIntervalProperty", typeof(double), typeof(TickBarBase), new FrameworkPropertyMetadata(10.0, new PropertyChangedCallback(TickBarBase.ChangeHandlers.Instance.OnMajorIntervalChanged)));
			TickBarBase.MinorIntervalProperty = DependencyProperty.Register("MinorIntervalProperty", typeof(double), typeof(TickBarBase), new FrameworkPropertyMetadata(2.0, new PropertyChangedCallback(TickBarBase.ChangeHandlers.Instance.OnMinorIntervalChanged)));
			TickBarBase.TicksDisplayProperty = DependencyProperty.Register("TicksDisplay", typeof(TicksDisplay), typeof(TickBarBase), new FrameworkPropertyMetadata(TicksDisplay.Major, new PropertyChangedCallback(TickBarBase.ChangeHandlers.Instance.OnTicksDisplayChanged)));
			TickBarBase.OrientationProperty = SliderBase.OrientationProperty.AddOwner(typeof(TickBarBase), new FrameworkPropertyMetadata(System.Windows.Controls.Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));
			TickBarBase.TickTypeProperty = DependencyProperty.Register("TickType", typeof(TickmarkType), typeof(TickBarBase), new FrameworkPropertyMetadata(TickmarkType.Rectangle, new PropertyChangedCallback(TickBarBase.ChangeHandlers.Instance.OnTickTypeChanged)));
			TickBarBase.IsDirectionReversedProperty = SliderBase.IsDirectionReversedProperty.AddOwner(typeof(TickBarBase), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue, FrameworkPropertyMetadataOptions.AffectsMeasure));
			TickBarBase.ShowFirstProperty = DependencyProperty.Register("ShowFirst", typeof(bool), typeof(TickBarBase), new FrameworkPropertyMetadata(BoxedBooleans.TrueValue, new PropertyChangedCallback(TickBarBase.ChangeHandlers.Instance.OnShowFirstChanged)));
			TickBarBase.ShowLastProperty = DependencyProperty.Register("ShowLast", typeof(bool), typeof(TickBarBase), new FrameworkPropertyMetadata(BoxedBooleans.TrueValue, new PropertyChangedCallback(TickBarBase.ChangeHandlers.Instance.OnShowLastChanged)));
			TickBarBase.ShapeStyleProperty = DependencyProperty.Register("ShapeStyle", typeof(System.Windows.Style), typeof(TickBarBase), new FrameworkPropertyMetadata(null));
			TickBarBase.LabelStyleProperty = DependencyProperty.Register("LabelStyle", typeof(System.Windows.Style), typeof(TickBarBase), new FrameworkPropertyMetadata(null));
			TickBarBase.LabelStringFormatProperty = DependencyProperty.Register("LabelStringFormat", typeof(string), typeof(TickBarBase), new FrameworkPropertyMetadata(null));
			TickBarBase.TicksProperty = DependencyProperty.Register("Ticks", typeof(ObservableCollection<double>), typeof(TickBarBase), new FrameworkPropertyMetadata(null));
		}

		public TickBarBase()
		{
			// Gives every instance its own collection so Ticks is not null before the first
			// rebuild.
			this.Ticks = new ObservableCollection<double>();
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		internal ObservableCollection<double> Ticks
		{
			get
			{
				return (ObservableCollection<double>)this.GetValue(TickBarBase.TicksProperty);
			}
			set
			{
				this.SetValue(TickBarBase.TicksProperty, value);
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		internal bool IsReversed
		{
			get
			{
				return this.isReversed;
			}
			// Recomputes the draw phase only on an actual change, which in turn rebuilds only if
			// the phase differs.
			set
			{
				if (this.isReversed != value)
				{
					this.isReversed = value;
					this.UpdateTickKind();
				}
			}
		}

		[Obfuscation(Feature="rename", Exclude=true)]
		internal bool MinorTicksOnly
		{
			get
			{
				return this.minorTicksOnly;
			}
			set
			{
				this.minorTicksOnly = value;
			}
		}

		internal LinearScaleBase Scale
		{
			get
			{
				return this.linearScale;
			}
			// Attaching or replacing the scale recomputes the draw phase, because the phase
			// depends on the scale's orientation.
			set
			{
				if (this.linearScale != value)
				{
					this.linearScale = value;
					this.UpdateTickKind();
				}
			}
		}

		/// <summary>
		/// Without a scale the phase falls back to Horizontal. The orientation comes from the
		/// scale, not from this control's Orientation property. Example: a vertical scale with
		/// isReversed true gives VerticalReversed.
		/// </summary>
		internal void UpdateTickKind()
		{
			DrawPhase phase = DrawPhase.Horizontal;
			if (this.linearScale != null)
			{
				if (this.linearScale.Orientation == System.Windows.Controls.Orientation.Horizontal)
				{
					phase = (this.isReversed ? DrawPhase.HorizontalReversed : DrawPhase.Horizontal);
				}
				else
				{
					phase = (this.isReversed ? DrawPhase.VerticalReversed : DrawPhase.Vertical);
				}
			}
			if (this.drawPhase != phase)
			{
				this.drawPhase = phase;
				this.RebuildTicks();
			}
		}

		/// <summary>
		/// Builds the major values first, then, unless TicksDisplay is None, a combined list of
		/// minor values. Whichever list results becomes a fresh Ticks collection.
		/// </summary>
		internal void RebuildTicks()
		{
			List<double> nums = new List<double>();
			// A zero major interval would keep the while loop below from ever advancing, so the
			// bar is emptied instead.
			if (DoubleComparer.IsZero(this.MajorInterval))
			{
				this.Ticks = new ObservableCollection<double>();
				return;
			}
			// When ShowFirst is false the first tick starts one interval past Minimum. Example:
			// range 0 to 10, major 3 gives 0, 3, 6, 9; without ShowFirst it gives 3, 6, 9.
			double minimum = (this.ShowFirst ? this.Minimum : this.Minimum + this.MajorInterval);
			while (minimum < this.Maximum)
			{
				nums.Add(minimum);
				minimum += this.MajorInterval;
			}
			// Maximum is appended whether or not it falls on an interval step. The loop above uses
			// a strict less-than, so Maximum is never added twice. Example: range 0 to 10, major 3
			// ends with 9, 10.
			if (this.ShowLast)
			{
				nums.Add(this.Maximum);
			}
			// RollingTickBar can ask for extra ticks beyond the range on both sides, reaching half
			// its viewport plus 10.
			RollingTickBar rollingTickBar = this as RollingTickBar;
			// Stays 0 for other bars, so no out-of-range values are produced for them.
			double viewPortSize = 0;
			if (rollingTickBar != null)
			{
				if (rollingTickBar.IncludeOutRangeValues)
				{
					viewPortSize = rollingTickBar.ViewPortSize / 2 + 10;
					// Walks downward and inserts at the front, so the list stays ascending.
					// Example: ViewPortSize 20, Minimum 0, major 5 gives a limit of 20, and -5,
					// -10, -15 end up ordered -15, -10, -5 ahead of 0.
					for (double i = this.Minimum - this.MajorInterval; i > this.Minimum - viewPortSize; i -= this.MajorInterval)
					{
						nums.Insert(0, i);
					}
					for (double j = this.Maximum + this.MajorInterval; j < this.Maximum + viewPortSize; j += this.MajorInterval)
					{
						nums.Add(j);
					}
				}
			}
			// With TicksDisplay None only the major list is published, at the end of the method.
			if (this.TicksDisplay != TicksDisplay.None)
			{
				// A zero minor interval would stall the minor loop, so all ticks, majors included,
				// are cleared.
				if (DoubleComparer.IsZero(this.MinorInterval))
				{
					this.Ticks = new ObservableCollection<double>();
					return;
				}
				LinearScaleBase linearScaleBase = this.Scale;
				List<double> nums1 = null;
				// Decides whether major values are published alongside the minors. Reversed bars
				// keep them only when the scale hides major ticks. Minor-only bars keep them only
				// when the scale shows minor ticks but hides major labels. All other bars start
				// empty.
				if (linearScaleBase != null)
				{
					if (this.IsReversed)
					{
						nums1 = (linearScaleBase.ShowMajorTicks ? new List<double>() : nums);
					}
					else if (this.MinorTicksOnly)
					{
						if (linearScaleBase.ShowMinorTicks && !linearScaleBase.ShowMajorLabels)
						{
							// This aliases the major list itself, so minors added below are
							// appended to the same list that the membership checks search.
							nums1 = nums;
						}
						else
						{
							nums1 = new List<double>();
						}
					}
					else
					{
						nums1 = new List<double>();
					}
				}
				// With no scale attached, the start list is empty and only minors are published.
				nums1 = (nums1 ?? new List<double>());
				// Steps from Minimum by the minor interval and skips any value close to a major
				// one. Example: range 0 to 10, minor 2, majors 0 and 10: 0 is skipped and 2, 4, 6,
				// 8 are added, while 10 is never reached because of the strict less-than. The
				// search is linear over the major list for every step.
				for (double k = this.Minimum; k < this.Maximum; k += this.MinorInterval)
				{
					bool flag1 = false;
					int num = 0;
					while (num < nums.Count)
					{
						double item = nums[num];
						if (DoubleUtil2.AreClose(k, item))
						{
							flag1 = true;
							break;
						}
						else
						{
							num++;
						}
					}
					if (!flag1)
					{
						nums1.Add(k);
					}
				}
				// Extends the minors past the range using the same limit and the same exclusion as
				// the out-of-range majors.
				if (rollingTickBar != null)
				{
					if (rollingTickBar.IncludeOutRangeValues)
					{
						for (double l = this.Minimum - this.MinorInterval; l > this.Minimum - viewPortSize; l -= this.MinorInterval)
						{
							bool flag2 = false;
							int num1 = 0;
							while (num1 < nums.Count)
							{
								double item1 = nums[num1];
								if (DoubleUtil2.AreClose(l, item1))
								{
									flag2 = true;
									break;
								}
								else
								{
									num1++;
								}
							}
							if (!flag2)
							{
								// Inserting at the front while stepping downward keeps the minor
								// list ascending, as with the majors.
								nums1.Insert(0, l);
							}
						}
						for (double m = this.Maximum + this.MinorInterval; m < this.Maximum + viewPortSize; m += this.MinorInterval)
						{
							bool flag3 = false;
							int num2 = 0;
							while (num2 < nums.Count)
							{
								double item2 = nums[num2];
								if (DoubleUtil2.AreClose(m, item2))
								{
									flag3 = true;
									break;
								}
								else
								{
									num2++;
								}
							}
							if (!flag3)
							{
								nums1.Add(m);
							}
						}
					}
				}
				// Wraps the final list in a new collection, so any binding to Ticks sees a
				// replaced collection rather than item-level changes.
				this.Ticks = new ObservableCollection<double>(nums1);
				return;
			}
			this.Ticks = new ObservableCollection<double>(nums);
		}

		/// <summary>
		/// The presenter receives the draw phase current at creation, and TickType is copied once
		/// rather than bound.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new TickmarkPresenter(this.drawPhase)
			{
				Tickmark = this.TickType
			};
		}

		/// <summary>
		/// Items that already are presenters are shown as they are; tick values get a container
		/// generated for them.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is TickmarkPresenter;
		}

		/// <summary>
		/// Binds the bar's shape style, label style and label format to each presenter, so later
		/// changes on the bar reach presenters that already exist.
		/// </summary>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			TickmarkPresenter presenter = element as TickmarkPresenter;
			if (presenter != null)
			{
				BindingHelper.BindTwoWay(this, TickBarBase.ShapeStyleProperty, presenter, TickmarkPresenter.ShapeStyleProperty);
				BindingHelper.BindTwoWay(this, TickBarBase.LabelStyleProperty, presenter, TickmarkPresenter.LabelStyleProperty);
				BindingHelper.BindTwoWay(this, TickBarBase.LabelStringFormatProperty, presenter, TickmarkPresenter.LabelStringFormatProperty);
			}
		}

		/// <summary>
		/// Virtual so derived bars can clear their own extra bindings. Clearing leaves each
		/// property at its local or default value.
		/// </summary>
		internal virtual void ClearBindings()
		{
			BindingOperations.ClearBinding(this, TickBarBase.MinimumProperty);
			BindingOperations.ClearBinding(this, TickBarBase.MaximumProperty);
			BindingOperations.ClearBinding(this, TickBarBase.MajorIntervalProperty);
			BindingOperations.ClearBinding(this, TickBarBase.MinorIntervalProperty);
			BindingOperations.ClearBinding(this, TickBarBase.OrientationProperty);
			BindingOperations.ClearBinding(this, TickBarBase.IsDirectionReversedProperty);
			BindingOperations.ClearBinding(this, ItemsControl.ItemTemplateProperty);
			BindingOperations.ClearBinding(this, ItemsControl.ItemTemplateSelectorProperty);
			BindingOperations.ClearBinding(this, TickBarBase.ShapeStyleProperty);
			BindingOperations.ClearBinding(this, TickBarBase.LabelStyleProperty);
			BindingOperations.ClearBinding(this, TickBarBase.LabelStringFormatProperty);
			BindingOperations.ClearBinding(this, Control.VerticalContentAlignmentProperty);
			BindingOperations.ClearBinding(this, Control.HorizontalContentAlignmentProperty);
		}

		/// <summary>
		/// The option type checks are independent, so an options object matching several types
		/// receives every matching binding. Options.StyleProperty feeds ShapeStyle for tick options
		/// and LabelStyle for label options.
		/// </summary>
		internal virtual void BindToScaleAndOptions(LinearScaleBase scale, LorlaNor.Gauge.Options options)
		{
			BindingHelper.BindTwoWay(scale, ScaleBase.MinimumProperty, this, TickBarBase.MinimumProperty);
			BindingHelper.BindTwoWay(scale, ScaleBase.MaximumProperty, this, TickBarBase.MaximumProperty);
			BindingHelper.BindTwoWay(scale, ScaleBase.MajorIntervalProperty, this, TickBarBase.MajorIntervalProperty);
			BindingHelper.BindTwoWay(scale, ScaleBase.MinorIntervalProperty, this, TickBarBase.MinorIntervalProperty);
			BindingHelper.BindTwoWay(scale, LinearScaleBase.OrientationProperty, this, TickBarBase.OrientationProperty);
			BindingHelper.BindTwoWay(scale, ScaleBase.IsDirectionReversedProperty, this, TickBarBase.IsDirectionReversedProperty);
			BindingHelper.BindTwoWay(options, LorlaNor.Gauge.Options.TemplateProperty, this, ItemsControl.ItemTemplateProperty);
			BindingHelper.BindTwoWay(options, LorlaNor.Gauge.Options.TemplateSelectorProperty, this, ItemsControl.ItemTemplateSelectorProperty);
			if (options is LinearOptions)
			{
				BindingHelper.BindTwoWay(options, LinearOptions.VerticalAlignmentProperty, this, Control.VerticalContentAlignmentProperty);
				BindingHelper.BindTwoWay(options, LinearOptions.HorizontalAlignmentProperty, this, Control.HorizontalContentAlignmentProperty);
			}
			if (options is LinearTickOptions)
			{
				BindingHelper.BindTwoWay(options, LinearTickOptions.TypeProperty, this, TickBarBase.TickTypeProperty);
				BindingHelper.BindTwoWay(options, LorlaNor.Gauge.Options.StyleProperty, this, TickBarBase.ShapeStyleProperty);
			}
			if (options is LinearLabelOptions)
			{
				BindingHelper.BindTwoWay(options, LorlaNor.Gauge.Options.StyleProperty, this, TickBarBase.LabelStyleProperty);
				BindingHelper.BindTwoWay(options, LinearLabelOptions.StringFormatProperty, this, TickBarBase.LabelStringFormatProperty);
			}
		}

		/// <summary>
		/// Stateless holder of the property-changed callbacks; the static constructor creates the
		/// single Instance that the metadata in TickBarBase's static constructor refers to.
		/// </summary>
		[Serializable]
		private sealed class ChangeHandlers
		{
			public static readonly TickBarBase.ChangeHandlers Instance;

			static ChangeHandlers()
			{
				TickBarBase.ChangeHandlers.Instance = new TickBarBase.ChangeHandlers();
			}

			public ChangeHandlers()
			{
			}

			/// <summary>
			/// Re-coerces Maximum, then Minimum, so both values are re-evaluated before
			/// RebuildTicks reads them.
			/// </summary>
			internal void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				TickBarBase tickBarBase = d as TickBarBase;
				if (tickBarBase != null)
				{
					tickBarBase.CoerceValue(TickBarBase.MaximumProperty);
					tickBarBase.CoerceValue(TickBarBase.MinimumProperty);
					tickBarBase.RebuildTicks();
				}
			}

			internal void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				TickBarBase tickBarBase = d as TickBarBase;
				if (tickBarBase != null)
				{
					tickBarBase.RebuildTicks();
				}
			}

			internal void OnMajorIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				TickBarBase tickBarBase = d as TickBarBase;
				if (tickBarBase != null)
				{
					tickBarBase.RebuildTicks();
				}
			}

			internal void OnMinorIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				TickBarBase tickBarBase = d as TickBarBase;
				if (tickBarBase != null)
				{
					tickBarBase.RebuildTicks();
				}
			}

			internal void OnTicksDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				TickBarBase tickBarBase = d as TickBarBase;
				if (tickBarBase != null)
				{
					tickBarBase.RebuildTicks();
				}
			}

			/// <summary>
			/// Casts directly instead of type-testing; the callback is registered only on
			/// TickBarBase's own TickType property.
			/// </summary>
			internal void OnTickTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				((TickBarBase)d).RebuildTicks();
			}

			internal void OnShowFirstChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				TickBarBase tickBarBase = d as TickBarBase;
				if (tickBarBase != null)
				{
					tickBarBase.RebuildTicks();
				}
			}

			internal void OnShowLastChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				TickBarBase tickBarBase = d as TickBarBase;
				if (tickBarBase != null)
				{
					tickBarBase.RebuildTicks();
				}
			}
		}
	}
}
