/*
 * Opens designer dialogs for web controls and their properties, and prepares a site's web folder
 * with a handler file. RunEditor chooses a builder form by the control's runtime type. It opens an
 * edit session from the property filter host first, closes it only when the user confirms, and
 * disposes it in every case; CanAcceptValue forwards to it. Before each edit, Reset points the
 * active render host at the shared PreviewService. The other public methods each show a single
 * dialog, for template text, tree line images, grid columns, image names or expand direction, and
 * report whether the user accepted. IndentedLine supports EditClientTemplate's indentation
 * cleanup.
 */
namespace Borders.Internal
{
    using VELTELIX.Web;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    internal class WebControlEditors : ControlEditorBase
    {
        /// <summary>
        /// Returns true only when a matching dialog closed with OK. The type tests run in order and
        /// the first match wins, so a control that matches none leaves changed false. If the
        /// session isn't open, no dialog appears and false is returned. options only matters for
        /// Grid: null opens the general builder, and a boxed bool selects ColumnTemplates (true) or
        /// Columns (false).
        /// </summary>
        private bool RunEditor(System.Web.UI.Control control, object options)
        {
            // Must run before any dialog, so that previews inside the builder forms render through
            // PreviewService.
            this.Reset();
            EditSession session = App.Internal.DesignerServices.PropertyFilterHost.CreateScope(control);
            try
            {
                if (!session.IsOpen())
                {
                    return false;
                }
                bool changed = false;
                if (control is BaseNavigator)
                {
                    BaseNavigator navigator = (BaseNavigator) control;
                    NavigatorBuilderForm navigatorForm = new NavigatorBuilderForm();
                    navigatorForm.ShowInTaskbar = false;
                    navigatorForm.Attach(navigator, NavigatorFactory.GetKind(navigator));
                    changed = navigatorForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.Calendar)
                {
                    VELTELIX.Web.Calendar calendar = (VELTELIX.Web.Calendar) control;
                    CalendarBuilderForm2 calendarForm = new CalendarBuilderForm2();
                    calendarForm.ShowInTaskbar = false;
                    calendarForm.Configure(calendar, "Calendar");
                    changed = calendarForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.ProgressBar)
                {
                    VELTELIX.Web.ProgressBar progressBar = (VELTELIX.Web.ProgressBar) control;
                    ProgressBarBuilder progressBarForm = new ProgressBarBuilder();
                    progressBarForm.ShowInTaskbar = false;
                    progressBarForm.Configure(progressBar, "Progress Bar");
                    changed = progressBarForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.Dialog)
                {
                    VELTELIX.Web.Dialog dialog = (VELTELIX.Web.Dialog) control;
                    DialogBuilder dialogForm = new DialogBuilder();
                    dialogForm.ShowInTaskbar = false;
                    dialogForm.Configure(dialog, "Dialog");
                    changed = dialogForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.Grid)
                {
                    VELTELIX.Web.Grid grid = (VELTELIX.Web.Grid) control;
                    if (options != null)
                    {
                        // options must be a boxed bool at this point, or the unboxing cast throws.
                        GridColumnCollection target = (bool) options ? grid.ColumnTemplates : grid.Columns;
                        // The dialog edits a clone, so Cancel leaves target untouched. On OK,
                        // target is cleared and refilled from the clone in the clone's order.
                        GridColumnCollection copy = (GridColumnCollection) ((CollectionCloner) target).GetStyle();
                        using (GridColumnsForm columnsForm = new GridColumnsForm(control.Site, -1))
                        {
                            columnsForm.Columns = copy;
                            changed = columnsForm.ShowDialog() == DialogResult.OK;
                            if (changed)
                            {
                                target.Clear();
                                foreach (GridColumn column in copy)
                                {
                                    target.Add(column);
                                }
                            }
                        }
                    }
                    else
                    {
                        CalendarBuilderForm gridForm = new CalendarBuilderForm();
                        gridForm.ShowInTaskbar = false;
                        gridForm.Configure(grid, "Grid");
                        changed = gridForm.ShowDialog() == DialogResult.OK;
                    }
                }
                else if (control is VELTELIX.Web.MaskedEdit)
                {
                    using (MaskPickerForm maskForm = new MaskPickerForm((VELTELIX.Web.MaskedEdit) control))
                    {
                        changed = maskForm.ShowDialog() == DialogResult.OK;
                    }
                }
                else if (control is VELTELIX.Web.Splitter)
                {
                    SplitterEditorProvider splitterForm = new SplitterEditorProvider();
                    splitterForm.ShowInTaskbar = false;
                    splitterForm.Configure((VELTELIX.Web.Splitter) control, "Splitter");
                    changed = splitterForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.ToolBar)
                {
                    VELTELIX.Web.ToolBar toolBar = (VELTELIX.Web.ToolBar) control;
                    ToolBarDemo toolBarForm = new ToolBarDemo();
                    toolBarForm.ShowInTaskbar = false;
                    toolBarForm.Configure(toolBar, "ToolBar");
                    changed = toolBarForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.Editor)
                {
                    VELTELIX.Web.Editor editor = (VELTELIX.Web.Editor) control;
                    EditorBuilder editorForm = new EditorBuilder();
                    editorForm.ShowInTaskbar = false;
                    editorForm.Configure(editor, "Editor");
                    changed = editorForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.ColorPicker)
                {
                    VELTELIX.Web.ColorPicker colorPicker = (VELTELIX.Web.ColorPicker) control;
                    ColorPickerBuilderForm colorPickerForm = new ColorPickerBuilderForm();
                    colorPickerForm.ShowInTaskbar = false;
                    colorPickerForm.Configure(colorPicker, "ColorPicker");
                    changed = colorPickerForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.ComboBox)
                {
                    VELTELIX.Web.ComboBox comboBox = (VELTELIX.Web.ComboBox) control;
                    ComboBoxBuilderForm comboBoxForm = new ComboBoxBuilderForm();
                    comboBoxForm.ShowInTaskbar = false;
                    comboBoxForm.Configure(comboBox, "ComboBox");
                    changed = comboBoxForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.ListBox)
                {
                    VELTELIX.Web.ListBox listBox = (VELTELIX.Web.ListBox) control;
                    ListBoxBuilder listBoxForm = new ListBoxBuilder();
                    listBoxForm.ShowInTaskbar = false;
                    listBoxForm.Configure(listBox, "List");
                    changed = listBoxForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.Rating)
                {
                    VELTELIX.Web.Rating rating = (VELTELIX.Web.Rating) control;
                    RatingBuilder ratingForm = new RatingBuilder();
                    ratingForm.ShowInTaskbar = false;
                    ratingForm.Configure(rating, "Rating");
                    changed = ratingForm.ShowDialog() == DialogResult.OK;
                }
                else if (control is VELTELIX.Web.SliderBase)
                {
                    VELTELIX.Web.SliderBase slider = (VELTELIX.Web.SliderBase) control;
                    SliderBuilder sliderForm = new SliderBuilder();
                    sliderForm.ShowInTaskbar = false;
                    // Sliders have several concrete types, so the runtime type name serves as the
                    // title.
                    sliderForm.Configure(slider, slider.GetType().Name);
                    changed = sliderForm.ShowDialog() == DialogResult.OK;
                }
                if (changed)
                {
                    // Close runs only for confirmed edits; the finally block disposes the session
                    // either way, so a cancelled edit is disposed without being closed.
                    session.Close();
                }
                return changed;
            }
            finally
            {
                if (session != null)
                {
                    session.Dispose();
                }
            }
        }

        /// <summary>
        /// Despite the name, this shows the editor dialog and returns whether the user accepted it.
        /// </summary>
        public bool CanAcceptValue(System.Web.UI.Control control, object options)
        {
            return this.RunEditor(control, options);
        }

        /// <summary>
        /// Returns the site's physical root path rather than a display name; AttachComponent uses
        /// it as a folder path.
        /// </summary>
        public string GetDisplayName(ISite site)
        {
            return new SiteNameResolver(site).PhysicalRootPath;
        }

        public bool EditExpandDirection(IWindowsFormsEditorService service, ref ExpandDirection direction, ExpandDirection defaultDirection, Type controlType)
        {
            PopupOrientationUI picker = new PopupOrientationUI(service, direction, defaultDirection, controlType);
            service.DropDownControl(picker);
            // On confirmation, the picker's choice is written back through the ref parameter.
            // Otherwise direction keeps its incoming value and false is returned.
            if (picker.IsConfirmed)
            {
                direction = picker.SelectedDirection;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            PreviewService previewService = PreviewService.GetInstance();
            App.Internal.DesignerServices.ActiveRenderHost.SetPreviewService(previewService);
        }

        /// <summary>
        /// The starting text is template.Text, or the DefaultClientTemplateAttribute value on the
        /// property when template is null. It is normalized before display: common indentation is
        /// removed, leading and trailing blank lines are dropped, and lines are joined with CRLF.
        /// Callers must use the return value, because a new template object replaces the old one.
        /// </summary>
        public VELTELIX.Web.ClientTemplate EditClientTemplate(ITypeDescriptorContext context, IServiceProvider provider, VELTELIX.Web.ClientTemplate template, ref bool changed)
        {
            changed = false;
            IWindowsFormsEditorService service = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));
            string defaultText = null;
            foreach (Attribute attribute in context.PropertyDescriptor.Attributes)
            {
                if (attribute is DefaultClientTemplateAttribute)
                {
                    defaultText = ((DefaultClientTemplateAttribute) attribute).Value;
                    break;
                }
            }
            using (TemplateEditorForm form = new TemplateEditorForm())
            {
                string text = defaultText;
                if (template != null)
                {
                    text = template.Text;
                }
                ArrayList lines = new ArrayList();
                // Only lines that aren't the empty string set the minimum, although
                // whitespace-only lines do count. For "    a", "\tb" and "", the widths are 4, 4
                // and 0, and the minimum is 4. If every line is empty, the minimum stays
                // int.MaxValue.
                int minIndent = int.MaxValue;
                using (StringReader reader = new StringReader(text ?? string.Empty))
                {
                    string rawLine;
                    while ((rawLine = reader.ReadLine()) != null)
                    {
                        IndentedLine parsedLine = new IndentedLine(rawLine);
                        if ((rawLine != string.Empty) && (parsedLine.Indent < minIndent))
                        {
                            minIndent = parsedLine.Indent;
                        }
                        lines.Add(parsedLine);
                    }
                }
                foreach (IndentedLine indentedLine in lines)
                {
                    // The getter returns the measured width, so this stores width minus the
                    // minimum. The setter ignores values outside 0..width. In the all-empty case,
                    // 0 - int.MaxValue is negative, so the indent stays 0.
                    indentedLine.Indent -= minIndent;
                }
                int leading = 0;
                int trailing = 0;
                for (int i = 0; i < lines.Count; i++)
                {
                    if (!((IndentedLine) lines[i]).IsBlank)
                    {
                        break;
                    }
                    // For blank, "a", blank, blank: leading is 1 and trailing is 2, leaving only
                    // "a". If all lines are blank, leading removes every line and trailing stays
                    // 0.
                    leading++;
                }
                lines.RemoveRange(0, leading);
                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    if (!((IndentedLine) lines[i]).IsBlank)
                    {
                        break;
                    }
                    trailing++;
                }
                lines.RemoveRange(lines.Count - trailing, trailing);
                StringBuilder builder = new StringBuilder();
                foreach (IndentedLine outputLine in lines)
                {
                    builder.Append(outputLine.ToString());
                    // Each line, including the last, ends with CRLF.
                    builder.Append("\r\n");
                }
                text = builder.ToString();
                form.TemplateText = text;
                if (service.ShowDialog(form) == DialogResult.OK)
                {
                    // An existing template is always replaced on OK. A missing one is created only
                    // if the user changed the normalized text, so accepting an untouched default
                    // returns null with changed false.
                    if ((template != null) || (text != form.TemplateText))
                    {
                        template = new VELTELIX.Web.ClientTemplate();
                        template.Text = form.TemplateText;
                        changed = true;
                    }
                }
            }
            return template;
        }


        public bool EditTreeViewLines(DesignContext context, EditorServices services, IWindowsFormsEditorService service, TreeViewLineImages images)
        {
            // Delegates entirely to the form's static editor, which decides the result.
            return TreeLineImagesForm.ShowEditor(context, services, service, images);
        }


        public bool EditGridColumns(DesignContext context, IWindowsFormsEditorService service, GridColumnCollection columns)
        {
            // The component's site, taken through the ComponentHolder cast, is given to the form;
            // true means the dialog closed with OK.
            using (GridColumnsForm form = new GridColumnsForm(((ComponentHolder) context).Component.Site, -1))
            {
                form.Columns = columns;
                return (service.ShowDialog(form) == DialogResult.OK);
            }
        }


        public bool EditStringArray(DesignContext context, EditorServices services, IWindowsFormsEditorService service, ref string[] names)
        {
            using (BorderImageEditor form = new BorderImageEditor(context, services, service, names))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // names is replaced only on OK; otherwise the caller's array is kept.
                    names = form.ImageNames;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing if web.config in the site root already has an appSettings entry for the
        /// handler-location key. Otherwise it writes a one-line .ashx handler file there, unless
        /// that file already exists. A missing or unreadable web.config falls through to the file
        /// step, and both steps swallow every exception.
        /// </summary>
        public void AttachComponent(System.ComponentModel.IComponent component)
        {
            string path = this.GetDisplayName(component.Site);
            // A null or empty root path skips all file work.
            if ((path != null) && (path != string.Empty))
            {
                string filename = System.IO.Path.Combine(path, "web.config");
                try
                {
                    System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                    // With no resolver, Load doesn't fetch external DTDs or entities.
                    document.XmlResolver = null;
                    document.Load(filename);
                    if (document.SelectNodes("/configuration/appSettings/add[@key='eo_HandlerLocation']").Count > 0)
                    {
                        return;
                    }
                }
                catch
                {
                }
                string handlerPath = System.IO.Path.Combine(path, "eo_web.ashx");
                try
                {
                    if (!System.IO.File.Exists(handlerPath))
                    {
                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(handlerPath, false))
                        {
                            writer.WriteLine("<%@ WebHandler Class=\"EO.Web.Runtime\" %>");
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Shows a modal dialog for the editor; its result is ignored.
        /// </summary>
        public void SetEditor(VELTELIX.Web.Editor editor)
        {
            using (CustomDialogForm form = new CustomDialogForm(editor))
            {
                form.ShowDialog();
            }
        }


        /// <summary>
        /// Splits a line into leading whitespace and content, and measures the whitespace width
        /// with a tab counted as 4 columns. It re-emits the line with a chosen number of spaces in
        /// place of the original whitespace.
        /// </summary>
        private class IndentedLine
        {
            private string text;
            /// <summary>
            /// -1 means no content found yet; for an all-whitespace line it becomes text.Length.
            /// </summary>
            private int contentStart = -1;
            private int width;
            private int indent;

            public IndentedLine(string line)
            {
                this.text = line;
                for (int i = 0; i < this.text.Length; i++)
                {
                    if (!char.IsWhiteSpace(this.text, i))
                    {
                        this.contentStart = i;
                        break;
                    }
                }
                if (this.contentStart < 0)
                {
                    this.contentStart = this.text.Length;
                }
                this.width = 0;
                for (int j = 0; j < this.contentStart; j++)
                {
                    if (this.text[j] == '\t')
                    {
                        // For "\t  x", contentStart is 3 and width is 4 + 1 + 1 = 6.
                        this.width += 4;
                    }
                    else
                    {
                        this.width++;
                    }
                }
            }

            public bool IsBlank
            {
                get
                {
                    if (this.text != null)
                    {
                        return (this.text.Trim() == string.Empty);
                    }
                    return true;
                }
            }

            /// <summary>
            /// The getter returns the measured width, and the setter stores the output indent, so
            /// reading after a set still gives the width.
            /// </summary>
            public int Indent
            {
                get
                {
                    return this.width;
                }
                set
                {
                    if ((value <= this.width) && (value >= 0))
                    {
                        this.indent = value;
                    }
                }
            }

            public override string ToString()
            {
                // A width of 6 with a minimum of 4 gives indent 2, so "\t  x" becomes "  x". An
                // all-whitespace line yields only the spaces.
                string str = new string(' ', this.indent);
                if (this.contentStart < this.text.Length)
                {
                    str = str + this.text.Substring(this.contentStart);
                }
                return str;
            }
        }
    }
}
