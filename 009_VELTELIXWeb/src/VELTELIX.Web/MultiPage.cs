using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using System.Web.SessionState;

using App.Internal;
namespace VELTELIX.Web
{
    /// <summary>
    /// Represents the functionality of a MultiPage control which maintains a 
    /// collection of PageView controls. At most one PageView in a MultiPage can 
    /// be visible at any given time.
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    [Designer(typeof(MultiPageDesigner))]
    [Description("Represents the functionality of a MultiPage control which maintains a collection of PageView controls.")]
    [ToolboxData(@"<{0}:MultiPage runat=""server"" Width='100%' Height='180px'></{0}:MultiPage>")]
    [ToolboxBitmap(typeof(MultiPage), "MultiPage.bmp")]
    public class MultiPage : WebControlBase, IPostBackEventHandler
    {
        private bool _serverPostback = false;
        #region Command names

        /// <summary>
        /// This command name will show the next PageView.
        /// </summary>
        public const string NextPageCommandName = "NextPage";

        /// <summary>
        /// This command name will show the previous PageView.
        /// </summary>
        public const string PreviousPageCommandName = "PrevPage";

        /// <summary>
        /// This command name will show a PageView using a command argument 
        /// that specifies the ID of the PageView.
        /// </summary>
        public const string SelectPageByIDCommandName = "SelectPageByID";

        /// <summary>
        /// This command name will show a PageView using its index in the MultiPage.
        /// </summary>
        public const string SelectPageByIndexCommandName = "SelectPageByIndex";

        #endregion


        #region Events
        /// <summary>
        /// Occurs when a <see cref="PageView"/> control in a 
        /// <see cref="MultiPage"/> is selected.
        /// </summary>
        [Description("Occurs when a PageView control in a MultiPage is selected.")]
        public event MultiPageEventHandler PageSelected;

        /// <summary>
        /// Occurs when a <see cref="PageView"/> control in a 
        /// <see cref="MultiPage"/> is deselected.
        /// </summary>
        [Description("Occurs when a PageView control in a MultiPage is deselected.")]
        public event MultiPageEventHandler PageDeselected;
        #endregion

        private int _viewState_SelectedIndex = -1;
        private int _prefillSelectedIndex = -1;
        private int _lastSelectedIndex = -1;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MultiPage"/> class.
        /// </summary>
        public MultiPage() : base(HtmlTextWriterTag.Table, typeof(IOutputRenderer))
        {
            this.MarkStateChanged();
        }

        #region Private methods

        private IOutputRenderer OutputRenderer
        {
            get
            {
                return (IOutputRenderer)GetState();
            }
        }

        #endregion


        #region Utility methods

        /// <summary>
        /// Determines whether the specified control is a valid child of
        /// this MultiPage.
        /// </summary>
        /// <param name="child">
        /// A child PageView.
        /// </param>
        /// <param name="properColonViewStateOnly">
        /// Whether to allow programmatically adding "raw" text or white space
        /// into MultiPage.</param>
        private static bool IsValidChild(System.Web.UI.Control child,
            bool properColonViewStateOnly)
        {
            if (child == null)
            {
                return false;
            }
            if (child is PageView)
            {
                return true;
            }
            if (properColonViewStateOnly
                && child is System.Web.UI.LiteralControl)
            {
                return true;
            }
            return false;
        }


        internal static void ValidateChild(System.Web.UI.Control child,
            bool properColonViewStateOnly)
        {
            if (!IsValidChild(child, properColonViewStateOnly))
                throw new HttpException(
                    String.Format("MultiPage" +
                    " can not have children of type '{0}'." +
                    " It can only have children of type " +
                    "'PageView'.", child.GetType().Name));
        }

        internal static void ValidateChild(System.Web.UI.Control child)
        {
            ValidateChild(child, false);
        }
        #endregion

        #region Control methods
        /// <summary>
        /// Creates a new ControlCollection object to hold the child
        /// controls (both literal and server) of the server control.
        /// </summary>
        /// <returns>
        /// A new ControlCollection object.
        /// </returns>
        protected override ControlCollection CreateControlCollection()
        {
            return new PageViewCollection(this);
        }

        /// <summary>
        /// Restore the state of fresh created control
        /// from pre-fill properties.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (_prefillSelectedIndex > -1)
                this.SelectedIndex = _prefillSelectedIndex;
        }

        private bool FireEventIfNeed()
        {
            if (_serverPostback) return true;

            if (this.Page != null && !this.Page.IsPostBack)
                return true;

            return false;
        }
        #endregion

        #region Public control properties
        /// <summary>
        /// Gets the collection of PageView controls in this
        /// <see cref="MultiPage"/>. 
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PageViewCollection PageViews
        {
            get
            {
                return (PageViewCollection)this.Controls;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int LastSelectedIndex
        {
            get { return _lastSelectedIndex; }
            set { _lastSelectedIndex = value; }
        }

        /// <summary>
        /// Gets or sets the index of the current selected PageView.
        /// </summary>
        [DefaultValue(0)]
        [Description("Get or set the index of the current selected PageView.")]
        public int SelectedIndex
        {
            get
            {
                if (_prefillSelectedIndex > -1)
                    return _prefillSelectedIndex;
                if (this._viewState_SelectedIndex >= 0)
                    return _viewState_SelectedIndex;

                if (PageViews.Count > 0)
                    return 0;

                return -1;
            }
            set
            {
                if (PageViews.Count == 0)
                {
                    _prefillSelectedIndex = value;
                    return;
                }

                if (value >= 0 && value < this.PageViews.Count)
                {
                    int oldValue = -1;
                    if (_prefillSelectedIndex == -1)
                        oldValue = LastSelectedIndex;

                    _viewState_SelectedIndex = value;
                    _prefillSelectedIndex = -1;

                    if (oldValue != value)
                    {
                        if (this.FireEventIfNeed())
                        {
                            if (oldValue != -1 && oldValue < this.PageViews.Count)
                                this.OnDeselectListener(this.PageViews[oldValue]);
                            if (this.PageViews.Count != 0 && value != -1)
                                this.OnSelectListener(this.PageViews[value]);
                            LastSelectedIndex = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Carries out most of the control pre-rendering activities.
        /// </summary>
        /// <param name="e">
        /// An EventArgs that contains the event data.
        /// </param>
        protected override void OnPreRender(EventArgs e)
        {
            if (LastSelectedIndex != _viewState_SelectedIndex)
                SelectedIndex = _viewState_SelectedIndex;

            base.OnPreRender(e);
        }
        #endregion

        #region Private event handling
        private void OnSelectListener(PageView page)
        {
            if (PageSelected != null)
            {
                PageSelected(this, new MultiPageEventArgs(page));
            }
        }

        private void OnDeselectListener(PageView page)
        {
            if (PageDeselected != null)
            {
                PageDeselected(this, new MultiPageEventArgs(page));
            }
        }
        #endregion

        #region Public API

        /// <summary>
        /// Make first page visible
        /// </summary>
        public void SelectFirst()
        {
            if (this.PageViews.Count > 0)
                this.SelectedIndex = 0;
        }

        /// <summary>
        /// Make last page visible
        /// </summary>
        public void SelectLast()
        {
            if (this.PageViews.Count > 0)
                this.SelectedIndex = this.PageViews.Count - 1;
        }

        /// <summary>
        ///  Make next page visible
        /// </summary>
        /// <param name="bWrap"></param>
        public void SelectNext(bool bWrap)
        {

            if (this.PageViews.Count > 0)
            {
                int index = this.SelectedIndex + 1;

                if (index >= this.PageViews.Count)
                {
                    if (bWrap)
                        index = 0;
                    else
                        return;
                }

                this.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Make next page visible
        /// </summary>
        public void SelectNext()
        {
            SelectNext(false);
        }

        /// <summary>
        ///  Make previous page visible
        /// </summary>
        /// <param name="bWrap"></param>
        public void SelectPrevious(bool bWrap)
        {

            if (this.PageViews.Count > 0)
            {
                int index = this.SelectedIndex - 1;

                if (index < 0)
                {
                    if (bWrap)
                        index = this.PageViews.Count - 1;
                    else
                        return;
                }

                this.SelectedIndex = index;
            }
        }

        /// <summary>
        ///Make previous page visible
        /// </summary>
        public void SelectPrevious()
        {
            SelectPrevious(false);
        }

        /// <summary>
        /// Make a found PageView visible
        /// </summary>
        /// <param name="id"></param>
        public void SelectPageByID(string id)
        {
            this.SelectPageByKey(id, true);
        }

        internal void SelectPageByKey(string id, bool checkClientId)
        {
            for (int i = 0; i < PageViews.Count; i++)
            {
                PageView pageView = PageViews[i];
                if (pageView.ID == id)
                {
                    SelectedIndex = i;
                    return;
                }
            }

            for (int i = 0; i < PageViews.Count; i++)
            {
                PageView pageView = PageViews[i];
                if (pageView.ClientID == id)
                {
                    SelectedIndex = i;
                    return;
                }
            }

            throw new HttpException(
                String.Format(
                "Invalid page ID '{0}'.", id));
        }

        /// <summary>
        /// Returns currently visible PageView
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PageView SelectedPage
        {
            get
            {
                int index = SelectedIndex;
                if (index >= 0 && index < PageViews.Count)
                    return PageViews[index];

                return null;
            }
        }

        /// <summary>
        /// Selects the PageView whose index is passed as the event argument.
        /// </summary>
        /// <param name="eventArgument">
        /// The index of the PageView to select.
        /// </param>
        void IPostBackEventHandler.RaisePostBackEvent(String eventArgument)
        {
            int i = int.Parse(eventArgument,
                CultureInfo.InvariantCulture);
            SelectedIndex = i;
        }


        #endregion

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);

            _serverPostback = true;
        }

        /// <summary>
        /// Internal implementation of event bubbling architecture.
        /// </summary>
        /// <param name="source">
        /// Source of the event.
        /// </param>
        /// <param name="args">
        /// An EventArgs that contains the event data.
        /// </param>
        /// <returns>
        /// Returns true if the event has been handled, false otherwise.
        /// </returns>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            if (!(args is CommandEventArgs))
            {
                return false;
            }

            bool handled = false;
            CommandEventArgs ceArgs = (CommandEventArgs)args;
            string commandName = ceArgs.CommandName;

            switch (commandName)
            {
                case MultiPage.NextPageCommandName:
                    {
                        SelectNext();
                        handled = true;
                        break;
                    }
                case MultiPage.PreviousPageCommandName:
                    {
                        SelectPrevious();
                        handled = true;
                        break;
                    }
                case MultiPage.SelectPageByIDCommandName:
                    {
                        SelectPageByID((string)ceArgs.CommandArgument);
                        handled = true;
                        break;
                    }
                case MultiPage.SelectPageByIndexCommandName:
                    {
                        try
                        {
                            SelectedIndex = int.Parse(ceArgs.CommandArgument
                                as String, CultureInfo.InvariantCulture);
                            handled = true;
                        }
                        catch (FormatException)
                        {
                            throw new HttpException(
                                String.Format(
                                "Command argument '{0}' is not a valid index.",
                                ceArgs.CommandArgument));
                        }
                        break;
                    }
                default:
                    {
                        return false;
                    }
            }

            if (handled && _viewState_SelectedIndex >= 0)
            {
                if (this.NamingContainer != null)
                {
                    System.Web.UI.Control[] stripCtrls = ControlSearch.FindControlsOfType(
                        this.NamingContainer, typeof(TabStrip));

                    foreach (TabStrip strip in stripCtrls)
                    {
                        if (strip.MultiPageID == this.ID)
                        {
                            strip.SelectedIndex = _viewState_SelectedIndex;
                            break;
                        }
                    }
                }
            }

            return true;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            this.AddAttributesToRender(writer);
            this.OutputRenderer.Render(writer);
        }
    }
}
