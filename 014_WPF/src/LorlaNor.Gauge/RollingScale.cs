/*
 * A linear gauge scale that shows only a moving window of its values, ViewPortSize wide around
 * Value. It uses rolling variants of the range bar, tick bars, label bars and item panel. Each
 * part is created on first access and then cached, and the base class reaches them through the
 * overridden properties. Changes to ViewPortSize or Value call CoerceIndicators(false), and the
 * range bar follows them through the two-way bindings it sets up in BindToScale. Only Marker
 * indicators are accepted.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Controls.Internal;
using Panel = System.Windows.Controls.Panel;

namespace LorlaNor.Gauge
{
	[System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
	public class RollingScale : LinearScaleBase, IThemedControl
	{
		private RollingRangeBar rangeBar;
		/// <summary>
		/// Created on first read and reused afterwards, so every caller gets the same bar instance.
		/// </summary>
		internal override LinearRangeBar RangeBar
		{
			get
			{
				RollingRangeBar bar = rangeBar;
				if ((bar == null ? 0 : 1) == 0)
				{
					return rangeBar = (new RollingRangeBar());
				}
				return bar;
			}
		}

		private ItemsControl itemsHost;
		/// <summary>
		/// Window width in value units, 20 by default. Changing it re-runs indicator coercion so
		/// the indicators stay in step with the visible window.
		/// </summary>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly DependencyProperty ViewPortSizeProperty = DependencyProperty.Register("ViewPortSize",
			typeof (double),
			typeof (RollingScale),
			new FrameworkPropertyMetadata((20.0), delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				((RollingScale) d).CoerceIndicators
					(false
						);
			})
		);

		/// <summary>
		/// Reuses the RangeBase Value property as the centre of the window; a change also re-runs
		/// indicator coercion.
		/// </summary>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly DependencyProperty ValueProperty = RangeBase.ValueProperty.AddOwner
			(typeof (RollingScale),
				new FrameworkPropertyMetadata(0.0, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					((RollingScale) d).CoerceIndicators(false);
				})
			);

		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public double ViewPortSize
		{
			get { return (double)GetValue(ViewPortSizeProperty); }
			set { SetValue(ViewPortSizeProperty, value); }
		}

		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// Defaults to true. The setter passes a cached boxed bool rather than boxing the value
		/// again.
		/// </summary>
		[Bindable(true)]
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public bool IncludeOutRangeValues
		{
			get { return (bool)GetValue(IncludeOutRangeValuesProperty); }
			set { SetValue(IncludeOutRangeValuesProperty, BoxedBooleans.GetBoxed(value)); }
		}

		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly DependencyProperty IncludeOutRangeValuesProperty =
			DependencyProperty.Register("IncludeOutRangeValues", typeof
				(bool), typeof(RollingScale),
				new FrameworkPropertyMetadata(BoxedBooleans.TrueValue)
			);

		/// <summary>
		/// Points the default style key at this type so that the theme style for RollingScale is
		/// applied.
		/// </summary>
		static RollingScale()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (RollingScale),
				new FrameworkPropertyMetadata(typeof (RollingScale)));
		}

		/// <summary>
		/// A null value that is set is coerced to RollingRangeBarOptions.Default, and any change
		/// invalidates measure.
		/// </summary>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public static readonly DependencyProperty RangeBarOptionsProperty =
			DependencyProperty.Register("RangeBarOptions", typeof(RollingRangeBarOptions), typeof(LinearScaleBase),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, null,
					delegate(DependencyObject d, object value)
					{
						if ((value == null ? 0 : 1) == 0)
						{
							return RollingRangeBarOptions.Default;
						}
						return value;
					})
			);

		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
		public RollingRangeBarOptions RangeBarOptions
		{
			get { return (RollingRangeBarOptions)GetValue(RangeBarOptionsProperty); }
			set { SetValue(RangeBarOptionsProperty, value); }
		}

		/// <summary>
		/// Configures ItemHost once to lay out its items with a RollingPanel, then caches it so
		/// later reads skip the setup.
		/// </summary>
		internal override ItemsControl ItemsHost
		{
			get
			{
				if ((
						itemsHost != null ? 0 : 1) == 0)
				{
					return itemsHost;
				}
				var host =
					ItemHost;
				var panelTemplate = new ItemsPanelTemplate(
					new FrameworkElementFactory(typeof(RollingPanel)));
				host.ItemsPanel = panelTemplate;
				itemsHost = host;
				return itemsHost;
			}
		}

		private RollingTickBar majorTickBar;

		internal override TickBarBase MajorTickBar
		{
			get
			{
				RollingTickBar bar = majorTickBar;
				if ((
						bar == null ? 0 : 1) == 0)
				{
					return majorTickBar = (new RollingTickBar());
				}
				return bar;
			}
		}

		private RollingTickBar minorTickBar;

		internal override TickBarBase MinorTickBar
		{
			get
			{
				RollingTickBar bar = minorTickBar;
				if ((
						bar == null ? 0 : 1) == 0)
				{
					// Set to show minor ticks; the major bars keep the RollingTickBar default.
					return minorTickBar = (new RollingTickBar
					{
						TicksDisplay = TicksDisplay.Minor
					});
				}
				return bar;
			}
		}

		private RollingTickBar majorLabelBar;

		internal override TickBarBase MajorLabelBar
		{
			get
			{
				RollingTickBar bar = majorLabelBar;
				if ((
						bar == null ? 0 : 1) == 0)
				{
					return majorLabelBar = (new RollingTickBar());
				}
				return bar;
			}
		}

		private RollingTickBar minorLabelBar;

		internal override TickBarBase MinorLabelBar
		{
			get
			{
				RollingTickBar bar = minorLabelBar;
				if ((
						bar == null ? 0 : 1) == 0)
				{
					// The minor label bar is likewise set to minor ticks.
					return minorLabelBar = (new RollingTickBar
					{
						TicksDisplay = TicksDisplay.Minor
					});
				}
				return bar;
			}
		}

		protected override void OnInitialized
			(EventArgs e)
		{
			// Theme resources are registered before the base initialization runs.
			ThemeHelper.EnsureThemeRegistered(this);
			base.OnInitialized(e);
		}

		/// <summary>
		/// Accepts only Marker indicators; msg is empty for a Marker and holds the rejection text
		/// otherwise.
		/// </summary>
		protected override bool ValidateValueIndicator
			(ValueIndicator valueIndicator, out string msg)
		{
			var isMarker =
				valueIndicator is Marker;
			int invalidFlag;
			if (
				(
					isMarker))
			{
				invalidFlag = 0;
			}
			else
			{
				invalidFlag = 1;
			}

			{
				msg =
					invalidFlag != 0 ? "Cannot add this value indicator to the 'RollingScale', only the 'Marker' is accepted." : string.Empty;
				return isMarker;
			}
		}
	}
}
