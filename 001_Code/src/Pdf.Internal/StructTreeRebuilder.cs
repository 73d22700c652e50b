using System;
using System.Collections.Generic;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
    internal class StructTreeRebuilder
    {
        private const string StructTreeRootName = "StructTreeRoot";
        private const string ParentTreeName = "ParentTree";
        private const string IDTreeName = "IDTree";
        private const string StructParentsName = "StructParents";
        private const string StructParentName = "StructParent";
        private const string ParentTreeNextKeyName = "ParentTreeNextKey";
        private PdfDictionary structTreeRoot;

        public StructTreeRebuilder(PdfDocumentCore task, PdfDictionary struct_tree_root)
        {
            structTreeRoot = struct_tree_root;
            var parent_tree = structTreeRoot.GetDictionary<PdfDictionary>(ParentTreeName, false);
            if (parent_tree != null)
            {
                var nt = new NumberTree(parent_tree);
                RestoreStructParents(task, nt);
                structTreeRoot[ParentTreeName] = null;
            }
            else
            {
                RestoreStructParents(task, null);
            }
            structTreeRoot[IDTreeName] = null;
        }
        public static void RestoreStructParents(PdfDocumentCore task, NumberTree nt)
        {
            ObjectWalker kn = new ObjectWalker(delegate(PdfObject2 t)
            {
                var a = GetStructParentKey<PdfNumber>(t);
                if (a != null)
                {
                    int n = a.IntValue;
                    PdfObject2 kt = nt == null ? null : nt[n];
                    var o = (PdfDictionary)t;
                    if (kt != null && kt.Resolved != null)
                        o[StructParentsName] = new PdfReference(kt.Resolved);
                    else
                        o[StructParentsName] = null;
                }
                return true;
            });
            kn.Walk(task.GetObjects());
        }
        public void RemapRoot(System.Collections.Generic.Dictionary<PdfObject2, PdfObject2> map)
        {
            PdfObject2 k = null;
            if (map.TryGetValue(structTreeRoot, out k))
                structTreeRoot = (PdfDictionary)k;
        }
        public static void MergeStructTrees(PdfDocumentCore task, StructTreeRebuilder[] tagged_parts)
        {
            //* Merge all struct trees into a single one
            //*
            var struct_elems = new List<PdfObject2>();
            var structElem_structElemIndex = new Dictionary<PdfObject2, int>();

            var traverse = new ObjectWalker(delegate(PdfObject2 w)
            {
                var parent = GetStructParentKey<PdfObject2>(w);
                if (parent == null)
                    return true;

                var dict = (PdfDictionary)w;
                string key = StructParentName;
                if (w is PdfStream || dict.TypeName == "Page")
                    key = StructParentsName;
                dict[StructParentsName] = null;
                dict[StructParentName] = null;

                var p = parent.Resolved;
                int pindex = -1;
                if (!structElem_structElemIndex.TryGetValue(p, out pindex))
                {
                    pindex = struct_elems.Count;
                    structElem_structElemIndex.Add(p, pindex);
                    struct_elems.Add(p);
                }

                dict[key] = new PdfNumber(pindex);

                return false;
            });
            traverse.Walk(task.GetObjects());

            //* Merge all struct trees into a parent
            //* 
            foreach (var part in tagged_parts)
            {
                var new_tops = new KeySet<PdfObject2>();
                var new_ancs = new KeySet<PdfObject2>();

                foreach (var p in struct_elems)
                {
                    CollectTops(new_tops, new_ancs, p);
                }

                PruneStructTree(new_tops, new_ancs, part.structTreeRoot);
            }

            var new_kids = new List<PdfDictionary>();
            PdfDictionary document_e = null;
            var others_e = new List<PdfDictionary>();
            foreach (var part in tagged_parts)
            {
                part.CollectKids(new_kids, ref document_e, others_e);

                if (part.structTreeRoot != null)
                    task.RemoveObject(part.structTreeRoot);
            }

            var new_root = new PdfDictionary();
            task.AddObject(new_root);

            task.Catalog[StructTreeRootName] = new PdfReference(new_root);
            new_root.TypeName = StructTreeRootName;

            if (document_e != null || new_kids.Count > 0)
            {
                if (document_e != null)
                    SetKids(document_e, others_e, true);

                var new_children = new List<PdfDictionary>();
                if (document_e != null)
                    new_children.Add(document_e);

                foreach (var k in new_kids)
                {
                    new_children.Add(k);
                }
                SetKids(new_root, new_children);

                var parent_tree = new PdfDictionary();
                parent_tree.TypeName = ParentTreeName;
                task.AddObject(parent_tree);
                var parent_tree_nums = new NumberTree(parent_tree);
                for (int pindex = 0; pindex < struct_elems.Count; ++pindex)
                {
                    parent_tree_nums[pindex] = new PdfReference(struct_elems[pindex]);
                }
                new_root[ParentTreeName] = new PdfReference(parent_tree);
                new_root[ParentTreeNextKeyName] = new PdfNumber(struct_elems.Count);

                var id_tree_root = new PdfDictionary();
                task.AddObject(id_tree_root);
                var id_tree_nums = new NameTree(id_tree_root);
                int ncount = 1;
                AssignIds(new_root, id_tree_nums, ref ncount);
                new_root[IDTreeName] = new PdfReference(id_tree_root);

                task.Catalog[StructTreeRootName] = new PdfReference(new_root);
            }
        }


        private static T GetStructParentKey<T>(PdfObject2 t) where T : PdfObject2
        {
            var s = t as PdfDictionary;
            if (s != null)
            {
                T n = s.GetDictionary<T>(StructParentsName, false);
                if (n == null)
                    n = s.GetDictionary<T>(StructParentName, false);
                return n;
            }
            return null;
        }
        private static void CollectTops(KeySet<PdfObject2> p_tops, KeySet<PdfObject2> p_ancs, PdfObject2 t)
        {
            var tx = t as PdfReference;
            if (tx != null)
                CollectTops(p_tops, p_ancs, tx.Resolved);
            else
            {
                var ta = t as PdfArray;
                if (ta != null)
                    foreach (var t2 in ta)
                        CollectTops(p_tops, p_ancs, t2);
                else
                {
                    var tr = t as PdfDictionary;
                    if (tr != null)
                    {
                        p_tops.Add(tr);
                        var p_ancs2 = new KeySet<PdfObject2>();
                        while (true)
                        {
                            if (p_ancs2.Contains(tr))
                                break;
                            p_ancs2.Add(tr);
                            tr = tr.GetDictionary<PdfDictionary>("P", false);
                            if (tr == null)
                                break;
                            p_ancs.Add(tr);
                        }
                    }
                }
            }
        }
        private static bool PruneStructTree(KeySet<PdfObject2> tops, KeySet<PdfObject2> ancestors, PdfDictionary p)
        {
            if (p.ListLink == null || tops.Contains(p))
            {
                return true;
            }

            if (!ancestors.Contains(p))
                return false;

            var kid_structs = GetKidStructs(p);
            if (kid_structs == null)
                return false;

            for (int i = 0; i < kid_structs.Count; ++i)
            {
                var kid_struct = kid_structs[i];
                if (kid_struct == null || !PruneStructTree(tops, ancestors, kid_struct))
                {
                    kid_structs.RemoveAt(i);
                    i--;
                }
            }
            SetKids(p, kid_structs, true);
            return true;
        }
        private void CollectKids(List<PdfDictionary> structs, ref PdfDictionary document, List<PdfDictionary> others)
        {
            var structs2 = GetKidStructs(structTreeRoot);
            if (structs2 == null)
                return;

            foreach (var kid in structs2)
            {
                //* Remove /Document
                //*
                string kid_s = kid.GetString("S");
                if (kid_s == "Document")
                {
                    if (document == null)
                        document = kid;

                    var kid_kids = GetKidStructs(kid);
                    if (kid_kids != null)
                    {
                        foreach (var k in kid_kids)
                        {
                            others.Add(k);
                        }
                    }
                }
                else
                {
                    structs.Add(kid);
                }
            }
        }
        static List<PdfDictionary> GetKidStructs(PdfDictionary e)
        {
            List<PdfDictionary> structs = null;
            var k = e.GetDictionary<PdfObject2>("K", false);
            if (k is PdfDictionary)
                AddStruct(ref structs, k);
            else
            {
                var ks = k as PdfArray;
                if (ks != null)
                    foreach (var v in ks)
                        AddStruct(ref structs, v.Resolved);
            }
            return structs;
        }
        private static void AddStruct(ref List<PdfDictionary> structs, PdfObject2 p_k2)
        {
            var k2 = p_k2 as PdfDictionary;
            if (k2 != null)
            {
                if (structs == null) structs = new List<PdfDictionary>();
                structs.Add(k2);
            }
        }
        static void SetKids<T>(PdfDictionary e, List<T> structs, bool kp = true) where T : PdfObject2
        {
            if (structs.Count == 0)
                e["K"] = null;
            else if (structs.Count == 1)
                e["K"] = ToKid(structs[0]);
            else
            {
                var cc = new PdfArray();
                foreach (PdfObject2 t in structs)
                {
                    cc.Add(ToKid(t));
                }
                e["K"] = cc;
            }

            if (kp == true)
            {
                foreach (PdfObject2 c in structs)
                {
                    var cc = c as PdfDictionary;
                    if (cc != null)
                        cc["P"] = new PdfReference(e);
                }
            }
        }
        static PdfObject2 ToKid(PdfObject2 c)
        {
            if (c.ListLink == null)
                return c;
            return new PdfReference(c);
        }
        private static void AssignIds(PdfDictionary e, NameTree all_sttrs, ref int count)
        {
            var structs = GetKidStructs(e);
            if (structs != null)
            {
                foreach (var kid in structs)
                {
                    if (kid.ListLink == null)
                        continue;

                    string id = string.Format("node{0:00000000}", count);
                    kid["ID"] = new PdfString(id);
                    count++;

                    all_sttrs[id] = new PdfReference(kid);

                    AssignIds(kid, all_sttrs, ref count);
                }
            }
        }
        public static bool CopyStructParent(PdfDictionary tx, PdfDictionary ty)
        {
            PdfObject2 p = GetStructParentKey<PdfObject2>(tx);
            if (p != null)
            {
                ty[StructParentsName] = ToKid(p);
                return true;
            }
            return false;
        }

        public static void RemapPageStructures(List<StructTreeRebuilder> tagged_parts, PdfDictionary oldPage, PdfDictionary newPage, PdfStream stream)
        {
            if (CopyStructParent(oldPage, stream))
            {
                if (GetStructParentKey<PdfObject2>(newPage) == null)
                    CopyStructParent(oldPage, newPage);
            }
            if (tagged_parts != null)
                foreach (var part in tagged_parts)
                    RemapPageStructures(part.structTreeRoot, oldPage, newPage, stream);
        }
        private static void RemapPageStructures(PdfDictionary pb, PdfDictionary o, PdfDictionary n, PdfStream sp)
        {
            if (pb == null) return;
            var structs = GetKidStructs(pb);
            if (structs != null)
            {
                foreach (var k in structs)
                    RemapPageStructures(k, o, n, sp);
            }
            else
            {
                if (pb.GetDictionary<PdfDictionary>("Pg", false) == o)
                {
                    pb["Pg"] = new PdfReference(n);
                    pb["Stm"] = new PdfReference(sp);
                }
            }
        }
#if HTMLTOPDF // the HTML-to-PDF side (StructContentMap: HtmlDocument/HtmlBox)
        internal static void AppendParentTreeEntries(PdfDocumentCore document, StructTreeRebuilder.StructContentMap pg)
        {
            var k = document.Catalog.GetDictionary<PdfDictionary>(StructTreeRootName, false);
            if (k == null)
                return;

            int nextKey = k.GetInt(ParentTreeNextKeyName, -1);
            if (nextKey < 0)
                nextKey = 100000;

            var kj = k.GetDictionary<PdfDictionary>(ParentTreeName, false);
            if (kj == null)
                return;
            var kz = kj.GetDictionary<PdfArray>("Nums");
            if (kz == null)
                return;

            //* /Link & /Figure
            //*
            List<PdfDictionary> struct_elems = new List<PdfDictionary>();
            foreach (PdfObject2 t in document.GetObjects())
            {
                var e = t as PdfDictionary;
                if (e == null || e.TypeName != "StructElem")
                    continue;
                var s = e.GetString("S");
                switch (s)
                {
                    case "Link":
                        AddLinkObjects(e, pg, struct_elems, nextKey);
                        break;
                    case "Figure":
                        SetFigureBBox(e, pg);
                        break;
                }
            }

            StructTreeRebuilder.MarkedContentRef.GetMarkedContentRefs(k, true);
            if (struct_elems.Count > 0)
            {
                //* Add to ParentTree
                //*
                for (int i = 0; i < struct_elems.Count; ++i)
                {
                    kz.Add(new PdfNumber(nextKey + i));
                    kz.Add(new PdfReference(struct_elems[i]));
                }

                nextKey += struct_elems.Count;
                k[ParentTreeNextKeyName] = new PdfNumber(nextKey);
            }
        }

        private static void AddLinkObjects(PdfDictionary tom, StructTreeRebuilder.StructContentMap contentMap, List<PdfDictionary> parentElems, int firstKey)
        {
            var mc_list = StructTreeRebuilder.MarkedContentRef.GetMarkedContentRefs(tom);
            if (mc_list.Length == 0)
                return;

            var structs = new List<PdfDictionary>();
            var t = new KeySet<PdfDictionary>();
            foreach (var mc in mc_list)
            {
                var r = contentMap.GetMarkedObjects(mc.Page, mc.Mcid);
                if (r == null)
                    continue;
                foreach (var w in r)
                {
                    if (t.Contains(w))
                        continue;
                    t.Add(w);
                    structs.Add(w);
                }
            }

            if (structs.Count > 0)
            {
                var kids = new List<PdfObject2>();
                var ktom = tom.GetDictionary<PdfObject2>("K", false);
                var kidArray = ktom as PdfArray;
                if (kidArray == null)
                    kids.Add(ktom);
                else
                    kids.AddRange(kidArray);
                foreach (var summer in structs)
                {
                    var b = new PdfDictionary();
                    b.TypeName = "OBJR";
                    b["Obj"] = new PdfReference(summer);
                    kids.Add(b);

                    summer[StructParentName] = new PdfNumber(firstKey + parentElems.Count);
                }
                parentElems.Add(tom);
                SetKids(tom, kids, false);
            }
        }

        private static void SetFigureBBox(PdfDictionary water, StructTreeRebuilder.StructContentMap texture)
        {
            var mc_list = StructTreeRebuilder.MarkedContentRef.GetMarkedContentRefs(water);
            if (mc_list.Length == 0)
                return;
            foreach (var mc in mc_list)
            {
                var rect = texture.GetPageRectangle(mc.Page, mc.Mcid);
                if (rect == null)
                    continue;

                var bbox = rect.ToPdfRectangle();
                var a = new PdfDictionary();
                a["BBox"] = bbox.ToPdfArray();
                a["O"] = new PdfName("Layout");
                a["Placement"] = new PdfName("Block");
                water["A"] = a;
            }
        }

#endif
        private class MarkedContentRef
        {
            public PdfDictionary Page;
            public int Mcid;
            public static MarkedContentRef[] GetMarkedContentRefs(PdfDictionary struct_elem, bool autodelete = false)
            {
                var o = new MarkedContentCollector();
                o.ConvertMarks = autodelete;
                Collect(o, struct_elem);
                return o.Results.ToArray();
            }
            private static void Collect(MarkedContentCollector ss, PdfDictionary task)
            {
                var K = task.GetDictionary<PdfObject2>("K", false);
                var kidArray = K as PdfArray;
                if (kidArray == null)
                    Collect(ss, task, K);
                else
                {
                    foreach (PdfObject2 t in kidArray)
                    {
                        Collect(ss, task, t.Resolved);
                    }
                }
            }
            private static void Collect(MarkedContentCollector sw, PdfDictionary t, PdfObject2 mcid)
            {
                if (mcid is PdfNumber)
                {
                    if (!sw.ConvertMarks)
                    {
                        Collect(sw, t, "K");
                        return;
                    }
                    else
                    {
                        var pg2 = t["Pg"].Resolved;
                        var stm = t["Stm"].Resolved;
                        if (pg2 != null && stm != null)
                        {
                            var pl = new PdfDictionary();
                            pl.TypeName = "MCR";
                            pl["MCID"] = mcid;
                            pl["Pg"] = new PdfReference(pg2);
                            pl["Stm"] = new PdfReference(stm);
                            t["Stm"] = null;
                            t["Pg"] = null;
                            t["K"] = pl;
                            mcid = pl;
                        }
                    }
                }

                if (mcid is PdfDictionary)
                {
                    var m = (PdfDictionary)mcid;
                    var ma = m.TypeName;
                    switch (ma)
                    {
                        case "MCR":
                            Collect(sw, m, "MCID");
                            break;
                        case "StructElem":
                            Collect(sw, m);
                            break;
                    }
                }
            }

            private static void Collect(MarkedContentCollector ss, PdfDictionary task, string key)
            {
                var mcid = task.GetInt(key, -1);
                var pg = task.GetDictionary<PdfDictionary>("Pg");
                if (mcid >= 0 && pg != null)
                {
                    KeySet<int> r = null;
                    if (!ss.SeenMcids.TryGetValue(pg, out r))
                    {
                        r = new KeySet<int>();
                        ss.SeenMcids[pg] = r;
                    }

                    if (!r.Contains(mcid))
                    {
                        var o = new MarkedContentRef();
                        o.Mcid = mcid;
                        o.Page = pg;
                        r.Add(mcid);
                        ss.Results.Add(o);
                    }
                }
            }

            private class MarkedContentCollector
            {
                public bool ConvertMarks = false;
                public List<MarkedContentRef> Results = new List<MarkedContentRef>();
                public Dictionary<PdfDictionary, KeySet<int>> SeenMcids = new Dictionary<PdfDictionary, KeySet<int>>();
            }
        }

#if HTMLTOPDF
        internal class StructContentMap
        {
            private class ContentIndex
            {
                public Dictionary<int, int> McidNodes = new Dictionary<int, int>();
                public Dictionary<int, List<PdfDictionary>> NodeObjects = new Dictionary<int, List<PdfDictionary>>();
            }
            private HtmlDocument htmlDocument;
            private Dictionary<int, HtmlNode> nodesById;
            private Dictionary<PdfDictionary, ContentIndex> indexes = new Dictionary<PdfDictionary, ContentIndex>();
            public void MapPage(PdfPage sz)
            {
                PdfContent re = sz.GetRootContent();
                if (re != null)
                {
                    var sk = sz.GetDictionary();
                    ContentIndex af = GetIndex(sk);
                    re.BuildMcidNodeMap(af.McidNodes);
                }
            }
            public void CopyMapping(PdfDictionary ta, PdfDictionary tb)
            {
                ContentIndex q = null;
                if (indexes.TryGetValue(ta, out q))
                    indexes[tb] = q;
            }

            public void SetHtmlDocument(HtmlDocument tc)
            {
                htmlDocument = tc;
            }

            public void RegisterLayoutNode(PdfDictionary td, HtmlBox te, PdfDictionary tf)
            {
                ContentIndex h = GetIndex(td);
                if (te.Depth > 0)
                {
                    List<PdfDictionary> i;
                    if (!h.NodeObjects.TryGetValue(te.Depth, out i))
                    {
                        i = new List<PdfDictionary>();
                        h.NodeObjects[te.Depth] = i;
                    }

                    i.Add(tf);
                }

                //* Scan kids recursively.
                foreach (HtmlBox t in te.Children)
                {
                    RegisterLayoutNode(td, t, tf);
                }
            }

            private ContentIndex GetIndex(PdfDictionary tg)
            {
                ContentIndex v = null;
                if (!indexes.TryGetValue(tg, out v))
                {
                    v = new ContentIndex();
                    indexes[tg] = v;
                }
                return v;
            }

            public List<PdfDictionary> GetMarkedObjects(PdfDictionary th, int ti)
            {
                ContentIndex p;
                if (indexes.TryGetValue(th, out p))
                {
                    int nodeId;
                    if (p.McidNodes != null && p.McidNodes.TryGetValue(ti, out nodeId))
                    {
                        List<PdfDictionary> objects;
                        if (p.NodeObjects.TryGetValue(nodeId, out objects))
                            return objects;
                    }
                }
                return null;
            }

            public PdfPageRectangle GetPageRectangle(PdfDictionary tj, int tk)
            {
                ContentIndex t;
                if (indexes.TryGetValue(tj, out t))
                {
                    int y;
                    if (t.McidNodes != null && t.McidNodes.TryGetValue(tk, out y))
                    {
                        //* Trying to fetch the location from HTML.
                        //*
                        if (nodesById == null)
                        {
                            nodesById = new Dictionary<int, HtmlNode>();
                            IndexHtmlNodes(htmlDocument.Body);
                        }

                        HtmlNode a = null;
                        if (nodesById.TryGetValue(y, out a))
                        {
                            HtmlElement o = a as HtmlElement;
                            if (o == null)
                                o = a.parentNode;

                            if (o != null)
                            {
                                var rects = o.VisibleRects;
                                if (rects.Length > 0)
                                    return rects[0];
                            }
                        }
                    }
                }

                return null;
            }

            private void IndexHtmlNodes(HtmlNode dom_node)
            {
                var mcid = dom_node.box.Depth;
                if (mcid > 0)
                    nodesById[mcid] = dom_node;

                var props = dom_node as HtmlElement;
                if (props != null)
                {
                    foreach (HtmlNode t in props.ChildNodes)
                    {
                        IndexHtmlNodes(t);
                    }
                }
            }
        }
#endif
    }
}
