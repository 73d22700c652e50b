/*
 * Collects markup for a page's head block in one control instance placed inside the page's
 * writable HtmlHead, then writes it out when that control renders. RegisterHead inserts the
 * instance if the head has none. RegisterStyle and AddEntry find it by walking the page's control
 * tree and append to its lists. They record nothing and return false until an instance exists.
 * GetContent reads the same entries as a single string.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace App.Internal
{
    [ToolboxItem(false)]
    public class HeadControl : Control
    {
        /// <summary>
        /// Depth-first search that returns the first instance found; it never descends into an
        /// HtmlForm, so an instance placed inside a form is not found.
        /// </summary>
        private static HeadControl FindHeadControl(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                HeadControl head = child as HeadControl;
                if (head != null)
                    return head;
                if (!(child is HtmlForm))
                {
                    head = FindHeadControl(child);
                    if (head != null)
                        return head;
                }
            }
            return null;
        }

        private static HeadControl FromPage(Control control)
        {
            Page page = control.Page;
            if (page == null)
                return null;
            return FindHeadControl(page);
        }

        /// <summary>
        /// Linear scan of the parallel keys and contents lists. A repeated key overwrites its
        /// content in place and keeps its first position, e.g. keys [a, b] plus AddEntry("a", x)
        /// sets contents[0] to x and the count stays 2.
        /// </summary>
        private void AddEntry(string key, string content)
        {
            for (int i = 0; i < keys.Count; i++)
            {
                if ((string)keys[i] == key)
                {
                    contents[i] = content;
                    return;
                }
            }
            keys.Add(key);
            contents.Add(content);
        }

        /// <summary>
        /// A read-only head is not returned, but its own children are still searched, because only
        /// HtmlForm stops the descent.
        /// </summary>
        private static HtmlHead FindHtmlHead(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                HtmlHead head = child as HtmlHead;
                if (head != null)
                {
                    if (!head.Controls.IsReadOnly)
                        return head;
                }
                if (!(child is HtmlForm))
                {
                    head = FindHtmlHead(child);
                    if (head != null)
                        return head;
                }
            }
            return null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void RegisterHead(Control control)
        {
            if (control == null)
                return;
            HtmlHead head = FindHtmlHead(control.Page);
            if (head == null)
                return;
            // An instance already in the head ends the call, so repeated registration adds only
            // one.
            foreach (Control child in head.Controls)
            {
                if (child is HeadControl)
                    return;
            }
            if (head.Controls.IsReadOnly)
                throw new Exception("VELTELIX.Web Controls can not render style information into the <head> block because the block is read-only (possibly because it contains server side code block). Please add <eo:Head runat=\"server\" id=\"head1\" /> into the <head> block to avoid this error.");
            head.Controls.Add(new HeadControl());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool RegisterStyle(Control control, string key, string style)
        {
            HeadControl head = FromPage(control);
            if (head != null)
            {
                // Unlike AddEntry, the first style under a key wins and later ones are dropped; a
                // null key skips the duplicate check, so the style is always appended.
                if (key != null)
                {
                    if (head.registeredKeys.Contains(key))
                        return true;
                    head.registeredKeys.Add(key, string.Empty);
                }
                head.styles.Add(style);
                return true;
            }
            // Reached when the control has no page or the page tree holds no instance yet.
            return false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool AddEntry(Control control, string key, string content)
        {
            HeadControl head = FromPage(control);
            if (head != null)
            {
                head.AddEntry(key, content);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Styles are not included; returns an empty string when the page has no instance.
        /// </summary>
        public static string GetContent(Page page)
        {
            HeadControl head = FindHeadControl(page);
            if (head == null)
                return string.Empty;
            StringBuilder builder = new StringBuilder();
            foreach (string content in head.contents)
                builder.Append(content);
            return builder.ToString();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Entries are written before styles, in the order their keys were first added.
            foreach (string content in contents)
                writer.Write(content);
            DesignerServices.CssHelpers.RenderList(writer, styles);
        }

        private ArrayList keys = new ArrayList();
        private ArrayList contents = new ArrayList();
        private ArrayList styles = new ArrayList();
        /// <summary>
        /// Only the keys matter here; the stored values are empty strings.
        /// </summary>
        private Hashtable registeredKeys = new Hashtable();
    }
}
