/*
 * Keeps a document's cross-reference table: parsed xref sections (plain tables and xref streams)
 * are merged into one list of entries indexed by object number, with a free list and a dirty flag
 * per object. Callers add each parsed section with AddSection and then call Rebuild, which orders
 * the sections by their Prev chain and XRefStm links and lets newer sections overwrite older
 * entries. AllocateObject, ReleaseObject and MarkDirty then change entries and flags, and all of
 * them need Rebuild to have run first. Write turns the dirty entries (or every entry when not
 * incremental) into "xref" subsections, fills in offsets from the written objects, and records the
 * result as a new section. XrefEntry tags its three kinds with BlendMode values: Normal is free,
 * Multiply is used and Screen is compressed. The file also holds the null, number and name object
 * types.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using VELTELIX.Base;

namespace Pdf.Internal
{
    /// <summary>
    /// The null token; it resolves to a C# null rather than to itself, so code reading Resolved
    /// sees no object.
    /// </summary>
    public class PdfNull : PdfRawToken
    {
        internal PdfNull()
            : base("null")
        {
        }

        public override PdfObject2 DeepCopy()
        {
            return CopyOwnerTo(new PdfNull());
        }

        public override PdfObject2 Resolved
        {
            get { return null; }
        }
    }

    /// <summary>
    /// Entry list, dirty flags and free-list tail stay null or zero until Rebuild creates them, so
    /// every method that reads them depends on Rebuild having run.
    /// </summary>
    internal class XrefTable
    {
        /// <summary>
        /// Parsed or written sections; Rebuild sorts them oldest first.
        /// </summary>
        private List<XrefSection> sections = new List<XrefSection>();
        /// <summary>
        /// Merged entries indexed by object number; slots with no entry in any section stay null.
        /// </summary>
        private List<XrefEntry> entries;
        /// <summary>
        /// Parallel to entries, so both lists must always grow together; a true flag means the
        /// entry goes into the next incremental write.
        /// </summary>
        private List<bool> dirty;
        /// <summary>
        /// Object number of the last free entry, whose NextFree is 0; new releases are appended
        /// here.
        /// </summary>
        private int lastFree;

        /// <summary>
        /// Contains uses reference equality here, so adding the same instance twice keeps one copy.
        /// </summary>
        public void AddSection(XrefSection section)
        {
            if (!sections.Contains(section)) sections.Add(section);
        }

        public void Rebuild(PdfDocumentCore document)
        {
            // A lone table whose only subsection starts above 0 is treated as starting at object
            // 0, so its first entry becomes the free-list head.
            if (sections.Count == 1 && sections[0].SubsectionCount == 1 && sections[0][0].FirstObject != 0)
                sections[0][0].SetFirstObject(0);
            // No sections means a new document: a trailer with Size 1 and a table whose only entry
            // is free object 0 with generation 65535, marked dirty so it gets written.
            if (sections.Count == 0)
            {
                XrefSubsection first = new XrefSubsection(0);
                first.AddEntry(XrefEntry.CreateFree(0, 65535));
                List<XrefSubsection> subsections = new List<XrefSubsection>();
                PdfDictionary trail = new PdfDictionary();
                trail["Size"] = new PdfNumber(1);
                XrefSection hdrInfo = new XrefSection(-1, trail, subsections);
                this.sections.Add(hdrInfo);
                this.entries = new List<XrefEntry>();
                this.entries.Add(XrefEntry.CreateFree(0, 65535));
                this.dirty = new List<bool>();
                this.dirty.Add(true);
            }
            else
            {
                foreach (XrefSection info in this.sections)
                {
                    int xrefStmOffset = int.MinValue;
                    // A trailer with XRefStm points at an xref stream that supplements this
                    // section; the stream is linked back to it through mainSection so that sorting
                    // places the two together.
                    PdfNumber intNum = info.Trailer["XRefStm"].Resolved as PdfNumber;
                    if (intNum != null)
                    {
                        xrefStmOffset = intNum.IntValue;
                        XrefSection xrefStm = null;
                        foreach (XrefSection info1 in this.sections)
                        {
                            // ListIndex of the stream's trailer is compared with the XRefStm
                            // offset, and the section itself is skipped.
                            if (info1 != info && info1.Trailer.TypeName == "XRef" && info1.Trailer.ListIndex == xrefStmOffset)
                            {
                                xrefStm = info1;
                                break;
                            }
                        }
                        // Worked example: with XRefStm 5000 and XRef streams whose ListIndex
                        // values are 4990 and 7000, the distances are 10 and 2000, so the one at
                        // 4990 is chosen.
                        if (xrefStm == null)
                        {
                            // Not found. Maybe the parser messed it up. Try to find it
                            // by assuming the xref stream with the closest offset is
                            // the xrefStm.
                            List<SectionDistance> candidates = new List<SectionDistance>();
                            foreach (XrefSection info2 in this.sections)
                            {
                                if (info2.Trailer.TypeName == "XRef")
                                    candidates.Add(new SectionDistance(info2, xrefStmOffset));
                            }
                            if (candidates.Count > 0)
                            {
                                candidates.Sort();
                                xrefStm = candidates[0].Section;
                            }
                        }
                        if (xrefStm != null) xrefStm.mainSection = info;
                    }
                }
                // The last section in the list starts the Prev chain with chainIndex equal to the
                // section count, and each section reached through Prev gets one less; the walk
                // stops at a Prev of 0 or less, or at a Prev that matches no section's Offset.
                XrefSection h = this.sections[this.sections.Count - 1];
                h.chainIndex = this.sections.Count;
                while (h != null)
                {
                    if (h.PrevOffset <= 0)
                        break;
                    XrefSection previous = null;
                    foreach (XrefSection h1 in this.sections)
                    {
                        if (h1.Offset == h.PrevOffset)
                        {
                            previous = h1;
                            previous.chainIndex = h.chainIndex - 1;
                            break;
                        }
                    }
                    h = previous;
                }
                // Sorting uses XrefSection.Compare, so the newest section ends up last and each
                // XRefStm stream sits right after its main section.
                this.sections.Sort();
                h = this.sections[this.sections.Count - 1];
                // Size is read from the newest plain trailer; without it, Size is one past the
                // highest object number the document reports.
                if (h.mainSection != null) h = h.mainSection;
                int size = 0;
                if (h.Trailer.HasKey("Size")) size = ((PdfNumber)h.Trailer["Size"]).IntValue;
                else
                {
                    size = document.GetMaxObjectNumber() + 1;
                }
                // Slots are pre-sized to Size with null entries and false dirty flags.
                this.entries = new List<XrefEntry>(new XrefEntry[size]);
                this.dirty = new List<bool>(new bool[size]);
                // Sections are applied in sorted order, so a newer section's entry for an object
                // number replaces the older one.
                foreach (XrefSection j in this.sections)
                {
                    for (int i = 0; i < j.SubsectionCount; i++)
                    {
                        XrefSubsection k = j[i];
                        for (int j2 = 0; j2 < k.EntryCount; j2++)
                        {
                            int index = k.FirstObject + j2;
                            XrefEntry entry = k[j2];
                            // Entries numbered beyond Size still fit, because both lists are
                            // padded with nulls and clean flags up to that index.
                            if (index > this.entries.Count - 1)
                            {
                                while (this.entries.Count < index + 1)
                                {
                                    this.entries.Add(null);
                                    this.dirty.Add(false);
                                }
                            }
                            this.entries[index] = entry;
                        }
                    }
                }
                // Follows the free list from object 0 to its end to find lastFree; example: 0→3,
                // 3→5, 5→0 leaves lastFree at 5. The walk also stops at a pointer that is out of
                // range or that names a null or non-free slot.
                int steps = 0;
                XrefEntry freeEntry = this.entries[0];
                int reused = -1;
                if (freeEntry != null)
                {
                    while (freeEntry.NextFree != 0)
                    {
                        // lastFree still holds its value from an earlier Rebuild here; the first
                        // time it is positive while walking a reusable entry (generation below
                        // 65535), it is kept in reused.
                        if (this.lastFree > 0 && freeEntry.Generation < 65535 && reused < 0)
                            reused = this.lastFree;
                        if (freeEntry.NextFree >= this.entries.Count)
                            break;
                        if (this.entries[freeEntry.NextFree] == null)
                        {
                            break;
                        }
                        if (this.entries[freeEntry.NextFree].Kind != BlendMode.Normal)
                        {
                            break;
                        }
                        this.lastFree = freeEntry.NextFree;
                        freeEntry = this.entries[this.lastFree];
                        steps++;
                        // A walk with at least as many steps as there are entries must have
                        // looped, so the list is rejected.
                        if (steps >= this.entries.Count)
                            throw new Exception("Invalid free object list.");
                    }

                }
                // If reused was found and the head points elsewhere, the head is rewritten to
                // point at it.
                if (reused > 0 && this.entries[0].NextFree != reused)
                    this.entries[0] = XrefEntry.CreateFree(reused, 65535);
                // The tail becomes the end of the list with next 0 and generation 65535; with no
                // free list lastFree is 0, so this rewrites the head instead.
                this.entries[this.lastFree] = XrefEntry.CreateFree(0, 65535);
            }
        }
        /// <summary>
        /// Pairs an xref stream section with its distance from a wanted offset, so sorting a list
        /// of these puts the closest one first.
        /// </summary>
        private class SectionDistance : IComparable<SectionDistance>
        {
            private XrefSection section;
            private int distance;

            public SectionDistance(XrefSection section, int offset) {
                this.section = section;
                distance = Math.Abs(section.Trailer.ListIndex - offset);
            }

            public XrefSection Section
            {
                get { return section; }
            }

            public int CompareTo(SectionDistance other)
            {
                // Ascending by distance; subtraction is fine because both distances are
                // non-negative ints.
                return distance - other.distance;
            }
        }

        /// <summary>
        /// Appends an object to the end of the free list. Object 0 and numbers outside the table
        /// are rejected, and an entry that is already free is left unchanged.
        /// </summary>
        public void ReleaseObject(int number)
        {
            if (this.entries == null)
                throw new InvalidOperationException();
            if (number < 1 || number >= this.entries.Count)
                throw new System.ArgumentException("object number out of range");
            XrefEntry j = this.entries[number];
            if (!(j == null || j.Kind != BlendMode.Normal))
                return;
            // The old tail keeps its generation and now points at the released number; when
            // lastFree is 0, that old tail is the head.
            XrefEntry j2 = this.entries[this.lastFree];
            this.entries[this.lastFree] = XrefEntry.CreateFree(number, j2.Generation);
            // The freed entry gets the next generation (1 for a slot that had no entry), so a
            // later reuse gets a new key; example: used generation 2 becomes free generation 3.
            this.entries[number] = XrefEntry.CreateFree(0, j == null ? 1 : j.Generation + 1);
            this.dirty[this.lastFree] = true;
            this.dirty[number] = true;
            this.lastFree = number;
        }

        /// <summary>
        /// Reuses the first free number after the head if there is one; otherwise it appends a new
        /// number with generation 0. Either way the entry is marked used with offset -1 until Write
        /// fills in the real offset.
        /// </summary>
        public PdfObjectKey AllocateObject()
        {
            if (this.entries == null)
                throw new InvalidOperationException();

            int free = this.entries[0].NextFree;
            if (free > 0)
            {
                XrefEntry i = this.entries[free];
                // The reused slot keeps the generation it was given when freed, and that
                // generation goes into the returned key.
                this.entries[free] = XrefEntry.CreateUsed(-1, i.Generation);
                this.entries[0] = XrefEntry.CreateFree(i.NextFree, 65535);
                // Taking the tail empties the list, so the head (object 0) becomes the tail again.
                if (free == this.lastFree) this.lastFree = 0;
                this.dirty[free] = true;
                this.dirty[0] = true;
                return new PdfObjectKey(free, i.Generation);
            }
            XrefEntry k = XrefEntry.CreateUsed(-1, 0);
            PdfObjectKey j = new PdfObjectKey(this.entries.Count, 0);
            this.entries.Add(k);
            this.dirty.Add(true);
            return j;
        }

        public void MarkDirty(PdfObjectKey key)
        {
            // An object not numbered yet (a new document) or not by this table (a document loaded whole, which is
            // renumbered on saving) is written whole anyway.
            if (key == null || key.Number >= this.dirty.Count) return;
            this.dirty[key.Number] = true;
        }

        /// <summary>
        /// Marks the object's own indirect key; a direct object has no key and is skipped by the
        /// other overload.
        /// </summary>
        public void MarkDirty(PdfObject2 obj)
        {
            this.MarkDirty(obj.IndirectObject);
        }

        /// <summary>
        /// No range check: numbers outside the table raise the list's own exception.
        /// </summary>
        public XrefEntry GetEntry(int number)
        {
            return this.entries[number];
        }

        /// <summary>
        /// Lists keys for dirty entries that are in use or compressed. The generation comes from
        /// the given map, or 0 when the map has no entry for that number.
        /// </summary>
        public PdfObjectKey[] GetUsedEntries(Dictionary<int, int> generations)
        {
            List<PdfObjectKey> lh = new List<PdfObjectKey>();
            for (int i = 0; i < this.dirty.Count; i++)
            {
                if (this.dirty[i] && this.entries[i].Kind != BlendMode.Normal)
                {
                    int j = ((0));
                    generations.TryGetValue(i, out j);
                    PdfObjectKey k = new PdfObjectKey(i, j);
                    lh.Add(k);
                }
            }
            return lh.ToArray();
        }

        /// <summary>
        /// Writes the "xref" keyword and its subsections but not the trailer; the trailer is only
        /// given Size and, for incremental writes, Prev. objects must hold every in-use entry that
        /// is written, keyed by number and generation, with each object's ListIndex already set to
        /// its written position.
        /// </summary>
        public void Write(ContentWriter writer, bool incremental, Dictionary<PdfObjectKey, LinkedListNode<PdfObject2>> objects, Dictionary<int, int> generations, PdfDictionary trailer)
        {
            List<int> missing = new List<int>();
            for (int i = 0; i < this.dirty.Count; i++)
            {
                // An incremental write covers only dirty entries, and a full write covers every
                // entry.
                if (this.dirty[i] || !incremental)
                {
                    XrefEntry entry = this.entries[i];
                    if (entry == null)
                        missing.Add(i);
                    else if (entry.Kind != BlendMode.Normal)
                    {
                        PdfObjectKey tempRefStm = new PdfObjectKey(i, entry.Generation);
                        // An in-use entry with no object under the same number and generation
                        // counts as missing.
                        if (!objects.ContainsKey(tempRefStm))
                            missing.Add(i);
                    }
                }
            }
            // Missing numbers are freed before anything is written, which also marks them dirty so
            // their free entries are written in the second pass.
            for (int i2 = 0; i2 < missing.Count; i2++)
            {
                this.ReleaseObject(missing[i2]);
            }
            // Size counts every slot, including free and null ones.
            trailer["Size"] = new PdfNumber(this.entries.Count);
            if (incremental)
            {
                int prev = -1;
                // Prev takes the offset of the newest section with a positive offset; sections
                // that Write added carry -1 and are passed over.
                for (int i = this.sections.Count - 1; i >= 0; i--)
                {
                    XrefSection info = this.sections[i];
                    if (info.Offset > 0)
                    {
                        prev = info.Offset;
                        break;
                    }
                }
                if (prev > 0)
                    trailer["Prev"] = new PdfNumber(prev);
            }
            int last = -1;
            XrefSubsection subsection = null;
            List<XrefSubsection> list = new List<XrefSubsection>();
            for (int j = 0; j < this.dirty.Count; j++)
            {
                if (this.dirty[j] || !incremental)
                {
                    XrefEntry entry2 = this.entries[j];
                    if (entry2.Kind != BlendMode.Normal)
                    {
                        PdfObjectKey tempRefStm2 = new PdfObjectKey(j, entry2.Generation);
                        PdfObject2 obj = objects[tempRefStm2].Value;
                        // Used and compressed entries are written as used entries at the object's
                        // ListIndex, and the table keeps that converted entry.
                        entry2 = XrefEntry.CreateUsed(obj.ListIndex, entry2.Generation);
                        this.entries[j] = entry2;
                    }
                    // Runs of consecutive numbers share one subsection; example: dirty numbers 0,
                    // 1, 2, 7, 8 give subsections "0 3" and "7 2".
                    if (j != last + 1)
                    {
                        if (subsection != null)
                            list.Add(subsection);
                        subsection = new XrefSubsection(j);
                        subsection.AddEntry(entry2);
                    }
                    else
                    {
                        if (subsection == null)
                            subsection = new XrefSubsection(j);
                        subsection.AddEntry(entry2);
                    }
                    last = j;
                    this.dirty[j] = false;
                }
            }
            if (subsection != null)
                list.Add(subsection);
            writer.WriteLine("xref");
            foreach (XrefSubsection info2 in list)
                info2.Write(writer);
            // After a full write, the older sections no longer describe the file, so the new
            // section replaces them.
            if (!incremental)
                this.sections.Clear();
            this.AddSection(new XrefSection(-1, trailer, list));
        }
    }


    /// <summary>
    /// One parsed or written cross-reference section: its file offset, its trailer (or xref stream
    /// dictionary) and its subsections. mainSection and chainIndex are set by XrefTable.Rebuild and
    /// are used only for ordering.
    /// </summary>
    internal class XrefSection : IComparable<XrefSection>
    {
        private int offset;
        private int prevOffset;
        private PdfDictionary trailer;
        private List<XrefSubsection> subsections;
        private bool loaded;
        /// <summary>
        /// Plain-table section whose XRefStm names this stream; null for any other section.
        /// </summary>
        internal XrefSection mainSection;
        /// <summary>
        /// Position on the Prev chain, where a higher value is newer; -1 means the section is not
        /// on the chain.
        /// </summary>
        internal int chainIndex;

        public XrefSection(int offset, PdfDictionary trailer, List<XrefSubsection> subsections) {
            prevOffset = -1;
            chainIndex = -1;
            this.offset = offset;
            this.trailer = trailer;
            this.subsections = subsections;
            if (subsections == null) this.subsections = new List<XrefSubsection>();
            // Prev is read directly as a number; if it is missing or has another type, prevOffset
            // stays -1.
            PdfNumber a = trailer["Prev"] as PdfNumber;
            if (a != null) prevOffset = a.IntValue;
        }

        public int Offset
        {
            get { return offset; }
        }

        public PdfDictionary Trailer
        {
            get { return trailer; }
        }

        public int SubsectionCount
        {
            get { return subsections.Count; }
        }

        public XrefSubsection this[int index]
        {
            get { return subsections[index]; }
        }

        public int PrevOffset {
            get { return prevOffset; }
        }

        /// <summary>
        /// A stream with a main section sorts just after that section (1 against it, or compared as
        /// its main section against others). Sections on the Prev chain are ordered by chainIndex,
        /// and the rest fall back to prevOffset. Example: A with chainIndex 1, B with 2, and stream
        /// S with main section B gives A, B, S.
        /// </summary>
        private static int Compare(XrefSection x, XrefSection y) {
            if (x.mainSection != null && y.mainSection != null)
                return Compare(x.mainSection, y.mainSection);
            else if (x.mainSection != null && x.mainSection == y)
                return 1;
            else if (x.mainSection != null)
                return Compare(x.mainSection, y);
            else if (y.mainSection != null && x == y.mainSection)
                return -1;
            else if (y.mainSection != null)
                return Compare(x, y.mainSection);
            else if (x.chainIndex >= 0 && y.chainIndex >= 0)
                return x.chainIndex - y.chainIndex;
            return x.prevOffset - y.prevOffset;
        }

        /// <summary>
        /// Only an unloaded section whose trailer is an XRef stream is parsed; plain tables keep
        /// the subsections they were built with.
        /// </summary>
        public void Load() {
            bool parsefinished = this.loaded;
            if (parsefinished) return;
            PdfStream strm = this.trailer as PdfStream;
            if (strm == null) return;
            if (strm.TypeName != "XRef") return;
            PdfArray exc;
            exc = StreamHelper.GetXrefIndex(strm);
            // Without an index array from StreamHelper, parsing is handed to LazyLoader.Run;
            // otherwise the stream is parsed at once.
            if (exc == null)
            {
                VELTELIX.Base.Action ac2 = delegate() { ParseStream(strm); };
                LazyLoader.Run(ac2);
            }
            else
            {
                ParseStream(strm);
            }
        }
 

        /// <summary>
        /// Reads the decoded stream as fixed-width records whose three fields have the byte widths
        /// given by W. Index holds pairs of first object number and count, and each pair becomes
        /// one subsection filled in stream order.
        /// </summary>
        private void ParseStream(PdfStream stream)
        {
            RewindableStream ms = stream.ToReader(false);
            PdfArray W = (PdfArray)stream["W"];
            PdfArray Index = stream["Index"] as PdfArray;
            if (Index == null)
            {
                // A missing Index means one subsection covering objects 0 up to Size - 1.
                Index = new PdfArray(new PdfObject2[] { new PdfNumber(0), (PdfNumber)stream["Size"].DeepCopy() });
            }
            int w1 = ((PdfNumber)W[0]).IntValue;
            int w2 = ((PdfNumber)W[1]).IntValue;
            int w3 = ((PdfNumber)W[2]).IntValue;
            int w4 = w1 + w2 + w3;
            List<XrefSubsection> sub = new List<XrefSubsection>();
            byte[] xrefEntryData = new byte[w4];
            for (int k = 0; k < Index.Count / 2; k++)
            {
                int i = ((PdfNumber)Index[k * 2]).IntValue;
                int j = ((PdfNumber)Index[k * 2 + 1]).IntValue;
                XrefSubsection subsec = new XrefSubsection(i);
                sub.Add(subsec);
                for (int l = 0; l < j; l++)
                {
                    ms.ReadBytes(xrefEntryData);
                    // A first-field width of 0 means the type is omitted and defaults to 1 (in
                    // use).
                    int c = 1;
                    if (w1 > 0)
                    {
                        c = 0;
                        for (int m = 0; m < w1; m++)
                        {
                            // Fields are big-endian: with W [1 2 1], the bytes 01 00 1F 00 give
                            // type 1, field two 31 and field three 0, so the entry is in use at
                            // offset 31 with generation 0.
                            c += (xrefEntryData[m] & 255) << (8 * (w1 - m - 1));
                        }
                    }
                    int d = 0;
                    for (int n = 0; n < w2; n++)
                    {
                        d += (xrefEntryData[n + w1] & 255) << (8 * (w2 - n - 1));
                    }
                    int o = 0;
                    for (int p = 0; p < w3; p++)
                    {
                        o += (xrefEntryData[p + w1 + w2] & 255) << (8 * (w3 - p - 1));
                    }
                    XrefEntry entry;
                    // Type 0 gives a free entry (next free, generation), type 1 a used entry
                    // (offset, generation) and type 2 a compressed entry (object stream number,
                    // index in that stream).
                    switch (c)
                    {
                        case (0):
                            entry = XrefEntry.CreateFree(d, o);
                            subsec.AddEntry(entry);
                            break;
                        case (1):
                            entry = XrefEntry.CreateUsed(d, o);
                            subsec.AddEntry(entry);
                            break;
                        case (2):
                            entry = XrefEntry.CreateCompressed(d, o);
                            subsec.AddEntry(entry);
                            break;
                    }
                    i++;
                }
            }
            // The parsed list replaces the existing subsections, and loaded stops Load from
            // parsing the same stream again.
            subsections = sub;
            loaded = true;
        }

        public int CompareTo(XrefSection other)
        {
            return Compare(this, other);
        }
    }

    /// <summary>
    /// A run of consecutive entries starting at FirstObject; entry i describes object FirstObject +
    /// i.
    /// </summary>
    internal class XrefSubsection
    {
        private int firstObject;
        private List<XrefEntry> entries = new List<XrefEntry>();
        public XrefSubsection(int firstObject) {
            this.firstObject = firstObject;
        }

        public int FirstObject { get { return firstObject; } }

        public int EntryCount {
            get { return entries.Count; }
        }

        public void AddEntry(XrefEntry entry) {
            entries.Add(entry);
        }

        public XrefEntry this[int index]
        {
            get { return entries[index]; }
        }

        internal void SetFirstObject(int number)
        {
            firstObject = number;
        }

        /// <summary>
        /// Writes the "first count" header followed by one fixed-width line per entry. Any used
        /// entry that still has offset -1 from AllocateObject stops the write with an exception.
        /// </summary>
        public void Write(ContentWriter writer)
        {
            writer.WriteLine("{0} {1}", new object[] { firstObject, entries.Count });

            foreach (XrefEntry e in entries)
            {
                if (e.Number < 0)
                {
                    throw new Exception("Unresolved xref entry");
                }
                // Example: a used entry at offset 1234 with generation 0 is written as "0000001234
                // 00000 n"; a free entry puts its next-free number in the first column and gets
                // "f".
                writer.WriteLine("{0:0000000000} {1:00000} {2}", new object[] { e.Number, e.Generation, e.Kind == BlendMode.Normal ? "f" : "n" });
            }
        }
    }

    /// <summary>
    /// Immutable entry built only through the three factories, each of which stores its two numbers
    /// in the same pair of fields.
    /// </summary>
    internal class XrefEntry
    {
        private BlendMode kind;
        /// <summary>
        /// Offset for used entries, next free number for free ones, and object stream number for
        /// compressed ones; Number, NextFree and StreamNumber all read this field.
        /// </summary>
        private int number;
        /// <summary>
        /// Generation for used and free entries, and the index inside the object stream for
        /// compressed ones.
        /// </summary>
        private int value;
        
        private XrefEntry()
        {
        }

        public static XrefEntry CreateUsed(int offset, int generation)
        {
            XrefEntry sz = new XrefEntry();
            sz.kind = BlendMode.Multiply;
            sz.number = offset;
            sz.value = generation;
            return sz;
        }

        public static XrefEntry CreateFree(int nextFree, int generation)
        {
            XrefEntry entry = new XrefEntry();
            entry.kind = BlendMode.Normal;
            entry.number = nextFree;
            entry.value = generation;
            return entry;
        }

        public static XrefEntry CreateCompressed(int streamNumber, int streamIndex)
        {
            XrefEntry entry = new XrefEntry();
            entry.kind = BlendMode.Screen;
            entry.number = streamNumber;
            entry.value = streamIndex;
            return entry;
        }

        public BlendMode Kind
        {
            get { return kind; }
        }

        public int Number
        {
            get { return number; }
        }

        public int NextFree
        {
            get { return number; }
        }

        public int Generation
        {
            get
            {
                // Compressed entries report generation 0 because their second field holds the
                // stream index.
                return kind == BlendMode.Screen ? ((0)) : value;
            }
        }

        public int StreamNumber
        {
            get
            {
                return number;
            }
        }

        public int StreamIndex
        {
            get
            {
                return value;
            }
        }

        public override string ToString()
        {
            switch (kind)
            {
                case BlendMode.Normal:
                    return string.Format("Free, next={0}, gen={1}", NextFree, Generation);
                case BlendMode.Multiply:
                    return string.Format("Used, offset={0}, gen={1}", Number, Generation);
                case BlendMode.Screen:
                    return string.Format("Compressed, stream={0}, index={1}", StreamNumber, StreamIndex);
            }
            // Reached only for a kind that none of the factories sets.
            return null;
        }

        public string Describe(int index)
        {
            return string.Format("{0}, {1}", index, ToString());
        }
    }

    /// <summary>
    /// Holds either an int or a float; each setter clears the other value, so which field is set
    /// tells ToString how to format the number.
    /// </summary>
    public class PdfNumber : PdfObject2
    {
        private int? intValue;
        private float? floatValue;
        
        public PdfNumber() {
        }

        public PdfNumber(int value) {
            intValue = new int?(value);
        }

        public PdfNumber(float value) {
            floatValue = new float?(value);
        }

        public int IntValue
        {
            get
            {
                // A float is truncated toward zero, so 2.9 reads as 2; a number built with the
                // parameterless constructor has neither value until one is set.
                return intValue.HasValue ? intValue.Value : ((int)floatValue.Value);
            }
            set
            {
                intValue = new int?(value);
                floatValue = null;
            }
        }

        public float FloatValue
        {
            get
            {
                // An int is widened to float, which can lose precision above 2^24.
                return floatValue.HasValue ? floatValue.Value : intValue.Value;
            }
            set
            {
                floatValue = new float?(value);
                intValue = null;
            }
        }

        /// <summary>
        /// Both nullable fields are copied, so the copy keeps the int or float form.
        /// </summary>
        public override PdfObject2 DeepCopy()
        {
            PdfNumber number = new PdfNumber();
            number.floatValue = this.floatValue;
            number.intValue = this.intValue;
            return CopyOwnerTo(number);
        }

        public static bool AlmostEqual(float a, float b)
        {
            // Absolute tolerance of 0.00001, which does not scale with the size of the numbers.
            return Math.Abs(a - b) < 0.00001;
        }

        public static bool IsZero(float value)
        {
            return AlmostEqual(value, ((0)));
        }

        public static bool IsOne(float value)
        {
            return AlmostEqual(value, 1f);
        }

        public static int IntOr(object value, int defaultValue)
        {
            return value is PdfNumber ? ((PdfNumber)value).IntValue : defaultValue;
        }

        public static float FloatOr(object value, float defaultValue)
        {
            return value is PdfNumber ? ((PdfNumber)value).FloatValue : defaultValue;
        }

        /// <summary>
        /// Ints are written in the invariant culture. Floats use the invariant culture too, but
        /// exponent notation, which PDF numbers cannot use, is replaced with five fixed decimals.
        /// </summary>
        public override string ToString()
        {
            if (intValue.HasValue)
                return intValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            else
            {
                string str = floatValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (str.ToLower().IndexOf("e") >= 0)
                    str = floatValue.Value.ToString("f5", System.Globalization.CultureInfo.InvariantCulture);
                // Example: 1E-06 contains "e", so it becomes "0.00000" in fixed form and is then
                // written as "0".
                if (str == "0.00000")
                    str = "0";
                return str;
            }
        }

        internal override void WriteBody(ContentWriter writer)
        {
            writer.Write(ToString());
        }
    }

    /// <summary>
    /// A name object; ToString gives the raw name, and only WriteBody adds the slash and the
    /// escaping.
    /// </summary>
    public class PdfName : PdfObject2
    {
        private string name;

        public PdfName(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        public override PdfObject2 DeepCopy()
        {
            return this.CopyOwnerTo(new PdfName(this.name));
        }

        /// <summary>
        /// Letters, digits and regular name characters are kept as they are, and every other
        /// character becomes "#" followed by NameCharacters.ToHex of it; a null or empty name gives
        /// an empty string.
        /// </summary>
        internal static string EscapeName(string name)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(name))
            {
                char[] charArray = name.ToCharArray();
                foreach (char c in charArray)
                {
                    if (NameCharacters.IsLetterOrDigit(c) || NameCharacters.IsRegularNameChar(c))
                        sb.Append(c);
                    else
                    {
                        sb.Append("#");
                        sb.Append(NameCharacters.ToHex(c));
                    }
                }
            }
            return sb.ToString();
        }

        internal override void WriteBody(ContentWriter writer)
        {
            writer.Write("/" + EscapeName(name));
        }
    }
}
