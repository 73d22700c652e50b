using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Borders.Internal
{
    /// <summary>
    /// Base of every page shown in a tab of a builder (BaseBuilderForm): gives the page its builder,
    /// the control being edited, the "{0}" wording of the builder and the property grid helpers the
    /// pages share.
    /// </summary>
    internal class DesignerBaseControl : UserControl
    {
        private bool titleUpdated;
        private GridItem selectedGridItem;

        public DesignerBaseControl()
        {
            this.Dock = DockStyle.Fill;
        }

        /// <summary>The builder form hosting this page.</summary>
        public BaseBuilderForm Host
        {
            get { return BaseBuilderForm.FindBuilder(this); }
        }

        /// <summary>The control being edited by the builder.</summary>
        public VELTELIX.Web.WebControl EditedControl
        {
            get
            {
                BaseBuilderForm host = this.Host;
                return host == null ? null : host.EditedControl;
            }
        }

        /// <summary>Replaces "{0}" with the builder's control name.</summary>
        public string Translate(string text)
        {
            BaseBuilderForm host = this.Host;
            return host == null ? text : host.FormatMessage(text);
        }

        /// <summary>Loads a bitmap embedded in this assembly.</summary>
        public static Bitmap LoadBitmap(string resourceName)
        {
            using (System.IO.Stream stream = typeof(DesignerBaseControl).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new ArgumentException("Missing image resource " + resourceName);
                using (Bitmap source = new Bitmap(stream))
                    return new Bitmap(source);
            }
        }

        /// <summary>Called by the builder each time the page's tab is selected.</summary>
        public void InitializeControl()
        {
            if (!this.titleUpdated)
            {
                this.titleUpdated = true;
                this.UpdateTitle();
            }
            this.RefreshState();
        }

        /// <summary>Called once, the first time the page is shown.</summary>
        public virtual void UpdateTitle()
        {
        }

        /// <summary>Called each time the page is shown: loads the edited control's state.</summary>
        public virtual void RefreshState()
        {
        }

        /// <summary>Called when the builder starts over.</summary>
        public virtual void ClearControl()
        {
            this.titleUpdated = false;
        }

        /// <summary>Called before another tab is shown; false keeps this tab.</summary>
        public new bool Validate()
        {
            return this.CanValidate();
        }

        protected virtual bool CanValidate()
        {
            return true;
        }

        protected void SetPropertySort(PropertyGrid grid, PropertySort sort)
        {
            grid.PropertySort = sort;
        }

        /// <summary>Gives the property grid the design site of the edited control, so that its
        /// type editors reach the design host services.</summary>
        protected void AttachGridSite(PropertyGrid grid)
        {
            BaseBuilderForm host = this.Host;
            if (host != null && host.HasDesignService)
                SetGridSite(grid, host.DesignService.Site);
        }

        public static void SetGridSite(PropertyGrid grid, ISite site)
        {
            grid.Site = site;
        }

        /// <summary>Shows the description of the selected property and a link to its reference topic.</summary>
        protected void OnGridSelectionChanged(object sender, SelectedGridItemChangedEventArgs e, TextBox helpText, LinkLabel helpLink)
        {
            this.selectedGridItem = e.NewSelection;
            PropertyDescriptor property = e.NewSelection == null ? null : e.NewSelection.PropertyDescriptor;
            if (property == null)
            {
                helpText.Text = string.Empty;
                helpLink.Text = "Please select a property.";
                helpLink.Tag = null;
                return;
            }
            helpText.Text = property.Description;
            string topic = property.ComponentType.FullName + "." + property.Name;
            helpLink.Text = topic;
            helpLink.Tag = topic;
        }

        /// <summary>Moves the inline style of the selected style property into a CSS class
        /// defined in the control's CssBlock.</summary>
        protected void ConvertToCssClass()
        {
            VELTELIX.Web.WebControl control = this.EditedControl;
            VELTELIX.Web.ElementStyle style = this.selectedGridItem == null ? null : this.selectedGridItem.Value as VELTELIX.Web.ElementStyle;
            if (control == null || style == null || string.IsNullOrEmpty(style.CssText))
            {
                MessageBoxes.InformationBox.Show(this, "Please select a style property that has inline style settings.");
                return;
            }
            string className = (control.ID ?? control.GetType().Name) + "_" + this.selectedGridItem.PropertyDescriptor.Name;
            control.CssBlock = (control.CssBlock ?? string.Empty) + "." + className + " {" + style.CssText + "}\r\n";
            style.CssClass = className;
            style.CssText = null;
        }
    }
}
