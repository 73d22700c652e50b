using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using VELTELIX.Pdf;
namespace Pdf.Internal
{
    // PDF document.
    public class PdfDocumentCore : VELTELIX.Base.BaseObject, ITreeNode
    {
        private PdfDictionary catalog;
        private PdfObjectKey infoKey;
        private PdfObjectKey rootKey;
        private PdfDictionary infoDictionary;
        private PdfArray documentId;
        private string filePath;
        private bool incrementalUpdate;
        internal bool isFlagged;
        internal float pdfVersion = 1.4f;
        internal XrefTable objectTable = new XrefTable();
        private Dictionary<PdfObjectKey, LinkedListNode<PdfObject2>> objectNodes = new Dictionary<PdfObjectKey, LinkedListNode<PdfObject2>>();
        private ObjectSet<PdfObject2> objectSet = new ObjectSet<PdfObject2>();
        private Dictionary<int, int> generations = new Dictionary<int, int>();
        private List<PdfObject2> trailers = new List<PdfObject2>();
        private LinkedList<PdfObject2> objects = new LinkedList<PdfObject2>();
        private PdfDocumentCore.PdfOutlineNode outlineRoot;
        private LinkedListNode<PdfObject2> lastLoadedNode;
        private PdfDocumentSecurity security;
        private bool recovered;
        private PdfDictionary unencryptedDictionary;
        private bool isCopy;
        private List<StructTreeRebuilder> structTrees;

        public PdfDocumentCore(bool initialize)
        {
            if (initialize) BuildDocument(null);
        }

        public PdfDocumentCore()
            : this(true)
        {
        }

        public PdfDocumentCore(System.IO.Stream stream, PdfDocumentSecurity documentSecurity, bool incremental, bool parserFlag)
        {
            if (documentSecurity != null) security = documentSecurity.Copy();
            Load(stream, incremental, parserFlag);
        }

        public PdfDocumentCore(System.IO.Stream stream, PdfDocumentSecurity documentSecurity)
                : this(stream, documentSecurity, false, false)
        {
        }

        public PdfDocumentCore(string path, PdfDocumentSecurity documentSecurity = null)
        {
            if (documentSecurity != null) security = documentSecurity.Copy();
            Load(path);
        }

        internal System.Collections.Generic.IEnumerable<PdfObject2> GetObjects()
        {
            return objects;
        }

        internal System.Collections.Generic.IEnumerable<PdfObject2> GetTrailers()
        {
            return trailers;
        }

        internal void AddObject(PdfObject2 obj)
        {
            System.Collections.Generic.LinkedListNode<PdfObject2> node;
            node = objects.AddLast(obj);
            obj.ListLink = node;
            PdfObjectKey key;
            key = obj.IndirectObject;
            if (key != null)
            {
                System.Collections.Generic.LinkedListNode<PdfObject2> existing;
                existing = null;
                if (objectNodes.TryGetValue(key, out existing))
                {
                    bool wasCatalog;
                    wasCatalog = existing.Value == catalog;
                    RemoveObject(existing.Value);
                    if (wasCatalog) catalog = obj as PdfDictionary;
                }
                IndexNode(node);
            }

            objectSet.Add(obj);
        }

        public void RemoveObject(PdfObject2 obj)
        {
            if (obj == null) return;
            System.Collections.Generic.LinkedListNode<PdfObject2> node;
            node = obj.ListLink;
            if (node == null) return;
            PdfObjectKey key;
            key = obj.IndirectObject;
            if (key != null) objectNodes.Remove(key);
            if (node.Value == catalog) catalog = null;
            objectSet.Remove(node.Value);
            objects.Remove(node);
            obj.ListLink = null;
        }

        public void RemoveObject(int number)
        {
            PdfObject2 obj;
            obj = FindObject(number);
            if (obj != null) RemoveObject(obj);
        }

        /// <summary>
        /// Returns the catalog (root) dictionary.
        /// </summary>
        internal PdfDictionary Catalog
        {
            get
            {
                return catalog;
            }
        }

        /// <summary>
        /// Returns the document info dictionary.
        /// </summary>
        public PdfDictionary InfoDictionary
        {
            get
            {
                return infoDictionary;
            }
        }

        /// <summary>
        /// Returns the path where the document is loaded from. Returns null
        /// if the document is not loaded from a file.
        /// </summary>
        /// <remarks>
        /// This property is set when a PDF document file is loaded or
        /// saved using a file name. It returns null if the document is
        /// loaded/constructed in other ways (e.g. loaded from a stream
        /// instead of a file).
        /// </remarks>
        public string FilePath
        {
            get
            {
                return filePath;
            }
        }

        /// <summary>
        /// Returns the PDF object with the specified object key.
        /// Returns null if no such object is found.
        /// </summary>
        /// <param name="key">
        /// The object key.
        /// </param>
        public PdfObject2 FindObject(PdfObjectKey key)
        {
            System.Collections.Generic.LinkedListNode<PdfObject2> node;
            node = null;
            if (objectNodes.TryGetValue(key, out node)) return node.Value;
            else
                return null;
        }

        public PdfObject2 FindObject(int number)
        {
            return FindObject(new PdfObjectKey(number, 0));
        }

        public PdfDocumentSecurity Security
        {
            get
            {
                if (security == null) security = new PdfDocumentSecurity();
                return security;
            }
        }

        internal bool IsRecovered()
        {
            return recovered;
        }

        private void Load(System.IO.Stream stream, bool incremental, bool parserFlag)
        {
            incrementalUpdate = incremental;
            RewindableStream input;
            input = new RewindableStream(stream);
            StreamHelper parser;
            parser = new StreamHelper(this, input);
            parser.ReadFile(incremental, parserFlag, Security);
            BuildDocument(parser);
            recovered = parser.GetRecoveredObject() != null;
            unencryptedDictionary = parser.GetEncryptDictionary();
            if (recovered && !incremental)
            {
                recovered = false;
                RemoveObject(parser.GetRecoveredObject());
            }
        }

        private void Load(string path)
        {
            filePath = path;
            System.IO.FileStream stream;
            stream = System.IO.File.OpenRead(path);
            try
            {
                Load(stream, false, true);
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }
        }

        private void BuildDocument(StreamHelper parser)
        {
            trailers.Clear();
            objectTable.Rebuild(this);
            if (incrementalUpdate)
            {
                if (infoKey != null) infoDictionary = ((PdfDictionary)LoadObject(parser, infoKey.Number));
                LoadObject(parser, rootKey.Number);
                SetCatalog(null);
                PdfDictionary pages;
                pages = ((PdfDictionary)GetResolvedEntry(parser, catalog, "Pages"));
                GetResolvedEntry(parser, pages, "Kids");
                PdfDictionary outlines;
                outlines = GetResolvedEntry(parser, catalog, "Outlines") as PdfDictionary;
                if (outlines != null)
                {
                    outlineRoot = new PdfDocumentCore.PdfOutlineNode(this, parser, outlines);
                    if (!outlineRoot.IsIndirect || outlineRoot.Children.Length == 0)
                        outlineRoot = null;
                }
            }

            SetCatalog(null);
            new ObjectWalker(new FilterPredicate(ResolveReference)).Walk(this);
            if (incrementalUpdate)
            {
                lastLoadedNode = objects.Last;
            }
            else
            {
                if (infoKey != null)
                    infoDictionary = FindObject(infoKey) as PdfDictionary;
                if (infoDictionary == null)
                {
                    infoDictionary = new PdfDictionary();
                    AddObject(infoDictionary);
                }
                // Loaded whole, the document keeps its outline too: SetOutlines adds the new bookmarks to it.
                PdfDictionary outlines = catalog == null ? null : GetResolvedEntry(parser, catalog, "Outlines") as PdfDictionary;
                if (outlines != null) outlineRoot = new PdfDocumentCore.PdfOutlineNode(this, parser, outlines);
                if (outlineRoot != null && (!outlineRoot.IsIndirect || outlineRoot.Children.Length == 0)) outlineRoot = null;
            }

            InitializeStructureTree();
        }

        internal void SetCatalog(PdfDictionary newCatalog)
        {
            if (newCatalog != null) catalog = newCatalog;
            else if (catalog == null && rootKey != null) catalog = ((PdfDictionary)FindObject(rootKey));
        }

        internal int GetMaxObjectNumber()
        {
            PdfDocumentCore.PdfMaxNumberTracker tracker;
            tracker = new PdfDocumentCore.PdfMaxNumberTracker();
            tracker.maxNumber = -(1);
            new ObjectWalker(new FilterPredicate(tracker.VisitObject)).Walk(this);
            return tracker.maxNumber;
        }

        private PdfObject2 LoadObject(StreamHelper parser, int number)
        {
            int generation;
            generation = 0;
            generations.TryGetValue(number, out generation);
            PdfObjectKey key;
            key = new PdfObjectKey(number, generation);
            PdfObject2 obj;
            obj = FindObject(key);
            if (obj != null) return obj;
            XrefEntry entry;
            entry = objectTable.GetEntry(number);
            if (entry.Kind == BlendMode.Screen)
            {
                key = new PdfObjectKey(entry.StreamNumber, 0);
                PdfStream objectStream;
                objectStream = ((PdfStream)FindObject(key));
                if (objectStream == null)
                {
                    LoadObject(parser, entry.StreamNumber);
                    objectStream = ((PdfStream)FindObject(key));
                    StreamHelper.ReadObjectStream(this, objectStream);
                }

                return FindObject(new PdfObjectKey(number, 0));
            }
            else
            {
                parser.CurrentReader.Position = entry.Number;
                obj = parser.ReadIndirectObject();
                AddObject(obj);
                return obj;
            }
        }

        private PdfObject2 GetResolvedEntry(StreamHelper parser, PdfDictionary dictionary, string key)
        {
            PdfObject2 value;
            value = dictionary[key];
            PdfReference reference;
            reference = value as PdfReference;
            if (reference != null) return LoadObject(parser, reference.ReferencedObject.Number);
            else
                return value;
        }

        internal void RegisterTrailer(PdfDictionary trailer)
        {
            trailers.Add(trailer);
            PdfReference reference;
            reference = trailer["Info"] as PdfReference;
            if (reference != null)
            {
                PdfObjectKey infoObject;
                infoObject = reference.ReferencedObject;
                if (infoObject != null) infoKey = infoObject;
            }

            reference = trailer["Root"] as PdfReference;
            if (reference != null)
            {
                PdfObjectKey rootObject;
                rootObject = reference.ReferencedObject;
                if (rootObject != null) rootKey = rootObject;
            }

            if (documentId == null) documentId = trailer.GetDictionary<PdfArray>("ID", false);
        }

        private void IndexNode(System.Collections.Generic.LinkedListNode<PdfObject2> node)
        {
            PdfObject2 obj;
            obj = node.Value;
            objectNodes[obj.IndirectObject] = node;
            generations[obj.IndirectObject.Number] = obj.IndirectObject.Generation;
        }

        /// <summary>
        /// Only set this number when the PDF can support higher version.
        /// </summary>
        internal void SetVersion(float version)
        {
            if (version > pdfVersion) pdfVersion = version;
        }

        internal void Prune(bool pdfA, bool keepFontFiles, Endianness mode = Endianness.MergeFonts)
        {
            if (pdfA) keepFontFiles = true;
            if (!keepFontFiles)
            {
                foreach (PdfObject2 obj in GetObjects())
                {
                    PdfDictionary font;
                    font = obj as PdfDictionary;
                    if (font == null) continue;
                    if (font.TypeName != "Font" || (font.SubtypeName != "Type0" || font.GetString("Encoding") != "Identity-H" || (font.GetDictionary<PdfObject2> ("ToUnicode", false) == null)))
                        continue;

                    string baseFont;
                    baseFont = font.GetString("BaseFont");
                    if (FontSpecification.IsStandardFamily(baseFont)) continue;

                    font = CidFontBase.GetDescendantFont(font);
                    if (font == null) continue;
                    if (font.TypeName != "Font" || font.SubtypeName != "CIDFontType2" || font.GetString("CIDToGIDMap") != "Identity")
                        continue;

                    font = font.GetDictionary<PdfDictionary>("FontDescriptor", false);
                    if (font == null) continue;
                    font["FontFile2"] = null;
                }
            }

            PdfAConverter.Sanitize(catalog, pdfA);
            Dictionary<PdfObjectKey, PdfObject2> keyed;
            keyed = new Dictionary<PdfObjectKey, PdfObject2>();
            foreach (PdfObject2 obj in GetObjects())
            {
                if (obj.IndirectObject != null) keyed[obj.IndirectObject] = obj;
            }

            System.Collections.Generic.LinkedListNode<PdfObject2> node;
            node = objects.First;
            while (node != null)
            {
                System.Collections.Generic.LinkedListNode<PdfObject2> next;
                next = node.Next;
                PdfObject2 current;
                current = node.Value;
                if (current.IndirectObject != null && !keyed.ContainsKey(current.IndirectObject))
                {
                    RemoveObject(current);
                }

                node = next;
            }

            if (structTrees != null) StructTreeRebuilder.MergeStructTrees(this, structTrees.ToArray());
            ObjectWalker walker;
            walker = new ObjectWalker(new FilterPredicate(CollectReferenced));
            walker.Walk(catalog);
            walker.Walk(infoDictionary);
            if (ApplyFilter(mode))
            {
                walker = new ObjectWalker(null);
                walker.Walk(catalog);
                walker.Walk(infoDictionary);
            }

            node = objects.First;
            while (node != null)
            {
                System.Collections.Generic.LinkedListNode<PdfObject2> next;
                next = node.Next;
                if (!walker.WasReached(node.Value))
                {
                    RemoveObject(node.Value);
                }

                node = next;
            }

            generations.Clear();
            objectSet = new ObjectSet<PdfObject2>();
            objectTable = new XrefTable();
            objectNodes = new System.Collections.Generic.Dictionary<PdfObjectKey, System.Collections.Generic.LinkedListNode<PdfObject2>>();
            objectTable.Rebuild(this);
            RebuildIndex();
        }

        internal void RebuildIndex()
        {
            System.Collections.Generic.LinkedListNode<PdfObject2> node;
            node = objects.First;
            if (incrementalUpdate) node = lastLoadedNode.Next;
            while (node != null)
            {
                PdfObject2 obj;
                obj = node.Value;
                PdfObjectKey key;
                key = objectTable.AllocateObject();
                obj.SetOwner(key);
                generations[key.Number] = key.Generation;
                objectSet.Add(obj);
                objectNodes[key] = node;
                node = node.Next;
            }
        }

        internal void WriteTo(System.IO.Stream output)
        {
            ContentWriter writer;
            writer = null;
            int offset;
            offset = 0;
            if (incrementalUpdate)
            {
                output.Seek(0, System.IO.SeekOrigin.End);
                offset = ((int)(output.Position));
            }
            else
            {
                writer = new ContentWriter();
                if (pdfVersion < 1.5) pdfVersion = 1.4f;
                int major;
                major = ((int)(pdfVersion));
                int minor;
                minor = ((int)(System.Math.Round(((double)((pdfVersion - major) * 10)))));
                writer.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "%PDF-{0}.{1}", major, minor));
                writer.Write("%");
                writer.Write(211);
                writer.Write(244);
                writer.Write(204);
                writer.Write(225);
                writer.WriteLine();
                offset = writer.WriteTo(output);
            }

            PdfArray id;
            id = GetDocumentId();
            PdfDocumentSecurity documentSecurity;
            documentSecurity = Security;
            PdfDictionary encryptDictionary;
            encryptDictionary = documentSecurity.CreateEncryptDictionary(id);
            if (encryptDictionary != null)
            {
                encryptDictionary.EnsureOwnerFrom(this);
                AddObject(encryptDictionary);
            }
            else
            {
                documentSecurity = null;
            }

            if (objects.Count > 0)
            {
                if (incrementalUpdate)
                {
                    PdfObjectKey[] keys;
                    keys = objectTable.GetUsedEntries(generations);
                    foreach (PdfObjectKey key in keys)
                    {
                        PdfObject2 obj;
                        obj = FindObject(key);
                        obj.ListIndex = offset;
                        if (obj != encryptDictionary && obj != unencryptedDictionary)
                            writer = new ContentWriter(obj.IndirectObject, documentSecurity);
                        else
                            writer = new ContentWriter();
                        obj.WriteObject(writer);
                        offset += writer.WriteTo(output);
                        obj.listEndIndex = offset;
                    }
                }
                else
                {
                    for (System.Collections.Generic.LinkedListNode<PdfObject2> node = objects.First; node != null; node = node.Next)
                    {
                        PdfObject2 obj;
                        obj = node.Value;
                        obj.ListIndex = offset;
                        if (obj != encryptDictionary && obj != unencryptedDictionary)
                            writer = new ContentWriter(obj.IndirectObject, documentSecurity);
                        else
                            writer = new ContentWriter();
                        obj.WriteObject(writer);
                        offset += writer.WriteTo(output);
                        obj.listEndIndex = offset;
                    }
                }
            }

            writer = new ContentWriter();
            PdfDictionary trailer;
            trailer = new PdfDictionary();
            trailer["Root"] = new PdfReference(catalog);
            if (infoDictionary != null) trailer["Info"] = new PdfReference(infoDictionary);
            trailer["ID"] = id;
            if (encryptDictionary != null)
                trailer["Encrypt"] = new PdfReference(encryptDictionary);
            objectTable.Write(writer, incrementalUpdate, objectNodes, generations, trailer);
            writer.WriteLine("trailer");
            trailer.WriteObject(writer);
            writer.WriteLine("startxref");
            writer.WriteLine(string.Format("{0}", offset));
            writer.WriteLine("%%EOF");
            writer.WriteTo(output);
            if (encryptDictionary != null) RemoveObject(encryptDictionary);
        }

        /// <summary>
        /// Saves the PDF document to a specified location.
        /// </summary>
        /// <param name="path">A PDF file Path.</param>
        public void Save2(string path)
        {
            filePath = path;
            System.IO.FileStream stream;
            stream = new System.IO.FileStream(path, System.IO.FileMode.Create);
            try
            {
                WriteTo(stream);
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }
        }

        private PdfArray GetDocumentId()
        {
            if (documentId == null || documentId.Count < 2)
            {
                documentId = new PdfArray();
                documentId.Add(CreateIdString());
                documentId.Add(CreateIdString());
            }
            else
            {
                documentId[1] = CreateIdString();
            }

            ((PdfString)documentId[0]).UseHexEncoding();
            ((PdfString)documentId[1]).UseHexEncoding();
            return documentId;
        }

        private PdfString CreateIdString()
        {
            System.DateTime now;
            now = System.DateTime.Now;
            string seed = now.ToString("o");
            seed += new System.Random().Next().ToString();
            byte[] seedBytes = Encoding.UTF8.GetBytes(seed);
            PdfIdHasher hasher = new PdfIdHasher(seedBytes);
            return new PdfString(hasher.Result.Bytes);
        }

        public void Save3()
        {
            if (filePath == null) throw new System.Exception("This document has not been associated to a file yet. Please call Save(fileName) instead.");
            Save2(filePath);
        }

        internal void SetProducerInfo()
        {
            if (infoDictionary != null)
            {
                infoDictionary["Producer"] = new PdfString(string.Format("VELTELIX.Pdf {0}", PdfVersionInfo.GetVersion()));
                infoDictionary["Creator"] = new PdfString("VELTELIX.Pdf");
            }
        }

        internal void CopyObjects(bool excludeCatalog, PdfDocumentCore target, ObjectSet<PdfObject2> filter, Dictionary<PdfObject2, PdfObject2> objectMap)
        {
            target.isCopy = true;
            System.Collections.Generic.List<PdfObject2> copies = new System.Collections.Generic.List<PdfObject2>();
            foreach (PdfObject2 objCImport in GetObjects())
            {
                if (filter != null && !filter.Contains(objCImport)) continue;
                if (excludeCatalog)
                {
                    if (objCImport == infoDictionary || objCImport == catalog) continue;
                    var pageDictionary = objCImport as PdfDictionary;
                    if (pageDictionary != null && pageDictionary.TypeName == "Pages") continue;
                }

                PdfObject2 copy;
                copy = null;
                copy = objCImport.DeepCopy();
                if (excludeCatalog) copy.SetOwner(null);
                target.AddObject(copy);
                objectMap[objCImport] = copy;
                copies.Add(copy);
            }

            CopyObjectGraph(target, copies, objectMap);
        }

        internal void CopyObjectGraph(PdfDocumentCore target, System.Collections.Generic.IEnumerable<PdfObject2> copiedObjects, System.Collections.Generic.Dictionary<PdfObject2, PdfObject2> objectMap)
        {
            WalkObjects(copiedObjects, delegate(PdfReference objRef)
            {
                PdfObject2 mapped;
                mapped = null;
                PdfObject2 resolved;
                resolved = objRef.Resolved;
                bool result;
                result = true;
                if (!objectMap.TryGetValue(resolved, out mapped))
                {
                    if (resolved == infoDictionary)
                    {
                        mapped = target.infoDictionary;
                        result = false;
                    }
                    else if (resolved == catalog)
                    {
                        mapped = target.catalog;
                        result = false;
                    }
                }

                objRef.SetTarget(mapped);
                return result;
            });
        }

        internal delegate bool PdfReferenceCallback(PdfReference objRef);
        internal void WalkObjects(IEnumerable<PdfObject2> startObjects, PdfReferenceCallback callback)
        {
            new ObjectWalker(obj =>
            {
                var reference = obj as PdfReference;
                if (reference != null && reference.Resolved != null)
                {
                    if (!callback.Invoke(reference)) return false;
                }

                return true;
            }).Walk(startObjects);
        }

        /// <summary>
        /// Remaps duplicated images and Type0 fonts in a copied document.
        /// </summary>
        /// <returns>True if any reference was remapped.</returns>
        internal bool ApplyFilter(Endianness mode)
        {
            if (!isCopy) return false;
            bool rtn = false;
            ImageDeduplicator images;
            images = new ImageDeduplicator(this);
            Type0FontMerger fonts;
            fonts = new Type0FontMerger(this, mode);
            WalkObjects(objects, delegate(PdfReference objRef)
            {
                if (images.RemapReference(objRef) ||
                    fonts.RemapReference(objRef)) rtn = true;
                return true;
            });
            return rtn;
        }

        /// <summary>
        /// The passed objectMap receives all copied objects.
        /// The new document will only copy objects that are in the passed set.
        /// </summary>
        /// <param name="selection"></param>
        internal PdfDocumentCore CloneDocument(ObjectSet<PdfObject2> selection, Dictionary<PdfObject2, PdfObject2> objectMap)
        {
            PdfDocumentCore clone;
            clone = new PdfDocumentCore(false);
            if (objectMap == null) objectMap = new System.Collections.Generic.Dictionary<PdfObject2, PdfObject2>();
            CopyObjects(false, clone, selection, objectMap);
            clone.infoDictionary = (PdfDictionary)objectMap[infoDictionary];
            clone.catalog = (PdfDictionary)objectMap[catalog];
            clone.BuildDocument(null);
            clone.isCopy = true;
            return clone;
        }

#if PDFBOOKMARKS // bookmarks (PdfBookmark)
        internal void SetOutlines(PdfBookmark bookmark, int level)
        {
            if (!bookmark.HasChildItems)
            {
                if (outlineRoot == null)
                {
                    catalog["Outlines"] = new PdfReference(bookmark.GetDictionary());
                    objectTable.MarkDirty(catalog.IndirectObject);
                }
                else
                {
                    PdfOutlineNode node;
                    node = outlineRoot;
                    System.Collections.Generic.List<PdfOutlineNode> path;
                    path = new System.Collections.Generic.List<PdfOutlineNode>();
                    while (true)
                    {
                        path.Add(node);
                        if (level == 0 || node.Children.Length == 0) break;
                        node = node.Children[node.Children.Length - 1];
                        level--;
                    }

                    node.AddChildren(bookmark.ChildNodes);
                    int count;
                    count = bookmark.ChildNodes.Count;
                    for (int index = path.Count - 1; index >= 0; index--)
                    {
                        PdfOutlineNode current;
                        current = path[index];
                        if (!current.UpdateCount(count))
                        {
                            break;
                        }
                    }
                }
            }
        }

#endif
        internal void MergeAcroForm(PdfDocumentCore source, System.Collections.Generic.Dictionary<PdfObject2, PdfObject2> objectMap)
        {
            new PdfAcroFormCopier(source, this, objectMap).
                CopyEntry(catalog, source.catalog, "AcroForm");
        }

        internal void MergeOptionalContent(PdfDocumentCore source, System.Collections.Generic.Dictionary<PdfObject2, PdfObject2> objectMap)
        {
            new PdfOptionalContentCopier(source, this, objectMap).
                CopyEntry(catalog, source.catalog, "OCProperties");
        }

        private class PdfOutlineNode
        {
            private PdfDocumentCore document;
            private PdfDictionary dictionary;
            private PdfOutlineNode[] children;
            private int count;

            public PdfOutlineNode(PdfDocumentCore document, StreamHelper parser, PdfDictionary dictionary)
                : this(document, parser, dictionary, new ObjectSet<PdfObject2>())
            {
            }

            private PdfOutlineNode(PdfDocumentCore document, StreamHelper parser, PdfDictionary dictionary, ObjectSet<PdfObject2> visited)
            {
                this.document = document;
                this.dictionary = dictionary;
                visited.Add(dictionary);
                PdfDictionary item = document.GetResolvedEntry(parser, dictionary, "First") as PdfDictionary;
                PdfDictionary last = document.GetResolvedEntry(parser, dictionary, "Last") as PdfDictionary;
                List<PdfOutlineNode> items = new List<PdfOutlineNode>();
                if (item != null && last != null)
                {
                    while (true)
                    {
                        if (visited.Contains(item)) break;
                        PdfOutlineNode child = new PdfOutlineNode(document, parser, item, visited);
                        if (child.IsIndirect) items.Add(child);
                        PdfDictionary next = document.GetResolvedEntry(parser, item, "Next") as PdfDictionary;
                        if (next == null) break;
                        item = next;
                    }
                }

                children = items.ToArray();
                count = dictionary.GetInt("Count", 0);
            }

            public bool IsIndirect
            {
                get
                {
                    return dictionary.IndirectObject != null;
                }
            }

            public PdfDictionary Reference
            {
                get
                {
                    return dictionary;
                }
            }

            public PdfOutlineNode[] Children
            {
                get
                {
                    return children;
                }
            }

            public void RemapReferences(Dictionary<PdfObject2, PdfObject2> objectMap)
            {
                dictionary = (PdfDictionary)objectMap[dictionary];
                foreach (PdfOutlineNode child in children)
                    child.RemapReferences(objectMap);
            }

#if PDFBOOKMARKS
            public void AddChildren(PdfBookmarkCollection bookmarks)
            {
                if (children.Length > 0)
                {
                    PdfOutlineNode lastChild = children[children.Length - 1];
                    lastChild.dictionary["Next"] = new PdfReference(bookmarks[0].GetDictionary());
                    document.objectTable.MarkDirty(lastChild.dictionary);
                }
                else
                {
                    dictionary["First"] = new PdfReference(bookmarks[0].GetDictionary());
                }

                dictionary["Last"] = new PdfReference(bookmarks[bookmarks.Count - 1].GetDictionary());
                document.objectTable.MarkDirty(dictionary);
                foreach (PdfBookmark bookmark in bookmarks)
                    bookmark.GetDictionary()["Parent"] = new PdfReference(dictionary);
            }

#endif
            public bool UpdateCount(int added)
            {
                document.objectTable.MarkDirty(dictionary);
                if (count < 0)
                {
                    // A closed item stores a negative count; stop at it.
                    dictionary["Count"] = new PdfNumber(count - added);
                    return false;
                }

                dictionary["Count"] = new PdfNumber(count + added);
                return true;
            }
        }

        abstract class PdfObjectCopier<T> where T : PdfObject2
        {
            private PdfDocumentCore sourceDocument;
            private PdfDocumentCore targetDocument;
            private System.Collections.Generic.Dictionary<PdfObject2, PdfObject2> objectMap;

            public PdfObjectCopier(PdfDocumentCore source, PdfDocumentCore target, System.Collections.Generic.Dictionary<PdfObject2, PdfObject2> map)
            {
                sourceDocument = source;
                targetDocument = target;
                objectMap = map;
            }

            protected PdfObjectCopier()
            {
            }

            public TCopier CreateCopier<TItem, TCopier>()
                where TItem : PdfObject2
                where TCopier : PdfObjectCopier<TItem>, new()
            {
                TCopier copier;
                copier = new TCopier();
                PdfObjectCopier<TItem> baseCopier = copier;
                baseCopier.objectMap = objectMap;
                baseCopier.sourceDocument = sourceDocument;
                baseCopier.targetDocument = targetDocument;
                return copier;
            }

            protected T GetMappedEntry(PdfDictionary dictionary, string key, bool mapped)
            {
                if (dictionary == null) return default(T);
                T entry;
                entry = dictionary.GetDictionary<T>(key, false);
                if (!mapped) return entry;
                bool direct;
                if (mapped) direct = (entry == null) || (entry.IndirectObject == null);
                else
                    direct = true;

                if (direct) return entry;
                PdfObject2 copy;
                copy = MapObject(entry);
                return copy as T;
            }

            protected PdfObject2 MapObject(PdfObject2 obj)
            {
                PdfObject2 copy;
                copy = null;
                if (!objectMap.TryGetValue(obj, out copy)) return null;
                else
                    return copy;
            }

            public void CopyEntry(PdfDictionary target, PdfDictionary source, string key)
            {
                T copied;
                copied = GetMappedEntry(source, key, true);
                if (copied == null) return;
                T existing;
                existing = GetMappedEntry(target, key, false);
                if (existing != null)
                {
                    // Both documents contain the same field. Need to merge.
                    MergeEntries(existing, copied);
                }
                else
                {
                    sourceDocument.CopyObjectGraph(targetDocument, new PdfObject2[] { copied }, objectMap);
                    if (copied.IndirectObject != null)
                        target[key] = new PdfReference(copied);
                    else
                        target[key] = copied;
                }
            }

            protected abstract void MergeEntries(PdfObject2 target, PdfObject2 source);
        }

        class PdfAcroFormCopier : PdfObjectCopier<PdfDictionary>
        {
            public PdfAcroFormCopier(PdfDocumentCore source, PdfDocumentCore target, System.Collections.Generic.Dictionary<PdfObject2, PdfObject2> map) : base(source, target, map)
            {
            }

            protected override void MergeEntries(PdfObject2 targetEntry, PdfObject2 sourceEntry)
            {
                var target = (PdfDictionary)targetEntry;
                var source = (PdfDictionary)sourceEntry;

                // Copy source fields to target.
                var aFields = target.GetDictionary<PdfArray>("Fields", false);
                if (aFields == null)
                {
                    aFields = new PdfArray();
                    target["Fields"] = aFields;
                }

                var bFields = source.GetDictionary<PdfArray>("Fields", false);
                if (bFields != null)
                {
                    aFields.AddRange(bFields.ToObjectArray());
                    var fieldNames = new ObjectSet<string>();
                    foreach (var af in aFields)
                    {
                        var afr = af.Resolved as PdfDictionary;
                        if (afr == null) continue;
                        string fieldName;
                        fieldName = afr.GetString("T");
                        if (fieldName == null) continue;
                        if (fieldNames.Contains(fieldName))
                        {
                            for (int i = 2; ; i++)
                            {
                                var f2 = string.Format("{0}_{1}", fieldName, i);
                                if (!fieldNames.Contains(f2))
                                {
                                    fieldName = f2;
                                    afr.SetString("T", fieldName);
                                    break;
                                }
                            }
                        }

                        // Add to existing fields.
                        fieldNames.Add(fieldName);
                    }
                }
            }
        }

        class PdfOptionalContentCopier : PdfObjectCopier<PdfDictionary>
        {
            public PdfOptionalContentCopier(PdfDocumentCore source, PdfDocumentCore target, System.Collections.Generic.Dictionary<PdfObject2, PdfObject2> map) : base(source, target, map)
            {
            }

            protected override void MergeEntries(PdfObject2 targetEntry, PdfObject2 sourceEntry)
            {
                var target = (PdfDictionary)targetEntry;
                var source = (PdfDictionary)sourceEntry;
                this.CreateCopier<PdfDictionary, PdfOcDefaultConfigCopier>()
                    .CopyEntry(target, source, "D");
                this.CreateCopier<PdfArray, PdfOcGroupListCopier>()
                    .CopyEntry(target, source, "OCGs");
            }

            class PdfOcDefaultConfigCopier : PdfObjectCopier<PdfDictionary>
            {
                protected override void MergeEntries(PdfObject2 targetEntry, PdfObject2 sourceEntry)
                {
                    var target = (PdfDictionary)targetEntry;
                    var source = (PdfDictionary)sourceEntry;
                    var arrayFolder = this.CreateCopier<PdfArray, PdfOcGroupListCopier>();
                    arrayFolder.CopyEntry(target, source, "OFF");
                    arrayFolder.CopyEntry(target, source, "ON");
                    arrayFolder.CopyEntry(target, source, "Order");
                    arrayFolder.CopyEntry(target, source, "RBGroups");
                }
            }

            class PdfOcGroupListCopier : PdfObjectCopier<PdfArray>
            {
                protected override void MergeEntries(PdfObject2 targetEntry, PdfObject2 sourceEntry)
                {
                    var target = (PdfArray)targetEntry;
                    var source = (PdfArray)sourceEntry;
                    foreach (PdfObject2 item in source)
                    {
                        var refCopy = item as PdfReference;
                        if (refCopy == null)
                            target.Add(item);
                        else
                        {
                            var objRef = item.Resolved;
                            if (objRef == null) continue;
                            var changedRef = MapObject(objRef);
                            if (changedRef == null)
                                changedRef = objRef;
                            target.Add(new PdfReference(changedRef));
                        }
                    }
                }
            }
        }

        private sealed class PdfMaxNumberTracker
        {
            public int maxNumber;

            internal bool VisitObject(PdfObject2 obj)
            {
                if (obj.IndirectObject != null)
                {
                    int number = obj.IndirectObject.Number;
                    if (number > maxNumber) maxNumber = number;
                }

                return true;
            }
        }

#if HTMLTOPDF // links to HTML elements of converted pages
        internal Dictionary<PdfDictionary, PdfDestination> CollectLinkDestinations(HtmlToPdfResult[] results)
        {
            var destinations = new Dictionary<PdfDictionary, PdfDestination>();
            foreach (var obj in objects)
            {
                var annotDictionary = obj as PdfDictionary;
                if (annotDictionary == null || annotDictionary.TypeName != "Annot" || annotDictionary.SubtypeName != "Link") continue;
                var actionNode = annotDictionary.GetDictionary<PdfDictionary>("A", false);
                if (actionNode == null) continue;
                if (actionNode.GetString("S") != "URI") continue;
                string uri;
                uri = actionNode.GetString("URI");
                var urlMissingHash = actionNode.GetString("URI_MissingHash");
                if (urlMissingHash != null) uri = urlMissingHash;
                if (uri == null || !uri.StartsWith("#")) continue;
                // Reference to an element on the page.
                var htmlElementId = uri.Substring(1);
                htmlElementId = htmlElementId.ToLower();
                foreach (var result in results)
                {
                    VELTELIX.Pdf.HtmlElement element = null;
                    var fireables = result.HtmlDocument.GetElementsByName(htmlElementId);
                    if (fireables.Length > 0)
                        element = fireables[0];
                    else
                        element = result.HtmlDocument.GetElementById(htmlElementId);
                    if (element != null)
                    {
                        // Found a match.
                        var dest = element.Location.CreateDestination();
                        // Cleanup and store destination
                        var pdfObj = dest.ToPdfObject();
                        annotDictionary["A"] = null;
                        annotDictionary["Dest"] = pdfObj;

                        destinations[annotDictionary] = dest;
                        break;
                    }
                }
            }
            return destinations;
        }

#endif
        /// <summary>
        /// Returns all pages. This method may cause all pages to be parsed fully.
        /// </summary>
        internal PdfDictionary[] GetPages(out PdfArray kids)
        {
            var pagesNode = catalog.GetDictionary<PdfDictionary>("Pages", true);
            kids = pagesNode.GetDictionary<PdfArray>("Kids", true);
            var pages = new PdfDictionary[kids.Count];
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i] = (PdfDictionary)kids[i].Resolved;
            }

            return pages;
        }

        /// <summary>
        /// Checks whether the document contains structure trees.
        /// </summary>
        /// <returns></returns>
        internal bool HasStructureTrees()
        {
            return structTrees != null && structTrees.Count > 0;
        }

        internal void InitializeStructureTree()
        {
            structTrees = null;
            if (catalog != null)
            {
                var root = catalog.GetDictionary<PdfDictionary>("StructTreeRoot", false);
                if (root != null)
                {
                    var folder = new StructTreeRebuilder(this, root);
                    AddStructTree(folder);
                }
                else
                    StructTreeRebuilder.RestoreStructParents(this, null);
            }
        }

        private void AddStructTree(StructTreeRebuilder tree)
        {
            if (structTrees == null) structTrees = new List<StructTreeRebuilder>();
            structTrees.Add(tree);
        }

        internal void MergeStructureTrees(PdfDocumentCore source, System.Collections.Generic.Dictionary<PdfObject2, PdfObject2> objectMap)
        {
            if (source.structTrees != null)
            {
                foreach (var tree in source.structTrees)
                {
                    tree.RemapRoot(objectMap);
                    AddStructTree(tree);
                }
            }
        }

        internal void ReplaceStructureReference(PdfDictionary oldDictionary, PdfDictionary newDictionary, PdfStream stream)
        {
            StructTreeRebuilder.RemapPageStructures(structTrees, oldDictionary, newDictionary, stream);
        }

        private bool ResolveReference(PdfObject2 obj)
        {
            var reference = obj as PdfReference;
            if (reference != null) reference.ResolveFrom(this);
            return true;
        }

        private bool CollectReferenced(PdfObject2 obj)
        {
            var reference = obj as PdfReference;
            if (reference != null)
            {
                var target = reference.Resolved;
                if (target != null && !objectSet.Contains(target))
                {
                    AddObject(target);
                }
            }

            return true;
        }
    }
}
