/*
 * Lays out menu items in one of three modes: a vertical stack, horizontal rows that wrap at the
 * available width, or several vertical columns with divider presenters between them. In horizontal
 * mode an optional spacer pushes the items after it to the right edge. Besides its ordinary
 * children, the panel owns extra visuals: column backgrounds bound to the ancestor menu's
 * SubmenuColumnTemplate, dividers bound to its SubmenuColumnDividerTemplate, and a spacer bound to
 * the panel's own SpacerTemplate. Property callbacks rebuild these visuals, mostly through
 * ThemeHelper.WhenLoaded. MeasureOverride splits the items into Section objects kept in mSections,
 * and ArrangeOverride places those same sections, so arrange depends on the latest measure pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.Generic;
using Controls.Internal;

namespace LorlaNor.Primitives
{
    /// <summary>
    /// The layout mode depends on mColumnDividers. With no dividers, Orientation chooses between a
    /// stack and wrapping rows; with dividers, the multi-column path runs.
    /// </summary>
    public class MenuItemsPanel : Panel
    {
        /// <summary>
        /// When true, UpdateColumns builds no column presenters. The change callback acts only once
        /// the panel is loaded.
        /// </summary>
        public static readonly DependencyProperty IsTopLevelProperty =
            DependencyProperty.Register(nameof(IsTopLevel),
                                         typeof(bool),
                                         typeof(MenuItemsPanel),
                                         new FrameworkPropertyMetadata(false,
                                                                       OnIsTopLevelChanged));

        /// <summary>
        /// Coerced to at least 1, and to exactly 1 while Orientation is Horizontal. Its change
        /// callback creates ColumnCount - 1 dividers and rebuilds the column presenters.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.Register(nameof(ColumnCount),
                                         typeof(int),
                                         typeof(MenuItemsPanel),
                                         new FrameworkPropertyMetadata(1,
                                                                       FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                       OnColumnCountChanged,
                                                                       CoerceColumnCount));

        /// <summary>
        /// Changing this re-coerces ColumnCount, so a switch to Horizontal brings the panel down to
        /// one column.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation),
                                         typeof(Orientation),
                                         typeof(MenuItemsPanel),
                                         new FrameworkPropertyMetadata(Orientation.Vertical, OnOrientationChanged));

        /// <summary>
        /// Where the spacer is inserted among the items in horizontal layout. A negative value
        /// counts from the end, and 0 means no spacer. It is forced to 0 while SpacerTemplate is
        /// null.
        /// </summary>
        public static readonly DependencyProperty SpacerPositionProperty =
            DependencyProperty.Register(nameof(SpacerPosition),
                                         typeof(int),
                                         typeof(MenuItemsPanel),
                                         new FrameworkPropertyMetadata(0,
                                                                       FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                       OnSpacerPositionChanged,
                                                                       CoerceSpacerPosition));

        /// <summary>
        /// The template shown by the spacer presenter through a one-way binding. Changing it
        /// re-coerces SpacerPosition.
        /// </summary>
        public static readonly DependencyProperty SpacerTemplateProperty =
            DependencyProperty.Register(nameof(SpacerTemplate),
                                         typeof(DataTemplate),
                                         typeof(MenuItemsPanel),
                                         new FrameworkPropertyMetadata(null,
                                                                       FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                       OnSpacerTemplateChanged));

        public bool IsTopLevel
        {
            get { return (bool)GetValue(IsTopLevelProperty); }
            set { SetValue(IsTopLevelProperty, value); }
        }

        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public int SpacerPosition
        {
            get { return (int)GetValue(SpacerPositionProperty); }
            set { SetValue(SpacerPositionProperty, value); }
        }

        public DataTemplate SpacerTemplate
        {
            get { return (DataTemplate)GetValue(SpacerTemplateProperty); }
            set { SetValue(SpacerTemplateProperty, value); }
        }

        /// <summary>
        /// One divider per gap between columns. They are created only when a MenuBase ancestor is
        /// found.
        /// </summary>
        private List<TemplatePresenter> mColumnDividers = new List<TemplatePresenter>();
        /// <summary>
        /// One background presenter per column. In single-column vertical layout only the first one
        /// is arranged, and it covers the whole panel.
        /// </summary>
        private List<TemplatePresenter> mColumns = new List<TemplatePresenter>();
        /// <summary>
        /// The rows or columns computed by the last measure pass and read by arrange. Each measure
        /// replaces the list.
        /// </summary>
        private List<Section> mSections = new List<Section>();

        /// <summary>
        /// The desired width of the first divider, measured once per multi-column measure and
        /// applied to every divider.
        /// </summary>
        private double mColumnDividerWidth;
        /// <summary>
        /// The target height for each column: the total item height divided by ColumnCount.
        /// </summary>
        private double mColumnHeight;
        /// <summary>
        /// Null while SpacerPosition is 0. Otherwise it is an extra visual child that joins the
        /// items in horizontal layout.
        /// </summary>
        private TemplatePresenter mSpacerPresenter;

        /// <summary>
        /// Starts true so that the first load builds the columns. ColumnCount changes set it again,
        /// and each rebuild clears it.
        /// </summary>
        private bool mIsColumnTemplateDirty = true;

        /// <summary>
        /// Column presenters need a MenuBase ancestor, so the first build is handed to
        /// ThemeHelper.WhenLoaded instead of running here.
        /// </summary>
        public MenuItemsPanel()
        {
            ThemeHelper.WhenLoaded(this, new Action(OnFirstLoad));
        }

        /// <summary>
        /// Replaces the column background presenters. Each old presenter loses its template binding
        /// and leaves the visual tree. Then, for a panel that is not top-level and has a MenuBase
        /// ancestor, ColumnCount new presenters are bound one-way to the menu's
        /// SubmenuColumnTemplate and added as visual children.
        /// </summary>
        private void UpdateColumns()
        {
            // Skips all work unless this is the first build or ColumnCount has changed since the
            // last one. IsTopLevel changes do not set this flag.
            if (!mIsColumnTemplateDirty) return;

            foreach (TemplatePresenter column in mColumns)
            {
                BindingOperations.ClearBinding(column, ContentPresenter.ContentTemplateProperty);
                RemoveVisualChild(column);
            }

            mColumns.Clear();

            if (!IsTopLevel)
            {
                MenuBase menu = LayoutExtensions.FindAncestor<MenuBase>(this);
                if (menu != null)
                {
                    for (int i = 0; i < ColumnCount; i++)
                    {
                        TemplatePresenter column = new TemplatePresenter();
                        BindingHelper.BindOneWay(menu,
                            MenuBase.SubmenuColumnTemplateProperty,
                            column,
                            ContentPresenter.ContentTemplateProperty);
                        AddVisualChild(column);
                        mColumns.Add(column);
                    }
                    InvalidateMeasure();
                }
            }

            // Cleared even when no menu was found, so later calls do nothing until ColumnCount
            // changes again.
            mIsColumnTemplateDirty = false;
        }

        /// <summary>
        /// Adds the column presenters, the dividers and the spacer (when present) to the panel's
        /// own children. The count must match the index ranges handled in GetVisualChild.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                int ret = base.VisualChildrenCount + mColumns.Count + mColumnDividers.Count;
                if (mSpacerPresenter != null) ret++;
                return ret;
            }
        }

        /// <summary>
        /// Maps indices in this order: columns, dividers, spacer, then the panel's children. For
        /// example, with 2 columns, 1 divider, a spacer and 3 children, indices 0–1 are columns, 2
        /// is the divider, 3 is the spacer and 4–6 are children 0–2.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            int colCount = mColumns.Count;
            int colDividerCount = mColumnDividers.Count;
            if (index < colCount)
            {
                return mColumns[index];
            }
            else if (index < colCount + colDividerCount)
                return mColumnDividers[index - colCount];

            // Skips past the columns and dividers. When a spacer exists, one more step back turns
            // its index into -1, which selects the spacer, and the following indices start at base
            // child 0.
            index = index - colCount - colDividerCount;
            if (mSpacerPresenter != null)
                index--;

            if (index < 0)
                return mSpacerPresenter;

            return base.GetVisualChild(index);
        }

        /// <summary>
        /// The mode comes from the divider count, not from ColumnCount. Dividers exist only when
        /// ColumnCount is above 1 and a MenuBase ancestor was found.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (mColumnDividers.Count == 0)
            {
                if (Orientation == Orientation.Vertical)
                {
                    return MeasureVertLayout(constraint.Width);
                }

                int spacer;
                List<UIElement> elems = GetItemsAndSpacer(out spacer);
                return MeasureHorzLayout(constraint, elems, spacer);
            }

            return MeasureMultiColumnLayout(constraint);
        }

        /// <summary>
        /// Builds the horizontal item sequence with the spacer presenter inserted. spacerIndex
        /// returns the clamped insert position.
        /// </summary>
        private List<UIElement> GetItemsAndSpacer(out int spacerIndex)
        {
            List<UIElement> elems = new List<UIElement>();

            // Where to put the spacer; negative values count from the end
            spacerIndex = SpacerPosition;

            // Without a spacer presenter, the children are returned unchanged, whatever
            // SpacerPosition holds.
            if (spacerIndex == 0 || mSpacerPresenter == null)
            {
                // This is the default. No need to introduce empty entries.
                foreach (UIElement elem in this.Children)
                {
                    elems.Add(elem);
                }
            }
            else
            {
                // if negative, count from the end
                if (spacerIndex < 0)
                {
                    // Example with 5 children: -1 becomes 4, which puts the spacer before the last
                    // child. -7 becomes -2 and is clamped to 0, and 9 is clamped to 5, after all
                    // children.
                    spacerIndex = Children.Count + spacerIndex;
                }

                // if still negative after adjustment, start at the beginning
                if (spacerIndex < 0)
                    spacerIndex = 0;

                // if too large after all adjustments, shorten to count
                if (spacerIndex > Children.Count)
                    spacerIndex = Children.Count;

                // items before the spacer
                for (int i = 0; i < spacerIndex; i++)
                {
                    elems.Add(Children[i]);
                }

                // The spacer sits in the list, so it is measured and placed into a Section like
                // any other item.
                elems.Add(mSpacerPresenter);

                for (int i = spacerIndex; i < Children.Count; i++)
                {
                    elems.Add(Children[i]);
                }
            }

            return elems;
        }

        /// <summary>
        /// Stacks the children top to bottom: the height is the sum and the width is the widest
        /// child. The multi-column measure calls it with unlimited width to get each child's
        /// natural size before splitting.
        /// </summary>
        private Size MeasureVertLayout(double colWidth)
        {
            double width = 0;
            double height = 0;
            
            foreach (UIElement elem in this.Children)
            {
                elem.Measure(new Size(colWidth, double.PositiveInfinity));
                height += elem.DesiredSize.Height;
                if (elem.DesiredSize.Width > width)
                {
                    width = elem.DesiredSize.Width;
                }
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Wraps items into rows (Sections) from left to right. Each row is as tall as its tallest
        /// visible item, the result is as wide as the widest row, and the result height is the sum
        /// of the row heights.
        /// </summary>
        private Size MeasureHorzLayout(Size constraint, List<UIElement> elems, int spacer)
        {
            double width = 0;
            double height = 0;

            mSections = new List<Section>();
            Section section = new Section(this);

            foreach (UIElement elem in elems)
            {
                // Measure the child
                double measureHeight = constraint.Height;
                // Unlimited width lets each item report its natural width for the wrap decision.
                elem.Measure(new Size(double.PositiveInfinity, measureHeight));

                // A new row starts when the next item would overflow, but every row takes at least
                // one item, so an item wider than the constraint gets a row to itself. Example: at
                // width 100 with items of 40, 50 and 30, the first two reach 90, and the third
                // would make 120, so it starts row two.
                if (section.Width + elem.DesiredSize.Width > constraint.Width && section.ItemCount > 0)
                {
                    // Section is full, create new one
                    mSections.Add(section);
                    section = new Section(this);
                }

                section.AddItem(elem);
            }

            // Add last section
            if (section.ItemCount > 0)
            {
                mSections.Add(section);
            }

            foreach (Section sec in mSections)
            {
                if (sec.Width > width)
                    width = sec.Width;

                height += sec.Height;
            }

            // A Width holding a smaller number is raised to a finite constraint width. An unset
            // Width is NaN, which fails the comparison and so stays unset.
            if (!double.IsPositiveInfinity(constraint.Width) && this.Width < constraint.Width)
            {
                this.Width = constraint.Width;
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Splits the children into ColumnCount vertical columns of about equal height. The result
        /// width is the summed column widths plus one divider width per divider, and the height is
        /// the tallest column.
        /// </summary>
        private Size MeasureMultiColumnLayout(Size constraint)
        {
            // Just to get the width of a single column divider
            mColumnDividers[0].Measure(new Size(double.PositiveInfinity, constraint.Height));
            // Only the first divider is measured; its width is used for every divider on arrange.
            mColumnDividerWidth = mColumnDividers[0].DesiredSize.Width;

            // Measure the menus
            Size itemsSize = MeasureVertLayout(double.PositiveInfinity);

            // Example: five items 25 high with ColumnCount 2 give a total of 125 and a target of
            // 62.5.
            mColumnHeight = itemsSize.Height / ColumnCount;

            double curColumnHeight = 0;
            mSections = new List<Section>();
            Section section = new Section(this);

            foreach (UIElement elem in this.Children)
            {
                curColumnHeight += elem.DesiredSize.Height;
                section.AddItem(elem);

                // A column closes right after the item that takes it past the target. In the
                // example, the third item reaches 75 and closes a column of three, and the last
                // two items (50) form the final section.
                if (DoubleComparer.GreaterThan(curColumnHeight, mColumnHeight))
                {
                    curColumnHeight = 0;
                    mSections.Add(section);
                    section = new Section(this);
                }
            }

            // Add last section
            if (section.ItemCount > 0)
            {
                mSections.Add(section);
            }

            // Sections beyond ColumnCount are merged into the first one through AddItem, which
            // sorts their separators again.
            while (mSections.Count > ColumnCount)
            {
                mSections[0].MergeFrom(mSections[1]);
                mSections.RemoveAt(1);
            }

            // Enumerate sections and add them up
            double computedWidth = 0;
            double computedHeight = 0;
            foreach (Section sec in mSections)
            {
                // Columns sit side by side, so their widths add while the height is the tallest
                // column.
                computedWidth += sec.Width;
                if (sec.Height > computedHeight)
                    computedHeight = sec.Height;
            }

            // Add the column dividers
            computedWidth += mColumnDividerWidth * mColumnDividers.Count;

            return new Size(computedWidth, computedHeight);
        }

        /// <summary>
        /// Horizontal and multi-column arrange read mSections from the last measure; only the
        /// vertical stack reads Children directly.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (mColumnDividers.Count == 0)
            {
                double top = 0;
                if (Orientation == Orientation.Vertical)
                {
                    foreach (UIElement elem in this.Children)
                    {
                        elem.Arrange(new Rect(0,
                                              top,
                                              arrangeSize.Width,
                                              elem.DesiredSize.Height));
                        top += elem.DesiredSize.Height;
                    }

                    // The single column background covers the whole arranged area behind the
                    // items.
                    if (mColumns.Count > 0)
                    {
                        mColumns[0].Arrange(new Rect(0,
                                                     0,
                                                     arrangeSize.Width,
                                                     arrangeSize.Height));
                    }
                }
                else
                {
                    foreach (Section sec in mSections)
                    {
                        // Passing the full width turns on the spacer handling in
                        // Section.ArrangeItems, which right-aligns the items that follow the
                        // spacer.
                        sec.ArrangeItems(0, top, arrangeSize.Width);
                        top += sec.Height;
                    }
                }
            }
            else
            {
                // Multi-column layout
                double left = 0;
                for (int i = 0; i < mSections.Count; i++)
                {
                    Section sec = mSections[i];

                    // A null maxWidth makes the section stack its items at its own column width.
                    sec.ArrangeItems(left, 0, null);

                    mColumns[i].Arrange(new Rect(left,
                                                 0,
                                                 sec.Width,
                                                 arrangeSize.Height));
                    left += sec.Width;

                    // There is no divider after the last column, which matches the ColumnCount - 1
                    // dividers.
                    if (i < mSections.Count - 1)
                    {
                        mColumnDividers[i].Arrange(new Rect(left,
                                                            0,
                                                            mColumnDividerWidth,
                                                            arrangeSize.Height));
                        left += mColumnDividerWidth;
                    }
                }
            }

            return arrangeSize;
        }

        /// <summary>
        /// One row (horizontal) or one column (vertical) of items. Separators at its edges are kept
        /// apart from the visible items: they add no size and are hidden on arrange.
        /// </summary>
        private class Section
        {
            public Section(MenuItemsPanel owner)
            {
                m_Owner = owner;
            }

            /// <summary>
            /// An item counts as a separator when the panel's MenuItem ancestor maps it to a
            /// container MenuItem with IsSeparator set. Without such an ancestor, nothing counts as
            /// a separator.
            /// </summary>
            private bool IsSeparator(UIElement item)
            {
                MenuItem menuItem = LayoutExtensions.FindAncestor<MenuItem>(m_Owner);
                if (menuItem != null)
                {
                    menuItem = ItemsControlHelper.ContainerFromItem(menuItem, item) as MenuItem;
                    if (menuItem != null && menuItem.IsSeparator)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Separators before the first visible item become leading. Later separators wait as
            /// trailing until a non-separator follows, and then they become visible items ahead of
            /// it. Example: sep, A, sep, sep, B, sep gives leading [sep], items [A, sep, sep, B]
            /// and trailing [sep].
            /// </summary>
            public void AddItem(UIElement item)
            {
                if (IsSeparator(item))
                {
                    if (mItems.Count == 0)
                    {
                        if (mLeadingSeparators == null)
                            mLeadingSeparators = new List<UIElement>();
                        mLeadingSeparators.Add(item);
                    }
                    else
                    {
                        if (mTrailingSeparators == null)
                            mTrailingSeparators = new List<UIElement>();
                        mTrailingSeparators.Add(item);
                    }
                }
                else
                {
                    // Separators followed by an item are no longer trailing
                    if (mTrailingSeparators != null)
                    {
                        foreach (UIElement e in mTrailingSeparators)
                        {
                            AddVisibleItem(e);
                        }

                        mTrailingSeparators.Clear();
                    }

                    AddVisibleItem(item);
                }
            }

            /// <summary>
            /// Grows the section size according to Orientation. Horizontal adds widths and keeps
            /// the tallest height; vertical adds heights and keeps the widest width.
            /// </summary>
            private void AddVisibleItem(UIElement item)
            {
                mItems.Add(item);

                if (m_Owner.Orientation == Orientation.Horizontal)
                {
                    if (item.DesiredSize.Height > mHeight)
                        mHeight = item.DesiredSize.Height;

                    mWidth += item.DesiredSize.Width;
                }
                else
                {
                    if (item.DesiredSize.Width > mWidth)
                        mWidth = item.DesiredSize.Width;

                    mHeight += item.DesiredSize.Height;
                }
            }

            /// <summary>
            /// Feeds the other section's items back through AddItem in their original order. Its
            /// leading separators now follow this section's items, so they become trailing and are
            /// shown once its items arrive.
            /// </summary>
            public void MergeFrom(Section other)
            {
                AddItems(other.mLeadingSeparators);
                AddItems(other.mItems);
                AddItems(other.mTrailingSeparators);
            }

            private void AddItems(List<UIElement> items)
            {
                if (items != null)
                {
                    foreach (UIElement item in items)
                    {
                        AddItem(item);
                    }
                }
            }

            /// <summary>
            /// Places the items starting at (left, top). Without maxWidth, they run in sequence
            /// along the orientation, each stretched to the section's size across it. With
            /// maxWidth, the row is split around the spacer presenter.
            /// </summary>
            public void ArrangeItems(double left, double top, double? maxWidth = null)
            {
                // Items that were edge separators in an earlier pass may be visible items now, so
                // mItems is shown again after the edge lists are hidden.
                Show(mLeadingSeparators, false);
                Show(mTrailingSeparators, false);
                Show(mItems, true);

                if (maxWidth == null)
                {
                    foreach (UIElement elem in mItems)
                    {
                        if (m_Owner.Orientation == Orientation.Horizontal)
                        {
                            elem.Arrange(new Rect(left, top, elem.DesiredSize.Width, mHeight));
                            left += elem.DesiredSize.Width;
                        }
                        else
                        {
                            elem.Arrange(new Rect(left, top, mWidth, elem.DesiredSize.Height));
                            top += elem.DesiredSize.Height;
                        }
                    }
                    return;
                }

                // Special treatment for the spacer, it should fill the slot
                int spacer = -1;
                // sumWidth totals the non-spacer items; width holds the spacer's own width for the
                // overflow test.
                double sumWidth = 0;
                double width = 0;

                for (int i = 0; i < mItems.Count; i++)
                {
                    UIElement elem = mItems[i];
                    if (elem != m_Owner.mSpacerPresenter)
                    {
                        sumWidth += elem.DesiredSize.Width;
                    }
                    else
                    {
                        spacer = i;
                        width = elem.DesiredSize.Width;
                    }
                }

                // With no spacer in this row, the split point is past the end, so every item goes
                // into the left-aligned group.
                if (spacer < 0)
                    spacer = mItems.Count;

                // If the row is already full, the right-aligned group is dropped and everything,
                // the spacer included, flows left to right.
                if (width + sumWidth >= maxWidth.Value)
                {
                    spacer = mItems.Count;
                }

                // Example: with maxWidth 300 and items A(50), spacer, B(40) and C(60), the total
                // of 150 is below 300, so A goes at 0 and left becomes 50.
                for (int i = 0; i < spacer; i++)
                {
                    UIElement child = mItems[i];
                    child.Arrange(new Rect(left, top, child.DesiredSize.Width, mHeight));
                    left += child.DesiredSize.Width;
                }

                width = maxWidth.Value;
                // Walks back from the end so the last item touches maxWidth. In the example, C
                // lands at 240 and B at 200, leaving width at 200.
                for (int i = mItems.Count - 1; i > spacer; i--)
                {
                    UIElement child = mItems[i];
                    width -= child.DesiredSize.Width;
                    child.Arrange(new Rect(width, top, child.DesiredSize.Width, mHeight));
                }

                if (m_Owner.mSpacerPresenter != null)
                {
                    // The spacer fills the gap between the two groups: 150 wide at 50 in the
                    // example. Math.Max stops the width from going negative when the groups meet.
                    m_Owner.mSpacerPresenter.Arrange(new Rect(left, top, Math.Max(0, width - left), mHeight));
                }
            }

            /// <summary>
            /// Sets every element of a possibly null list to Visible or Hidden.
            /// </summary>
            private void Show(List<UIElement> items, bool visible = true)
            {
                if (items != null)
                {
                    foreach (UIElement elem in items)
                    {
                        elem.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
                    }
                }
            }

            public double Width => mWidth;

            public double Height => mHeight;

            public int ItemCount => mItems.Count;

            private List<UIElement> mItems = new List<UIElement>();
            private List<UIElement> mLeadingSeparators = new List<UIElement>();
            private List<UIElement> mTrailingSeparators = new List<UIElement>();

            private double mHeight;
            private double mWidth;
            private MenuItemsPanel m_Owner;
        }

        /// <summary>
        /// Before loading, the column build is left to OnFirstLoad. After loading, UpdateColumns
        /// runs, but it rebuilds only while the dirty flag is set.
        /// </summary>
        static void OnIsTopLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MenuItemsPanel panel = (MenuItemsPanel)d;
            if (panel.IsLoaded)
                panel.UpdateColumns();
        }

        /// <summary>
        /// Rebuilds the dividers and then, because the dirty flag is set first, the column
        /// presenters too. Both rebuilds are bound to the ancestor menu's templates.
        /// </summary>
        static void OnColumnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MenuItemsPanel panel = (MenuItemsPanel)d;

            // Mark column dirty to recreate them 
            panel.mIsColumnTemplateDirty = true;

            ThemeHelper.WhenLoaded(panel, () =>
            {
                if (panel.mColumnDividers.Count > 0)
                {
                    foreach (TemplatePresenter divider in panel.mColumnDividers)
                    {
                        BindingOperations.ClearBinding(divider, ContentPresenter.ContentTemplateProperty);
                        panel.RemoveVisualChild(divider);
                    }
                    panel.mColumnDividers.Clear();
                }

                // NewValue has already passed through CoerceColumnCount, so it is at least 1, and
                // a value of 1 creates no dividers.
                int count = (int)e.NewValue;
                MenuBase menu = LayoutExtensions.FindAncestor<MenuBase>(panel);
                if (menu != null)
                {
                    for (int i = 0; i < count - 1; i++)
                    {
                        TemplatePresenter divider = new TemplatePresenter();
                        BindingHelper.BindOneWay(menu,
                            MenuBase.SubmenuColumnDividerTemplateProperty,
                            divider,
                            ContentPresenter.ContentTemplateProperty);
                        panel.AddVisualChild(divider);
                        panel.mColumnDividers.Add(divider);
                    }
                }

                panel.UpdateColumns();
                panel.InvalidateMeasure();
            });
        }

        /// <summary>
        /// Values below 1, such as 0 or -3, become 1.
        /// </summary>
        static object CoerceColumnCount(DependencyObject d, object baseValue)
        {
            int val = (int)baseValue;
            if (val < 1)
                val = 1;

            if (((MenuItemsPanel)d).Orientation == Orientation.Horizontal)
                val = 1;

            return val;
        }

        /// <summary>
        /// Only re-coerces; any resulting ColumnCount change is what rebuilds the dividers and
        /// invalidates measure.
        /// </summary>
        static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ColumnCountProperty);
        }

        /// <summary>
        /// The old spacer presenter is always discarded. A new one bound to the panel's
        /// SpacerTemplate is created only for a nonzero position, and measure is invalidated either
        /// way.
        /// </summary>
        static void OnSpacerPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MenuItemsPanel panel = (MenuItemsPanel)d;
            ThemeHelper.WhenLoaded(panel, () =>
            {
                if (panel.mSpacerPresenter != null)
                {
                    BindingOperations.ClearBinding(panel.mSpacerPresenter, ContentPresenter.ContentTemplateProperty);
                    panel.RemoveVisualChild(panel.mSpacerPresenter);
                    panel.mSpacerPresenter = null;
                }

                if ((int)e.NewValue != 0)
                {
                    panel.mSpacerPresenter = new TemplatePresenter();
                    BindingHelper.BindOneWay(panel,
                        MenuItemsPanel.SpacerTemplateProperty,
                        panel.mSpacerPresenter,
                        ContentPresenter.ContentTemplateProperty);
                    panel.AddVisualChild(panel.mSpacerPresenter);
                }

                panel.InvalidateMeasure();
            });
        }

        /// <summary>
        /// Returning 0 while no template is set also removes the spacer presenter through the
        /// change callback.
        /// </summary>
        static object CoerceSpacerPosition(DependencyObject d, object baseValue)
        {
            if (((MenuItemsPanel)d).SpacerTemplate == null)
                return 0;

            return baseValue;
        }

        /// <summary>
        /// Re-coercing lets a SpacerPosition set earlier take effect once a template arrives, and
        /// drops it to 0 when the template is cleared.
        /// </summary>
        static void OnSpacerTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(SpacerPositionProperty);
        }

        /// <summary>
        /// The first column build. The dirty flag starts true, so this call does the work.
        /// </summary>
        private void OnFirstLoad()
        {
            UpdateColumns();
        }
    }
}
