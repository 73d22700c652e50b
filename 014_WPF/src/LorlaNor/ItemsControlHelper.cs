/*
 * Helpers that map between items, indexes and generated containers of a WPF ItemsControl, and that
 * add, insert or remove items whether the control holds them in Items or gets them through an
 * ItemsSource. Lookups that start from a container first require it to implement IItemsHost, whose
 * parent items control supplies the generator. Each change goes to Items when no ItemsSource is
 * set and otherwise to the source list through the nested ItemSourceAdapter. After that, AddItem
 * and InsertItem call RealizeItems so a container exists before they look it up. InsertItemBetween
 * turns a pair of neighbouring containers, which may sit at different tree depths, into one
 * InsertItem or AddItem call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.Collections;
using Controls.Internal;

namespace LorlaNor
{
    /// <summary>
    /// Provides array-like access to the item container generator of an items control.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true,Feature="rename",ApplyToMembers=false)]
    public class ItemsControlHelper
    {
        /// <summary>
        /// Throws when the element does not implement IItemsHost, including when it is null,
        /// because the "is" test fails for null. The name argument only labels the message.
        /// </summary>
        private static IItemsHost EnsureItemsHost(UIElement elem, string name)
        {
            IItemsHost cic = elem as IItemsHost;
            if (!(elem is IItemsHost))
            {
                throw new Exception(name + " must be an item container from an LorlaNor ListBox or TreeView.");  
            }
            return cic;
        }

        /// <summary>
        /// Gets the element that was generated for the specified item.
        /// </summary>
        /// <param name="itemsControl">Items control.</param>
        /// <param name="item">Owner item object.</param>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public static UIElement ContainerFromItem(ItemsControl itemsControl, object item)
        {
            // Gives null when no container has been generated for the item; a container that is
            // not a UIElement makes the cast throw.
            return (UIElement)(object)itemsControl.ItemContainerGenerator.ContainerFromItem(item);
        }

        /// <summary>
        /// Gets the element that was generated for the item at the specified index.
        /// </summary>
        /// <param name="itemsControl">Items control.</param>
        /// <param name="index">Index of item.</param>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public static UIElement ContainerFromIndex(ItemsControl itemsControl, int index)
        {
            return (UIElement)(object)itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
        }

        /// <summary>
        /// Gets the item that the specified container was generated for.
        /// </summary>
        /// <param name="container">Items control container.</param>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public static object ItemFromContainer(UIElement container)
        {
            // The generator that knows this container belongs to its parent items control, so the
            // container must be an IItemsHost or EnsureItemsHost throws.
            IItemsHost cic = EnsureItemsHost(container, "container");
            return cic.GetParentItemsControl().ItemContainerGenerator.ItemFromContainer(container);
        }

        /// <summary>
        /// Gets the index of the item of the specified container.
        /// </summary>
        /// <param name="container">Items control container.</param>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public static int IndexFromContainer(UIElement container)
        {
            // A null container gives -1, while a non-null element that is not an IItemsHost still
            // throws.
            if (container == null) return -1;
            ItemsControl owner = EnsureItemsHost(container, "container").GetParentItemsControl();
            // A host with no parent control is treated as not found and gives -1.
            if (owner == null) return -1;
            return owner.ItemContainerGenerator.IndexFromContainer(container);
        }

        /// <summary>
        /// Generates all item containers for the specified items control.
        /// </summary>
        /// <param name="itemsControl">Items control.</param>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public static void RealizeItems(ItemsControl itemsControl)
        {
            IItemContainerGenerator itemContainerGenerator = itemsControl.ItemContainerGenerator;
            // Generation runs forward from the position of index -1, and the loop below calls
            // GenerateNext once for each entry in Items.
            GeneratorPosition startPos = itemContainerGenerator.GeneratorPositionFromIndex(-1);
            // StartAt opens a generation batch, and it must be disposed before the generator can
            // be used again. The finally block does this even if preparing a container throws.
            IDisposable d = itemContainerGenerator.StartAt(startPos, GeneratorDirection.Forward);
            try
            {
                for (int i = 0; i < itemsControl.Items.Count; i++)
                {
                    bool newlyRealized;
                    DependencyObject ctr = itemContainerGenerator.GenerateNext(out newlyRealized);
                    // Containers that already existed were prepared when they were created, so
                    // only new ones are prepared here.
                    if (!newlyRealized) continue;
                    itemContainerGenerator.PrepareItemContainer(ctr);
                }
            }
            finally
            {
                if (d != null)
                {
                    d.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes the given item from the supplied items control.
        /// </summary>
        /// <param name="itemsControl">Items control.</param>
        /// <param name="itemToRemove">Item to remove.</param>
        /// <returns>Removed item index.</returns>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public static int RemoveItem(ItemsControl itemsControl, object itemToRemove)
        {
            int index = -1;

            // A null item, or one not found in Items, leaves the result at -1 and changes nothing.
            if (itemToRemove != null)
            {
                index = itemsControl.Items.IndexOf(itemToRemove);
                if (index != -1)
                {
                    // WPF does not let Items be changed while ItemsSource is in use, so a bound
                    // control is changed through its source list.
                    IEnumerable itemsSource = itemsControl.ItemsSource;
                    if (itemsSource != null)
                    {
                        ItemSourceAdapter itemsList = new ItemSourceAdapter(itemsSource);
                        // The source position is found again by equality, because the index in
                        // Items is a view position and may differ from it. The returned value is
                        // still the view index; a fixed-size or read-only source turns it back
                        // into -1.
                        if (!itemsList.TryRemoveAt(IndexInSource(itemsSource, itemToRemove)))
                        {
                            index = -1;
                        }
                    }
                    else
                    {
                        itemsControl.Items.RemoveAt(index);
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Appends an item to the items control.
        /// </summary>
        /// <param name="itemsControl">Items control.</param>
        /// <param name="itemToAdd">Item to add.</param>
        /// <returns>Container for the item.</returns>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public static UIElement AddItem(ItemsControl itemsControl, object itemToAdd)
        {
            IEnumerable itemsSource = itemsControl.ItemsSource;
            // An unbound control takes the item directly in Items. A bound one appends to its
            // source, and a source that cannot grow gives null with nothing added.
            if (itemsSource == null)
            {
                itemsControl.Items.Add(itemToAdd);
            }
            else
            {
                ItemSourceAdapter itemsList = new ItemSourceAdapter(itemsSource);
                if (!itemsList.TryAdd(itemToAdd))
                {
                    return null;
                }
            }
            RealizeItems(itemsControl);
            // Containers are generated first, then the one at the last view index is returned; for
            // example, 3 items become 4 and the container at index 3 is returned.
            return ContainerFromIndex(itemsControl, itemsControl.Items.Count - 1);
        }

        /// <summary>
        /// Inserts an item to the items control.
        /// </summary>
        /// <param name="itemsControl">Items control.</param>
        /// <param name="index">Index of item.</param>
        /// <param name="itemToInsert">Item to insert.</param>
        /// <returns>Container for the item.</returns>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public static UIElement InsertItem(ItemsControl itemsControl, int index, object itemToInsert)
        {
            IEnumerable itemsSource = itemsControl.ItemsSource;
            if (itemsSource == null)
            {
                itemsControl.Items.Insert(index, itemToInsert);
            }
            else
            {
                ItemSourceAdapter itemsList = new ItemSourceAdapter(itemsSource);
                // The insertion point in the source is where the item now shown at the index
                // lives. For example, if Items[2] sits at position 5 in the source, the new item
                // goes in at 5, just before it. An index at or past Items.Count is passed on
                // unchanged, which appends when it equals Count.
                if (!itemsList.TryInsert(index < itemsControl.Items.Count ? IndexInSource(itemsSource, itemsControl.Items[index]) : index, itemToInsert))
                {
                    return null;
                }
            }
            RealizeItems(itemsControl);
            // The container is looked up by the requested view index after generation, so null
            // comes back when the insert was refused.
            return ContainerFromIndex(itemsControl, index);
        }

        /// <summary>
        /// Inserts an item in between 2 item containers. 2 containers must be
        /// adjacent.
        /// </summary>
        /// <param name="itemToInsert">Object to insert into the tree.</param>
        /// <param name="targetContainer1">The first container.</param>
        /// <param name="targetContainer2">The second container.</param>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public static UIElement InsertItemBetween(object itemToInsert, UIElement targetContainer1, UIElement targetContainer2)
        {
            IItemsHost item1 = targetContainer1 as IItemsHost;
            IItemsHost item2 = targetContainer2 as IItemsHost;

            // A null or non-host container on one side makes the other side decide. After the
            // first container the item is appended to that container's parent control. Before the
            // second container it becomes the first item of that container's parent. With neither
            // usable, an exception is thrown.
            if (item1 == null || item2 == null)
            {
                if (item1 != null)
                {
                    return AddItem(item1.GetParentItemsControl(), itemToInsert);
                }
                if (item2 != null)
                {
                    return InsertItem(item2.GetParentItemsControl(), 0, itemToInsert);
                }
                throw new Exception("targetContainer1 and targetContainer2 must be items of an LorlaNor ListBox or TreeView and can not be both null.");
            }

            // When one container is the parent control of the other, the new item becomes the
            // first child of that parent, which places it between the parent and its first nested
            // item.
            if (item1.GetParentItemsControl() == item2)
            {
                return InsertItem((ItemsControl)item2, 0, itemToInsert);
            }
            if (item2.GetParentItemsControl() == item1)
            {
                return InsertItem((ItemsControl)item1, 0, itemToInsert);
            }

            ItemsControl ic = item1.GetParentItemsControl();
            int index = IndexFromContainer(targetContainer1);
            // If the item just before container1 in its control is container2 or one of
            // container2's ancestors, the pair is adjacent and the item goes in at container1's
            // index, ahead of it.
            if (index > 0)
            {
                DependencyObject ctr = ContainerFromIndex(ic, index - 1);
                if (IsChildContainer(item2, ctr))
                {
                    return InsertItem(ic, index, itemToInsert);
                }
            }
            else
            {
                // When container1 is first in its control, or has no index, the item is placed
                // just before container2 in container2's own parent, if it has an index there.
                index = IndexFromContainer(targetContainer2);
                if (index >= 0)
                {
                    ic = item2.GetParentItemsControl();
                    return InsertItem(ic, index, itemToInsert);
                }
            }

            // Last check, with the roles swapped: the item goes before container2 if the entry
            // just before container2 is container1 or one of container1's ancestors.
            ic = item2.GetParentItemsControl();
            index = IndexFromContainer(targetContainer2);
            if (index > 0)
            {
                DependencyObject ctr = ContainerFromIndex(ic, index - 1);
                if (IsChildContainer(item1, ctr))
                {
                    return InsertItem(ic, index, itemToInsert);
                }
            }

            throw new Exception("targetContainer1 and targetContainer2 are not adjacent items.");
        }

        /// <summary>
        /// Linear scan by object.Equals that returns the first match, so duplicates resolve to the
        /// earliest one, and -1 when the item is absent. It enumerates the whole source in the
        /// worst case.
        /// </summary>
        private static int IndexInSource(IEnumerable source, object item)
        {
            int i = 0;
            foreach (object o in source)
            {
                if (object.Equals(o, item)) return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Walks up from the host through each parent items control that is also an IItemsHost. It
        /// is true when ctr is the host itself or one of its ancestors; in a tree A &gt; B &gt; C,
        /// IsChildContainer(C, A) checks C, then B, then matches A.
        /// </summary>
        private static bool IsChildContainer(IItemsHost cic, DependencyObject ctr)
        {
            for (; cic != null; cic = cic.GetParentItemsControl() as IItemsHost)
            {
                if (cic == ctr)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the parent items control for the specified container.
        /// </summary>
        /// <param name="container">Items control container.</param>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public ItemsControl GetParentItemsControl(UIElement container)
        {
            IItemsHost cic = EnsureItemsHost(container, "container");
            return cic.GetParentItemsControl();
        }

        /// <summary>
        /// Gets the root items control for the specified container.
        /// </summary>
        /// <param name="container">Items control container.</param>
        [System.Reflection.Obfuscation(Exclude=true,Feature="rename")]
        public ItemsControl GetRootItemsControl(UIElement container)
        {
            IItemsHost cic = EnsureItemsHost(container, "container");
            // The root comes from the host's own GetItemsControl rather than from walking the
            // parents here.
            return cic.GetItemsControl();
        }

        /// <summary>
        /// Provides a wrapper framework around IList/IList&lt;T&gt; interfaces.
        /// </summary>
        class ItemSourceAdapter
        {
            /// <summary>
            /// Wrapper for an ItemsSource; callers pass it only a non-null source. The non-generic
            /// IList is used when available, and otherwise the IList`1 interface is found by name
            /// on the runtime type. When neither exists, every Try method reports failure.
            /// </summary>
            private object list;
            private IList iList;
            private Type genType;

            public ItemSourceAdapter(object list)
            {
                this.list = list;
                this.iList = list as IList;
                if (iList == null)
                {
                    Type t = list.GetType();
                    this.genType = t.GetInterface("IList`1");
                }
            }

            /// <summary>
            /// For a non-generic IList only IsFixedSize is read, while a generic list is judged by
            /// ICollection`1.IsReadOnly. A source that is neither counts as fixed, which blocks
            /// every change.
            /// </summary>
            private bool IsFixedSize()
            {
                bool fixedSize = false;
                if (iList != null)
                {
                    fixedSize = iList.IsFixedSize;
                }
                else if (genType != null)
                {
                    fixedSize = (bool)(list.GetType().GetInterface("ICollection`1").GetProperty("IsReadOnly").GetValue(list, null));
                }
                else
                {
                    fixedSize = true;
                }
                return fixedSize;
            }

            public bool TryAdd(object item)
            {
                if (IsFixedSize()) return false;

                if (iList != null)
                {
                    iList.Add(item);
                }
                else if (genType != null)
                {
                    // Add is declared on ICollection`1, not on IList`1, so it is found on that
                    // interface. Errors raised by the target surface from Invoke wrapped in
                    // TargetInvocationException.
                    list.GetType().GetInterface("ICollection`1").GetMethod("Add").Invoke(list, new object[] { item });
                }
                return true;
            }

            public bool TryRemoveAt(int index)
            {
                if (IsFixedSize()) return false;

                if (iList != null)
                {
                    iList.RemoveAt(index);
                }
                else if (genType != null)
                {
                    // RemoveAt and Insert are declared on IList`1 itself, so the interface type
                    // stored in the constructor is used directly.
                    genType.GetMethod("RemoveAt").Invoke(list, new object[] { index });
                }
                return true;
            }

            public bool TryInsert(int index, object value)
            {
                if (IsFixedSize()) return false;

                if (iList != null)
                {
                    iList.Insert(index, value);
                }
                else if (genType != null)
                {
                    // The arguments are boxed into an object array in the order the Insert
                    // signature expects: index first, then value.
                    genType.GetMethod("Insert").Invoke(list, new object[] { index, value });
                }
                return true;
            }
        }
    }
}
