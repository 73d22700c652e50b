/*
 * Lays out two child views along one axis with a draggable splitter between them. Both
 * MeasureOverride and ArrangeOverride go through LayoutViews. ReplaceView wraps each view in a
 * Border. The splitter is a TemplatePresenter that is created on first use, and OnPartsChanged
 * wires its named template parts (view, swap, orientation and collapse buttons) to click handlers.
 * A DragTracker drives dragging: OnDragStarting shows a popup indicator, UpdateDragIndicator moves
 * it, and FinishDrag writes SplitterPosition or changes CollapseState. Pixel lengths recorded
 * during arrange are reused by later layouts until ResetCachedLengths clears them. Coercion links
 * SplitterMode, CollapseState and SwapView.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Controls.Internal;
using Reflection = System.Reflection;

namespace LorlaNor;

/// <summary>
/// Separates the UI into two parts of the same level with a drag separator between them.
/// 
/// 1. In terms of appearance, the separator width and background color can be customized. 
///    And the separator can use a DataTemplate instead of a single rectangle
/// 2. In terms of function, the SplitView control allows to collapse on left/right or top/bottom.
/// </summary>
[Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, Feature = "rename")]
[StyleTypedProperty(Property = "View1BorderStyle", StyleTargetType = typeof(Border))]
[StyleTypedProperty(Property = "View2BorderStyle", StyleTargetType = typeof(Border))]
[StyleTypedProperty(Property = "SplitterBorderStyle", StyleTargetType = typeof(Border))]
public class SplitView : FrameworkElement, IThemedControl
{
    /// <summary>
    /// Event: occurs when the active view is changed.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static RoutedEvent ActiveViewChangedEvent = 
        EventManager.RegisterRoutedEvent("ActiveViewChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SplitView));

    /// <summary>
    /// Event: occurs when the splitter position is changed.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static RoutedEvent SplitterPositionChangedEvent =
        EventManager.RegisterRoutedEvent("SplitterPositionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SplitView));

    /// <summary>
    /// Event: occurs when the orientation is changed.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static RoutedEvent OrientationChangedEvent =
        EventManager.RegisterRoutedEvent("OrientationChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SplitView));

    /// <summary>
    /// Registers every dependency property. Several coerce callbacks read other properties:
    /// SwapView reads CollapseState, and CollapseState reads SplitterMode. Because of that, the
    /// change callbacks of CollapseState and SplitterMode re-coerce the property that depends on
    /// them. Default values such as the two pack images and EmptyStyle are created once here, and
    /// all instances share them.
    /// </summary>
    static SplitView()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitView), new FrameworkPropertyMetadata(typeof(SplitView)));

        // A change of View1 calls ReplaceView with isView1 true, which swaps the wrapping Border
        // and re-coerces CollapseState; View2 below does the same with false.
        View1Property = DependencyProperty.Register("View1", typeof(UIElement), typeof(SplitView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure,
                (d, e) => ((SplitView)d).ReplaceView((UIElement)e.OldValue, (UIElement)e.NewValue, true)));

        View2Property = DependencyProperty.Register("View2", typeof(UIElement), typeof(SplitView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure,
                (d, e) => ((SplitView)d).ReplaceView((UIElement)e.OldValue, (UIElement)e.NewValue, false)));

        View1BorderStyleProperty = DependencyProperty.Register("View1BorderStyle", typeof(Style), typeof(SplitView));
        View2BorderStyleProperty = DependencyProperty.Register("View2BorderStyle", typeof(Style), typeof(SplitView));

        // Minimum widths are not read by LayoutViews. Only GetDragRange uses them to limit a drag.
        // Changing them still clears the cached pixel lengths, so the next layout recomputes the
        // split.
        View1MinWidthProperty = DependencyProperty.Register("View1MinWidth", typeof(double), typeof(SplitView),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure, ResetCachedLengths));

        // CoerceViewWidth turns Auto into 1*, so LayoutViews only ever sees Star or Pixel values.
        // With the defaults of 1* on both sides, the automatic split starts in the middle.
        View1WidthProperty = DependencyProperty.Register("View1Width", typeof(GridLength), typeof(SplitView),
            new FrameworkPropertyMetadata(new GridLength(1d, GridUnitType.Star),
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                ResetCachedLengths, CoerceViewWidth));

        View2MinWidthProperty = DependencyProperty.Register("View2MinWidth", typeof(double), typeof(SplitView),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure, ResetCachedLengths));

        View2WidthProperty = DependencyProperty.Register("View2Width", typeof(GridLength), typeof(SplitView),
            new FrameworkPropertyMetadata(new GridLength(1d, GridUnitType.Star),
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                ResetCachedLengths, CoerceViewWidth));

        View1IconProperty = DependencyProperty.Register("View1Icon", typeof(ImageSource), typeof(SplitView),
            new FrameworkPropertyMetadata(ImageHelper.LoadPackImage("SplitView/Document1.png"), FrameworkPropertyMetadataOptions.AffectsMeasure));

        // The coerce callback turns null into an empty string, so View1Title never returns null;
        // View2Title below does the same.
        View1TitleProperty = DependencyProperty.Register("View1Title", typeof(string), typeof(SplitView),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, null,
                (d, value) => value ?? string.Empty));

        View1TabButtonTemplateProperty = DependencyProperty.Register("View1TabButtonTemplate", typeof(DataTemplate), typeof(SplitView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        View2IconProperty = DependencyProperty.Register("View2Icon", typeof(ImageSource), typeof(SplitView),
            new FrameworkPropertyMetadata(ImageHelper.LoadPackImage("SplitView/Document2.png"), FrameworkPropertyMetadataOptions.AffectsMeasure));

        View2TitleProperty = DependencyProperty.Register("View2Title", typeof(string), typeof(SplitView),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, null,
                (d, value) => value ?? string.Empty));

        View2TabButtonTemplateProperty = DependencyProperty.Register("View2TabButtonTemplate", typeof(DataTemplate), typeof(SplitView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        // While CollapseState is anything but Middle, SwapView is coerced to false. WPF keeps the
        // base value, and CollapseState's change callback re-coerces SwapView. So a true value set
        // earlier comes back once the control returns to Middle.
        SwapViewProperty = DependencyProperty.Register("SwapView", typeof(bool), typeof(SplitView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, null,
                (d, value) => ((SplitView)d).CollapseState != SplitterCollapseState.Middle ? false : value));

        // Basic mode forces CollapseState to Middle, so a mode change re-coerces it. Switching to
        // Advanced lets a previously requested collapse state take effect. Cached lengths are
        // cleared as well.
        SplitterModeProperty = DependencyProperty.Register("SplitterMode", typeof(SplitterMode), typeof(SplitView),
            new FrameworkPropertyMetadata(SplitterMode.Basic, FrameworkPropertyMetadataOptions.AffectsMeasure,
                (d, e) =>
                {
                    ((SplitView)d).CoerceValue(CollapseStateProperty);
                    ResetCachedLengths(d, e);
                }));

        // NaN means automatic. LayoutViews lets cached lengths override an explicit position, so
        // clearing them here is what makes a newly set position take effect on the next layout.
        // The change then raises SplitterPositionChanged.
        SplitterPositionProperty = DependencyProperty.Register("SplitterPosition", typeof(double), typeof(SplitView),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure,
                (d, e) =>
                {
                    ResetCachedLengths(d, e);
                    ((SplitView)d).RaiseEvent(new RoutedEventArgs(SplitterPositionChangedEvent));
                }));

        // The default is the shared, sealed empty Style from EmptyStyle.
        SplitterBorderStyleProperty = DependencyProperty.Register("SplitterBorderStyle", typeof(Style), typeof(SplitView),
            new FrameworkPropertyMetadata(EmptyStyle));

        SplitterBackgroundProperty = DependencyProperty.Register("SplitterBackground", typeof(Brush), typeof(SplitView),
            new FrameworkPropertyMetadata(Brushes.Transparent));

        // A new template rebuilds the splitter presenter's content and re-creates the drag tracker
        // through ApplySplitterTemplate.
        SplitterTemplateProperty = DependencyProperty.Register("SplitterTemplate", typeof(DataTemplate), typeof(SplitView),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSplitterTemplateChanged)));

        // Default thickness is 5 px. GetSplitterSize also uses it as the smallest extent the
        // splitter takes along the split axis.
        SplitterWidthProperty = DependencyProperty.Register("SplitterWidth", typeof(double), typeof(SplitView),
            new FrameworkPropertyMetadata(5d, FrameworkPropertyMetadataOptions.AffectsMeasure));

        DragIndicatorTemplateProperty = DependencyProperty.Register("DragIndicatorTemplate", typeof(DataTemplate), typeof(SplitView),
            new FrameworkPropertyMetadata());

        // An orientation change only triggers a new measure and raises OrientationChanged; there
        // is no coercion.
        OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(SplitView),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure,
                (d, e) => ((SplitView)d).RaiseEvent(new RoutedEventArgs(OrientationChangedEvent))));

        // The coerce callback maps any value other than View1 or View2, for example None, to
        // View1. Every change raises ActiveViewChanged.
        ActiveViewProperty = DependencyProperty.Register("ActiveView", typeof(SplitViewChildView), typeof(SplitView),
            new FrameworkPropertyMetadata(SplitViewChildView.View1, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                (d, e) => ((SplitView)d).RaiseEvent(new RoutedEventArgs(ActiveViewChangedEvent)),
                (d, value) =>
                {
                    SplitViewChildView view = (SplitViewChildView)value;
                    if (view != SplitViewChildView.View1 && view != SplitViewChildView.View2)
                    {
                        view = SplitViewChildView.View1;
                    }

                    return view;
                }));

        // Defaults to None. In that case TryGetCachedPosition splits proportionally instead of
        // keeping one view's pixel length fixed.
        DocumentViewProperty = DependencyProperty.Register("DocumentView", typeof(SplitViewChildView), typeof(SplitView),
            new FrameworkPropertyMetadata(SplitViewChildView.None, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        // While collapsed, LayoutViews sets the hidden view to Collapsed. So every change of state
        // first makes both hosted views visible again, then re-coerces SwapView. The coerce
        // callback pins the value to Middle in Basic mode.
        CollapseStateProperty = DependencyProperty.Register("CollapseState", typeof(SplitterCollapseState), typeof(SplitView),
            new FrameworkPropertyMetadata(SplitterCollapseState.Middle, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                (d, e) =>
                {
                    SplitView view = (SplitView)d;
                    if (view.View1 != null)
                    {
                        view.View1.Visibility = Visibility.Visible;
                    }

                    if (view.View2 != null)
                    {
                        view.View2.Visibility = Visibility.Visible;
                    }

                    // SwapView depends on CollapseState, so this re-coercion restores or
                    // suppresses swapping for the new state.
                    view.CoerceValue(SwapViewProperty);
                },
                (d, value) => ((SplitView)d).SplitterMode == SplitterMode.Basic ? SplitterCollapseState.Middle : value));
    }

    /// <summary>
    /// Backing field assigned in the static constructor; each public property below reads and
    /// writes through its matching field in the same way.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View1Property;

    /// <summary>
    /// View1, the UIElement for the 1st child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public UIElement View1
    {
        get
        {
            return (UIElement)GetValue(View1Property);
        }
        set
        {
            SetValue(View1Property, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View2Property;

    /// <summary>
    /// View2, the UIElement for the 2nd child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public UIElement View2
    {
        get
        {
            return (UIElement)GetValue(View2Property);
        }
        set
        {
            SetValue(View2Property, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View1BorderStyleProperty;

    /// <summary>
    /// View1BorderStyle, the border style for the 1st child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public Style View1BorderStyle
    {
        get
        {
            return (Style)GetValue(View1BorderStyleProperty);
        }
        set
        {
            SetValue(View1BorderStyleProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View2BorderStyleProperty;

    /// <summary>
    /// View2BorderStyle, the border style for the 2nd child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public Style View2BorderStyle
    {
        get
        {
            return (Style)GetValue(View2BorderStyleProperty);
        }
        set
        {
            SetValue(View2BorderStyleProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View1MinWidthProperty;

    /// <summary>
    /// View1MinWidth, the minimum width of the 1st child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public double View1MinWidth
    {
        get
        {
            return (double)GetValue(View1MinWidthProperty);
        }
        set
        {
            SetValue(View1MinWidthProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View1WidthProperty;

    /// <summary>
    /// View1Width, the width of the 1st child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public GridLength View1Width
    {
        get
        {
            return (GridLength)GetValue(View1WidthProperty);
        }
        set
        {
            SetValue(View1WidthProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View1IconProperty;

    /// <summary>
    /// View1Icon, the icon of the 1st child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public ImageSource View1Icon
    {
        get
        {
            return (ImageSource)GetValue(View1IconProperty);
        }
        set
        {
            SetValue(View1IconProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View1TitleProperty;

    /// <summary>
    /// View1Title, the title text of the 1st child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public string View1Title
    {
        get
        {
            return (string)GetValue(View1TitleProperty);
        }
        set
        {
            SetValue(View1TitleProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View1TabButtonTemplateProperty;

    /// <summary>
    /// View1TabButtonTemplate, the title button template for the 1st child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public DataTemplate View1TabButtonTemplate
    {
        get
        {
            return (DataTemplate)GetValue(View1TabButtonTemplateProperty);
        }
        set
        {
            SetValue(View1TabButtonTemplateProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View2MinWidthProperty;

    /// <summary>
    /// View2MinWidth, the minimum width of the 2nd child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public double View2MinWidth
    {
        get
        {
            return (double)GetValue(View2MinWidthProperty);
        }
        set
        {
            SetValue(View2MinWidthProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View2WidthProperty;

    /// <summary>
    /// View2Width, the width of the 2nd child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public GridLength View2Width
    {
        get
        {
            return (GridLength)GetValue(View2WidthProperty);
        }
        set
        {
            SetValue(View2WidthProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View2IconProperty;

    /// <summary>
    /// View2Icon, the icon of the 2nd child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public ImageSource View2Icon
    {
        get
        {
            return (ImageSource)GetValue(View2IconProperty);
        }
        set
        {
            SetValue(View2IconProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View2TitleProperty;

    /// <summary>
    /// View2Title, the title text of the 2nd child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public string View2Title
    {
        get
        {
            return (string)GetValue(View2TitleProperty);
        }
        set
        {
            SetValue(View2TitleProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty View2TabButtonTemplateProperty;

    /// <summary>
    /// View2TabButtonTemplate, the title button template for the 2nd child view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public DataTemplate View2TabButtonTemplate
    {
        get
        {
            return (DataTemplate)GetValue(View2TabButtonTemplateProperty);
        }
        set
        {
            SetValue(View2TabButtonTemplateProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty SwapViewProperty;

    /// <summary>
    /// Gets or sets whether to swap 2 child views.
    /// 
    /// Normally, the 1st child view is on the left or top of the 2nd child view.
    /// If the SwapView is set to true, the 1st child view is on the bottom or right of the 2nd child view.
    /// 
    /// Both data bindable property and styleable property.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public bool SwapView
    {
        get
        {
            return (bool)GetValue(SwapViewProperty);
        }
        set
        {
            SetValue(SwapViewProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty SplitterModeProperty;

    /// <summary>
    /// Gets or sets the behavior mode of splitter.
    /// 
    /// Both data bindable property and styleable property.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public SplitterMode SplitterMode
    {
        get
        {
            return (SplitterMode)GetValue(SplitterModeProperty);
        }
        set
        {
            SetValue(SplitterModeProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty SplitterPositionProperty;

    /// <summary>
    /// Split position. Both data bindable property and styleable property.
    /// This is a pixel value which indicates the size of the first displayed child view 
    /// in the direction. Set to double.NaN to calculate automatically.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public double SplitterPosition
    {
        get
        {
            return (double)GetValue(SplitterPositionProperty);
        }
        set
        {
            SetValue(SplitterPositionProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty SplitterBorderStyleProperty;

    /// <summary>
    /// SplitterBorderStyle, the border style for the splitter.
    /// 
    /// Both data bindable property and styleable property.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public Style SplitterBorderStyle
    {
        get
        {
            return (Style)GetValue(SplitterBorderStyleProperty);
        }
        set
        {
            SetValue(SplitterBorderStyleProperty, value);
        }
    }

    /// <summary>
    /// Created on first use and sealed so it cannot be modified. The field is ThreadStatic, so each
    /// thread that reads the property gets its own instance.
    /// </summary>
    private static Style EmptyStyle
    {
        get
        {
            if (emptyStyle == null)
            {
                Style style = new Style();
                style.Seal();
                emptyStyle = style;
            }

            return emptyStyle;
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty SplitterBackgroundProperty;

    /// <summary>
    /// SplitterBackground, the background for the splitter.
    /// 
    /// Both data bindable property and styleable property.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public Brush SplitterBackground
    {
        get
        {
            return (Brush)GetValue(SplitterBackgroundProperty);
        }
        set
        {
            SetValue(SplitterBackgroundProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty SplitterWidthProperty;

    /// <summary>
    /// SpitterWidth, the width of the drag bar between two child views.
    /// 
    /// Both data bindable property and styleable property.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public double SplitterWidth
    {
        get
        {
            return (double)GetValue(SplitterWidthProperty);
        }
        set
        {
            SetValue(SplitterWidthProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty SplitterTemplateProperty;

    /// <summary>
    /// SplitterTemplate, the template for the splitterbar.
    /// 
    /// Both data bindable property and styleable property.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public DataTemplate SplitterTemplate
    {
        get
        {
            return (DataTemplate)GetValue(SplitterTemplateProperty);
        }
        set
        {
            SetValue(SplitterTemplateProperty, value);
        }
    }

    /// <summary>
    /// Static change callback that forwards the new template to the instance.
    /// </summary>
    private static void OnSplitterTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((SplitView)d).ApplySplitterTemplate((DataTemplate)e.NewValue);
    }

    /// <summary>
    /// With a template, the presenter's content is set to the SplitView itself, so the template's
    /// elements bind against this control's properties. Without one, both content and template are
    /// cleared. The drag tracker is rebuilt afterwards because the PART_Thumb element it attaches
    /// to may have changed.
    /// </summary>
    private void ApplySplitterTemplate(DataTemplate template)
    {
        if (template == null)
        {
            SplitterPresenter.Content = null;
            SplitterPresenter.ContentTemplate = null;
        }
        else
        {
            SplitterPresenter.Content = this;
            SplitterPresenter.ContentTemplate = template;
        }

        SetupDragTracker();
    }

    /// <summary>
    /// Names of the template parts found inside the splitter template. OnPartsChanged gives the
    /// left and top collapse parts one shared handler, and the right and bottom parts another.
    /// </summary>
    private const string View1ButtonPart = "PART_View1Button";
    private const string SwapPanesPart = "PART_SwapPanes";
    private const string View2ButtonPart = "PART_View2Button";
    private const string SplitHorizontalPart = "PART_SplitH";
    private const string SplitVerticalPart = "PART_SplitV";
    private const string CollapseLeftPart = "PART_CollapseL";
    private const string CollapseTopPart = "PART_CollapseT";
    private const string CollapseRightPart = "PART_CollapseR";
    private const string CollapseBottomPart = "PART_CollapseB";

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty DragIndicatorTemplateProperty;

    /// <summary>
    /// DragIndicatorTemplate, the template for the drag indicator bar.
    /// 
    /// Both data bindable property and styleable property.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public DataTemplate DragIndicatorTemplate
    {
        get
        {
            return (DataTemplate)GetValue(DragIndicatorTemplateProperty);
        }
        set
        {
            SetValue(DragIndicatorTemplateProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty OrientationProperty;

    /// <summary>
    /// The orientation of the splitview, 
    /// Horiztonal means the splitter splits child view horizontally.
    /// Vertical means the splitter splits child view vertically.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public Orientation Orientation
    {
        get
        {
            return (Orientation)GetValue(OrientationProperty);
        }
        set
        {
            SetValue(OrientationProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty ActiveViewProperty;

    /// <summary>
    /// Get or set the active view.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public SplitViewChildView ActiveView
    {
        get
        {
            return (SplitViewChildView)GetValue(ActiveViewProperty);
        }
        set
        {
            SetValue(ActiveViewProperty, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty DocumentViewProperty;

    /// <summary>
    /// The child view which always fills the rest space after setting one view to the specific width.
    /// 
    /// When a view is not the document view,
    /// use the width value of that view to calculate its size.
    /// 
    /// When a view is the document view,
    /// use the width value of its peer view to calculate its size.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public SplitViewChildView DocumentView
    {
        get
        {
            return (SplitViewChildView)GetValue(DocumentViewProperty);
        }
        set
        {
            SetValue(DocumentViewProperty, value);
        }
    }

    /// <summary>
    /// The first access creates the presenter and adds it as both a logical and a visual child. It
    /// also starts a TemplatePartBinder that watches for the listed part names and reports changes
    /// through OnPartsChanged. GetChildren touches this property on every call, so the presenter
    /// exists as soon as layout or tree walking begins.
    /// </summary>
    private TemplatePresenter SplitterPresenter
    { 
        get 
        { 
            if (this.splitterPresenter == null) 
            { 
                this.splitterPresenter = new TemplatePresenter();
                AddLogicalChild(this.splitterPresenter);
                this.AddVisualChild(this.splitterPresenter); 
                partBinder = new TemplatePartBinder(this.splitterPresenter, new string[] { View1ButtonPart, SwapPanesPart, View2ButtonPart, SplitHorizontalPart, SplitVerticalPart, CollapseLeftPart, CollapseRightPart, CollapseTopPart, CollapseBottomPart });
                partBinder.PartsChanged += this.OnPartsChanged;
                partBinder.Bind();
            } 
            return this.splitterPresenter; 
        } 
    }

    /// <summary>
    /// Detaches click handlers from the parts of the old template, then attaches them to the parts
    /// of the new one. Removal works with freshly created delegates because delegates over the same
    /// instance method compare equal.
    /// </summary>
    private void OnPartsChanged(object sender, TemplatePartsChangedEventArgs e)
    {
        e.OldParts.RemoveHandler(View1ButtonPart, Button.ClickEvent, new RoutedEventHandler(OnView1Activated));
        e.OldParts.RemoveHandler(SwapPanesPart, Button.ClickEvent, new RoutedEventHandler(OnSwapPanesClick));
        e.OldParts.RemoveHandler(View2ButtonPart, Button.ClickEvent, new RoutedEventHandler(OnView2Activated));
        e.OldParts.RemoveHandler(SplitHorizontalPart, Button.ClickEvent, new RoutedEventHandler(OnSplitHorizontalClick));
        e.OldParts.RemoveHandler(SplitVerticalPart, Button.ClickEvent, new RoutedEventHandler(OnSplitVerticalClick));
        e.OldParts.RemoveHandler(CollapseLeftPart, Button.ClickEvent, new RoutedEventHandler(OnCollapseTopLeftClick));
        e.OldParts.RemoveHandler(CollapseTopPart, Button.ClickEvent, new RoutedEventHandler(OnCollapseTopLeftClick));
        e.OldParts.RemoveHandler(CollapseRightPart, Button.ClickEvent, new RoutedEventHandler(OnCollapseBottomRightClick));
        e.OldParts.RemoveHandler(CollapseBottomPart, Button.ClickEvent, new RoutedEventHandler(OnCollapseBottomRightClick));

        e.NewParts.AddHandler(View1ButtonPart, Button.ClickEvent, new RoutedEventHandler(OnView1Activated));
        e.NewParts.AddHandler(SwapPanesPart, Button.ClickEvent, new RoutedEventHandler(OnSwapPanesClick));
        e.NewParts.AddHandler(View2ButtonPart, Button.ClickEvent, new RoutedEventHandler(OnView2Activated));
        e.NewParts.AddHandler(SplitHorizontalPart, Button.ClickEvent, new RoutedEventHandler(OnSplitHorizontalClick));
        e.NewParts.AddHandler(SplitVerticalPart, Button.ClickEvent, new RoutedEventHandler(OnSplitVerticalClick));
        e.NewParts.AddHandler(CollapseLeftPart, Button.ClickEvent, new RoutedEventHandler(OnCollapseTopLeftClick));
        e.NewParts.AddHandler(CollapseTopPart, Button.ClickEvent, new RoutedEventHandler(OnCollapseTopLeftClick));
        e.NewParts.AddHandler(CollapseRightPart, Button.ClickEvent, new RoutedEventHandler(OnCollapseBottomRightClick));
        e.NewParts.AddHandler(CollapseBottomPart, Button.ClickEvent, new RoutedEventHandler(OnCollapseBottomRightClick));
    }

    /// <summary>
    /// Attached property registered under the name "SplitView". ReplaceView sets it to the owning
    /// control on each hosted view and clears it when the view is removed.
    /// </summary>
    internal static readonly DependencyProperty OwnerViewProperty = DependencyProperty.RegisterAttached("SplitView", typeof(SplitView), typeof(SplitView));

    /// <summary>
    /// Serves the View1 tab button and also View1's GotFocus event, which ReplaceView subscribes.
    /// The result is View1 when not swapped and View2 when swapped.
    /// </summary>
    private void OnView1Activated(object sender, RoutedEventArgs e)
    {
        ActiveView = SwapView ? SplitViewChildView.View2 : SplitViewChildView.View1;
    }

    private void OnSwapPanesClick(object sender, RoutedEventArgs e)
    {
        SwapView = !SwapView;
    }

    /// <summary>
    /// Counterpart of OnView1Activated, used for the View2 button and View2's GotFocus; when
    /// swapped it selects View1.
    /// </summary>
    private void OnView2Activated(object sender, RoutedEventArgs e)
    {
        ActiveView =SwapView ? SplitViewChildView.View1 : SplitViewChildView.View2;
    }

    /// <summary>
    /// Resets the collapse state before changing orientation, so both views are shown side by side.
    /// OnSplitVerticalClick below does the same for the stacked layout.
    /// </summary>
    private void OnSplitHorizontalClick(object sender, RoutedEventArgs e)
    {
        CollapseState = SplitterCollapseState.Middle;
        Orientation = Orientation.Horizontal;
    }

    private void OnSplitVerticalClick(object sender, RoutedEventArgs e)
    {
        CollapseState = SplitterCollapseState.Middle;
        Orientation = Orientation.Vertical;
    }

    /// <summary>
    /// Works as a toggle. From Middle it collapses to TopLeft. From any collapsed state, including
    /// BottomRight, it returns to Middle rather than switching sides. OnCollapseBottomRightClick
    /// behaves the same for BottomRight.
    /// </summary>
    private void OnCollapseTopLeftClick(object sender, RoutedEventArgs e)
    {
        if (CollapseState == SplitterCollapseState.Middle)
        {
            CollapseState = SplitterCollapseState.TopLeft;
        }
        else
        {
            CollapseState = SplitterCollapseState.Middle;
        }
    }

    private void OnCollapseBottomRightClick(object sender, RoutedEventArgs e)
    {
        if (CollapseState == SplitterCollapseState.Middle)
        {
            CollapseState = SplitterCollapseState.BottomRight;
        }
        else
        {
            CollapseState = SplitterCollapseState.Middle;
        }
    }

    /// <summary>
    /// Lazily created by the SplitterPresenter property and never replaced afterwards.
    /// </summary>
    private TemplatePresenter splitterPresenter;
    private TemplatePartBinder partBinder;
    /// <summary>
    /// The first displayed view's size as computed by the last measure pass. The arrange pass reads
    /// it instead of recomputing, so arrange relies on a measure having run with the current state.
    /// </summary>
    private System.Windows.Size firstViewSize;
    private DragTracker dragTracker;
    /// <summary>
    /// The popup and indicator exist only between OnDragStarting and FinishDrag.
    /// </summary>
    private LorlaNor.Primitives.Popup dragPopup;
    private TemplatePresenter dragIndicator;

    /// <summary>
    /// Disposes any previous tracker before creating a new one. The tracker attaches to the
    /// template's PART_Thumb, or to the whole presenter when there is no such part. CanStartDrag,
    /// DragDelta and DragCompleted map to the start, move and end of the drag indicator.
    /// </summary>
    private void SetupDragTracker()
    {
        if (dragTracker != null)
        {
            dragTracker.Dispose();
        }

        dragTracker = new DragTracker(FindSplitterPart("PART_Thumb"));
        dragTracker.CanStartDrag += OnDragStarting;
        dragTracker.DragDelta += UpdateDragIndicator;
        dragTracker.DragCompleted += FinishDrag;
    }

    /// <summary>
    /// ApplyTemplate forces the presenter to build its template tree so FindName can locate the
    /// named element. When there is no template or no element of that name, the presenter itself is
    /// returned, so callers never receive null.
    /// </summary>
    private FrameworkElement FindSplitterPart(string name)
    {
        FrameworkElement part = null;
        if (SplitterTemplate != null)
        {
            SplitterPresenter.ApplyTemplate();
            part = SplitterTemplate.FindName(name, splitterPresenter) as FrameworkElement;
        }

        if (part == null)
        {
            return splitterPresenter;
        }

        return part;
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public event RoutedEventHandler ActiveViewChanged
    {
        add
        {
            this.AddHandler(SplitView.ActiveViewChangedEvent, value);
        }
        remove
        {
            this.RemoveHandler(SplitView.ActiveViewChangedEvent, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public event RoutedEventHandler SplitterPositionChanged
    {
        add
        {
            this.AddHandler(SplitView.SplitterPositionChangedEvent, value);
        }
        remove
        {
            this.RemoveHandler(SplitView.SplitterPositionChangedEvent, value);
        }
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public event RoutedEventHandler OrientationChanged
    {
        add
        {
            this.AddHandler(SplitView.OrientationChangedEvent, value);
        }
        remove
        {
            this.RemoveHandler(SplitView.OrientationChangedEvent, value);
        }
    }

    /// <summary>
    /// Called from the View1 and View2 change callbacks. The old view is unhooked from GotFocus,
    /// its Border loses its bindings, and the Border is removed from the visual and logical trees.
    /// Then the Border's child is cleared so the view can be placed elsewhere. The new view gets a
    /// fresh Border whose Style follows View1BorderStyle or View2BorderStyle and whose Visibility
    /// is bound two-way with the view's.
    /// </summary>
    private void ReplaceView(UIElement oldView, UIElement newView, bool isView1)
    {
        if (oldView != null)
        {
            if (isView1)
            {
                oldView.GotFocus -= this.OnView1Activated;
            }
            else
            {
                oldView.GotFocus -= this.OnView2Activated;
            }

            Border border = isView1 ? view1Border : view2Border;
            BindingOperations.ClearAllBindings(border);
            this.RemoveVisualChild(border);
            RemoveLogicalChild(border);
            // Clearing Child after removing the Border releases the old view from the Border's
            // tree.
            border.Child = null;

            if (isView1)
            {
                view1Border = null;
            }
            else
            {
                view2Border = null;
            }

            oldView.SetValue(SplitView.OwnerViewProperty, null);
        }

        if (newView != null)
        {
            // The new Border is assigned to view1Border or view2Border in the same expression, so
            // GetChildren and LayoutViews see it right away.
            Border border = isView1 ? (view1Border = new Border()) : (view2Border = new Border());
            BindingHelper.BindTwoWay(this, isView1 ? SplitView.View1BorderStyleProperty : SplitView.View2BorderStyleProperty, border, Border.StyleProperty);
            // Because of this binding, LayoutViews collapsing the Border while collapsed is also
            // reflected on the hosted view. It also works the other way: a view collapsed by its
            // owner makes the Border collapsed and skipped by layout.
            BindingHelper.BindTwoWay(newView, UIElement.VisibilityProperty, border, UIElement.VisibilityProperty);
            AddLogicalChild(border);
            this.AddVisualChild(border);
            border.Child = newView;

            if (isView1)
            {
                newView.GotFocus += this.OnView1Activated;
            }
            else
            {
                newView.GotFocus += this.OnView2Activated;
            }

            newView.SetValue(SplitView.OwnerViewProperty, this);
        }

        // Collapse state is re-evaluated after every view replacement.
        this.CoerceValue(SplitView.CollapseStateProperty);
    }

    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public static readonly DependencyProperty CollapseStateProperty;

    /// <summary>
    /// Gets or sets the current collapse state of the splitter bar.
    /// </summary>
    [Reflection.Obfuscation(Exclude = true, Feature = "rename")]
    public SplitterCollapseState CollapseState
    {
        get
        {
            return (SplitterCollapseState)GetValue(CollapseStateProperty);
        }
        set
        {
            SetValue(CollapseStateProperty, value);
        }
    }

    /// <summary>
    /// LogicalChildren, VisualChildrenCount and GetVisualChild all read from GetChildren, so they
    /// agree on count and order.
    /// </summary>
    protected override IEnumerator LogicalChildren
    {
        get { return GetChildren().GetEnumerator(); }
    }

    protected override int VisualChildrenCount
    {
        get { return GetChildren().Length; }
    }

    /// <summary>
    /// Builds the child array on each call. An index outside 0 to count minus 1 throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    protected override Visual GetVisualChild(int index)
    {
        Visual[] children = GetChildren();
        if (index < 0 || index >= children.Length)
        {
            throw new ArgumentOutOfRangeException("index");
        }

        return children[index];
    }

    /// <summary>
    /// Returns children in display order: the first displayed Border, the splitter, then the second
    /// Border. With SwapView the View2 Border comes first. The splitter is always included, so with
    /// no views the count is 1 and with both views it is 3.
    /// </summary>
    private Visual[] GetChildren()
    {
        System.Collections.Generic.List<Visual> children = new System.Collections.Generic.List<Visual>();
        if (SwapView)
        {
            if (this.view2Border != null)
            {
                children.Add(this.view2Border);
            }

            children.Add(this.SplitterPresenter);

            if (this.view1Border != null)
            {
                children.Add(this.view1Border);
            }
        }
        else
        {
            if (this.view1Border != null)
            {
                children.Add(this.view1Border);
            }

            children.Add(this.SplitterPresenter);

            if (this.view2Border != null)
            {
                children.Add(this.view2Border);
            }
        }

        return children.ToArray();
    }

    /// <summary>
    /// Auto has no meaning for this split, so it becomes 1*. Star and Pixel values pass through
    /// unchanged.
    /// </summary>
    private static object CoerceViewWidth(DependencyObject d, object value)
    {
        if (((GridLength)value).IsAuto)
        {
            return new GridLength(1, GridUnitType.Star);
        }
        else
        {
            return value;
        }
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        return LayoutViews(availableSize, true);
    }

    /// <summary>
    /// Arrange runs the same routine with measure false, which positions children and records
    /// cached lengths.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
        finalSize = LayoutViews(finalSize, false);
        return finalSize;
    }

    [ThreadStatic] private static Style emptyStyle;
    private Border view1Border, view2Border;
    /// <summary>
    /// Pixel lengths of View1 and View2 along the split axis, recorded during arrange.
    /// TryGetCachedPosition only uses them when both are set. ResetCachedLengths sets both to null.
    /// </summary>
    private double? view1Length, view2Length;

    /// <summary>
    /// Registered as the change callback for the width, min-width, mode and position properties.
    /// Clearing both lengths makes the next layout derive the split from SplitterPosition or the
    /// view widths again.
    /// </summary>
    private static void ResetCachedLengths(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        SplitView view = (SplitView)d;
        view.view1Length = null;
        view.view2Length = null;
    }

    /// <summary>
    /// Any element that is not View1, including View2 or null, gets View2's cached length.
    /// </summary>
    internal double? GetCachedLength(UIElement view)
    {
        if (View1 == view) return view1Length; else return view2Length;
    }

    /// <summary>
    /// Shared measure and arrange logic with three paths. When collapsed, one view and the splitter
    /// are laid out. When only one view is present or visible, that view fills the space. When both
    /// are visible, the split is computed from SplitterPosition, the cached lengths or the view
    /// widths. All sizes are along the split axis: Width when horizontal, Height when vertical.
    /// </summary>
    private System.Windows.Size LayoutViews(System.Windows.Size size, bool measure)
    {
        var swapped = SwapView;
        // firstView and secondView are Borders in display order, which is reversed when SwapView
        // is true.
        UIElement firstView = swapped ? view2Border : view1Border;
        UIElement secondView = swapped ? view1Border : view2Border;
        var splitterWidth = this.SplitterWidth;

        bool horizontal = this.Orientation == Orientation.Horizontal;
        var available = horizontal ? size.Width : size.Height;

        System.Windows.Size splitterSize;
        GridLength firstWidth, secondWidth;
        double position;
        double totalWidth, totalHeight;

        // Collapsed path. For example, with a width of 400 and a 5 px splitter, available becomes
        // 395. TopLeft places the splitter at 0 and the shown view at x 5 with width 395.
        // BottomRight places the view at 0 with width 395 and the splitter at x 395.
        if (CollapseState != SplitterCollapseState.Middle)
        {
            // Always exclude Splitter bar width from available width
            available -= this.SplitterWidth;
            if (available < 0d)
            {
                available = 0d;
            }

            this.SplitterPresenter.Visibility = Visibility.Visible;

            if (CollapseState == SplitterCollapseState.TopLeft)
            {
                splitterSize = LayoutSplitter(size, measure, horizontal, splitterWidth, 0);
            }
            else
            {
                splitterSize = LayoutSplitter(size, measure, horizontal, splitterWidth, available);
            }

            // The shown view is View1 unless exactly one of SwapView and ActiveView being View2
            // holds. SwapView is coerced to false while collapsed, so in practice ActiveView
            // decides which view stays visible.
            UIElement shownView = view1Border;
            UIElement hiddenView = view2Border;
            var view2Active = ActiveView == SplitViewChildView.View2;

            if (this.SwapView != view2Active)
            {
                var temp = shownView;
                shownView = hiddenView;
                hiddenView = temp;
            }

            // The hidden Border is collapsed here. CollapseState's change callback makes both
            // views visible again when the state changes.
            if (hiddenView != null)
            {
                hiddenView.Visibility = Visibility.Collapsed;
            }

            // If the chosen view is missing, the code falls through to the normal path below,
            // which may show the other view alone.
            if (shownView != null)
            {
                shownView.Visibility = Visibility.Visible;
                if (horizontal)
                {
                    size = new System.Windows.Size(available, size.Height);
                }
                else
                {
                    size = new System.Windows.Size(size.Width, available);
                }

                if (measure)
                {
                    MeasureChild(shownView, size);
                    // In measure, the view's desired size replaces the offered size, and the
                    // splitter extent is then added along the axis.
                    size = shownView.DesiredSize;
                }
                else
                {
                    switch (CollapseState)
                    {
                        case SplitterCollapseState.TopLeft:
                            if (horizontal)
                            {
                                ArrangeChild(shownView, new System.Windows.Rect(new Point(splitterSize.Width, 0), size));
                            }
                            else
                            {
                                ArrangeChild(shownView, new System.Windows.Rect(new Point(0, splitterSize.Height), size));
                            }
                            break;

                        case SplitterCollapseState.BottomRight:
                            ArrangeChild(shownView, new System.Windows.Rect(new System.Windows.Point(), size));
                            break;
                    }
                }

                if (horizontal)
                {
                    size = new System.Windows.Size(size.Width + splitterSize.Width, size.Height);
                }
                else
                {
                    size = new System.Windows.Size(size.Width, size.Height + splitterSize.Height);
                }

                return size;
            }
        }

        // Collapsed Borders are treated like absent ones, whether the collapse came from the
        // layout code or from a view's own Visibility through the binding.
        if (firstView != null && firstView.Visibility == System.Windows.Visibility.Collapsed)
        {
            firstView = null;
        }

        if (secondView != null && secondView.Visibility == System.Windows.Visibility.Collapsed)
        {
            secondView = null;
        }

        // With fewer than two usable views the splitter is hidden. The splitter thickness is still
        // subtracted: a 400 px width gives the single view 395 px, placed at the origin.
        if (firstView == null || secondView == null)
        {
            this.SplitterPresenter.Visibility = System.Windows.Visibility.Collapsed;
            var singleView = firstView != null ? firstView : secondView;

            if (singleView != null)
            {
                available -= splitterWidth;

                if (available < 0d)
                {
                    available = 0d;
                }

                if (horizontal)
                {
                    size = new System.Windows.Size(available, size.Height);
                }
                else
                {
                    size = new System.Windows.Size(size.Width, available);
                }

                if (measure)
                {
                    MeasureChild(singleView, size);
                    return singleView.DesiredSize;
                }
                else
                {
                    ArrangeChild(singleView, new System.Windows.Rect(new System.Windows.Point(), size));
                    return size;
                }
            }
            else
            {
                // With no views at all, measure asks for zero size and arrange accepts whatever it
                // was given.
                if (measure)
                {
                    return new System.Windows.Size();
                }
                else
                {
                    return size;
                }
            }
        }

        this.SplitterPresenter.Visibility = System.Windows.Visibility.Visible;
        available -= splitterWidth;

        // Widths are taken in display order, so firstWidth always belongs to the view drawn first.
        firstWidth = swapped ? View2Width : View1Width;
        secondWidth = swapped ? View1Width : View2Width;
        position = SplitterPosition;

        // Automatic position. Cached lengths are tried first; otherwise the position comes from
        // the widths. With 395 px available and widths 1* and 3*, the position is 395 × 1 ÷ 4 =
        // 98.75. With a 100 px second width and a star first width, it is 395 − 100 = 295. In the
        // remaining cases, such as a pixel first width, firstWidth.Value is used as is.
        if (DoubleComparer.IsValid(available) && !DoubleComparer.IsValid(position))
        {
            if (!TryGetCachedPosition(available, ref position))
            {
                position = firstWidth.Value;

                if (firstWidth.GridUnitType == System.Windows.GridUnitType.Star &&
                    secondWidth.GridUnitType == System.Windows.GridUnitType.Star)
                {
                    // Two zero stars would make the ratio 0 ÷ 0, so both are treated as 1* for an
                    // even split.
                    if (DoubleComparer.IsZero(firstWidth.Value) && DoubleComparer.IsZero(secondWidth.Value))
                    {
                        firstWidth = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
                        secondWidth = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
                    }

                    position = available * firstWidth.Value / (firstWidth.Value + secondWidth.Value);
                }
                else if (secondWidth.GridUnitType == System.Windows.GridUnitType.Pixel)
                {
                    position = available - secondWidth.Value;
                }
            }
        }
        else
        {
            // An explicit SplitterPosition is still overridden by cached lengths when both exist.
            // The property's change callback clears them, so a newly set position is used once,
            // and arrange then records it. When available is not valid, the position becomes 0.
            if (DoubleComparer.IsValid(available))
            {
                TryGetCachedPosition(available, ref position);
            }
            else
            {
                position = 0;
            }
        }

        // Keeps at least 5 px on each side. The lower limit is applied last, so it wins in tight
        // space: with 8 px available the position first becomes 3 and is then raised to 5.
        if (position > (available - 5))
        {
            position = available - 5;
        }

        if (position < 5)
        {
            position = 5d;
        }

        System.Windows.Size firstSize;
        firstSize = horizontal ? new System.Windows.Size(position, size.Height) : new System.Windows.Size(size.Width, position);

        // Measure offers the first view the computed extent and keeps its desired size, but never
        // less than the position along the axis. When vertical, the width is forced to the full
        // width. The result is stored in firstViewSize for the arrange pass.
        if (firstView != null)
        {
            if (measure)
            {
                MeasureChild(firstView, firstSize);
                firstSize = firstView.DesiredSize;

                if (horizontal)
                {
                    if (firstSize.Width < position)
                    {
                        firstSize.Width = position;
                    }
                }
                else
                {
                    firstSize.Width = size.Width;
                    if (firstSize.Height < position)
                    {
                        firstSize.Height = position;
                    }
                }

                firstViewSize = firstSize;
            }
            else
            {
                // Arrange reuses the measured size, records it as the pixel length of whichever
                // view is drawn first, and stretches it across the full cross extent.
                firstSize = firstViewSize;
                if (horizontal)
                {
                    if (swapped)
                    {
                        view2Length = firstSize.Width;
                    }
                    else
                    {
                        view1Length = firstSize.Width;
                    }

                    firstSize.Height = size.Height;
                }
                else
                {
                    if (swapped)
                    {
                        view2Length = firstSize.Height;
                    }
                    else
                    {
                        view1Length = firstSize.Height;
                    }

                    firstSize.Width = size.Width;
                }

                ArrangeChild(firstView, new System.Windows.Rect(0, 0, firstSize.Width, firstSize.Height));
            }
        }

        // The splitter is placed directly after the first view, at an offset equal to the first
        // view's extent.
        splitterSize = LayoutSplitter(size, measure, horizontal, splitterWidth, horizontal ? firstSize.Width : firstSize.Height);

        // The second view gets the rest of the full extent after the first view and the splitter's
        // actual size. For example: 400 total, a 5 px splitter and a 150 px first view leave 245.
        // A splitter template wider than SplitterWidth takes space from the second view. Negative
        // results become 0.
        position = available + splitterWidth;
        if (horizontal)
        {
            position -= firstSize.Width + splitterSize.Width;
        }
        else
        {
            position -= firstSize.Height + splitterSize.Height;
        }

        if (position < 0d)
        {
            position = 0d;
        }

        System.Windows.Size secondSize;
        secondSize = horizontal ? new System.Windows.Size(position, size.Height) : new System.Windows.Size(size.Width, position);

        if (secondView != null)
        {
            if (measure)
            {
                MeasureChild(secondView, secondSize);
                secondSize = secondView.DesiredSize;
            }
            else
            {
                // Arrange records the second view's pixel length under its own view and places it
                // after the first view plus SplitterWidth.
                if (horizontal)
                {
                    if (swapped)
                    {
                        view1Length = secondSize.Width;
                    }
                    else
                    {
                        view2Length = secondSize.Width;
                    }

                    ArrangeChild(secondView, new System.Windows.Rect(firstSize.Width + splitterWidth, 0, secondSize.Width, secondSize.Height));
                }
                else
                {
                    if (swapped)
                    {
                        view1Length = secondSize.Height;
                    }
                    else
                    {
                        view2Length = secondSize.Height;
                    }

                    ArrangeChild(secondView, new System.Windows.Rect(0, firstSize.Height + splitterWidth, secondSize.Width, secondSize.Height));
                }
            }
        }

        // Along the axis the result is the sum of the three extents. Across the axis, measure
        // reports the largest of the three desired sizes, while arrange returns the size it was
        // given.
        if (horizontal)
        {
            position = firstSize.Width + splitterSize.Width + secondSize.Width;
            totalHeight = size.Height;

            if (measure)
            {
                totalHeight = System.Math.Max(System.Math.Max(firstSize.Height, splitterSize.Height), secondSize.Height);
            }

            return new System.Windows.Size(position, totalHeight);
        }
        else
        {
            totalWidth = firstSize.Height + splitterSize.Height + secondSize.Height;

            position = size.Width;
            if (measure)
            {
                position = System.Math.Max(System.Math.Max(firstSize.Width, splitterSize.Width), secondSize.Width);
            }

            return new System.Windows.Size(position, totalWidth);
        }
    }

    /// <summary>
    /// Works only when both cached lengths exist. DocumentView names the view that absorbs size
    /// changes, and the other view keeps its pixel length. If View1 absorbs and nothing is swapped,
    /// position = available − view2Length. When swapped, View2 is drawn first, so its length is the
    /// position directly. With None, lengths 100 and 300 and a new available of 595 give 595 × 100
    /// ÷ 400 = 148.75.
    /// </summary>
    private bool TryGetCachedPosition(double available, ref double position)
    {
        if (view1Length != null && view2Length != null)
        {
            switch (DocumentView)
            {
                case SplitViewChildView.View1:
                    if (SwapView)
                    {
                        position = view2Length.Value;
                    }
                    else
                    {
                        position = available - view2Length.Value;
                    }
                    break;

                case SplitViewChildView.View2:
                    if (SwapView)
                    {
                        position = available - view1Length.Value;
                    }
                    else
                    {
                        position = view1Length.Value;
                    }
                    break;

                default:
                    position = available * view1Length.Value / (view1Length.Value + view2Length.Value);
                    break;
            }

            return true;
        }

        return false;
    }

    private void MeasureChild(UIElement child, System.Windows.Size size)
    {
        child.Measure(size);
    }

    private void ArrangeChild(UIElement child, Rect rect)
    {
        child.Arrange(rect);
    }

    /// <summary>
    /// Measures the splitter with the configured thickness and the full cross extent. Arrange
    /// places it at offset along the axis and at 0 across it.
    /// </summary>
    private System.Windows.Size LayoutSplitter(System.Windows.Size size, bool measure, bool horizontal, double splitterWidth, double offset)
    {
        System.Windows.Size splitterSize = horizontal ? new System.Windows.Size(splitterWidth, size.Height) : new System.Windows.Size(size.Width, splitterWidth);

        if (measure)
        {
            SplitterPresenter.Measure(splitterSize);
            splitterSize = GetSplitterSize(horizontal, splitterWidth, size, true);
        }
        else
        {
            splitterSize = GetSplitterSize(horizontal, splitterWidth, size, false);
            if (horizontal)
            {
                SplitterPresenter.Arrange(new Rect(offset, 0, splitterSize.Width, splitterSize.Height));
            }
            else
            {
                SplitterPresenter.Arrange(new Rect(0, offset, splitterSize.Width, splitterSize.Height));
            }
        }

        return splitterSize;
    }

    /// <summary>
    /// Along the axis the splitter is never thinner than SplitterWidth but may be thicker if its
    /// template asks for more. In arrange it spans the full cross extent, while in measure it keeps
    /// its desired cross size.
    /// </summary>
    private System.Windows.Size GetSplitterSize(bool horizontal, double splitterWidth, System.Windows.Size size, bool measure)
    {
        System.Windows.Size splitterSize = SplitterPresenter.DesiredSize;

        if (horizontal)
        {
            if (splitterSize.Width < splitterWidth)
            {
                splitterSize.Width = splitterWidth;
            }

            if (!measure)
            {
                splitterSize.Height = size.Height;
            }
        }
        else
        {
            if (splitterSize.Height < splitterWidth)
            {
                splitterSize.Height = splitterWidth;
            }

            if (!measure)
            {
                splitterSize.Width = size.Width;
            }
        }

        return splitterSize;
    }

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        // The theme is registered only after base initialization has completed.
        ThemeHelper.EnsureThemeRegistered(this);
    }

    /// <summary>
    /// Only handles left clicks whose Source is the splitter presenter and that no other handler
    /// has taken. A double click sets SplitterPosition to NaN, the automatic value. Single clicks
    /// are marked handled as well.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        if (e.Handled || e.Source != this.SplitterPresenter)
        {
            return;
        }

        if (e.ClickCount == 2)
        {
            SplitterPosition = double.NaN;
        }

        e.Handled = true;
    }

    /// <summary>
    /// Opens a popup covering the control's screen bounds. It holds a canvas with an indicator
    /// built from DragIndicatorTemplate and sized like PART_DragIndicatorPlaceHolder, or like the
    /// whole presenter when that part is missing. The indicator is positioned before the popup
    /// opens. Returning true always lets the drag begin.
    /// </summary>
    private bool OnDragStarting()
    {
        dragPopup = new LorlaNor.Primitives.Popup();
        Rect bounds = LayoutExtensions.GetScreenBounds(this);
        dragPopup.SetScreenPosition(bounds.TopLeft);
        dragPopup.Width = bounds.Width;
        dragPopup.Height = bounds.Height;
        dragIndicator = new TemplatePresenter();
        dragIndicator.ContentTemplate = DragIndicatorTemplate;
        bounds = LayoutExtensions.GetScreenBounds(FindSplitterPart("PART_DragIndicatorPlaceHolder"));
        dragIndicator.Width = bounds.Width;
        dragIndicator.Height = bounds.Height;

        Canvas canvas = new Canvas();
        dragPopup.Child = canvas;
        canvas.Children.Add(dragIndicator);

        UpdateDragIndicator();
        dragPopup.IsOpen = true;
        return true;
    }

    /// <summary>
    /// The popup's top-left matches the control's, so the clamped drag position becomes the
    /// indicator's Canvas.Left or Canvas.Top directly.
    /// </summary>
    private void UpdateDragIndicator()
    {
        double position = GetDragPosition();

        if (Orientation == Orientation.Horizontal)
        {
            dragIndicator.SetValue(Canvas.LeftProperty, position);
        }
        else
        {
            dragIndicator.SetValue(Canvas.TopProperty, position);
        }
    }

    /// <summary>
    /// The splitter's current offset within the control plus the tracker's delta, clamped. For
    /// example, a splitter at 200 dragged by −50 gives 150. Basic mode clamps to GetDragRange.
    /// Advanced mode allows 0 to the full length, so FinishDrag can detect a drag to either end.
    /// </summary>
    private double GetDragPosition()
    {
        Point origin = this.PointToScreen(new Point());
        Point splitterOrigin = splitterPresenter.PointToScreen(new Point());

        double offset = Orientation == Orientation.Horizontal ? splitterOrigin.X - origin.X : splitterOrigin.Y - origin.Y;
        double position = offset + (Orientation == Orientation.Horizontal ? dragTracker.DeltaX : dragTracker.DeltaY);
        double min, max;

        GetDragRange(out min, out max);
        if (this.SplitterMode == SplitterMode.Advanced)
        {
            min = 0;
            max = GetTotalLength();
        }

        if (position < min)
        {
            position = min;
        }

        if (position > max)
        {
            position = max;
        }

        return position;
    }

    /// <summary>
    /// Uses RenderSize, which is the size from the last arrange, along the split axis.
    /// </summary>
    private double GetTotalLength()
    {
        if (Orientation == Orientation.Horizontal)
        {
            return this.RenderSize.Width;
        }
        else
        {
            return this.RenderSize.Height;
        }
    }

    /// <summary>
    /// Minimum width of the first displayed view, up to the total minus the other view's minimum
    /// and the splitter. With a total of 600, minimums of 100 and 150 and a 5 px splitter, the
    /// range is 100 to 445. NaN minimums count as 0, and if the range is inverted max is raised to
    /// min.
    /// </summary>
    private void GetDragRange(out double min, out double max)
    {
        min = (SwapView ? View2MinWidth : View1MinWidth);
        if (double.IsNaN(min))
        {
            min = 0;
        }

        max = GetTotalLength();
        double otherMin = SwapView ? View1MinWidth : View2MinWidth;
        if (double.IsNaN(otherMin))
        {
            otherMin = 0;
        }

        max -= otherMin;
        max -= SplitterWidth;

        if (max < min)
        {
            max = min;
        }
    }

    /// <summary>
    /// The popup is closed and released before the cancel check, so a cancelled drag also removes
    /// the indicator.
    /// </summary>
    private void FinishDrag()
    {
        dragPopup.IsOpen = false;
        dragPopup = null;
        dragIndicator = null;
        if (dragTracker.IsCancelled)
        {
            return;
        }

        double position = GetDragPosition();

        // In Advanced mode a drop near either end collapses instead of moving. With a total of
        // 600, zero minimums and a 5 px splitter, max is 595 and the right threshold is min(595,
        // 590) = 590. A drop at 592 collapses BottomRight, and a drop at 8 collapses TopLeft.
        if (this.SplitterMode == SplitterMode.Advanced)
        {
            double min, max;
            GetDragRange(out min, out max);

            if (position < Math.Max(min, 10))
            {
                CollapseState = SplitterCollapseState.TopLeft;
                return;
            }

            if (position > Math.Min(max, GetTotalLength() - 10))
            {
                CollapseState = SplitterCollapseState.BottomRight;
                return;
            }
        }

        // The position is set before returning to Middle. Its change callback clears the cached
        // lengths, so the next layout uses this exact position.
        SplitterPosition = position;
        CollapseState = SplitterCollapseState.Middle;
    }
}
