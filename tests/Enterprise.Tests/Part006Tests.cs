using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using Borders.Internal;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("WinForms")]
    public class Part006Tests
    {
        // Visual Studio's web project service (System.Design's IWebApplication / IProjectItem) naming the web root.
        class WebProject : RealProxy
        {
            const string Design = ", System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
            readonly string root;
            WebProject(string type, string root) : base(Type.GetType(type + Design)) { this.root = root; }
            public static object Application(string root) { return new WebProject("System.Web.UI.Design.IWebApplication", root).GetTransparentProxy(); }
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = call.MethodName == "get_RootProjectItem" ? new WebProject("System.Web.UI.Design.IProjectItem", root).GetTransparentProxy()
                              : call.MethodName == "get_PhysicalPath" ? root : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        // The design-time site of a control on a page of that web project.
        class WebSite : ISite
        {
            readonly object application;
            public WebSite(string root) { application = WebProject.Application(root); }
            public IComponent Component { get { return null; } }
            public IContainer Container { get { return null; } }
            public bool DesignMode { get { return true; } }
            public string Name { get; set; }
            public object GetService(Type t) { return t.Name == "IWebApplication" ? application : null; }
        }

        class Context : ITypeDescriptorContext
        {
            public Context(object instance) { Instance = instance; }
            public IContainer Container { get { return null; } }
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type t) { return null; }
        }

        static string NewDirectory(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p006-" + name + "-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        // Rule the designer rests on: attaching a control to a page writes eo_web.ashx into the web project's root,
        // unless web.config already names the handler's location (eo_HandlerLocation).
        [Fact]
        public void AttachComponentWritesHandlerUnlessConfigured()
        {
            var editor = new WebControlEditors();
            string plain = NewDirectory("plain");
            string configured = NewDirectory("configured");
            File.WriteAllText(Path.Combine(configured, "web.config"),
                "<configuration><appSettings><add key='eo_HandlerLocation' value='~/eo.ashx'/></appSettings></configuration>");

            editor.AttachComponent(new Component { Site = new WebSite(plain) });
            editor.AttachComponent(new Component { Site = new WebSite(configured) });

            Assert.Contains("WebHandler Class=\"EO.Web.Runtime\"", File.ReadAllText(Path.Combine(plain, "eo_web.ashx")));
            Assert.False(File.Exists(Path.Combine(configured, "eo_web.ashx")));
        }

        // Join the designer verbs rest on: VELTELIX.Web loads this assembly by name and takes WebControlEditors as its
        // IDesignerEditor (DesignerServices.DesignerEditor, internal to VELTELIX.Web).
        [Fact]
        public void VeltelixWebFindsTheDesignerEditor()
        {
            object editor = typeof(VELTELIX.Web.WebControl).Assembly.GetType("App.Internal.DesignerServices")
                .GetProperty("DesignerEditor").GetValue(null, null);
            Assert.IsType<WebControlEditors>(editor);
        }

        // Job: the border image editor, opened through IDesignerEditor.EditStringArray (VELTELIX.Web's BorderImages
        // editor), takes a built-in border image set and hands back its image names.
        [Fact]
        public void BorderImageEditorEditsBorderImages()
        {
            App.Internal.IDesignerEditor editor = new WebControlEditors();
            var context = new App.Internal.TypeEditContext(new Context(new VELTELIX.Web.CustomItem()));
            string[] names = new string[9];
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                BorderImageEditor form = Application.OpenForms.OfType<BorderImageEditor>().FirstOrDefault();
                if (form == null) return;
                timer.Stop();
                typeof(BorderImageEditor).GetMethod("SetBuiltInImages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(form, new object[] { "WinMCE" });      // the "WinMCE" item of its built-in sets menu
                form.DialogResult = DialogResult.OK;
            };
            timer.Start();

            Assert.True(editor.EditStringArray(context, null, null, ref names));
            Assert.Equal("00020201", names[0]);
        }

        // The builder the program starts for a Launcher argument (Launcher.StartDemo's mapping).
        static BaseBuilderForm CreateBuilder(string name)
        {
            switch (name)
            {
                
                
                
                case "Dialog": { var b = new DialogBuilder(); b.Configure(null, name); return b; }
                case "Splitter": { var b = new SplitterEditorProvider(); b.Configure(null, name); return b; }
                case "Editor": { var b = new EditorBuilder(); b.Configure(null, name); return b; }
                case "ToolBar": { var b = new ToolBarDemo(); b.Configure(null, name); return b; }
                case "ColorPicker": { var b = new ColorPickerBuilderForm(); b.Configure(null, name); return b; }
                case "ComboBox": { var b = new ComboBoxBuilderForm(); b.Configure(null, name); return b; }
                case "List": { var b = new ListBoxBuilder(); b.Configure(null, name); return b; }
                case "Rating": { var b = new RatingBuilder(); b.Configure(null, name); return b; }
                case "Slider": { var b = new SliderBuilder(); b.Configure(null, name); return b; }
                case "Calendar": { var b = new CalendarBuilderForm2(); b.Configure(null, name); return b; }
                case "Grid": { var b = new CalendarBuilderForm(); b.Configure(null, name); return b; }
                
                default:
                {
                    var b = new NavigatorBuilderForm();
                    b.Attach(null, (App.Internal.NavigatorType)Enum.Parse(typeof(App.Internal.NavigatorType), name));
                    return b;
                }
            }
        }

        static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).First();
        }

        // Job: each builder opens, starts a new control (Project tab), applies a skin (Template tab), changes a
        // property, renders the preview and saves the control's markup (Deploy tab).
        [Theory]
        [InlineData("Menu")]
        [InlineData("TabStrip")]
        [InlineData("TreeView")]
        [InlineData("Calendar")]
        [InlineData("Grid")]
        [InlineData("Splitter")]
        [InlineData("ToolBar")]
        [InlineData("Dialog")]
        [InlineData("Editor")]
        [InlineData("ColorPicker")]
        [InlineData("ComboBox")]
        [InlineData("List")]
        [InlineData("Rating")]
        [InlineData("Slider")]
        public void BuilderAppliesSkinPreviewsAndSavesMarkup(string name)
        {
            Environment.SetEnvironmentVariable("VELTELIX_WEBENGINE_ENGINE", "StandIn.StandInEngine, StandInEngine");
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p006-" + name)).FullName;
            using (BaseBuilderForm builder = CreateBuilder(name))
            {
                builder.Show();
                Find<TextBox>(builder, "txtRootDir").Text = root;
                Find<Button>(builder, "btnNew").PerformClick();
                Assert.NotNull(builder.EditedControl);

                ListBox skins = Find<ListBox>(builder, "lbSkins");
                builder.SelectTab("tabSkin");
                skins.SelectedIndex = Enumerable.Range(0, skins.Items.Count).First(i => !skins.Items[i].ToString().EndsWith("(Free)"));
                Find<Button>(builder, "btnApply").PerformClick();
                Assert.Equal("None", builder.EditedControl.ControlSkinID);

                builder.EditedControl.Width = System.Web.UI.WebControls.Unit.Pixel(321);

                DesignHost.Instance.BeginRequest(PreviewService.PreviewUrl, root);
                PreviewService.PreviewControl = builder.EditedControl;
                string html = PreviewService.GetInstance().GetPreviewHtml();
                DesignHost.Instance.EndRequest();
                Assert.False(string.IsNullOrWhiteSpace(html));   // the preview page's markup of the control
                Assert.Contains("<div", html);

                string file = Path.Combine(root, "saved.ascx");
                builder.SelectTab("tabDeploy");
                Find<DeployForm>(builder, "DeployForm").SaveTo(file);
                string markup = File.ReadAllText(file);
                Assert.Contains("<eo:" + builder.EditedControl.GetType().Name + " runat=\"server\"", markup);
                Assert.Contains("Width=\"321px\"", markup);
                Assert.False(builder.IsModified);

            }
        }

        static System.Collections.Generic.IEnumerable<Control> Descendants(Control root)
        {
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        // The texts of the item tree on a builder's main tab (navigators), in order.
        static string[] ItemTree(Control builder)
        {
            var texts = new System.Collections.Generic.List<string>();
            Action<TreeNodeCollection> add = null;
            add = nodes => { foreach (TreeNode node in nodes) { texts.Add(node.Text); add(node.Nodes); } };
            foreach (var tree in Descendants(builder).OfType<System.Windows.Forms.TreeView>())
                add(tree.Nodes);
            return texts.ToArray();
        }

        // As a user: starts a control, applies a template (the first not free one unless named), sets Width and saves
        // the control on the Deploy tab.
        static string SaveNewControl(BaseBuilderForm builder, string skin, string file)
        {
            Environment.SetEnvironmentVariable("VELTELIX_WEBENGINE_ENGINE", "StandIn.StandInEngine, StandInEngine");
            builder.Show();
            Find<TextBox>(builder, "txtRootDir").Text = Path.GetDirectoryName(file);
            Find<Button>(builder, "btnNew").PerformClick();
            ListBox skins = Find<ListBox>(builder, "lbSkins");
            builder.SelectTab("tabSkin");
            skins.SelectedIndex = skin != null ? skins.Items.IndexOf(skin)
                : Enumerable.Range(0, skins.Items.Count).First(i => !skins.Items[i].ToString().EndsWith("(Free)"));
            Find<Button>(builder, "btnApply").PerformClick();
            builder.EditedControl.Width = System.Web.UI.WebControls.Unit.Pixel(321);
            builder.SelectTab("tabDeploy");
            Find<DeployForm>(builder, "DeployForm").SaveTo(file);
            return File.ReadAllText(file);
        }

        // As a user: Project tab -> "Load an existing ..." -> the file -> Load.
        static void LoadSavedControl(BaseBuilderForm builder, string file)
        {
            builder.Show();
            Find<RadioButton>(builder, "rbLoad").Checked = true;
            Find<TextBox>(builder, "txtPath").Text = file;
            Find<Button>(builder, "btnLoad").PerformClick();
        }

        // Job: a control saved on the Deploy tab loads back through the Project tab's "Load an existing ..." (on Mono
        // through the stand-in of System.Design's ControlParser): the builder edits it on its main tab, its item tree
        // and property grid show it, and it saves the same markup again (calendar dates are kept by the day).
        [Theory]
        [InlineData("Menu", null)]
        [InlineData("TreeView", null)]
        [InlineData("Grid", null)]
        [InlineData("Editor", "Style2")]     // a header template: tool bars with drop-down lists in custom items
        public void BuilderLoadsSavedControl(string name, string skin)
        {
            string file = Path.Combine(NewDirectory("load-" + name), "saved.ascx");
            string saved;
            string[] items;
            using (BaseBuilderForm builder = CreateBuilder(name))
            {
                saved = SaveNewControl(builder, skin, file);
                items = ItemTree(builder);
            }
            using (BaseBuilderForm builder = CreateBuilder(name))
            {
                LoadSavedControl(builder, file);
                Assert.NotNull(builder.EditedControl);
                Assert.Equal("tabMain", builder.CurrentTabName);
                Assert.False(builder.IsModified);
                Assert.Equal(items, ItemTree(builder));
                Assert.Contains(builder.EditedControl, Descendants(builder).OfType<PropertyGrid>().Select(grid => grid.SelectedObject));
                builder.SelectTab("tabDeploy");
                Func<string, string> byDay = markup => System.Text.RegularExpressions.Regex.Replace(markup, "MaxValidDate=\"[^\"]*\"", "");
                Assert.Equal(byDay(saved), byDay(Find<DeployForm>(builder, "DeployForm").GetMarkup()));
            }
        }

        // Job: the Grid builder's "Edit Columns..." opens the grid column editor (GridColumnsForm, its resources in
        // GridColumnsForm.resx); a column added from its Add menu and edited in its property grid reaches the grid.
        [Fact]
        public void GridColumnEditorAddsColumnToGrid()
        {
            Environment.SetEnvironmentVariable("VELTELIX_WEBENGINE_ENGINE", "StandIn.StandInEngine, StandInEngine");
            using (BaseBuilderForm builder = CreateBuilder("Grid"))
            {
                builder.Show();
                Find<TextBox>(builder, "txtRootDir").Text = NewDirectory("columns");
                Find<Button>(builder, "btnNew").PerformClick();
                var timer = new Timer { Interval = 200 };
                timer.Tick += (sender, e) =>
                {
                    GridColumnsForm form = Application.OpenForms.OfType<GridColumnsForm>().FirstOrDefault();
                    if (form == null) return;
                    timer.Stop();
                    Find<ToolBar>(form, "toolbar").Buttons[0].DropDownMenu.MenuItems.Cast<MenuItem>().First(item => item.Text == "StaticColumn").PerformClick();
                    object column = Find<PropertyGrid>(form, "grid").SelectedObject;
                    TypeDescriptor.GetProperties(column)["HeaderText"].SetValue(column, "Product Name");
                    Find<Button>(form, "btnOK").PerformClick();
                };
                timer.Start();
                Descendants(builder).OfType<Button>().First(button => button.Text == "Edit &Columns...").PerformClick();

                var added = Assert.IsType<VELTELIX.Web.StaticColumn>(Assert.Single(((VELTELIX.Web.Grid)builder.EditedControl).Columns.Cast<object>()));
                Assert.Equal("Product Name", added.HeaderText);
                Assert.True(builder.IsModified);
            }
        }

        // Rule of "Load an existing ...": a builder loads only its own kind of control (navigator builders compare
        // their navigator kind, the others the type of control they create); another kind is refused.
        [Fact]
        public void BuilderRefusesAnotherKindOfControl()
        {
            string file = Path.Combine(NewDirectory("load-other"), "tree.ascx");
            using (BaseBuilderForm builder = CreateBuilder("TreeView"))
                SaveNewControl(builder, null, file);
            foreach (string name in new[] { "Menu", "Grid" })
            {
                using (BaseBuilderForm builder = CreateBuilder(name))
                {
                    LoadSavedControl(builder, file);
                    Assert.Null(builder.EditedControl);
                }
            }
        }

        // Job: the mask picker replaces a MaskedEdit's segments with the chosen mask.
        [Fact]
        public void MaskPickerReplacesSegments()
        {
            var edit = new VELTELIX.Web.MaskedEdit();
            edit.Segments.Add(new VELTELIX.Web.MaskedEditSegment());
            using (var form = new MaskPickerForm(edit))
            {
                form.Show();
                ListView masks = form.Controls.OfType<ListView>().First();
                masks.Items[0].Selected = true;                 // U.S. Zip Code (5 digits)
                form.AcceptButton.PerformClick();
            }
            Assert.Single(edit.Segments.Cast<VELTELIX.Web.MaskedEditSegment>());
            Assert.Equal(VELTELIX.Web.MaskedEditSegmentType.Mask, edit.Segments[0].SegmentType);
            Assert.Equal("00000", edit.Segments[0].Mask);
        }

        // Plays Visual Studio's editor service: shows the form modeless and lets a callback act as the user.
        class EditorService : IWindowsFormsEditorService, IServiceProvider, ITypeDescriptorContext
        {
            readonly Func<Form, DialogResult> user;
            public EditorService(object instance, Func<Form, DialogResult> user) { Instance = instance; this.user = user; }
            public DialogResult ShowDialog(Form dialog) { dialog.Show(); try { return user(dialog); } finally { dialog.Hide(); } }
            public void DropDownControl(Control control) { }
            public void CloseDropDown() { }
            public object GetService(Type t) { return t == typeof(IWindowsFormsEditorService) ? this : null; }
            public IContainer Container { get { return null; } }
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
        }

        // Job: 009's TreeViewLineImages editor opens TreeLineImagesForm (through IDesignerEditor) and keeps its edit.
        [Fact]
        public void TreeLineImagesEditorEditsLineImages()
        {
            var tree = new VELTELIX.Web.TreeView();
            var service = new EditorService(tree.LineImages, form =>
            {
                Find<RadioButton>(form, "cbPlusMinusOnly").Checked = true;
                return DialogResult.OK;
            });
            var editor = (System.Drawing.Design.UITypeEditor)TypeDescriptor.GetProperties(tree)["LineImages"].GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            editor.EditValue(service, service, tree.LineImages.ImageUrls);
            Assert.True(tree.LineImages.PlusMinusOnly);
        }

        // Job: a 009 designer verb reaches the builder through IDesignerEditor. This test plays Visual Studio: it makes
        // the control's designer, gives it the control and invokes the verb; the builder that opens is cancelled.
        // Mono's System.Design cannot construct or initialize a web ControlDesigner (HtmlControlDesigner's
        // constructor and ControlDesigner.Initialize throw NotImplementedException), so the designer object is made
        // without its constructor and gets the control the way ComponentDesigner.Initialize stores it.
        [Fact]
        public void DesignerVerbOpensBuilderThroughDesignerEditor()
        {
            var control = new VELTELIX.Web.Rating();
            var attribute = (DesignerAttribute)TypeDescriptor.GetAttributes(control)[typeof(DesignerAttribute)];
            var designer = (IDesigner)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(Type.GetType(attribute.DesignerTypeName));
            Type componentDesigner = Type.GetType("System.ComponentModel.Design.ComponentDesigner, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
            (componentDesigner.GetField("_component", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                ?? componentDesigner.GetField("component", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)).SetValue(designer, control);
            Form opened = null;
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) => { opened = Application.OpenForms.OfType<BaseBuilderForm>().FirstOrDefault(); if (opened != null) { timer.Stop(); opened.DialogResult = DialogResult.Cancel; } };
            timer.Start();
            designer.Verbs.Cast<DesignerVerb>().First(v => v.Text == "Edit Rating...").Invoke();
            Assert.IsType<RatingBuilder>(opened);
        }

        // Rule of the client template editor: the template is shown without its common indent and
        // without blank lines around it.
        [Fact]
        public void ClientTemplateEditorTrimsIndent()
        {
            var editor = new WebControlEditors();
            var template = new VELTELIX.Web.ClientTemplate { Text = "\r\n    <b>\r\n      x\r\n    </b>\r\n\r\n" };
            string shown = null;
            var service = new EditorService(null, form => { shown = ((TemplateEditorForm)form).TemplateText; return DialogResult.OK; });
            var property = TypeDescriptor.GetProperties(typeof(VELTELIX.Web.Calendar)).Cast<PropertyDescriptor>()
                .First(pd => pd.PropertyType == typeof(VELTELIX.Web.ClientTemplate));
            bool changed = false;
            editor.EditClientTemplate(new PropertyContext(property), service, template, ref changed);
            Assert.Equal("<b>\r\n  x\r\n</b>\r\n", shown);
        }

        // Job: a calendar's title template, not set yet and with no default, opens empty in the editor and gets its text.
        [Fact]
        public void ClientTemplateEditorEditsAnUnsetTemplate()
        {
            var service = new EditorService(null, form => { ((TemplateEditorForm)form).TemplateText = "<b>Title</b>"; return DialogResult.OK; });
            bool changed = false;
            var property = TypeDescriptor.GetProperties(typeof(VELTELIX.Web.Calendar))["TitleTemplate"];
            VELTELIX.Web.ClientTemplate template = new WebControlEditors().EditClientTemplate(new PropertyContext(property), service, null, ref changed);
            Assert.True(changed);
            Assert.Equal("<b>Title</b>", template.Text);
        }

        class PropertyContext : ITypeDescriptorContext
        {
            public PropertyContext(PropertyDescriptor property) { PropertyDescriptor = property; }
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type t) { return null; }
        }

        // Job: a builder's preview shows the control's text. The preview's WebView is created on the preview panel
        // (here the Template tab's); the engine draws the page it loads there (the List template's item texts).
        [Fact]
        public void TemplatePreviewDrawsTheControlsTextInItsPanel()
        {
            Environment.SetEnvironmentVariable("VELTELIX_WEBENGINE_ENGINE", "StandIn.StandInEngine, StandInEngine");
            using (BaseBuilderForm builder = CreateBuilder("List"))
            {
                builder.Show();
                Find<TextBox>(builder, "txtRootDir").Text = NewDirectory("preview");
                Find<Button>(builder, "btnNew").PerformClick();
                builder.SelectTab("tabSkin");
                Panel preview = builder.Controls.Find("panPreview", true).OfType<Panel>().First(p => p.Parent.Parent is SkinForm);

                ListBox skins = Find<ListBox>(builder, "lbSkins");
                skins.SelectedIndex = Enumerable.Range(0, skins.Items.Count).First(i => !skins.Items[i].ToString().EndsWith("(Free)"));

                Assert.True(WaitForDarkPixels(preview, 500), "the template's item texts should be drawn in the preview panel");
            }
        }

        // Whether the engine has drawn at least that many dark pixels into the panel within 20 seconds.
        static bool WaitForDarkPixels(Control panel, int count)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (TestSupport.DarkPixels(panel) < count && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            return TestSupport.DarkPixels(panel) >= count;
        }

        // Job: a navigator builder's preview shows the control's items (here the menu's, in the main tab's pane): the
        // preview copy carries what the control persists, read-only item groups included (on Mono through the persister
        // and parser stand-ins); a menu without its items draws nothing there.
        [Fact]
        public void MenuPreviewDrawsTheMenusItems()
        {
            using (BaseBuilderForm builder = CreateBuilder("Menu"))
            {
                SaveNewControl(builder, "Style3", Path.Combine(NewDirectory("menu-preview"), "menu.ascx"));
                builder.SelectTab("tabMain");
                Panel preview = Descendants(builder).OfType<Panel>().First(p => p.Parent is MenuBuilderForm);
                Assert.True(WaitForDarkPixels(preview, 500), "the menu's item texts should be drawn in the main tab's preview");
            }
        }

        // Job: the ToolBar builder edits the tool bar it starts or loads after Start Over: its item tree shows that tool
        // bar's items (not the last one's), its property grid the tool bar, and an item deleted there leaves that tool bar.
        [Fact]
        public void ToolBarBuilderEditsTheToolBarItLoads()
        {
            string first = Path.Combine(NewDirectory("toolbar-load"), "first.ascx");
            using (BaseBuilderForm builder = CreateBuilder("ToolBar"))
            {
                SaveNewControl(builder, "Style1", first);
                var tree = Find<System.Windows.Forms.TreeView>(builder, "theTree");
                ToolBar tools = Find<ToolBar>(builder, "toolBarTree");
                tree.SelectedNode = tree.Nodes[0].Nodes[1].Nodes[0];           // an item: a new item joins the items
                tools.Buttons[0].DropDownMenu.MenuItems.Cast<MenuItem>().First(item => item.Text.StartsWith("Button")).PerformClick();
                Find<DeployForm>(builder, "DeployForm").SaveTo(first);
                string[] items = ItemTree(builder);

                Find<Button>(builder, "btnOK").PerformClick();                  // Start Over: a new, empty tool bar
                Find<TextBox>(builder, "txtRootDir").Text = Path.GetDirectoryName(first);
                Find<Button>(builder, "btnNew").PerformClick();
                Assert.Equal(new[] { "ToolBar", "Item Templates", "Items" }, ItemTree(builder));
                Find<DeployForm>(builder, "DeployForm").SaveTo(Path.Combine(Path.GetDirectoryName(first), "second.ascx"));

                Find<Button>(builder, "btnOK").PerformClick();
                LoadSavedControl(builder, first);
                Assert.Equal(items, ItemTree(builder));
                Assert.Contains(builder.EditedControl, Descendants(builder).OfType<PropertyGrid>().Select(grid => grid.SelectedObject));
                var loaded = ((VELTELIX.Web.ToolBar)builder.EditedControl).Items;
                int count = loaded.Count;
                tree.SelectedNode = tree.Nodes[0].Nodes[1].Nodes[0];
                object deleted = tree.SelectedNode.Tag;
                typeof(ToolBar).GetMethod("OnButtonClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(tools, new object[] { new ToolBarButtonClickEventArgs(tools.Buttons.Cast<ToolBarButton>().First(button => button.ToolTipText == "Delete")) });
                Assert.Equal(count - 1, loaded.Count);
                Assert.DoesNotContain(deleted, loaded.Cast<object>());
            }
        }

        // Job: the Dialog builder's previews show a dialog that is visible at start (InitialState Visible: its client script
        // shows it at load, and so does the stand-in engine): the template's in the Template tab's pane, the edited
        // dialog's header and content in the main tab's pane.
        [Fact]
        public void DialogPreviewDrawsTheDialogsTexts()
        {
            using (BaseBuilderForm builder = CreateBuilder("Dialog"))
            {
                SaveNewControl(builder, null, Path.Combine(NewDirectory("dialog-preview"), "dialog.ascx"));
                builder.SelectTab("tabSkin");
                Panel template = Descendants(builder).OfType<Panel>().First(p => p.Name == "panPreview" && p.Parent.Parent is SkinForm);
                Assert.True(WaitForDarkPixels(template, 200), "the template's title should be drawn in the Template tab's preview");

                var dialog = (VELTELIX.Web.Dialog)builder.EditedControl;
                dialog.HeaderHtml = "Narwhal Notice";
                dialog.ContentHtml = "Three tusks sighted off the northern shore";
                dialog.InitialState = VELTELIX.Web.DialogState.Visible;
                builder.SelectTab("tabMain");
                Panel preview = Descendants(builder).OfType<Panel>().First(p => p.Name == "panPreview" && p.Parent.Parent is SkinEditorForm);
                Assert.True(WaitForDarkPixels(preview, 1000), "the dialog's header and content should be drawn in the main tab's preview");
            }
        }
    }
}
