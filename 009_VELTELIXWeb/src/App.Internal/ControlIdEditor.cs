/*
 * Design-time support for web controls: property editors that fill drop-downs from the components
 * in the designer container, designers that choose the HTML shown on the design surface, and a
 * modal editor for grid columns. Most designers follow one pattern. Verbs adds a context-menu
 * command that opens an edit dialog. GetDesignTimeHtml picks between the control's fallback
 * content, the base rendering, or a message asking for styles, based on IsReady and ControlSkinID.
 * Several designers also send each component change to DesignerServices.PropertyFilterHost before
 * the base handler. CallbackPanelDesigner serves as its own service provider, editor service and
 * type descriptor context so it can host the trigger collection editor.
 */
using VELTELIX.Web;
using System;
using System.Collections;
using System.Drawing.Design;
using System.Web.UI;
using Control = System.Web.UI.Control;

namespace App.Internal
{
    /// <summary>
    /// Drop-down editor listing the IDs of controls found in the designer container, each qualified
    /// by its naming-container path, optionally limited to instances of given types.
    /// </summary>
    class ControlIdEditor : SortedDropDownEditor
    {
        /// <summary>
        /// Null means no type filter; only the second constructor sets it, so the parameterless
        /// editor accepts every control type that passes the other checks.
        /// </summary>
        private readonly Type[] types;

        public ControlIdEditor()
        {
        }

        /// <summary>An editor listing only the controls of the given types.</summary>
        public ControlIdEditor(Type[] types)
        {
            // The array is stored by reference, so later changes to the caller's array change
            // which controls are listed.
            this.types = types;
        }

        /// <summary>
        /// Only design mode gets a drop-down; elsewhere the style is None, so no editing UI appears
        /// for the property.
        /// </summary>
        protected override UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context)
        {
            return context.IsInDesignMode ? UITypeEditorEditStyle.DropDown : UITypeEditorEditStyle.None;
        }
        /// <summary>
        /// Applies the filters in order and rejects on the first failure: no control, no ID, a
        /// callback control, no match for the type filter, a content control, or a control that is
        /// neither a naming container, a postback handler nor a WebControl. A plain Control such as
        /// a LiteralControl therefore never appears, even with an ID.
        /// </summary>
        bool IsCandidateControl(Control control)
        {
            if (null == control)
                return false;
            if (!StringHelpers.IsNonEmpty(control.ID))
                return false;
            if (control is Callback || control is CallbackPanel)
                return false;
            // Array.Find returns null when no listed type matches; with types { typeof(TextBox) },
            // a Button is rejected here while a TextBox goes on to the remaining checks.
            if (types != null && Array.Find(types, t => t.IsInstanceOfType(control)) == null)
                return false;
            if (control is System.Web.UI.WebControls.Content ||
                control is System.Web.UI.WebControls.ContentPlaceHolder)
                return false;
            if (!(control is INamingContainer ||
                control is IPostBackEventHandler ||
                control is IPostBackDataHandler ||
                control is System.Web.UI.WebControls.WebControl))
                return false;
            return true;
        }
        /// <summary>
        /// Walks every component in the container, skipping the designer's root component so the
        /// page or user control being edited never lists itself; components that are not Controls
        /// arrive as null and fail the first candidate check.
        /// </summary>
        void CollectCandidates(System.ComponentModel.IContainer container, object root, ArrayList candidates)
        {
            foreach (var item in container.Components)
            {
                var component = (System.ComponentModel.IComponent)item;
                var control = component as Control;
                if (control == root)
                    continue;
                if (!IsCandidateControl(control))
                    continue;
                candidates.Add(control);
            }
        }
        /// <summary>
        /// Collects candidates first, then turns each into an ID string; with no container the list
        /// stays empty.
        /// </summary>
        protected override void PopulateItems(TypeEditContext context, ArrayList items)
        {
            ArrayList candidates = new ArrayList();
            if (null != context.Container)
            {
                var designerHost = context.Container as System.ComponentModel.Design.IDesignerHost;
                // Root stays null when the container is not an IDesignerHost, so the root check in
                // both loops then matches nothing.
                var root = null == designerHost ? null : designerHost.RootComponent;
                CollectCandidates(context.Container, root, candidates);
                foreach (var candidate in candidates)
                {
                    var control = (Control)candidate;
                    string id = control.ID;
                    // Walks up naming containers, prefixing each owner's ID with ":", until it
                    // reaches the container itself, a Page, a UserControl, the root, or an owner
                    // without ID. Example: TextBox "Name" in "Row1" in "Grid1" on a page gives
                    // "Row1:Name", then "Grid1:Row1:Name", then stops at the Page.
                    for (var owner = control; null != owner && null != owner.NamingContainer && (object)owner.NamingContainer != context.Container; )
                    {
                        owner = owner.NamingContainer;
                        // An owner without ID ends the walk, so IDs of naming containers above it
                        // are not added even when they have one.
                        if (null == owner.ID || owner is Page || owner is UserControl || owner == root)
                            break;
                        id = owner.ID + ":" + id;
                    }
                    items.Add(id);
                }
            }
        }
    }
    /// <summary>
    /// Renders a fixed placeholder on the design surface instead of the control. Before that, it
    /// registers the control's state as a renderer with the property filter host each time the HTML
    /// is requested.
    /// </summary>
    class CallbackDesigner : System.Web.UI.Design.ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            Control control = Component as Control;
            DesignerServices.PropertyFilterHost.RegisterRenderer(control, (IStyledRenderer)((IContainerControl)control).GetState());
            return CreatePlaceHolderDesignTimeHtml("This control provides AJAX callback but not partial page<br>update. Use CallbackPanel for partial page update.<br>");
        }
    }
    /// <summary>
    /// Implements IServiceProvider, IWindowsFormsEditorService and ITypeDescriptorContext itself,
    /// so OnEditTriggers can pass the designer as both the context and the provider when it runs
    /// the trigger collection editor.
    /// </summary>
    class CallbackPanelDesigner : System.Web.UI.Design.ContainerControlDesigner,
        System.IServiceProvider, System.Windows.Forms.Design.IWindowsFormsEditorService
        , System.ComponentModel.ITypeDescriptorContext
    {
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
            // The CustomPaint flag is what makes the design surface call OnPaint below, letting
            // the designer draw its hint over the panel.
            SetViewFlags(System.Web.UI.Design.ViewFlags.CustomPaint, true);
        }
        /// <summary>
        /// With a preview control, ViewControl is a preview copy of the component, and OnPaint
        /// reads that copy's children.
        /// </summary>
        protected override bool UsePreviewControl
        {
            get { return true; }
        }
        /// <summary>
        /// Draws a centred hint only while the panel has no child controls and its bounds exceed 30
        /// pixels on both sides. Any exception, including a ViewControl that is not a
        /// CallbackPanel, is swallowed so painting never throws into the designer.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                var panel = ViewControl as CallbackPanel;
                if (panel.Controls.Count != 0)
                    return;
                var bounds = GetBounds();
                // Example: a 200 by 20 panel gets no hint because its height is not above 30,
                // which keeps text out of areas too small to hold it.
                if (bounds.Width <= 30 || bounds.Height <= 30)
                    return;
                var format = new System.Drawing.StringFormat();
                format.Alignment = System.Drawing.StringAlignment.Center;
                format.LineAlignment = System.Drawing.StringAlignment.Center;
                e.Graphics.DrawString(
                    "Place controls you would like to update inside this CallbackPanel control.",
                    System.Drawing.SystemFonts.DialogFont,
                    System.Drawing.SystemBrushes.GrayText,
                    new System.Drawing.RectangleF(bounds.Left, bounds.Top, bounds.Width, bounds.Height),
                    format);
            }
            catch { }
        }

        /// <summary>
        /// Registers the renderer as in GetDesignTimeHtml of CallbackDesigner, then returns an
        /// editable region so child controls can be dropped into the panel.
        /// </summary>
        public override string GetDesignTimeHtml(System.Web.UI.Design.DesignerRegionCollection regions)
        {
            Control control = Component as Control;
            DesignerServices.PropertyFilterHost.RegisterRenderer(control, (IStyledRenderer)((IContainerControl)control).GetState());
            return ControlDesignerBase.GetRegionHtml(this, regions, "_CallbackPanel", "Content of CallbackPanel");
        }
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                return new
                    System.ComponentModel.Design.DesignerVerbCollection(new System.ComponentModel.Design.DesignerVerb[]
                 {
                     new System.ComponentModel.Design.DesignerVerb("Edit Triggers...",new EventHandler(OnEditTriggers))
                 });
            }
        }
        /// <summary>
        /// Opens a scope on the control and gives up if it did not open. The trigger collection is
        /// captured before editing, and it is assigned back and the scope closed only when the
        /// editor returns a different object. If the same instance comes back, the scope is only
        /// disposed.
        /// </summary>
        private void OnEditTriggers(object sender, EventArgs e)
        {
            if (Component is ICallbackControl)
            {
                var callbackControl = (ICallbackControl)Component;
                var control = (Control)callbackControl;
                var triggers = callbackControl.Triggers2;
                using (var handle = DesignerServices.PropertyFilterHost.CreateScope(control))
                {
                    if (!handle.IsOpen())
                        return;
                    CallbackTriggerCollection.TriggerCollectionEditor collectionEditor = new CallbackTriggerCollection.TriggerCollectionEditor();
                    // The editor finds IWindowsFormsEditorService through GetService below, which
                    // returns this designer, so any dialog it shows goes through ShowDialog here.
                    var edited = collectionEditor.EditValue(this, this, callbackControl.Triggers2);
                    if (triggers != edited)
                    {
                        callbackControl.Triggers2 = (CallbackTriggerCollection)edited;
                        handle.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Drop-down editing is not supported through this service; DropDownControl and
        /// CloseDropDown do nothing, and only modal dialogs are shown.
        /// </summary>
        void System.Windows.Forms.Design.IWindowsFormsEditorService.DropDownControl(System.Windows.Forms.Control control)
        {
        }

        void System.Windows.Forms.Design.IWindowsFormsEditorService.CloseDropDown()
        {
        }

        /// <summary>
        /// The dialog is shown modally with no owner window, and its result goes straight back to
        /// the collection editor.
        /// </summary>
        System.Windows.Forms.DialogResult System.Windows.Forms.Design.IWindowsFormsEditorService.ShowDialog(System.Windows.Forms.Form dialog)
        {
            return dialog.ShowDialog();
        }

        /// <summary>
        /// Change notifications through this context do nothing, and OnComponentChanging always
        /// returns true, so the editor is never stopped from changing the value.
        /// </summary>
        public void OnComponentChanged()
        {
        }

        /// <summary>
        /// Taken from the component's site; null only when the designer has no component.
        /// </summary>
        public System.ComponentModel.IContainer Container
        {
            get { return null != Component ? Component.Site.Container : null; }
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public object Instance
        {
            get { return Component; }
        }

        /// <summary>
        /// Looks up the property named "Filters" on the component with a case-sensitive search;
        /// returns null when there is no component or no such property.
        /// </summary>
        public System.ComponentModel.PropertyDescriptor PropertyDescriptor
        {

            get
            {
                if (null != Component)
                {
                    var properties = System.ComponentModel.TypeDescriptor.GetProperties(Component);
                    return properties.Find("Filters", false);
                }
                return null;
            }
        }

        /// <summary>
        /// Requests for the editor service are answered by this designer; every other type is
        /// forwarded to the component's site, and null is returned when there is no component.
        /// </summary>
        object System.IServiceProvider.GetService(Type type)
        {
            object value = null;
            if (type == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService))
                return this;
            if (null != Component)
                value = Component.Site.GetService(type);
            return value;
        }
    }
    /// <summary>
    /// Lists the ID of every Panel component in the designer container, including subclasses of
    /// Panel, with no other filtering and no qualification by naming container.
    /// </summary>
    class PanelIdEditor : SortedDropDownEditor
    {
        protected override void PopulateItems(TypeEditContext context, ArrayList items)
        {
            if (null != context.Container)
            {
                foreach (var item in context.Container.Components)
                {
                    var panel = item as System.Web.UI.WebControls.Panel;
                    if (null != panel)
                        items.Add(panel.ID);
                }
            }
        }
    }
    /// <summary>
    /// Shows the Captcha's fallback content when the component is a Captcha; any other component
    /// gets the base rendering.
    /// </summary>
    class CaptchaDesigner : ControlDesignerBase
    {
        public override string GetDesignTimeHtml()
        {
            string hint = GetEditHintHtml();
            var captcha = Component as Captcha;
            if (null != captcha)
                return captcha.GetFallbackContent();
            return base.GetDesignTimeHtml();
        }
    }
    /// <summary>
    /// Offers one verb that opens the edit dialog and exposes a popup layout template built from
    /// the control's own children.
    /// </summary>
    class ColorPickerDesigner : ControlFrameDesigner
    {
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                var verbs =
                    new System.ComponentModel.Design.DesignerVerbCollection();
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit ColorPicker...", new EventHandler(OnEditControl)));
                return verbs;
            }
        }

        private void OnEditControl(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }
        /// <summary>
        /// Three cases for a ColorPicker. Ready gives the base rendering plus the hint. A skin ID
        /// set and not "None" gives the base rendering alone. Anything else gives a message plus
        /// the hint. The "None" test is case-sensitive, so "none" counts as a skin.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            String s = GetEditHintHtml();
            var colorPicker = Component as ColorPicker;
            if (null != colorPicker)
            {
                if (((IPanelControl)colorPicker).IsReady)
                    return base.GetDesignTimeHtml() + s;
                else if (StringHelpers.IsNonEmpty(colorPicker.ControlSkinID) && colorPicker.ControlSkinID != "None")
                    return base.GetDesignTimeHtml();
                else
                    return CreateMessageHtml(string.Format("The {0} has no style settings. Right click to select styles.", colorPicker.GetType().Name)) + s;
            }
            return base.GetDesignTimeHtml();
        }
        /// <summary>
        /// When the property filter host reports the change as handled, the base handler is
        /// skipped, so the designer does not refresh for that change.
        /// </summary>
        public override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs ce)
        {
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
                return;
            base.OnComponentChanged(sender, ce);
        }

        /// <summary>
        /// Only "PopupLayoutTemplate" gets generated HTML, built by running AddChildControl through
        /// TemplateBuilder2; other names give an empty string, and a non-ColorPicker component
        /// gives null.
        /// </summary>
        protected override string GetTemplateHtml(string templateName)
        {
            var colorPicker = Component as ColorPicker;
            if (null == colorPicker)
                return null;
            if (templateName == "PopupLayoutTemplate")
                return new TemplateBuilder2(new ControlAction(colorPicker.AddChildControl), this).ToString();
            return string.Empty;
        }
    }
    class ComboBoxDesigner : ControlFrameDesigner
    {
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                var verbs =
                    new System.ComponentModel.Design.DesignerVerbCollection();
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit ComboBox...", new EventHandler(OnEditControl)));
                return verbs;
            }
        }

        public override string GetDesignTimeHtml()
        {
            String s = GetEditHintHtml();
            var comboBox = Component as ComboBox;
            if (null != comboBox)
            {
                // The && binds tighter than ||, so this reads as IsReady || (skin set && skin !=
                // "None"); a ready box with skin "None" still passes.
                if (((IPanelControl)comboBox).IsReady ||
                    StringHelpers.IsNonEmpty(comboBox.ControlSkinID) && comboBox.ControlSkinID != "None")
                {
                    // A styled combo box is still shown as a message until its drop-down template
                    // exists, because the fallback content needs it.
                    if (comboBox.DropDownTemplate == null)
                        return CreateMessageHtml("DropDownTemplate must be set." + s);
                    return comboBox.GetFallbackContent() + s;
                }
                else
                    return CreateMessageHtml(string.Format("The {0} has no style settings. Right click to select styles.", comboBox.GetType().Name)) + s;
            }
            return base.GetDesignTimeHtml();
        }

        private void OnEditControl(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }
        public override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs ce)
        {
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
                return;
            base.OnComponentChanged(sender, ce);
        }
    }
    class CustomItemDesigner : System.Web.UI.Design.ContainerControlDesigner
    {
        public override string GetDesignTimeHtml(System.Web.UI.Design.DesignerRegionCollection regions)
        {
            return ControlDesignerBase.GetRegionHtml(this, regions, "_CustomItem", "Custom Item Content");
        }
    }
    /// <summary>
    /// Same verb and style checks as the other frame designers, but only outside template mode; in
    /// template mode the base rendering is used so template editing displays normally.
    /// </summary>
    class DialogDesigner : ControlFrameDesigner
    {
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                var verbs =
                    new System.ComponentModel.Design.DesignerVerbCollection();
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit Dialog...", new EventHandler(OnEditControl)));
                return verbs;
            }
        }
        private void OnEditControl(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }

        public override string GetDesignTimeHtml()
        {
            String s = GetEditHintHtml();
            var dialog = Component as Dialog;
            if (null != dialog)
            {
                if (!InTemplateMode)
                {
                    if (((IPanelControl)dialog).IsReady)
                        return dialog.GetFallbackContent() + s;
                    if (StringHelpers.IsNonEmpty(dialog.ControlSkinID) && dialog.ControlSkinID != "None")
                        return dialog.GetFallbackContent() + s;
                    return CreateMessageHtml(string.Format("The {0} has no style settings. Right click to select styles.", dialog.GetType().Name)) + s;
                }
            }
            return base.GetDesignTimeHtml();
        }

        public override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs ce)
        {
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
                return;
            base.OnComponentChanged(sender, ce);
        }

        /// <summary>
        /// Template HTML comes from passing the template name to the dialog's ResolveValue; a
        /// component that is not a Dialog yields null.
        /// </summary>
        protected override string GetTemplateHtml(string templateName)
        {
            var dialog = Component as Dialog;
            if (null != dialog)
                return dialog.ResolveValue((string)templateName);
            return null;
        }
    }
    /// <summary>
    /// Renders like DialogDesigner without the template-mode check; it casts the component to
    /// Dialog, so only Dialog instances get the styled or message HTML.
    /// </summary>
    class MsgBoxDesigner : ControlDesignerBase
    {
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                var verbs =
                    new System.ComponentModel.Design.DesignerVerbCollection();
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit MsgBox...", new EventHandler(OnEditControl)));
                return verbs;
            }
        }

        private void OnEditControl(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }

        public override string GetDesignTimeHtml()
        {
            String s = GetEditHintHtml();
            var dialog = Component as Dialog;
            if (null != dialog)
            {
                if (((IPanelControl)dialog).IsReady)
                    return dialog.GetFallbackContent() + s;
                if (StringHelpers.IsNonEmpty(dialog.ControlSkinID) && dialog.ControlSkinID != "None")
                    return dialog.GetFallbackContent() + s;
                return this.CreateMessageHtml(string.Format("The {0} has no style settings. Right click to select styles.", dialog.GetType().Name)) + s;
            }
            return base.GetDesignTimeHtml();
        }

        public override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs ce)
        {
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
                return;
            base.OnComponentChanged(sender, ce);
        }
    }
    /// <summary>
    /// Adds a second verb, Customize Dialogs, which gives the Editor component to
    /// DesignerServices.DesignerEditor.
    /// </summary>
    class EditorDesigner : ControlFrameDesigner
    {
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                var verbs =
                    new System.ComponentModel.Design.DesignerVerbCollection();
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit Editor...", new EventHandler(OnEditControl)));
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Customize Dialogs...", new EventHandler(OnCustomizeDialogs)));
                return verbs;
            }
        }
        public override string GetDesignTimeHtml()
        {
            string s = GetEditHintHtml();
            var editor = Component as Editor;
            if (null != editor)
            {
                if (((IPanelControl)editor).IsReady)
                    return base.GetDesignTimeHtml() + s;
                if (StringHelpers.IsNonEmpty(editor.ControlSkinID) && editor.ControlSkinID != "None")
                    return base.GetDesignTimeHtml();
                return CreateMessageHtml(string.Format("The {0} has no style settings. Right click to select styles.", editor.GetType().Name)) + s;
            }
            return base.GetDesignTimeHtml();
        }
        public override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs ce)
        {
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
                return;
            base.OnComponentChanged(sender, ce);
        }

        /// <summary>
        /// Header template: generated toolbars unless the toolbar set is Custom, in which case, or
        /// for a non-Editor, a placeholder text is shown. Footer: always built by the static
        /// AddViewTabsAndBreadcrumb. Dialog template: built from AddTemplateDialog for an Editor.
        /// Every other case falls through to the base.
        /// </summary>
        protected override string GetTemplateHtml(string templateName)
        {
            if (templateName == "CustomHeaderTemplate")
            {
                var editor = Component as Editor;
                if (null != editor && editor.ToolBarSet != EditorToolBarSet.Custom)
                    return new TemplateBuilder2(new ControlAction(editor.BuildToolBars), this).ToString();
                return "Place one or more eo:ToolBar or any other control here.";
            }
            if (templateName == "CustomFooterTemplate")
            {
                return new TemplateBuilder2(new ControlAction(Editor.AddViewTabsAndBreadcrumb), this).ToString();
            }
            if (templateName == "DialogTemplate")
            {
                var editor = Component as Editor;
                if (null != editor)
                    return new TemplateBuilder2(new ControlAction(editor.AddTemplateDialog), this).ToString();
            }
            return base.GetTemplateHtml(templateName);
        }

        private void OnEditControl(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }

        private void OnCustomizeDialogs(object sender, EventArgs e)
        {
            DesignerServices.DesignerEditor.SetEditor((Editor)Component);
        }
    }
    /// <summary>
    /// Like the other frame designers, but it uses a preview control, so the design surface works
    /// on a copy of the list box.
    /// </summary>
    class ListBoxDesigner : ControlFrameDesigner
    {
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                var verbs =
                    new System.ComponentModel.Design.DesignerVerbCollection();
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit ListBox...", new EventHandler(OnEditControl)));
                return verbs;
            }
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        public override string GetDesignTimeHtml()
        {
            string s = GetEditHintHtml();
            var listBox = Component as ListBox;
            if (null != listBox)
            {
                if (((IPanelControl)listBox).IsReady)
                    return listBox.GetFallbackContent() + s;
                if (StringHelpers.IsNonEmpty(listBox.ControlSkinID) && listBox.ControlSkinID != "None")
                    return listBox.GetFallbackContent();
                return CreateMessageHtml(string.Format("The {0} has no style settings. Right click to select styles.", listBox.GetType().Name)) + s;
            }
            return base.GetDesignTimeHtml();
        }

        private void OnEditControl(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }

        public override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs ce)
        {
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
                return;
            base.OnComponentChanged(sender, ce);
        }
    }
    /// <summary>
    /// Unlike the designers above, any non-empty skin ID counts as styled here, including "None".
    /// </summary>
    class RatingDesigner : ControlDesignerBase
    {
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                var verbs =
                    new System.ComponentModel.Design.DesignerVerbCollection();
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit Rating...", new EventHandler(OnEditControl)));
                return verbs;
            }
        }

        private void OnEditControl(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }

        public override string GetDesignTimeHtml()
        {
            string s = GetEditHintHtml();

            var rating = Component as Rating;
            if (null != rating)
            {
                if (((IPanelControl)rating).IsReady)
                    return rating.GetFallbackContent() + s;
                if (StringHelpers.IsNonEmpty(rating.ControlSkinID))
                    return rating.GetFallbackContent() + s;
                return this.CreateMessageHtml(string.Format("The {0} has no style settings. Right click to select styles.", rating.GetType().Name)) + s;
            }
            return base.GetDesignTimeHtml();
        }
    }
    /// <summary>
    /// Shows fallback content only once LayoutTemplate is set; otherwise a message asks for it.
    /// </summary>
    class FileExplorerDesigner : ControlFrameDesigner
    {
        public override string GetDesignTimeHtml()
        {
            var fileExplorer = Component as FileExplorer;
            if (null != fileExplorer.LayoutTemplate)
                return fileExplorer.GetFallbackContent();
            var message = "Please define LayoutTemplate.";
            return CreateMessageHtml(message);
        }
    }
    /// <summary>
    /// Three verbs. Editing the grid uses the plain edit dialog. The two column verbs call
    /// ShowEditDialogWithContext and differ only in the last argument. Design-time HTML depends on
    /// IsReady alone; a skin ID is not checked.
    /// </summary>
    class GridDesigner : ControlDesignerBase
    {
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                var verbs =
                    new System.ComponentModel.Design.DesignerVerbCollection();
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit Grid...", new EventHandler(OnEditGrid)));
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit Columns...", new EventHandler(OnEditColumns)));
                verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit Columns Templates...", new EventHandler(OnEditColumnTemplates)));
                return verbs;
            }
        }
        public override string GetDesignTimeHtml()
        {
            string s = GetEditHintHtml();
            var grid = Component as Grid;
            if (null != grid)
            {
                if (((IPanelControl)grid).IsReady)
                    return grid.GetFallbackContent() + s;
                return this.CreateMessageHtml(string.Format("The {0} has no style settings. Right click to select styles.", grid.GetType().Name)) + s;
            }
            return base.GetDesignTimeHtml();
        }
        private void OnEditColumns(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialogWithContext(this, false, false);
        }
        private void OnEditColumnTemplates(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialogWithContext(this, false, true);
        }
        private void OnEditGrid(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }
        public override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs ce)
        {
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
                return;
            base.OnComponentChanged(sender, ce);
        }
    }
    /// <summary>
    /// Modal editor for a grid's column collection. It edits the collection returned by GetStyle,
    /// and only on acceptance copies the result back into the original instance.
    /// </summary>
    class GridColumnsEditor : ValueEditorBase
    {
        protected override UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        protected override object EditValueCore(TypeEditContext context, object value)
        {
            var editService = (System.Windows.Forms.Design.IWindowsFormsEditorService)context.ServiceProvider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            var columns = (GridColumnCollection)value;
            var editedColumns = (GridColumnCollection)((IStyleProvider)columns).GetStyle();
            // If the dialog is cancelled, the original columns are returned untouched and no
            // change events are raised.
            if (DesignerServices.DesignerEditor.EditGridColumns(context, editService, editedColumns))
            {
                // The clear-and-refill is wrapped in change notifications so the designer records
                // it. The original collection object is kept, so anything holding a reference to
                // it sees the new columns.
                context.TypeContext.OnComponentChanging();
                columns.Clear();
                foreach (GridColumn column in editedColumns)
                    columns.Add(column);
                context.TypeContext.OnComponentChanged();
            }
            return columns;
        }
    }
}
