/*
 * Wraps a PDF name or number tree dictionary so that keys can be looked up and set. Loading builds
 * one child node per Kids entry and keeps this node's own pairs in a hash map, and a read checks
 * Limits, then that map, then the children in order. The first write, or a call to GetEntries,
 * flattens the loaded subtree into one sorted key/value array under this node's entry and removes
 * Kids. From then on every lookup and insert goes through that array. Subclasses supply key
 * reading, wrapping, ordering and child creation.
 */
using System;
using System.Collections.Generic;
namespace Pdf.Internal
{
    internal abstract class NameTreeNode<A>:VELTELIX.Pdf.PdfObject
    {
        /// <summary>
        /// Dictionary key of the pair array; it is passed unchanged to each child.
        /// </summary>
        private string _Entry;
        /// <summary>
        /// Filled only at load time, and when a key appears twice the later value wins; it is not
        /// consulted once the pair array exists.
        /// </summary>
        private Dictionary<A,PdfObject2> _Map;
        /// <summary>
        /// Null until PrepareForWrite; afterwards it alone answers lookups, holding alternating key
        /// and value sorted by CompareKeys.
        /// </summary>
        private PdfArray _PairList;
        private PdfArray _Limits;
        private List<NameTreeNode<A>> _ChildCatalogs=new List<NameTreeNode<A>>();
        /// <summary>
        /// NameTree sets this and NumberTree does not; it makes the node always own a Limits array,
        /// so inserts write one back.
        /// </summary>
        private bool _Inherited;
        abstract protected A ReadKey(PdfObject2 obj);
        abstract protected PdfObject2 WrapKey(object key);
        abstract protected NameTreeNode<A> CreateChild(PdfDictionary of,string entry);
        abstract protected int CompareKeys(object a0,object b0);
        public NameTreeNode(PdfDictionary of,string entry,bool inherited=false):base(of, null)
        {
            _Entry=entry;
            _Inherited=inherited;
            //以下处理内嵌子目录相关
            {
                PdfArray kids=of.GetDictionary<PdfArray>("Kids",false);
                if(kids!=null)
                for(int i=0;i<kids.Count;i++)
                {
                    PdfObject2 item=kids[i];
                    PdfDictionary kidsDict=item as PdfDictionary;
                    if(kidsDict==null)
                    {
                        // Any kid that is not a dictionary is treated as an indirect reference and
                        // resolved.
                        PdfReference kidsRef=(PdfReference)kids[i];
                        kidsDict=(PdfDictionary)kidsRef.Resolved;
                    }
                    NameTreeNode<A> childCatalog=CreateChild(kidsDict,entry);
                    _ChildCatalogs.Add(childCatalog);
                }
            }
            //以下处理当前目录
            PdfArray entries=of.GetDictionary<PdfArray>(entry,false);
            if(entries!=null)
            {
                _Map=new Dictionary<A,PdfObject2>();
                // Pairs are read two at a time, so with an odd count the trailing key is dropped.
                for(int i=0;i<entries.Count/2;i++)
                {
                    A key=ReadKey(entries[i*2]);
                    PdfObject2 value=entries[i*2+1];
                    _Map[key]=value;
                }
            }
            //处理Limits
            PdfArray limits=of.GetDictionary<PdfArray>("Limits",false);
            if(limits!=null&&limits.Count>2)
                _Limits=limits;
            if(_Inherited&&_Limits==null)
                _Limits=new PdfArray();
        }
        //根据key值进行查找
        [System.Runtime.CompilerServices.IndexerName("Item")]
        public PdfObject2 this[A key]{
            get{
                //检查limits
                if(_Limits!=null&&_Limits.Count>=2)
                {
                    A min=ReadKey(_Limits[0]);
                    A max=ReadKey(_Limits[1]);
                    if(CompareKeys(key,min)<0)return null;
                    if(CompareKeys(key,max)>0)return null;
                }
                PdfObject2 value=null;
                if(_PairList!=null)
                {
                    for(int i=0;i+1<_PairList.Count;i+=2)
                        if(CompareKeys(key,ReadKey(_PairList[i]))==0)return _PairList[i+1];
                    return null;
                }
                if(_Map!=null&&_Map.TryGetValue(key,out value))
                    return value;
                //只有当第一次的Dictionary中没找到时，才到子目标中
                foreach(NameTreeNode<A> child in _ChildCatalogs)
                {
                    // Children are searched in Kids order, and the first non-null value wins.
                    value=child[key];
                    if(value!=null)return value;
                }
                return null;
            }
            set{
                PrepareForWrite();
                SetValue(key,value);
            }
        }
        /// <summary>
        /// Returns at once if the pair array exists. Otherwise it installs an empty array under the
        /// entry, clears Limits, and merges this node's map and every descendant's map into it
        /// through SetValue before dropping Kids. The merge reads the child nodes already loaded in
        /// memory, so removing Kids afterwards loses nothing.
        /// </summary>
        public void PrepareForWrite()
        {
            if(_PairList!=null)
                return;
            //创建_PairList;
            _PairList=new PdfArray();
            PdfDictionary catalog=GetDict();
            catalog[_Entry]=_PairList;
            if(_Limits!=null)_Limits.Clear();
            catalog["Limits"]=null;
            SetInChildCatalogs(this);
            catalog["Kids"]=null;
        }
        //获取最扁平化的List
        public KeyValuePair<A,PdfObject2>[] GetEntries()
        {
            // Reading entries flattens the node as a side effect, which rewrites the underlying
            // dictionary.
            PrepareForWrite();
            KeyValuePair<A,PdfObject2>[] items=new KeyValuePair<A,PdfObject2>[_PairList.Count/2];
            for(int i=0;i<items.Length;i++)
            {
                PdfObject2 key0=_PairList[i*2];
                A key=ReadKey(key0);
                items[i]=new KeyValuePair<A,PdfObject2>(key,_PairList[i*2+1]);
            }
            return items;
        }
        //将当前加载的目录及其子目录全部转化为归一化状态
        private void SetInChildCatalogs(NameTreeNode<A> parent)
        {
            if(_Map!=null)
                foreach(KeyValuePair<A,PdfObject2> item in _Map)
                    parent.SetValue(item.Key,item.Value);
            foreach(NameTreeNode<A> child in _ChildCatalogs)
                child.SetInChildCatalogs(parent);
        }
        /// <summary>
        /// A binary search narrows top to the slot for the key, and then a matching key gets its
        /// value replaced or the pair is inserted to keep the order. Example: with keys a, c, e and
        /// new key d, m=1 compares c and top becomes 2; index 4 holds e, d is smaller, so the
        /// result is a, c, d, e. For f, the same top gives comp &gt; 0 and the pair goes to index
        /// 6.
        /// </summary>
        private void SetValue(A key,PdfObject2 value)
        {
            //根据key的大小，计算插入索引
            int top=0,bottom=_PairList.Count/2-1;
            int comp=0;
            while(top<bottom)
            {
                int m=(top+bottom)/2;
                PdfObject2 key0=_PairList[m*2];
                A key1=ReadKey(key0);
                if((comp=CompareKeys(key,key1))<0)
                    bottom=m;
                else if(comp==0)
                {
                    _PairList[m*2+1]=value;
                    return;
                }
                else top=m+1;
            }
            if(top>_PairList.Count/2)
            {
                _PairList.Add(WrapKey(key));
                _PairList.Add(value);
            }
            else
            {
                int insert_index=top*2;
                comp=0;
                if(_PairList.Count>insert_index)
                {
                    PdfObject2 key1=_PairList[insert_index];
                    comp=CompareKeys(key,ReadKey(key1));
                    if(comp==0)
                    {
                        _PairList[insert_index+1]=value;
                        return;
                    }
                }
                if(comp>0)insert_index+=2;
                _PairList.Insert(insert_index,WrapKey(key));
                _PairList.Insert(insert_index+1,value);
            }
            //修改limits;
            if(_Limits!=null)
            {
                PdfObject2 min=_PairList[0];
                PdfObject2 max=_PairList[_PairList.Count-2];
                if(_Limits.Count<2)
                {
                    _Limits.Clear();
                    _Limits.Add(min);
                    _Limits.Add(max);
                }
                else
                {
                    _Limits[0]=min;
                    _Limits[1]=max;
                }
                GetDict()["Limits"]=_Limits;
            }
        }
    }
    internal class NameTree:NameTreeNode<string>
    {
        public NameTree(PdfDictionary of):base(of,"Names",true){}
        /// <summary>
        /// Returns the tree found at of/Names/name, or null when either dictionary is missing.
        /// </summary>
        public static NameTree GetTree(PdfDictionary of,string name)
        {
            PdfDictionary ns=null;
            PdfDictionary names=of.GetDictionary<PdfDictionary>("Names",false);
            if(names!=null)ns=names.GetDictionary<PdfDictionary>(name,false);
            if(ns!=null)return new NameTree(ns);
            return null;
        }
        /// <summary>
        /// A null value changes nothing: no Names dictionary is created and no entry is removed.
        /// </summary>
        public static void SetNamedEntry(PdfDictionary of,string name,PdfObject2 value)
        {
            PdfDictionary names=of.GetDictionary<PdfDictionary>("Names",false);
            if(names==null&&(value!=null))
            {
                names=new PdfDictionary();
                of["Names"]=names;
            }
            if(value!=null)
                names[name]=value;
        }
        protected override string ReadKey(PdfObject2 obj)
        {
            // A null key reads as the empty string, which sorts before every other key.
            PdfNull nn=obj as PdfNull;
            if(nn!=null)return string.Empty;
            return obj.ToString();
        }
        protected override PdfObject2 WrapKey(object of)
        {
            string key=(string)of;
            return new PdfString(key);
        }
        /// <summary>
        /// The entry argument is ignored, and children always read their "Names" array.
        /// </summary>
        protected override NameTreeNode<string> CreateChild(PdfDictionary of0, string string1)
        {
            return new NameTree(of0);
        }
        protected override int CompareKeys(object a0,object b0)
        {
            string a=(string)a0;
            string b=(string)b0;
            // Orders keys by UTF-16 code units, with no culture rules.
            return string.CompareOrdinal(a,b);
        }
    }
    internal class NumberTree:NameTreeNode<int>
    {
        public NumberTree(PdfDictionary of):base(of,"Nums"){}
        protected override int ReadKey(PdfObject2 obj)
        {
            // Any object that is not a number reads as key 0.
            PdfNumber ti=obj as PdfNumber;
            return ti==null?0:ti.IntValue;
        }
        protected override PdfObject2 WrapKey(object of)
        {
            int key=(int)of;
            return new PdfNumber(key);
        }
        /// <summary>
        /// The entry argument is ignored, and children always read their "Nums" array.
        /// </summary>
        protected override NameTreeNode<int> CreateChild(PdfDictionary of0, string string1)
        {
            return new NumberTree(of0);
        }
        protected override int CompareKeys(object a0,object b0)
        {
            int a=(int)a0;
            int b=(int)b0;
            return a-b;
        }
    }
}
