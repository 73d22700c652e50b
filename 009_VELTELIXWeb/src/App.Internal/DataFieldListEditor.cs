/*
 * Fills a drop-down list with the field names that DataMemberConverter.GetDataFieldNames finds for
 * the edited instance.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System.Collections;

    internal class DataFieldListEditor : DropDownListEditor
    {
        protected override void PopulateItems(TypeEditContext context, ArrayList items)
        {
            items.AddRange(DataMemberConverter.GetDataFieldNames(context.Instance));
        }
    }
}
