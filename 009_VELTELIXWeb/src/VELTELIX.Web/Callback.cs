using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using VELTELIX.Base;
using App.Internal;

#if ASPNET

using System.Text.RegularExpressions;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Drawing;

namespace VELTELIX.Web
{
    /// <summary>
    /// Callback control delivers capability to perform server side postback through AJAX (Asynchronous JavaScript and XML) call back request
    /// without reloading the whole page.
    /// </summary>
    [DefaultEvent("Execute")]
    [ToolboxData("<{0}:Callback runat=\"server\"></{0}:Callback>")]
    [Description("Callback control delivers capability to perform server side postback through AJAX (Asynchronous JavaScript and XML) call back request without reloading the whole page.")]
    [ToolboxBitmap(typeof(Callback), "Callback.bmp")]
    [Designer(typeof(CallbackDesigner))]
    public class Callback : Control, ICallbackControl
    {
        private PairedStateNode _Manager;
        private CallbackTriggerCollection _Triggers;

        public Callback()
            : base(typeof(ICallbackSource))
        {
            _Manager = NewControlManager();
            _Triggers = new CallbackTriggerCollection();
            _Triggers.host = this;
            MarkViewStateChanged();
        }

        PairedStateNode NewControlManager()
        {
            return new CallbackStateManager(this, base.GetPart());
        }

        private SerializableStateBag _State { get { return _Manager.State; } }
        private SerializableStateBag _EnsuredState { get { return _Manager.EnsuredState; } }

        /// <summary>
        /// Implement this method to deliver new server control manager.
        /// </summary>
        protected override PairedStateNode GetPart()
        {
            return _Manager;
        }

        private ICallbackSource _CallbackState
        {
            get { return (ICallbackSource)GetState(); }
        }

        private enum CallbackStateSlot
        {
            DefaultSlot = 0,
            GroupNameSlot = 0,
            PostBackReferenceSlot = 1,
            EnableCacheSlot = 2,
            ClientSideBeforeSlot = 3,
            ClientSideAfterSlot = 4,
            ReservedSlot5 = 5,
            PersistsViewStateSlot = 6,
            TriggersSlot = 7,
            ReservedSlot8 = 8,
            ReservedSlot9 = 9,
            ReservedSlot10 = 10,
            ReservedSlot11 = 11,
            ReservedSlot12 = 12,
            QueueModeSlot = 13,
            RenderedSlot = 14,
            ReservedSlot15 = 15,
            ReservedSlot16 = 16,
            ReservedSlot17 = 17,
            ReservedSlot18 = 18,
            SlotCount = 19,
        }

        #region ...ControlManager...

        private class CallbackStateManager : PairedStateNode
        {
            private ICallbackControl _Owner;
            public CallbackStateManager(ICallbackControl owner, PairedStateNode basedOn)
                : base(basedOn, (int)CallbackStateSlot.DefaultSlot, (int)CallbackStateSlot.SlotCount)
            {
                _Owner = owner;
            }

            public override SerializableStateBag GetState()
            {
                SerializableStateBag state = EnsuredState;
                System.Web.UI.Control control = (System.Web.UI.Control)_Owner;
                System.Web.UI.Page page = control.Page;
                state[(int)CallbackStateSlot.PostBackReferenceSlot] = page.ClientScript.GetPostBackEventReference(control, string.Empty);
                state[(int)CallbackStateSlot.TriggersSlot] = ((ICallbackControl)control).SaveState();

                _Owner.LoadState(state);
                return state;
            }
        }

        #endregion

        #region ...ICallbackControl...

        object ICallbackControl.SaveState()
        {
            string[][] res = new string[_Triggers.Count][];
            for (int i = 0; i < res.Length; i++)
            {
                CallbackTrigger trigger = _Triggers[i];
                string controlID = trigger.ControlID;
                System.Web.UI.Control ctrl = Control.FindInNamingContainer(this, trigger.ControlID);
                if (ctrl != null)
                    controlID = ctrl.UniqueID;
                res[i] = new string[] { controlID, trigger.Parameter };
            }
            return res;
        }

        bool ICallbackControl.HasPendingCallback()
        {
            return IsCallbackByMe;
        }

        #endregion

        #region PersistStateData

        /// <summary>
        /// This method was implemented to save server control state data (e.g. globally cached data) to view state for post back and
        /// hidden field for hosted events.
        /// </summary>
        /// <returns>The object which will be stored in global state later.</returns>
        protected override object SaveViewState()
        {
            if (_Triggers.Count > 0)
                _EnsuredState[(int)CallbackStateSlot.TriggersSlot] = _Triggers.ToString();
            else if (SerializableStateBag.GetString(_State, (int)CallbackStateSlot.TriggersSlot) != null)
                _EnsuredState[(int)CallbackStateSlot.TriggersSlot] = null;

            return base.SaveViewState();
        }

        /// <summary>
        /// This method will be called when all global state was saved to view state or hosted (hidden) field.
        /// </summary>
        /// <param name="savedState">The saved state that was returned from SaveViewState.</param>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            string triggers = SerializableStateBag.GetString(_State, (int)CallbackStateSlot.TriggersSlot);
            if (triggers != null)
                _Triggers = CallbackTriggerCollection.Parse(triggers);
        }
        #endregion

        #region ..OnCallback..
        /// <summary>
        /// Event handler for the callback event.
        /// </summary>
        [Description("Event handler for the callback event.")]
        public event CallbackEventHandler Execute;

        CallbackEventArgs ICallbackControl.CreateCallbackArgs(HtmlTextWriter writer, string triggerContorlID, string parameter)
        {
            System.Web.UI.Control ctrl = null;
            if (triggerContorlID != null)
                if (triggerContorlID != string.Empty)
                    ctrl = NamingContainer.FindControl(triggerContorlID);

            CallbackEventArgs res = new CallbackEventArgs(writer, triggerContorlID, ctrl, parameter);

            return res;
        }

        void ICallbackControl.HandleCallback(CallbackEventArgs e)
        {
            if (Execute != null)
                Execute(this, e);
        }

        /// <summary>
        /// Gets or sets the value indicating whether the output of a callback request should be cached.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        [Description("Gets or sets a value indicating whether the output of a callback request should be cached.")]
        [Category("\t\tBehavior")]
        public bool EnableCache
        {
            get { return SerializableStateBag.GetInt(_State, (int)CallbackStateSlot.EnableCacheSlot, 0) != 0; }
            set { _EnsuredState.SetInt((int)CallbackStateSlot.EnableCacheSlot, value ? 1 : 0, 0); }
        }

        /// <summary>
        /// Gets or sets the name of a client side JavaScript function which is called before callback event is raised.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the name of a client side JavaScript function which is called before callback event is raised.")]
        [Category("\t\tBehavior")]
        public string ClientSideBeforeExecute
        {
            get { return SerializableStateBag.GetString(_State, (int)CallbackStateSlot.ClientSideBeforeSlot); }
            set { _EnsuredState[(int)CallbackStateSlot.ClientSideBeforeSlot] = value; }
        }

        /// <summary>
        /// Gets or sets the name of a client side JavaScript function which will be called after callback is completed.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the name of a client side JavaScript function which will be called after callback is completed.")]
        [Category("\t\tBehavior")]
        public string ClientSideAfterExecute
        {
            get { return SerializableStateBag.GetString(_State, (int)CallbackStateSlot.ClientSideAfterSlot); }
            set { _EnsuredState[(int)CallbackStateSlot.ClientSideAfterSlot] = value; }
        }

        /// <summary>
        /// Specifies the view state of all the ASP.NET controls contained on the page should be persisted or not during callback.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(false)]
        [Description("Specifies the view state of all the ASP.NET controls contained on the page should be persisted or not during callback.")]
        [Category("\t\tBehavior")]
        public bool PersistsViewState
        {
            get { return SerializableStateBag.GetInt(_State, (int)CallbackStateSlot.PersistsViewStateSlot, 1) != 0; }
            set { _EnsuredState.SetInt((int)CallbackStateSlot.PersistsViewStateSlot, value ? 1 : 0, 1); }
        }

        bool ICallbackControl.CallbackEnabled
        {
            get { return this.PersistsViewState; }
            set { this.PersistsViewState = value; }
        }

        /// <summary>
        /// Specifies a list of CallbackTrigger objects which contains information of a control that 
        /// could be used to trigger this callback. 
        /// </summary>
        [Category("\t\tBehavior")]
        [Description("Specifies a list of CallbackTrigger objects which contains information of a control that could be used to trigger this callback. ")]
        [TypeConverter(typeof(CallbackTriggerCollection.TriggerCollectionConverter))]
        [Editor(typeof(CallbackTriggerCollection.TriggerCollectionEditor), typeof(UITypeEditor))]
        public CallbackTriggerCollection Triggers
        {
            get { return _Triggers; }
            set
            {
                if (_Triggers != value)
                {
                    _Triggers.Clear();
                    if (value != null)
                        foreach (CallbackTrigger trigger in value)
                            _Triggers.Add(trigger);
                }
            }
        }

        CallbackTriggerCollection ICallbackControl.Triggers2
        {
            get { return this.Triggers; }
            set { this.Triggers = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets the value indicating whether the current web request is a callback request.")]
        public bool IsCallback
        {
            get { return _CallbackState.EnableCallback; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets a value indicating whether the current web request is a callback request caused by this this Callback control.")]
        public bool IsCallbackByMe
        {
            get { return _CallbackState.IsCallbackActive; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets a CallbackTrigger object that contains information about the trigger that triggered the current callback.")]
        public CallbackTrigger LastTrigger
        {
            get { return _CallbackState.Trigger; }
        }

        /// <summary>
        /// A list of comma separated types whose associated script modules should be rendered along with the callback.
        /// </summary>
        [Description("A list of comma separated types whose associated script modules should be rendered along with the callback.")]
        [Category("\t\tBehavior")]
        public string ScriptModules
        {
            get { return _ScriptModules; }
            set { _ScriptModules = value; }
        }
        string _ScriptModules;

        /// <summary>
        /// Specifies how the incoming callback requests are queued if the current request is in progress.
        /// </summary>
        [DefaultValue(CallbackQueueMode.KeepAll)]
        [Description("Specifies how the incoming callback requests are queued if the current request is in progress.")]
        [Category("\t\tBehavior")]
        public CallbackQueueMode QueueMode
        {
            get { return (CallbackQueueMode)SerializableStateBag.GetInt(_State, (int)CallbackStateSlot.QueueModeSlot, 0); }
            set { _EnsuredState.SetInt((int)CallbackStateSlot.QueueModeSlot, (int)value, 0); }
        }

        /// <summary>
        /// Gets or sets the callback group name.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the callback group name.")]
        [Category("\t\tBehavior")]
        public string GroupName { get { return SerializableStateBag.GetString(_State, (int)CallbackStateSlot.GroupNameSlot); } set { _EnsuredState[(int)CallbackStateSlot.GroupNameSlot] = value; } }

        /// <summary>
        /// Redirects a callback client to a new URL and specifies the new URL.
        /// </summary>
        [Description("Redirects a callback client to a new URL and specifies the new URL.")]
        [Category("\t\tBehavior")]
        public void Redirect(string url)
        {
            _CallbackState.SetState(url);
        }

        #endregion

        #region ...RenderScripts...

        /// <param name="writer">HtmlTextWriter that could be used to render scripts.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            _CallbackState.Render(writer);
        }

        void ICallbackControl.ClearCallback()
        {
            _EnsuredState[(int)CallbackStateSlot.RenderedSlot] = 1;
        }

        /// <summary>
        /// Gets the script modules which should be loaded to support this control.
        /// </summary>
        string ICallbackControl.CallbackArgument
        {
            get
            {
                return this.ScriptModules;
            }
        }

        string ICallbackControl.CallbackResult
        {
            get
            {
                return this.GroupName;
            }
        }

        bool ICallbackControl.IsRenderable
        {
            get { return false; }
        }

        /// <summary>
        /// Rendering callback scripting blocks.
        /// </summary>
        public void RenderScriptBlock(string key, string script, bool addScriptTags)
        {
            _CallbackState.SetArgs(key, script, addScriptTags);
        }

        /// <summary>
        /// Rendering callback scripting blocks.
        /// </summary>
        public void RenderScriptBlock(string key, string script)
        {
            RenderScriptBlock(key, script, false);
        }

        void ICallbackControl.LoadState(SerializableStateBag state)
        {
        }

        void ICallbackControl.Render3(HtmlTextWriter writer)
        {
        }

        #endregion
    }

    /// <summary>
    /// This class contains data of a Callback event.
    /// </summary>
    public class CallbackEventArgs : EventArgs
    {
        private HtmlTextWriter _Writer;
        private string _TriggerControlID;
        private System.Web.UI.Control _TriggerControl;
        private string _Parameter;
        private string _Data;
        internal CallbackEventArgs(HtmlTextWriter writer, string triggerControlID, System.Web.UI.Control triggerControl, string parameter)
        {
            _Writer = writer;
            _TriggerControlID = triggerControlID;
            _TriggerControl = triggerControl;
            _Parameter = parameter;
        }

        /// <summary>
        /// Gets trigger control id.
        /// </summary>
        public string TriggerControlID
        {
            get { return _TriggerControlID; }
        }

        public System.Web.UI.Control TriggerControl
        {
            get { return _TriggerControl; }
        }

        public string Parameter
        {
            get { return _Parameter; }
        }

        public HtmlTextWriter Writer
        {
            get { return _Writer; }
        }

        public string Data
        {
            get { return _Data; }
            set { _Data = value; }
        }
    }

    public class CallbackTrigger : ITypeResolver
    {
        private string _ControlID;
        private string _Parameter;
        internal CallbackTriggerCollection owner;

        public CallbackTrigger()
        {
        }

        public CallbackTrigger(string controlId, string parameter)
        {
            _ControlID = controlId;
            _Parameter = parameter;
        }

        /// <summary>
        /// Gets or the id of the control that could trigger callback requests. 
        /// </summary>
        [Editor(typeof(ControlIdEditor), typeof(UITypeEditor))]
        public string ControlID
        {
            get { return _ControlID; }
            set { _ControlID = value; }
        }

        [Browsable(false)]
        public string EventTarget
        {
            get
            {
                if (HttpContext.Current == null)
                    return null;

                HttpRequest request = HttpContext.Current.Request;
                if (request == null)
                    return null;

                return request.Form["__EVENTTARGET"];
            }
        }

        public string Parameter
        {
            get { return _Parameter; }
            set
            {
                if (value != null)
                    if (value.IndexOf('{') >= 0 || value.IndexOf('}') >= 0 || value.IndexOf(':') >= 0 || value.IndexOf(';') >= 0)
                        throw new ArgumentException("CallbackTrigger.Parameter can not contain '{', '}', ':' or ';'.");

                _Parameter = value;
            }
        }

        internal string ToStateString()
        {
            return string.Format("{{ControlID:{0};Parameter:{1}}}", _ControlID, _Parameter);
        }

        object ITypeResolver.Resolve(Type serviceType)
        {
            if (serviceType == typeof(IComponent))
                if (owner != null)
                    return owner.host as IComponent;

            return null;
        }
    }

    // Mono's page compiler converts an attribute value with the converter of the property's type (MS.NET: of the property)
    [TypeConverter(typeof(CallbackTriggerCollection.TriggerCollectionConverter))]
    public class CallbackTriggerCollection : ICollection, IList
    {
        internal ICallbackControl host;
        ArrayList _Items = new ArrayList();
        public CallbackTriggerCollection()
        {
        }

        public int Add(CallbackTrigger trigger)
        {
            trigger.owner = this;
            return _Items.Add(trigger);
        }

        /// <summary>
        /// Remove trigger from collection.
        /// </summary>
        public void Remove(CallbackTrigger trigger)
        {
            if (trigger.owner == this)
                trigger.owner = null;
            _Items.Remove(trigger);
        }

        #region ...ICollection...
        //
        // Summary:
        //     Gets a value indicating whether access to the System.Collections.ICollection
        //     is synchronized (thread safe).
        //
        // Returns:
        //     true if access to the System.Collections.ICollection is synchronized (thread
        //     safe); otherwise, false.
        public bool IsSynchronized { get { return false; } }
        //
        // Summary:
        //     Gets the number of elements contained in the System.Collections.ICollection.
        //
        // Returns:
        //     The number of elements contained in the System.Collections.ICollection.
        public int Count { get { return _Items.Count; } }
        //
        // Summary:
        //     Copies the elements of the System.Collections.ICollection to an System.Array,
        //     starting at a particular System.Array index.
        //
        // Parameters:
        //   array:
        //     The one-dimensional System.Array that is the destination of the elements copied
        //     from System.Collections.ICollection. The System.Array must have zero-based
        //     indexing.
        //
        //   index:
        //     The zero-based index in array at which copying begins.
        //
        // Exceptions:
        //   System.ArgumentNullException:
        //     array is null.
        //
        //   System.ArgumentOutOfRangeException:
        //     index is less than zero.
        //
        //   System.ArgumentException:
        //     array is multidimensional. -or-index is equal to or greater than the length
        //     of array.-or-The number of elements in the source System.Collections.ICollection
        //     is greater than the available space from index to the end of the destination
        //     array.-or-The type of the source System.Collections.ICollection cannot be cast
        //     automatically to the type of the destination array.
        public void CopyTo(Array array, int index)
        {
            _Items.CopyTo(array, index);
        }
        //
        // Summary:
        //     Gets an object that can be used to synchronize access to the System.Collections.ICollection.
        //
        // Returns:
        //     An object that can be used to synchronize access to the System.Collections.ICollection.
        public object SyncRoot { get { return _Items.SyncRoot; } }
        #endregion

        #region ...IEnumerable...
        public IEnumerator GetEnumerator()
        {
            return _Items.GetEnumerator();
        }
        #endregion

        #region ...IList...

        //
        // Summary:
        //     Gets a value indicating whether the System.Collections.IList is read-only.
        //
        // Returns:
        //     true if the System.Collections.IList is read-only; otherwise, false.
        public bool IsReadOnly
        {
            get { return _Items.IsReadOnly; }
        }

        private CallbackTrigger GetTrigger(int index)
        {
            return (CallbackTrigger)_Items[index];
        }
        //
        // Summary:
        //     Gets or sets the element at the specified index.
        //
        // Parameters:
        //   index:
        //     The zero-based index of the element to get or set.
        //
        // Returns:
        //     The element at the specified index.
        //
        // Exceptions:
        //   System.ArgumentOutOfRangeException:
        //     index is not a valid index in the System.Collections.IList.
        //
        //   System.NotSupportedException:
        //     The property is set and the System.Collections.IList is read-only.
        object IList.this[int index]
        {
            get
            {
                return _Items[index];
            }
            set
            {
                GetTrigger(index).owner = null;
                _Items[index] = value;
                GetTrigger(index).owner = this;
            }
        }
        //
        // Summary:
        //     Removes the System.Collections.IList item at the specified index.
        //
        // Parameters:
        //   index:
        //     The zero-based index of the item to remove.
        //
        // Exceptions:
        //   System.ArgumentOutOfRangeException:
        //     index is not a valid index in the System.Collections.IList.
        //
        //   System.NotSupportedException:
        //     The System.Collections.IList is read-only.-or- The System.Collections.IList
        //     has a fixed size.
        public void RemoveAt(int index)
        {
            GetTrigger(index).owner = null;
            _Items.RemoveAt(index);
        }

        /// <summary>
        /// Inserts an item to the callback trigger collection.
        /// </summary>
        /// <param name="index">The zero-based index of which the item need to be inserted.</param>
        /// <param name="trigger">The CallbackTrigger item need to be inserted.</param>
        public void Insert(int index, CallbackTrigger trigger)
        {
            _Items.Insert(index, trigger);
            GetTrigger(index).owner = this;
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (CallbackTrigger)value);
        }
        //
        // Summary:
        //     Removes the first occurrence of a specific object from the System.Collections.IList.
        //
        // Parameters:
        //   value:
        //     The System.Object to remove from the System.Collections.IList.
        //
        // Exceptions:
        //   System.NotSupportedException:
        //     The System.Collections.IList is read-only.-or- The System.Collections.IList
        //     has a fixed size.
        void IList.Remove(object value)
        {
            Remove((CallbackTrigger)value);
        }
        //
        // Summary:
        //     Determines whether the System.Collections.IList contains a specific value.
        //
        // Parameters:
        //   value:
        //     The System.Object to locate in the System.Collections.IList.
        //
        // Returns:
        //     true if the System.Object is found in the System.Collections.IList; otherwise,
        //     false.

        public bool Contains(CallbackTrigger trigger)
        {
            return _Items.Contains(trigger);
        }

        bool IList.Contains(object value)
        {
            return _Items.Contains(value);
        }


        /// <summary>
        /// Clear all items in the collection.
        /// </summary>
        public void Clear()
        {
            foreach (CallbackTrigger trigger in _Items)
                trigger.owner = null;
            _Items.Clear();
        }

        /// <summary>
        /// Gets index of an item.
        /// </summary>
        public int IndexOf(CallbackTrigger trigger)
        {
            return _Items.IndexOf(trigger);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((CallbackTrigger)value);
        }

        int IList.Add(object value)
        {
            return Add((CallbackTrigger)value);
        }


        //
        // Summary:
        //     Gets a value indicating whether the System.Collections.IList has a fixed size.
        //
        // Returns:
        //     true if the System.Collections.IList has a fixed size; otherwise, false.
        public bool IsFixedSize
        {
            get { return _Items.IsFixedSize; }
        }
        #endregion
        #region ...Indexers...

        public CallbackTrigger this[int index]
        {
            get
            {
                return (CallbackTrigger)_Items[index];
            }
        }

        #endregion

        static Regex _TriggerRegex = new Regex(@"\{ControlID:([\s\S]*?);Parameter:([\s\S]*?)\}", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Convert object to string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (CallbackTrigger trigger in _Items)
            {
                if (sb.Length > 0)
                    sb.Append(",");
                sb.Append(trigger.ToStateString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parse a string into CallbackTriggerCollection object.
        /// </summary>
        public static CallbackTriggerCollection Parse(string s)
        {
            int startIndex = 0;

            CallbackTriggerCollection triggers = new CallbackTriggerCollection();

            while (true)
            {
                Match match = _TriggerRegex.Match(s, startIndex);
                if (!match.Success)
                    break;
                triggers.Add(new CallbackTrigger(match.Groups[1].Value, match.Groups[2].Value));
                startIndex = match.Index + match.Length;
            }

            return triggers;
        }

        internal class TriggerCollectionConverter : System.ComponentModel.TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                    return true;

                return base.CanConvertFrom(context, sourceType);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(string))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                if (value is string)
                    return CallbackTriggerCollection.Parse((string)value);
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                    return ((CallbackTriggerCollection)value).ToString();
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }


        /// <summary>
        /// CallbackTrigger editor.
        /// </summary>
        internal class TriggerCollectionEditor : CollectionEditor
        {
            public TriggerCollectionEditor()
                : base(typeof(CallbackTriggerCollection))
            {
            }

            protected override object CreateInstance(Type itemType)
            {
                CallbackTrigger trigger = (CallbackTrigger)base.CreateInstance(itemType);
                object context = Context.Instance;
                if (context is Callback)
                    trigger.owner = ((Callback)context).Triggers;
                else if (context is CallbackPanel)
                    trigger.owner = ((CallbackPanel)context).Triggers;
                else if (context is CallbackTriggerCollection)
                    trigger.owner = (CallbackTriggerCollection)context;

                return trigger;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                string oldString = null;
                if (value is CallbackTriggerCollection)
                    oldString = value.ToString();
                value = base.EditValue(context, provider, value);
                if (value is CallbackTriggerCollection)
                {
                    string newString = value.ToString();
                    if (oldString != newString)
                    {
                        return CallbackTriggerCollection.Parse(newString);
                    }
                }
                return value;
            }
        }
    }
}
#endif
