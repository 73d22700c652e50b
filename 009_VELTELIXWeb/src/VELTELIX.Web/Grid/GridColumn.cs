/*
 * Defines the grid's column types: a base GridColumn plus row-number, static-text, button and
 * check-box columns. Each column keeps its settings in a PairedStateNode keyed by the integer
 * slots listed in ColumnProperty. Reads go through the node's State bag and writes through
 * EnsuredState. The owning grid hands each GridItem to RenderCell, which gets the raw value from
 * the item's values array and writes encoded or formatted HTML. The grid attaches, releases and
 * detaches the three style slots 0x10, 0x11 and 0x17. Clone rebuilds a column by its class name
 * and copies every setting across with CopyFrom.
 */
namespace VELTELIX.Web
{
    using App.Internal;
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Web.UI;

    /// <summary>
    /// Base column that stores its settings by slot number. Subclasses reuse slots 0x17 and 0x19 to
    /// 0x1b for their own settings, so those numbers mean different things in different column
    /// types.
    /// </summary>
    public class GridColumn : IPartProvider, ManagedStateList.IStateKeyed, ITypeResolver
    {
        /// <summary>
        /// Settings store built by objInitializeProperties in the internal constructor. Every
        /// persisted property reads or writes one of its slots.
        /// </summary>
        private PairedStateNode _props;
        /// <summary>
        /// Fallback pixel width used by both the Width getter and setter, so the two agree on what
        /// counts as unset.
        /// </summary>
        internal const int DefaultWidth = 100;
        /// <summary>
        /// Collection that holds this column. When it is null, Grid returns null and anything that
        /// reaches the grid through Owner.Grid fails.
        /// </summary>
        internal GridColumnCollection Owner;
        /// <summary>
        /// Set once by the constructor and exposed read-only through AllowEdit. It decides whether
        /// the edit style slot 0x11 takes part in style registration.
        /// </summary>
        private bool _allow_edit;
        /// <summary>
        /// Container control for this column's header content. It is created lazily by
        /// GetContainer, taken from the grid by BindGrid and shared by CopyFrom.
        /// </summary>
        private ColumnContainer _render;
        /// <summary>
        /// Plain field, not a state slot, so it lives outside the property bag and CopyFrom does
        /// not carry it over.
        /// </summary>
        private string _default_value;
        /// <summary>
        /// Returns the State bag, which can be null, as the guard in ColumnPropertyBag.GetChildren
        /// shows. Getters pass it to the static SerializableStateBag readers together with a
        /// default.
        /// </summary>
        private SerializableStateBag Props()
        {
            return this._props.State;
        }

        /// <summary>
        /// Returns EnsuredState. Every setter writes through it so that a bag is there to receive
        /// the value.
        /// </summary>
        private SerializableStateBag PropsMgr()
        {
            return this._props.EnsuredState;
        }

        /// <summary>
        /// Explicit interface member that routes to the overridable GetPart, so a subclass can hand
        /// out a different node.
        /// </summary>
        StateNode IPartProvider.GetPart()
        {
            return this.GetPart();
        }

        protected virtual PairedStateNode GetPart()
        {
            return this._props;
        }

        private PairedStateNode objInitializeProperties()
        {
            return new ColumnPropertyBag(this);
        }

        /// <summary>
        /// Picks the read-side bag (true) or the write-side bag (false). Getters pass true and
        /// setters pass false.
        /// </summary>
        protected SerializableStateBag WriteBag(bool current)
        {
            if (current)
            {
                return this.Props();
            }
            return this.PropsMgr();
        }

        /// <summary>
        /// Calls the instance CopyFrom on source with dest as the argument, so values are read from
        /// dest and written into source.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void CopyFrom(GridColumn source, GridColumn dest)
        {
            source.CopyFrom(dest);
        }

        /// <summary>
        /// Position of the column in its collection. It stays -1 until something assigns it, and
        /// GetCellValue and the check-box script both rely on it.
        /// </summary>
        internal int ordinal = -1;

        /// <summary>
        /// Only constructor that builds a working column. It creates the property bag before
        /// anything else, because the next write through PropsMgr needs it, and stores the column
        /// type value in slot 0.
        /// </summary>
        internal GridColumn(Level2 columnType, bool allowEdit)
        {
            this._props = this.objInitializeProperties();
            this._allow_edit = allowEdit;
            this.PropsMgr().SetInt(0, (int) columnType, -1);
        }

        /// <summary>
        /// Exists only to reject direct construction. Subclasses must chain to the internal
        /// constructor, and CreateByName relies on their public parameterless constructors.
        /// </summary>
        public GridColumn()
        {
            throw new Exception("GridColumn can not be created directly. Please use one of the specific column type, such as StaticColumn, ButtonColumn, etc.");
        }

        /// <summary>
        /// Returns the Grid control that contains this column.
        /// </summary>
        [DefaultValue((string) null), Browsable(false), Description("Returns the Grid control that contains this column."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Grid Grid
        {
            get
            {
                if (this.Owner == null)
                {
                    return null;
                }
                return this.Owner.Grid;
            }
        }
        /// <summary>
        /// Returns the zero based index of this column.
        /// </summary>
        [DefaultValue(-1), Description("Returns the zero based index of this column."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Index
        {
            get
            {
                return this.ordinal;
            }
        }

        /// <summary>
        /// Indicate whether the column can be edited. This is specified at the column level.
        /// </summary>
        [Description("Returns whether this column can be edited."), Browsable(false), DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllowEdit
        {
            get
            {
                return this._allow_edit;
            }
        }
        /// <summary>
        /// Gets or sets the client script to be called when the cell enters edit mode.
        /// </summary>
        [Description("Gets or sets the name of a client side JavaScript function to be called before the cell enters edit mode."), DefaultValue((string) null)]
        public string ClientSideBeginEdit
        {
            get
            {
                // Slot 20 is the same as 0x14 (ClientSideBeginEdit2). The companion property uses
                // 0x15.
                return SerializableStateBag.GetString(this.WriteBag(true), 20, null);
            }
            set
            {
                this.WriteBag(false).SetString(20, value, null);
            }
        }
        /// <summary>
        /// Gets or sets the client script to be called when the cell leaves edit mode.
        /// </summary>
        [Description("Gets or sets the name of a client side JavaScript function to be called before the cell leaves edit mode."), DefaultValue((string) null)]
        public string ClientSideEndEdit
        {
            get
            {
                return SerializableStateBag.GetString(this.WriteBag(true), 0x15, null);
            }
            set
            {
                this.WriteBag(false).SetString(0x15, value, null);
            }
        }
        /// <summary>
        /// Gets or sets the name of the column.
        /// The name is used to request column specific information from the client script.
        /// </summary>
        [Description("Gets or sets the name for this column."), DefaultValue((string) null)]
        public string Name
        {
            get
            {
                // Slot 1. The two-argument GetString is used here without an explicit default, as
                // it is for HeaderText.
                return SerializableStateBag.GetString(this.Props(), 1);
            }
            set
            {
                this.PropsMgr()[1] = value;
            }
        }
        /// <summary>
        /// Gets or sets the the header text of the column.
        /// </summary>
        [Description("Gets or sets the header text for this column."), DefaultValue((string) null)]
        public string HeaderText
        {
            get
            {
                return SerializableStateBag.GetString(this.Props(), 2);
            }
            set
            {
                this.PropsMgr()[2] = value;
            }
        }
        /// <summary>
        /// Gets or sets the pixel width of the column.
        /// </summary>
        [DefaultValue(100), Description("Gets or sets the pixel width for this column.")]
        public int Width
        {
            get
            {
                // Slot 3. A column that never had Width set reports 100.
                return SerializableStateBag.GetInt(this.Props(), 3, DefaultWidth);
            }
            set
            {
                this.PropsMgr().SetInt(3, value, DefaultWidth);
            }
        }
        /// <summary>
        /// Gets or sets the min width of this column when the user resizes the column.
        /// </summary>
        [DefaultValue(5), Description("Gets or sets the minimum width for this column when user resizes the column.")]
        public int MinWidth
        {
            get
            {
                // Slot 4, default 5.
                return SerializableStateBag.GetInt(this.Props(), 4, 5);
            }
            set
            {
                this.PropsMgr().SetInt(4, value, 5);
            }
        }
        /// <summary>
        /// Gets or sets the max width of this column when the user resizes the column.
        /// </summary>
        [DefaultValue(-1), Description("Gets or sets the maximum width for this column when user resizes the column.")]
        public int MaxWidth
        {
            get
            {
                // Slot 5. The default of -1 is kept as a plain number; no bound check is done
                // here.
                return SerializableStateBag.GetInt(this.Props(), 5, -1);
            }
            set
            {
                this.PropsMgr().SetInt(5, value, -1);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the column is resizable.
        /// </summary>
        [Description("Gets or sets a value indicating whether this column is resizable."), DefaultValue(true)]
        public bool AllowResize
        {
            get
            {
                // Booleans are stored as 0 or 1 in an int slot. Here the default of 1 makes an
                // unset column resizable.
                return SerializableStateBag.GetInt(this.Props(), 6, 1) != 0;
            }
            set
            {
                this.PropsMgr().SetInt(6, value ? 1 : 0, 1);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the column allows sort.
        /// </summary>
        [Description("Gets or sets a value indicating whether this column supports sort."), DefaultValue(false)]
        public bool AllowSort
        {
            get
            {
                return SerializableStateBag.GetInt(this.Props(), 11, 0) != 0;
            }
            set
            {
                this.PropsMgr().SetInt(11, value ? 1 : 0, 0);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this column is read-only.
        /// </summary>
        [Description("Gets or sets a value indicating whether this column is read-only."), DefaultValue(false)]
        public bool ReadOnly
        {
            get
            {
                return SerializableStateBag.GetInt(this.Props(), 13, 0) != 0;
            }
            set
            {
                this.PropsMgr().SetInt(13, value ? 1 : 0, 0);
            }
        }
        /// <summary>
        /// Gets or sets the cell style of the column.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint), Editor(typeof(StyleEditor), typeof(UITypeEditor)), PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true), Description("Gets or sets the styles for cells of this column.")]
        public ElementStyle CellStyle
        {
            get
            {
                // Returns the style object kept in slot 0x10, creating it there if needed. The
                // setter copies values into that object with Assign rather than replacing it, so
                // references held elsewhere stay current.
                return StateNode.GetOrCreateElementStyle(this, this.WriteBag(true), 0x10);
            }
            set
            {
                this.CellStyle.Assign(value);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the column is visible on screen.
        /// </summary>
        [DefaultValue(true), Description("Gets or sets a value indicating whether the column is visible.")]
        public bool Visible
        {
            get
            {
                return SerializableStateBag.GetInt(this.Props(), 14, 1) != 0;
            }
            set
            {
                this.PropsMgr().SetInt(14, value ? 1 : 0, 1);
            }
        }
        /// <summary>
        /// Gets or sets sorting direction of the column.
        /// </summary>
        [DefaultValue(typeof(SortOrder), "None"), Description("Gets or sets the sort order for this column.")]
        public SortOrder SortOrder
        {
            get
            {
                // Slot 12 holds the enum as an int. 0 is the default, which the DefaultValue
                // attribute names None.
                return (SortOrder) SerializableStateBag.GetInt(this.Props(), 12, 0);
            }
            set
            {
                // The new value is stored first. Only a non-None value then clears the other
                // columns.
                this.PropsMgr().SetInt(12, (int) value, 0);
                if (value == SortOrder.None)
                {
                    return;
                }
                if (this.Grid != null)
                {
                    // Resets slot 12 to 0 on every other column of the grid by writing their bags
                    // directly, which avoids re-entering this setter. For example, if column A is
                    // Ascending and B is set to Descending, A ends up None. This happens only when
                    // the column is attached to a grid.
                    foreach (GridColumn column in this.Grid.Columns)
                    {
                        if (column != this)
                        {
                            column.PropsMgr().SetInt(12, 0, 0);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the name of the data field the column is associated with.
        /// </summary>
        [Description("Gets or sets the data field for this column."), DefaultValue((string) null)]
        public string DataField
        {
            get
            {
                return SerializableStateBag.GetString(this.Props(), 7, null);
            }
            set
            {
                this.PropsMgr().SetString(7, value, null);
            }
        }
        /// <summary>
        /// Gets or sets the data field name from which a cell can retrieve
        /// a CSS style class name.
        /// </summary>
        [Description("Gets or sets the data field from which a cell can retrieve a CSS style class name."), DefaultValue((string) null)]
        public string StyleField
        {
            get
            {
                return SerializableStateBag.GetString(this.Props(), 8, null);
            }
            set
            {
                this.PropsMgr().SetString(8, value, null);
            }
        }
        /// <summary>
        /// Gets or sets the data type of the content in a cell under the column.
        /// </summary>
        [Description("Specifies the data type for cells modified by the user in this column."), DefaultValue(typeof(GridColumnDataType), "Auto")]
        public GridColumnDataType DataType
        {
            get
            {
                // Slot 9, default 0, which the attribute names Auto.
                return (GridColumnDataType) SerializableStateBag.GetInt(this.Props(), 9, 0);
            }
            set
            {
                this.PropsMgr().SetInt(9, (int) value, 0);
            }
        }
        /// <summary>
        /// Gets or sets the format string of the content to be displayed by the column.
        /// </summary>
        [DefaultValue((string) null), Description("Gets or sets the data format for this column.")]
        public string DataFormat
        {
            get
            {
                return SerializableStateBag.GetString(this.Props(), 10, null);
            }
            set
            {
                this.PropsMgr().SetString(10, value, null);
            }
        }
        /// <summary>
        /// Indicate whether the column supports keyboard navigation.
        /// </summary>
        [DefaultValue(true), Description("Gets or sets the data format for this column.")]
        public bool EnableKeyboardNavigation
        {
            get
            {
                // Slot 0x16, read with a default of 1, so an unset column allows keyboard
                // navigation.
                return SerializableStateBag.GetInt(this.Props(), 0x16, 1) != 0;
            }
            set
            {
                this.PropsMgr().SetInt(0x16, value ? 1 : 0);
            }
        }
        /// <summary>
        /// Gets or sets a default value indicating the the data for this column has been
        /// sorted.
        /// </summary>
        [Description("Gets or sets the data format for this column."), DefaultValue(false)]
        public bool DataSorted
        {
            get
            {
                // Slot 0x18, which ColumnProperty also names Reserved24. CopyFrom does not copy
                // this value.
                return SerializableStateBag.GetInt(this.Props(), 0x18, 0) != 0;
            }
            set
            {
                this.PropsMgr().SetInt(0x18, value ? 1 : 0);
            }
        }
        /// <summary>
        /// Returns an implementation generated SQL ORDER BY string.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets a SQL \"ORDER BY\" clause based on the column's DataField and SortOrder property.")]
        public string OrderByClause
        {
            // Returns an empty string when there is no sort order or the data field is empty.
            // Otherwise it returns, for example, DataField "Price" with Descending as "ORDER BY
            // Price DESC". Any order other than Ascending yields DESC, and the field name is
            // placed in the text as given.
            get
            {
                if (this.SortOrder == SortOrder.None)
                {
                    return string.Empty;
                }
                string dataField = this.DataField;
                if (!StringHelpers.IsNonEmpty(dataField))
                {
                    return string.Empty;
                }
                return string.Format("ORDER BY {0} {1}", dataField, this.SortOrder == VELTELIX.Web.SortOrder.Ascending ? "ASC" : "DESC");
            }
        }
        /// <summary>
        /// Gets or sets the default string value indicating the default value for the column.
        /// </summary>
        [Description("Gets or sets the string representation of the default value for this column.")]
        public string DefaultValue
        {
            get
            {
                return this._default_value;
            }
            set
            {
                this._default_value = value;
            }
        }
        /// <summary>
        /// Identity slot -1, which matches ColumnProperty.Key and the -1 key passed to the
        /// ColumnPropertyBag base constructor. Unset reads as -1.
        /// </summary>
        internal int Key
        {
            get
            {
                return SerializableStateBag.GetInt(this.Props(), -1, -1);
            }
            set
            {
                this.PropsMgr().SetInt(-1, value, -1);
            }
        }

        /// <summary>
        /// Slot 0x12 (CssClass) is written through the indexer with no default argument.
        /// </summary>
        internal void SetCssClass(string cssClass)
        {
            this.PropsMgr()[0x12] = cssClass;
        }

        public override string ToString()
        {
            // HeaderText "Amount" on a StaticColumn gives "Amount (StaticColumn)". A null header
            // gives "(StaticColumn)", because the space is only appended when there is text.
            string str = this.HeaderText;
            if (str != null)
            {
                str = str + " ";
            }
            return string.Format("{0}({1})", str, base.GetType().Name);
        }

        /// <summary>
        /// Base version returns the input unchanged. CheckBoxColumn overrides it to map loose
        /// values to bool.
        /// </summary>
        internal virtual object ConvertValue(object data)
        {
            return data;
        }

        /// <summary>
        /// Gets the value of a cell in this column.
        /// </summary>
        protected internal virtual object GetCellValue(GridItem item)
        {
            // The first three entries of item.values are skipped, so column data starts at index
            // 3. The grid-relative position is the ordinal minus the grid's first column index in
            // the collection. For example, ordinal 5 with first index 2 gives 3, which reads
            // values[6] when the array has more than 6 entries. Otherwise the result is null.
            // Owner and Owner.Grid must be non-null.
            object[] content = item.values;
            int index = this.ordinal - this.Owner.Grid._first_column_index_in_collection;
            if ((index >= 0) && (index < (content.Length - 3)))
            {
                return content[index + 3];
            }
            return null;
        }

        /// <summary>
        ///  Gets the actual HTML element that represent this object. A
        ///  <see cref="GridColumn"/> object represents a column in a grid. However,
        ///  most of the rendering job is done by this object itself.
        /// </summary>
        protected internal virtual System.Web.UI.Control GetContainer()
        {
            // Created once and cached, so later calls return the same control, and CopyFrom and
            // BindGrid can swap it.
            if (this._render == null)
            {
                this._render = new ColumnContainer(this);
            }
            return this._render;
        }
        /// <summary>
        /// Callback method that writes the Html for a column. The default version does nothing.
        /// </summary>
        protected internal virtual void RenderContent(HtmlTextWriter w)
        {
        }

        protected void SetTooltip(string tooltip)
        {
            // Slot 0x13 (Tooltip), default null.
            this.PropsMgr().SetString(0x13, tooltip, null);
        }

        /// <summary>
        /// Base version does nothing. Subclasses can override it.
        /// </summary>
        internal virtual void ClearTooltip()
        {
        }

        /// <summary>
        /// Applies the grid's cell style shortcuts to the cell style (0x10), to the edit style
        /// (0x11) only when AllowEdit is true, and to the button style (0x17). These are the same
        /// three slots as _default_prop_names. It goes through Grid, so the column must be
        /// attached.
        /// </summary>
        protected internal void RegisterStyles()
        {
            this.Grid.ApplyCellRelatedStyleShortcut(this.WriteBag(true), 0x10, null);
            if (this.AllowEdit)
            {
                this.Grid.ApplyCellRelatedStyleShortcut(this.WriteBag(true), 0x11, null);
            }
            this.Grid.ApplyCellRelatedStyleShortcut(this.WriteBag(true), 0x17, null);
        }

        protected internal void ReleaseStyles()
        {
            // Resolves the same three style slots, with the same AllowEdit condition as
            // RegisterStyles.
            StateNode.ResolveEntry(this.WriteBag(true), 0x10);
            if (this.AllowEdit)
            {
                StateNode.ResolveEntry(this.WriteBag(true), 0x11);
            }
            StateNode.ResolveEntry(this.WriteBag(true), 0x17);
        }

        protected internal void UnregisterStyles()
        {
            // Clears the grid's shortcut settings for the same three slots, reaching the grid
            // through Owner.Grid.
            this.Owner.Grid.ClearCellRelatedStyleShortcutSettingsFor(this.WriteBag(true), 0x10);
            if (this.AllowEdit)
            {
                this.Owner.Grid.ClearCellRelatedStyleShortcutSettingsFor(this.WriteBag(true), 0x11);
            }
            this.Owner.Grid.ClearCellRelatedStyleShortcutSettingsFor(this.WriteBag(true), 0x17);
        }

        protected internal virtual void RenderCell(HtmlTextWriter writer, GridItem item)
        {
            // str stays null when the cell has no value.
            string str = null;
            object content = this.GetCellValue(item);
            if (content != null)
            {
                // A non-empty DataFormat is used as a composite format string. For example,
                // "{0:N2}" with 3.14159 gives "3.14" (the separator depends on culture). Otherwise
                // ToString is used.
                if (StringHelpers.IsNonEmpty(this.DataFormat))
                {
                    str = string.Format(this.DataFormat, content);
                }
                else
                {
                    str = content.ToString();
                }
            }
            // The text is HTML-encoded, so markup in the data shows up as literal characters.
            writer.Write(System.Web.HttpUtility.HtmlEncode(str));
        }

        string ManagedStateList.IStateKeyed.GetKey()
        {
            // Uses the short class name as the key, which is the same name Clone passes to
            // CreateByName.
            return this.GetClassName();
        }

        private string GetClassName()
        {
            // Keeps only the part after the first "+" when that sign appears past position 0. For
            // example, "Outer+Inner" becomes "Inner".
            string name = base.GetType().Name;
            int index = name.IndexOf("+");
            if (index > 0)
            {
                name = name.Substring(index + 1);
            }
            return name;
        }

        internal static GridColumn CreateByName(string name)
        {
            // Resolves the name inside the namespace and assembly of Grid. An unknown name gives a
            // null Type, and Activator.CreateInstance then throws ArgumentNullException. A found
            // type needs a public parameterless constructor, which each shown subclass has.
            string typeName = "VELTELIX.Web." + name;
            Type type = typeof(Grid).Assembly.GetType(typeName);
            return (GridColumn) Activator.CreateInstance(type);
        }

        internal GridColumn Clone()
        {
            // Creates a fresh instance of the same concrete type and copies settings into it. The
            // new column has no Owner, so copying SortOrder does not clear sort orders on any
            // grid.
            string name = this.GetClassName();
            GridColumn dest = CreateByName(name);
            dest.CopyFrom(this);
            return dest;
        }

        protected virtual void CopyFrom(GridColumn source)
        {
            // The container is shared, not duplicated, and is re-pointed at this column.
            // Afterwards, rendering that container draws this column's content.
            this._render = source._render;
            if (this._render != null)
            {
                this._render.SetOwner(this);
            }
            // Copies the persisted settings one property at a time through the public setters.
            // DefaultValue, DataSorted, css class, tooltip, AllowEdit and the ordinal are not
            // among them.
            this.Key = source.Key;
            this.Name = source.Name;
            this.DataField = source.DataField;
            this.StyleField = source.StyleField;
            this.DataType = source.DataType;
            this.DataFormat = source.DataFormat;
            this.HeaderText = source.HeaderText;
            this.MaxWidth = source.MaxWidth;
            this.MinWidth = source.MinWidth;
            this.Width = source.Width;
            this.AllowResize = source.AllowResize;
            this.AllowSort = source.AllowSort;
            // Goes through the SortOrder setter, so a column that is already attached to a grid
            // clears the sort order on its siblings here.
            this.SortOrder = source.SortOrder;
            this.Visible = source.Visible;
            this.ReadOnly = source.ReadOnly;
            this.ClientSideBeginEdit = source.ClientSideBeginEdit;
            this.ClientSideEndEdit = source.ClientSideEndEdit;
            // Copies the style values into this column's own CellStyle object instead of sharing
            // the source's object.
            this.CellStyle.Assign(source.CellStyle);
            this.EnableKeyboardNavigation = source.EnableKeyboardNavigation;
        }

        internal virtual bool MergeStyle(GridColumn rhs)
        {
            // Takes over the other column's cell style only when this one has none. The base
            // version always returns true.
            if (this.CellStyle.IsEmpty)
            {
                this.CellStyle.Assign(rhs.CellStyle);
            }
            return true;
        }

        /// <summary>
        /// Renders a link button.
        /// </summary>
        /// <param name="item">The item the command applies to.</param>
        /// <param name="writer">The writer to render to.</param>
        /// <param name="html">The content of the link.</param>
        /// <param name="cmd">The command name.</param>
        /// <param name="style">The style of the link.</param>
        protected void RenderLink(GridItem item, HtmlTextWriter writer, string html, string cmd, ElementStyle style)
        {
            // The grid null check here only decides the script-system flag. The anchor text below
            // still reads Grid.ClientID.
            bool newClientScriptSystem = false;
            if (this.Grid != null)
            {
                newClientScriptSystem = this.Grid.UseNewClientScriptSystem();
            }

            // Writes an anchor whose javascript URL calls the grid's command handler with null,
            // the grid client id, 'cmd' and [row index, command]. A null item sends -1 as the row
            // index. The command and the link content are written as given.
            writer.Write("<a href=\"javascript:{0}(null, '{1}', 'cmd', [{2}, '{3}']);\" ", Grid.FindScriptHandleToCall(newClientScriptSystem), this.Grid.ClientID, (item != null) ? item.Index : -1, cmd);
            // Style attributes are written before the closing ">" of the opening tag, so they land
            // inside the a element's tag.
            if (style != null)
            {
                ((IStyledRenderer) this.Grid.GetRenderer()).ApplyElementStyle(writer, style, this.Grid.UseNewClientScriptSystem());
            }
            writer.Write(">{0}</a>", html);
        }

        object ITypeResolver.Resolve(Type service)
        {
            // Answers only IComponent requests, and only when the column is attached. Every other
            // request gets null.
            if ((service == typeof(IComponent)) && (this.Owner != null))
            {
                return this.Owner.Grid;
            }
            return null;
        }

        /// <summary>
        /// Takes over the container control that the grid holds for this column.
        /// </summary>
        internal virtual void BindGrid(Grid grid)
        {
            // A null grid leaves the current container in place.
            if (grid == null)
            {
                return;
            }
            // Replaces the container with the one the grid holds for this column. The cast fails
            // if the grid returns some other object type.
            ColumnContainer render = (ColumnContainer) grid.FindChildObject(this);
            this._render = render;
        }

        /// <summary>
        /// Slots of the three style objects: cell style, edit style and button or check-box style.
        /// Their order fixes the child indexes used by ColumnPropertyBag.
        /// </summary>
        private static int[] _default_prop_names = new int[] { 0x10, 0x11, 0x17 };

        /// <summary>
        /// Property node for a column. It exposes the three style slots as its child parts and
        /// creates them on demand.
        /// </summary>
        private class ColumnPropertyBag : PairedStateNode
        {
            private GridColumn _owner;

            /// <summary>
            /// 0x1d equals ColumnProperty.Count, the number of slots in the enum.
            /// </summary>
            public ColumnPropertyBag(GridColumn owner) : base(null, -1, 0x1d)
            {
                this._owner = owner;
            }


            protected override IPartProvider[] GetChildren()
            {
                SerializableStateBag data = this.State;
                // The array always has three entries. They stay null when the bag does not exist
                // yet, and an empty slot also yields null.
                IPartProvider[] propertyList = new IPartProvider[_default_prop_names.Length];
                if (data != null)
                {
                    for (int i = 0; i < _default_prop_names.Length; i++)
                    {
                        propertyList[i] = (IPartProvider) data[_default_prop_names[i]];
                    }
                }
                return propertyList;
            }

            protected override IPartProvider CreateChild(int baseTag)
            {
                // baseTag is an index into _default_prop_names, so 0 to 2 map to 0x10, 0x11 and
                // 0x17. The style is created in the ensured bag of the owning column.
                return StateNode.GetOrCreateElementStyle(this._owner, this._owner.PropsMgr(), _default_prop_names[baseTag]);
            }

            public override SerializableStateBag GetState()
            {
                return base.GetState();
            }

        }

        /// <summary>
        /// Web control that stands for a column on the page and delegates its markup to the column
        /// it belongs to.
        /// </summary>
        internal class ColumnContainer : System.Web.UI.Control, INamingContainer
        {
            private GridColumn _col;

            public ColumnContainer(GridColumn col)
            {
                this._col = col;
            }

            public void SetOwner(GridColumn col)
            {
                // Used by CopyFrom when a container moves to another column.
                this._col = col;
            }

            protected override void OnPreRender(EventArgs e)
            {
                base.OnPreRender(e);
            }

            protected override void Render(HtmlTextWriter writer)
            {
                // Requires the column to be attached to a grid. The order is: the element's style
                // sheet for this client id, the column content, the child controls, then the
                // script that links that style sheet.
                Grid grid = this._col.Grid;
                grid.GetRenderer().RenderStyleSheetForElementIfNeeded(writer, this.ClientID);
                this._col.RenderContent(writer);
                this.RenderChildren(writer);
                grid.GetRenderer().RenderScriptToLinkElementStyleSheetIfNeeded(writer);
            }
        }

        /// <summary>
        /// Names for the slot numbers used across the column types. Several names share a value
        /// because each subclass reads slots 0x19 to 0x1b with its own meaning, and Count (0x1d) is
        /// the bag size.
        /// </summary>
        protected enum ColumnProperty
        {
            Unspecified = -1,
            Key = -1,
            Default = 0,
            Name3 = 1,
            HeaderText2 = 2,
            Width2 = 3,
            MinWidth2 = 4,
            MaxWidth2 = 5,
            AllowResize2 = 6,
            DataField2 = 7,
            StyleField2 = 8,
            DataType2 = 9,
            DataFormat2 = 10,
            AllowSort2 = 11,
            SortOrder2 = 12,
            ReadOnly2 = 13,
            Visible2 = 14,
            Reserved15 = 15,
            CellStyle2 = 0x10,
            AllowEditStyle = 0x11,
            CssClass = 0x12,
            Tooltip = 0x13,
            ClientSideBeginEdit2 = 0x14,
            ClientSideEndEdit2 = 0x15,
            EnableKeyboardNavigation2 = 0x16,
            ButtonStyle = 0x17,
            DataSorted2 = 0x18,
            Reserved24 = 0x18,
            Text = 0x19,
            ButtonType = 0x19,
            ButtonText = 0x1a,
            CommandName = 0x1b,
            TextAlias = 0x19,
            ButtonTextAlias = 0x1a,
            CommandNameAlias = 0x1b,
            LinkTextAlias = 0x19,
            CheckTextAlias = 0x19,
            CheckValueAlias = 0x1a,
            CheckLabelAlias = 0x1b,
            Reserved28 = 0x1c,
            Reserved25C = 0x19,
            Count = 0x1d
        }
    }

    /// <summary>
    /// Column that shows a row number instead of data and cannot be edited.
    /// </summary>
    public class RowNumberColumn : GridColumn
    {
        public RowNumberColumn()
            : base(Level2.Level0, false)
        {
        }

        protected internal override object GetCellValue(GridItem item)
        {
            // Row numbers are one-based, so item Index 0 shows as 1. The value is boxed as an int
            // and formatted by the base RenderCell.
            return (item.Index + 1);
        }

    }

    /// <summary>
    /// Column that shows fixed text in every row, falling back to the data value.
    /// </summary>
    public class StaticColumn : GridColumn
    {
        public StaticColumn()
            : base(Level2.Level1, false)
        {
        }

        /// <summary>
        /// Gets or sets the static text displayed in this column.
        /// </summary>
        [DefaultValue((string) null), Description("Gets or sets the static text to be displayed for this column.")]
        public string Text
        {
            get
            {
                // Slot 0x19, the same slot ButtonColumn uses for ButtonType.
                return SerializableStateBag.GetString(this.WriteBag(true), 0x19, null);
            }
            set
            {
                this.WriteBag(false).SetString(0x19, value, null);
            }
        }

        protected override void CopyFrom(GridColumn source)
        {
            base.CopyFrom(source);
            // The cast requires the source to be a StaticColumn. Any other column type throws
            // InvalidCastException.
            this.Text = ((StaticColumn) source).Text;
        }

        protected internal override void RenderCell(HtmlTextWriter writer, GridItem item)
        {
            // Any non-null Text, even an empty one, is written raw without HTML encoding and
            // replaces the data value. Only a null Text falls back to the base rendering.
            if (this.Text != null)
            {
                writer.Write(this.Text);
            }
            else
            {
                base.RenderCell(writer, item);
            }
        }

    }

    /// <summary>
    /// Column that renders a link or push button which sends a named command for its row to the
    /// grid's client handler.
    /// </summary>
    public class ButtonColumn : GridColumn
    {
        public ButtonColumn()
            : base(Level2.Level22, false)
        {
        }
        /// <summary>
        /// Gets or sets the styles for the button.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint), Editor(typeof(StyleEditor), typeof(UITypeEditor)), PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true), Description("Gets or sets the styles for the button.")]
        public ElementStyle ButtonStyle
        {
            get
            {
                // Slot 0x17, the same slot CheckBoxColumn uses for its check-box style.
                return StateNode.GetOrCreateElementStyle(this, this.WriteBag(true), 0x17);
            }
            set
            {
                this.ButtonStyle.Assign(value);
            }
        }
        /// <summary>
        /// Gets or sets the type of the button.
        /// </summary>
        [Description("Gets or sets the type of the button."), DefaultValue(typeof(System.Web.UI.WebControls.ButtonColumnType), "LinkButton")]
        public System.Web.UI.WebControls.ButtonColumnType ButtonType
        {
            get
            {
                // Slot 0x19 with default 0, which is ButtonColumnType.LinkButton. A PushButton is
                // stored as 1.
                return (System.Web.UI.WebControls.ButtonColumnType) SerializableStateBag.GetInt(this.WriteBag(true), 0x19, 0);
            }
            set
            {
                this.WriteBag(false).SetInt(0x19, (int) value, 0);
            }
        }
        /// <summary>
        /// Gets or sets the text of the button.
        /// </summary>
        [Description("Gets or sets the text of the button."), DefaultValue((string) null)]
        public string ButtonText
        {
            get
            {
                // Slot 0x1a, written unencoded into the link text or the button's value attribute.
                return SerializableStateBag.GetString(this.WriteBag(true), 0x1a, null);
            }
            set
            {
                this.WriteBag(false).SetString(0x1a, value, null);
            }
        }
        /// <summary>
        /// Gets or sets the command name associated with the button that is passed to
        /// the ItemCommand event.
        /// </summary>
        [DefaultValue((string) null), Description("Gets or sets the command name associated with the button that is passed to the ItemCommand event.")]
        public string CommandName
        {
            get
            {
                // Slot 0x1b. It is escaped with ScriptEscaper before it is placed in the client
                // script.
                return SerializableStateBag.GetString(this.WriteBag(true), 0x1b, null);
            }
            set
            {
                this.WriteBag(false).SetString(0x1b, value, null);
            }
        }

        protected override void CopyFrom(GridColumn source)
        {
            base.CopyFrom(source);
            // The cast requires the source to be a ButtonColumn, matching the type that Clone
            // creates.
            ButtonColumn column = (ButtonColumn) source;
            this.ButtonStyle.Assign(column.ButtonStyle);
            this.ButtonType = column.ButtonType;
            this.ButtonText = column.ButtonText;
            this.CommandName = column.CommandName;
        }

        internal override bool MergeStyle(GridColumn rhs)
        {
            ButtonColumn column = (ButtonColumn) rhs;
            // Columns with different button types do not merge, and neither style is changed.
            // Otherwise the cell style and then the button style are filled from rhs where this
            // column's own style is empty.
            if (this.ButtonType != column.ButtonType)
            {
                return false;
            }
            base.MergeStyle(rhs);
            if (this.ButtonStyle.IsEmpty)
            {
                this.ButtonStyle.Assign(column.ButtonStyle);
            }
            return true;
        }

        protected internal override void RenderCell(HtmlTextWriter writer, GridItem item)
        {
            bool newClientScriptSystem = this.Grid.UseNewClientScriptSystem();
            // Builds the same handler call as RenderLink, using the item's grid client id, the row
            // index and the escaped command name.
            string script = string.Format("{0}(null, '{1}', 'cmd', [{2}, '{3}']);", Grid.FindScriptHandleToCall(newClientScriptSystem), item.Grid.ClientID, item.Index, ScriptEscaper.Escape(this.CommandName));
            // LinkButton gives an anchor with a javascript URL. Any other type gives an input
            // button with an onclick handler. In both cases the style attributes are written
            // inside the opening tag.
            if (this.ButtonType == System.Web.UI.WebControls.ButtonColumnType.LinkButton)
            {
                writer.Write("<a href=\"javascript:{0}\" ", script);
                ((IStyledRenderer) this.Grid.GetRenderer()).ApplyElementStyle(writer, this.ButtonStyle, newClientScriptSystem);
                writer.Write(">{0}</a>", this.ButtonText);
            }
            else
            {
                writer.Write("<input type=\"button\" onclick=\"{0}\" value=\"{1}\" ", script, this.ButtonText);
                ((IStyledRenderer) this.Grid.GetRenderer()).ApplyElementStyle(writer, this.ButtonStyle, newClientScriptSystem);
                writer.Write("></input>");
            }
        }

    }

    /// <summary>
    /// Column that renders a check box per row and reports clicks to the grid.
    /// </summary>
    public class CheckBoxColumn : GridColumn
    {
        public CheckBoxColumn()
            : base(Level2.Level3, false)
        {
        }
        /// <summary>
        /// Gets or sets the styles for the check box.
        /// </summary>
        [NotifyParentProperty(true), Description("Gets or sets the styles for the check box."), PersistenceMode(PersistenceMode.InnerProperty), Editor(typeof(StyleEditor), typeof(UITypeEditor)), RefreshProperties(RefreshProperties.Repaint)]
        public ElementStyle CheckBoxStyle
        {
            get
            {
                // Slot 0x17, shared with ButtonColumn.ButtonStyle.
                return StateNode.GetOrCreateElementStyle(this, this.WriteBag(true), 0x17);
            }
            set
            {
                this.CheckBoxStyle.Assign(value);
            }
        }

        protected override void CopyFrom(GridColumn source)
        {
            base.CopyFrom(source);
            CheckBoxColumn column = (CheckBoxColumn) source;
            this.CheckBoxStyle.Assign(column.CheckBoxStyle);
        }

        internal override bool MergeStyle(GridColumn rhs)
        {
            // The cast requires rhs to be a CheckBoxColumn. This version always merges and returns
            // true.
            CheckBoxColumn column = (CheckBoxColumn) rhs;
            base.MergeStyle(rhs);
            if (this.CheckBoxStyle.IsEmpty)
            {
                this.CheckBoxStyle.Assign(column.CheckBoxStyle);
            }
            return true;
        }

        internal override object ConvertValue(object data)
        {
            bool flag = false;
            // A bool passes through unchanged.
            if (data is bool)
            {
                flag = (bool) data;
                return flag;
            }
            if (data != null)
            {
                // Other values are compared by upper-cased text. For example, "yes", "y", "1" and
                // "True" give true, while "0", "no" and null give false.
                string str = data.ToString().ToUpper();
                if ((str == "1") || (str == "Y") || (str == "YES") || (str == "TRUE"))
                {
                    flag = true;
                }
            }
            return flag;
        }

        protected internal override void RenderCell(HtmlTextWriter writer, GridItem item)
        {
            // The raw cell value is used without ConvertValue, so the box is only checked when the
            // stored value is already the bool true.
            object content = this.GetCellValue(item);
            bool newClientScriptSystem = this.Grid.UseNewClientScriptSystem();
            // The click script passes the browser event, the grid client id, 'chk' and [row index,
            // column ordinal].
            string script = string.Format("{0}(event, '{1}', 'chk', [{2}, {3}]);", Grid.FindScriptHandleToCall(newClientScriptSystem), item.Grid.ClientID, item.Index, this.ordinal);
            // The checked attribute is written only for a bool true value; anything else leaves it
            // empty.
            writer.Write("<input type=\"checkbox\" onclick=\"{0}\" {1} ", script, ((content is bool) && ((bool) content)) ? "checked=\"checked\"" : string.Empty);
            ((IStyledRenderer) this.Grid.GetRenderer()).ApplyElementStyle(writer, this.CheckBoxStyle, newClientScriptSystem);
            writer.Write("></input>");
        }

    }
}
