/*
 * Acts as the start page of a builder host, where the user either creates a new control from a
 * root directory, an optional CSS file and an optional template type, or loads one saved earlier
 * from a file. Two radio buttons switch which of the two option groups is visible, and UpdateTitle
 * stacks those groups at one spot, translates the captions and shows one type button per template
 * id the host reports. Either path ends by handing the control to Host.EditedControl and switching
 * to the tabMain tab, after which RefreshState disables this page while the host's edited control
 * is not null.
 */
namespace Borders.Internal
{
    using VELTELIX.Web;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    internal class ProjectForm : DesignerBaseControl
    {
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.Button btnRootDir;
        private Label label1;
        private RadioButton rbType1;
        private RadioButton rbType2;
        private GroupBox gbOptNew;
        private GroupBox gbOptLoad;
        private Button btnLoad;
        private TextBox txtCssFiles;
        private TextBox txtRootDir;
        private GroupBox gbStart;
        private Label lblRoot;
        private Label lblCssFiles;
        private HelpProvider helpProvider;
        private Button btnBrowsePath;
        private TextBox txtPath;
        private OpenFileDialog dlgOpen;
        private Label lblLoadPath;
        private RadioButton rbType3;
        private RadioButton rbType4;
        private RadioButton rbLoad;
        private RadioButton rbNew;
        private Label lblObjType;
        private System.ComponentModel.Container components = null;

        public ProjectForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.gbOptNew = new System.Windows.Forms.GroupBox();
            this.btnNew = new System.Windows.Forms.Button();
            this.rbType4 = new System.Windows.Forms.RadioButton();
            this.rbType3 = new System.Windows.Forms.RadioButton();
            this.rbType2 = new System.Windows.Forms.RadioButton();
            this.rbType1 = new System.Windows.Forms.RadioButton();
            this.lblObjType = new System.Windows.Forms.Label();
            this.txtCssFiles = new System.Windows.Forms.TextBox();
            this.lblCssFiles = new System.Windows.Forms.Label();
            this.btnRootDir = new System.Windows.Forms.Button();
            this.txtRootDir = new System.Windows.Forms.TextBox();
            this.lblRoot = new System.Windows.Forms.Label();
            this.gbStart = new System.Windows.Forms.GroupBox();
            this.rbLoad = new System.Windows.Forms.RadioButton();
            this.rbNew = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.gbOptLoad = new System.Windows.Forms.GroupBox();
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnBrowsePath = new System.Windows.Forms.Button();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.lblLoadPath = new System.Windows.Forms.Label();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
            this.gbOptNew.SuspendLayout();
            this.gbStart.SuspendLayout();
            this.gbOptLoad.SuspendLayout();
            base.SuspendLayout();
            this.gbOptNew.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.gbOptNew.BackColor = System.Drawing.Color.Transparent;
            this.gbOptNew.Controls.Add(this.btnNew);
            this.gbOptNew.Controls.Add(this.rbType4);
            this.gbOptNew.Controls.Add(this.rbType3);
            this.gbOptNew.Controls.Add(this.rbType2);
            this.gbOptNew.Controls.Add(this.rbType1);
            this.gbOptNew.Controls.Add(this.lblObjType);
            this.gbOptNew.Controls.Add(this.txtCssFiles);
            this.gbOptNew.Controls.Add(this.lblCssFiles);
            this.gbOptNew.Controls.Add(this.btnRootDir);
            this.gbOptNew.Controls.Add(this.txtRootDir);
            this.gbOptNew.Controls.Add(this.lblRoot);
            this.gbOptNew.Location = new System.Drawing.Point(4, 0x6c);
            this.gbOptNew.Name = "gbOptNew";
            this.gbOptNew.Size = new System.Drawing.Size(0x2ec, 0xe4);
            this.gbOptNew.TabIndex = 2;
            this.gbOptNew.TabStop = false;
            this.gbOptNew.Text = "Options";
            this.btnNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnNew.Location = new System.Drawing.Point(20, 0xc0);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(0xac, 0x17);
            this.btnNew.TabIndex = 10;
            this.btnNew.Text = "&Create New {0}";
            this.btnNew.Click += new System.EventHandler(this.OnNewCommand);
            this.rbType4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbType4.Location = new System.Drawing.Point(0x178, 0xa4);
            this.rbType4.Name = "rbType4";
            this.rbType4.Size = new System.Drawing.Size(0x90, 0x10);
            this.rbType4.TabIndex = 9;
            this.rbType4.Text = "Page Context Menu";
            this.rbType4.Visible = false;
            this.rbType3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbType3.Location = new System.Drawing.Point(260, 0xa4);
            this.rbType3.Name = "rbType3";
            this.rbType3.Size = new System.Drawing.Size(0x6c, 0x10);
            this.rbType3.TabIndex = 8;
            this.rbType3.Text = "Context Menu";
            this.rbType3.Visible = false;
            this.rbType2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbType2.Location = new System.Drawing.Point(0x94, 0xa4);
            this.rbType2.Name = "rbType2";
            this.rbType2.Size = new System.Drawing.Size(0x6c, 0x10);
            this.rbType2.TabIndex = 7;
            this.rbType2.Text = "Vertical menu";
            this.rbType2.Visible = false;
            this.rbType1.Checked = true;
            this.rbType1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbType1.Location = new System.Drawing.Point(0x1c, 0xa4);
            this.rbType1.Name = "rbType1";
            this.rbType1.Size = new System.Drawing.Size(0x70, 0x10);
            this.rbType1.TabIndex = 6;
            this.rbType1.TabStop = true;
            this.rbType1.Text = "Horizontal menu";
            this.rbType1.Visible = false;
            this.lblObjType.Location = new System.Drawing.Point(12, 140);
            this.lblObjType.Name = "lblObjType";
            this.lblObjType.Size = new System.Drawing.Size(0x160, 0x10);
            this.lblObjType.TabIndex = 5;
            this.lblObjType.Text = "Please select the type of the control:";
            this.lblObjType.Visible = false;
            this.txtCssFiles.Location = new System.Drawing.Point(20, 0x70);
            this.txtCssFiles.Name = "txtCssFiles";
            this.txtCssFiles.Size = new System.Drawing.Size(0x1c8, 20);
            this.txtCssFiles.TabIndex = 4;
            this.txtCssFiles.Text = "";
            this.lblCssFiles.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.lblCssFiles.Location = new System.Drawing.Point(20, 0x4c);
            this.lblCssFiles.Name = "lblCssFiles";
            this.lblCssFiles.Size = new System.Drawing.Size(0x2cc, 0x20);
            this.lblCssFiles.TabIndex = 3;
            this.lblCssFiles.Text = "provide CSS file";
            this.btnRootDir.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRootDir.Location = new System.Drawing.Point(400, 50);
            this.btnRootDir.Name = "btnBrowseRoot";
            this.btnRootDir.TabIndex = 2;
            this.btnRootDir.Text = "&Browse";
            this.btnRootDir.Click += new System.EventHandler(this.OnBrowseRootCommand);
            this.txtRootDir.Location = new System.Drawing.Point(20, 0x34);
            this.txtRootDir.Name = "txtRootDir";
            this.txtRootDir.Size = new System.Drawing.Size(380, 20);
            this.txtRootDir.TabIndex = 1;
            this.txtRootDir.Text = "";
            this.lblRoot.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.lblRoot.Location = new System.Drawing.Point(20, 20);
            this.lblRoot.Name = "lblRoot";
            this.lblRoot.Size = new System.Drawing.Size(0x2cc, 0x20);
            this.lblRoot.TabIndex = 0;
            this.lblRoot.Text = "provide root directory";
            this.gbStart.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.gbStart.BackColor = System.Drawing.Color.Transparent;
            this.gbStart.Controls.Add(this.rbLoad);
            this.gbStart.Controls.Add(this.rbNew);
            this.gbStart.Controls.Add(this.label1);
            this.gbStart.Location = new System.Drawing.Point(4, 4);
            this.gbStart.Name = "gbStart";
            this.gbStart.Size = new System.Drawing.Size(0x2ec, 0x60);
            this.gbStart.TabIndex = 10;
            this.gbStart.TabStop = false;
            this.gbStart.Text = "Start";
            this.rbLoad.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbLoad.Location = new System.Drawing.Point(0x1c, 60);
            this.rbLoad.Name = "rbLoad";
            this.rbLoad.Size = new System.Drawing.Size(0x158, 0x10);
            this.rbLoad.TabIndex = 2;
            this.rbLoad.Text = "Load an existing {0} that I previously built";
            this.rbLoad.CheckedChanged += new System.EventHandler(this.OnActionChanged);
            this.rbNew.Checked = true;
            this.rbNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbNew.Location = new System.Drawing.Point(0x1c, 40);
            this.rbNew.Name = "rbNew";
            this.rbNew.Size = new System.Drawing.Size(0x158, 0x10);
            this.rbNew.TabIndex = 1;
            this.rbNew.TabStop = true;
            this.rbNew.Text = "Build a new {0} from ground up";
            this.rbNew.CheckedChanged += new System.EventHandler(this.OnActionChanged);
            this.label1.Location = new System.Drawing.Point(0x10, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0xa4, 0x10);
            this.label1.TabIndex = 0;
            this.label1.Text = "I would like to:";
            this.gbOptLoad.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.gbOptLoad.BackColor = System.Drawing.Color.Transparent;
            this.gbOptLoad.Controls.Add(this.btnLoad);
            this.gbOptLoad.Controls.Add(this.btnBrowsePath);
            this.gbOptLoad.Controls.Add(this.txtPath);
            this.gbOptLoad.Controls.Add(this.lblLoadPath);
            this.gbOptLoad.Location = new System.Drawing.Point(4, 0x158);
            this.gbOptLoad.Name = "gbOptLoad";
            this.gbOptLoad.Size = new System.Drawing.Size(0x2ec, 0x74);
            this.gbOptLoad.TabIndex = 3;
            this.gbOptLoad.TabStop = false;
            this.gbOptLoad.Text = "Options";
            this.gbOptLoad.Visible = false;
            this.btnLoad.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnLoad.Location = new System.Drawing.Point(20, 80);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(0xac, 0x17);
            this.btnLoad.TabIndex = 11;
            this.btnLoad.Text = "&Load Menu";
            this.btnLoad.Click += new System.EventHandler(this.OnLoadCommand);
            this.btnBrowsePath.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnBrowsePath.Location = new System.Drawing.Point(400, 50);
            this.btnBrowsePath.Name = "btnBrowsePath";
            this.btnBrowsePath.TabIndex = 2;
            this.btnBrowsePath.Text = "&Browse";
            this.btnBrowsePath.Click += new System.EventHandler(this.OnBrowsePathCommand);
            this.txtPath.Location = new System.Drawing.Point(20, 0x34);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(380, 20);
            this.txtPath.TabIndex = 1;
            this.txtPath.Text = "";
            this.lblLoadPath.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.lblLoadPath.Location = new System.Drawing.Point(20, 20);
            this.lblLoadPath.Name = "lblLoadPath";
            this.lblLoadPath.Size = new System.Drawing.Size(0x2cc, 0x20);
            this.lblLoadPath.TabIndex = 0;
            this.lblLoadPath.Text = "provide root directory";
            base.Controls.Add(this.gbOptLoad);
            base.Controls.Add(this.gbOptNew);
            base.Controls.Add(this.gbStart);
            base.Name = "ProjectForm";
            base.Size = new System.Drawing.Size(0x2fa, 0x19e);
            this.gbOptNew.ResumeLayout(false);
            this.gbStart.ResumeLayout(false);
            this.gbOptLoad.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Both start radio buttons raise this, once for the button unchecked and once for the one
        /// checked; the checks read the final state, so the result is the same either way.
        /// </summary>
        private void OnActionChanged(object sender, EventArgs e)
        {
            if (this.rbNew.Checked)
            {
                this.gbOptNew.Visible = true;
                this.gbOptLoad.Visible = false;
            }
            else if (this.rbLoad.Checked)
            {
                this.gbOptNew.Visible = false;
                this.gbOptLoad.Visible = true;
            }
        }

        private void OnNewCommand(object sender, EventArgs e)
        {
            // A root directory is required, and whitespace-only input counts as empty; focus goes
            // back to that box.
            if (this.txtRootDir.Text.Trim() == string.Empty)
            {
                MessageBoxes.InformationBox.Show(this, "Please enter the root directory of your web application.");
                this.txtRootDir.Focus();
            }
            else
            {
                VELTELIX.Web.WebControl control = null;
                // Each host type builds its own control; only the navigator host, the
                // CalendarBuilderForm2 host and the final fallback pass the selected template
                // name, while the rest pass null.
                if (this.Host is NavigatorBuilderForm)
                {
                    BaseNavigator navigator = null;
                    // A builder of Unknown kind creates the control from the chosen template name;
                    // any other kind gets a navigator from the factory for that kind. Either way
                    // the new navigator starts 200 pixels wide.
                    NavigatorBuilderForm builder = NavigatorBuilderForm.FindBuilder(this);
                    TemplateKind builderKind = builder.Kind;
                    if (builderKind == TemplateKind.Unknown)
                    {
                        navigator = (BaseNavigator) builder.CreateControl(this.GetMenuType());
                    }
                    else
                    {
                        navigator = NavigatorFactory.CreateNavigator(builderKind);
                    }
                    navigator.Width = System.Web.UI.WebControls.Unit.Parse("200px");
                    control = navigator;
                }
                else if (this.Host is CalendarBuilderForm2)
                {
                    control = (VELTELIX.Web.Calendar) this.Host.CreateControl(this.GetMenuType());
                }
                else if (this.Host is ProgressBarBuilder)
                {
                    control = (VELTELIX.Web.ProgressBar) this.Host.CreateControl(null);
                }
                else if (this.Host is DialogBuilder)
                {
                    control = (VELTELIX.Web.Dialog) this.Host.CreateControl(null);
                }
                else if (this.Host is CalendarBuilderForm)
                {
                    control = (VELTELIX.Web.Grid) this.Host.CreateControl(null);
                }
                else if (this.Host is SplitterEditorProvider)
                {
                    control = (VELTELIX.Web.Splitter) this.Host.CreateControl(null);
                }
                else if (this.Host is ToolBarDemo)
                {
                    control = (VELTELIX.Web.ToolBar) this.Host.CreateControl(null);
                }
                else if (this.Host is EditorBuilder)
                {
                    control = (VELTELIX.Web.Editor) this.Host.CreateControl(null);
                }
                else if (this.Host is ColorPickerBuilderForm)
                {
                    control = (VELTELIX.Web.ColorPicker) this.Host.CreateControl(null);
                }
                else
                {
                    control = (VELTELIX.Web.WebControl) this.Host.CreateControl(this.GetMenuType());
                }
                // The trimmed root is stored on the control; the CSS file is set only when one was
                // typed, otherwise the control keeps its own value.
                control.DesignOptions.ApplicationRoot = this.txtRootDir.Text.Trim();
                string cssFile = this.txtCssFiles.Text.Trim();
                if (cssFile != string.Empty)
                {
                    control.CssFile = cssFile;
                }
                this.Host.EditedControl = control;
                this.Host.SelectTab("tabMain", true);
                // A created control starts marked modified, while a loaded one starts unmodified.
                this.Host.IsModified = true;
            }
        }

        /// <summary>
        /// Reads the whole file at txtPath, parses it into a control and accepts it only if its
        /// kind matches the host. Context menu kinds are folded into Unknown so they match a
        /// navigator builder of Unknown kind. For a non-navigator host builderKind is Unknown, and
        /// a throwaway control is created for the selected template so its type can be compared
        /// with the loaded one. Any exception thrown while reading, parsing or assigning, such as
        /// for an empty or missing path, is shown in an error box.
        /// </summary>
        private void OnLoadCommand(object sender, EventArgs e)
        {
            NavigatorBuilderForm builder = this.Host as NavigatorBuilderForm;
            try
            {
                using (StreamReader reader = new StreamReader(this.txtPath.Text))
                {
                    string xmlText = reader.ReadToEnd();
                    System.Web.UI.Control c = DesignHost.Instance.FromText(xmlText);
                    TemplateKind menuType = NavigatorFactory.GetKind(c);
                    if ((menuType == TemplateKind.PageContextMenu) || (menuType == TemplateKind.ContextMenu))
                    {
                        menuType = TemplateKind.Unknown;
                    }
                    TemplateKind builderKind = builder == null ? TemplateKind.Unknown : builder.Kind;
                    // other builders: the control must be of the kind the builder creates
                    if (menuType != builderKind || (builder == null && !this.Host.CreateControl(this.GetMenuType()).GetType().IsInstanceOfType(c)))
                    {
                        MessageBoxes.ErrorBox.Show(this, string.Format("Can not load {0} with {1} Builder.", c.GetType().Name, this.Host.FormattedControlName));
                    }
                    else
                    {
                        this.Host.EditedControl = (VELTELIX.Web.WebControl) c;
                        this.Host.SelectTab("tabMain", true);
                        this.Host.IsModified = false;
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBoxes.ErrorBox.Show(this, exception.Message);
            }
        }

        private void OnBrowseRootCommand(object sender, EventArgs e)
        {
            string desc = "Please choose the root directory of your Web application. ";
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = desc;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.txtRootDir.Text = dlg.SelectedPath;
                }
            }
        }

        /// <summary>
        /// The load group is moved onto the new group's position, since only one of them is visible
        /// at a time; captions carrying the {0} placeholder go through Translate, including texts
        /// read back from the radio buttons and command buttons.
        /// </summary>
        public override void UpdateTitle()
        {
            base.UpdateTitle();
            this.gbOptLoad.Top = this.gbOptNew.Top;
            this.lblRoot.Text = this.Translate("Please provide the root directory of your Web project. This directory will be used as the base directory of all external files, such as image files or CSS file used by the {0} control.");
            this.lblCssFiles.Text = this.Translate("Optionally, you can also provide the CSS file name if you plan to use CSS class with the {0}. The path should be a relative path. Use '~' to represent the application root.");
            this.lblLoadPath.Text = this.Translate("Please provide the path of the {0} file you want to load.");
            // All four type buttons are hidden first, then the first ones are shown with the
            // template ids: two ids reveal rbType1 and rbType2, and ids beyond the fourth are
            // ignored. A null result leaves every type button hidden and lblObjType as it was.
            string[] menuTypeNames = this.Host.GetTemplateIds();
            RadioButton[] buttons = new RadioButton[] { this.rbType1, this.rbType2, this.rbType3, this.rbType4 };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Visible = false;
            }
            if (menuTypeNames != null)
            {
                this.lblObjType.Visible = true;
                for (int i = 0; i < buttons.Length; i++)
                {
                    if (i < menuTypeNames.Length)
                    {
                        buttons[i].Visible = true;
                        buttons[i].Text = menuTypeNames[i];
                    }
                }
            }
            this.rbNew.Text = this.Translate(this.rbNew.Text);
            this.rbLoad.Text = this.Translate(this.rbLoad.Text);
            this.btnNew.Text = this.Translate(this.btnNew.Text);
            this.btnLoad.Text = this.Translate(this.btnLoad.Text);
        }

        /// <summary>
        /// The page is enabled only while no control is being edited, and it then puts the cursor
        /// in the root directory box.
        /// </summary>
        public override void RefreshState()
        {
            this.Enabled = this.Host.EditedControl == null;
            if (this.Enabled)
            {
                this.txtRootDir.Focus();
            }
        }

        /// <summary>
        /// Picking a file loads it at once through the same handler as the Load button.
        /// </summary>
        private void OnBrowsePathCommand(object sender, EventArgs e)
        {
            this.dlgOpen.Filter = this.Translate("EO.Web {0} File|*.EO.{0}.ascx|All Files|*.*");
            if (this.dlgOpen.ShowDialog(this) == DialogResult.OK)
            {
                this.txtPath.Text = this.dlgOpen.FileName;
                this.OnLoadCommand(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// After the base clearing, empties the root, CSS and load path boxes; the radio choices
        /// are left as they are.
        /// </summary>
        public override void ClearControl()
        {
            base.ClearControl();
            this.txtRootDir.Clear();
            this.txtCssFiles.Clear();
            this.txtPath.Clear();
        }

        /// <summary>
        /// Returns the Text of the first checked type button, whether or not it is visible, and
        /// null only when none is checked; rbType1 starts checked. The text is either a template id
        /// set by UpdateTitle or the designer's default caption.
        /// </summary>
        private string GetMenuType()
        {
            RadioButton[] buttons = new RadioButton[] { this.rbType1, this.rbType2, this.rbType3, this.rbType4 };
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Checked)
                {
                    return buttons[i].Text;
                }
            }
            return null;
        }
    }
}
