using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace App.Internal
{
    /// <summary>Multi-line text editing dialog of the text property editors.</summary>
    internal class TextEditDialog : Form
    {
        private readonly TextBox text = new TextBox();

        public TextEditDialog()
        {
            Size = new Size(480, 320);
            StartPosition = FormStartPosition.CenterParent;
            text.Multiline = true;
            text.ScrollBars = ScrollBars.Both;
            text.Dock = DockStyle.Fill;
            text.AcceptsReturn = true;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(text);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string DialogTitle
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Value
        {
            get { return text.Text; }
            set { text.Text = value; }
        }
    }

    /// <summary>Lists the built-in images (ResourceRegistry) to pick one.</summary>
    internal class BuiltInImagesForm : Form
    {
        private readonly ListBox list = new ListBox();

        public BuiltInImagesForm(string value)
        {
            Text = "Built-in Images";
            Size = new Size(360, 420);
            StartPosition = FormStartPosition.CenterParent;
            list.Dock = DockStyle.Fill;
            list.Items.AddRange(ResourceRegistry.Instance.GetItemNames(null));
            list.SelectedItem = value;
            list.DoubleClick += delegate { DialogResult = DialogResult.OK; };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(list);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public string SelectedImage
        {
            get { return list.SelectedItem as string; }
        }
    }

    /// <summary>Drop-down of the image URL editor: the built-in images; a click picks one.</summary>
    internal class ImageDropDown : UserControl
    {
        private readonly IWindowsFormsEditorService editorService;
        private readonly ListBox list = new ListBox();

        /// <summary>Whether an image was picked.</summary>
        internal bool Picked;

        /// <summary>The picked image.</summary>
        internal string PickedImage;

        public ImageDropDown(TypeEditContext context, IWindowsFormsEditorService editorService, string value)
        {
            this.editorService = editorService;
            Size = new Size(240, 200);
            list.Dock = DockStyle.Fill;
            list.Items.AddRange(ResourceRegistry.Instance.GetItemNames(null));
            list.SelectedItem = value;
            list.Click += delegate
            {
                PickedImage = list.SelectedItem as string;
                Picked = PickedImage != null;
                this.editorService.CloseDropDown();
            };
            Controls.Add(list);
        }
    }

    /// <summary>Design-time feature switches.</summary>
    internal static class FeatureFlags
    {
        /// <summary>True when the design-time assembly (VELTELIX.Web.Design) the editors need cannot be loaded.</summary>
        public static bool IsReferenceMissing
        {
            get
            {
                try
                {
                    return DesignerServices.DesignerEditor == null;
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }
    }

    /// <summary>Where the help file lies when no NuGet tools folder has it: beside VELTELIX.Web.dll.</summary>
    internal static class HelpDefaults
    {
        public static string GetAssemblyDirectory()
        {
            return Path.GetDirectoryName(typeof(HelpDefaults).Assembly.Location);
        }
    }

    /// <summary>Late-bound access to Visual Studio's COM automation objects.</summary>
    internal static class ComInvokeHelper
    {
        /// <summary>Reads a property of a COM object.</summary>
        public static object GetProperty(object target, string name)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
        }

        /// <summary>Gives the object as the given interface, or null when it does not implement it.</summary>
        public static object AsInterface(object target, Type type)
        {
            return type.IsInstanceOfType(target) ? target : null;
        }
    }

    /// <summary>Keeps a control and the renderer the designer gave it together.</summary>
    internal static class ControlPersistence
    {
        public static void AttachRenderer(System.Web.UI.Control control, WebControlAdapter renderer)
        {
            renderer.ApplyControl(control);
        }
    }

    /// <summary>A rectangle value - four sides (left, top, right, bottom) in an <see cref="IndexedState"/> - sent to the
    /// client script as an array (_fx_Rect_InitFromArray).</summary>
    internal class RectangleState : IndexedState
    {
    }
}
