/*
 * Reads and writes PDF objects: a base type wraps its body in an "n g obj ... endobj" block when
 * it has an object key, and references, raw keywords, streams and inline images each write their
 * own body. References hold either a key or a target and are resolved against the document.
 * Streams keep encoded and decoded bytes and compute whichever is missing by running the filters
 * named in their dictionary. A line writer holds back a trailing line break so ResolveLength can
 * restore it when the declared Length disagrees. A content parser turns a content stream into
 * operators, grouping path and text operators.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
    /// <summary>
    /// Represents a PDF object.
    /// </summary>
    public abstract class PdfObject2 : VELTELIX.Base.BaseObject,ITreeNode, ICloneable
    {
        /// <summary>
        /// Create the clone of the object.
        /// </summary>
        /// <returns>The clone of the object.</returns>
        public abstract PdfObject2 DeepCopy();

        #region Fields

        //This flag is used internally.
        internal int ListIndex = -1;

        /// <summary>
        /// The object information of the object.
        /// </summary>
        private PdfObjectKey objectKey;
        /// <summary>
        /// Created lazily by Metadata, so objects that never use it carry no extra instance.
        /// </summary>
        private PdfNull metadata;

        /// <summary>
        /// Used internally.
        /// </summary>
        internal int ExtraIndex = -1;

        // Offset after the object in the written file (ListIndex: offset of the object).
        internal int listEndIndex = -1;
        internal int ListEndIndex { get { return listEndIndex; } }

        /// <summary>
        /// Used internally.
        /// </summary>
        internal LinkedListNode<PdfObject2> ListLink;

        #endregion

        #region Constructors

        /// <summary>
        /// Init the PDF object.
        /// </summary>
        protected PdfObject2()
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// Gives the object its indirect key; once set, WriteContent frames the body with
        /// obj/endobj and references to this object write this number and generation.
        /// </summary>
        internal void SetOwner(PdfObjectKey key)
        {
            objectKey = key;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get object information from the specified PDF object.
        /// </summary>
        public PdfObjectKey IndirectObject
        {
            // Null for a direct object, which WriteContent writes inline with no obj/endobj frame.
            get
            {
                return objectKey;
            }
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        public virtual PdfObject2 Resolved
        {
            get
            {
                // A plain object resolves to itself; PdfReference overrides this to follow its
                // target.
                return this;
            }
        }

        /// <summary>
        /// Gets the dictionary that stores the attributes of the object.
        /// </summary>
        protected PdfNull Metadata
        {
            get
            {
                if (metadata == null)
                    metadata = new PdfNull();
                return metadata;
            }
        }
        #endregion
  

        #region Methods
        /// <summary>
        /// Clone the attributes from the specified item to the current item.
        /// </summary>
        /// <param name="target">The item to be cloned from.</param>
        /// <returns>The object that is cloned to.</returns>
        protected PdfObject2 CopyOwnerTo(PdfObject2 target)
        {
            // Only the key is shared, so the copy is written with the same object number and
            // generation as the source.
            target.objectKey = objectKey;
            return target;
        }

        /// <summary>
        /// Write the object to the file specified.
        /// </summary>
        /// <param name="output">The file to write the object to.</param>
        protected override void WriteContent(object output)
        {
            // The cast throws InvalidCastException when output is not a ContentWriter.
            ContentWriter pdfFile = (ContentWriter)output;
            // With a key set the header reads like "12 0 obj"; a direct object gets neither header
            // nor footer.
            if(objectKey!=null)
                pdfFile.WriteLine(string.Format("{0} {1} obj", objectKey.Number, objectKey.Generation));
            WriteBody(pdfFile);
            if (objectKey != null)
            {
                // Ensures endobj starts its own line when the body ended mid-line.
                if (!pdfFile.AtLineStart)
                    pdfFile.WriteLine();
                pdfFile.WriteLine("endobj");
            }
        }
        #endregion

        #region Process
        /// <summary>
        /// Empty by default, so a subclass that does not override it writes only the obj/endobj
        /// frame, or nothing at all for a direct object.
        /// </summary>
        internal virtual void WriteBody(ContentWriter writer)
        {
        }
        #endregion

        #region ICloneable Members
        object ICloneable.Clone()
        {
            // ICloneable returns a deep copy, not a shallow one.
            return this.DeepCopy();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Allocates a key from the document's object table only when none is set, so repeated
        /// calls do not renumber the object.
        /// </summary>
        internal void EnsureOwnerFrom(PdfDocumentCore document)
        {
            if (objectKey == null)
            {
                PdfObjectKey inf = document.objectTable.AllocateObject();
                this.SetOwner(inf);
            }
        }
        #endregion



        #region Public Methods
        /// <summary>
        /// Convert the string to DateTime object.
        /// </summary>
        public static DateTime ParsePdfDate(string text)
        {
            // MinValue doubles as the failure result: null or empty text and a failed field parse
            // return it.
            DateTime result = DateTime.MinValue;
            if (string.IsNullOrEmpty(text))
                return result;
            try
            {
                //"D:20061208023819"
                if (text.StartsWith("D:"))
                {
                    int len = text.Length;
                    int year = 0;
                    int month = 0;
                    int day = 0;

                    int hour = 0;
                    int minute = 0;
                    int second = 0;

                    int diffHour = 0;
                    int diffMinute = 0;
                    char diffSign = 'Z';
                    // Fixed positions after the D: prefix: year 2–5, month 6–7, day 8–9; the time
                    // needs 16 characters (hours 10–11, minutes 12–13, seconds 14–15) and an
                    // offset needs 23 (sign 16, hours 17–18, a quote, minutes 20–21). Shorter
                    // texts leave the later fields at zero.
                    if (len >= 10)
                    {
                        year = int.Parse(text.Substring(2, 4));
                        month = int.Parse(text.Substring(6, 2));
                        day = int.Parse(text.Substring(8, 2));

                        if (len >= 16)
                        {
                            hour = int.Parse(text.Substring(10, 2));
                            minute = int.Parse(text.Substring(12, 2));
                            second = int.Parse(text.Substring(14, 2));

                            if (len >= 23)
                            {
                                // Z means UTC; any other character is treated as a sign, and only
                                // '+' subtracts the offset below.
                                diffSign = text[16];
                                if (diffSign != 'Z')
                                {
                                    diffHour = int.Parse(text.Substring(17, 2));
                                    diffMinute = int.Parse(text.Substring(20, 2));
                                }
                            }
                        }
                    }
                    // Built as UTC before the offset is applied; a text shorter than 10 characters
                    // leaves year, month and day at 0, so the constructor throws and the catch
                    // returns MinValue.
                    result = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
                    if (diffSign != 'Z')
                    {
                        // Local time equals UTC plus the offset, so +05'30' is turned into UTC by
                        // subtracting 5 h 30 min, and a '-' offset by adding it.
                        TimeSpan ts = new TimeSpan(diffHour, diffMinute, 0);
                        if (diffSign == '+')
                            result = result.Subtract(ts);
                        else
                            result = result.Add(ts);
                    }
                    // The result is returned in the machine's local zone, not UTC.
                    result = result.ToLocalTime();
                }
                else
                {
                    // Texts without the D: prefix go to DateTime.Parse, which uses the current
                    // culture.
                    result = DateTime.Parse(text);
                }
            }catch{}
            return result;
        }
		/// <summary>
        /// Convert the DateTime object to string
        /// </summary>
        public static string FormatPdfDate(DateTime value)
        {
            // MinValue maps to null, mirroring ParsePdfDate's failure value.
            if (value == DateTime.MinValue)
                return null;
            // zzz gives an offset like +05:30; swapping the colon for an apostrophe and appending
            // one more yields +05'30', so the result is 23 characters long and parses back at the
            // positions ParsePdfDate reads.
            string diff = value.ToString("zzz").Replace(':', '\'');
            return string.Format("D:{0:yyyyMMddHHmmss}{1}'", value, diff);
        }

		#endregion

        #region Encrypt
        /// <summary>
        /// No-op for objects without children; PdfReference overrides it to dispatch its resolved
        /// target.
        /// </summary>
        internal virtual void CollectReferences(IDispatcher dispatcher)
        {
        }

        /// <summary>
        /// No-op here; PdfStream overrides it to encrypt its encoded bytes.
        /// </summary>
        internal virtual void Encrypt(PdfDocumentSecurity security, int objectNumber, int generation)
        {
        }
        #endregion
    }

    /// <summary>
    /// Represents a link to the object specified.
    /// </summary>
    public class PdfReference : PdfObject2
    {
        #region Private Constructors
        private PdfReference()
        {
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Init Reference with targeted item.
        /// </summary>
        /// <param name="target">The object that this reference links to.</param>
        public PdfReference(PdfObject2 target)
        {
            // A target reference must point at an object; a key-only reference uses the internal
            // constructor instead.
            if (target == null)
                throw new Exception("Target can not be null.");
            this.target = target;
        }

        /// <summary>
        /// Init Reference with targeted item info.
        /// </summary>
        /// <param name="parser">The doucment that creates this reference.</param>
        /// <param name="key">The information of the object that this reference links to.</param>
        internal PdfReference(PdfParser parser, PdfObjectKey key)
        {
            // The parser argument is not stored; only the key is kept until ResolveFrom finds the
            // object.
            targetKey = key;
        }
        #endregion

        /// <summary>
        /// The constructors and SetTarget leave at most one of these two set: the key for a
        /// reference read but not yet resolved, the target afterwards or when built in code.
        /// </summary>
        private PdfObjectKey targetKey;
        private PdfObject2 target;

		#region Properties
		/// <summary>
		/// Gets the number of the object that this reference links to. It may be null.
		/// </summary>
		public PdfObjectKey ReferencedObject
		{
			get
			{
                // The stored key wins; otherwise the target's own key is used, which is null when
                // the target has no owner.
                if (targetKey != null)
                    return targetKey;
                if (target != null)
                    return target.IndirectObject;
				return null;
			}
		}
		
		#endregion


        /// <summary>
        /// Query the object then the object is stored in file.
        /// </summary>
        internal void ResolveFrom(PdfDocumentCore document)
        {
            if (targetKey != null)
            {
                // When the lookup fails the key is kept, so the reference still writes as "n g R".
                PdfObject2 obj = document.FindObject(targetKey);
                if (obj != null)
                    this.SetTarget(obj);
            }
        }

        /// <summary>
        /// Get the object.
        /// </summary>
        public override PdfObject2 Resolved
        {
            get
            {
                // A key-only reference resolves to null; otherwise the target's Resolved is used,
                // so a chain of references collapses to the final object.
                if (target == null)
                    return null;
                return target.Resolved;
            }
        }
        /// <summary>
        /// Set the object that this reference points to.
        /// </summary>
        internal void SetTarget(PdfObject2 value)
        {
            // Clearing the key makes ReferencedObject follow the target's IndirectObject from now
            // on.
            target = value;
            targetKey = null;
        }

        /// <summary>
        /// Clone the reference.
        /// </summary>
        public override PdfObject2 DeepCopy()
        {
            // The copy points to the same target instance rather than to a copy of it, and no
            // owner key is copied.
            if (target != null)
                return new PdfReference(target);
            else
                return new PdfReference(null, targetKey);
        }

        internal override void WriteBody(ContentWriter writer)
        {
            PdfObjectKey info = this.ReferencedObject;
            // Writes the keyword null when neither a key nor a keyed target is available, such as
            // a target that never got a key; otherwise it writes e.g. 12 0 R.
            if (info == null)
                writer.Write("null");
            else
                writer.Write("{0} {1} R", info.Number, info.Generation);
        }
        internal override void CollectReferences(IDispatcher dispatcher)
        {
            // Hands the final object, not the reference, to the dispatcher; unresolved references
            // add nothing.
            PdfObject2 resolvedTarget = this.Resolved;
            if (resolvedTarget != null)
                dispatcher.Dispatch(resolvedTarget);
        }
        /// <summary>
        /// Convert to string.
        /// </summary>
        public override string ToString()
        {
            // Three forms: ->target when resolved, (key) when only the key is known, [Null] when
            // neither is set.
            if (target != null)
                return string.Format("->{0}", target);
            if (targetKey != null)
                return string.Format("({0})", this.ReferencedObject);
            return "[Null]";
        }
    }
    /// <summary>
    /// Special objecect: Keyword.
    /// </summary>
    public class PdfRawToken : PdfObject2
    {
        #region Fields
        /// <summary>
        /// Written as is by WriteBody, with no escaping.
        /// </summary>
        private string text;
        #endregion

        #region Constructors
        /// <summary>
        /// Init keyword.
        /// </summary>
        /// <param name="value">The keyword text.</param>
        public PdfRawToken(string value)
        {
            text = value;
        }
        #endregion

        #region Properties
        /// <summary>
		/// Gets the keyword text.
		/// </summary>
		public string Text
		{
			get
			{
                return text;
			}
        }
        #endregion

        #region Methods
        /// <summary>
		/// Convert the string.
		/// </summary>
        public override string ToString()
        {
            return text;
        }
        /// <summary>
        /// Clone the keyword.
        /// </summary>
        public override PdfObject2 DeepCopy()
        {
            // Copies the owner key along with the text.
            return CopyOwnerTo(new PdfRawToken(Text));
        }
        internal override void WriteBody(ContentWriter writer)
        {
            writer.Write(text);
        }
		#endregion

	}
    /// <summary>
    /// Represents a dictionary item which has no value.
    /// </summary>
	public class PdfNull2 : PdfObject2
	{
		#region Methods
        public override PdfObject2 DeepCopy()
        {
            // Carries only the owner key; its body is empty because WriteBody is not overridden.
            return CopyOwnerTo(new PdfNull2());
        }
		#endregion

	}

    internal class PdfReferenceKeyword : PdfRawToken
    {
        /// <summary>
        /// The reference keyword token "R".
        /// </summary>
        public PdfReferenceKeyword()
            : base("R")
        {

        }
    }

    /// <summary>
    /// Represents a PDF stream object.
    /// </summary>
    public class PdfStream : PdfDictionary
    {
        #region Constructors
        /// <summary>
        /// Used when reading: the dictionary's entries are copied, data is kept as encoded bytes,
        /// offset records where the data starts in the source (-1 when unknown), and lineEnding
        /// records a held-back line break in PdfLineWriter's coding.
        /// </summary>
        internal PdfStream(PdfDictionary source, byte[] data, int offset = -1, SortOrder lineEnding = SortOrder.None)
        {
            if (source != null)
                CloneEntriesFrom(source);
            dataOffset = offset;
            this.lineEnding = lineEnding;
            this.SetEncoded(data);
        }
        /// <summary>
        /// Init the stream as empty.
        /// </summary>
        public PdfStream()
        {
            // Starts with empty decoded bytes and no encoded bytes; EncodedData computes them on
            // first read.
            SetDecoded(null);
        }

        /// <summary>
        /// Initial the stream with uncompressed data.
        /// </summary>
        public PdfStream(byte[] data)
        {
            // Only the decoded side is set; the encoded bytes and Length are derived on the first
            // EncodedData read.
            SetDecoded( data);
        }

        internal PdfStream(PdfOperator[] operators)
        {
            // Serializes the operators into content-stream bytes as the decoded data.
            this.SetOperators(operators);
        }


        #endregion

        #region Fields
        /// <summary>
        /// Either array may be null, meaning it is derived from the other through the filters on
        /// first access; SetEncoded and SetDecoded store an empty array instead of null.
        /// </summary>
        private byte[] encodedData;
        private byte[] decodedData;
        /// <summary>
        /// Filter names bypassed in both directions, leaving the bytes unchanged for that step.
        /// </summary>
        private string[] skipFilters;
        private int dataOffset;
        private SortOrder lineEnding;
        #endregion

        #region Methods
        internal void SetOperators(params PdfOperator[] operators)
        {
            ObjectWriter c = new ObjectWriter();
            c.Write(operators);
            // Goes through the DecodedData setter, which re-encodes and updates Length.
            DecodedData = c.Writer.GetBytes();
        }
        #endregion

        #region Properties
        internal string[] SkipFilters
        {
            get { return skipFilters; }
            set { skipFilters = value; }
        }
        /// <summary>
        /// Exact, case-sensitive match against each skipped name; a null list skips nothing.
        /// </summary>
        private bool IsSkipped(string filterName)
        {
            if (skipFilters != null)
            {
                for (int i = 0; i < this.skipFilters.Length; i++)
                {
                    if (this.skipFilters[i] == filterName)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Init the PDF stream.
        /// </summary>
        private void SetDecoded(byte[] data)
        {
            if (data == null)
                data = ArrayHelper.EmptyBytes;
            decodedData = data;
        }

        /// <summary>
        /// Init the PDF stream.
        /// </summary>
        private void SetEncoded(byte[] data)
        {
            if (data == null)
                data = ArrayHelper.EmptyBytes;
            this.encodedData = data;
        }
        /// <summary>
        /// Gets or sets the body of this PDF stream that are compressed.
        /// </summary>
        public byte[] EncodedData
        {
            get
            {
                if (encodedData == null)
                {
                    byte[] data = decodedData;
                    // The filter is looked up by the names Filter and F, its parameters by
                    // DecodeParms and DP.
                    PdfObject2 key = this[new string[] { "Filter", "F" }];
                    PdfObject2 value = this[new string[] { "DecodeParms", "DP" }];
                    // A single name runs one filter with its parameters; any other value,
                    // including a missing Filter, leaves the bytes unchanged.
                    if (key is PdfName)
                    {
                        string name = key.ToString();
                        if (!this.IsSkipped(name))
                        {
                            data = EncodeWith(data, name, value as PdfDictionary, 0);
                        }
                    }
                    else if (key is PdfArray)
                    {
                        PdfArray keyList = (PdfArray)key;
                        PdfArray valueList = value as PdfArray;
                        // Encoding runs the filters from last to first, the reverse of decoding;
                        // for Filter [A B], B's encoding is applied before A's.
                        for (int i = keyList.Count - 1; i >= 0; i--)
                        {
                            string name = keyList[i].ToString();
                            if (IsSkipped(name))
                                continue;
                            PdfDictionary v = null;
                            if (valueList != null)
                                v = valueList[i] as PdfDictionary;
                            data = EncodeWith(data, name, v, i);
                        }
                    }
                    this.SetEncoded(data);
                    // Length is rewritten to the computed encoded size; e.g. 1000 decoded bytes
                    // compressed to 300 give Length 300.
                    this["Length"] = new PdfNumber(data.Length);
                }
                return encodedData;
            }
            set
            {
                // Replacing the encoded bytes drops the decoded cache, so the next DecodedData
                // read decodes the new bytes; a null value stores an empty array and Length 0.
                SetEncoded(value);
                decodedData = null;
                this["Length"] = new PdfNumber(value == null ? 0 : value.Length);
            }
        }
        /// <summary>
        /// Gets or sets the body of this PDF stream that are uncompressed.
        /// </summary>
        public byte[] DecodedData
        {
            get
            {

                if (decodedData == null)
                {
                    byte[] data = encodedData;
                    PdfObject2 key = this["Filter"];
                    PdfObject2 value = this[new string[] { "DecodeParms", "DP" }];
                    if (key is PdfName)
                    {
                        string name = key.ToString();
                        if (!this.IsSkipped(name))
                        {
                            data = DecodeWith(data, name, value as PdfDictionary, 0);
                        }
                    }
                    else if (key is PdfArray)
                    {
                        PdfArray keyList = (PdfArray)key;
                        PdfArray valueList = value as PdfArray;
                        // Decoding applies the filters from first to last.
                        for (int i = 0; i < keyList.Count; i++)
                        {
                            string name = keyList[i].ToString();
                            if (IsSkipped(name))
                                continue;
                            PdfDictionary v = null;
                            if (valueList != null)
                                v = valueList[i] as PdfDictionary;
                            data = DecodeWith(data, name, v, i);
                        }
                    }
                    // Caches the result, so decoding runs once until a setter clears the cache.
                    this.SetDecoded(data);
                }
                return decodedData;
            }
            set
            {
                // The self-assignment below works because encodedData is cleared first: the getter
                // encodes the new bytes, then the setter stores them, updates Length and clears
                // decodedData, so a later read decodes again from the encoded bytes.
                this.SetDecoded(value);
                this.encodedData = null;
                this.EncodedData = this.EncodedData;
            }
        }

        /// <summary>
        /// Uncompress the stream.
        /// </summary>
        public void RemoveFilters()
        {
            // Materializes the decoded bytes before Filter is removed, since afterwards they could
            // no longer be decoded.
            this.SetDecoded(this.DecodedData);
            this["Filter"] = null;
            this.encodedData = null;
            // Reading EncodedData with no Filter takes the decoded bytes as the encoded ones and
            // sets Length to their size; the variable only forces that getter.
            byte[] temp = EncodedData;
        }
        /// <summary>
        /// Determine whether the content in the specified stream equals to the content in this object.
        /// </summary>
        public bool ContentEquals(PdfStream other)
        {
            // Compares whichever form both sides already hold so no filter runs; otherwise one
            // side's cached bytes are compared with the other's computed form, and false is
            // returned when this side holds neither.
            if (encodedData != null && other.encodedData != null)
                return this.BytesEqual(encodedData, other.encodedData);
            if (decodedData != null && other.decodedData != null)
                return this.BytesEqual(decodedData, other.decodedData);
            if (encodedData != null)
                return this.BytesEqual(encodedData, other.EncodedData);
            if (decodedData != null)
                return this.BytesEqual(decodedData, other.DecodedData);
            return false;
        }
        private bool BytesEqual(byte[] first, byte[] second)
        {
            // The length check comes first; two empty arrays count as equal.
            if (first.Length != second.Length)
                return false;
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Set the uncompressed stream.
        /// </summary>
        /// <param name="text">The string content.</param>
        /// <param name="encoding">The encoding.</param>
        public void SetDataFromText(string text, Encoding encoding = null)
        {
            if (encoding == null)
                encoding = Encoding.GetEncoding(1252);
            this.DecodedData = encoding.GetBytes(text);
        }
        private byte[] DecodeWith(byte[] data, string filterName, PdfDictionary parameters, int filterIndex)
        {
            // Creates the filter named filterName through PdfFilterFactory, writes its output for
            // data into a memory stream and returns those bytes; filterIndex is the filter's
            // position in the Filter array, 0 for a single name.
            IStreamCipher decoder = PdfFilterFactory.Create(filterName);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            decoder.Encrypt(data, ms, parameters, filterIndex);
            ms.Flush();
            return ms.ToArray();
        }

        private byte[] EncodeWith(byte[] data, string filterName, PdfDictionary parameters, int filterIndex)
        {
            // Counterpart of DecodeWith for the encode direction, using the same factory,
            // parameters and index.
            IStreamCipher decoder = PdfFilterFactory.Create(filterName);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            decoder.Decrypt(data, ms, parameters, filterIndex);
            ms.Flush();
            return ms.ToArray();
        }
        /// <summary>
        /// Clone the stream.
        /// </summary>
        public override PdfObject2 DeepCopy()
        {
            PdfStream result;
            // A stream holding only decoded bytes is copied that way so the copy re-encodes
            // lazily; the constructor stores an empty encoded array, hence the reset to null
            // below.
            if (encodedData == null)
            {
                // Offset -1 and no line ending, so ResolveLength never re-reads the copy from a
                // source.
                result = new PdfStream(this, null, -1, SortOrder.None);
                result.encodedData = null;
                result.SetDecoded(decodedData);
            }
            else
                result = new PdfStream(this, encodedData, -1, SortOrder.None);
            // Byte arrays are shared with the source, not duplicated; CopyOwnerTo then gives the
            // copy the same key.
            return CopyOwnerTo(result);
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Combine the specified stream bodies.
        /// </summary>
        /// <param name="streams">The stream bodies.</param>
        internal static RewindableStream MergeToReader(PdfStream[] streams,bool dif = false)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // Null entries are skipped; each stream contributes its decoded bytes in array order.
            foreach (PdfStream stream in streams)
            {
                if (stream == null)
                    continue;
                byte[] data = stream.DecodedData;
                ms.Write(data, 0, data.Length);
            }

            // Rewinds so the reader starts at the first byte.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            return new RewindableStream(ms);
        }
        #endregion

        #region Public Methods
        internal RewindableStream ToReader(bool dig = false)
        {
            // Single-stream form of MergeToReader.
            return PdfStream.MergeToReader(new PdfStream[] { this }, dig);
        }
        #endregion
        #region Protected Methods
        internal override void WriteBody(ContentWriter writer)
        {
            // The encoded bytes, computed from the decoded ones if needed, are what gets written;
            // a stream whose TypeName is XRef is not passed through writer.Encrypt.
            byte[] data = this.EncodedData;
            if (TypeName != "XRef")
                data = writer.Encrypt(data);
            this["Length"] = new PdfNumber(data.Length); // an AES-encrypted body is longer than the plain one
            // The base writes the dictionary, which now carries the final Length.
            base.WriteBody(writer);
            // The keyword stream, the raw bytes, a line break and endstream follow the dictionary.
            writer.WriteLine("stream");
            writer.Write(data);
            writer.WriteLine();
            writer.WriteLine("endstream");
            
        }
        #endregion

        #region Encrypt
        internal override void Encrypt(PdfDocumentSecurity security, int objectNumber, int generation)
        {
            // Replaces the encoded bytes with CryptData's output for this object's number and
            // generation; the decoded cache is left as it is.
            System.IO.MemoryStream source = new System.IO.MemoryStream(this.encodedData);
            System.IO.MemoryStream dest = new System.IO.MemoryStream();
            security.CryptData(objectNumber, generation, source, dest, false);
            this.SetEncoded(dest.ToArray());
        }

        #endregion

        #region Used By PdfDocument
        /// <summary>
        /// Runs once the Length value is known: on a mismatch the data is re-read from the source
        /// at dataOffset when possible, otherwise a held-back line break is appended when it
        /// explains the difference.
        /// </summary>
        internal void ResolveLength(int length, RewindableStream source)
        {
            // A stream without encoded bytes has nothing to adjust.
            if (encodedData == null)
                return;
            if (length != encodedData.Length)
            {
                if (dataOffset >= 0)
                {
                    // A null result from ReadAt falls through to the line-break repair below.
                    byte[] data = source.ReadAt(dataOffset, length);
                    if (data != null)
                    {
                        SetEncoded(data);
                        return;
                    }
                }
                byte[] suffix = null;
                // One extra byte: a held-back CR LF or CR contributes its CR, a held-back LF its
                // LF. Example: 100 bytes read, Length 101 and a held-back CR LF give 101 bytes
                // ending in CR.
                if (length == encodedData.Length + 1)
                {
                    switch (lineEnding)
                    {
                        case SortOrder.Ascending:
                        case SortOrder.Descending:
                            suffix = new byte[] { PdfLineWriter.CR };
                            break;
                        case SortOrder.Random:
                            suffix = new byte[] { PdfLineWriter.LF };
                            break;
                    }
                }
                else if (length == encodedData.Length + 2)
                {
                    if (lineEnding == SortOrder.Ascending)
                        suffix = new byte[] { PdfLineWriter.CR, PdfLineWriter.LF };
                }
                // Any other mismatch leaves the data unchanged.
                if (suffix != null)
                {
                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    ms.Write(encodedData, 0, encodedData.Length);
                    ms.Write(suffix, 0, suffix.Length);
                    SetEncoded(ms.ToArray());
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// Holds an inline image from a content stream, meaning its parameter dictionary and raw image
    /// bytes, written as BI, dictionary, ID, data and EI.
    /// </summary>
    internal class PdfInlineImage: PdfObject2
{
private PdfDictionary dictionary;
private byte[] data;
private PdfInlineImage(PdfInlineImage source)
{
// The dictionary is deep-copied, but the byte array is shared with the source.
dictionary = (PdfDictionary)source.dictionary.DeepCopy();
data = source.data;
}
public PdfInlineImage(PdfDictionary dictionary,byte[] data)
{
this.dictionary = dictionary;
this.data = data;
}
internal override void WriteBody(ContentWriter writer)
{
writer.WriteLine("BI");
// The dictionary entries are written between BI and ID.
dictionary.SerializeDictionary(writer,false);
writer.Write("ID ");
// The image bytes follow "ID " directly, with no line break before EI.
writer.Write(data);
writer.Write("EI");
}
public override PdfObject2 DeepCopy()
{
return new PdfInlineImage(this);
}
}
    /// <summary>
    /// Writes bytes to a stream while holding back a trailing line break.
    /// </summary>
internal class PdfLineWriter
{
private System.IO.MemoryStream stream;
public const int CR = 13;
public const int LF = 10;
/// <summary>
/// Line-ending codes used here and by PdfStream: None is no break, Ascending is CR LF, Descending
/// is CR, Random is LF.
/// </summary>
private SortOrder pendingEol = SortOrder.None;
public PdfLineWriter(System.IO.MemoryStream output)
{
stream = output;
}
/// <summary>
/// Gets the type of line break appended at the end of stream.
/// </summary>
public SortOrder PendingEol
{
get
{
return pendingEol;
}
}
/// <summary>
/// Write a sequence from the specified buffer.
/// </summary>
/// <param name="buffer">The buffer to write from.</param>
/// <param name="offset">The offset.</param>
/// <param name="count">The length.</param>
public void WriteBytes(byte[] buffer, int offset, int count)
{
// Only the last two bytes of a block are inspected: a trailing CR LF, LF or CR is held back
// instead of written, after the earlier held-back break is written. Example: "ab\r\n" writes "ab"
// and holds CR LF; a later "cd" writes CR LF, then "cd".
if (count >= 2)
{
FlushPending();
byte b = buffer[offset + count - 1];
byte b2 = buffer[offset + count - 2];
if (b == 10)
{
if (b2 == 13)
{
pendingEol = SortOrder.Ascending;
count -= 2;
}
else
{
pendingEol = SortOrder.Random;
count--;
}
}
else
{
if (b == 13)
{
pendingEol = SortOrder.Descending;
count--;
}
else
{
pendingEol = SortOrder.None;
}
}
// A block made only of its line break writes nothing yet.
if (count>0)
stream.Write(buffer, offset, count);
}
else if (count == 1)
{
// Single bytes go through WriteByte, so a CR and an LF sent separately still combine.
WriteByte(buffer[offset]);
}
}
/// <summary>
/// Write a single byte.
/// </summary>
public void WriteByte(byte value)
{
if (value == 10)
{
// An LF right after a held-back CR merges into one held-back CR LF instead of two breaks.
if (pendingEol == SortOrder.Descending)
pendingEol = SortOrder.Ascending;
else
{
FlushPending();
pendingEol = SortOrder.Random;
}
}
else if (value == 13)
{
// A new CR writes any earlier break and is itself held back.
FlushPending();
pendingEol = SortOrder.Descending;
}
else
{
FlushPending();
pendingEol = SortOrder.None;
stream.WriteByte(value);
}
}
/// <summary>
/// Writes the held-back break, if any, and forgets it.
/// </summary>
private void FlushPending()
{
switch (pendingEol)
{
case SortOrder.Ascending:
stream.WriteByte(PdfLineWriter.CR);
stream.WriteByte(PdfLineWriter.LF);
break;
case SortOrder.Descending:
stream.WriteByte(PdfLineWriter.CR);
break;
case SortOrder.Random:
stream.WriteByte(PdfLineWriter.LF);
break;
}
pendingEol = SortOrder.None;
}
}

/// <summary>
/// Parses a content stream into operators, each time resolving them against the given resources.
/// </summary>
internal class PdfContentParser
{
private PdfDocumentCore document;
private System.IO.MemoryStream contentStream;
private ResourceManager resources;
public PdfContentParser(PdfDocumentCore document, System.IO.MemoryStream contentStream, ResourceManager resources)
{
this.document = document;
this.contentStream = contentStream;
this.resources = resources;
}
public PdfOperator[] Parse()
{
// The whole parse runs inside a graphics-state scope, which is disposed even if parsing throws.
using (GraphicsState.BeginScope())
{
System.Collections.Generic.List<PdfOperator> itemList = new System.Collections.Generic.List<PdfOperator>();
RewindableStream readStream = new RewindableStream(contentStream);
// The field is cleared after wrapping, so each parser instance reads its stream in a single Parse
// call.
contentStream = null;
ContentOperationReader parser = new ContentOperationReader(document, readStream);
itemList.AddRange(parser.ParseOperations(resources));
return itemList.ToArray();
}
}
private class ContentOperationReader : PdfTokenReader
{
public ContentOperationReader(PdfDocumentCore document, RewindableStream source)
: base(document, source)
{
}

/// <summary>
/// Reads objects until a raw token appears; the objects before it are that operator's operands.
/// </summary>
private PdfOperator ReadOperator(ResourceManager resources)
{
PdfObject2 item = null;
System.Collections.Generic.List<PdfObject2> itemList = new System.Collections.Generic.List<PdfObject2>();
while ((item = this.ReadObject()) != null)
{
if (item is PdfRawToken)
{
    // Create receives the keyword, the collected operands and the resources; a null result drops
    // those operands, and reading goes on to the next operator.
    PdfOperator operationItem = PdfOperator.Create(item.ToString(), itemList, resources);
    if (operationItem != null)
        return operationItem;
    itemList.Clear();
}
else
    itemList.Add(item);
}
// Null means the input ran out.
return null;
}

public PdfOperator[] ParseOperations(ResourceManager resources)
{
System.Collections.Generic.List<PdfOperator> itemList = new System.Collections.Generic.List<PdfOperator>();
PdfOperator currentItem = null;
while ((currentItem = ReadOperator(resources)) != null)
{
// Each operator read at top level updates the graphics state before grouping.
GraphicsState.Dispatch(currentItem, resources);
// A run of path-construction operators is gathered until a non-path operator appears.
if (currentItem is IPathOperator)
{
System.Collections.Generic.List<PdfOperator> saveList = new System.Collections.Generic.List<PdfOperator>();
do
{
saveList.Add(currentItem);
currentItem = ReadOperator(resources);
} while (currentItem is IPathOperator);
// The gathered run is stored as Children of the path sequence operator that ends it; the run and
// that operator are added to the output only in this case.
if (currentItem is PdfOperator.PathSequenceOperator)
{
IPathOperator[] inlineParams = ArrayHelper.ToTypedArray<IPathOperator>(saveList);
// For a compound operator the run goes to it, it is added, and the next operator is read and added
// without its own grouping.
if (currentItem is ICompoundOperator)
{
((PdfOperator.PathSequenceOperator)currentItem).Children = inlineParams;
itemList.Add(currentItem);
currentItem = ReadOperator(resources);
inlineParams = null;
}
if (inlineParams != null)
    ((PdfOperator.PathSequenceOperator)currentItem).Children = inlineParams;
itemList.Add(currentItem);
}
}
else
{
// A move that also sets leading becomes a leading operator with the negated y offset plus a plain
// move; e.g. y = -14 sets leading 14. The plain move then goes through the checks below.
if (currentItem is PdfOperator.MoveTextSetLeadingOperator)
{
PdfOperator.MoveTextOperator tjOperationItem = (PdfOperator.MoveTextSetLeadingOperator)currentItem;
itemList.Add(new PdfOperator.LeadingOperator(-tjOperationItem.TranslateY));
currentItem = new PdfOperator.MoveTextOperator(tjOperationItem.TranslateX, tjOperationItem.TranslateY);
}
if (currentItem is PdfOperator.NextLineShowTextOperator)
{
// Next-line-and-show becomes a text run that starts with a next-line operator.
itemList.Add(new PdfOperator.TextRun(new PdfOperator.NextLineOperator(), ((PdfOperator.NextLineShowTextOperator)currentItem).Bytes));
}
else if (currentItem is PdfOperator.SpacingShowTextOperator)
{
PdfOperator.SpacingShowTextOperator qpOperationItem = (PdfOperator.SpacingShowTextOperator)currentItem;
// Spacing-and-show becomes word spacing, char spacing and a next-line text run, in that order.
itemList.Add(new PdfOperator.WordSpacingOperator(qpOperationItem.WordSpacing));
itemList.Add(new PdfOperator.CharSpacingOperator(qpOperationItem.CharSpacing));
itemList.Add(new PdfOperator.TextRun(new PdfOperator.NextLineOperator(), qpOperationItem.Bytes));
}
else if (currentItem is PdfOperator.ShowTextArrayOperator)
{
PdfOperator.ShowTextArrayOperator lqOperationItem = (PdfOperator.ShowTextArrayOperator)currentItem;
itemList.Add(new PdfOperator.TextRun(lqOperationItem));
}
else if (currentItem is ITextPositionOperator)
{
ITextPositionOperator nameOperationItem = (ITextPositionOperator)currentItem;
// A positioning operator is paired with the operator after it: show-text joins it in one text run;
// anything else yields a run with no bytes, and that operator is dispatched and added after it.
PdfOperator cn2OperationItem = this.ReadOperator(resources);
if (cn2OperationItem is PdfOperator.ShowTextOperator)
{
itemList.Add(new PdfOperator.TextRun(nameOperationItem, ((PdfOperator.ShowTextOperator)cn2OperationItem).Bytes));
}
else
{
itemList.Add(new PdfOperator.TextRun(nameOperationItem, null));
GraphicsState.Dispatch(cn2OperationItem, resources);
itemList.Add(cn2OperationItem);
}
}
else if (currentItem is PdfOperator.ShowTextOperator)
{
// Show-text with no positioning before it gets a run with a null position.
itemList.Add(new PdfOperator.TextRun(null, ((PdfOperator.ShowTextOperator)currentItem).Bytes));
}
else
itemList.Add(currentItem);

}
}
return itemList.ToArray();
}

}

}
}
