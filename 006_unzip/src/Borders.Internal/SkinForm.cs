/*
 * A template-picker page that lists the host's available skin templates, previews the selected
 * one, and applies it to the edited control through the owning builder. Skin ids the host reports
 * as free are shown with " (Free)" appended, and the suffix is stripped before any lookup.
 * UpdateTitle creates the preview handle, translates the labels and loads the list once.
 * RefreshState makes sure a selection exists and renders its preview. ClearControl resets the page
 * so the next load reads the templates again and the template prompt in CanValidate can appear
 * again.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using VELTELIX.Web;

namespace Borders.Internal
{
    /// <summary>
    /// Summary description for SkinForm.
    /// </summary>
    internal class SkinForm : DesignerBaseControl
    {

        public SkinForm()
        {
            // InitializeComponent here never assigns components, so Dispose finds it null and
            // skips it.
            this.components = null;

            // Required for Windows Form Designer support
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            if (this.previewHandle != null)
            {
                this.previewHandle.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.panPreview = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.lbSkins = new System.Windows.Forms.ListBox();
            this.panSkin = new System.Windows.Forms.Panel();
            this.btnApply = new System.Windows.Forms.Button();
            this.lkHow = new System.Windows.Forms.LinkLabel();
            this.lblSkin = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.panPreview);
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.lbSkins);
            this.panel1.Location = new System.Drawing.Point(8, 64);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(878, 360);
            this.panel1.TabIndex = 1;
            // 
            // panPreview
            // 
            this.panPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panPreview.Location = new System.Drawing.Point(163, 0);
            this.panPreview.Name = "panPreview";
            this.panPreview.Size = new System.Drawing.Size(715, 360);
            this.panPreview.TabIndex = 5;
            this.panPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(160, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 360);
            this.splitter1.TabIndex = 4;
            this.splitter1.TabStop = false;
            // 
            // lbSkins
            // 
            this.lbSkins.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbSkins.IntegralHeight = false;
            this.lbSkins.Location = new System.Drawing.Point(0, 0);
            this.lbSkins.Name = "lbSkins";
            this.lbSkins.Size = new System.Drawing.Size(160, 360);
            this.lbSkins.TabIndex = 3;
            this.lbSkins.SelectedIndexChanged += new System.EventHandler(this.lbSkins_SelectedIndexChanged);
            this.lbSkins.DoubleClick += new System.EventHandler(this.lbSkins_DoubleClick);
            // 
            // panSkin
            // 
            this.panSkin.Location = new System.Drawing.Point(0, 0);
            this.panSkin.Name = "panSkin";
            this.panSkin.TabIndex = 0;
            // 
            // btnApply
            // 
            this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnApply.Location = new System.Drawing.Point(8, 32);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(276, 23);
            this.btnApply.TabIndex = 5;
            this.btnApply.Text = "&Create From Selected Template";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // lkHow
            // 
            this.lkHow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lkHow.Location = new System.Drawing.Point(724, 36);
            this.lkHow.Name = "lkHow";
            this.lkHow.Size = new System.Drawing.Size(152, 23);
            this.lkHow.TabIndex = 8;
            this.lkHow.TabStop = true;
            this.lkHow.Text = "How this {0} is created?";
            this.lkHow.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lkHow.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkHow_LinkClicked);
            // 
            // lblSkin
            // 
            this.lblSkin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSkin.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.lblSkin.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSkin.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.lblSkin.Location = new System.Drawing.Point(8, 4);
            this.lblSkin.Name = "lblSkin";
            this.lblSkin.Size = new System.Drawing.Size(880, 23);
            this.lblSkin.TabIndex = 9;
            this.lblSkin.Text = "Select one of the pre-built {0}s and then click \"Create From Selected Template\".";
            this.lblSkin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SkinForm
            // 
            this.Controls.Add(this.lblSkin);
            this.Controls.Add(this.lkHow);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.panel1);
            this.Name = "SkinForm";
            this.Size = new System.Drawing.Size(898, 434);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.ListBox lbSkins;
        private System.Windows.Forms.Panel panSkin;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panPreview;
        private System.Windows.Forms.LinkLabel lkHow;
        private System.Windows.Forms.Label lblSkin;
        private System.ComponentModel.IContainer components;
        private System.IDisposable previewHandle;

        /// <summary>
        /// The link and label texts both contain {0} placeholders and are passed through Translate.
        /// LoadSkins is guarded by skinsLoaded, so repeated calls do not rebuild the list.
        /// </summary>
        public override void UpdateTitle()
        {
            base.UpdateTitle();
            this.previewHandle = DesignHost.Instance.CreatePreview(this.panPreview);
            this.lkHow.Text = this.Translate(
                this.lkHow.Text);
            this.lblSkin.Text = this.Translate(
                this.lblSkin.Text);
            this.LoadSkins();
        }
        private bool templateSelected;
        private bool skinsLoaded = false;
        /// <summary>
        /// Runs at most once until ClearControl resets skinsLoaded. List order follows
        /// GetAvailableControls. A template counts as free when its ControlSkinID exactly equals
        /// one of the host's free ids; for example, free ids {"Blue"} turn the control "Blue" into
        /// the entry "Blue (Free)".
        /// </summary>
        private void LoadSkins()
        {
            if (this.skinsLoaded)
            {
                return;
            }
            this.skinsLoaded = true;
            this.lbSkins.Items.Clear();
            bool anyFree = false;
            // A null result is treated as having no free templates.
            string[] freeIds = this.Host.GetSkinIds();
            WebControl[] controls = this.Host.GetAvailableControls();
            for (int i = 0; i < controls.Length; i++)
            {
                WebControl control = controls[i];
                bool isFree = false;
                string skinId = control.ControlSkinID;
                if(freeIds!=null)
                {                 
                    foreach (string freeId in freeIds)
                    {
                        if (freeId == skinId)
                        {
                            isFree = true;
                            anyFree = true;
                            break;
                        }
                    }
                }
                if (isFree)
                {
                    skinId += FreeSuffix;
                }
                this.lbSkins.Items.Add(skinId);
            }
            // The license message is requested whenever no listed template is free, including when
            // the list is empty.
            if (anyFree == false)
            {
                this.Host.UpdateLicenseMessage();
            }
        }
        /// <summary>
        /// Needs a selected entry, and finds the owning builder from this control. A free entry
        /// shows a notice, has its suffix stripped and loads with the flag true, unless Ctrl is
        /// held. Any other entry loads with false. Afterwards the page records that a template was
        /// chosen and switches the builder to the "tabMain" tab.
        /// </summary>
        private void btnApply_Click(object sender, System.EventArgs e)
        {
            if (this.lbSkins.SelectedIndex < 0)
            {
                MessageBoxes.InformationBox.Show(this,
                    "Please select a skin.");
                return;
            }
            BaseBuilderForm builder = BaseBuilderForm.FindBuilder(this);
            string skinId = this.lbSkins.SelectedItem.ToString();
            if (skinId.EndsWith(FreeSuffix))
            {
                MessageBox.Show(this, "You have selected a free template. Free template must be used as is without any customization. Customizing a free template either triggers the license message, or has no effect at all.",
                    "Free Template", MessageBoxButtons.OK, MessageBoxIcon.Information);
                skinId = skinId.Substring(0, skinId.Length - FreeSuffix.Length);
                // ModifierKeys is read at click time, so Ctrl-clicking Apply, or
                // Ctrl-double-clicking the list, loads a free template with false.
                builder.LoadControl(skinId, ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) == 0));
            }
            else
            {
                builder.LoadControl(skinId, false);
            }
            this.templateSelected = true;
            builder.SelectTab("tabMain", true);
        }
        /// <summary>
        /// Assigning SelectedIndex = 0 raises SelectedIndexChanged, which renders the preview. When
        /// a selection already exists, the handler is called directly so the preview still
        /// refreshes. The list must hold at least one entry here, because setting index 0 on an
        /// empty ListBox throws.
        /// </summary>
        public override void RefreshState()
        {
            base.RefreshState();
            this.LoadSkins();
            if (this.lbSkins.SelectedIndex < 0)
            {
                this.lbSkins.SelectedIndex = 0;
            }
            else
             this.lbSkins_SelectedIndexChanged(null, null);
        }
        /// <summary>
        /// Shows a wait cursor until the finally block runs. The suffix is stripped, and every
        /// available control whose id matches is rendered against the edited control. The help
        /// topic is taken from the last match.
        /// </summary>
        private void lbSkins_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            WaitCursorScope waitCursor = new WaitCursorScope();
            try
            {
                if (this.lbSkins.SelectedIndex >= 0)
                {
                    string skinId = this.lbSkins.SelectedItem.ToString();
                    if (skinId.EndsWith(FreeSuffix))
                    {
                        skinId = skinId.Substring(0, skinId.Length - FreeSuffix.Length);
                    }
                    WebControl[] controls = this.Host.GetAvailableControls();
                    for (int i = 0; i < controls.Length; i++)
                    {
                        WebControl control = controls[i];
                        if (control.ControlSkinID == skinId)
                        {
                            DesignHost.Instance.RenderPreview(
                                this.previewHandle,
                                control,
                                this.EditedControl, Host.ResolvedRootPath);
                            // Each matching template must derive from AppearanceSettings, or the
                            // cast throws. When nothing matches, helpTopic keeps its previous
                            // value.
                            this.helpTopic = ((AppearanceSettings)control).Title;
                        }
                    }
                }
                // The link is shown only when a help topic is known.
                this.lkHow.Visible = (this.helpTopic != null);
            }
            finally
            {
                if (waitCursor != null)
                {
                    waitCursor.Dispose();
                }
            }
        }
        private string helpTopic;
        /// <summary>
        /// Appended with a leading space, for example "Blue" becomes "Blue (Free)". It is removed
        /// again by cutting off FreeSuffix.Length characters.
        /// </summary>
        const string FreeSuffix = " (Free)";

        /// <summary>
        /// Opens the topic recorded by the last preview, using the help title passed here.
        /// </summary>
        private void lkHow_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (this.helpTopic == null)
            {
                MessageBoxes.InformationBox.Show(this,
                    "Please select a skin.");
                return;
            }
            HelpLauncher.ShowHelpTopic(this,
                this.helpTopic, "VELTELIX.Web Help");
        }
        /// <summary>
        /// Arriving from "tabLicense" always passes. Otherwise the user is prompted only when Tag
        /// holds the boolean true and no template has been applied. Answering Yes allows leaving
        /// the page and No keeps the user here, and every other case passes.
        /// </summary>
        protected override bool CanValidate()
        {
            if (this.Host.PreviousTabName == "tabLicense")
            {
                return true;
            }
            if(this.Tag is bool)
            {
                if((bool)this.Tag ==true)
                {
                    if (this.templateSelected == false)
                    {
                        if (MessageBoxes.QuestionBox.Ask(this,
                            this.Translate("The easiest way to start a new {0} is to create from a pre-built template and then modify it. Are you sure you do not want to start with any of the pre-built one?"), "Select A Template") == DialogResult.Yes)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }            
            return true;
        }
        /// <summary>
        /// Clearing both flags makes the next LoadSkins rebuild the list and the next CanValidate
        /// prompt again. Setting Tag to null switches that prompt off until Tag is set to true
        /// again.
        /// </summary>
        public override void ClearControl()
        {
            this.templateSelected = false;
            this.skinsLoaded = false;
            this.Tag = null;
            base.ClearControl();
        }

        /// <summary>
        /// Behaves exactly like Apply, including the "Please select a skin." message when nothing
        /// is selected.
        /// </summary>
        private void lbSkins_DoubleClick(object sender, EventArgs e)
        {
            this.btnApply_Click(sender, e);
        }
    }
}
