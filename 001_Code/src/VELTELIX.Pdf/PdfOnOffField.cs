using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// The base of fields that are either on or off: check boxes and radio buttons. The "on" state has a name of
    /// its own (the export value); the "off" state is named Off.
    /// </summary>
    public abstract class PdfOnOffField : PdfField
    {
        private string onStateName;
        private bool isOn;

        internal PdfOnOffField(FormField formField, TokenKind kind, PdfDictionary dictionary)
            : base(formField, kind, dictionary)
        {
            PdfDictionary ap = dictionary.GetDictionary<PdfDictionary>("AP", false);
            PdfDictionary normal = ap == null ? null : ap.GetDictionary<PdfDictionary>("N", false);
            if (normal != null)
            {
                foreach (string key in normal.GetKeys())
                    if (key != OffStateName) onStateName = key;
            }
            string state = dictionary.GetString("AS");
            isOn = state != null ? state != OffStateName && (onStateName == null || state == onStateName) : base.Value == onStateName && onStateName != null;
        }

        internal PdfOnOffField(TokenKind kind)
            : base(kind)
        {
        }

        /// <summary>
        /// Gets the name of the field's "on" state.
        /// </summary>
        public string OnStateName
        {
            get { return onStateName; }
        }

        // The name of the "off" state.
        internal string OffStateName
        {
            get { return "Off"; }
        }

        // Makes sure the field has an "on" state name.
        internal void EnsureOnStateName()
        {
            if (string.IsNullOrEmpty(onStateName)) onStateName = "Yes";
        }

        // Sets the name of the "on" state.
        internal void SetOnStateName(string value)
        {
            onStateName = value;
        }

        // Whether the field is on.
        internal bool IsOn
        {
            get { return isOn; }
            set
            {
                if (isOn == value) return;
                isOn = value;
                IsDirty = true;
            }
        }

        internal override string GetOnStateName()
        {
            return onStateName;
        }

        internal override void PrepareForSerialization()
        {
            base.PrepareForSerialization();
            EnsureOnStateName();
            GetDictionary()["AS"] = new PdfName(isOn ? onStateName : OffStateName);
        }
    }

    /// <summary>
    /// A check box.
    /// </summary>
    public class PdfCheckBoxField : PdfOnOffField
    {
        internal PdfCheckBoxField(FormField formField, PdfDictionary dictionary)
            : base(formField, TokenKind.Keyword, dictionary)
        {
        }

        public PdfCheckBoxField()
            : base(TokenKind.Keyword)
        {
        }

        /// <summary>
        /// Gets or sets whether the box is checked.
        /// </summary>
        public bool Checked
        {
            get { return IsOn; }
            set { IsOn = value; }
        }

        /// <summary>
        /// Gets or sets the value: the "on" state name when checked, Off when not.
        /// </summary>
        public override string Value
        {
            get { return Checked ? OnStateName : OffStateName; }
            set
            {
                Checked = value != null && value != OffStateName;
                if (Checked) SetOnStateName(value);
            }
        }

        internal override void PrepareForSerialization()
        {
            base.PrepareForSerialization();
            GetDictionary()["V"] = new PdfName(Checked ? OnStateName : OffStateName);
        }
    }
}
