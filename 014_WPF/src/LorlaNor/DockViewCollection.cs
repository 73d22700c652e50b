using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Xml;
using Controls.Internal;
namespace LorlaNor {
    /// <summary>
    /// Defines a collection of DockView objects.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class DockViewCollection:IList<DockView>,System.Collections.IList {
        /// <summary>
        /// The DockView whose child views this collection holds. When it is not null, every insert,
        /// removal and clear sets its HasChildViews flag from the list count.
        /// </summary>
        DockView m_ParentView;
        DockContainer m_DockContainer;
        /// <summary>
        /// Root of the split tree. It is created on the first insert. RemoveSplitView resets it to
        /// null, so the next insert builds a fresh root.
        /// </summary>
        SplitView m_TopSplitView;
        Border m_SplitViewHost;
        PlaceholderHelper m_PlaceholderHelper=new PlaceholderHelper();
        /// <summary>
        /// The order of this list mirrors the nesting of the splits, and InsertCore and
        /// RemoveViewAt find neighbouring splits by index. It must therefore change only together
        /// with the split tree.
        /// </summary>
        List<DockView> m_InnerList;
        /// <summary>
        /// Holds every split made by CreateSplitView, so that a new container can rebind their
        /// styles and CollectSplitViews can report them. Single removals take splits out one at a
        /// time, and ClearViews empties the set at once.
        /// </summary>
        HashSet<SplitView> m_AllSplitViews;
                internal DockViewCollection(DockView parentView){m_ParentView=parentView;m_InnerList=new List<DockView>();
                                                      m_AllSplitViews=new HashSet<SplitView>();}
        internal DockView Owner{
                                            get{return m_ParentView;}}
        internal SplitView RootSplit{
                                            get{return m_TopSplitView;}}
        internal Border RootBorder{
            get{return m_SplitViewHost;}
            // The root split is detached from the old border before the new border is stored. If
            // no root exists yet, InsertCore puts it into the border once it creates one.
            set{
                if (m_SplitViewHost!=value) {
                if (m_SplitViewHost!=null)m_SplitViewHost.Child=null;
                m_SplitViewHost=value;
                if (m_SplitViewHost!=null){
                    if (m_TopSplitView!=null) m_SplitViewHost.Child=m_TopSplitView;
                }
            }}}
        internal DockContainer Container{
            get{return m_DockContainer;}
            // Views and split style bindings are unlinked from the old container first. For a
            // non-null new container, every tracked split is bound two-way to its SplitViewStyle,
            // each view gets the container, and DockViewAdded is raised for each view in list
            // order. Assigning the same container again does nothing.
            set{if (m_DockContainer!=value) {
                foreach (var view in m_InnerList) view.Container=null;
                foreach(var splitView in m_AllSplitViews) BindingOperations.ClearBinding(splitView,SplitView.StyleProperty);
                m_DockContainer=value;
                if (m_DockContainer!=null) {
                    foreach (var splitView in  m_AllSplitViews) BindingHelper.BindTwoWay(m_DockContainer,DockContainer.SplitViewStyleProperty,splitView,FrameworkElement.StyleProperty);
                    foreach (var view in m_InnerList) view.Container=m_DockContainer;
                    foreach (var view in m_InnerList) m_DockContainer.RaiseDockViewAdded(view);
                }
                }}}
        [Obfuscation(Feature = "rename", Exclude = true)]
        public int IndexOf(DockView view) {
            return m_InnerList.IndexOf(view);}
        [Obfuscation(Feature = "rename", Exclude = true)]
        public void Insert(int index,DockView view) {
            InsertCore(index,view);}
        [Obfuscation(Feature = "rename", Exclude = true)]
        public void RemoveAt(int index) {
            RemoveViewAt(index);}
        [Obfuscation(Feature = "rename", Exclude = true)]
        public DockView this[int index] {
            get {
                return m_InnerList[index];}
            // Null is rejected, and assigning the view already at that index changes nothing. Any
            // other view replaces the old one through the normal remove and insert paths, so the
            // split tree is rebuilt the usual way.
            set {
                if (value==null) throw new ArgumentNullException("value");
                if (this[index]!=value) {
                    RemoveAt(index);
                    Insert(index,value);
                }
            }
        }
        [Obfuscation(Feature = "rename", Exclude = true)]
        public void Add(DockView item) {
            InsertCore(m_InnerList.Count,item);
        }
        [Obfuscation(Feature = "rename", Exclude = true)]
        public void Clear() { ClearViews(); }
        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool Contains(DockView item) {
            return m_InnerList.Contains(item);
        }
        [Obfuscation(Feature = "rename", Exclude = true)]
        public void CopyTo(DockView[] array,int arrayIndex) {
            m_InnerList.CopyTo(array,arrayIndex);
        }
        [Obfuscation(Feature = "rename", Exclude = true)]
        public int Count { get { return m_InnerList.Count; } }
        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool IsReadOnly { get { return false; } }
        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool Remove(DockView item) {
            int index=IndexOf(item);
            // Returns false and leaves the layout untouched when the view is not in the list.
            if (index>=0) { RemoveAt(index);return true;} return false;
        }
        [Obfuscation(Feature = "rename", Exclude = true)]
        public IEnumerator<DockView> GetEnumerator() {
            return m_InnerList.GetEnumerator();}
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return m_InnerList.GetEnumerator();
            }
        int System.Collections.IList.Add(object value) {
            // Add always appends, so the new view sits at the last index.
            Add((DockView)value);return Count-1;}
        void System.Collections.IList.Clear() {
            Clear();}
        bool System.Collections.IList.Contains(object value) {
            return Contains((DockView)value);}
        int System.Collections.IList.IndexOf(object value) {
            return IndexOf((DockView)value);}
        void System.Collections.IList.Insert(int index, object value) {
            Insert(index,(DockView)value);}
        bool System.Collections.IList.IsFixedSize {get{return false;}}
        bool System.Collections.IList.IsReadOnly {get{return false;}}
        void System.Collections.IList.Remove(object value) {
            Remove((DockView)value);}
        void System.Collections.IList.RemoveAt(int index) {
            RemoveAt(index);}
        object System.Collections.IList.this[int index] {
            get {return this[index];}
            set {this[index]=(DockView)value;}}
        void System.Collections.ICollection.CopyTo(System.Array array, int index) {
            ((System.Collections.ICollection)m_InnerList).CopyTo(array,index);}
        int System.Collections.ICollection.Count {get{return Count;}}
        bool System.Collections.ICollection.IsSynchronized {
            get {return false;}}
        object System.Collections.ICollection.SyncRoot {
            get {return ((System.Collections.ICollection)m_InnerList).SyncRoot;}}
        /// <summary>
        /// Views form a chain of splits leaning to one side. Each split holds a view in View1, and
        /// in View2 either the next view or the split holding the rest. For v0, v1, v2 the root
        /// holds v0 and a split, and that split holds v1 and v2.
        /// </summary>
        void InsertCore(int index,DockView view) {
            // Any view already linked to a collection, this one included, is rejected, so the same
            // view cannot be added twice.
            if (view.DockViewCollection!=null) throw new System.ArgumentException("The DockView to be added already belong to another DockViewCollection.","view");
            view.DockViewCollection=this;
            if (m_TopSplitView==null) {
                m_TopSplitView=CreateSplitView();
                if (m_SplitViewHost!=null) m_SplitViewHost.Child=m_TopSplitView;
            }
            // The layout steps below run against the list as it was before the insert, so
            // m_InnerList[index-1] is still the view that will come before the new one.
            int count=m_InnerList.Count;
            bool rightBottom=index==count;
            // The first two appends fill the root's own slots. Index 0 goes to View1, and index 1
            // goes to View2 because View1 then already holds a DockView.
            if (rightBottom&&index<2) {
                ReplaceSplitViewView(m_TopSplitView,view);
            } else if (index>0) {
                SplitView parentSplitView=LayoutExtensions.FindAncestor<SplitView>(m_InnerList[index-1]);
                UIElement nextView=parentSplitView.View2;
                parentSplitView.View2=null;
                SplitView nextSplitView=CreateSplitView();
                if (rightBottom) {
                    ReplaceSplitViewView(nextSplitView,nextView);
                    ReplaceSplitViewView(nextSplitView,view);
                }else {
                    ReplaceSplitViewView(nextSplitView,view);
                    ReplaceSplitViewView(nextSplitView,nextView);
                }
                parentSplitView.View2=nextSplitView;
            }else if (count==1) {
                UIElement oldView=m_TopSplitView.View1;
                m_TopSplitView.View1=null;
                ReplaceSplitViewView(m_TopSplitView,view);
                ReplaceSplitViewView(m_TopSplitView,oldView);
            }else{
                SplitView newSplitView=CreateSplitView();
                if (m_SplitViewHost!=null) m_SplitViewHost.Child=null;
                ReplaceSplitViewView(newSplitView,view);
                ReplaceSplitViewView(newSplitView,m_TopSplitView);
                if (m_SplitViewHost!=null) m_SplitViewHost.Child=newSplitView;
                m_TopSplitView=newSplitView;   
            }
            view.Container=m_DockContainer;
            m_InnerList.Insert(index,view);
            // FloatSizeOnShow sizes the slot the view holds in its own split, using the width for
            // a horizontal split and the height otherwise. A size of 300 by 200 in a vertical
            // split gives the slot a GridLength of 200.
            if (view.FloatSizeOnShow.HasValue) {
                Size size=view.FloatSizeOnShow.Value;
                SplitView parentSplitView=LayoutExtensions.FindAncestor<SplitView>(view);
                if (parentSplitView.View1==view) {
                    if (parentSplitView.Orientation==Orientation.Horizontal) parentSplitView.View1Width=new GridLength(size.Width);
                    else parentSplitView.View1Width=new GridLength(size.Height);
                }else{
                    if (parentSplitView.Orientation==Orientation.Horizontal) parentSplitView.View2Width=new GridLength(size.Width);
                    else parentSplitView.View2Width=new GridLength(size.Height);          
                }
            }
            // Once the view is linked and placed, its State is coerced again and the parent flag
            // and float minimum sizes are refreshed. The container is told last, when the view is
            // fully in place.
            view.CoerceValue(DockView.StateProperty);
            if (m_ParentView!=null) m_ParentView.HasChildViews=m_InnerList.Count>0;
            view.ArrangeFloatMinSize(true);
            if (m_DockContainer!=null) {
                if (view.IsDocumentView) m_DockContainer.UpdateSplitViewDocumentViews(view);
                                            m_DockContainer.RaiseDockViewAdded(view);}
                    }
        /// <summary>
        /// Each split gets a 20 pixel minimum on both panes and the orientation handler. Its style
        /// is bound two-way to the container's split style here if a container is already set;
        /// otherwise the Container setter binds it later.
        /// </summary>
        SplitView CreateSplitView() {
            SplitView view=new SplitView();
            if (m_DockContainer!=null) BindingHelper.BindTwoWay(m_DockContainer,DockContainer.SplitViewStyleProperty,view,FrameworkElement.StyleProperty);
            view.View1MinWidth=20;view.View2MinWidth=20;
            view.OrientationChanged+=new RoutedEventHandler(OnSplitViewOrientationChanged);
            m_AllSplitViews.Add(view);
            return view;
        }
        /// <summary>
        /// The split is taken from OriginalSource. Each of its two panes that is a DockView then
        /// recomputes its float minimum size for the new orientation.
        /// </summary>
        static void OnSplitViewOrientationChanged(object sender,RoutedEventArgs e){
            SplitView splitView=(SplitView)e.OriginalSource;
            DockView dockView=splitView.View1 as DockView;
            if (dockView!=null) dockView.ArrangeFloatMinSize();
            dockView=splitView.View2 as DockView;
            if (dockView!=null) dockView.ArrangeFloatMinSize();
        }
        /// <summary>
        /// Puts an element in the first free slot. A DockView that fills an empty View1 sets the
        /// split's direction from its Dock: Left or Right gives Horizontal, Top or Bottom gives
        /// Vertical, and Right or Bottom also sets SwapView. A view docked Bottom therefore makes
        /// its split vertical and swapped.
        /// </summary>
        void ReplaceSplitViewView(SplitView splitView,UIElement view) {
            if (view is DockView) {
                DockView dockView=(DockView)view;
                if (splitView.View1==null) {
                    splitView.View1=dockView;
                    Dock dock=dockView.Dock;
                    splitView.Orientation=dock==Dock.Left||dock==Dock.Right?Orientation.Horizontal:Orientation.Vertical;
                    splitView.SwapView=dock==Dock.Right||dock==Dock.Bottom;
                }else{
                    var oldView=splitView.View1;
                    if (oldView is DockView) splitView.View2=view;
                    else{
                        splitView.View1=null;
                        ReplaceSplitViewView(splitView,view);
                        ReplaceSplitViewView(splitView,oldView);
                    }
                }
                dockView.ArrangeFloatMinSize();
            }else{
                // Elements that are not DockViews, such as nested splits, only fill View1 if it is
                // empty and View2 otherwise, and leave the orientation as it is.
                if (splitView.View1==null) splitView.View1=view;
                else splitView.View2=view;
            }
        }
        /// <summary>
        /// Forces the view, and all of its child views recursively, back to Docked.
        /// </summary>
        void UndockDockViewForClear(DockView view) {
            if (view.State!=DockViewState.Docked) view.State=DockViewState.Docked;
            foreach (var v in view.ChildViews) UndockDockViewForClear(v);            
        }
        /// <summary>
        /// Removes one view and closes the gap in the split chain. The case depends on the view's
        /// distance from the end of the list, which is read before the list changes.
        /// </summary>
        internal void RemoveViewAt(int index) {
            DockView view=m_InnerList[index];
            UndockDockViewForClear(view);
            if (view.IsActive) {
                if (m_DockContainer!=null) m_DockContainer.ActiveView=null;
            }
            view.ArrangeFloatMinSize(false);
            int count=m_InnerList.Count;
            // Removing the last view. With one or two views, only a root slot is emptied.
            // Otherwise the split holding the previous view and this one is dropped, and the
            // previous view takes its place in the grandparent's View2; for v0, v1, v2, removing
            // v2 leaves the root holding v0 and v1.
            if (index==count-1) {
                if (index==0) m_TopSplitView.View1=null;
                else if (index==1) m_TopSplitView.View2=null;
                else{
                    DockView previousView=m_InnerList[index-1];
                    SplitView previousParentSplitView=LayoutExtensions.FindAncestor<SplitView>(previousView);
                    SplitView previousSplitView=LayoutExtensions.FindAncestor<SplitView>(previousParentSplitView);
                    RemoveSplitView(previousParentSplitView);
                    previousSplitView.View2=previousView;
                }
            }else if (index==count-2) {
                // With two views, both root slots are cleared and the remaining view is placed
                // again, so the root's orientation now comes from that view's Dock.
                if (count==2) {
                    UIElement lastView=m_TopSplitView.View2;
                    m_TopSplitView.View1=null;
                    m_TopSplitView.View2=null;
                    ReplaceSplitViewView(m_TopSplitView,lastView);
                }else {
                    // The second-to-last view shares the last split with the last view. That split
                    // is dropped, and the last view moves into View2 of the split holding the view
                    // before it.
                    SplitView parentSplitView=LayoutExtensions.FindAncestor<SplitView>(view);
                    SplitView secondLastSplitView=LayoutExtensions.FindAncestor<SplitView>(m_InnerList[index-1]);
                    UIElement lastView=parentSplitView.View2;
                    RemoveSplitView(parentSplitView);
                    secondLastSplitView.View2=lastView;
                }
            }else{
                // For an earlier view, its own split stays in place and takes the orientation and
                // swap setting of the next view's split. It then receives the next view and that
                // split's View2 content, and the next split is dropped. For v0 to v3, removing v1
                // leaves v1's old split holding v2 and v3.
                SplitView curSplitView=LayoutExtensions.FindAncestor<SplitView>(view);
                DockView nextView=m_InnerList[index+1];
                SplitView nextDockViewSplitView=LayoutExtensions.FindAncestor<SplitView>(nextView);
                UIElement nextSplitViewView=nextDockViewSplitView.View2;
                curSplitView.SwapView=nextDockViewSplitView.SwapView; 
                curSplitView.Orientation=nextDockViewSplitView.Orientation; 
                RemoveSplitView(nextDockViewSplitView);
                curSplitView.View1=nextView;
                curSplitView.View2=nextSplitViewView;
            }
            // The view is unlinked only after the layout is repaired, because the steps above
            // index the old list.
            m_InnerList.RemoveAt(index);
            view.DockViewCollection=null;
            view.Container=null;
            view.CoerceValue(DockView.StateProperty);
            if (m_ParentView!=null) m_ParentView.HasChildViews=m_InnerList.Count>0;
            // Unlike an insert, no added-style event is raised here; only the document views are
            // refreshed, and only when the removed view was a document view.
            if (m_DockContainer!=null) {
                if (view.IsDocumentView) m_DockContainer.UpdateSplitViewDocumentViews(null);}
                    }
        internal void ClearViews() {
            DockView docKView=null;
													// The active view is read once before the loop. It
													// stays null when there is no container, so the
													// comparison below never matches in that case.
													if (m_DockContainer!=null) docKView=m_DockContainer.ActiveView;
            foreach(var view in m_InnerList) {
                if (view.State!=DockViewState.Docked) view.State=DockViewState.Docked;
                if (view==docKView) m_DockContainer.ActiveView=null;
                // Only the direct views are unlinked. Their own child collections stay attached to
                // them.
                view.DockViewCollection=null;
                view.Container=null;
            }
            m_InnerList.Clear();
            if (m_ParentView!=null) m_ParentView.HasChildViews=false;
            // With clearAll set, every nested split is detached and the root and host border are
            // reset. The tracking set is then emptied in one step.
            RemoveSplitView(m_TopSplitView,true);
												m_AllSplitViews.Clear();
            }
        /// <summary>
        /// Detaches a split's two panes and removes its style binding. With clearAll false, only
        /// this split is detached and its former children can be placed elsewhere. With clearAll
        /// true, nested splits are detached recursively.
        /// </summary>
        void RemoveSplitView(SplitView parentSplitView,bool clearAll=false) {
            if (parentSplitView==null) return;
            if (parentSplitView.View1!=null) {
                if (clearAll) RemoveSplitView(parentSplitView.View1 as SplitView,clearAll);
                                parentSplitView.View1=null;}
            if (parentSplitView.View2!=null) {
                if (clearAll) RemoveSplitView(parentSplitView.View2 as SplitView,clearAll);
                parentSplitView.View2=null;}
            BindingOperations.ClearBinding(parentSplitView,SplitView.StyleProperty);
            if (parentSplitView==m_TopSplitView) {
                m_TopSplitView=null;
                if (m_SplitViewHost!=null) m_SplitViewHost.Child=null;
            }
            if (!clearAll) m_AllSplitViews.Remove(parentSplitView);
            }
        /// <summary>
        /// Walks the tree in pre-order, visiting each view before its child views. A visitor that
        /// returns false ends the loop at the level where it was called.
        /// </summary>
        internal void ForEachView(Func<DockView,bool> visitor) {
            foreach(var view in m_InnerList) {
                if (!visitor(view)) return;
                                                                                if (view.HasChildViews) view.ChildViews.ForEachView(visitor);
            }
        }
        internal void WriteXml(XmlWriter writer) {
                                            // Views are written in list order, which is also the
                                            // order LoadViews adds them back, so the split nesting
                                            // is rebuilt the same way.
                                            foreach(var item in m_InnerList) item.Save(writer);}
        internal void PrepareAllViews(){
            // Calls RevertState on every view in the tree, nested views included.
            ForEachView(p=>{p.RevertState();return true;});}
        /// <summary>
        /// Clears first, so the loaded views replace the current ones. Elements that load as null
        /// are skipped, and an element that throws is logged to the error stream while the
        /// remaining elements still load.
        /// </summary>
        internal void LoadViews(DockContainer container,XmlElement parentElem) {
            Clear();
            foreach (var childElem in LayoutExtensions.GetChildElements(parentElem)) {
                try{
                    DockView child=DockView.LoadState(container,childElem);
                    if (child!=null) Add(child);
                }catch(Exception e){Console.Error.WriteLine(e.ToString());}
            }
                            }
        internal void FinalizeAllViews() {
            // Calls DoRefreshState on every view in the tree, nested views included.
            ForEachView(p=>{p.DoRefreshState();return true;});}
        /// <summary>
        /// Returns the first view whose ViewId compares equal under culture-sensitive comparison,
        /// or null when none matches.
        /// </summary>
        internal DockView FindViewById(string id) {
            DockView rt=null;
            ForEachView(p=>{
                if (string.Compare(p.ViewId, id) == 0) {
                    rt=p;return false;}
                return true;});
            return rt;
        }
        /// <summary>
        /// Searches the items of each view in walk order and returns the first item whose ItemId
        /// matches, or null.
        /// </summary>
        internal DockItem FindItemById(string id) {
            DockItem rt=null;
            ForEachView(p=>{
                foreach(var item in p.Items) {
                    if (string.Compare(item.ItemId,id)==0) {
                        rt=item;return false;}
                                    }
                return true;
            });
            return rt;
        }
        /// <summary>
        /// Appends this level's tracked splits first, then those of each view's child collection,
        /// depth first.
        /// </summary>
        internal void CollectSplitViews(List<SplitView> views) {
            if (m_AllSplitViews!=null) views.AddRange(m_AllSplitViews);
            foreach (var v in this){
                if (v.ChildViews.Count>0) v.ChildViews.CollectSplitViews(views);}
        }
    }
}
