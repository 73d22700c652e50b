/*
 * Shows the edited control in a PropertyGrid next to a live preview panel. OnLoad subscribes the
 * preview panel through DesignHost, and RefreshState binds the grid to the edited control and
 * pushes a preview update; each property change pushes another. If the control has no skin ID and
 * does not come from a template, a refresh asks once whether to start from a template and, on Yes,
 * switches to the skin tab. hasNagged limits this to one prompt until ClearControl resets it. The
 * toolbar switches the sort order or converts settings to a CSS class, and selecting a property
 * fills the help text and link.
 */
namespace Borders.Internal
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    internal class CalendarEditorForm : DesignerBaseControl
    {
        private IContainer components;
        private Label label1;
        private Label label2;
        private LinkLabel lkPropHelp;
        private Panel panel1;
        private PropertyGrid theGrid;
        private Panel panel2;
        private Panel panPreview;
        private Panel panHelp;
        private TextBox txtGridHelp;
        private Splitter splitter1;
        private Splitter splitter2;
        private ToolTip toolTip;
        private ToolBar toolBarGrid;
        private ToolBarButton btnCategorizedView;
        private ToolBarButton btnAlphbeticView;
        private ToolBarButton separatorButton;
        private ToolBarButton cssClassButton;
        /// <summary>
        /// Set in OnLoad and disposed with the form; it stays null until OnLoad runs, so earlier
        /// UpdatePreview calls receive null.
        /// </summary>
        private IDisposable previewSubscription;
        /// <summary>
        /// True once the template prompt has been shown for the current control; ClearControl sets
        /// it back to false so the next control can prompt again.
        /// </summary>
        private bool hasNagged;
        private ImageList imageList;

        public CalendarEditorForm()
        {
            this.InitializeComponent();
            // Overrides the true value that InitializeComponent sets; UpdateTitle sets it to false
            // again.
            this.theGrid.UseCompatibleTextRendering = true;
            this.theGrid.CommandsVisibleIfAvailable = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                // Null when the control is disposed without ever having been loaded.
                if (this.previewSubscription != null)
                {
                    this.previewSubscription.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.theGrid = new PropertyGrid();
            this.panel1 = new Panel();
            this.toolBarGrid = new ToolBar();
            this.btnCategorizedView = new ToolBarButton();
            this.btnAlphbeticView = new ToolBarButton();
            this.separatorButton = new ToolBarButton();
            this.cssClassButton = new ToolBarButton();
            this.splitter2 = new Splitter();
            this.panHelp = new Panel();
            this.lkPropHelp = new LinkLabel();
            this.label2 = new Label();
            this.txtGridHelp = new TextBox();
            this.splitter1 = new Splitter();
            this.panel2 = new Panel();
            this.panPreview = new Panel();
            this.label1 = new Label();
            this.toolTip = new ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.panHelp.SuspendLayout();
            this.panel2.SuspendLayout();
            base.SuspendLayout();
            this.theGrid.CommandsBackColor = Color.Gray;
            this.theGrid.CommandsVisibleIfAvailable = true;
            this.theGrid.Dock = DockStyle.Fill;
            this.theGrid.HelpVisible = false;
            this.theGrid.LargeButtons = false;
            this.theGrid.LineColor = SystemColors.ScrollBar;
            this.theGrid.Location = new Point(0, 0x1a);
            this.theGrid.Name = "theGrid";
            this.theGrid.Size = new Size(0x128, 0x93);
            this.theGrid.TabIndex = 0;
            this.theGrid.Text = "propertyGrid1";
            this.theGrid.ToolbarVisible = false;
            this.theGrid.ViewBackColor = SystemColors.Window;
            this.theGrid.ViewForeColor = SystemColors.WindowText;
            this.theGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.theGrid_PropertyValueChanged);
            this.theGrid.SelectedGridItemChanged += new SelectedGridItemChangedEventHandler(this.theGrid_SelectedGridItemChanged);
            this.panel1.Controls.Add(this.theGrid);
            this.panel1.Controls.Add(this.toolBarGrid);
            this.panel1.Controls.Add(this.splitter2);
            this.panel1.Controls.Add(this.panHelp);
            this.panel1.Dock = DockStyle.Left;
            this.panel1.Location = new Point(8, 0x1c);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0x128, 0xfc);
            this.panel1.TabIndex = 2;
            this.toolBarGrid.Appearance = ToolBarAppearance.Flat;
            this.toolBarGrid.Buttons.AddRange(new ToolBarButton[] { this.btnCategorizedView, this.btnAlphbeticView, this.separatorButton, this.cssClassButton });
            this.toolBarGrid.ButtonSize = new Size(0x10, 0x10);
            this.toolBarGrid.Divider = false;
            this.toolBarGrid.DropDownArrows = true;
            this.toolBarGrid.Location = new Point(0, 0);
            this.toolBarGrid.Name = "toolBarGrid";
            this.toolBarGrid.ShowToolTips = true;
            this.toolBarGrid.Size = new Size(0x128, 0x1a);
            this.toolBarGrid.TabIndex = 0x17;
            this.toolBarGrid.TextAlign = ToolBarTextAlign.Right;
            this.toolBarGrid.ButtonClick += new ToolBarButtonClickEventHandler(this.ucsBlocks_ButtonClick);
            this.btnCategorizedView.Pushed = true;
            this.btnCategorizedView.ToolTipText = "Categorized";
            this.btnAlphbeticView.ToolTipText = "Alphabetic";
            this.separatorButton.Style = ToolBarButtonStyle.Separator;
            this.cssClassButton.Text = "To CSS Class";
            this.splitter2.Dock = DockStyle.Bottom;
            this.splitter2.Location = new Point(0, 0xad);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new Size(0x128, 3);
            this.splitter2.TabIndex = 0x16;
            this.splitter2.TabStop = false;
            this.panHelp.Controls.Add(this.lkPropHelp);
            this.panHelp.Controls.Add(this.label2);
            this.panHelp.Controls.Add(this.txtGridHelp);
            this.panHelp.Dock = DockStyle.Bottom;
            this.panHelp.Location = new Point(0, 0xb0);
            this.panHelp.Name = "panHelp";
            this.panHelp.Size = new Size(0x128, 0x4c);
            this.panHelp.TabIndex = 0x15;
            this.lkPropHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lkPropHelp.BackColor = Color.Transparent;
            this.lkPropHelp.Location = new Point(0x44, 0x38);
            this.lkPropHelp.Name = "lkPropHelp";
            this.lkPropHelp.Size = new Size(0xd1, 0x12);
            this.lkPropHelp.TabIndex = 1;
            this.lkPropHelp.TabStop = true;
            this.lkPropHelp.Text = "Please select a property.";
            this.lkPropHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lkPropHelp_LinkClicked);
            this.label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label2.BackColor = Color.Transparent;
            this.label2.Location = new Point(2, 0x38);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x4c, 0x12);
            this.label2.TabIndex = 2;
            this.label2.Text = "Reference:";
            this.txtGridHelp.Dock = DockStyle.Fill;
            this.txtGridHelp.Location = new Point(0, 0);
            this.txtGridHelp.Multiline = true;
            this.txtGridHelp.Name = "txtGridHelp";
            this.txtGridHelp.ReadOnly = true;
            this.txtGridHelp.ScrollBars = ScrollBars.Vertical;
            this.txtGridHelp.Size = new Size(0x128, 0x4c);
            this.txtGridHelp.TabIndex = 0;
            this.txtGridHelp.Text = "";
            this.splitter1.Location = new Point(0x130, 0x1c);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new Size(3, 0xfc);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            this.panel2.Controls.Add(this.panPreview);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(0x133, 0x1c);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(0x200, 0xfc);
            this.panel2.TabIndex = 4;
            this.panPreview.Dock = DockStyle.Fill;
            this.panPreview.Location = new Point(0, 0);
            this.panPreview.Name = "panPreview";
            this.panPreview.Size = new Size(0x200, 0xfc);
            this.panPreview.TabIndex = 1;
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.Location = new Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x326, 0x10);
            this.label1.TabIndex = 5;
            this.label1.Text = "Use the property grid to adjust property values. Use the preview panel to exam the result.";
            base.Controls.Add(this.label1);
            base.Controls.Add(this.panel2);
            base.Controls.Add(this.splitter1);
            base.Controls.Add(this.panel1);
            base.DockPadding.Bottom = 8;
            base.DockPadding.Left = 8;
            base.DockPadding.Right = 8;
            base.DockPadding.Top = 0x1c;
            base.Name = "CalendarForm";
            base.Size = new Size(0x33b, 0x120);
            this.panel1.ResumeLayout(false);
            this.panHelp.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Every later UpdatePreview call passes this handle back to DesignHost to redraw the
            // preview in panPreview.
            this.previewSubscription = DesignHost.Instance.GetPreview(this.panPreview);
        }

        public override void UpdateTitle()
        {
            base.UpdateTitle();
            // The list is owned by components, so it is disposed with the form; each call builds
            // and attaches a fresh list.
            this.imageList = new ImageList(this.components);
            this.imageList.ImageSize = new Size(0x10, 0x10);
            this.imageList.TransparentColor = Color.White;
            this.imageList.Images.Add(DesignerBaseControl.LoadBitmap("EO.Web.Design.Images.GridSortCatego.bmp"));
            this.imageList.Images.Add(DesignerBaseControl.LoadBitmap("EO.Web.Design.Images.GridSortAlpha.bmp"));
            this.imageList.Images.Add(DesignerBaseControl.LoadBitmap("EO.Web.Design.Images.ToCssClass.bmp"));
            this.toolBarGrid.ImageList = this.imageList;
            // The indexes follow the Add order above: 0 categorized, 1 alphabetic, 2 CSS class.
            this.btnCategorizedView.ImageIndex = 0;
            this.btnAlphbeticView.ImageIndex = 1;
            this.cssClassButton.ImageIndex = 2;
            // Sent only to toolbar buttons 0 and 1, the two sort buttons, and not to the separator
            // or the CSS button.
            NativeMethods.SendItemCommand(this.toolBarGrid.Handle, 0, 0x18);
            NativeMethods.SendItemCommand(this.toolBarGrid.Handle, 1, 0x18);
            this.theGrid.CommandsVisibleIfAvailable = false;
        }

        public override void RefreshState()
        {
            base.RefreshState();
            // A null EditedControl skips all work, but a control that is not a Calendar makes this
            // cast throw.
            VELTELIX.Web.Calendar myDesignControl = (VELTELIX.Web.Calendar) base.EditedControl;
            if (myDesignControl != null)
            {
                bool fromTemplate = ((AppearanceSettings) myDesignControl).FromTemplate;
                // A null skin ID and an empty one both count as having no appearance settings.
                if ((myDesignControl.ControlSkinID == null) || (myDesignControl.ControlSkinID == string.Empty))
                {
                    if (!fromTemplate && !this.hasNagged)
                    {
                        string text = this.Translate("This {0} does not have any appearance settings, do you want to start the {0} from a built-in template?");
                        // Set before the message box appears, so a No answer also prevents the
                        // prompt from coming back.
                        this.hasNagged = true;
                        if (MessageBoxes.NativeMethods.MessageBox(this.Host.Handle, text, this.Host.Text, MessageBoxes.NativeMethods.ButtonsYesNo | MessageBoxes.NativeMethods.IconQuestion) == MessageBoxes.NativeMethods.ResultYes)
                        {
                            // BeginInvoke runs the tab switch after this refresh finishes; the
                            // return skips binding the grid and updating the preview on this pass.
                            this.BeginInvoke(new EventHandler(this.OnStartFromTemplate), new object[] { null, null });
                            return;
                        }
                    }
                }
                // The grid is bound first, then the site is attached to it, and then the preview
                // is rebuilt from the same control.
                this.theGrid.SelectedObject = base.EditedControl;
                this.AttachGridSite(this.theGrid);
                DesignHost.Instance.UpdatePreview(this.previewSubscription, base.EditedControl, this.Host.ResolvedRootPath);
            }
        }

        private void theGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            DesignHost.Instance.UpdatePreview(this.previewSubscription, base.EditedControl, this.Host.ResolvedRootPath);
        }

        private void lkPropHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // With a null Tag the click does nothing; otherwise the Tag text plus ".html" names
            // the page opened under "Reference".
            if (this.lkPropHelp.Tag != null)
            {
                HelpLauncher.ShowHelp(this, this.lkPropHelp.Tag.ToString() + ".html", "Reference");
            }
        }

        private void theGrid_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            // Passes the help box and link so the shared handler can fill them for the newly
            // selected item.
            this.OnGridSelectionChanged(sender, e, this.txtGridHelp, this.lkPropHelp);
        }

        private void OnStartFromTemplate(object sender, EventArgs e)
        {
            this.Host.SelectTab("tabSkin", true);
        }

        public override void ClearControl()
        {
            base.ClearControl();
            // Lets the next control loaded into this page trigger the template prompt again.
            this.hasNagged = false;
        }

        private void ucsBlocks_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // The two sort buttons are kept mutually exclusive here by hand; clicks on the
            // separator match no branch.
            if (e.Button == this.btnAlphbeticView)
            {
                this.btnAlphbeticView.Pushed = true;
                this.btnCategorizedView.Pushed = false;
                this.SetPropertySort(this.theGrid, PropertySort.Alphabetical);
            }
            else if (e.Button == this.btnCategorizedView)
            {
                this.btnAlphbeticView.Pushed = false;
                this.btnCategorizedView.Pushed = true;
                this.SetPropertySort(this.theGrid, PropertySort.Categorized);
            }
            else if (e.Button == this.cssClassButton)
            {
                this.ConvertToCssClass();
                // Refreshes the grid so it shows the values changed by the CSS conversion.
                this.theGrid.Refresh();
            }
        }
    }
}
