/*
 * Offers a drop-down of the IDs of the MultiPage controls on the owner page, but only in design
 * mode. Outside design mode no editing UI is shown.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System.Collections;
	using System.Drawing.Design;
	using System.Web.UI;

    internal class PageNameListEditor : SortedDropDownEditor
    {
        public PageNameListEditor()
        {
        }

        protected override UITypeEditorEditStyle ResolveEditStyle(
            TypeEditContext context)
        {
            if (context.IsInDesignMode)
            {
                return UITypeEditorEditStyle.DropDown;
            }
            else
            {
                return UITypeEditorEditStyle.None;
            }
        }

        protected override void PopulateItems(
            TypeEditContext context,
            ArrayList values)
        {
            // Without an owner page, no items are added at all.
            Page page = context.OwnerPage;
            if (page != null)
            {
                ArrayList list = new ArrayList();
                Control[] multipages = ControlSearch.FindControlsOfType(page, typeof(VELTELIX.Web.MultiPage));
                foreach (Control multipage in multipages)
                {
                    list.Add(multipage);
                }

                // A page without MultiPages gets a single "(None)" entry whose value is an empty
                // string, so the property can be cleared.
                if (list.Count == 0)
                {
                    values.Add(new DropDownListEditor.ListItem("(None)", string.Empty));
                }
                else
                {
                    // For example, a page with MultiPages "mp1" and "mp2" produces the items "mp1"
                    // and "mp2".
                    foreach (Control ctrl in list)
                    {
                        values.Add(ctrl.ID);
                    }
                }
            }
        }
    }
}
