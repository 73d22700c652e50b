/*
 * Runs a builder form as the application's main window, choosing it from the first command-line
 * argument after registering the preview service with the design host. Recognized control names
 * map to specific builder forms, each configured with a null first argument and its own name. Any
 * other name is parsed case-insensitively as a TemplateKind and hosted in a navigator form; a name
 * that fails to parse shows an error and exits without a window. The file also folds menu-like
 * modes into "Menu" and defines a toolbar builder that loads sample toolbars into the edited
 * toolbar.
 */
using Borders.Internal;
using VELTELIX.Web;
using System;
using System.Web.UI;
using System.Windows.Forms;

namespace Borders.Internal
{
    /// <summary>
    /// Entry point of IDE launcher.
    /// </summary>
    class Launcher
    {
        [STAThread]
        public static void StartDemo(string[] args)
        {
            // Both calls must come before any window is created; SetCompatibleTextRenderingDefault
            // throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // get the control type
            string controlType = "Menu";

            // With no arguments the default "Menu" matches none of the explicit branches below, so
            // it goes through the enum parse.
            if (args.Length > 0)
            {
                controlType = args[0];
            }

            // register the preview service with the design host
            PreviewService previewService = PreviewService.GetInstance();
            App.Internal.DesignerServices.ActiveRenderHost.SetPreviewService(previewService);
                   
            BaseBuilderForm dialog = null;
            // These comparisons are case-sensitive, so "dialog" skips this branch and reaches
            // Enum.Parse, which ignores case.
            if (controlType == "Dialog")
            {
                dialog = new DialogBuilder();
                dialog.Configure(null, "Dialog");
            }
            else if (controlType == "ProgressBar")
            {
                dialog = new ProgressBarBuilder();
                dialog.Configure(null, "ProgressBar");
            }
            else if (controlType == "Calendar")
            {
                dialog = new CalendarBuilderForm2();
                dialog.Configure(null, "Calendar");
            }
            else if (controlType == "Grid")
            {
                dialog = new CalendarBuilderForm();
                dialog.Configure(null, "Grid");
            }
            else if (controlType == "Splitter")
            {
                dialog = new SplitterEditorProvider();
                dialog.Configure(null, "Splitter");
            }
            else if (controlType == "ToolBar")
            {
                dialog = new ToolBarDemo();
                dialog.Configure(null, "ToolBar");
            }
            else if (controlType == "Editor")
            {
                dialog = new EditorBuilder();
                dialog.Configure(null, "Editor");
            }            
            else if (controlType == "ColorPicker")
            {
                dialog = new ColorPickerBuilderForm();
                dialog.Configure(null, "ColorPicker");
            }            
            else if (controlType == "ComboBox")
            {
                dialog = new ComboBoxBuilderForm();
                dialog.Configure(null, "ComboBox");
            }
            else if (controlType == "List")
            {
                dialog = new ListBoxBuilder();
                dialog.Configure(null, "List");
            }
            else if (controlType == "Rating")
            {
                dialog = new RatingBuilder();
                dialog.Configure(null, "Rating");
            }
            else
            {
                // The zero default is never used, because a failed parse returns before the
                // navigator form is built.
                TemplateKind uiType = 0;

                // Enum.Parse throws for a name that is not a member, but it also accepts a numeric
                // string such as "5" even when no member has that value.
                try
                {
                    // convert the string to the control kind
                    uiType = (TemplateKind)Enum.Parse(typeof(TemplateKind), controlType, true);
                }
                catch
                {
                    // unknown parameter
                    MessageBoxes.ErrorBox.Show("Unsupported parameter: " + controlType);
                    // Returning here skips Application.Run, so the process ends after the error
                    // box closes.
                    return;
                }

                // initialize with one control
                NavigatorBuilderForm navigatorForm = new NavigatorBuilderForm();
                navigatorForm.Attach(null, uiType);

                dialog = navigatorForm;
            }

            //show form
            Application.Run(dialog);
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "contextmenu" is returned unchanged, as is
        /// every mode not listed.
        /// </summary>
        public static string NormalizeMode(string mode)
        {
            // Menu and context menu controls share the same mode
            if (mode == "Menu" || mode == "ContextMenu" || mode == "PageContextMenu")
            {
                return "Menu";
            }

            return mode;
        }
    }

    class ToolBarDemo : BaseBuilderForm
    {
        public ToolBarDemo()
        {
            HidePreview = true;
        }

        protected override DesignerBaseControl CreateMainPage()
        {
            return new ToolBarEditorForm();
        }

        public override Object CreateControl(string name)
        {
            return new VELTELIX.Web.ToolBar();
        }

        protected override WebControl CloneControl(WebControl source)
        {
            VELTELIX.Web.ToolBar toolBar = new VELTELIX.Web.ToolBar();

            ((CalendarAdapter)toolBar).AddChild(source);
            return toolBar;
        }
        public override WebControl[] GetAvailableControls()
        {
            WebControl[] controls = ToolBarSamples.GetToolBars();

            return controls;
        }

        public override void LoadControl(string id, bool skinOnly)
        {
            // The cast throws if the edited control is not a toolbar.
            VELTELIX.Web.ToolBar toolBar = (VELTELIX.Web.ToolBar)EditedControl;
            VELTELIX.Web.ToolBar template = ToolBarSamples.FindToolBar(id);

            // The skin is reset before the template lookup, so an id with no matching sample still
            // leaves the skin at "None".
            toolBar.ControlSkinID = "None";

            if (template != null)
            {
                // The flag is true only for an empty toolbar: a toolbar with no items passes true,
                // and one with three items passes false.
                toolBar.CopyFrom(template, toolBar.Items.Count == 0);
            }
        }

        protected override void CopyControlSettings(WebControl target, WebControl source)
        {
            VELTELIX.Web.ToolBar toolBar = (VELTELIX.Web.ToolBar)target;
            VELTELIX.Web.ToolBar template = (VELTELIX.Web.ToolBar)source;


            // Unlike LoadControl, this always passes true, whatever the target already holds.
            toolBar.CopyFrom(template, true);
        }
    }
}
