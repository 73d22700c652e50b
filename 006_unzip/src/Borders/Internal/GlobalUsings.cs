// The designer's code names several VELTELIX.Web (009) types under other names; these aliases join each
// name to the type that stands for it (see ../shared/parts/006.md, "Under other names").
global using ControlEditorBase = App.Internal.IDesignerEditor;
global using DesignContext = App.Internal.TypeEditContext;
global using ComponentHolder = App.Internal.ComponentEditContext;
global using EditorServices = App.Internal.IStyledRenderer;
global using ControlBase = App.Internal.IDesignOptionsProvider;
global using DesignSettings = App.Internal.IValueHolder;
global using AppearanceSettings = App.Internal.IPanelControl;
global using HostedControl = App.Internal.IPanelControl;
global using ControlInitializer = App.Internal.IContainerControl;
global using CalendarAdapter = App.Internal.IContainerControl;
global using NavigationItemAdapter = App.Internal.IStyleProvider;
global using CollectionCloner = App.Internal.IStyleProvider;
global using StringUtility = App.Internal.StringHelpers;
global using HelpLauncher = App.Internal.HelpLauncher;
global using Logger = Host.Internal.Logger;
global using EditSession = App.Internal.IScopeHandle;
global using PreviewRenderContext = App.Internal.OutputContext;
#if WEB_NAV // names a control type of a later 009 issue
global using INavigatorModel = App.Internal.INavigationBuilder;
global using ControlKind = App.Internal.NavigatorType;
global using TemplateKind = App.Internal.NavigatorType;
global using NavigationItemList = App.Internal.SkinNavigatorCollection;
global using MenuFactory = App.Internal.SkinCatalog;
#endif
#if WEB_DATA // names a control type of a later 009 issue
global using SliderFactory = App.Internal.SliderSkins;
global using RatingFactory = App.Internal.RatingPresets;
global using GridCatalog = App.Internal.GridPresets;
global using MaskCatalog = App.Internal.ListBoxPresets;
global using ComboBoxSkins = App.Internal.ComboBoxPresets;
global using ColorPickerSkins = App.Internal.ColorPickerPresets;
global using CalendarSamples = App.Internal.DatePickerSkins;
#endif
#if WEB_MORE // names a control type of a later 009 issue
global using DialogFactory = App.Internal.DialogPresets;
global using EditorFactory = App.Internal.EditorPresets;
global using ToolBarSamples = App.Internal.ToolBarPresets;
global using ProgressBarFactory = App.Internal.ProgressBarSkins;
global using SplitterRegistry = App.Internal.SplitterSkins;
#endif
