using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// A group of radio buttons (its <see cref="PdfField.Children"/>) of which at most one is on; the group's
    /// value is the "on" state name of that button.
    /// </summary>
    public class PdfRadioButtonGroup : PdfListField
    {
        internal PdfRadioButtonGroup(FormField formField, PdfDictionary dictionary)
            : base(formField, TokenKind.Number, dictionary)
        {
        }

        public PdfRadioButtonGroup()
            : base(TokenKind.Number)
        {
        }

        // Loaded, the group lists its buttons' "on" state names as its items, as saving does (the file has no Opt).
        internal void LoadItems()
        {
            foreach (PdfField child in Children)
                if (!(child is PdfRadioButtonField) || string.IsNullOrEmpty(child.Value)) return;
            SyncItemsWithChildren();
        }

        protected override int ComputeSelectedIndex()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                PdfRadioButtonField button = Children[i] as PdfRadioButtonField;
                if (button != null && button.IsChecked)
                {
                    for (int j = 0; j < Items.Count; j++)
                        if (Items[j].GetDisplayText() == button.OnStateName) return j;
                }
            }
            return -1;
        }

        internal override void PrepareForSerialization()
        {
            SyncItemsWithChildren();
            string value = Value;
            foreach (PdfField child in Children)
            {
                PdfRadioButtonField button = child as PdfRadioButtonField;
                if (button != null) button.IsChecked = value != null && button.OnStateName == value;
            }
            base.PrepareForSerialization();
            PdfDictionary dictionary = GetDictionary();
            dictionary["V"] = value == null ? null : new PdfName(value);
            // A radio button's "on" state name is its value: no Opt (list of export values), DV or I.
            dictionary["Opt"] = null;
            dictionary["DV"] = null;
            dictionary["I"] = null;
        }
    }
}
