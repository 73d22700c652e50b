/*
 * Keeps a PDF dictionary as a map from key names to PdfObject2 values, with typed getters and
 * setters on top. Single-key reads go through the shared m_singleName array into the multi-key
 * indexer. That indexer returns the first key found, or the inherited Metadata when none match.
 * The typed getters call Resolved on that result. Writing null through the indexer removes the
 * entry. Serialization writes Type and Subtype first, then the other keys, skipping any key added
 * with AddExcludedKey; enumeration and the nested TypeConverter expose resolved values and
 * read-only properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VELTELIX.Pdf;
using System.ComponentModel;

namespace Pdf.Internal
{
    //  The base object of all dictionary objects which exposes a dictionary interface.
    //  Function call count should be reduced on this object because it is the most
    //  referenced object in a PDF document.
    [System.ComponentModel.TypeConverter(typeof(DictionaryTypeConverter))]
    public class PdfDictionary : PdfObject2, IEnumerable<KeyValuePair<string, PdfObject2>>
    {
        /// <summary>
        /// Created lazily by AddExcludedKey and reset to null by Clear. Excluded keys stay in
        /// m_entries, so the indexer and enumeration still see them; WriteEntry only leaves them
        /// out of the output.
        /// </summary>
        private ObjectSet<string> m_excludedKeys;
        /// <summary>
        /// Get the names of the keys in the dictionary.
        /// </summary>
        /// <returns>Return the keys.</returns>
        public string[] GetKeys()
        {
            // The array is sized from Count, and its order follows the Dictionary's key
            // enumeration order, not a sorted order.
            string[] ret = new string[m_entries.Count];
            m_entries.Keys.CopyTo(ret, 0);
            return ret;
        }

        //  Get an object's reference name by the passed in object in the dictionary.
        public string FindKey(PdfObject2 value)
        {
            // Scans every entry, so the cost grows with dictionary size. When several keys hold
            // the same value, the first one in enumeration order is returned.
            foreach (KeyValuePair<string, PdfObject2> pair in m_entries)
            {
                if (pair.Value == value)
                    return pair.Key;
            }
            return null;
        }

        public override PdfObject2 DeepCopy()
        {
            // The new dictionary gets this object's owner through CopyOwnerTo, and every value is
            // deep-copied. Excluded keys are not carried over.
            PdfDictionary ret = new PdfDictionary();
            CopyOwnerTo(ret);
            ret.CloneEntriesFrom(this);
            return ret;
        }

        public PdfDictionary Copy()
        {
            // This is a shallow copy: both dictionaries share the same value objects. It writes to
            // m_entries directly and copies neither the owner nor the excluded keys.
            PdfDictionary ret = new PdfDictionary();
            foreach (KeyValuePair<string, PdfObject2> pair in m_entries)
                ret.m_entries[pair.Key] = pair.Value;
            return ret;
        }

        public void CopyEntriesFrom(PdfDictionary source)
        {
            // Clear runs first and also drops the excluded keys, so a null source leaves an empty
            // dictionary.
            Clear();
            if (source != null)
            {
                // Values go through the indexer setter and are shared with source, not cloned.
                foreach (KeyValuePair<string, PdfObject2> pair in source.m_entries)
                    this[pair.Key] = pair.Value;
            }
        }
        //  Clone items in the passed in dictionary.
        public void CloneEntriesFrom(PdfDictionary source)
        {
            // Existing entries are not cleared, so keys missing from source remain and keys
            // present in both are overwritten with clones.
            if (source == null) return;
            foreach (KeyValuePair<String, PdfObject2> pair in source.m_entries)
                this[pair.Key] = pair.Value.DeepCopy();
        }

        // ---------------------------------------------------------------
        // Dictionary methods
        // ---------------------------------------------------------------

        public bool IsEmpty
        {
            get { return m_entries.Count == 0; }
        }

        //  Serialize the content to the output after encryption.
        //  Encryption is carried out by each item.
        internal void SerializeDictionary(ContentWriter writer, bool withBrackets)
        {
            // With three or more entries, each entry goes on its own line indented by 3. With two
            // or fewer, entries are written inline, each followed by a space: two entries give "<<
            // /A a /B b >>".
            bool indent = m_entries.Count >= 3;
            // Makes an indented dictionary start on a fresh line.
            if (indent && !writer.AtLineStart)
                writer.WriteLine();
            if (withBrackets)
                writer.Write("<< ");
            if (indent)
                writer.Indent(3);
            // Type and Subtype are written ahead of the loop so they always lead the dictionary,
            // whatever the insertion order. The check at 99 keeps them from being written twice.
            if (m_entries.ContainsKey("Type"))
                WriteEntry(writer, indent, "Type", m_entries["Type"]);
            if (m_entries.ContainsKey("Subtype"))
                WriteEntry(writer, indent, "Subtype", m_entries["Subtype"]);
            foreach (KeyValuePair<String, PdfObject2> pair in m_entries)
            {
                String key = pair.Key;
                if ((key == "Type") || key == "Subtype") continue;
                WriteEntry(writer, indent, key, pair.Value);
            }
            if (indent)
                writer.Indent(-3);
            // When withBrackets is false, the caller writes the delimiters itself. The closing
            // WriteLine puts the following output on a new line.
            if (withBrackets)
                writer.WriteLine(">>");
        }

        private void WriteEntry(ContentWriter writer, bool indent, string key, PdfObject2 value)
        {
            // Because the exclusion check sits here, it applies to Type and Subtype too, not only
            // to the loop entries.
            if (m_excludedKeys != null && m_excludedKeys.Contains(key)) return;
            writer.Write('/');
            writer.Write(PdfName.EscapeName(key));
            writer.Write(' ');
            value.WriteObject(writer);
            // In inline mode a trailing space separates entries. In indented mode each entry ends
            // its own line unless the value already did.
            if (!indent)
                writer.Write(' ');
            else
            {
                if (!writer.AtLineStart)
                    writer.WriteLine();
            }
        }

        internal override void WriteBody(ContentWriter writer)
        {
            SerializeDictionary(writer, true);
        }

        //  Get the first object associated with the names and return it.
        private PdfObject2 FindFirst(string[] names)
        {
            // Names are tried in the given order, and the first key present wins, even if its
            // value later resolves to null.
            foreach (string name in names)
            {
                PdfObject2 ret = null;
                if (m_entries.TryGetValue(name, out ret))
                    return ret;
            }
            return null;
        }

        internal void CheckType(string type)
        {
            // Compares against the resolved Type text. A dictionary with no Type throws unless
            // type is null.
            if (TypeName != type)
                throw new Exception(string.Format("The type of the dictionary must be {0}.", type));
        }

        [System.Runtime.CompilerServices.IndexerName("Item")]
        public PdfObject2 this[string name]
        {
            get
            {
                // Reusing the one-element array avoids allocating an array on every single-key
                // lookup. The result is the first match or, for a missing key, the inherited
                // Metadata.
                m_singleName[0] = name;
                return this[m_singleName];
            }
            set
            {
                PdfObject2 entry = null;
                // The current entry is read first so that assigning the object already stored does
                // nothing.
                m_entries.TryGetValue(name, out entry);
                // The else belongs to the inner if. Assigning null removes the entry, and
                // assigning null to an absent key does nothing, since entry and value are both
                // null.
                if (entry != value)
                    if (value == null)
                        //  Set a reference in the dictionary to null means remove 
                        //  entry in the dictionary.
                        m_entries.Remove(name);
                    else
                        m_entries[name] = value;
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Item")]
        public PdfObject2 this[params string[] names]
        {
            get
            {//  Return the first object associated with any of names and return it.
                PdfObject2 o = FindFirst(names);
                if (o != null)
                    return o;
                // This fallback is why callers such as GetString call Resolved on the indexer
                // result without a null check.
                return Metadata;
            }
        }

        public string TypeName
        {   //  return the type in the dictionary
            get
            {
                // The value is resolved before use, so an indirect reference to a name also yields
                // its text.
                object o = this["Type"].Resolved;
                if (o != null)
                    return o.ToString();
                return null;
            }//  Set a type to the Type keyword in the dictionary
            //  if the type is null, remove type entry.
            set
            {
                // The value is wrapped as a name object; null removes the Type entry.
                if (value != null)
                    this["Type"] = new PdfName(value);
                else
                    this["Type"] = null;
            }
        }

        public string SubtypeName
        {   //  get the subtype of the dictionary
            get
            {
                object o = this["Subtype"].Resolved;
                if (o != null)
                    return o.ToString();
                return null;
            }//  Assigns the subtype and remove subtype if the passed in string is null.
            set
            {
                if (value != null)
                    this["Subtype"] = new PdfName(value);
                else
                    this["Subtype"] = null;
            }
        }

        public static T Create<T>(string type, string subtype)
            where T : PdfDictionary, new()
        {
            // T needs a public parameterless constructor. TypeName is always assigned, so a null
            // type leaves no Type entry, while Subtype is set only when given.
            T ret = new T();
            ret.TypeName = type;
            if (subtype != null) ret.SubtypeName = subtype;
            return ret;
        }

        public static PdfDictionary Create(string type, string subtype)
        {
            return Create<PdfDictionary>(type, subtype);
        }

        //  Get/Set an object referenced by the passed in key.
        public string GetString(string key)
        {
            // Any resolved object is converted through ToString, not only strings; a number entry
            // yields its text.
            PdfObject2 o = this[key].Resolved;
            if (o != null)
                return o.ToString();
            return null;
        }

        public int GetInt(string key, int defaultValue)
        {
            PdfObject2 o = this[key].Resolved;
            // Returns the default when the key is absent or the value is not a number. For
            // example, a string holding "5" gives defaultValue, not 5.
            if (o is PdfNumber)
                return ((PdfNumber)o).IntValue;
            return defaultValue;
        }

        public float GetFloat(string key, float defaultValue)
        {
            PdfObject2 o = this[key].Resolved;
            if (o is PdfNumber)
                return ((PdfNumber)o).FloatValue;
            return defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            // Passing required false means a missing or non-boolean value yields null here, so
            // defaultValue is returned instead of an exception.
            PdfBoolean b = this.GetDictionary<PdfBoolean>(key, false);
            if (b != null)
                return (bool)b;
            return defaultValue;
        }

        public T GetDictionary<T>(string key, bool required)
            where T : PdfObject2
        {
            // Despite its name, this works for any PdfObject2 subtype T. With required true, a
            // missing value or a value of the wrong type throws; otherwise both cases give
            // default(T), which is null.
            PdfObject2 o = this[key].Resolved;
            if (o != null)
            {
                if (o is T)
                    return (T)o;
                else
                {
                    if (required)
                        throw new Exception(string.Format("Property '{0}' must be a dictionary.", key));
                    return default(T);
                }
            }
            else
            {
                if (required)
                    throw new Exception(string.Format("Property '{0}' can not be empty.", key));
                return default(T);
            }
        }
        public T GetDictionary<T>(string key)
            where T : PdfObject2
        {
            // The one-argument form is strict and throws on a missing or mistyped value.
            return GetDictionary<T>(key, true);
        }

        public T GetEnum<T>(string key)
            where T : struct
        {
            // The resolved object's text is parsed with Enum.Parse, which is case-sensitive. A
            // missing key or an unparsable value such as "Foo" yields default(T).
            PdfObject2 o = this[key].Resolved;
            if (o == null)
                return default(T);
            string s = o.ToString();
            try
            {
                return (T)(Enum.Parse(typeof(T), s));
            }
            catch
            {
                return default(T);
            }
        }

        public void SetString(string key, string value)
        {
            // A null value removes the key rather than storing an empty string.
            if (value != null)
                this[key] = new PdfString(value);
            else
                this[key] = null;
        }

        public void SetBool(string key, bool value)
        {
            this[key] = new PdfBoolean(value);
        }

        System.Collections.Generic.IEnumerator<KeyValuePair<string, PdfObject2>> System.Collections.Generic.IEnumerable<KeyValuePair<string, PdfObject2>>.GetEnumerator()
        {
            // Both enumerators yield resolved values, unlike the internal loops over m_entries,
            // which see raw entries.
            return new DictionaryEnumerator(this);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new DictionaryEnumerator(this);
        }

        public bool HasKey(string key)
        {
            return m_entries.ContainsKey(key);
        }

        public void Clear()
        {
            // A new Dictionary replaces the old one. Enumerators already created keep walking the
            // old entries without failing.
            m_entries = new Dictionary<string, PdfObject2>();
            m_excludedKeys = null;
        }

        internal override void CollectReferences(IDispatcher dispatcher)
        {
            // Raw, unresolved values are dispatched, so references reach the dispatcher as
            // references.
            foreach (KeyValuePair<string, PdfObject2> pair in m_entries) dispatcher.Dispatch(pair.Value);
        }

        /// <summary>
        /// Exclude a key from the dictionary when it is saved.
        /// </summary>
        /// <param name="key"></param>
        public void AddExcludedKey(string key)
        {//  Add name to the list of keys skipped when the object is serialized.
            // The set is created on first use and only consulted when the dictionary is
            // serialized.
            if (m_excludedKeys == null) m_excludedKeys = new ObjectSet<string>();
            m_excludedKeys.Add(key);
        }
        /// <summary>
        /// Read-only property view of one key. GetValue ignores its component argument and reads
        /// the captured dictionary through the indexer, so a missing key yields Metadata.
        /// </summary>
        private class KeyPropertyDescriptor : PropertyDescriptor
        {
            private PdfDictionary m_dictionary;
            private string m_key;
            public KeyPropertyDescriptor(PdfDictionary dictionary, string key)
                : base(key, new Attribute[0])
            {
                m_dictionary = dictionary;
                m_key = key;
            }
            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override Type ComponentType
            {
                get { return typeof(PdfDictionary); }
            }

            public override Type PropertyType
            {
                get { return typeof(PdfObject2); }
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            public override void SetValue(object component, object value)
            {

            }

            public override object GetValue(object component)
            {
                return m_dictionary[m_key];
            }
        }

        sealed private class DictionaryTypeConverter : TypeConverter
        {
            public override
                bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override
                PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                PdfDictionary dictionary = (PdfDictionary)value;
                List<KeyPropertyDescriptor> lst = new List<KeyPropertyDescriptor>();
                if (dictionary != null)
                {
                    foreach (KeyValuePair<string, PdfObject2> pair in dictionary.m_entries)
                    {
                        lst.Add(new KeyPropertyDescriptor(dictionary, pair.Key));
                    }
                    // Properties are sorted by key name with String.Compare, which is
                    // culture-sensitive, not ordinal.
                    lst.Sort(delegate (KeyPropertyDescriptor a, KeyPropertyDescriptor b) { return String.Compare(a.Name, b.Name); });
                }
                PropertyDescriptor[] result = lst.ToArray();
                return new PropertyDescriptorCollection(result);
            }
        }

        //  The enumerator for the dictionary which returns the resolved object on every
        //  call.
        private class DictionaryEnumerator : IEnumerator<KeyValuePair<string, PdfObject2>>
        {
            private IEnumerator<KeyValuePair<string, PdfObject2>> m_enumerator;
            public DictionaryEnumerator(PdfDictionary dictionary)
            {
                // Wraps the raw entry enumerator; Current resolves the value again on every
                // access.
                m_enumerator = dictionary.m_entries.GetEnumerator();
            }

            public KeyValuePair<string, PdfObject2> Current
            {
                get
                {
                    KeyValuePair<string, PdfObject2> pair = m_enumerator.Current;
                    return new KeyValuePair<string, PdfObject2>(pair.Key, pair.Value.Resolved);
                }
            }

            public void Dispose()
            {
                m_enumerator.Dispose();
            }

            object System.Collections.IEnumerator.Current
            {
                get { return this.Current; }
            }

            public bool MoveNext()
            {
                return m_enumerator.MoveNext();
            }

            public void Reset()
            {
                m_enumerator.Reset();
            }
        }

        /// <summary>
        /// The indexer setter never stores null here, because assigning null removes the key
        /// instead.
        /// </summary>
        private Dictionary<string, PdfObject2> m_entries = new Dictionary<string, PdfObject2>();
        //  One array shared by the single name indexer to pass its name
        //  to the multiple names indexer.
        private string[] m_singleName = new string[1];
    }
}
