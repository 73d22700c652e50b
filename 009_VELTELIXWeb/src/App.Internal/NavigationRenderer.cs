/*
 * Binds the item groups of navigator controls (menus, slide menus, tab strips, tree views, context
 * menus) to data, builds their CSS, renders their item trees as nested divs whose data-eo-*
 * attributes drive the client script, restores posted-back state, and answers populate-on-demand
 * callbacks for tree nodes. AddGroup picks a binding path by the data source's runtime type and
 * hands off to the DataSet, self-relation, row, list or enumerator binders, which all create items
 * through INavigationSource. AttachNavigator and ClearItems build a style block and either write
 * it at once or park it, with its image URLs, in fields that RenderItems writes later.
 * RenderOptional opens the control's element and records the slide pane height, then
 * RenderAttributes writes the groups and closes that element, so the two must run in that order.
 * GetTemplateText creates the callback control whose client id both marks populate-on-demand nodes
 * during rendering and routes requests to OnNodeExecute.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web.UI;
using System.Xml;
using System.Xml.XPath;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>
    /// Keeps per-instance render state in instance fields; the static styleCache is shared across
    /// every instance and every request, and the shown code touches it only while holding its lock.
    /// </summary>
    internal class NavigationRenderer : WebControlAdapter, INavigatorRenderer, IStyledRenderer
    {
        /// <summary>
        /// Set by SortItems and read by ConfigureScripts, which registers one extra script feature
        /// when it is true; setting it after ConfigureScripts has run has no effect on that render.
        /// </summary>
        private bool extraScriptRequested;
        /// <summary>
        /// Null until GetTemplateText creates the callback control; RenderOptional writes
        /// data-eo-callback, and RenderItem marks nodes for population on demand, only once this
        /// holds a client id.
        /// </summary>
        private string callbackClientId;
        /// <summary>
        /// Maps a navigator instance to its CssStyleRegistry; BuildStyleBlock fills it only for
        /// navigators whose IsDirty is true, and a registry stored here is reused on later calls
        /// for the same navigator.
        /// </summary>
        private static Hashtable styleCache = new Hashtable();
        /// <summary>
        /// Style block deferred by AttachNavigator because content already existed; RenderItems
        /// writes it unless the request is a callback.
        /// </summary>
        private CssBlock2 pendingStyles;
        /// <summary>
        /// Style block deferred by ClearItems; RenderItems writes it only when HasContent is true
        /// at render time and the request is not a callback.
        /// </summary>
        private CssBlock2 pendingSkinStyles;
        /// <summary>
        /// Created by OnNodeExecute and written then cleared by FlushNodeScript, either at once
        /// (synchronous pages) or when the callback completes (asynchronous pages).
        /// </summary>
        private TreeNodeScript pendingNodeScript;
        /// <summary>
        /// Image URLs of the deferred style blocks; null when there are none, and reset to null
        /// once RenderItems has written them.
        /// </summary>
        private ArrayList pendingResources;
        /// <summary>
        /// Set by RenderOptional for single-expand slide menus and read by RenderGroup, which adds
        /// a pane height only when this is greater than zero.
        /// </summary>
        private int slidePaneHeight;

        /// <summary>
        /// Rebinds a group from its DataSource; a null source returns before anything is cleared,
        /// so the existing items stay as they are.
        /// </summary>
        public void AddGroup(NavigationItemGroup group)
        {
            object dataSource = group.DataSource;
            if (dataSource == null)
                return;
            ((INavigationNode)group).Items4.Clear();
            // The hierarchical checks come before the DataSet branch and the list fallback; a
            // DataSet is also an IListSource, so reaching BindList first would flatten it into a
            // single table's rows.
            if (dataSource is IHierarchicalDataSource)
            {
                // Data source is a hierarchical data source control
                INavigationBuilder builder = (INavigationBuilder)HostControl;
                // Hierarchical binding is left to the host control, starting at level 0; the data
                // source control and the enumerable go in separate argument slots, the other slot
                // being null.
                builder.BindItem(((INavigationNode)group).SelectedItem,
                    (IHierarchicalDataSource)dataSource, null, group.Bindings, 0);
            }
            else if (dataSource is IHierarchicalEnumerable)
            {
                // Data source is a hierarchical enumerable
                INavigationBuilder builder = (INavigationBuilder)HostControl;
                builder.BindItem(((INavigationNode)group).SelectedItem,
                    null, (IHierarchicalEnumerable)dataSource, group.Bindings, 0);
            }
            else if (dataSource is DataSet)
            {
                // Data source is an ADO.NET DataSet.
                BaseNavigator navigator = (BaseNavigator)HostControl;
                // DataTable and DataFields choose the path: no table name walks the relations of
                // the whole set, a table with field names binds that table as a grouped flat list,
                // and a table without field names walks relations starting at that table.
                string tableName = navigator.DataTable;
                string fieldNames = navigator.DataFields;
                if (!StringHelpers.IsNonEmpty(tableName))
                {
                    BindDataSet(group, (DataSet)dataSource, null);
                }
                else
                {
                    // A table name that the set does not contain throws instead of silently
                    // binding nothing.
                    DataTable table = ((DataSet)dataSource).Tables[tableName];
                    if (table == null)
                        throw new Exception(string.Format("DataTable '{0}' does not exist.", tableName));
                    if (StringHelpers.IsNonEmpty(fieldNames))
                    {
                        // A DataTable is an IListSource, so BindList binds its default view; with
                        // DataFields set, BindList reads the group's Names as the fields of each
                        // level.
                        BindList(group, table);
                    }
                    else
                    {
                        BindDataSet(group, (DataSet)dataSource, table);
                    }
                }
            }
            else
            {
                BindList(group, dataSource);
            }
        }

        /// <summary>
        /// Finds the chain of child relations leading down from the single top table, then binds
        /// either a self-referencing table as a tree or rows level by level along that chain.
        /// </summary>
        private void BindDataSet(NavigationItemGroup group, DataSet dataSet, DataTable table)
        {
            string[] relations = GetRelationPath(dataSet, table);
            // With no relations only one table is bound, flat: the given one, else the first table
            // of the set; an empty set leaves table null and nothing is bound.
            if (relations == null || relations.Length == 0)
            {
                relations = new string[0];
                if (table == null && dataSet.Tables.Count > 0)
                    table = dataSet.Tables[0];
            }
            else
            {
                // With a relation chain the start table is the parent of the first relation, which
                // for a given table is that table itself.
                DataRelation relation = dataSet.Relations[relations[0]];
                table = relation.ParentTable;
            }
            if (table != null)
            {
                // A self relation comes back from GetRelationPath as the same name twice (see
                // there), so two equal names are how a parent-child table is recognised.
                if (relations.Length == 2)
                {
                    // Handle tree structure data set.
                    if (relations[0] == relations[1])
                    {
                        BindSelfRelation(group, table,
                            dataSet.Relations[relations[0]]);
                        return;
                    }
                }
                // Copies every row of the start table, and BindRows treats each of them as a
                // top-level row.
                DataRow[] rows = new DataRow[table.Rows.Count];
                table.Rows.CopyTo(rows, 0);
                INavigationSource source = group;
                // Names supplies the field read at each level and Bindings2 the bindings; both are
                // passed unchanged down every level.
                BindRows(group, dataSet, rows, relations,
                    source.Names, source.Bindings2, 0);
            }
        }

        /// <summary>
        /// Returns the names of the relations followed from the top table along each table's first
        /// child relation, null when the set has no top table, and throws for several top tables or
        /// for circular relations other than a single-column self relation.
        /// </summary>
        private string[] GetRelationPath(DataSet dataSet, DataTable table)
        {
            DataTable[] topTables = table == null
                ? GetTopTables(dataSet)
                : new DataTable[] { table };
            // Several top tables leave no single starting point, so binding stops here rather than
            // picking one.
            if (topTables.Length > 1)
                throw new Exception("There are multiple top level tables in the data set. Please either set all Relation's Nested to true or set DataKeyFields/DataTable property to ensure there is only one top level table.");
            if (topTables.Length != 0)
            {
                ArrayList relationNames = new ArrayList();
                ArrayList visited = new ArrayList();
                DataTable current = topTables[0];
                // Only the first child relation of each table is followed; any further child
                // relations of the same table are never bound.
                while (current.ChildRelations.Count > 0)
                {
                    // Follow the child relation
                    DataRelation relation = current.ChildRelations[0];
                    // The name is recorded before the loop check, so the relation that closes a
                    // loop is also in the returned path.
                    relationNames.Add(relation.RelationName);
                    // A table seen a second time means the chain has looped back.
                    if (!visited.Contains(current))
                    {
                        visited.Add(current);
                    }
                    else
                    {
                        // Circular reference, allow to continue if the current relationship is a parent-child relationship
                        if (visited.Count == 1 && visited[0] == current)
                        {
                            // A self relation on a single key column ends the walk; for a table T
                            // with self relation R the path is first R (T visited), then R again
                            // on returning to T, giving the two equal names BindDataSet checks
                            // for.
                            if (relation.ParentColumns.Length == 1 && relation.ChildColumns.Length == 1)
                                break;
                            throw new Exception("Only one field can be the key field or parent key field.");
                        }
                        throw new Exception("NavigationItemGroup can not data bind to a data set with circular relations.");
                    }

                    // Moves one level down; a chain T1 to T2 to T3 returns the names of the two
                    // relations between them.
                    current = relation.ChildTable;
                }
                return (string[])relationNames.ToArray(typeof(string));
            }
            return null;
        }

        /// <summary>
        /// Compares a parent value recorded at one level with the value read from the current item;
        /// nulls are handled before Equals is called, so a null is never dereferenced.
        /// </summary>
        private bool ValuesEqual(object first, object second)
        {
            if (first == null && second == null)
                return true;
            if (first == null || second == null)
                return false;
            if (first == DBNull.Value && first == DBNull.Value)
                return true;
            else if (first == DBNull.Value || second == DBNull.Value)
                return false;
            return first.Equals(second);
        }

        /// <summary>
        /// Turns a scalar XPath result into invariant-culture text; doubles use round-trip "R" so
        /// 0.1 prints as 0.1 and parses back to the same value, and booleans come out lower case as
        /// XPath writes them.
        /// </summary>
        private static string FormatValue(object value)
        {
            try
            {
                switch (Type.GetTypeCode(value.GetType()))
                {
                    case TypeCode.Double:
                        {
                            double val = (double)value;
                            return val.ToString("R", NumberFormatInfo.InvariantInfo);
                        }

                    case TypeCode.Boolean:
                        return ((bool)value) ? "true" : "false";
                }
                // Every other type goes through Convert with invariant formatting; a null value or
                // a conversion failure ends in the catch and gives the empty string.
                return Convert.ToString(value, NumberFormatInfo.InvariantInfo);
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Reads a named field from a data item by the item's kind: the indexer of DataRow,
        /// DataRowView or IDataRecord, XPath on an XmlNode, or else a public property found by
        /// reflection.
        /// </summary>
        public object GetItemValue(object dataItem, string field)
        {
            // A null field means the whole item is the value; BindEnumerator relies on this to
            // bind a plain list with no field names as one flat level.
            if (field == null)
                return dataItem;
            if (dataItem is DataRow)
                return ((DataRow)dataItem)[field];
            if (dataItem is DataRowView)
                return ((DataRowView)dataItem)[field];
            if (dataItem is IDataRecord)
                return ((IDataRecord)dataItem)[field];
            if (dataItem is XmlNode)
            {
                return EvaluateXPath((XmlNode)dataItem, field);
            }
            // An item that is neither a record nor a node and has no property of that name also
            // returns the item itself, so the object as a whole becomes the item's value.
            if (dataItem != null)
            {
                PropertyInfo prop = dataItem.GetType().GetProperty(field);
                if (prop != null)
                    return prop.GetValue(dataItem, null);
            }
            return dataItem;
        }

        /// <summary>
        /// Scalar results (number, string, boolean) are formatted through FormatValue; a node-set
        /// yields its first node, whose name is returned when it is an element and whose string
        /// value otherwise, and an empty node-set yields the empty string.
        /// </summary>
        private static object EvaluateXPath(XmlNode node, string expression)
        {
            object result = node.CreateNavigator().Evaluate(expression);
            XPathNodeIterator iterator = result as XPathNodeIterator;
            if (iterator == null)
                return FormatValue(result);
            if (iterator.MoveNext())
            {
                // Example: on an element item text="Home", the expression "@text" returns "Home",
                // while "." selects the element itself and returns its name.
                if (iterator.Current.NodeType == XPathNodeType.Element)
                    return iterator.Current.Name;
                return iterator.Current.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Checks that the current item still has the values recorded for every level above this
        /// one; a mismatch means the item belongs under a different parent. Example: fields
        /// {"Cat","Sub"} with values[0] = "A", and an item at level 1 whose Cat is "B" fails.
        /// </summary>
        private bool MatchesParents(object dataItem, string[] fields, object[] values, int level)
        {
            for (int i = level - 1; i >= 0; i--)
            {
                object value = GetItemValue(dataItem, fields[i]);
                if (!ValuesEqual(values[i], value))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a multi-level tree from one sequential enumerator, where consecutive records with
        /// equal upper-level values share parents, so the input must be ordered by those fields.
        /// Returns true when the enumerator is exhausted and false when the current record belongs
        /// under another parent, leaving it current for the caller. Example with fields {Cat,Sub}
        /// and rows (A,x),(A,y),(B,z): A then x, (A,y) passes MatchesParents and gives y, (B,z)
        /// fails and returns false, level 0 reuses it to make B then z, and the end returns true up
        /// the chain.
        /// </summary>
        private bool BindEnumerator(NavigationItemGroup group, IEnumerator enumerator, string[] fields, object[] values, VELTELIX.Web.DataBindingCollection bindings, int level, bool advance)
        {
            INavigationSource source = group;
            // The enumerator is passed to BindData first; each record is passed again just before
            // its item is created.
            source.BindData(enumerator);
            string field = null;
            // Without fields, field stays null, GetItemValue returns each record itself, and every
            // record becomes a top-level item.
            if (fields != null)
                field = fields[level];
            object current;
            while (true)
            {
                if (advance)
                {
                    // Exhaustion returns true, and each recursive caller stops on that result too.
                    if (!enumerator.MoveNext())
                        return true;
                }
                // Only the first pass of a nested call skips MoveNext; the record that created the
                // parent item is also its first child.
                advance = true;
                current = enumerator.Current;
                object value = GetItemValue(current, field);
                // values keeps one slot per level; BindList allocates 100 slots for it.
                values[level] = value;
                // Top-level records have no parents, so the check runs only from level 1 down.
                if (level > 0 && !MatchesParents(current, fields, values, level))
                    return false;
                // A record whose value is null or DBNull gets no item, and nothing deeper is bound
                // for it.
                if (value != null && value != DBNull.Value)
                {
                    source.BindData(current);
                    NavigationItem item = source.CreateItem(current, value, bindings, level);
                    source.AddItem(item);
                    // More fields remain, so this record also opens the next level inside the new
                    // item's group.
                    if (fields != null && level < fields.Length - 1)
                    {
                        // True (exhausted) ends every level; false means the current record
                        // belongs elsewhere, so this level examines it without advancing.
                        if (BindEnumerator(((IEditableNavigation)item).Group, enumerator, fields, values, bindings, level + 1, false))
                            break;
                        advance = false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A table counts as top level when it has no parent relations, or when none of them is a
        /// nested relation from a different table. Example: Categories to Products with Nested
        /// false makes both tables top level, and GetRelationPath throws; with Nested true only
        /// Categories remains.
        /// </summary>
        private static DataTable[] GetTopTables(DataSet dataSet)
        {
            ArrayList topTables = new ArrayList();
            for (int i = 0; i < dataSet.Tables.Count; i++)
            {
                DataTable table = dataSet.Tables[i];
                if (table.ParentRelations.Count == 0)
                    topTables.Add(table);
                else
                {
                    bool nested = false;
                    for (int j = 0; j < table.ParentRelations.Count; j++)
                    {
                        // A self relation and non-nested relations leave the table at top level.
                        if (table.ParentRelations[j].Nested && table.ParentRelations[j].ParentTable != table)
                        {
                            nested = true;
                            break;
                        }
                    }
                    if (!nested)
                        topTables.Add(table);
                }
            }
            DataTable[] result = new DataTable[topTables.Count];
            topTables.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Root rows are those whose child column (the column that refers to the parent) is DBNull;
        /// they are read through the table's DefaultView, so its sort and filter apply, and only
        /// the relation's first child column is used.
        /// </summary>
        private void BindSelfRelation(NavigationItemGroup group, DataTable table, DataRelation relation)
        {
            ArrayList rootRows = new ArrayList();
            string childColumn = relation.ChildColumns[0].ColumnName;
            foreach (DataRowView row in table.DefaultView)
            {
                if (row[childColumn] == System.DBNull.Value)
                    rootRows.Add(row);
            }
            DataRowView[] rows = (DataRowView[])rootRows.ToArray(typeof(DataRowView));
            INavigationSource source = group;
            // Starts the recursive tree build at level 0 with the group's per-level field names
            // and bindings.
            BindSelfRelation(group, relation, rows, source.Names, source.Bindings2, 0);
        }

        /// <summary>
        /// Binds a level of a self-referencing tree and recurses into each row's children through
        /// the same relation.
        /// </summary>
        private void BindSelfRelation(NavigationItemGroup group, DataRelation relation, DataRowView[] rows, string[] fields, VELTELIX.Web.DataBindingCollection bindings, int level)
        {
            INavigationSource parentSource = group;
            DataRowView[] rowList = rows;
            for (int i = 0; i < rowList.Length; i++)
            {
                DataRowView row = rowList[i];
                object value = null;
                string field = null;
                if (fields != null)
                {
                    // Levels deeper than the field list reuse its last field; with fields {"Name"}
                    // every level reads Name.
                    if (fields.Length > level)
                        field = fields[level];
                    else if (fields.Length > 0)
                        field = fields[fields.Length - 1];
                }
                if (field != null)
                {
                    value = GetItemValue(row, field);
                    // Rows without a value are skipped together with their whole subtree.
                    if (value == null || value == DBNull.Value)
                        continue;
                }
                // The item is created from the underlying DataRow, not from the view row.
                parentSource.BindData(row.Row);
                NavigationItem item = parentSource.CreateItem(row.Row, value, bindings, level);
                parentSource.AddItem(item);
                // Children are the rows related to this one through the same self relation.
                DataView childView = row.CreateChildView(relation);
                if (childView.Count > 0)
                {
                    // Copies the default view's sort so children are ordered the same way as the
                    // roots.
                    childView.Sort = childView.Table.DefaultView.Sort;
                    DataRowView[] childRows = new DataRowView[childView.Count];
                    ((ICollection)childView).CopyTo(childRows, 0);
                    BindSelfRelation(((IEditableNavigation)item).Group, relation, childRows, fields, bindings, level + 1);
                }
            }
        }

        /// <summary>
        /// Binds rows one level per entry of the relation path: level 0 rows of the start table,
        /// level 1 their child rows by the first relation, and so on; at a level beyond the path,
        /// rows are bound as leaves.
        /// </summary>
        private void BindRows(NavigationItemGroup group, DataSet dataSet, DataRow[] rows, string[] relations, string[] fields, VELTELIX.Web.DataBindingCollection bindings, int level)
        {
            INavigationSource parentSource = group;
            DataRelation relation = null;
            if (level < relations.Length)
                relation = dataSet.Relations[relations[level]];
            DataRow[] rowList = rows;
            for (int j = 0; j < rowList.Length; j++)
            {
                DataRow row = rowList[j];
                object value = null;
                // Without a field for this level the value stays null and the item is still
                // created.
                if (fields != null && fields.Length > level)
                {
                    value = GetItemValue(row, fields[level]);
                    if (value == null || value == DBNull.Value)
                        continue;
                }
                parentSource.BindData(row);
                NavigationItem item = parentSource.CreateItem(row, value, bindings, level);
                parentSource.AddItem(item);
                if (relation != null)
                {
                    // Follow the child relation
                    DataRow[] childRows = row.GetChildRows(relation);
                    if (childRows.Length > 0)
                    {
                        // Only rows that have children recurse, and each child level binds into
                        // the new item's own group.
                        BindRows(((IEditableNavigation)item).Group, dataSet, childRows, relations, fields, bindings, level + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the source into an enumerable (list sources give their list, a DataTable its view;
        /// data readers are wrapped) and binds it with BindEnumerator; a source that is not
        /// enumerable after that binds nothing.
        /// </summary>
        private void BindList(NavigationItemGroup group, object dataSource)
        {
            INavigationSource parentSource = group;
            if (dataSource is IListSource)
            {
                dataSource = ((IListSource)dataSource).GetList();
            }
            else if (dataSource is IDataReader)
            {
                dataSource = new DataReaderEnumerable((IDataReader)dataSource);
            }
            if (dataSource is IEnumerable)
            {
                string[] fields = parentSource.Names;
                IEnumerator enumerator = ((IEnumerable)dataSource).GetEnumerator();
                // Without field names, a DataView source uses all of its table's columns in column
                // order, one per level, so columns Cat, Sub, Name make a three-level tree.
                if (fields == null)
                {
                    if (dataSource is DataView)
                    {
                        DataTable table = ((DataView)dataSource).Table;
                        fields = new string[table.Columns.Count];
                        for (int k = 0; k < fields.Length; k++)
                        {
                            fields[k] = table.Columns[k].ColumnName;
                        }
                    }
                }
                // Binding starts at level 0 and advances to the first record; the values array
                // holds the parent values of up to 100 levels.
                BindEnumerator(group, enumerator, fields, new object[100], parentSource.Bindings2, 0, true);
            }
        }

        /// <summary>
        /// Builds the navigator's style block and writes it immediately when writeNow is true or
        /// nothing has been rendered yet; otherwise keeps it, with its image URLs, for RenderItems.
        /// </summary>
        public void AttachNavigator(BaseNavigator navigator, bool writeNow)
        {
            bool hasImages = false;
            CssBlock2 block = BuildStyleBlock(navigator, ref hasImages);
            if (writeNow || !HasContent())
            {
                WriteStyleBlock(block, HostControl.Page, null, navigator);
            }
            else
            {
                pendingStyles = block;
                AddResources(block.Urls);
            }
        }

        /// <summary>
        /// With an active designer render host the raw CSS goes straight to that host's writer;
        /// otherwise the block is registered with the page under its id, writer being null for
        /// early registration or the render writer when RenderItems calls.
        /// </summary>
        private static void WriteStyleBlock(CssBlock2 block, Page page, HtmlTextWriter writer, BaseNavigator navigator)
        {
            OutputContext output = null;
            if (DesignerServices.ActiveRenderHost != null)
                output = DesignerServices.ActiveRenderHost.GetOutput();
            if (output != null)
            {
                output.Writer.Write(block.Css);
            }
            else
            {
                string id = block.Id;
                string css = block.Css;
                StyleHelpers.RegisterStyleBlock(page, id, css, UsesTargetFrame(navigator), writer);
            }
        }

        /// <summary>
        /// For a dirty navigator the registry is looked up or created in the shared cache under its
        /// lock, and a later call for the same navigator reuses it; for any other navigator a new
        /// registry is built on every call. The block id is "eo_css_" followed by the registry
        /// prefix.
        /// </summary>
        private CssBlock2 BuildStyleBlock(BaseNavigator navigator, ref bool hasImages)
        {
            CssStyleRegistry registry = null;
            NavigationItem[] items = ((INavigationBuilder)navigator).GetItems();
            if (((IPanelControl)navigator).IsDirty)
            {
                Hashtable cache = styleCache;
                // Enter and Exit in try/finally hold the lock for the whole lookup and build,
                // because the static Hashtable is shared by concurrent requests.
                Monitor.Enter(cache);
                try
                {
                    registry = (CssStyleRegistry)styleCache[navigator];
                    if (registry == null)
                    {
                        // hasImages is only set when the registry is created here; a cache hit
                        // leaves the caller's false unchanged.
                        registry = CreateRegistry(navigator, items, true, ref hasImages);
                        styleCache[navigator] = registry;
                    }
                    CssBlock2 block = new CssBlock2("eo_css_" + registry.Prefix);
                    block.Css = registry.BuildStyleSheet(out block.Urls);
                    return block;
                }
                finally
                {
                    Monitor.Exit(cache);
                }
            }
            registry = CreateRegistry(navigator, items, false, ref hasImages);
            CssBlock2 result = new CssBlock2("eo_css_" + registry.Prefix);
            result.Css = registry.BuildStyleSheet(out result.Urls);
            return result;
        }

        /// <summary>
        /// Creates a style registry and feeds it the styles of every look and then of every item
        /// subtree; hasImages becomes true when any style applied reports true.
        /// </summary>
        private CssStyleRegistry CreateRegistry(BaseNavigator navigator, NavigationItem[] items, bool forSkin, ref bool hasImages)
        {
            hasImages = false;
            INavigationBuilder builder = navigator;
            // A skin key is built from the navigator type and ControlSkinID, so every control of
            // the same type and skin gets the same key; a control key is built from the ClientID,
            // for example "ctrl_" followed by the client id, before passing through ClientIdKey.
            CssStyleRegistry registry = new CssStyleRegistry(ClientIdKey(forSkin
                ? "skin_" + builder.GetNavigatorType().ToString() + "_" + navigator.ControlSkinID
                : "ctrl_" + navigator.ClientID));
            IEnumerator looks = builder.Looks.GetEnumerator();
            while (looks.MoveNext())
            {
                NavigationItem look = (NavigationItem)looks.Current;
                if (CollectStyles(registry, look))
                {
                    hasImages = true;
                }
            }
            foreach (NavigationItem item in items)
            {
                if (item != null)
                {
                    if (CollectStyles(registry, item))
                    {
                        hasImages = true;
                    }
                }
            }
            return registry;
        }

        /// <summary>
        /// Registers every non-null style of an item and, recursively, of its descendants; returns
        /// true when any registration in the subtree returned true, and keeps visiting the
        /// remaining children after the first true.
        /// </summary>
        private static bool CollectStyles(CssStyleRegistry registry, NavigationItem item)
        {
            bool found = false;
            ElementStyle[] styles = item.Styles.StyleArray;
            for (int i = 0; i < styles.Length; i++)
            {
                if (styles[i] != null)
                {
                    if (registry.ApplyInlineStyle(styles[i]))
                    {
                        found = true;
                    }
                }
            }
            IEditableNavigation editable = item;
            if (editable.HasItems && editable.Items.Count > 0)
            {
                IEnumerator children = editable.Items.GetEnumerator();
                while (children.MoveNext())
                {
                    NavigationItem child = (NavigationItem)children.Current;
                    if (CollectStyles(registry, child))
                    {
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// True only for a Menu with a non-empty TargetFrame; the result is passed to style
        /// registration and CSS file rendering.
        /// </summary>
        private static bool UsesTargetFrame(System.Web.UI.Control control)
        {
            return control is Menu && StringHelpers.IsNonEmpty(((Menu)control).TargetFrame);
        }

        /// <summary>
        /// Only sets the flag that makes ConfigureScripts register one more script feature, so it
        /// must run before ConfigureScripts.
        /// </summary>
        public void SortItems()
        {
            extraScriptRequested = true;
        }

        /// <summary>The client script modules of the control, registered at pre-render before the page lists its modules.</summary>
        protected override void ConfigureScripts()
        {
            // The base features are registered for every navigator, and the type-specific ones
            // after them.
            BaseNavigator navigator = (BaseNavigator)HostControl;
            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
            AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
            if (extraScriptRequested)
                AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
            AddScriptFeature("A06CE3E0-549A-4199-8A4B-74E053E1A20A");
            NavigatorType type = ((INavigationBuilder)navigator).GetNavigatorType();
            // Navigator types other than these four register nothing beyond the base features.
            switch (type)
            {
                case NavigatorType.Menu:
                    AddMenuScripts(navigator, type);
                    break;
                case NavigatorType.SlideMenu:
                    AddMenuScripts(navigator, type);
                    break;

                case NavigatorType.TreeView:
                    AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97");
                    AddScriptFeature("63EDE0CF-A549-403B-89C1-24F48CDA546A");
                    break;

                case NavigatorType.TabStrip:
                    AddMenuScripts(navigator, type);
                    break;
            }
        }

        /// <summary>
        /// Links the CSS file first, then builds the style block as AttachNavigator does, writing
        /// it now if nothing has been rendered and otherwise deferring it as the skin block.
        /// </summary>
        public void ClearItems()
        {
            BaseNavigator navigator = (BaseNavigator)HostControl;
            Page page = navigator.Page;
            RenderCssFile(navigator, UsesTargetFrame(navigator));
            bool hasImages = false;
            CssBlock2 block = BuildStyleBlock(navigator, ref hasImages);
            if (!HasContent())
            {
                WriteStyleBlock(block, page, null, navigator);
            }
            else
            {
                pendingSkinStyles = block;
                AddResources(block.Urls);
            }
        }

        /// <summary>
        /// Shared by Menu, SlideMenu and TabStrip: one common feature, then extras for a Menu with
        /// a target frame, for enabled scrolling, and one per slide menu or tab strip.
        /// </summary>
        private void AddMenuScripts(BaseNavigator navigator, NavigatorType type)
        {
            AddScriptFeature("5BD0BA49-6A13-485E-99D4-AD9A50836E3A");
            if (navigator is Menu && StringHelpers.IsNonEmpty(((Menu)navigator).TargetFrame))
            {
                AddScriptFeature("8D3179D3-ED55-4CC2-A25B-152E0059BE6E");
            }
            if (navigator.EnableScrolling)
            {
                AddScriptFeature("810919E7-A36D-4388-8090-12ED8A627831");
            }
            if (type == NavigatorType.SlideMenu)
            {
                AddScriptFeature("706366A4-7638-4082-A0B3-9F086816CE31");
            }
            else if (type == NavigatorType.TabStrip)
            {
                AddScriptFeature("E9C18C30-A1BA-40F9-A4DA-B51AF7E7B61D");
            }
        }

        /// <summary>Script modules a target frame (frame = true) or a secure page loads to show the menu's submenus.</summary>
        public string GetLinkSuffix(bool frame)
        {
            // The frame argument does not change the result.
            return ClientScripts.ScriptRoot;
        }

        /// <summary>Key of the style registry of the control or skin: a name usable in CSS class names.</summary>
        private static string ClientIdKey(string key)
        {
            return SanitizeId(key);
        }

        /// <summary>Images the deferred style block uses: written with the items so the browser loads them early.</summary>
        private void AddResources(string[] urls)
        {
            // Null lists are ignored; URLs from both deferred blocks accumulate here until
            // RenderItems writes them.
            if (urls == null)
                return;
            if (pendingResources == null)
                pendingResources = new ArrayList();
            pendingResources.AddRange(urls);
        }

        /// <summary>Opens the wrapper of the control (the positioning box its submenus open in).</summary>
        public override string GetId()
        {
            // The relative positioning gives submenus rendered with position:absolute and top or
            // left 100% a box to place themselves against.
            return "<div style=\"position:relative;display:inline-block\">";
        }

        /// <summary>Closes the wrapper <see cref="GetId"/> opened.</summary>
        public override string GetCssText()
        {
            return "</div>";
        }

        /// <summary>Opens the control's element (the id attribute is already added); the client script finds it by
        /// its data-eo-type attribute.</summary>
        public override void RenderOptional(HtmlTextWriter writer, bool isTree)
        {
            BaseNavigator navigator = (BaseNavigator)HostControl;
            if (navigator.ID != null) // else the control's AddIdAttribute added it
                writer.AddAttribute(HtmlTextWriterAttribute.Id, navigator.ClientID);
            writer.AddAttribute("data-eo-type", ControlKindResolver.GetNavigatorType(navigator).ToString());
            // Carries the control's UniqueID so the client can post back to it; empty when the
            // control has no page.
            writer.AddAttribute("data-eo-postback", navigator.Page == null ? string.Empty : navigator.UniqueID);
            if (navigator is ContextMenu)
            {
                ContextMenu contextMenu = (ContextMenu)navigator;
                // The context control id is resolved within the naming container; if it cannot be
                // found the id is written as given, or empty when unset.
                System.Web.UI.Control target = StringHelpers.IsNonEmpty(contextMenu.ContextControlID) && navigator.NamingContainer != null
                    ? navigator.NamingContainer.FindControl(contextMenu.ContextControlID) : null;
                writer.AddAttribute("data-eo-target", target != null ? target.ClientID : contextMenu.ContextControlID ?? string.Empty);
                // A context menu starts hidden and absolutely placed, above the page at z-index
                // 1000, until the client shows it.
                writer.AddStyleAttribute("position", "absolute");
                writer.AddStyleAttribute("display", "none");
                writer.AddStyleAttribute("z-index", "1000");
                // The fallback background and border are used only when the root group's style
                // yields no class.
                if (!StringHelpers.IsNonEmpty(StyleClass(((INavigationBuilder)navigator).RootGroup.Style)))
                {
                    writer.AddStyleAttribute("background-color", "#ffffff");
                    writer.AddStyleAttribute("border", "1px solid #999999");
                }
            }
            if (navigator is TabStrip && StringHelpers.IsNonEmpty(navigator.MultiPageID) && navigator.NamingContainer != null)
            {
                System.Web.UI.Control multiPage = navigator.NamingContainer.FindControl(navigator.MultiPageID);
                if (multiPage != null)
                    writer.AddAttribute("data-eo-multipage", multiPage.ClientID);
            }
            // The separator is written only when it differs from '/'.
            if (navigator.PathSeparator != '/')
                writer.AddAttribute("data-eo-separator", navigator.PathSeparator.ToString());
            // the client side handlers (Navigator.js eo_nav.fire calls them by name)
            AddHandler(writer, "itemclick", navigator.ClientSideOnItemClick);
            AddHandler(writer, "itemmousedown", navigator.ClientSideOnItemMouseDown);
            AddHandler(writer, "itemmouseover", navigator.ClientSideOnItemMouseOver);
            AddHandler(writer, "itemmouseout", navigator.ClientSideOnItemMouseOut);
            AddHandler(writer, "mouseout", navigator.ClientSideOnMouseOut);
            AddHandler(writer, "groupexpand", navigator.ClientSideOnGroupExpand);
            AddHandler(writer, "groupcollapsed", navigator.ClientSideOnGroupCollapsed);
            TreeView tree = navigator as TreeView;
            if (tree != null)
            {
                AddHandler(writer, "contextmenu", tree.ClientSideOnContextMenu);
                AddHandler(writer, "checkstatechanging", tree.ClientSideOnCheckStateChanging);
                AddHandler(writer, "afterpopulate", tree.ClientSideAfterPopulate);
                if (callbackClientId != null) // the ActionCallback of populate on demand (GetTemplateText)
                    writer.AddAttribute("data-eo-callback", callbackClientId);
            }
            SlideMenu slideMenu = navigator as SlideMenu;
            if (slideMenu != null)
            {
                // the slide settings, the skin's where the control leaves a setting at its default
                SlideMenu skin = StringHelpers.IsNonEmpty(navigator.ControlSkinID) ? SkinCatalog.GetSkins(navigator)[navigator.ControlSkinID] as SlideMenu : null;
                // Single expansion is on only when the control and, if there is one, its skin both
                // enable it.
                bool single = slideMenu.SingleExpand && (skin == null || skin.SingleExpand);
                writer.AddAttribute("data-eo-single", single ? "1" : "0");
                writer.AddAttribute("data-eo-effect", ((int)slideMenu.SlideEffectType).ToString(CultureInfo.InvariantCulture));
                writer.AddAttribute("data-eo-duration", slideMenu.SlideEffectDuration.ToString(CultureInfo.InvariantCulture));
                writer.AddAttribute("data-eo-expandonclick", slideMenu.ExpandOnClick == ExpandOnClickState.Disabled ? "0" : "1");
                if (slideMenu.ExpandEmptyPane)
                    writer.AddAttribute("data-eo-expandempty", "1");
                // A SlidePaneHeight of 200 is treated as unset: control 200 with skin 300 gives
                // 300, control 150 gives 150, and with no skin the control's value is used. When
                // single expansion is off the field keeps its previous value, initially 0.
                if (single)
                    slidePaneHeight = slideMenu.SlidePaneHeight != 200 || skin == null ? slideMenu.SlidePaneHeight : skin.SlidePaneHeight;
                // An empty width falls back to the skin's width; when both are empty no width
                // style is written.
                System.Web.UI.WebControls.Unit width = slideMenu.Width.IsEmpty && skin != null ? skin.Width : slideMenu.Width;
                if (!width.IsEmpty)
                    writer.AddStyleAttribute("width", width.ToString(CultureInfo.InvariantCulture));
            }
            // Opens the control's div, which RenderAttributes closes after writing the items.
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
        }

        /// <summary>
        /// Handlers with an empty function name are omitted, so only the handlers that are set
        /// appear as attributes.
        /// </summary>
        private static void AddHandler(HtmlTextWriter writer, string name, string function)
        {
            if (StringHelpers.IsNonEmpty(function))
                writer.AddAttribute("data-eo-on" + name, function);
        }

        /// <summary>Writes the items (every level; the client script shows the submenus) and closes the control's element.</summary>
        public override void RenderAttributes(HtmlTextWriter writer)
        {
            BaseNavigator navigator = (BaseNavigator)HostControl;
            // Horizontal orientation makes RenderGroup lay the top items out inline.
            bool horizontal = navigator.GetEffectiveOrientation() == VELTELIX.Web.Orientation.Horizontal;
            RenderGroup(writer, navigator, ((INavigationBuilder)navigator).RootGroup, 0, horizontal);
            // Closes the div RenderOptional opened.
            writer.RenderEndTag();
        }

        /// <summary>
        /// Writes one group as a div of its visible items. The class comes from the group's style,
        /// else its look group's; groups below the top are hidden when their owner is collapsed,
        /// indented in a tree, shown in place as slide panes, and otherwise absolutely positioned
        /// as pop-up submenus.
        /// </summary>
        private void RenderGroup(HtmlTextWriter writer, BaseNavigator navigator, NavigationItemGroup group, int level, bool horizontal)
        {
            bool tree = navigator is TreeView;
            // a SlideMenu's panes (the groups of its top items) open in place, below their headers
            bool pane = level == 1 && navigator is SlideMenu;
            string groupClass = StyleClass(group.Style);
            // Below the top, the look comes from the item that owns the group, resolved at its own
            // level; the top group uses the "_TopGroup" look.
            NavigationItem look = level > 0 ? ResolveLook(navigator, group.Owner, level - 1) : FindLook(navigator, "_TopGroup");
            NavigationItemGroup lookGroup = look != null && look.HasSubItems() ? look.Group2 : null;
            if (!StringHelpers.IsNonEmpty(groupClass) && lookGroup != null)
                groupClass = StyleClass(lookGroup.Style);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, StringHelpers.JoinWords("eo_grp", groupClass));
            MenuGroup menuGroup = group as MenuGroup;
            if (menuGroup != null && level > 0 && !pane)
            {
                // the effects a submenu plays as it opens and closes (Menu.js): its own, else its look's
                MenuGroup lookMenuGroup = lookGroup as MenuGroup;
                AddEffect(writer, "data-eo-expand", menuGroup.ExpandEffect, lookMenuGroup == null ? null : lookMenuGroup.ExpandEffect);
                AddEffect(writer, "data-eo-collapse", menuGroup.CollapseEffect, lookMenuGroup == null ? null : lookMenuGroup.CollapseEffect);
            }
            if (level > 0)
            {
                NavigationItem owner = group.Owner;
                // A collapsed owner hides the group but still writes it, so the client can open it
                // without a round trip.
                if (!owner.Expanded)
                    writer.AddStyleAttribute("display", "none");
                if (tree)
                    writer.AddStyleAttribute("padding-left", "16px");
                else if (pane)
                {
                    writer.AddAttribute("data-eo-pane", "1");
                    writer.AddStyleAttribute("overflow", "auto");
                    if (slidePaneHeight > 0)
                        writer.AddStyleAttribute("height", slidePaneHeight.ToString(CultureInfo.InvariantCulture) + "px");
                }
                else
                {
                    writer.AddStyleAttribute("position", "absolute");
                    // z-index 1000 plus the level stacks deeper submenus above shallower ones: a
                    // level-2 submenu gets 1002.
                    writer.AddStyleAttribute("z-index", (1000 + level).ToString(CultureInfo.InvariantCulture));
                    // A first-level submenu of a horizontal bar drops below its item (top 100%,
                    // left 0); any other submenu opens to the right (left 100%, top 0).
                    writer.AddStyleAttribute(level == 1 && horizontal ? "top" : "left", "100%");
                    writer.AddStyleAttribute(level == 1 && horizontal ? "left" : "top", "0px");
                    writer.AddStyleAttribute("white-space", "nowrap");
                    if (!StringHelpers.IsNonEmpty(groupClass))
                        writer.AddStyleAttribute("background-color", "#ffffff");
                }
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            foreach (NavigationItem item in group.Items2)
            {
                if (item.Visible)
                    RenderItem(writer, navigator, item, level, horizontal && level == 0 && !tree);
            }
            writer.RenderEndTag();
        }

        /// <summary>Writes an effect as "type[,duration]" (EffectsIntf.js _fx_EffectData plays it); nothing for no effect.</summary>
        private static void AddEffect(HtmlTextWriter writer, string name, Effect own, Effect look)
        {
            // The group's own effect is used unless it is NotSet and a look effect exists; the
            // value is the effect type's integer, plus a comma and the duration when the duration
            // is positive.
            Effect effect = own.Type != EffectType.NotSet || look == null ? own : look;
            if (effect.Type == EffectType.NotSet || effect.Type == EffectType.None)
                return;
            string value = ((int)effect.Type).ToString(CultureInfo.InvariantCulture);
            if (effect.Duration > 0)
                value += "," + effect.Duration.ToString(CultureInfo.InvariantCulture);
            writer.AddAttribute(name, value);
        }

        /// <summary>
        /// Writes one item as a div carrying its style classes, path, index and behaviour
        /// attributes, then a toggle and check box for tree nodes, its text span, and its subgroup
        /// when it has children.
        /// </summary>
        private void RenderItem(HtmlTextWriter writer, BaseNavigator navigator, NavigationItem item, int level, bool inline)
        {
            NavigationItem look = ResolveLook(navigator, item, level);
            // Each state style falls back to the look's style for that state when the item's own
            // style yields no class.
            ElementStyle normal = Effective(item.NormalStyle, look == null ? null : look.NormalStyle);
            ElementStyle selected = Effective(item.SelectedStyle, look == null ? null : look.SelectedStyle);
            ElementStyle disabled = Effective(item.DisabledStyle, look == null ? null : look.DisabledStyle);
            // Only an item with at least one child counts as having items; an empty subgroup is
            // neither rendered nor given an expand toggle.
            bool hasItems = item.HasSubItems() && item.SubItems2.Count > 0;
            TreeNode node = item as TreeNode;
            // a node the tree populates on demand: the request its ActionCallback runs (OnNodeExecute reads it back)
            bool populate = node != null && !hasItems && node.PopulateOnDemand && !node.Expanded && callbackClientId != null;
            // The visible class picks the disabled style first, then the selected one, then the
            // normal one.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, StringHelpers.JoinWords("eo_item", StyleClass(item.Disabled ? disabled : item.Selected ? selected : normal)));
            writer.AddAttribute("data-eo-path", item.Path);
            writer.AddAttribute("data-eo-index", item.Index.ToString(CultureInfo.InvariantCulture));
            if (item.Disabled)
            {
                // shown with its disabled look; it neither posts back nor goes to its URL
                writer.AddAttribute("data-eo-disabled", "1");
                if (!HasStyle(disabled))
                    writer.AddStyleAttribute("color", "#a0a0a0");
            }
            else
            {
                // These attributes let the client swap classes as the pointer and selection move.
                AddStyleAttribute(writer, "data-eo-normal", normal);
                AddStyleAttribute(writer, "data-eo-hover", Effective(item.HoverStyle, look == null ? null : look.HoverStyle));
                AddStyleAttribute(writer, "data-eo-selected", selected);
                // A navigate URL takes precedence over posting back, and is resolved relative to
                // the control.
                if (StringHelpers.IsNonEmpty(item.NavigateUrl))
                    writer.AddAttribute("data-eo-url", navigator.ResolveUrl(item.NavigateUrl));
                else if (RaisesServerEvent(navigator, item))
                    writer.AddAttribute("data-eo-postback", "1");
            }
            if (StringHelpers.IsNonEmpty(item.PageViewID))
                writer.AddAttribute("data-eo-pageview", item.PageViewID);
            if (StringHelpers.IsNonEmpty(item.CustomItemID))
                writer.AddAttribute("data-eo-customitem", item.CustomItemID);
            if (populate)
                writer.AddAttribute("data-eo-populate", PopulateParameter(node));
            else if (node != null && hasItems && node.PopulateOnDemand)
                writer.AddAttribute("data-eo-populated", "1"); // populated again from the posted state: posts it again
            if (item.Selected)
                writer.AddAttribute("data-eo-sel", "1");
            writer.AddStyleAttribute("position", "relative");
            writer.AddStyleAttribute("cursor", item.Disabled ? "default" : "pointer");
            writer.AddStyleAttribute("display", inline ? "inline-block" : "block");
            // The default padding applies only outside trees and only when the normal style yields
            // no class.
            if (!(navigator is TreeView) && !HasStyle(normal))
                writer.AddStyleAttribute("padding", "2px 8px");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            // Tree nodes get a fixed-width toggle span; it shows "-" when expanded with children,
            // "+" when it can expand, and stays empty for leaves so texts line up.
            if (node != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "eo_toggle");
                writer.AddStyleAttribute("display", "inline-block");
                writer.AddStyleAttribute("width", "14px");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                if (hasItems || populate)
                    writer.Write(item.Expanded && hasItems ? "-" : "+");
                writer.RenderEndTag();
                // A node's Null setting defers to the tree's ShowCheckBoxes; True always shows the
                // box.
                if (node.ShowCheckBox == NullableBool.True || (node.ShowCheckBox == NullableBool.Null && ((TreeView)navigator).ShowCheckBoxes))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "eo_check");
                    // Any state other than Unchecked shows as checked; the exact state is kept in
                    // data-eo-checkstate.
                    if (node.CheckState != CheckState.Unchecked)
                        writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                    if (item.Disabled)
                        writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                    writer.AddAttribute("data-eo-checkstate", ((int)node.CheckState).ToString(CultureInfo.InvariantCulture));
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    writer.RenderEndTag();
                }
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "eo_text");
            if (StringHelpers.IsNonEmpty(item.ToolTip))
                writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            // an item showing a CustomItem: the client moves the custom item's element in here (Navigator.js)
            if (!StringHelpers.IsNonEmpty(item.CustomItemID))
                writer.Write(((IEditableNavigation)item).Text3);
            writer.RenderEndTag();
            // The subgroup is written inside the item's div; inline is passed as the horizontal
            // flag, so only a horizontal bar's first submenus drop below their items.
            if (hasItems)
                RenderGroup(writer, navigator, item.Group2, level + 1, inline);
            writer.RenderEndTag();
        }

        /// <summary>
        /// The parameter of the populate-on-demand callback of a node, one line a value as OnNodeExecute reads them:
        /// path, text, item id, value, index, target window, URL, check state, command text.
        /// </summary>
        private static string PopulateParameter(TreeNode node)
        {
            // Each value is escaped so that carriage returns and line feeds inside it cannot break
            // the one-value-per-line layout; ReadParameter reverses this with an escaper for the
            // same two characters.
            CharEscaper escaper = new CharEscaper(new char[] { '\r', '\n' });
            string[] lines = new string[]
            {
                node.Path, ((IEditableNavigation)node).Text3, node.ItemID, node.Value,
                node.Index.ToString(CultureInfo.InvariantCulture), node.TargetWindow, node.NavigateUrl,
                ((int)node.CheckState).ToString(CultureInfo.InvariantCulture), string.Empty
            };
            for (int i = 0; i < lines.Length; i++)
                lines[i] = escaper.Encode(lines[i] ?? string.Empty);
            // Nine lines joined with CRLF; a null value becomes an empty line, and the last line
            // is always empty.
            return string.Join("\r\n", lines);
        }

        /// <summary>The child nodes the tree's ItemPopulate handler gave a node populated on demand, written into the
        /// callback's output before the script that reports it (TreeView.js puts them into the page).</summary>
        private void RenderPopulated(HtmlTextWriter writer, TreeNode node)
        {
            // Renders only when the handler added children, one level below the node, and never
            // horizontally.
            if (node.HasSubItems() && node.SubItems2.Count > 0)
                RenderGroup(writer, (BaseNavigator)HostControl, node.Group2, node.Level + 1, false);
        }

        /// <summary>An item posts back when it, a group above it or the control says RaisesServerEvent.</summary>
        private static bool RaisesServerEvent(BaseNavigator navigator, NavigationItem item)
        {
            // Walks up from the item: the first item with its own setting decides; otherwise the
            // setting of the parent's subgroup decides; above the top item the control's setting
            // is used. Example: an item left Null whose parent's group says True posts back.
            for (NavigationItem current = item; current != null; current = current.ParentNavigationItem)
            {
                if (current.RaisesServerEvent != NullableBool.Null)
                    return current.RaisesServerEvent == NullableBool.True;
                NavigationItem parent = current.ParentNavigationItem;
                if (parent != null && parent.HasSubItems() && parent.Group2.RaisesServerEvent != NullableBool.Null)
                    return parent.Group2.RaisesServerEvent == NullableBool.True;
            }
            return navigator.RaisesServerEvent;
        }

        /// <summary>The look item whose styles an item without styles of its own shows: its LookID, else its group's
        /// DefaultItemLookID, else the top-level look (top items) or the default look.</summary>
        private static NavigationItem ResolveLook(BaseNavigator navigator, NavigationItem item, int level)
        {
            // "Auto" and an empty LookID both mean unset, and then the parent group's
            // DefaultItemLookID applies.
            string id = item.LookID;
            if ((!StringHelpers.IsNonEmpty(id) || id == "Auto") && item.ParentNavigationItem != null && item.ParentNavigationItem.HasSubItems())
                id = item.ParentNavigationItem.Group2.DefaultItemLookID;
            if (!StringHelpers.IsNonEmpty(id) || id == "Auto")
                id = null;
            // the control's own looks first, then those of its built-in skin (ControlSkinID)
            BaseNavigator skin = StringHelpers.IsNonEmpty(navigator.ControlSkinID) ? SkinCatalog.GetSkins(navigator)[navigator.ControlSkinID] : null;
            // The control's looks are searched before its skin's, and the first look found that is
            // not the item itself is returned.
            foreach (BaseNavigator source in new BaseNavigator[] { navigator, skin })
            {
                if (source == null)
                    continue;
                LookItemCollection looks = ((INavigationBuilder)source).Looks;
                NavigationItem look = id != null ? looks.GetItemByID(id) : null;
                if (look == null && level == 0)
                {
                    look = looks.GetItemByID("_TopLevelItem");
                    // A top-level look whose normal style yields no class is skipped, so top items
                    // fall back to "_Default".
                    if (look != null && !HasStyle(look.NormalStyle))
                        look = null; // a skin without a top-level look styles its top items with the default look
                }
                if (look == null)
                    look = looks.GetItemByID("_Default");
                // Looks are items themselves, so this stops a look from resolving to itself.
                if (look != null && look != item)
                    return look;
            }
            return null;
        }

        /// <summary>The look item of the given id: the control's own, else its built-in skin's.</summary>
        private static NavigationItem FindLook(BaseNavigator navigator, string id)
        {
            // The skin is consulted only when the control has no look with this id and a skin id
            // is set.
            NavigationItem look = ((INavigationBuilder)navigator).Looks.GetItemByID(id);
            if (look == null && StringHelpers.IsNonEmpty(navigator.ControlSkinID))
            {
                BaseNavigator skin = SkinCatalog.GetSkins(navigator)[navigator.ControlSkinID];
                if (skin != null)
                    look = ((INavigationBuilder)skin).Looks.GetItemByID(id);
            }
            return look;
        }

        private static ElementStyle Effective(ElementStyle own, ElementStyle look)
        {
            // The item's own style wins when it yields a class; with no look the own style is
            // returned even when empty.
            return HasStyle(own) || look == null ? own : look;
        }

        private static bool HasStyle(ElementStyle style)
        {
            // A style counts only if it yields a non-empty class name.
            return style != null && StringHelpers.IsNonEmpty(StyleClass(style));
        }

        /// <summary>The CSS class of a style: its own class and the class generated for its inline CSS (see CssStyleRegistry).</summary>
        private static string StyleClass(ElementStyle style)
        {
            if (style == null)
                return null;
            // Returns the generated class when there is one, otherwise the style's CssClass.
            string generated = ((ICaptionedItem)style).Caption;
            return StringHelpers.IsNonEmpty(generated) ? generated : style.CssClass;
        }

        private static void AddStyleAttribute(HtmlTextWriter writer, string name, ElementStyle style)
        {
            // Nothing is written when the style yields no class.
            string css = StyleClass(style);
            if (StringHelpers.IsNonEmpty(css))
                writer.AddAttribute(name, css);
        }

        public void RenderEmpty(HtmlTextWriter writer, bool empty)
        {
            return;
        }

        /// <summary>
        /// Writes in order: custom items, the deferred style blocks (not during callbacks), hidden
        /// images for the deferred styles, then the client script that starts the control.
        /// </summary>
        public void RenderItems(HtmlTextWriter writer)
        {
            BaseNavigator navigator = (BaseNavigator)HostControl;
            Page page = HostControl.Page;
            CustomItemRenderer.PaintControl(HostControl, writer);
            if (!CallbackRenderer.IsRequestCallback)
            {
                if (pendingStyles != null)
                    WriteStyleBlock(pendingStyles, page, writer, navigator);
                // The skin block deferred by ClearItems is written only if content exists at this
                // point.
                if (HasContent())
                {
                    if (pendingSkinStyles != null)
                    {
                        WriteStyleBlock(pendingSkinStyles, page, writer, navigator);
                    }
                }
            }
            if (pendingResources != null)
            {
                foreach (string url in pendingResources)
                    writer.Write("<img src=\"" + System.Web.HttpUtility.HtmlAttributeEncode(url) + "\" style=\"display:none\" alt=\"\" />");
                pendingResources = null;
            }
            // Its result tells the client script renderer whether the client side is ready.
            bool clientReady = PrepareRender(writer);
            NavigatorType type = ControlKindResolver.GetNavigatorType(navigator);
            string script = GetScriptBuffer();
            ClientScripts.RenderControl(this, clientReady, TrialEligible, writer, null, null, type.ToString(), script);
        }

        internal override bool NeedsFullRender()
        {
            return NeedsFullRender(HostControl as BaseNavigator);
        }

        /// <summary>
        /// Returns true as soon as any feature is found that calls for the full rendering: a skin
        /// id not among the known skins of the base type, a context menu, a menu with check or
        /// submenu icons or a target frame or window, or any look or item that needs it.
        /// </summary>
        private static bool NeedsFullRender(BaseNavigator navigator)
        {
            NavigatorType type = ControlKindResolver.GetBaseType(ControlKindResolver.GetNavigatorType(navigator));
            if (!HasSkinId(navigator, SkinCatalog.GetSkinNames(type)))
            {
                return true;
            }
            if (navigator is ContextMenu || navigator is PageContextMenu)
            {
                return true;
            }
            INavigationBuilder builder = navigator;
            if (navigator is Menu)
            {
                Menu menu = (Menu)navigator;
                if (StringHelpers.IsNonEmpty(menu.CheckIconUrl))
                {
                    return true;
                }
                if (StringHelpers.IsNonEmpty(menu.SubMenuIconUrl))
                {
                    return true;
                }
                if (StringHelpers.IsNonEmpty(menu.TargetFrame))
                {
                    return true;
                }
                if (StringHelpers.IsNonEmpty(menu.TargetWindow))
                {
                    return true;
                }
            }
            foreach (NavigationItem look in builder.Looks)
            {
                if (NeedsFullRender(look))
                {
                    return true;
                }
            }
            return NeedsFullRender(builder.RootGroup);
        }

        /// <summary>
        /// A group whose IsEmpty is false needs the full rendering; otherwise each of its items is
        /// checked.
        /// </summary>
        private static bool NeedsFullRender(NavigationItemGroup group)
        {
            INavigationNode node = group;
            if (!node.IsEmpty)
            {
                return true;
            }
            foreach (NavigationItem item in node.Items4)
            {
                if (NeedsFullRender(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An item needs the full rendering when it is at Level 3 or deeper, its text contains
        /// '&lt;', it shows a custom item, its subgroup needs it, its own IsEmpty is false, or it
        /// is a node populated on demand.
        /// </summary>
        private static bool NeedsFullRender(NavigationItem item)
        {
            if (item.Level >= 3)
            {
                return true;
            }
            string text = ((IEditableNavigation)item).Text3;
            if (text != null
                && text.IndexOf("<") >= 0)
            {
                return true;
            }
            if (StringHelpers.IsNonEmpty(item.CustomItemID))
            {
                return true;
            }
            IEditableNavigation editable = item;
            if (editable.HasItems)
            {
                if (NeedsFullRender(editable.Group))
                {
                    return true;
                }
            }
            if (!editable.IsEmpty)
            {
                return true;
            }
            if (item is TreeNode)
            {
                TreeNode treeNode = (TreeNode)item;
                if (treeNode.PopulateOnDemand)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Restores posted client state: a tab strip's item selections and the selected item id, a
        /// tree's node states, selection, context value and scroll position, and for any other
        /// navigator the selection state in the entry itself.
        /// </summary>
        protected override void ApplyPostback(StateEntry entry)
        {
            BaseNavigator navigator = (BaseNavigator)HostControl;
            if (navigator is TabStrip)
            {
                if (entry.Children.Length > 0)
                    ApplyState(((INavigationBuilder)navigator).Items3, entry.Children[0], true);
                string itemId = entry.Value;
                NavigationItem selected = navigator.FindItem(itemId);
                if (selected != null)
                {
                    selected.Selected = true;
                }
            }
            else if (navigator is TreeView)
            {
                TreeView tree = (TreeView)navigator;
                StateEntry groupState = null, scrollState = null;
                StateEntry nodeStates = null;
                string contextValue = null;
                // Unknown child names are ignored; when a name repeats, the last entry wins.
                foreach (StateEntry eachInfo in entry.Children)
                {
                    switch (eachInfo.Name)
                    {
                        case "s":
                            groupState = eachInfo;
                            break;
                        case "c":
                            nodeStates = eachInfo;
                            break;
                        case "ctx":
                            contextValue = eachInfo.Value;
                            break;
                        case "scl":
                            scrollState = eachInfo;
                            break;
                    }
                }
                if (nodeStates != null)
                {
                    foreach (StateEntry nodeGroup in nodeStates.Children)
                    {
                        string nodeKey = null;
                        string nodeState = null;
                        string itemPath = null;

                        foreach (StateEntry eachNodeInfo in nodeGroup.Children)
                        {
                            switch (eachNodeInfo.Name)
                            {
                                case "s":
                                    nodeKey = eachNodeInfo.Value;
                                    break;
                                case "d":
                                    nodeState = eachNodeInfo.Value;
                                    break;
                                case "a":
                                    itemPath = eachNodeInfo.Value;
                                    break;
                            }
                        }

                        if (nodeState != null)
                        {
                            // The populate marker records a node filled on demand and passes its
                            // key and path on; any other state value is applied as flags, with the
                            // "a" value parsed as an index (-1 when absent); a node entry without
                            // a "d" value sets a field instead.
                            if (nodeState == "<EO_POPULATE>")
                            {
                                ((ITreeBuilder)tree).SetTitle(nodeKey, itemPath);
                            }
                            else
                            {
                                int index = -1;
                                if (StringHelpers.IsNonEmpty(itemPath))
                                    index = int.Parse(itemPath, CultureInfo.InvariantCulture);
                                ((ITreeBuilder)tree).SetFlags(nodeKey, nodeState, false, index);
                            }
                        }
                        else
                        {
                            ((ITreeBuilder)tree).SetField(nodeKey, itemPath);
                        }
                    }
                }
                // Runs after the node states are applied; a null selection state only resets the
                // items.
                ApplyState(((INavigationBuilder)navigator).Items3, groupState, true);
                NavigationItemCollection nodes = ((INavigationBuilder)navigator).Items3;
                // Commits every node of the tree once all posted changes have been applied.
                foreach (NavigationItem node in nodes)
                {
                    CommitTree(node);
                }
                if (contextValue != null)
                {
                    ((ITreeBuilder)tree).SetUrl(contextValue);
                }
                if (scrollState != null)
                {
                    // The scroll value is "left|top" as numbers truncated to int: "12.7|30" gives
                    // 12 and 30.
                    string[] splitter = scrollState.Value.Split('|');
                    float scrollLeft = float.Parse(splitter[0], CultureInfo.InvariantCulture);
                    float scrollTop = float.Parse(splitter[1], CultureInfo.InvariantCulture);
                    ((ITreeBuilder)tree).SetSpacing((int)scrollLeft, (int)scrollTop);
                }
            }
            else
            {
                ApplyState(((INavigationBuilder)navigator).Items3, entry, true);
            }
        }

        /// <summary>
        /// Resets an item and, depth first, every item below it.
        /// </summary>
        private static void ResetTree(IEditableNavigation item)
        {
            item.Reset();
            if (item.HasItems)
            {
                IEnumerator children = item.Items.GetEnumerator();
                while (children.MoveNext())
                {
                    IEditableNavigation child = (IEditableNavigation)children.Current;
                    ResetTree(child);
                }
            }
        }

        /// <summary>
        /// Commits an item and, depth first, every item below it.
        /// </summary>
        private static void CommitTree(IEditableNavigation item)
        {
            item.Commit();
            if (item.HasItems)
            {
                IEnumerator children = item.Items.GetEnumerator();
                while (children.MoveNext())
                {
                    IEditableNavigation child = (IEditableNavigation)children.Current;
                    CommitTree(child);
                }
            }
        }

        /// <summary>
        /// Resets every item of this level, then applies the comma-separated entries of the state
        /// value, each made of a leading item index and a remainder passed to Select: "1x,3y" calls
        /// Select("x") on item 1 and Select("y") on item 3. Child entries are named by item index
        /// and recurse into that item's group.
        /// </summary>
        private static void ApplyState(NavigationItemCollection items, StateEntry state, bool recurse)
        {
            IEnumerator enumerator = items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IEditableNavigation item = (IEditableNavigation)enumerator.Current;
                ResetTree(item);
            }
            if (state != null)
            {
                string[] parts = state.Value.Split(new char[] { ',' });
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i] = parts[i].Trim();
                    // Entries that are empty after trimming are skipped.
                    if (parts[i] != string.Empty)
                    {
                        int j;
                        string part = parts[i];
                        for (j = 0; char.IsDigit(part[j]); j++) ;
                        int index = int.Parse(part.Substring(0, j), CultureInfo.InvariantCulture);
                        // Indexes outside the collection are ignored.
                        if (index >= 0 && index < items.Count)
                        {
                            IEditableNavigation target = (IEditableNavigation)((IList)items)[index];
                            target.Select(part.Substring(j));
                        }
                    }
                }
            }
            if (recurse && state != null)
            {
                for (int i = 0; i < state.Children.Length; i++)
                {
                    StateEntry childState = state.Children[i];
                    int index = int.Parse(childState.Name, CultureInfo.InvariantCulture);
                    if (index >= 0 && index < items.Count)
                    {
                        NavigationItem target = (NavigationItem)((IList)items)[index];
                        // Recursion only enters items that have a subgroup; other child entries
                        // are ignored.
                        if (((IEditableNavigation)target).HasItems)
                        {
                            ApplyState(((INavigationNode)((IEditableNavigation)target).Group).Items4, childState, recurse);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the callback control on the first call only and returns its client id on every
        /// call; it is added to the host's controls with caching off, and on asynchronous pages the
        /// node script is written when the callback completes.
        /// </summary>
        public string GetTemplateText()
        {
            if (callbackClientId == null)
            {
                ActionCallback callbackControl = new ActionCallback();
                HostControl.Controls.Add(callbackControl);
                callbackControl.EnableCache = false;
                callbackControl.Execute += new CallbackEventHandler(OnNodeExecute);
                if (HostControl.Page.IsAsync)
                {
                    callbackControl.Completed = FlushNodeScript;
                }
                callbackClientId = callbackControl.ClientID;
            }
            return callbackClientId;
        }

        /// <summary>
        /// Returns null when no lines remain; otherwise decodes the escaped line.
        /// </summary>
        private string ReadParameter(StringReader reader)
        {
            string line = reader.ReadLine();
            if (line == null)
            {
                return null;
            }
            CharEscaper escaper = new CharEscaper(new char[]
            {
                '\r',
                '\n'
            });
            line = escaper.Decode(line);
            return line;
        }

        /// <summary>
        /// Reads nine values in the order PopulateParameter writes them, has the host build the
        /// node, and then writes the node's children and client script to the callback output.
        /// </summary>
        private void OnNodeExecute(object sender, CallbackEventArgs e)
        {
            string parameter = e.Parameter;
            StringReader stringReader = new StringReader(parameter);
            string eligibleControlClientID = this.ReadParameter(stringReader);
            string relatedTableName = this.ReadParameter(stringReader);
            string relatedKeyValue = this.ReadParameter(stringReader);
            string relatedNodeClientID = this.ReadParameter(stringReader);
            // The numeric lines are parsed with the invariant culture; a non-numeric value throws.
            int relatedChildIndex = int.Parse(this.ReadParameter(stringReader), CultureInfo.InvariantCulture);
            string parentNodeClientID = this.ReadParameter(stringReader);
            string displayPathHolder = this.ReadParameter(stringReader);
            int bindingPathIndex = int.Parse(this.ReadParameter(stringReader), CultureInfo.InvariantCulture);
            string stateString = this.ReadParameter(stringReader);
            // A blank state line is treated as no state.
            if (stateString != null)
            {
                stateString = stateString.Trim();
                if (stateString == string.Empty)
                {
                    stateString = null;
                }
            }
            ITreeBuilder treeBuilder = (ITreeBuilder)HostControl;
            TreeNode treeNode = treeBuilder.CreateTreeNode(eligibleControlClientID,
                relatedTableName, relatedKeyValue,
                relatedNodeClientID, relatedChildIndex,
                parentNodeClientID, displayPathHolder, stateString, bindingPathIndex);
            this.pendingNodeScript = new TreeNodeScript(treeNode, e.Writer);
            this.pendingNodeScript.Renderer = this;
            // On a synchronous page the script is written during the callback; on an asynchronous
            // page it waits for Completed.
            if (!HostControl.Page.IsAsync)
            {
                this.FlushNodeScript();
            }
        }

        private void FlushNodeScript()
        {
            // A second call finds the field null and writes nothing.
            if (this.pendingNodeScript != null)
            {
                this.pendingNodeScript.WriteScript();
                this.pendingNodeScript = null;
            }
        }

        /// <summary>
        /// A style block: Id is its registration key, Css the style sheet text, and Urls the images
        /// the sheet refers to.
        /// </summary>
        private class CssBlock2
        {
            public string Id;
            public string Css;
            public string[] Urls;
            public CssBlock2(string id)
            {
                this.Id = id;
            }
        }

        /// <summary>
        /// Holds a populated node and the callback writer until the script can be written, with
        /// Renderer set so the node's children can be rendered first.
        /// </summary>
        private class TreeNodeScript
        {
            private TreeNode node;
            private HtmlTextWriter writer;
            internal NavigationRenderer Renderer;
            public TreeNodeScript(TreeNode node, HtmlTextWriter writer)
            {
                this.node = node;
                this.writer = writer;
            }
            public void WriteScript()
            {
                if (this.Renderer != null)
                    this.Renderer.RenderPopulated(this.writer, this.node);
                // The children's markup is written before this script, so it is already in the
                // output when the script reports the node with its serialized data.
                this.writer.Write(string.Format("{0}/*__EOEVAL*/{1}({2});{3}", new object[]
                {
                    "\r\n<script type=\"text/javascript\">\r\n//<![CDATA[\r\n",
                    ClientScripts.GetFunctionName("_fx_TreeView_NodePopulated"),
                    ClientScripts.Emitter.SerializeObject(this.node),
                    "\r\n//]]>\r\n</script>"
                }));
            }
        }
    }

}
