/*
 * Edits a MaskedEditSegmentCollection with the standard collection editor and raises ValueEdited
 * after every edit.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;

    public class MaskedEditSegmentsEditor : CollectionEditor
    {
        /// <summary>
        /// This static handler is shared by all editor instances, and it fires whether or not the
        /// edit changed anything.
        /// </summary>
        public static EventHandler ValueEdited;

        public MaskedEditSegmentsEditor() : base(typeof(VELTELIX.Web.MaskedEditSegmentCollection))
        {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object result = base.EditValue(context, provider, value);
            if (ValueEdited != null)
            {
                ValueEdited(this, EventArgs.Empty);
            }

            return result;
        }
    }
}
