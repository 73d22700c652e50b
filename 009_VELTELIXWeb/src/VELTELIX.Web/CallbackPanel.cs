using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using App.Internal;
using System.Drawing.Design;
using System.Drawing;

namespace VELTELIX.Web
{
	/// <summary>
	/// CallbackPanel delivers the ability to perform partial-page updates under AJAX (Asynchronous JavaScript and XML).
	/// </summary>
	[ToolboxData("<{0}:CallbackPanel runat=\"server\" Width=\"200px\" Height=\"150px\"></{0}:CallbackPanel>")]
	[Description("Callback control delivers capability to perform partial page update through AJAX (Asynchronous JavaScript and XML) call back request without reloading the whole page.")]
	[DefaultEvent("Execute"), Designer(typeof(CallbackPanelDesigner)), PersistChildren(true), ParseChildren(false)]
    [System.Drawing.ToolboxBitmap(typeof(CallbackPanel), "CallbackPanel.bmp")]
	public class CallbackPanel : WebControlBase, ICallbackControl
	{
		string _ScriptModules;

#region Internal Fields
        PairedStateNode _State;
		CallbackTriggerCollection _Triggers;
        bool _UpdateRequested;
        CallbackEventHandler _Callback;
        #endregion

        #region Private Methods

        PairedStateNode CreateStateNode()
        {
            return new ClientStateBuilder(this, base.GetPart());
        }

        SerializableStateBag CurrentState()
        {
            return _State.State;
        }

        SerializableStateBag EnsuredState()
        {
            return _State.EnsuredState;
        }

        ICallbackSource GetCallbackSource()
        {
            return (ICallbackSource)GetState();
        }

		#endregion

        #region Overrides

        protected override PairedStateNode GetPart()
        {
            return _State;
        }

        object ICallbackControl.SaveState()
        {
            string[][] retVal = new string[_Triggers.Count][];
            for (int i = 0; i < retVal.Length; i++)
            {
                CallbackTrigger trigger = _Triggers[i];
                string ctrlClientID = trigger.ControlID;
                System.Web.UI.Control ctrl = Control.FindInNamingContainer(this, trigger.ControlID);
                if (ctrl != null)
                    ctrlClientID = ctrl.UniqueID;
                retVal[i] = new string[]{
                    ctrlClientID,
                    trigger.Parameter
                    };
            }
            return retVal;
        }

        bool ICallbackControl.HasPendingCallback()
        {
            return this.IsCallbackByMe;
        }

		protected override object SaveViewState()
		{
			if (_Triggers.Count > 0)
				EnsuredState()[7] = _Triggers.ToString();
			return base.SaveViewState();
		}

		protected override void LoadViewState(object savedState)
		{
			base.LoadViewState(savedState);
			string sTriggers = SerializableStateBag.GetString(CurrentState(), 7);
			if (sTriggers != null)
				_Triggers = CallbackTriggerCollection.Parse(sTriggers);
		}

        #endregion

        /// <summary>
		/// Occurs when a callback is raised for this panel.
		/// </summary>
		[Description("Event handler for the callback event.")]
		public event CallbackEventHandler Execute
		{
            add { _Callback += value; }
            remove { _Callback -= value; }
		}

        CallbackEventArgs ICallbackControl.CreateCallbackArgs(HtmlTextWriter output, string postDataKey, string postDataValue)
        {
            System.Web.UI.Control source = null;
            if (postDataKey != null && postDataKey != string.Empty)
            {
                source = this.NamingContainer.FindControl(postDataKey);
            }
            CallbackEventArgs e = new CallbackEventArgs(output, postDataKey, source, postDataValue);
            return e;
        }

        void ICallbackControl.HandleCallback(CallbackEventArgs e)
        {
            if (_Callback != null)
            {
                _Callback(this, e);
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether the output of a callback request should be cached.
		/// </summary>
		/// <value>The default value is false.</value>
		[Category("\t\tBehavior")]
		[Description("Gets or sets a value indicating whether the output of a callback request should be cached.")]
        [DefaultValue(false)]
        [Browsable(false)]
		public bool EnableCache
		{
			get { return (SerializableStateBag.GetInt(CurrentState(), 2, 0) != 0); }
			set { EnsuredState().SetInt(2, value ? 1 : 0, 0); }
		}

		/// <summary>
		/// Gets or sets the name of a client side JavaScript function which is called before callback event is raised.
		/// </summary>
		/// <value>
		/// The default value is null.
		/// </value>
		[Category("\t\tBehavior")]
		[Description("Gets or sets the name of a client side JavaScript function which is called before callback event is raised.")]
        [DefaultValue(null)]
		public string ClientSideBeforeExecute
		{
			get { return SerializableStateBag.GetString(CurrentState(), 3); }
			set { EnsuredState()[3] = value; }
		}

		/// <summary>
		/// Gets or sets the name of a client side JavaScript function which will be called after callback is completed.
		/// </summary>
		[Category("\t\tBehavior")]
		[Description("Gets or sets the name of a client side JavaScript function which will be called after callback is completed.")]
        [DefaultValue(null)]
		public string ClientSideAfterExecute
		{
			get { return SerializableStateBag.GetString(CurrentState(), 4); }
			set { EnsuredState()[4] = value; }
		}

        /// <summary>
		/// Specifies the view state of all the ASP.NET controls contained on the page should be persisted or not during callback.
		/// </summary>
		[Category("\t\tBehavior")]
		[Description("Specifies the view state of all the ASP.NET controls contained on the page should be persisted or not during callback.")]
        [DefaultValue(true)]
        [Browsable(false)]
		public bool PersistsViewState
		{
			get { return (SerializableStateBag.GetInt(CurrentState(), 6, 1) != 0); }
			set { EnsuredState().SetInt(6, value ? 1 : 0, 1); }
		}

        bool ICallbackControl.CallbackEnabled
        {
            get { return PersistsViewState; }
            set { PersistsViewState = value; }
        }

        /// <summary>
        /// Specifies a list of <see cref="VELTELIX.Web.CallbackTrigger"/> objects which contains information of a control that could be used
        /// to trigger this callback. 
        /// </summary>
        [Category("\t\tBehavior")]
        [Description("Specifies a list of CallbackTrigger objects which contains information of a control that could be used to trigger this callback. ")]
        [Editor(typeof(CallbackTriggerCollection.TriggerCollectionEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(CallbackTriggerCollection.TriggerCollectionConverter))]
        public CallbackTriggerCollection Triggers
        {
            get { return _Triggers; }
            set
            {
                if (_Triggers != value)
                {
                    _Triggers.Clear();
                    if (value != null)
                    {
                        foreach (CallbackTrigger trigger in value)
                        {
                            _Triggers.Add(trigger);
                        }
                    }
                }
            }
        }

        CallbackTriggerCollection ICallbackControl.Triggers2
        {
            get { return Triggers; }
            set { Triggers = value; }
        }

		#region Accessible Read Only Properties

		/// <summary>
		/// Gets the value indicating whether the current web request is a callback request.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets the value indicating whether the current web request is a callback request.")]
		public bool IsCallback
		{
			get { return GetCallbackSource().EnableCallback; }
		}

		/// <summary>
		/// Gets a value indicating whether the current web request is a callback request caused by this control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets a value indicating whether the current web request is a callback request caused by this this Callback control.")]
		public bool IsCallbackByMe
		{
			get { return GetCallbackSource().IsCallbackActive; }
		}

		/// <summary>
		/// Gets a <see cref="VELTELIX.Web.CallbackTrigger"/> object that contains information about the trigger that triggered the current callback.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets a CallbackTrigger object that contains information about the trigger that triggered the current callback.")]
		public CallbackTrigger LastTrigger
		{
			get { return GetCallbackSource().Trigger; }
		}

        /// <summary>
        /// A list of comma separated types whose associated script modules should be rendered
        /// along with the callback. 
        /// </summary>
        [Category("\t\tBehavior")]
        [Description("A list of comma separated types whose associated script modules should be rendered along with the callback.")]
        public string ScriptModules
        {
            get { return _ScriptModules; }
            set { _ScriptModules = value; }
        }

        /// <summary>
        /// Specifies how the incoming callback requests are queued if the current request is in progress.
        /// </summary>
        [Category("\t\tBehavior")]
        [Description("Specifies how the incoming callback requests are queued if the current request is in progress.")]
        [DefaultValue(CallbackQueueMode.KeepAll)]
        public CallbackQueueMode QueueMode
        {
            get { return (CallbackQueueMode)SerializableStateBag.GetInt(CurrentState(), 13, 0); }
            set { EnsuredState().SetInt(13, (int)value, 0); }
        }

        /// <summary>
        /// Gets or sets the callback group name. 
        /// </summary>
        [Category("\t\tBehavior")]
        [Description("Gets or sets the callback group name.")]
        [DefaultValue(null)]
        public string GroupName
        {
            get { return SerializableStateBag.GetString(CurrentState(), 0); }
            set { EnsuredState()[0] = value; }
        }

        /// <summary>
        /// Redirects a callback client to a new URL and specifies the new URL.
        /// </summary>
        /// <param name="url">The new URL to which the client is redirected.</param>
        [Description("Redirects a callback client to a new URL and specifies the new URL.")]
        [Category("\t\tBehavior")]
        public void Redirect(string url)
        {
            GetCallbackSource().SetState(url);
        }

		#endregion

		#region Rendering

        /// <summary>
        /// Outputs server control content to a provided HtmlTextWriter object, which writes the content to be rendered on the client
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            GetCallbackSource().Render(writer);
        }

		void ICallbackControl.ClearCallback()
		{
            EnsuredState()[14] = 1;
		}

		#endregion

        #region Implementation

        string ICallbackControl.CallbackArgument
        {
            get { return ScriptModules; }
        }

        string ICallbackControl.CallbackResult
        {
            get { return GroupName; }
        }

        bool ICallbackControl.IsRenderable
        {
            get { return _UpdateRequested; }
        }
        
        public void RenderScriptBlock(string key, string script, bool addScriptTags)
        {
            GetCallbackSource().SetArgs(key, script, addScriptTags);
        }

        public void RenderScriptBlock(string key, string script)
        {
            this.RenderScriptBlock(key, script, false);
        }

        #endregion

        #region Constructor

		public CallbackPanel() : base(HtmlTextWriterTag.Div, typeof(ICallbackSource))
		{
            MarkStateChanged();
            _State = CreateStateNode();
            _Triggers = new CallbackTriggerCollection();
			_Triggers.host = this;
		}

        /// <summary>
        /// Gets or sets the HTML to be displayed while callback is in progress.
        /// </summary>
        [Category("\t\tBehavior")]
        [Description("Gets or sets the HTML to be displayed while callback is in progress.")]
        [DefaultValue(null)]
        [Editor(typeof(TextDialogEditor), typeof(UITypeEditor))]
        public string LoadingHTML
        {
            get { return SerializableStateBag.GetString(CurrentState(), 8); }
            set { EnsuredState()[8] = value; }
        }

        /// <summary>
        /// Gets or sets the boolean indicating whether or not to disable all the content inside the 
        /// <see cref="VELTELIX.Web.CallbackPanel"/> during call back.
        /// </summary>
        [Category("\t\tBehavior")]
        [DefaultValue(false)]
        [Description("Gets or sets the boolean indicating whether or not to disable all the content inside the CallbackPanel during call back.")]
        public bool AutoDisableContents
        {
            get { return SerializableStateBag.GetInt(CurrentState(), 11, 0) != 0; }
            set { EnsuredState().SetInt(11, value ? 1 : 0, 0); }
        }

        /// <summary>
		/// Specifies the ID of a HTML control on the page that will be displayed when this <see cref="VELTELIX.Web.CallbackPanel"/> is
		/// triggering a callback request.
		/// </summary>
		[Category("\t\tBehavior"), DefaultValue(null)]
        [Description("ID of a panel control which displays this CallbackPanel's LoadingHTML during callback.")]
        [Editor(typeof(PanelIdEditor), typeof(UITypeEditor))]
		public string LoadingPanelID
		{
			get { return SerializableStateBag.GetString(CurrentState(), 9); }
			set { EnsuredState()[9] = value; }
		}

        /// <summary>
        /// Gets or sets the update mode. 
        /// </summary>
        [Description("Gets or sets the update mode.")]
        [DefaultValue(CallbackPanelUpdateMode.Group)]
        public CallbackPanelUpdateMode UpdateMode
        {
            get { return (CallbackPanelUpdateMode)SerializableStateBag.GetInt(CurrentState(), 17, 0); }
            set { EnsuredState()[17] = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether postbacks from child controls of a 
        /// CallbackPanel control update the panel's content. 
        /// </summary>
        [Description("Gets or sets a value that indicates whether postbacks from child controls of a CallbackPanel control update the panel's content.")]
        [DefaultValue(false)]
        public bool ChildrenAsTriggers
        {
            get { return SerializableStateBag.GetInt(CurrentState(), 18, 0) != 0; }
            set { EnsuredState().SetInt(18, value ? 1 : 0, 0); }
        }

        /// <summary>
        /// Gets the current <see cref="VELTELIX.Web.CallbackPanel"/> control.
        /// </summary>
        [Description("Gets the current CallbackPanel control.")]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static CallbackPanel Current
        {
            get { return CallbackRenderer.CurrentCallbackControl as CallbackPanel; }
        }

		/// <summary>
		/// Gets or sets the ID of a <see cref="VELTELIX.Web.Dialog"/> control that will be displayed while this CallbackPanel control is loading data.
		/// </summary>
		[Category("\t\tBehavior"), DefaultValue(null)]
        [Editor(typeof(DialogIdListProvider), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Gets or sets the ID of a Dialog control to be displayed during callback.")]
		public string LoadingDialogID
		{
			get { return SerializableStateBag.GetString(CurrentState(), 10); }
			set { EnsuredState()[10] = value; }
		}

		/// <summary>
		/// Client side event handler to be called after the callback panel has been updated. 
		/// </summary>
		[Category("\t\tBehavior"), DefaultValue(null)]
        [Description("Client side event handler to be called after the callback panel has been updated.")]
        public string ClientSideAfterUpdate
		{
			get { return SerializableStateBag.GetString(CurrentState(), 5); }
			set { EnsuredState()[5] = value; }
		}

        /// <summary>
        /// Specifies whether to safe guard the code block that applies the new output after a callback.
        /// </summary>
        [Category("\t\tBehavior")]
        [DefaultValue(true)]
        [Description("Specifies whether to safe guard the code block that applies the new output after a callback.")]
        public bool SafeGuardUpdate
        {
            get { return (SerializableStateBag.GetInt(CurrentState(), 12, 1) != 0); }
            set { EnsuredState().SetInt(12, value ? 1 : 0, 1); }
        }

		/// <summary>
		/// Update the content of this <see cref="VELTELIX.Web.CallbackPanel"/> control to the browser 
		/// once current callback is completed.
		/// </summary>
		public void Update()
		{
            if (!this.IsCallback)
            {
                throw new Exception("The current request is not a callback request triggered by " +
                    "VELTELIX.Web Callback or VELTELIX.Web.CallbackPanel.");
            }
            _UpdateRequested = true;
		}

        void ICallbackControl.LoadState(SerializableStateBag sbJSON)
        {
            string panel = LoadingPanelID;
            if (StringHelpers.IsNonEmpty(panel))
            {
                System.Web.UI.Control c = NamingContainer.FindControl(panel);
                if (c != null)
                {
                    sbJSON[9] = c.ClientID;
                }
            }
            panel = this.LoadingDialogID;
            if (StringHelpers.IsNonEmpty(panel))
            {
                System.Web.UI.Control c = NamingContainer.FindControl(panel);
                if (c != null)
                {
                    sbJSON[10] = c.ClientID;
                }
            }
        }

        void ICallbackControl.Render3(HtmlTextWriter writer)
        {
            base.ControlStyle.AddAttributesToRender(writer);
            this.AddAttributesToRender(writer);
            PostBackOptions pbo = new PostBackOptions(this);

            pbo.PerformValidation = true;
            pbo.ValidationGroup = "dummy";
            Page.ClientScript.GetPostBackEventReference(pbo);
        }

        protected override void RegisterClientState()
        {
            base.RegisterClientState();
            if (Width.Type == UnitType.Pixel)
                EnsuredState()[15] = (int)Width.Value;
            if (Height.Type == UnitType.Pixel)
                EnsuredState()[16] = (int)Height.Value;
            if (ChildrenAsTriggers)
                Triggers.Add(new CallbackTrigger(ID, string.Empty));
        }

		#endregion

        private class ClientStateBuilder : PairedStateNode
        {
            ICallbackControl owner;
            public ClientStateBuilder(ICallbackControl no, PairedStateNode np)
                : base(np, 0, 19)
            {
                owner = no;
            }

            public override SerializableStateBag GetState()
            {
                SerializableStateBag retVal = EnsuredState;
                System.Web.UI.Control ctrl = (System.Web.UI.Control)owner;
                System.Web.UI.Page page = ctrl.Page;
                retVal[1] = page.ClientScript.GetPostBackEventReference(ctrl, string.Empty);
                retVal[7] = owner.SaveState();
                owner.LoadState(retVal);
                return retVal;
            }
        }

        internal class DialogIdListProvider : DropDownListEditor
        {
            protected override void PopulateItems(TypeEditContext context, ArrayList items)
            {
                System.Web.UI.Page page = context.OwnerPage;
                if (page != null)
                {
                    System.Web.UI.Control[] dialogs = ControlSearch.FindControlsOfType(page, typeof(Dialog));
                    foreach (System.Web.UI.Control d in dialogs)
                    {
                        items.Add(d.ID);
                    }
                }
            }
        }

        private enum PanelProperty : int
		{
            Unset = 0,
            GroupName2 = 0,
            PostBackReference = 1,
            EnableCache2 = 2,
            ClientSideBeforeExecute2 = 3,
            ClientSideAfterExecute2 = 4,
            ClientSideAfterUpdateValue = 5,
            PersistsViewState2 = 6,
            Triggers3 = 7,
            LoadingHtml = 8,
            LoadingPanelId = 9,
            LoadingDialogId = 10,
            AutoDisableContents2 = 11,
            SafeGuardUpdate2 = 12,
            QueueMode2 = 13,
            RenderedFlag = 14,
            WidthValue = 15,
            HeightValue = 16,
            UpdateModeValue = 17,
            ChildrenAsTriggers2 = 18,
            ControlCount = 19,
        }

    }
}
