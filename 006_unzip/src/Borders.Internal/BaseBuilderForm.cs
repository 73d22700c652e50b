/*
 * Hosts a tabbed builder window whose pages are designer controls. It can edit an existing web
 * control at design time, or run standalone to start a new project. Configure must run before the
 * form loads: it stores the source control and the editor name, and it creates a design-time host
 * when the control's site is in design mode. That host later decides how OK and Cancel behave. On
 * load, each tab is filled or removed, the source goes through the CloneControl hook, and a
 * starting tab is selected. Tab switches validate the page being left and initialize the page
 * entered, and subclasses supply the main page, copying and presets through virtual members.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;

namespace Borders.Internal
{
    /// <summary>
    /// Base for the concrete builders: its virtual members either return null, do nothing, or
    /// return their input, so a subclass that overrides none gets a window without a main tab that
    /// edits the source control directly.
    /// </summary>
    class BaseBuilderForm : System.Windows.Forms.Form
	{
		#region Constructor

		public BaseBuilderForm()
		{
			InitializeComponent();
		}

		#endregion
		
        /// <summary>
        /// The component container, which owns the timer, is disposed only on explicit disposal;
        /// during finalization only the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                    this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// A bottom panel holding OK and Cancel is docked below a tab control that fills the rest.
        /// The timer is created with the component container so that Dispose releases it, and
        /// KeyPreview lets OnKeyDown see Escape and Ctrl+F11 before the focused control does.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseBuilderForm));
            this.panBottom = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tabCtrl = new System.Windows.Forms.TabControl();
            this.tabProject = new System.Windows.Forms.TabPage();
            this.tabMain = new System.Windows.Forms.TabPage();
            this.tabPreview = new System.Windows.Forms.TabPage();
            this.tabSkin = new System.Windows.Forms.TabPage();
            this.tabLicense = new System.Windows.Forms.TabPage();
            this.tabDeploy = new System.Windows.Forms.TabPage();
            this.tmrSelf = new System.Windows.Forms.Timer(this.components);
            this.panBottom.SuspendLayout();
            this.tabCtrl.SuspendLayout();
            this.SuspendLayout();
            // 
            // panBottom
            // 
            this.panBottom.Controls.Add(this.btnCancel);
            this.panBottom.Controls.Add(this.btnOK);
            this.panBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panBottom.Location = new System.Drawing.Point(0, 406);
            this.panBottom.Name = "panBottom";
            this.panBottom.Size = new System.Drawing.Size(592, 32);
            this.panBottom.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(506, 9);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(84, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(414, 9);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(84, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tabCtrl
            // 
            this.tabCtrl.Controls.Add(this.tabProject);
            this.tabCtrl.Controls.Add(this.tabMain);
            this.tabCtrl.Controls.Add(this.tabPreview);
            this.tabCtrl.Controls.Add(this.tabSkin);
            this.tabCtrl.Controls.Add(this.tabLicense);
            this.tabCtrl.Controls.Add(this.tabDeploy);
            this.tabCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCtrl.Location = new System.Drawing.Point(0, 0);
            this.tabCtrl.Name = "tabCtrl";
            this.tabCtrl.SelectedIndex = 0;
            this.tabCtrl.Size = new System.Drawing.Size(592, 406);
            this.tabCtrl.TabIndex = 5;
            this.tabCtrl.SelectedIndexChanged += new System.EventHandler(this.tabCtrl_SelectedIndexChanged);
            // 
            // tabProject
            // 
            this.tabProject.Location = new System.Drawing.Point(4, 22);
            this.tabProject.Name = "tabProject";
            this.tabProject.Size = new System.Drawing.Size(584, 380);
            this.tabProject.TabIndex = 0;
            this.tabProject.Text = "Project";
            // 
            // tabMain
            // 
            this.tabMain.Location = new System.Drawing.Point(4, 22);
            this.tabMain.Name = "tabMain";
            this.tabMain.Size = new System.Drawing.Size(584, 380);
            this.tabMain.TabIndex = 1;
            this.tabMain.Text = "Main";
            // 
            // tabPreview
            // 
            this.tabPreview.Location = new System.Drawing.Point(4, 22);
            this.tabPreview.Name = "tabPreview";
            this.tabPreview.Size = new System.Drawing.Size(584, 380);
            this.tabPreview.TabIndex = 0;
            this.tabPreview.Text = "Preview";
            this.tabPreview.Visible = false;
            // 
            // tabSkin
            // 
            this.tabSkin.Location = new System.Drawing.Point(4, 22);
            this.tabSkin.Name = "tabSkin";
            this.tabSkin.Size = new System.Drawing.Size(584, 380);
            this.tabSkin.TabIndex = 0;
            this.tabSkin.Text = "Template";
            this.tabSkin.Visible = false;
            // 
            // tabLicense
            // 
            this.tabLicense.Location = new System.Drawing.Point(4, 22);
            this.tabLicense.Name = "tabLicense";
            this.tabLicense.Size = new System.Drawing.Size(584, 380);
            this.tabLicense.TabIndex = 2;
            this.tabLicense.Text = "Free License";
            // 
            // tabDeploy
            // 
            this.tabDeploy.Location = new System.Drawing.Point(4, 22);
            this.tabDeploy.Name = "tabDeploy";
            this.tabDeploy.Size = new System.Drawing.Size(584, 380);
            this.tabDeploy.TabIndex = 0;
            this.tabDeploy.Text = "Deploy";
            this.tabDeploy.Visible = false;
            // 
            // tmrSelf
            // 
            this.tmrSelf.Tick += new System.EventHandler(this.tmrSelf_Tick);
            // 
            // BaseBuilder
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(592, 446);
            this.Controls.Add(this.tabCtrl);
            this.Controls.Add(this.panBottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "BaseBuilder";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BaseBuilder";
            this.Activated += new System.EventHandler(this.BaseBuilder_Activated);
            this.Load += new System.EventHandler(this.BaseBuilder_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            this.panBottom.ResumeLayout(false);
            this.tabCtrl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		
        /// <summary>
        /// Must be called before the form is shown, because the Load handler reads the control and
        /// editor name stored here. A null control, or one without a design-mode site, leaves the
        /// host null, so HasDesignService is false and the window gets minimize and maximize boxes.
        /// </summary>
        public void Configure(VELTELIX.Web.WebControl c, string editorName)
        {
            _control = c;
            _editorName = editorName;
            if (_control != null && _control.Site != null && _control.Site.DesignMode)
                _designHost = new DesignTimeHost(_control.Site);
            else
            {
                this.MaximizeBox = true;
                this.MinimizeBox = true;
            }
        }
        /// <summary>
        /// Each tab either receives a designer control or is removed, so only tabs with content
        /// remain. The project tab is kept only when there is no source control.
        /// </summary>
        private void BaseBuilder_Load(object sender, System.EventArgs e)
        {
            DesignerBaseControl tab1 = null;
            if (_control == null)
            {
                tab1 = new ProjectForm();
                tabProject.Controls.Add(tab1);
            }
            else
                tabCtrl.TabPages.Remove(tabProject);

            // A null from CreateMainPage, which is what the base class returns, removes the main
            // tab.
            tab1 = CreateMainPage();
            if ( tab1 != null )
                tabMain.Controls.Add(tab1);
            else
                tabCtrl.TabPages.Remove(tabMain);

            if (_hidePreview)
                tabPreview.Controls.Add(new PreviewForm());
            else
                tabCtrl.TabPages.Remove(tabPreview);

            tabSkin.Controls.Add(new SkinForm());

            // The license panel is kept in a field so that UpdateLicenseMessage can rewrite its
            // text later; a null license text removes the tab.
            string license = GetLicenseText();
            if (license != null)
            {
                MenuLicenseForm p = new MenuLicenseForm();
                this._licensePanel = p;
                p.Rtf = license;
                tabLicense.Controls.Add(p);
            }
            else
                tabCtrl.TabPages.Remove(tabLicense);

            tabDeploy.Controls.Add(new DeployForm());

            foreach (TabPage tabPage in tabCtrl.TabPages)
                tabPage.UseVisualStyleBackColor = true;
            
            Version v = typeof(VELTELIX.Web.Control).Assembly.GetName().Version;
            _version = v.Major + "." + v.Minor + "." + v.Build;
            string isBasic = string.Empty;
            if (_showModeDescription)
                isBasic = ", " + (ModeSettings.IsBasicMode ? "Basic Mode, not all properties are shown" : ("Advanced Mode, all properties are shown"));
            Text = string.Format("EO.Web {0} Builder (V{1}{2})", _editorName, _version, isBasic);

            if (this._control != null)
            {
                // From here on, pages work on the object returned by CloneControl. Only OK at
                // design time copies it back into the source, through CopyControlSettings.
                _controlToDesign = CloneControl(_control);
                if (PathHelper.IsApplicationPathValid(_control.DesignOptions.ApplicationRoot))
                    _controlToDesign.DesignOptions.ApplicationRoot = _control.DesignOptions.ApplicationRoot;
                else
                {
                    // The user is asked for a folder only at design time, and only when neither
                    // the source's application root nor the host's root path is valid.
                    if (HasDesignService)
                    {
                        if (!PathHelper.IsApplicationPathValid(DesignRootPath))
                            _controlToDesign.DesignOptions.ApplicationRoot = AskForApplicationPath();
                    }
                }
                SelectTab("tabMain");
            }
            else
            {
                // Standalone start: OK becomes Start Over and stays disabled until EditedControl
                // is set to a non-null control.
                btnOK.Text = "&Start Over";
                btnOK.Enabled = false;
                btnCancel.Text = "&Close";
                SelectTab("tabProject");
            }
            tabMain.Text = _editorName;
            // SelectTab above also sets this flag. Until one of them runs, tab-change events
            // raised while tabs are added or removed return early.
            _tabCtrlInited = true;
        }

        /// <summary>
        /// The control returned here becomes the content of the main tab.
        /// </summary>
        protected virtual DesignerBaseControl CreateMainPage()
        {
            return null;
        }

        /// <summary>
        /// The base returns the same instance, so pages edit the source control directly.
        /// </summary>
        protected virtual VELTELIX.Web.WebControl CloneControl(VELTELIX.Web.WebControl obj)
        {
            return obj;
        }

        /// <summary>
        /// Called only from OK at design time, with the source control as target and the edited
        /// control as template.
        /// </summary>
        protected virtual void CopyControlSettings(VELTELIX.Web.WebControl target, VELTELIX.Web.WebControl template)
        {
        }

        public virtual void LoadControl(string skinName,bool singleObject)
        {
        }

        public virtual void ConfigureSaveDialog(System.Windows.Forms.SaveFileDialog dlg)
        {
        }

        /// <summary>
        /// The base returns null from this and the following preset and factory hooks.
        /// </summary>
        public virtual VELTELIX.Web.WebControl[] GetAvailableControls()
        {
            return null;
        }

        public virtual string[] GetSkinIds()
        {
            return null;
        }

        public virtual string[] GetTemplateIds()
        {
            return null;
        }

        public virtual object CreateControl(string licenseName)
        {
            return null;
        }

        /// <summary>
        /// Editor name after Launcher.NormalizeMode; used in the folder prompt and in
        /// FormatMessage.
        /// </summary>
        public string FormattedControlName
        {
            get { return Launcher.NormalizeMode(_editorName); }
        }

        public VELTELIX.Web.WebControl SourceControl
        {
            get { return _control; }
        }

        public VELTELIX.Web.WebControl EditedControl
        {
            get { return _controlToDesign; }
            // Also enables OK only for a non-null control; Start Over sets this to null, which
            // disables OK again.
            set
            {
                _controlToDesign = value;
                btnOK.Enabled = (_controlToDesign != null);
            }
        }

        /// <summary>
        /// Goes from a control to its form and, for a child form, to that form's parent. Returns
        /// null when the resulting form is not a builder.
        /// </summary>
        public static BaseBuilderForm FindBuilder(Control control)
        {
            Form f = control.FindForm();
            if (f.ParentForm != null)
                f = f.ParentForm;
                
            return f as BaseBuilderForm;
        }
          
        internal DesignTimeHost DesignService
        {
            get { return _designHost; }
        }

        public bool HasDesignService
        {
            get { return _designHost != null; }
        }

        public string DesignRootPath
        {
            get
            {
                return _designHost == null ? null : _designHost.RootPath;
            }
        }

        public bool IsModified
        {
            get { return _fileChanged; }
            set { _fileChanged = value; }
        }

        public bool HidePreview
        {
            get { return _hidePreview; }
            set { _hidePreview = value; }
        }

        public bool ShowModeDescription
        {
            get { return _showModeDescription; }
            set { _showModeDescription = value; }
        }

        /// <summary>
        /// Also marks the tabs as initialized, so the change event raised by this selection is
        /// handled. The tag is placed on the page's first control before selecting, so that control
        /// can read it during InitializeControl. A name that matches no remaining tab selects
        /// nothing.
        /// </summary>
        public void SelectTab(string tabToShow, object tabTag)
        {
            _tabCtrlInited = true;            
            System.Collections.IEnumerator ie = tabCtrl.TabPages.GetEnumerator();
            while (ie.MoveNext())
            {
                TabPage tabPage = (TabPage)ie.Current;
                if (tabPage.Name == tabToShow)
                {
                    tabPage.Controls[0].Tag = tabTag;
                    tabCtrl.SelectedTab = tabPage;
                    break;
                }
            }
        }

        public void SelectTab(string tabToShow)
        {
            SelectTab(tabToShow, null);
        }

        /// <summary>
        /// Returns No when nothing is being edited or nothing has changed, which lets the caller go
        /// ahead. Yes switches to the Deploy tab so the user can save, and the caller stops. Cancel
        /// is returned unchanged and also stops the caller.
        /// </summary>
        private DialogResult OpenNewProject(string newOrStart)
        {
            if (_controlToDesign == null)
                return DialogResult.No;

            if (_fileChanged)
            {
                DialogResult dlgRes = MessageBox.Show(this, string.Format("{0} has been changed, do you want to save the {0} before " + newOrStart + "?", _editorName), Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dlgRes == DialogResult.Yes)
                {
                    SelectTab("tabDeploy");
                    return DialogResult.Yes;
                }
                return dlgRes;
            }
            else
                return DialogResult.No;
        }

        /// <summary>
        /// At design time, OK copies the edits back and closes with OK. Standalone, it starts over
        /// only when OpenNewProject returns No.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            if (HasDesignService)
            {
                CopyControlSettings(_control, _controlToDesign);
                DialogResult = DialogResult.OK;
            }
            else
            {
                if (OpenNewProject("starting over") == DialogResult.No)
                {
                    EditedControl = null;
                    // With no current page, the handler skips validation and simply initializes
                    // the project page.
                    _newTab = null;
                    System.Collections.IEnumerator ie = tabCtrl.TabPages.GetEnumerator();
                    while (ie.MoveNext())
                    {
                        ((DesignerBaseControl)((TabPage)ie.Current).Controls[0]).ClearControl();
                    }
                    SelectTab("tabProject");
                    // Called directly because re-selecting a tab that is already selected raises
                    // no change event, yet the project page still needs InitializeControl.
                    tabCtrl_SelectedIndexChanged(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// If the page being left fails Validate, the selection is forced back to it. The nested
        /// event this raises finds the page equal to _newTab and does nothing, so the new page is
        /// never initialized.
        /// </summary>
        private void tabCtrl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!_tabCtrlInited)
                return;

            try
            {
                // While this is true, the Activated handler starts the timer instead of calling
                // this method again.
                _ignoreTabChangedEvent = true;

                TabPage tabPage = tabCtrl.SelectedTab;
                // Skips the current page and any empty page, so repeated calls for the same
                // selection do nothing.
                if (tabPage != null && tabPage != _newTab && tabPage.Controls.Count > 0)
                {
                    if (tabPage.Controls[0] is DesignerBaseControl)
                    {
                        if (_newTab != null)
                        {
                            // Recorded before validation, so it holds the attempted page even when
                            // validation sends the user back.
                            _lastTab = tabPage;
                            if (!((DesignerBaseControl)_newTab.Controls[0]).Validate())
                            {
                                tabCtrl.SelectedTab = _newTab;
                                return;
                            }
                        }
                        _newTab = tabPage;
                        ((DesignerBaseControl)tabPage.Controls[0]).InitializeControl();
                    }
                }
            }
            finally
            {
                _ignoreTabChangedEvent = false;
            }
        }

        /// <summary>
        /// At design time, Cancel closes without copying any edits. Standalone, it closes only when
        /// OpenNewProject returns No; Yes or Cancel keeps the window open.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            if (HasDesignService)
            {
                DialogResult = DialogResult.Cancel;
                return;
            }

            if (OpenNewProject("exit") == DialogResult.No)
                Close();
        }

        /// <summary>
        /// Calling the tab handler on activation has an effect only when the selected page differs
        /// from the one last initialized. Before the tabs are initialized, or while the handler is
        /// running, the timer retries instead.
        /// </summary>
        private void BaseBuilder_Activated(object sender, System.EventArgs e)
        {
            if (_tabCtrlInited && !_ignoreTabChangedEvent)
                tabCtrl_SelectedIndexChanged(this, System.EventArgs.Empty);
            else
                tmrSelf.Enabled = true;
        }

        /// <summary>
        /// Escape goes through Cancel, including its save prompt when standalone. Ctrl+F11 opens
        /// the web view's debug UI.
        /// </summary>
        private void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Escape)
                btnCancel_Click(this, System.EventArgs.Empty);
            else if (e.KeyCode == Keys.F11
                && (Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                VELTELIX.WebBrowser.WebView.ShowDebugUI();
            }
        }

        /// <summary>
        /// Static, so a folder chosen once is reused by every builder in the process without asking
        /// again.
        /// </summary>
        private static string _controlApplicationPath;
        
        /// <summary>
        /// Returns the cached folder when there is one. Otherwise it shows a folder browser; OK
        /// caches the choice, while cancelling shows a notice and returns null. A null leaves the
        /// cache empty, so the next call asks again.
        /// </summary>
        private string AskForApplicationPath()
        {
            if (_controlApplicationPath != null)
                return _controlApplicationPath;


            FolderBrowserDialog dlg = new FolderBrowserDialog();
            try
            {
                dlg.ShowNewFolderButton = false;
                dlg.SelectedPath = _controlApplicationPath;
                dlg.Description = string.Format("Please tell {0} Builder the root directory of the your Web application. you can change this path later by modifying the DesignOptions.ApplicationPath property.", FormattedControlName);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    _controlApplicationPath = dlg.SelectedPath;
                    return _controlApplicationPath;
                }
                else
                {
                    MessageBox.Show(null,"Image browser and preview may not work correctly without knowing the application root path. You may specify the root path later by modifying the DesignOptions.ApplicationPath property.", Text
					  , MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return null;
                }
            }
            finally
            {
                if (dlg != null)
                    dlg.Dispose();
            }            
        }

        /// <summary>
        /// At design time this is the host's root path. Standalone, it is the Caption of the edited
        /// control, which must be a HostedControl or the cast throws. It is null when nothing is
        /// being edited.
        /// </summary>
        public string ResolvedRootPath
        {
            get 
            {
                if (HasDesignService)
                    return DesignRootPath;
                else if (_controlToDesign != null)
                    return ((HostedControl)_controlToDesign).Caption;
                else 
                    return null;
            }
        }

        public PreviewOptions PreviewOptions
        {
            // A new instance is built on each read, so it always reflects the current root path.
            get { return new PreviewOptions(ResolvedRootPath); }
        }

        /// <summary>
        /// Replaces {0} with the formatted name: for a formatted name "Grid", "{0} Builder" gives
        /// "Grid Builder".
        /// </summary>
        public string FormatMessage(string f)
        {
            return string.Format(f, FormattedControlName);
        }

		/// <summary>
		/// Keeps ticking until the tabs are initialized, then stops itself and runs the tab handler
		/// once.
		/// </summary>
		private void tmrSelf_Tick(object sender, EventArgs e)
		{
			if (_tabCtrlInited)
			{
				this.tmrSelf.Enabled = false;
				tabCtrl_SelectedIndexChanged(this, EventArgs.Empty);
			}

		}

		public string CurrentTabName
		{
			// Name of the page most recently initialized; null before any page is initialized or
			// after Start Over.
			get { return _newTab == null ? null : _newTab.Name; }
		}
		public string PreviousTabName
		{
			// Name of the page most recently entered while another page was current.
			get { return _lastTab == null ? null : _lastTab.Name; }
		}

        /// <summary>
        /// Reads the executing assembly's manifest resource with a single Read call and decodes it
        /// as ASCII.
        /// </summary>
        protected string ReadEmbeddedText(string resFile)
        {
            System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream stream = assem.GetManifestResourceStream(resFile);
            try
            {
                Byte[] licenseBytes = new Byte[stream.Length];
                stream.Read(licenseBytes, 0, licenseBytes.Length);
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                return encoding.GetString(licenseBytes);
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }            
        }

        /// <summary>
        /// An override that returns null removes the license tab on load.
        /// </summary>
        public virtual string GetLicenseText()
        {
            return ReadEmbeddedText("EO.Web.Design.Common.license.rtf");
        }

        public void UpdateLicenseMessage()
        {
            // Does nothing when the license tab was not created; otherwise the text depends on
            // IsFreeLicenseAvailable, which is false in the base.
            if (_licensePanel != null)
            {
                if (IsFreeLicenseAvailable())
                    _licensePanel.PlainText = "This control is free.";
                else
                    _licensePanel.PlainText = "Free license is not available for this control type. Please check other controls.";
            }
        }

        public virtual bool IsFreeLicenseAvailable()
        {
            return false;
        }
        
		#region Fields

        /// <summary>
        /// Both are set by the caller before the form loads, because the Load handler reads them.
        /// </summary>
        private bool _showModeDescription;
        private bool _hidePreview;

        private System.Windows.Forms.Panel panBottom;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TabControl tabCtrl;
		private System.Windows.Forms.TabPage tabProject;
		private System.Windows.Forms.TabPage tabMain;
		private System.Windows.Forms.TabPage tabPreview;
		private System.Windows.Forms.TabPage tabSkin;
		private System.Windows.Forms.TabPage tabLicense;
		private System.Windows.Forms.TabPage tabDeploy;
		private System.Windows.Forms.Timer tmrSelf;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Non-null only at design time; it switches OK, Cancel and ResolvedRootPath between
        /// design-time and standalone behaviour.
        /// </summary>
        private DesignTimeHost _designHost;
        /// <summary>
        /// Set by pages through IsModified and checked by OpenNewProject before starting over or
        /// exiting.
        /// </summary>
        private bool _fileChanged;
        private string _editorName;
        private VELTELIX.Web.WebControl _control;
        private VELTELIX.Web.WebControl _controlToDesign;
        private string _version;
        private bool _tabCtrlInited;
        private bool _ignoreTabChangedEvent;
        /// <summary>
        /// The page last initialized; its control is validated before another page can take over.
        /// </summary>
        private TabPage _newTab;
        private TabPage _lastTab;
        private MenuLicenseForm _licensePanel;

		#endregion
	}
}
