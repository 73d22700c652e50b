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
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // get the control type
            string controlType = "Menu";

            if (args.Length > 0)
            {
                controlType = args[0];
            }

            // register the preview service with the design host
            PreviewService taxonomyCache = PreviewService.GetInstance();
            App.Internal.DesignerServices.inys.yhue(taxonomyCache);
                   
            BaseBuilderForm dialog = null;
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
                TemplateKind uiType = 0;

                try
                {
                    // convert the string to the control kind
                    uiType = (TemplateKind)Enum.Parse(typeof(TemplateKind), controlType, true);
                }
                catch
                {
                    // unknown parameter
                    MessageBoxes.ErrorBox.Show("Unsupported parameter: " + controlType);
                    return;
                }

                // initialize with one control
                NavigatorBuilderForm ide3 = new NavigatorBuilderForm();
                ide3.Attach(null, uiType);

                dialog = ide3;
            }

            //show form
            Application.Run(dialog);
        }

        public static string NormalizeMode(string at)
        {
            // Menu and context menu controls share the same mode
            if (at == "Menu" || at == "ContextMenu" || at == "PageContextMenu")
            {
                return "Menu";
            }

            return at;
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

        public override Object CreateControl(string sj)
        {
            return new VELTELIX.Web.ToolBar();
        }

        protected override WebControl CloneControl(WebControl sx)
        {
            VELTELIX.Web.ToolBar oblist = new VELTELIX.Web.ToolBar();

            ((CalendarAdapter)oblist).AddChild(sx);
            return oblist;
        }
        public override WebControl[] GetAvailableControls()
        {
            WebControl[] controls = ToolBarSamples.GetToolBars();

            return controls;
        }

        public override void LoadControl(string te, bool tf)
        {
            VELTELIX.Web.ToolBar oBlist = (VELTELIX.Web.ToolBar)EditedControl;
            VELTELIX.Web.ToolBar node = ToolBarSamples.FindToolBar(te);

            oBlist.ControlSkinID = "None";

            if (node != null)
            {
                oBlist.CopyFrom(node, oBlist.Items.Count == 0);
            }
        }

        protected override void CopyControlSettings(WebControl ug, WebControl uh)
        {
            VELTELIX.Web.ToolBar oBlist = (VELTELIX.Web.ToolBar)ug;
            VELTELIX.Web.ToolBar item = (VELTELIX.Web.ToolBar)uh;


            oBlist.CopyFrom(item, true);
        }
    }
}
