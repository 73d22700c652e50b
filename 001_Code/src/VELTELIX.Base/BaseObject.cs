using System.Collections;
using System.Collections.Generic;
using Pdf.Internal;

namespace VELTELIX.Base
{
    /// <summary>
    /// Base of the object tree: every object knows its owner and its index in the owner's
    /// collection, may own a collection of child items, and writes itself to an output.
    /// </summary>
    public class BaseObject : ITreeNode
    {
        private BaseObject owner;
        private int itemIndex = -1;
        private IItemContainer items;

        // Sets the owner (called by BaseObjectCollection).
        internal void SetOwner(BaseObject newOwner)
        {
            this.owner = newOwner;
            if (newOwner == null) this.itemIndex = -1;
        }

        // Sets the index in the owner's collection.
        internal void SetItemIndex(int index)
        {
            this.itemIndex = index;
        }

        internal int ItemIndex
        {
            get { return this.itemIndex; }
        }

        internal BaseObject ParentItem
        {
            get { return this.owner; }
        }

        // Returns the owner as T.
        internal T GetOwner<T>() where T : class
        {
            return this.owner as T;
        }

        internal T FindAncestor<T>() where T : class
        {
            for (BaseObject item = this.owner; item != null; item = item.owner)
            {
                T result = item as T;
                if (result != null) return result;
            }
            return null;
        }

        // Returns true if this object is the given object or lies inside it (the given object is
        // this object or one of its ancestors).
        internal bool IsInside(BaseObject other)
        {
            for (BaseObject item = this; item != null; item = item.owner)
            {
                if (item == other) return true;
            }
            return false;
        }

        // Returns the nearest object that is an ancestor (or self) of both.
        internal static T FindCommonAncestor<T>(T first, T second) where T : BaseObject
        {
            for (BaseObject item = first; item != null; item = item.owner)
            {
                T candidate = item as T;
                if (candidate != null && second.IsInside(candidate)) return candidate;
            }
            return null;
        }

        internal virtual IItemContainer CreateCollection()
        {
            return this.CreateSegmentCollection();
        }

        // The child collection of objects whose items are path segments (PdfSubPath).
        internal virtual IItemContainer CreateSegmentCollection()
        {
            return null;
        }

        // True if the object has child items.
        internal bool HasChildItems
        {
            get { return this.HasItems; }
        }

        // The child items.
        internal IItemContainer ChildItems
        {
            get { return this.Items; }
        }

        internal IItemContainer Items
        {
            get
            {
                if (this.items == null) this.items = this.CreateCollection();
                return this.items;
            }
        }

        internal bool HasItems
        {
            get { return this.items != null && this.items.Count > 0; }
        }

        // Assigns a child object to a field, taking it over from its previous owner.
        internal static void SetChild<T>(ref T field, T value, BaseObject newOwner) where T : BaseObject
        {
            if (object.ReferenceEquals(field, value)) return;
            if (field != null && field.owner == newOwner) field.SetOwner(null);
            field = value;
            if (value != null) value.SetOwner(newOwner);
        }

        internal static void SetOwnedValue<T>(ref T field, T value, BaseObject newOwner) where T : BaseObject
        {
            SetChild<T>(ref field, value, newOwner);
        }

        // Writes the object to the output.
        internal void WriteObject(object output)
        {
            this.WriteContent(output);
        }

        internal void Write(object output)
        {
            this.WriteContent(output);
        }

        protected virtual void WriteContent(object output)
        {
            this.WriteOpen(output);
        }

        protected virtual void WriteOpen(object output)
        {
            this.WriteBody(output);
        }

        protected virtual void WriteBody(object output)
        {
        }

        ITreeNode ITreeNode.Parent2
        {
            get { return this.owner; }
        }

        ITreeNode[] ITreeNode.Children
        {
            get
            {
                if (this.items == null) return new ITreeNode[0];
                return ArrayHelper.ToTypedArray<ITreeNode>(this.items);
            }
        }
    }
}
