/*
 * Serves as a lightweight designer host and helper for web controls at design time. It turns
 * controls into paste-ready markup through ControlPersister and parses markup back through
 * ControlParser. It also wraps property descriptors for the property grid, shows Windows Forms
 * drop-down editors and rewrites embedded resource URLs. Most IDesignerHost and IServiceContainer
 * members are empty stubs, and GetService answers only two service types. A static stack of
 * DesignerTransactionScope objects records the control and site being edited, which
 * GetDesignerHost, GetSite and GetRootControl read, so scopes must be disposed in the reverse
 * order of creation. SolutionLocator reaches the running Visual Studio DTE through COM to find the
 * package tools folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.Design;
using System.IO;
using System.Web;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using VELTELIX.Web;

namespace App.Internal
{
    internal class DesignerHost : IDesignerHost,IServiceContainer, IServiceProvider, IPropertyResolver
    {
        /// <summary>
        /// Created on the first GetNamingContainerId call and reused after that.
        /// </summary>
        private SolutionLocator solutionLocator;
        /// <summary>
        /// Static, so it is shared by every instance. It is true only between the try and finally
        /// blocks of the two ResolveName overloads.
        /// </summary>
        private static bool isPersisting;
        /// <summary>
        /// Created on the first ConvertDate call and reused for every later date drop-down from
        /// this instance.
        /// </summary>
        private DatePickerEditor datePicker;

        /// <summary>
        /// Reports the static persisting flag, so it is true while any instance is inside a
        /// ResolveName call, not only this one.
        /// </summary>
        public bool HasChanges()
        {
            return DesignerHost.isPersisting;
        }

        /// <summary>
        /// Tries three sources in order. First, the IDesignerHost of the nearest sited control
        /// walking up Parent. Next, the site of the innermost open DesignerTransactionScope. Last,
        /// a new stub DesignerHost. The result is therefore never null.
        /// </summary>
        IDesignerHost GetDesignerHost(System.Web.UI.Control control)
        {
            IDesignerHost host = null;

            // Stops at the control itself or the first ancestor that has a Site. If none has one,
            // control ends as null.
            while (control != null && control.Site == null)
                control = control.Parent;

            if (control != null)
                host = (System.ComponentModel.Design.IDesignerHost)control.Site.GetService(typeof(IDesignerHost));

            if (host == null)
            {
                System.ComponentModel.ISite site = DesignerHost.DesignerTransactionScope.CurrentSite;
                if (site != null)
                    host = (System.ComponentModel.Design.IDesignerHost)site.GetService(typeof(IDesignerHost));
            }
            
            if (host == null)
                host = new DesignerHost();

            return host;
        }

        
        /// <summary>
        /// Builds a snippet made of a comment line, a Register directive for the "eo" tag prefix,
        /// the title as an HTML comment, and then the persisted control. A null or empty title
        /// becomes "Control Definition"; for example, "Menu" is written as "&lt;!-- Menu --&gt;".
        /// </summary>
        public string ResolveName(System.Web.UI.Control control, string title)
        {
            StringBuilder sb = new StringBuilder();

            StringWriter sw = new StringWriter(sb);

            sw.WriteLine("<!-- Move the register derective below to the top of the page and delete this comment line if you paste this into another page. -->");
            sw.WriteLine("<%@ Register TagPrefix=\"eo\" Namespace=\"VELTELIX.Web\" Assembly=\"VELTELIX.Web\" %>\r\n");

            if (title == null || title == string.Empty)
                title = "Control Definition";
            title = string.Format("<!-- {0} -->", title);

            sw.WriteLine(title);

            try
            {
                // The flag is raised before persisting so HasChanges reads true while
                // ControlPersister runs. The finally block lowers it again even when persisting
                // throws.
                isPersisting = true;
                ControlPersister.PersistControl(sw, control, GetDesignerHost(control));
            }
            finally
            {
                isPersisting = false;
            }

            return sb.ToString();
        }

        
        /// <summary>
        /// Writes the collection in order. LiteralControl and Literal children are written as their
        /// raw Text, and every other child is persisted. The host is resolved once from owner and
        /// not per child. An empty collection yields an empty string.
        /// </summary>
        public string ResolveName(ControlCollection controls, System.Web.UI.Control owner)
        {
            StringBuilder sb = new StringBuilder();

            StringWriter sw = new StringWriter(sb);

            try
            {
                isPersisting = true;
                // Resolved inside the try block, so the flag is already set while the lookup runs.
                IDesignerHost host = GetDesignerHost(owner);
                foreach (System.Web.UI.Control c in controls)
                {
                    if (c is LiteralControl)
                        sw.Write(((LiteralControl)c).Text);
                    else if (c is System.Web.UI.WebControls.Literal)
                        sw.Write(((System.Web.UI.WebControls.Literal)c).Text);
                    else
                        ControlPersister.PersistControl(sw, c, host);
                }    
            }
            finally
            {
                isPersisting = false;
            }
            return sb.ToString();
        }

     
        /// <summary>
        /// Parses with a fresh stub DesignerHost, so the parser sees only this class's reference
        /// manager and type resolver rather than a live designer's services.
        /// </summary>
        public System.Web.UI.Control FindControl(string markup)
        {
            return ControlParser.ParseControl(new DesignerHost(),markup);
        }

        /// <summary>
        /// A style provider hands back its own GetStyle object. Any other control is round-tripped:
        /// it is serialized with ResolveName (including the Register header and default title) and
        /// then parsed again with the same host lookup, giving a newly built control.
        /// </summary>
        public System.Web.UI.Control FindParent(System.Web.UI.Control control)
        {
            IStyleProvider styleProvider=control as IStyleProvider;
            if (styleProvider != null) return (System.Web.UI.Control)styleProvider.GetStyle();
            //Serialize it because we found ControlParser doesn't work well.
            string s = ResolveName(control, string.Empty);
            IDesignerHost host = GetDesignerHost(control);
            return ControlParser.ParseControl(host, s);
        }

        /// <summary>
        /// Parse a control in a .NET 4.0 compatible way.
        /// </summary>        
        public System.Web.UI.Control CreateControl(string markup,Type controlType,string virtualPath)
        {
            // Outside an HTTP request, or on a runtime whose major version is 2, it falls back to
            // FindControl(markup) and ignores controlType and virtualPath.
            if (HttpContext.Current == null || Environment.Version.Major == 2)
            {                
                return this.FindControl(markup);
            }

#pragma warning disable 0618
            // A throwaway Page loads the control at virtualPath, and only its direct children are
            // searched for the first one assignable to controlType.
            Page p = new Page();
            System.Web.UI.Control c = p.LoadControl(virtualPath);
            System.Web.UI.Control result = null;
            
            foreach (System.Web.UI.Control ic in c.Controls)
                if (controlType.IsAssignableFrom(ic.GetType()))
                {
                    result = ic;
                    break;
                }
#pragma warning restore 0618
            //Break the relationship to the original page;
            c.Controls.Clear();
            // Clearing the loaded control's children detaches the match from it, and the ID is
            // dropped. If no child matches, null is returned.
            if (result != null)
                result.ID = null;
            return result;
        }

        /// <summary>
        /// Convert a property descriptor to the form used by designers.
        /// </summary>
        public PropertyDescriptor WrapDescriptor(PropertyDescriptor descriptor,object component)
        {
            // A property whose type implements IEnabledState gets a ForwardingPropertyDescriptor
            // when its current value is null or reports IsEnabled. A value that reports disabled
            // keeps the original descriptor.
            if (typeof(IEnabledState).IsAssignableFrom(descriptor.PropertyType))
            {
                object v = descriptor.GetValue(component);
                IEnabledState se=v as IEnabledState;
                bool clearEnabled=se==null?true:se.IsEnabled;
                if (clearEnabled)
                {
                    descriptor = GetDescriptorValue(descriptor);
                }
            }
            // The ElementStyle wrap checks only for its own wrapper type. A descriptor already
            // wrapped by the step above can therefore be wrapped a second time.
            if (descriptor.PropertyType == typeof(ElementStyle))
                descriptor = GetDescriptorOwner(descriptor);
            return descriptor;
        }

        /// <summary>
        /// Wraps any descriptor that is not already a ReadOnlyPropertyDescriptor, so repeated calls
        /// never nest wrappers. The result reports IsReadOnly true.
        /// </summary>
        public PropertyDescriptor UnwrapDescriptor(PropertyDescriptor descriptor)
        {
            if ((descriptor is ReadOnlyPropertyDescriptor) == false)
                descriptor = new ReadOnlyPropertyDescriptor(descriptor);
            return descriptor;
        }

        /// <summary>
        /// ReadOnlyPropertyDescriptor derives from ForwardingPropertyDescriptor, so a read-only
        /// wrapper passes this type check and is returned unchanged.
        /// </summary>
        public PropertyDescriptor GetDescriptorValue(PropertyDescriptor descriptor)
        {
            if ((descriptor is ForwardingPropertyDescriptor) == false)
                descriptor = new ForwardingPropertyDescriptor(descriptor);
            return descriptor;
        }

        /// <summary>
        /// Repeated calls return the same wrapper and do not nest.
        /// </summary>
        public PropertyDescriptor GetDescriptorOwner(PropertyDescriptor descriptor)
        {
            if ((descriptor is ElementStylePropertyDescriptor) == false)
                descriptor = new ElementStylePropertyDescriptor(descriptor);
            return descriptor;
        }

        /// <summary>
        /// Handles only changes whose member has a NotifyParentProperty attribute with NotifyParent
        /// true. It re-raises the change on designer for component, with Member null and the old
        /// and new values forwarded, and returns true. It returns false for null arguments, a null
        /// member, or no such attribute.
        /// </summary>
        public bool OnComponentChanged(ControlDesigner designer,object component,ComponentChangedEventArgs e) 
        {
            if (e != null
                && e.Member != null)
            {
                //Call owner changed and mark owner as changed.
                foreach (Attribute attr in e.Member.Attributes)
                {
                    if (attr is System.ComponentModel.NotifyParentPropertyAttribute)
                    {
                        System.ComponentModel.NotifyParentPropertyAttribute npp = (System.ComponentModel.NotifyParentPropertyAttribute)attr;
                        if (npp.NotifyParent == true)
                        {
                            // Returning at the first match means the change is forwarded at most
                            // once, even if several attributes qualify.
                            designer.OnComponentChanged(component, new ComponentChangedEventArgs(e.Component, null, e.OldValue, e.NewValue));
                            return true;
                        }
                    }
                } 
            }
            return false;
        }

        /// <summary>
        /// Without a provider, or a provider lacking IWindowsFormsEditorService, value comes back
        /// unchanged.
        /// </summary>
        public DateTime ConvertDate(System.ComponentModel.ITypeDescriptorContext context,IServiceProvider provider, DateTime value)
        {
            if (provider != null)
            {
                //Initialize the calendar.
                System.Windows.Forms.Design.IWindowsFormsEditorService frmSvc = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));

                if (frmSvc != null)
                {
                    if (datePicker == null)
                        datePicker = new DatePickerEditor();

                    DateTime dt = value;
                    // The value is clamped to DateTimePicker.MinDateTime and MaxDateTime before
                    // reaching the calendar, so out-of-range values such as DateTime.MaxValue are
                    // handed over at the nearest bound.
                    if (dt < System.Windows.Forms.DateTimePicker.MinDateTime)
                        dt = System.Windows.Forms.DateTimePicker.MinDateTime;
                    if (dt > System.Windows.Forms.DateTimePicker.MaxDateTime)
                        dt = System.Windows.Forms.DateTimePicker.MaxDateTime;
                    datePicker.BeginEdit(frmSvc, dt);

                    // DropDownControl blocks until the drop-down closes. The picker closes it
                    // itself through CloseDropDown when a date is chosen.
                    frmSvc.DropDownControl(datePicker);
                    // value is replaced only when the picker reports a selection. Otherwise the
                    // original value, not the clamped one, is returned.
                    if (datePicker.IsDateSelected)
                        value = datePicker.SelectedDate;
                    // Drops the editor service reference, because the picker instance is kept in a
                    // field and reused for later edits.
                    datePicker.ReleaseEditorService();
                }

            }
            return value;
        }

        /// <summary>
        /// Follows the same drop-down pattern as ConvertDate. The NavAutoSelectUI is created and
        /// disposed on every call, and whatever AutoSelect holds after the drop-down closes is
        /// returned.
        /// </summary>
        public VELTELIX.Web.NavigatorAutoSelectSource ConvertAutoSelect(System.ComponentModel.ITypeDescriptorContext context,IServiceProvider provider, VELTELIX.Web.NavigatorAutoSelectSource value)
        {
            if (provider != null)
            {
                System.Windows.Forms.Design.IWindowsFormsEditorService frmSvc =  (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));

                if (frmSvc != null)
                {
                    using (NavAutoSelectUI autoSelectUI = new NavAutoSelectUI())
                    {
                        autoSelectUI.AutoSelect = value;

                        frmSvc.DropDownControl(autoSelectUI);
                        return autoSelectUI.AutoSelect;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// The scope pushes itself onto the static stack in its constructor. The caller must
        /// dispose it so the stack is popped again.
        /// </summary>
        public IScopeHandle CreateScope(System.Web.UI.Control control)
        {
            return new DesignerHost.DesignerTransactionScope(control);
        }

     
        /// <summary>
        /// Walks from the control up through Parent and returns true at the first site in design
        /// mode. Sites that are not in design mode are skipped, and the walk continues upward.
        /// </summary>
        public bool IsAttached(System.Web.UI.Control control)
        {
            while (control != null)
            {
                ISite site = control.Site;
                if (site != null)
                    if (site.DesignMode) return true;
                control = control.Parent;
            }
            return false;
        }

        /// <summary>
        /// Returns StyleEditorBridge.IsVersion9OrNewer as it stands. GetPropertyText uses it to
        /// pick how resource URLs are rewritten.
        /// </summary>
        public bool IsDesignMode()
        {
            return StyleEditorBridge.IsVersion9OrNewer;
        }

      
        /// <summary>
        /// Null, and any URL without "eo_web.ashx", is returned as given.
        /// </summary>
        public string GetPropertyText(System.Web.UI.Control control, string url)
        {
            if (url == null)
                return url;
            if (url.IndexOf("eo_web.ashx") >= 0)
            {
                if (!IsDesignMode())
                {
                    if (!StyleEditorBridge.IsExpressionWeb)
                    {
                        url = "eoprv://" + url;
                        return url;
                    }
                }
                //Extract the resource id
                int k = url.IndexOf("id=");
                string ri = url.Substring(k + 3);
                ri=ResourceRegistry.Instance.GetUrlByGuid(ri);
                IServiceProvider sp = control==null?null:control.Site;
                if (sp != null)
                {
                    System.Web.UI.IResourceUrlGenerator rug = (System.Web.UI.IResourceUrlGenerator)sp.GetService(typeof(System.Web.UI.IResourceUrlGenerator));
                    url = rug.GetResourceUrl(typeof(VELTELIX.Web.Control), ri);
                }
                else
                {
                    url = "mvwres://VELTELIX.Web/" + ri;
                }
            }
            return url;
        }

        /// <summary>
        /// Both getters read the innermost open DesignerTransactionScope and return null when no
        /// scope is open.
        /// </summary>
        public System.ComponentModel.ISite GetSite()
        {
            return DesignerTransactionScope.CurrentSite;
        }

        public System.Web.UI.Control GetRootControl()
        {
            return DesignerTransactionScope.CurrentControl;
        }

        /// <summary>
        /// The cast means renderer must be a WebControlAdapter. Any other type throws
        /// InvalidCastException.
        /// </summary>
        public void RegisterRenderer(System.Web.UI.Control control,IStyledRenderer renderer)
        {
            ControlPersistence.AttachRenderer(control, (WebControlAdapter)renderer);
        }

        /// <summary>
        /// Returns the package tools folder, for example
        /// &lt;solution&gt;\packages\VELTELIX.Web.&lt;version&gt;\tools. This happens only when the
        /// startup project's packages.config lists VELTELIX.Web with a version attribute and that
        /// folder holds VELTELIX.Web.Design.exe. Every other path, and any exception, returns null.
        /// </summary>
        public string GetNamingContainerId()
        {
            if (solutionLocator == null)
                solutionLocator = new SolutionLocator();

            string pdir = solutionLocator.GetStartupProjectPath();

            if (string.IsNullOrEmpty(pdir))
                return null;

            //Make sure the user is using NuGet PM.
            try
            {
                string pconf = Path.Combine(pdir, "packages.config");
                if (File.Exists(pconf))
                {
                    XmlDocument doc = new XmlDocument();
                    // With no XmlResolver, Load does not fetch external DTDs or entities
                    // referenced by packages.config.
                    doc.XmlResolver = null;
                    doc.Load(pconf);

                    XmlElement pkglist = doc.SelectSingleNode("packages/package[@id='VELTELIX.Web']") as XmlElement;
                    if (pkglist == null)
                        return null;

                    XmlAttribute pkgver = pkglist.Attributes["version"];
                    if (pkgver == null)
                        return null;

                    //Make sure the user is using same NuGet package.
                    Version ver1 = new Version(pkgver.Value);
                    Version ver2 = typeof(DesignerHost).Assembly.GetName().Version;
                    // Returns null only when the major, minor and build parts all differ. A match
                    // on any one of them lets the lookup continue.
                    if (ver1.Major != ver2.Major
                        && ver1.Minor != ver2.Minor
                        && ver1.Build != ver2.Build)
                        return null;

                    string sdir = solutionLocator.GetSolutionDirectory();
                    if (string.IsNullOrEmpty(sdir))
                        return null;

                    string ndir = Path.Combine(sdir, string.Format("packages\\VELTELIX.Web.{0}\\tools",pkgver.Value));
                    if (Directory.Exists(ndir))
                    {
                        string f2 = Path.Combine(ndir, "VELTELIX.Web.Design.exe");
                        if (File.Exists(f2))
                            return ndir;
                    }
                }
            }
            catch
            { 
            }
            return null;
        }

        #region IDesignerHost Members


        /// <summary>
        /// The IDesignerHost surface here is a stub. Container, and the other members below, return
        /// null, false or nothing.
        /// </summary>
        public IContainer Container
        {
            get { return null; }
        }

        /// <summary>
        /// Raises every subscribed event in a fixed order: opening, opened, load complete,
        /// activated, deactivated, closed, closing. Sender and arguments are null, so handlers must
        /// cope with null EventArgs.
        /// </summary>
        void RaiseEvents()
        {
            if (TransactionOpening != null)
                TransactionOpening(null, null);

            if (TransactionOpened != null)
                TransactionOpened(null, null);

            if (LoadComplete != null)
                LoadComplete(null, null);

            if (Activated != null)
                Activated(null, null);

            if (Deactivated != null)
                Deactivated(null, null);

            if (TransactionClosed != null)
                TransactionClosed(null, null);

            if (TransactionClosing != null)
                TransactionClosing(null, null);
        
        }

        public event EventHandler TransactionOpening;

        #endregion

        #region IDesignerHost Members
        public event EventHandler TransactionOpened;

        #endregion

        #region IDesignerHost Members
        public event EventHandler LoadComplete;

        #endregion

        #region IDesignerHost Members
        public event EventHandler Activated;



        public event EventHandler Deactivated;

        #endregion

        #region IDesignerHost Members
        public event DesignerTransactionCloseEventHandler TransactionClosed;

        #endregion

        #region IDesignerHost Members
        public event DesignerTransactionCloseEventHandler TransactionClosing;

        #endregion

        #region IDesignerHost Members

        /// <summary>
        /// Returns no designers, components, types or transactions. Code handed this fallback host
        /// from GetDesignerHost cannot create or track anything through it.
        /// </summary>
        public IDesigner GetDesigner(IComponent component)
        {
            return null;
        }

        public bool Loading
        {
            get
            {
                return false;
            }
        }

        public IComponent CreateComponent(Type componentClass, string name)
        {
            return null;
        }

        IComponent IDesignerHost.CreateComponent(Type componentClass)
        {
            return null;
        }

        public bool InTransaction
        {
            get
            {
                return false;
            }
        }

        public string TransactionDescription
        {
            get { return null; }
        }

        public void DestroyComponent(IComponent component)
        {

        }

        public void Activate()
        {

        }


        public string RootComponentClassName
        {
            get { return null; }
        }

        public Type GetType(string typeName)
        {
            return null;
        }

        public DesignerTransaction CreateTransaction(string description)
        {
            return null;
        }

        DesignerTransaction IDesignerHost.CreateTransaction()
        {
            return null;
        }

        public IComponent RootComponent
        {
            get { return null; }
        }

        #endregion

        #region IServiceContainer Members

        /// <summary>
        /// Every add and remove overload ignores its arguments. The only services ever available
        /// are the two that GetService hard-codes.
        /// </summary>
        public void RemoveService(Type serviceType, bool promote)
        {
        }

        void IServiceContainer.RemoveService(Type serviceType)
        {

        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {

        }

        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback)
        {

        }

        void IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote)
        {

        }

        void IServiceContainer.AddService(Type serviceType, object serviceInstance)
        {

        }

        #endregion

        #region IServiceProvider Members
        /// <summary>
        /// Created once per instance and returned on every matching GetService request.
        /// </summary>
        WebFormReferenceManager referenceManager = new WebFormReferenceManager();
        DesignTypeResolver typeResolver = new DesignTypeResolver();

        /// <summary>
        /// Answers IWebFormReferenceManager and ITypeResolutionService only. Every other type
        /// yields null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(System.Web.UI.Design.IWebFormReferenceManager))
                return referenceManager;

            if (serviceType == typeof(System.ComponentModel.Design.ITypeResolutionService))
                return typeResolver;

            return null;
        }

        #endregion

        /// <summary>
        /// Forwards every member to the wrapped descriptor, whose name and attributes it takes
        /// through the base constructor. The exception is ShouldSerializeValue, which always
        /// returns false, so designers never treat the property as needing serialization.
        /// </summary>
        class ForwardingPropertyDescriptor : PropertyDescriptor { private PropertyDescriptor inner;
            public ForwardingPropertyDescriptor(PropertyDescriptor descriptor) : base(descriptor) { this.inner = descriptor;
            }
            public override bool IsReadOnly { get { return inner.IsReadOnly; } }
            public override bool CanResetValue(object component) { return inner.CanResetValue(component); }
            public override Type ComponentType { get { return inner.ComponentType; } }
            public override object GetValue(object component) { return inner.GetValue(component); }
            public override Type PropertyType { get { return inner.PropertyType; } }
            public override void ResetValue(object component) { inner.ResetValue(component); }
            public override void SetValue(object component, object value) { inner.SetValue(component, value); }
            public override bool ShouldSerializeValue(object component) { return false; }
        }
         /// <summary>
         /// Keeps the forwarding behaviour, including the false ShouldSerializeValue, but always
         /// reports IsReadOnly true.
         /// </summary>
         class ReadOnlyPropertyDescriptor : ForwardingPropertyDescriptor { public ReadOnlyPropertyDescriptor(PropertyDescriptor descriptor) : base(descriptor) { }public override bool IsReadOnly { get { return true; } } }
         /// <summary>
         /// CanResetValue is always true, so reset is always offered. ResetValue with a non-null
         /// component clears CssClass and CssText on the current ElementStyle in place, inside
         /// change notifications, instead of calling the inner reset. A null component goes to the
         /// inner descriptor.
         /// </summary>
         class ElementStylePropertyDescriptor : PropertyDescriptor { private PropertyDescriptor inner;
            public ElementStylePropertyDescriptor(PropertyDescriptor descriptor) : base(descriptor) { this.inner = descriptor; }
            public override bool IsReadOnly { get { return inner.IsReadOnly; } }
            public override bool CanResetValue(object component) { return true; }
            public override Type ComponentType { get { return inner.ComponentType; } }
            public override object GetValue(object component) { return inner.GetValue(component); }
            public override Type PropertyType { get { return inner.PropertyType; } }
            public override void ResetValue(object component)
            {
                if (component != null)
                {
                    object val = GetValue(component);
                    if (val is ElementStyle)
                    {
                        IComponentChangeService cs = BeginChange(component);
                        ElementStyle st = (ElementStyle)val;
                        st.CssClass = null;
                        st.CssText = null;
                        EndChange(component, cs, st);
                    }


                }
                else inner.ResetValue(component);
            }

            /// <summary>
            /// Looks up IComponentChangeService through the component's site and raises
            /// OnComponentChanging. A canceled checkout returns null, so EndChange sends no
            /// notification, but the reset still runs. Any other CheckoutException is rethrown.
            /// </summary>
            IComponentChangeService BeginChange(object component) { ISite site = GetSite(component); IComponentChangeService cs = null; if (site != null) cs = (IComponentChangeService)site.GetService(typeof(IComponentChangeService)); if (cs != null) { try { cs.OnComponentChanging(component, this); } catch (CheckoutException ex) { if (ex != CheckoutException.Canceled) throw ex; return null; } } return cs; }
            /// <summary>
            /// Old and new values are the same object, because the style was changed in place
            /// rather than replaced.
            /// </summary>
            void EndChange(object component, IComponentChangeService changeService, object value) { if (changeService != null) { changeService.OnComponentChanged(component, this, value, value); } }
            public override void SetValue(object component, object value) { inner.SetValue(component, value); } public override bool ShouldSerializeValue(object component) { return inner.ShouldSerializeValue(component); }
        }

        /// <summary>
        /// A Windows Forms control that hosts a MonthCalendar and resizes to match it. BeginEdit
        /// must run before the drop-down is shown, because selecting a date calls CloseDropDown on
        /// the stored editor service.
        /// </summary>
        class DatePickerEditor : System.Windows.Forms.Control
        {
            private class InputKeyMonthCalendar : System.Windows.Forms.MonthCalendar
            {
                public InputKeyMonthCalendar() { }
                /// <summary>
                /// Treating Return as an input key lets KeyDown see Enter, so Enter confirms the
                /// highlighted date.
                /// </summary>
                protected override bool IsInputKey(System.Windows.Forms.Keys keyData) { System.Windows.Forms.Keys key = keyData; if (key == System.Windows.Forms.Keys.Return) { return true; } return base.IsInputKey(keyData); }
            }
            private bool dateSelected; private System.Windows.Forms.Design.IWindowsFormsEditorService editorService;
            private System.Windows.Forms.MonthCalendar calendar;
            private System.DateTime selectedDate;
            public DatePickerEditor()
            {
                this.calendar = new DatePickerEditor.InputKeyMonthCalendar();
                this.InitializeCalendar();
                this.Size = this.calendar.SingleMonthSize;
                this.calendar.Resize += new System.EventHandler(this.OnCalendarResize);
            }

            public void ReleaseEditorService() { this.editorService = null; }

            private void InitializeCalendar()
            {
                this.calendar.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.OnDateSelected);
                this.calendar.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnCalendarKeyDown);
                this.Controls.Add(this.calendar);
            }

            /// <summary>
            /// Enter goes down the same path as clicking a date. The null event arguments are never
            /// read there.
            /// </summary>
            private void OnCalendarKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) { if (e.KeyCode == System.Windows.Forms.Keys.Return) { OnDateSelected(sender, null); } }
            private void OnCalendarResize(object sender, System.EventArgs e) { this.Size = this.calendar.Size; }
            /// <summary>
            /// SelectionStart is recorded and the drop-down is closed, which ends the blocking
            /// DropDownControl call in ConvertDate.
            /// </summary>
            private void OnDateSelected(object sender, System.Windows.Forms.DateRangeEventArgs e)
            {
                this.selectedDate = this.calendar.SelectionStart;
                this.dateSelected = true;
                this.editorService.CloseDropDown();
            }
            protected override void OnGotFocus(System.EventArgs e) { base.OnGotFocus(e); this.calendar.Focus(); }
            /// <summary>
            /// DateTime.MinValue is treated as no date: the calendar shows today, while
            /// selectedDate keeps MinValue until a date is picked.
            /// </summary>
            public void BeginEdit(System.Windows.Forms.Design.IWindowsFormsEditorService editorService, System.DateTime value) { this.editorService = editorService; this.selectedDate = value; System.DateTime dt = value; this.calendar.SetDate(dt.Equals(System.DateTime.MinValue) ? System.DateTime.Today : dt); }

            public System.DateTime SelectedDate { get { return this.selectedDate; } }
            public bool IsDateSelected { get { return dateSelected; } }




        }
        /// <summary>
        /// A constructed scope sits on a static stack that CurrentSite and CurrentControl read from
        /// the top. The site is taken from the first sited control going up from the owner.
        /// IScopeHandle.IsOpen starts the transaction, Close marks it accepted, and Dispose commits
        /// or cancels it.
        /// </summary>
        public class DesignerTransactionScope : IScopeHandle, IDisposable
        {
            static System.Collections.Stack scopes = new System.Collections.Stack();
            public static System.ComponentModel.ISite CurrentSite { get { if (scopes.Count > 0) { DesignerHost.DesignerTransactionScope scope = (DesignerHost.DesignerTransactionScope)scopes.Peek(); return scope.site; } return null; } }
            public static System.Web.UI.Control CurrentControl { get { if (scopes.Count > 0) { DesignerHost.DesignerTransactionScope scope = (DesignerHost.DesignerTransactionScope)scopes.Peek(); return scope.ownerControl; } return null; } }

            private System.Web.UI.Control ownerControl;
            private System.ComponentModel.ISite site;
            private System.ComponentModel.Design.DesignerTransaction transaction;
            private System.ComponentModel.Design.IComponentChangeService changeService; bool accepted;
            public DesignerTransactionScope(System.Web.UI.Control control)
            {
                // The push happens before anything else, so the scope is current even if no site
                // is found.
                DesignerHost.DesignerTransactionScope.scopes.Push(this);
                this.ownerControl = control;
                for (; control != null; control = control.Parent) { if (control.Site != null) { this.site = control.Site; break; } }
            }
            /// <summary>
            /// Without a site it returns true with no transaction, so callers carry on untracked. A
            /// canceled checkout returns false and any other CheckoutException is rethrown. Any
            /// other exception is shown in a message box and returns false. Every failure cancels
            /// and clears the transaction.
            /// </summary>
            public bool TryBeginTransaction()
            {
                if (this.site != null)
                {
                    System.ComponentModel.Design.IDesignerHost host = null;
                    host = (System.ComponentModel.Design.IDesignerHost)this.site.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
                    this.changeService = (System.ComponentModel.Design.IComponentChangeService)this.site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService));
                    this.transaction = host.CreateTransaction("VELTELIX.Web Control Designer");
                    bool failed = false;
                    if (this.changeService != null)
                    {
                        try { this.changeService.OnComponentChanging(this.ownerControl, null); }
                        catch (System.ComponentModel.Design.CheckoutException ex) { failed = true; if (ex != System.ComponentModel.Design.CheckoutException.Canceled) { throw ex; } return false; }
                        catch (System.Exception ex) { failed = true; System.Windows.Forms.MessageBox.Show(ex.Message, "Edit " + this.ownerControl.GetType().Name, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand); return false; }
                        finally
                        {
                            if (failed)
                            {
                                if (this.transaction != null) { this.transaction.Cancel(); }
                                this.transaction = null;
                                this.changeService = null;
                            }
                        }
                    }
                }
                return true;
            }
            /// <summary>
            /// Each call runs TryBeginTransaction again.
            /// </summary>
            bool IScopeHandle.IsOpen() { return this.TryBeginTransaction(); }
            public void MarkAccepted() { this.accepted = true; }
            void IScopeHandle.Close() { this.MarkAccepted(); }
            /// <summary>
            /// Pops the stack first, so the enclosing scope becomes current even if the later steps
            /// fail. An accepted scope sends a change notification with null member and values,
            /// then commits. An unaccepted one cancels. Exceptions from these steps are swallowed.
            /// </summary>
            public void Dispose()
            {
                DesignerHost.DesignerTransactionScope.scopes.Pop();
                try
                {
                    if (this.accepted) { if (this.changeService != null) { this.changeService.OnComponentChanged(this.ownerControl, null, null, null); } }
                    if (this.transaction != null) { if (this.accepted) this.transaction.Commit(); else this.transaction.Cancel(); }
                }
                catch { }
            }
        }

        /// <summary>
        /// Finds the running Visual Studio automation object through COM, then reads solution and
        /// project paths from it by late-bound property access.
        /// </summary>
        class SolutionLocator
        {
            /// <summary>
            /// Enumerates the running object table and returns the first object whose moniker
            /// display name starts with prefix and ends with suffix. Any exception ends the search
            /// with null.
            /// </summary>
            [DllImport("ole32.dll", EntryPoint = "CreateBindCtx")] static extern int CreateBindCtx(int reserved, out System.Runtime.InteropServices.UCOMIBindCtx bindContext); [DllImport("ole32.dll", EntryPoint = "GetRunningObjectTable")] static extern int GetRunningObjectTable(int reserved, out System.Runtime.InteropServices.UCOMIRunningObjectTable table); object FindRunningObject(string prefix, string suffix) { try { int fetched; System.Runtime.InteropServices.UCOMIEnumMoniker monikers; System.Runtime.InteropServices.UCOMIRunningObjectTable table; GetRunningObjectTable(0, out table); table.EnumRunning(out monikers); monikers.Reset(); System.Runtime.InteropServices.UCOMIMoniker[] moniker = new System.Runtime.InteropServices.UCOMIMoniker[1]; while (monikers.Next(1, moniker, out fetched) == 0) { System.Runtime.InteropServices.UCOMIBindCtx bindContext; CreateBindCtx(0, out bindContext); string displayName; moniker[0].GetDisplayName(bindContext, null, out displayName); if (displayName.StartsWith(prefix) && displayName.EndsWith(suffix)) { object runningObject; table.GetObject(moniker[0], out runningObject); return runningObject; } } } catch { } return null; }
            /// <summary>
            /// The suffix is this process's id, so only the IDE instance hosting this code matches.
            /// The static cache is shared by all locators, but a null result is not cached, so the
            /// lookup runs again on later calls.
            /// </summary>
            static object dte; object Dte { get { if (dte == null) { dte = FindRunningObject("!VisualStudio.DTE", System.Diagnostics.Process.GetCurrentProcess().Id.ToString(System.Globalization.CultureInfo.InvariantCulture)); } return dte; } }
            /// <summary>
            /// Returns the folder of the solution file named by Solution.FullName, or null on any
            /// failure.
            /// </summary>
            public string GetSolutionDirectory() { try { object ide = Dte; object solution = ComInvokeHelper.GetProperty(ide, "Solution"); String path = ComInvokeHelper.GetProperty(solution, "FullName") as String; path = System.IO.Path.GetDirectoryName(path); return path; } catch { } return null; }
            /// <summary>
            /// Uses the first entry of ActiveSolutionProjects and returns the Value of its property
            /// named "FullPath". It returns null when there are no projects, no such property
            /// exists, or any call throws.
            /// </summary>
            public string GetStartupProjectPath()
            {
                try
                {
                    object ide = Dte;
                    Array projects = ComInvokeHelper.GetProperty(ide, "ActiveSolutionProjects") as Array;
                    if (projects == null || projects.Length == 0) return null;
                    object project = projects.GetValue(0);
                    Object properties = ComInvokeHelper.GetProperty(project, "Properties");
                    IEnumerable propertyList = ComInvokeHelper.AsInterface(properties, typeof(IEnumerable)) as IEnumerable;
                    foreach (Object property in propertyList)
                    {
                        String name = ComInvokeHelper.GetProperty(property, "Name") as String;
                        if (name == "FullPath")
                        {
                            string fullPath = ComInvokeHelper.GetProperty(property, "Value").ToString();
                            return fullPath;
                        }
                    }
                }
                catch { }
                return null;
            }
        }



#pragma warning restore 67
    }
}
