using System;
using Pdf.Internal;
using VELTELIX.Pdf.Drawing;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// A field of the document's interactive form (AcroForm): text fields, check boxes, radio buttons, list
    /// and combo boxes, push buttons. A field is placed on a page by its widget annotation
    /// (<see cref="PdfWidgetAnnotation"/>); in the saved file the field and its widget share one dictionary.
    /// </summary>
    public abstract class PdfField : PdfObject
    {
        // Bits of the field flags (Ff).
        internal enum FlagBit
        {
            ReadOnly = 1,
            Required = 1 << 1,
            NoExport = 1 << 2,
            Multiline = 1 << 12,
            Password = 1 << 13,
            NoToggleToOff = 1 << 14,
            Radio = 1 << 15,
            PushButton = 1 << 16,
            Combo = 1 << 17,
            Edit = 1 << 18,
            // Comb: the text is spread over MaxLen equal cells.
            Comb = 1 << 24,
        }

        private FormField formField;
        private readonly TokenKind kind;
        private PdfFieldCollection children;
        private PdfWidgetAnnotation annotation;
        private PdfFont font;
        private PdfColor color;
        // Set when a property that the saved dictionary and the appearance depend on changed.
        internal bool IsDirty;
        // Upper limit of the font size when the text is sized to fit (0: none).
        internal float MaxFontSize;
        // Set once the appearance was built here: it names that save's fonts, so each later save builds it again.
        private bool appearanceBuilt;

        internal PdfField(FormField formField, TokenKind kind, PdfDictionary dictionary)
            : base(dictionary, null)
        {
            this.formField = formField;
            this.kind = kind;
        }

        internal PdfField(TokenKind kind)
            : base(new PdfDictionary(), null)
        {
            this.kind = kind;
            this.IsDirty = true;
        }

        // Creates the field objects of a field dictionary and of the fields below it.
        internal static PdfField CreateField(FormDocument form, FormField rootFormField)
        {
            PdfField root = new FormFieldStub(rootFormField);
            root.formField = rootFormField;
            return root;
        }

        internal static PdfField CreateField(FormDocument form, PdfField parent, PdfDictionary dictionary)
        {
            string type = GetInherited(dictionary, "FT");
            PdfNumber flagsNumber = InheritedEntry(dictionary, "Ff") as PdfNumber;
            int flags = flagsNumber == null ? 0 : flagsNumber.IntValue;
            bool hasKids = dictionary.GetDictionary<PdfArray>("Kids", false) != null;
            PdfField field;
            switch (type)
            {
                case "Tx":
                    field = new PdfTextField(null, dictionary);
                    break;
                case "Btn":
                    if ((flags & (int)FlagBit.PushButton) != 0) field = new PdfPushButtonField(null, dictionary);
                    else if ((flags & (int)FlagBit.Radio) != 0)
                        field = hasKids ? new PdfRadioButtonGroup(null, dictionary) : new PdfRadioButtonField(null, dictionary);
                    else field = new PdfCheckBoxField(null, dictionary);
                    break;
                case "Ch":
                    if ((flags & (int)FlagBit.Combo) != 0) field = new PdfComboBoxField(null, dictionary);
                    else field = new PdfListBoxField(null, dictionary);
                    break;
                case null:
                    field = new FormFieldStub(null, dictionary);
                    break;
                default:
                    field = new PdfGenericField(null, dictionary, type);
                    break;
            }
            field.SetOwner(parent);
            field.formField = new FormField(parent == null ? null : parent.formField, field, dictionary);
            PdfArray kids = dictionary.GetDictionary<PdfArray>("Kids", false);
            if (kids != null)
            {
                bool allKids = field is PdfRadioButtonGroup || field is FormFieldStub;
                foreach (PdfObject2 item in kids)
                {
                    PdfDictionary kid = item.Resolved as PdfDictionary;
                    if (kid == null || (!allKids && !kid.HasKey("T"))) continue;
                    field.Children.Add(CreateField(form, field, kid));
                }
                if (field is PdfRadioButtonGroup) field.Children.SetLocked(true);
                if (field is PdfRadioButtonGroup) ((PdfRadioButtonGroup)field).LoadItems();
            }
            PdfListField list = field as PdfListField;
            if (list != null) list.IsDirty = false;
            field.IsDirty = false;
            return field;
        }

        private static PdfObject2 InheritedEntry(PdfDictionary dictionary, string key)
        {
            for (int depth = 0; dictionary != null && depth < 32; depth++)
            {
                PdfObject2 value = dictionary[key].Resolved;
                if (value != null) return value;
                dictionary = dictionary.GetDictionary<PdfDictionary>("Parent", false);
            }
            return null;
        }

        private static string GetInherited(PdfDictionary dictionary, string key)
        {
            PdfObject2 value = InheritedEntry(dictionary, key);
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// Gets or sets the (partial) name of the field.
        /// </summary>
        public string Name
        {
            get { return GetDictionary().GetString("T"); }
            set
            {
                GetDictionary().SetString("T", value);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the value of the field.
        /// </summary>
        public virtual string Value
        {
            get
            {
                PdfObject2 value = InheritedEntry(GetDictionary(), "V");
                return value == null ? null : value.ToString();
            }
            set
            {
                GetDictionary().SetString("V", value);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets whether the user can change the field's value.
        /// </summary>
        public bool ReadOnly
        {
            get { return HasFlag(FlagBit.ReadOnly); }
            set { SetFlag(FlagBit.ReadOnly, value); }
        }

        /// <summary>
        /// Gets or sets the color of the field's text.
        /// </summary>
        public PdfColor Color
        {
            get
            {
                if (color != null) return color;
                return formField == null ? null : formField.GetColor();
            }
            set
            {
                color = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the font of the field's text.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                if (font != null) return font;
                PdfFont loaded = formField == null ? null : formField.GetFont();
                return loaded ?? GetDefaultFont();
            }
            set
            {
                font = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Gets the parent field; null for a field at the top of the form.
        /// </summary>
        public PdfField Parent
        {
            get
            {
                PdfField parent = ParentField;
                return parent is FormFieldStub && parent.ParentField == null ? null : parent;
            }
        }

        // The owning field (the form's root stub for top-level fields).
        internal PdfField ParentField
        {
            get { return ParentItem as PdfField; }
        }

        /// <summary>
        /// Gets the fields below this field (the buttons of a radio button group).
        /// </summary>
        public PdfFieldCollection Children
        {
            get
            {
                if (children == null) children = new PdfFieldCollection(this);
                return children;
            }
        }

        /// <summary>
        /// Gets the widget annotation that places the field on a page; null when the field is not placed.
        /// </summary>
        public PdfWidgetAnnotation Annotation
        {
            get { return annotation; }
            internal set { annotation = value; }
        }

        public override PdfDocument Document
        {
            get
            {
                PdfDocument document = base.Document;
                if (document != null || annotation == null || annotation.Page == null) return document;
                return annotation.Page.Document;
            }
        }

        // The appearance characteristics (MK) of the field's widget.
        internal PdfDictionary GetOptions()
        {
            PdfDictionary options = GetDictionary().GetDictionary<PdfDictionary>("MK", false);
            if (options == null)
            {
                options = new PdfDictionary();
                GetDictionary()["MK"] = options;
            }
            return options;
        }

        // The form the field is in; null if it is in none.
        internal FormDocument GetForm()
        {
            return FindAncestor<FormDocument>();
        }

        internal FormField GetFormField()
        {
            if (formField == null)
                formField = new FormField(ParentField == null ? null : ParentField.formField, this, GetDictionary());
            return formField;
        }

        internal bool HasFlag(FlagBit bit)
        {
            PdfObject2 flags = InheritedEntry(GetDictionary(), "Ff");
            return flags is PdfNumber && (((PdfNumber)flags).IntValue & (int)bit) != 0;
        }

        internal void SetFlag(FlagBit bit, bool on)
        {
            PdfNumber inherited = InheritedEntry(GetDictionary(), "Ff") as PdfNumber;
            int flags = inherited == null ? 0 : inherited.IntValue;
            flags = on ? flags | (int)bit : flags & ~(int)bit;
            GetDictionary()["Ff"] = new PdfNumber(flags);
            IsDirty = true;
        }

        // The type of the field as PDF writes it (FT); null for fields that only group others.
        internal virtual string FieldType
        {
            get
            {
                switch (kind)
                {
                    case TokenKind.Text: return "Tx";
                    case TokenKind.Keyword:
                    case TokenKind.Identifier:
                    case TokenKind.Operator:
                    case TokenKind.Number: return "Btn";
                    case TokenKind.Comment:
                    case TokenKind.Whitespace: return "Ch";
                    default: return null;
                }
            }
        }

        // The name of the appearance state that shows the field "on" (check boxes and radio buttons).
        internal virtual string GetOnStateName()
        {
            return null;
        }

        // The font used when neither the field nor its appearance gives one.
        internal PdfFont GetDefaultFont()
        {
            return CreateFont();
        }

        internal virtual PdfFont CreateFont()
        {
            return new PdfFont("Helvetica", 0);
        }

        // The text the field's appearance shows.
        internal virtual string GetDisplayValue(out bool singleLine)
        {
            singleLine = !HasFlag(FlagBit.Multiline);
            return Value;
        }

        // Writes the field's properties into its dictionary.
        internal virtual void PrepareForSerialization()
        {
            PdfDictionary dictionary = GetDictionary();
            string type = FieldType;
            if (type != null && InheritedEntry(dictionary, "FT") == null) dictionary["FT"] = new PdfName(type);
            int flags = dictionary.GetInt("Ff", 0);
            if (kind == TokenKind.Identifier) flags |= (int)FlagBit.PushButton;
            if (kind == TokenKind.Number) flags |= (int)FlagBit.Radio | (int)FlagBit.NoToggleToOff;
            if (kind == TokenKind.Whitespace) flags |= (int)FlagBit.Combo;
            if (flags != 0) dictionary["Ff"] = new PdfNumber(flags);
        }

        // Writes the dictionaries of the field and its children (Kids, Parent).
        internal override void WriteFields()
        {
            PrepareForSerialization();
            if (children == null || children.Count == 0) return;
            PdfArray kids = new PdfArray();
            foreach (PdfField child in children)
            {
                child.WriteFields();
                child.GetDictionary()["Parent"] = new PdfReference(GetDictionary());
                kids.Add(new PdfReference(child.GetDictionary()));
            }
            GetDictionary()["Kids"] = kids;
        }

        // Rebuilds the appearance of changed fields that are placed on a page.
        internal void UpdateTree()
        {
            if (children != null && children.Count > 0 && !(this is PdfOnOffField))
            {
                foreach (PdfField child in children) child.UpdateTree();
                if (!(this is PdfRadioButtonGroup)) return;
            }
            if (!(IsDirty || appearanceBuilt) || this is PdfRadioButtonGroup || this is FormFieldStub) return;
            if (annotation == null && !GetDictionary().HasKey("Rect")) return;
            FormField appearance = GetFormField();
            if (font != null) appearance.SetFont(font);
            if (color != null) appearance.SetColor(color);
            appearance.RebuildAppearance();
            IsDirty = false;
            appearanceBuilt = true;
        }
    }
}
