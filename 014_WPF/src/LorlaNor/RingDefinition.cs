/*
 * Describes the rings of a radial panel and keeps them in a list that knows its owner. Each
 * RingDefinition holds its element size and ring radius as Unit values. The Resolve methods turn
 * these into pixels, either as a fixed value or as a factor of a total that the caller passes in.
 * Size and radius changes ask the parent RadialPanel to redo its radial layout, while alignment
 * and rotation changes only ask it to re-arrange. RingDefinitionCollection stores rings in a
 * growable array, writes each ring's slot into CollectionIndex on every insert, shift or removal,
 * and adds or removes the ring as a logical child of the owning panel. Every structural change
 * bumps a version counter that the nested enumerator checks, so changing the collection while
 * enumerating it makes the enumerator throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Controls.Internal;

namespace LorlaNor
{
    /// <summary>
    /// Defines a ring in a RadialPanel.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class RingDefinition : FrameworkContentElement
    {
        /// <summary>
        /// Nothing to set up here; the ring starts detached, with CollectionIndex at -1, until a
        /// collection inserts it.
        /// </summary>
        public RingDefinition()
        {
            // Value change notifications are handled in OnPropertyChanged.
        }

        /// <summary>
        /// RingAlignment and RotationMode are attached properties owned by RadialPanel but stored
        /// on the ring, so their changes arrive here rather than through callbacks registered in
        /// this class.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // These two only affect where the children are placed, so they lead to an arrange pass
            // rather than a full radial layout invalidation.
            if (e.Property == RadialPanel.RingAlignmentProperty)
            {
                OnRingAlignmentChanged(this, EventArgs.Empty);
            }
            else if (e.Property == RadialPanel.RotationModeProperty)
            {
                OnRotationModeChanged(this, EventArgs.Empty);
            }
        }

        #region Dependency Properties
        /// <summary>
        /// Width and Height share one change callback that refreshes the parent's radial layout,
        /// and a validation callback that rejects negative values before they are stored.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(Unit), typeof(RingDefinition), new FrameworkPropertyMetadata(new Unit(30), OnClearMeasureCacheChanged), IsValidSizeOrRadius);

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(Unit), typeof(RingDefinition), new FrameworkPropertyMetadata(new Unit(30), OnClearMeasureCacheChanged), IsValidSizeOrRadius);

        /// <summary>
        /// A radius change only reaches the panel when the ring is attached (CollectionIndex not
        /// -1); the cast assumes that an attached ring's Parent is a RadialPanel.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX", typeof(Unit), typeof(RingDefinition), new FrameworkPropertyMetadata(new Unit(0), delegate(DependencyObject d, DependencyPropertyChangedEventArgs dpcea)
        {
            RingDefinition ringDefinition = d as RingDefinition;
            if (ringDefinition != null && ringDefinition.IsAttached)
            {
                var radialPanel = (RadialPanel)ringDefinition.Parent;
                radialPanel.InvalidateRadialLayout();
            }
        }));

        /// <summary>
        /// Same handling as RadiusX, for the vertical axis.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY", typeof(Unit), typeof(RingDefinition), new FrameworkPropertyMetadata(new Unit(0), delegate(DependencyObject d, DependencyPropertyChangedEventArgs dpcea)
        {
            RingDefinition ringDefinition = d as RingDefinition;
            if (ringDefinition != null && ringDefinition.IsAttached)
            {
                var radialPanel = (RadialPanel)ringDefinition.Parent;
                radialPanel.InvalidateRadialLayout();
            }
        }));

        /// <summary>
        /// Gets or sets the width of the elements in the ring.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public Unit Width
        {
            get { return (Unit)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of the elements in the ring.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public Unit Height
        {
            get { return (Unit)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the radius of the ring in the horizontal axis.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public Unit RadiusX
        {
            get { return (Unit)GetValue(RadiusXProperty); }
            set { SetValue(RadiusXProperty, value); }
        }

        /// <summary>
        /// Gets or sets the radius of the ring in the vertical axis.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public Unit RadiusY
        {
            get { return (Unit)GetValue(RadiusYProperty); }
            set { SetValue(RadiusYProperty, value); }
        }

        /// <summary>
        /// Gets or sets the alignment logic to use for arranging the ring of children.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public RingAlignment Alignment
        {
            // Forwards to the RadialPanel attached property, so setting Alignment here and setting
            // RadialPanel.RingAlignment on the ring in markup store the same value, and both end
            // in OnPropertyChanged.
            get { return RadialPanel.GetRingAlignment(this); }
            set { RadialPanel.SetRingAlignment(this, value); }
        }

        /// <summary>
        /// Gets or sets the rotation mode the use when rotating the elements in the ring.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public RotationMode RotationMode
        {
            // Like Alignment, this is the RadialPanel attached property stored on the ring.
            get { return RadialPanel.GetRotationMode(this); }
            set { RadialPanel.SetRotationMode(this, value); }
        }
        #endregion

        #region Property Validation Logic
        /// <summary>
        /// Checks if this ring definition has its index set in its parent collection.
        /// </summary>
        internal bool IsAttached
        {
            // -1 is both the field's initial value and the marker the collection writes on
            // removal; any other value is the ring's slot in the collection.
            get { return index != -1;  }
        }

        /// <summary>
        /// Returns the index of the ring definition in its parent collection.
        /// </summary>
        internal int CollectionIndex
        {
            // RingDefinitionCollection keeps this in step on every insert, shift and removal;
            // IndexOf returns it directly instead of scanning, so it must match the ring's real
            // slot.
            get { return index; }
            set { index = value; }
        }

        int index = -1;
        #endregion

        #region Logical Child Container
        /// <summary>
        /// Gets or sets the layout information of this ring.
        /// </summary>
        internal RingInfo LayoutInfo
        {
            // Per-ring layout data for the panel; this class only stores it.
            get { return layoutInfo; }
            set { layoutInfo = value; }
        }

        RingInfo layoutInfo;
        #endregion




        /// <summary>
        /// A fixed radius is used as is; otherwise the effective percent is a factor of
        /// totalRadius, so a factor of 0.5 with a totalRadius of 200 gives a radius of 100.
        /// </summary>
        internal double ResolveRadiusX(double totalRadius)
        {
            if (RadiusX.IsFixed)
            {
                return RadiusX.Value;
            }
            else
            {
                return RadiusX.EffectivePercentValue * totalRadius;
            }
        }

        /// <summary>
        /// Vertical counterpart of ResolveRadiusX, with the same fixed-or-factor rule.
        /// </summary>
        internal double ResolveRadiusY(double totalRadius)
        {
            if (RadiusY.IsFixed)
            {
                return RadiusY.Value;
            }
            else
            {
                return RadiusY.EffectivePercentValue * totalRadius;
            }
        }

        /// <summary>
        /// A fixed Width wins; otherwise the factor is applied to availableWidth, so 0.25 of 400
        /// gives 100.
        /// </summary>
        internal double ResolveWidth(double availableWidth)
        {
            if (Width.IsFixed)
            {
                return Width.Value;
            }
            else
            {
                return Width.EffectivePercentValue * availableWidth;
            }
        }

        /// <summary>
        /// Same rule as ResolveWidth, applied to availableHeight.
        /// </summary>
        internal double ResolveHeight(double availableHeight)
        {
            if (Height.IsFixed)
            {
                return Height.Value;
            }
            else
            {
                return Height.EffectivePercentValue * availableHeight;
            }
        }

        /// <summary>
        /// Shared change callback for Width and Height; a detached ring has no panel to notify, so
        /// nothing happens until it is added.
        /// </summary>
        private static void OnClearMeasureCacheChanged(DependencyObject d, DependencyPropertyChangedEventArgs dpcea)
        {
            RingDefinition ringDefinition = d as RingDefinition;
            if (ringDefinition != null && ringDefinition.IsAttached)
            {
                var dialog = (RadialPanel)ringDefinition.Parent;
                dialog.InvalidateRadialLayout();
            }
        }

        /// <summary>
        /// Only the numeric Value is checked, so a negative value is refused whether it is fixed or
        /// a percent; the property system then throws on SetValue and does not store it.
        /// </summary>
        private static bool IsValidSizeOrRadius(object value)
        {
            Unit unit = (Unit)value;
            return unit.Value >= 0;
        }

        /// <summary>
        /// Unlike the size callbacks, this does not require IsAttached, and it does nothing when
        /// Parent is not a RadialPanel.
        /// </summary>
        private void OnRingAlignmentChanged(object o, EventArgs args)
        {
            RadialPanel r = Parent as RadialPanel;
            if (r != null)
            {
                r.InvalidateArrange();
            }
        }

        private void OnRotationModeChanged(object o, EventArgs args)
        {
            RadialPanel r = Parent as RadialPanel;
            if (r != null)
            {
                r.InvalidateArrange();
            }
        }
    }

    /// <summary>
    /// Represents a collection of ring definitions.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
	public class RingDefinitionCollection : IList<RingDefinition>, IList
    {
		/// <summary>
		/// The owner receives the layout invalidations and logical child registration for every
		/// ring added or removed.
		/// </summary>
		internal RingDefinitionCollection(RadialPanel owner)
        {
            _owner = owner;
		}

		/// <summary>
		/// _isInInitializer mutes layout invalidation while the initial rings are added; versions
		/// and CollectionIndex values are still updated. A null or already-parented entry throws
		/// through Add.
		/// </summary>
		internal RingDefinitionCollection(RadialPanel owner, params RingDefinition[] initialData)
        {
            _isInInitializer = true;

			_owner = owner;
			foreach (RingDefinition value in initialData)
            {
				Add(value);
			}

            _isInInitializer = false;
		}

		/// <summary>
		/// Runs before structural changes. The version bump makes live enumerators fail on their
		/// next MoveNext or Reset, and the owner is told to redo its radial layout unless the
		/// collection is still initializing or has been detached.
		/// </summary>
		private void PrivateWillChange()
        {
			_version++;

            if (_isInInitializer || _owner == null)
            {
                return;
            }
            _owner.InvalidateRadialLayout();
		}

        /// <summary>
        /// Called at the start of each mutating entry point, but it has an empty body.
        /// </summary>
        private void PrivateWillUpdateChild()
        {
        }

        /// <summary>
        /// Rejects null, non-ring values, and rings whose Parent is already set, so a ring cannot
        /// be added while it still has a logical parent.
        /// </summary>
        private static void PrivateVerify(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            RingDefinition ringDefinition = value as RingDefinition;
            if (!(value is RingDefinition))
            {
                throw new ArgumentException("The provided value is not of type RingDefinition");
            }

            if (ringDefinition.Parent != null)
            {
                throw new ArgumentException("The provided value is already attached to another RingDefinitionCollection");
            }
        }

        /// <summary>
        /// Fills a slot that the caller has already made room for, records the slot in the ring and
        /// adds the ring to the panel's logical tree; it neither shifts items nor changes _count.
        /// </summary>
        private void PrivateInsert(int index, RingDefinition value)
        {
            _data[index] = value;

            // Notify the new child about their index (within their parent collection)
            value.CollectionIndex = index;

            _owner.AddRingLogicalChild(value);
        }

        /// <summary>
        /// Reverse of PrivateInsert for one slot: it empties the slot, marks the ring detached and
        /// drops it from the logical tree, leaving shifting and _count to the caller.
        /// </summary>
        private void PrivateRemove(int index, RingDefinition value)
        {
            _data[index] = null;

            // Notify the removed child that it no longer has an index
            value.CollectionIndex = -1;

            _owner.RemoveRingLogicalChild(value);
        }

        /// <summary>
        /// An empty collection starts with 4 slots and a full one doubles, so appending a fifth
        /// ring to a full array of 4 grows it to 8. Items at index and above then move up one slot,
        /// starting from the end so none is overwritten, and each gets its new CollectionIndex.
        /// </summary>
        private void PrivateInsertAt(int index, RingDefinition value)
        {
            PrivateWillChange();

            if (_data == null)
            {
                PublicResize(4);
            }
            else if (_count == _data.Length)
            {
                PublicResize(System.Math.Max(_data.Length * 2, 4));
            }

            for (int i = _count - 1; i >= index; i--)
            {
                RingDefinition ringDefinition = _data[i];
                _data[i + 1] = ringDefinition;
                ringDefinition.CollectionIndex = i + 1;
            }

            // After the shift, this slot still points at the ring that moved up; it is cleared and
            // counted before PrivateInsert fills it.
            _data[index] = null;
            _count++;

            PrivateInsert(index, value);
        }

        /// <summary>
        /// Reallocates only when the size differs, copying the first _count entries; a size of zero
        /// or less drops the array. Callers here only grow the array, so _count never exceeds
        /// newSize.
        /// </summary>
        private void PublicResize(int newSize)
        {
            if (newSize <= 0)
            {
                _data = null;
            }
            else if (_data == null || (newSize != _data.Length))
            {
                RingDefinition[] list = new RingDefinition[newSize];
                if (_count > 0)
                {
                    if (_data != null)
                    {
                        Array.Copy(_data, 0, list, 0, _count);
                    }
                }
                _data = list;
            }
        }

        /// <summary>
        /// Uses the ring's stored CollectionIndex instead of searching. Later rings move down one
        /// slot with their indexes updated: removing index 1 of 3 leaves _count at 2, moves the old
        /// index-2 ring to slot 1 and clears slot 2.
        /// </summary>
        private void PrivateRemove(RingDefinition value)
        {
            //
            // This fires change notifications and removes the logical relationship.
            //
            PrivateWillChange();

            int index = value.CollectionIndex;
            PrivateRemove(index, value);

            _count--;

            for (int i = index; i < _count; i++)
            {
                _data[i] = _data[i + 1];
                _data[i].CollectionIndex = i;
            }
            _data[_count] = null;
        }

        /// <summary>
        /// Unlike IList.Contains and Contains, which return false, this throws for null or non-ring
        /// values; membership means the ring's Parent is this collection's owner.
        /// </summary>
        private bool PrivateContains(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            RingDefinition ringDefinition = value as RingDefinition;

            if (!(value is RingDefinition))
            {
                throw new ArgumentException("The provided value is not of type RingDefinition");
            }

            return ringDefinition.Parent == _owner;
        }

        #region IEnumerable implementation

        /// <summary>
        /// Returns a version-checked RingEnumerator; the generic interface method casts that same
        /// object.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public IEnumerator GetEnumerator() { return new RingEnumerator(this); }

        IEnumerator<RingDefinition> IEnumerable<RingDefinition>.GetEnumerator() { return (IEnumerator<RingDefinition>)GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        #endregion

        #region ICollection implementation
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public void Add(RingDefinition item)
        {
            PrivateWillUpdateChild();
            PrivateVerify(item);
            // Appending inserts at _count, so no items shift and only growth may occur.
            PrivateInsertAt(_count, item);
        }

        int IList.Add(object value)
        {
            PrivateWillUpdateChild();
            PrivateVerify(value);
            PrivateInsertAt(_count, (RingDefinition)value);
            // After the append _count has grown by one, so this is the index of the value just
            // added.
            return _count - 1;
        }

        /// <summary>
        /// Null and non-ring values give false rather than throwing.
        /// </summary>
        bool IList.Contains(object value)
        {
            RingDefinition ringDefinition = value as RingDefinition;
            return (ringDefinition != null) &&
                   (ringDefinition.Parent == _owner);
        }

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public void Clear()
        {
            ClearItems(true);
        }




        /// <summary>
        /// Detaches every ring and resets _count without shifting, because everything goes. With
        /// markDirty false, the version is not bumped and the owner is not asked to lay out again.
        /// The array is kept for reuse.
        /// </summary>
        internal void ClearItems(bool markDirty)
        {
            PrivateWillUpdateChild();

            if (markDirty)
            {
                PrivateWillChange();
            }

            for (int i = 0; i < _count; i++)
            {
                RingDefinition child = _data[i];

                PrivateRemove(i, child);


                _data[i] = null;
            }
            _count = 0;
        }

        int IList.IndexOf(object value)
        {
            return IndexOf(value as RingDefinition);
        }

        void IList.Insert(int index, object value)
        {
            PrivateWillUpdateChild();

            // index may equal _count, which appends.
            if (index < 0 || index > _count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            PrivateVerify(value);
            PrivateInsertAt(index, (RingDefinition)value);
        }

        void IList.Remove(object value)
        {
            this.PrivateWillUpdateChild();

            // Null or non-ring values throw through PrivateContains; a ring owned by another panel
            // is ignored.
            if (PrivateContains(value))
            {
                PrivateRemove((RingDefinition)value);
            }
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // The destination needs room for all _count items from index onward.
            if (array.Length - index < _count)
            {
                throw new ArgumentException("");
            }
            if (_count > 0)
            {
                Array.Copy(_data, 0, array, index, _count);
            }
        }

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public bool Contains(RingDefinition item)
        {
            return (item != null) &&
                   (item.Parent == _owner);
        }

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public void CopyTo(RingDefinition[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }

            if ((array.Length - arrayIndex) < _count)
            {
                throw new ArgumentException("");
            }

            if (_count > 0)
            {
                Array.Copy(_data, 0, array, arrayIndex, _count);
            }
        }

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public bool Remove(RingDefinition item)
        {
            // Returns false without a change when the item belongs to another panel; a null item
            // throws from PrivateContains.
            bool result = PrivateContains(item);
            if (result)
            {
                PrivateRemove(item);
            }
            return result;
        }
        #endregion // ICollection implementation

        #region Properties

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// The collection itself is the lock object, and it takes no locks of its own.
        /// </summary>
        object ICollection.SyncRoot
        {
            get { return this; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        bool ICollection<RingDefinition>.IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }
        #endregion // Properties

        #region IList
        /// <summary>
        /// Constant time, because it reads CollectionIndex instead of scanning; rings of other
        /// owners give -1.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public int IndexOf(RingDefinition item)
        {
            if ((item != null) && (item.Parent == _owner))
            {
                return item.CollectionIndex;
            }
            return -1;
        }

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public void Insert(int index, RingDefinition item)
        {
            PrivateWillUpdateChild();

            if ((index < 0) || (index > _count))
            {
                throw new ArgumentOutOfRangeException("index");
            }
            PrivateVerify(item);
            PrivateInsertAt(index, item);
        }

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public void RemoveAt(int index)
        {
            PrivateWillUpdateChild();

            // Unlike Insert, index must name an existing item.
            if (index < 0 || index >= _count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            PrivateRemove(_data[index]);
        }

        /// <summary>
        /// Non-generic indexer with the same bounds and replacement rules as the typed one.
        /// </summary>
        object IList.this[int index]
        {
            [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
            get
            {
                if (index < 0 || index >= _count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return _data[index];
            }

            [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
            set
            {
                PrivateWillUpdateChild();
                PrivateVerify(value);
                if (index < 0 || index >= _count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                PrivateRemove(index, _data[index]);
                PrivateInsert(index, (RingDefinition)value);
            }
        }

        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public RingDefinition this[int index]
        {
            get
            {
                if (index < 0 || index >= _count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return _data[index];
            }

            // Replacement puts the new ring into the same slot without shifting or changing
            // _count, after detaching the old ring; the value is checked before the index.
            set
            {
                PrivateWillUpdateChild();
                PrivateVerify(value);
                if (index < 0 || index >= _count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                PrivateRemove(index, _data[index]);
                PrivateInsert(index, value);
            }
        }
        #endregion

        #region Logical tree helper functions

        /// <summary>
        /// After this, PrivateWillChange no longer notifies a panel.
        /// </summary>
        internal void DetachFromOwner()
        {
            _owner = null;
        }

        #endregion Logical tree helper functions

        /// <summary>
        /// Keeps a snapshot of _version from creation. _index is -1 before the first MoveNext, the
        /// current slot while enumerating, and -2 once past the end.
        /// </summary>
        class RingEnumerator : IEnumerator<RingDefinition>, IDisposable, IEnumerator
        {
            private readonly int _version;
            private readonly RingDefinitionCollection _collection;

            private int _index;
            private RingDefinition _current;

            public RingEnumerator(RingDefinitionCollection collection)
            {
                _collection = collection;
                _version = collection._version;
                _index = -1;
            }

            public RingDefinition Current
            {
                get
                {
                    // Reading Current does not check the version, so it still returns the last
                    // item read after the collection changes.
                    if (_index >= 0)
                        return _current;
                    if (_index == -1)
                        throw new InvalidOperationException("Enumeration has not started. Call MoveNext.");
                    throw new InvalidOperationException("Enumeration already finished.");
                }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                VerifyState();


                // Advances while another item exists. With 3 items it yields slots 0, 1 and 2; the
                // fourth call sets -2 and returns false, and later calls keep returning false.
                if (_index >= -1 && _index < (_collection.Count - 1))
                {
                    _current = _collection[++_index];
                    return true;
                }
                _index = -2;
                return false;
            }

            public void Reset()
            {
                VerifyState();
                // Reset also checks the version, so it cannot restart an enumerator over a changed
                // collection.
                _index = -1;
            }

            /// <summary>
            /// The enumerator holds nothing to release.
            /// </summary>
            public void Dispose()
            {
            }

            private void VerifyState()
            {
                if (_version != _collection._version)
                {
                    throw new InvalidOperationException("The collection was modified after the enumerator was created.");
                }
            }
        }

        /// <summary>
        /// The owning panel; null after DetachFromOwner.
        /// </summary>
        private RadialPanel _owner;
        /// <summary>
        /// Bumped by PrivateWillChange on every insert, removal and marked clear.
        /// </summary>
        private int _version;
        private int _count;
        /// <summary>
        /// The array may be longer than _count; slots from _count upward are null.
        /// </summary>
        private RingDefinition[] _data;

        /// <summary>
        /// True only while the initializing constructor adds its rings.
        /// </summary>
        private bool _isInInitializer;
    }
}
