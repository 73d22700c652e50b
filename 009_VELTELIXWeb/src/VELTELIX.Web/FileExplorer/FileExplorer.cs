/*
 * Builds a file-browser server control from a layout template, whose inner controls are found by
 * ID: a folder tree, a file grid, an uploader, toolbars, a path label and a preview placeholder.
 * CreateChildControls instantiates the template and wires the inner controls' events. OnPreRender
 * then runs _EnsureInit once to add the root tree nodes and bind the grid to the main root. Later
 * client callbacks, grid commands, tree population and uploads turn client path references into
 * disk paths through PathMappings, check them against the root folders and the permissions, change
 * the file system and raise the matching events. Options live in a paired state bag keyed by
 * ControlOptionKey, and RegisterClientState copies the client-side values into that bag before
 * rendering.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// FileExplorer provides UI that is similar to Windows Open File dialog for the user to browse or upload a file on the server.
    /// </summary>
    [ToolboxData("<{0}:FileExplorer runat=\"server\"></{0}:FileExplorer>")]
    [Description("Renders UI that is similar to Windows Open File dialog for user to browse or upload a file on the server.")]
    [Designer(typeof(FileExplorerDesigner))]
    [ToolboxBitmap(typeof(FileExplorer), "FileExplorer.bmp")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class FileExplorer : VELTELIX.Web.WebControl, INamingContainer, IInitializable, IPairTarget
    {
        // LayoutTemplate

        [TemplateContainer(typeof(FileExplorer))]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        [Description("Gets or sets the template that is used to define the FileExplorer layout.")]
        public virtual ITemplate LayoutTemplate { get { return _layoutTemplate; } set { _layoutTemplate = value; ChildControlsCreated = false; } }
        /// <summary>
        /// Backing field for LayoutTemplate. Its setter clears ChildControlsCreated, so the next
        /// EnsureChildControls instantiates the new template and finds the inner controls again by
        /// ID.
        /// </summary>
        private ITemplate _layoutTemplate;

        // Properties

        private PathMappingCollection _pathMappings;

        /// <summary>
        /// Gets a collection of PathMapping object that contains mapping of external paths to URLs
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Description("Gets a collection of PathMapping object that contains mapping of external paths to URLs")]
        public PathMappingCollection PathMappings
        {
            get
            {
                // Created on first use with this control as its owner. LoadViewState replaces it
                // with a deserialized collection whenever SaveViewState had stored one.
                if (_pathMappings == null) { _pathMappings = new PathMappingCollection(this); }
                return _pathMappings;
            }
        }

        /// <summary>
        /// Gets or sets the name of the client side JavaScript function to be called when an file is selected.
        /// </summary>    
        [Category("\t\tBehavior")]
        [DefaultValue(null)]
        [Description("Gets or sets the name of the client side JavaScript function to be called when an file is selected.")]
        public string ClientSideOnFileSelected
        {
            // String options are read through the static SerializableStateBag helpers on ReadBag()
            // and written through the indexer of WriteBag(), under their ControlOptionKey.
            get { return SerializableStateBag.GetString(ReadBag(), (int)ControlOptionKey.ClientSideOnFileSelectedKey); }
            set { WriteBag()[(int)ControlOptionKey.ClientSideOnFileSelectedKey] = value; }
        }

        /// <summary>
        /// Whether user is allowed to create folder.
        /// </summary>
        [DefaultValue(false)]
        [Description("Whether user is allowed to create folder.")]
        public bool AllowCreateFolder
        {
            // Each Allow* and DemoMode flag is stored as the int 1 or 0 through _GetFlag and
            // _SetFlag. The permission checks in _SetActionFlag read the same keys again.
            get { return _GetFlag(ControlOptionKey.AllowCreateFolderKey); }
            set { _SetFlag(ControlOptionKey.AllowCreateFolderKey, value); }
        }

        /// <summary>
        /// Whether user is allowed to rename folder.
        /// </summary>
        [DefaultValue(false)]
        [Description("Whether user is allowed to rename folder.")]
        public bool AllowRenameFolder
        {
            get { return _GetFlag(ControlOptionKey.AllowRenameFolderKey); }
            set { _SetFlag(ControlOptionKey.AllowRenameFolderKey, value); }
        }

        /// <summary>
        /// Whether user is allowed to delete folder.
        /// </summary>
        [DefaultValue(false)]
        [Description("Whether user is allowed to delete folder.")]
        public bool AllowDeleteFolder
        {
            get { return _GetFlag(ControlOptionKey.AllowDeleteFolderKey); }
            set { _SetFlag(ControlOptionKey.AllowDeleteFolderKey, value); }
        }

        /// <summary>
        /// Whether user is allowed to upload files to the server.
        /// </summary>
        [DefaultValue(false)]
        [Description("Whether user is allowed to upload files to the server.")]
        public bool AllowUpload
        {
            get { return _GetFlag(ControlOptionKey.AllowUploadKey); }
            set { _SetFlag(ControlOptionKey.AllowUploadKey, value); }
        }

        /// <summary>
        /// Whether user is allowed to rename file.
        /// </summary>
        [DefaultValue(false)]
        [Description("Whether user is allowed to rename file.")]
        public bool AllowRenameFile
        {
            get { return _GetFlag(ControlOptionKey.AllowRenameFileKey); }
            set { _SetFlag(ControlOptionKey.AllowRenameFileKey, value); }
        }

        /// <summary>
        /// Whether user is allowed to delete file.
        /// </summary>
        [DefaultValue(false)]
        [Description("Whether user is allowed to delete file.")]
        public bool AllowDeleteFile
        {
            get { return _GetFlag(ControlOptionKey.AllowDeleteFileKey); }
            set { _SetFlag(ControlOptionKey.AllowDeleteFileKey, value); }
        }

        /// <summary>
        /// Any non-zero stored int reads as true. A missing entry falls back to the default 0 and
        /// so reads as false.
        /// </summary>
        private bool _GetFlag(ControlOptionKey flag)
        {
            return SerializableStateBag.GetInt(ReadBag(), (int)flag, 0) != 0;
        }

        private void _SetFlag(ControlOptionKey flag, bool value)
        {
            // Stores 1 or 0 and passes 0 as the default, the same default that _GetFlag uses when
            // it reads the key back.
            WriteBag().SetInt((int)flag, value ? 1 : 0, 0);
        }

        /// <summary>
        /// Gets or sets the ID of the control to accept the selected path.
        /// </summary>
        [Editor(typeof(TargetControlEditor), typeof(UITypeEditor))]
        [DefaultValue(null)]
        [Description("Gets or sets the ID of the control to accept the selected path.")]
        public string TargetControl
        {
            // Holds the server ID given in markup or by the designer. RegisterClientState
            // overwrites it with the ClientID of the Label or TextBox it finds.
            get { return SerializableStateBag.GetString(ReadBag(), (int)ControlOptionKey.TargetControlKey); }
            set { WriteBag()[(int)ControlOptionKey.TargetControlKey] = value; }
        }
        
        /// <summary>
        /// Gets or sets the root folder of the FileExplorer control.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the root folder of the FileExplorer control.")]
        public string RootFolder
        {
            get { return SerializableStateBag.GetString(ReadBag(), (int)ControlOptionKey.RootFolderKey); }
            // Writes only when the value changes and then clears _inited, so the next OnPreRender
            // rebuilds the tree and the grid from the new setting. BrowseOnlyRootFolders,
            // AllowedExtension and the two name filters follow the same rule.
            set { if (RootFolder != value) { WriteBag()[(int)ControlOptionKey.RootFolderKey] = value; _inited = false; } }
        }

        /// <summary>
        /// Gets or sets a list of browse-only root folders separated by '|'.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets a list of browse-only root folders separated by '|'.")]
        public string BrowseOnlyRootFolders
        {
            get { return SerializableStateBag.GetString(ReadBag(), (int)ControlOptionKey.BrowseOnlyRootFoldersKey); }
            set { if (BrowseOnlyRootFolders != value) { WriteBag()[(int)ControlOptionKey.BrowseOnlyRootFoldersKey] = value; _inited = false; } }
        }

        /// <summary>
        /// A '|'-separated list of extensions with their dots, compared without regard to case. For
        /// example ".jpg|.png" becomes ".JPG|.PNG|", and the file "a.png" gives ".PNG|", which is
        /// found in that string, so the file is kept.
        /// </summary>
        [DefaultValue(null)]
        public string AllowedExtension
        {
            get { return SerializableStateBag.GetString(ReadBag(), (int)ControlOptionKey.AllowedExtensionKey); }
            set { if (AllowedExtension != value) { WriteBag()[(int)ControlOptionKey.AllowedExtensionKey] = value; _inited = false; } }
        }
        
        /// <summary>
        /// Gets or sets a regular expression to filter file names.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets a regular expression to filter file names.")]
        public string FileNameFilter
        {
            // Used as a case-insensitive Regex that may match anywhere in the name unless it is
            // anchored. For example "^img" keeps "IMG_01.jpg" and drops "photo.jpg".
            get { return SerializableStateBag.GetString(ReadBag(), (int)ControlOptionKey.FileNameFilterKey); }
            set { if (FileNameFilter != value) { WriteBag()[(int)ControlOptionKey.FileNameFilterKey] = value; _inited = false; } }
        }

        /// <summary>
        /// Gets or sets a regular expression to filter folder names.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets a regular expression to filter folder names.")]
        public string FolderNameFilter
        {
            get { return SerializableStateBag.GetString(ReadBag(), (int)ControlOptionKey.FolderNameFilterKey); }
            set { if (FolderNameFilter != value) { WriteBag()[(int)ControlOptionKey.FolderNameFilterKey] = value; _inited = false; } }
        }

        /// <summary>
        /// Specifies the limit for the size of uploaded file, in kilobytes. This limit can be used to prevent denial of service attacks that are caused, for example, by users uploading large files to the server. The default is not limited.
        /// </summary>
        [DefaultValue(0)]
        [Description("Specifies the limit for the size of uploaded file, in kilobytes. This limit can be used to prevent denial of service attacks that are caused, for example, by users uploading large files to the server. The default is not limited.")]
        public int MaxUploadFileSize
        {
            // Kilobytes, where 0 means no limit. RegisterClientState copies this value to the
            // inner uploader's MaxDataSize.
            get { return SerializableStateBag.GetInt(ReadBag(), (int)ControlOptionKey.MaxUploadFileSizeKey, 0); }
            set { WriteBag().SetInt((int)ControlOptionKey.MaxUploadFileSizeKey, value, 0); }
        }

        /// <summary>
        /// Gets the path of the selected folder.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(0)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets the path of the selected folder.")]
        public string SelectedFolder
        {
            get
            {
                // _selectedFolder is set by the two-argument _InitGetFiles or by
                // IPairTarget.SetPair. Backslashes are swapped for forward slashes here, so
                // "\files\img" is returned as "/files/img".
                if (_selectedFolder != null) { return _selectedFolder.Replace(@"\", "/"); }
                return null;
            }
        }
        
        /// <summary>
        /// Gets the path of the selected file.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(0)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets the path of the selected file.")]
        public string SelectedFile
        {
            get
            {
                if (_selectedFile != null) { return _selectedFile.Replace(@"\", "/"); }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the HTML text to be displayed when no preview is available.
        /// </summary>
        [DefaultValue("Preview Not Available")]
        [Description("Gets or sets the HTML text to be displayed when no preview is available.")]
        public string NoPreviewHtml
        {
            // The default HTML is returned when nothing is stored. RegisterClientState always
            // writes the effective value, so the client receives the default too.
            get { return SerializableStateBag.GetString(ReadBag(), (int)ControlOptionKey.NoPreviewHtmlKey, NoPreviewHtmlDefaultValue); }
            set { WriteBag().SetString((int)ControlOptionKey.NoPreviewHtmlKey, value, NoPreviewHtmlDefaultValue); }
        }
        private const string NoPreviewHtmlDefaultValue = "Preview Not Available";

        /// <summary>
        /// Whether the control is in demo mode.
        /// </summary>
        [DefaultValue(false)]
        [Description("Whether the control is in demo mode.")]
        public bool DemoMode
        {
            // When set, _OnUploaded records each stored upload path in the session, and
            // DeleteUploadedFilesForDemoMode deletes those files later.
            get { return _GetFlag(ControlOptionKey.DemoModeKey); }
            set { _SetFlag(ControlOptionKey.DemoModeKey, value); }
        }

        // Events

        /// <summary>
        /// Raised when a file is uploaded.
        /// </summary>
        public event FileExplorerEventHandler FileUploaded;

        /// <summary>
        /// Raised when a file is renamed.
        /// </summary>
        public event FileExplorerEventHandler FileRenamed;

        /// <summary>
        /// Raised when a file is deleted.
        /// </summary>
        public event FileExplorerEventHandler FileDeleted;

        /// <summary>
        /// Raised when a folder is renamed.
        /// </summary>
        public event FileExplorerEventHandler FolderRenamed;

        /// <summary>
        /// Raised when a folder is created.
        /// </summary>
        public event FileExplorerEventHandler FolderCreated;

        /// <summary>
        /// Raised when a folder is deleted.
        /// </summary>
        public event FileExplorerEventHandler FolderDeleted;

        // State

        private PairedStateNode _state;

        private SerializableStateBag ReadBag()
        {
            // Getters use this bag through the static SerializableStateBag helpers, and setters go
            // through WriteBag's EnsuredState.
            return _state.State;
        }

        private SerializableStateBag WriteBag()
        {
            return _state.EnsuredState;
        }

        /// <summary>
        /// Hands the base class this control's own paired node, which the constructor builds over
        /// the ControlOptionKey range.
        /// </summary>
        protected override PairedStateNode GetPart()
        {
            return _state;
        }

        internal new ICallbackRenderer GetLifecycle()
        {
            // The constructor passes typeof(ICallbackRenderer) to the base class, so the state
            // object is cast to that interface. It supplies the callback script, the rendering and
            // the Subscribe call used below.
            return (ICallbackRenderer)GetState();
        }

        void IInitializable.Apply()
        {
            // Clears ChildControlsCreated so the template is instantiated again on the next
            // EnsureChildControls. The constructor registers this control with
            // ConfigReader.Subscribe.
            this.ChildControlsCreated = false;
        }

        // Implementation

        private string _callbackEventReference;
        /// <summary>
        /// Both fields are set by CreateChildControls from the template's FolderTree and FileGrid
        /// controls. Either one may be null, and every use checks for that.
        /// </summary>
        private TreeView _folderTree;
        private Grid _fileGrid;
        private string _selectedFolder;
        private string _selectedFile;
        /// <summary>
        /// Set only by a failed upload, to "upload_failed". _OnCallback then returns this text
        /// instead of handling the request.
        /// </summary>
        private string _demoResult;

        public FileExplorer()
            : base(HtmlTextWriterTag.Div, typeof(ICallbackRenderer))
        {
            // The node spans ReservedKey (-14) to SlotEleven (11), which covers every
            // ControlOptionKey member, so all of the control's options share this one node.
            _state = new PairedStateNode(base.GetPart(), (int)ControlOptionKey.ReservedKey, (int)ControlOptionKey.SlotEleven);
            ConfigReader.Subscribe(this);
            MarkStateChanged();
        }

        private bool _inited
        {
            // Kept in ViewState as an empty string for true and removed for false, so the flag
            // survives postbacks. Callbacks and grid handlers set it so that OnPreRender does not
            // rebuild the tree and the grid in the middle of their work.
            get { return ViewState["inited"] != null; }
            set { ViewState["inited"] = value ? string.Empty : null; }
        }

        /// <summary>
        /// Always null. It is passed as the application argument of every ConfigReader lookup in
        /// this class.
        /// </summary>
        private string applicationPath { get { return null; } }

        private string _EnsurePath(string path)
        {
            // Null and empty input are returned unchanged. Everything else has its trailing
            // separators trimmed, is passed through PathMappings.GetMappingReference, and then has
            // backslashes turned into forward slashes.
            if (!StringHelpers.IsNonEmpty(path)) { return path; }

            // Strip trailing separators, but keep the one after a drive letter
            int trimAt = -1;
            for (int i = path.Length - 1; i >= 0; i--)
            {
                char c = path[i];
                if (c != '/' && c != '\\') { break; }
                trimAt = i;
            }
            if (trimAt >= 0)
            {
                // Trace for "C:\Files\\": trimAt ends at 8 and path[7] is 's', so the result is
                // "C:\Files". For "C:\", trimAt is 2 and path[1] is ':', so the slash is kept. A
                // lone "/" gives trimAt 0 and becomes an empty string.
                if (trimAt == 0 || path[trimAt - 1] != ':')
                {
                    path = path.Substring(0, trimAt);
                }
            }

            path = PathMappings.GetMappingReference(path);
            path = path.Replace(@"\", "/");
            return path;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            // The callback reference bound to _OnCallback is taken before the template is
            // instantiated. RegisterClientState later passes it to the client in SlotFour.
            _callbackEventReference = GetLifecycle().GetCallbackScript(new CallbackEventHandler(_OnCallback));

            if (LayoutTemplate != null)
            {
                // Inner controls are identified only by the IDs FolderTree, FileGrid,
                // FileUploader, PathLabel, PreviewPanel and Delete (a grid column), plus any
                // ToolBar controls in the template.
                LayoutTemplate.InstantiateIn(this);
            }
            else
            {
                Controls.Add(new LiteralControl("LayoutTemplate is empty."));
            }

            _folderTree = (TreeView)FindInnerControl(this, "FolderTree", typeof(TreeView));
            _fileGrid = (Grid)FindInnerControl(this, "FileGrid", typeof(Grid));

            // The tree and grid fields are set before this check. When HasState() is true, no
            // event handlers are attached to the uploader, the tree or the grid.
            if (HasState()) { return; }

            AJAXUploader uploader = (AJAXUploader)FindInnerControl(this, "FileUploader", typeof(AJAXUploader));
            if (uploader != null)
            {
                uploader.FileUploaded += new EventHandler(_OnUploaded);
                // AutoPostBack makes a finished upload post back, which raises FileUploaded and
                // runs _OnUploaded.
                uploader.AutoPostBack = true;
            }

            if (_folderTree != null)
            {
                _folderTree.ItemPopulate += new NavigationItemEventHandler(_OnPopulateFolderNode);
            }

            if (_fileGrid != null)
            {
                // Callback mode with paging off, so one binding lists the whole folder. Sorting
                // and the grid's internal commands are routed to _OnGridSort and _OnGridEvent.
                _fileGrid.RunningMode = RunningMode.Callback;
                _fileGrid.FullRowMode = true;
                _fileGrid.AllowPaging = false;
                _fileGrid.ColumnSort += new GridColumnEventHandler(_OnGridSort);
                _fileGrid.InternalCommand += new System.Web.UI.WebControls.CommandEventHandler(_OnGridEvent);

                foreach (GridColumn column in _fileGrid.Columns)
                {
                    // Columns are matched by Name and bound to the FileItem properties with the
                    // same names. FileName keeps any DataField already set and starts sorted
                    // ascending, which matches the "FileName", true default of _InitGetFiles.
                    switch (column.Name)
                    {
                        case "Icon":
                            column.DataField = "Icon";
                            break;
                        case "FileName":
                            if (!StringHelpers.IsNonEmpty(column.DataField)) { column.DataField = "FileName"; }
                            column.AllowSort = true;
                            column.SortOrder = SortOrder.Ascending;
                            break;
                        case "FileSize":
                            column.DataField = "FileSize";
                            column.AllowSort = true;
                            break;
                        case "Rename":
                            EditCommandColumn editColumn = column as EditCommandColumn;
                            if (editColumn != null)
                            {
                                // Each edit label is an image tag from LL without an onclick.
                                editColumn.EditText = LL("00101062", null);
                                editColumn.UpdateText = LL("00101063", null);
                                editColumn.CancelText = LL("00101064", null);
                            }
                            break;
                        case "Download":
                            ButtonColumn buttonColumn = column as ButtonColumn;
                            if (buttonColumn != null)
                            {
                                // Rows are bound with the FileItem list, so the command argument
                                // of this column is the row's PathInfo. _OnGridEvent has no case
                                // for "Download" and ignores it.
                                buttonColumn.CommandName = "Download";
                            }
                            break;
                    }
                }
            }
        }

        private void _EnsureInit()
        {
            // Returns early outside a live request or before child controls exist. _inited then
            // stays false, so a later OnPreRender tries again.
            if (HttpContext.Current == null) { return; }
            if (HttpContext.Current.Request == null) { return; }
            if (!ChildControlsCreated) { return; }

            if (_folderTree != null)
            {
                _folderTree.AllowEdit = true;
                _folderTree.Nodes.Clear();
                // Backslash is the tree separator. A node's Path therefore joins the root's ItemID
                // (a full reference path) with each child's folder-name ItemID, and
                // _OnPopulateFolderNode resolves that joined string.
                _folderTree.PathSeparator = '\\';
            }

            _inited = true;

            string rootFolder = RootFolder;
            // When the property is empty, the "rootFolder" setting in the "controls/FileExplorer"
            // section is used instead.
            if (!StringHelpers.IsNonEmpty(rootFolder)) { rootFolder = ConfigReader.GetSetting(applicationPath, "controls/FileExplorer", "rootFolder", true, null); }
            string value = _EnsurePath(rootFolder);

            if (_folderTree != null)
            {
                TreeNode root = new TreeNode();
                // Text is the resolved server path that is shown to the user, and ItemID is the
                // normalized reference path. Only the main root starts selected, and
                // PopulateOnDemand fetches its children through _OnPopulateFolderNode.
                root.Text = PathMappings.ResolveServerPath(value);
                root.ItemID = value;
                root.PopulateOnDemand = true;
                root.Selected = true;
                _folderTree.Nodes.Add(root);

                string browseOnlyRootFolders = BrowseOnlyRootFolders;
                if (!StringHelpers.IsNonEmpty(browseOnlyRootFolders)) { browseOnlyRootFolders = ConfigReader.GetSetting(applicationPath, "controls/FileExplorer", "browseOnlyRootFolders", false, null); }
                if (browseOnlyRootFolders != null)
                {
                    // Each '|'-separated entry becomes an extra top-level node that is not
                    // selected. rootFolder is reused for each entry, while value keeps the main
                    // root for the grid below.
                    string[] folderList = browseOnlyRootFolders.Split('|');
                    for (int i = 0; i < folderList.Length; i++)
                    {
                        string rf = folderList[i];
                        rootFolder = _EnsurePath(rf);

                        root = new TreeNode();
                        root.Text = PathMappings.ResolveServerPath(rootFolder);
                        root.ItemID = rootFolder;
                        root.PopulateOnDemand = true;
                        _folderTree.Nodes.Add(root);
                    }
                }
            }

            // The two-argument overload also sets _selectedFolder, so the first page shows the
            // main root's files and sends that folder to the client.
            if (_fileGrid != null) { _InitGetFiles(_fileGrid, value); }
        }

        protected override object SaveViewState()
        {
            // The path mappings travel as their string form in the second half of the Pair.
            // LoadViewState expects exactly this shape.
            object baseState = base.SaveViewState();
            object state2 = _pathMappings != null ? _pathMappings.ToString() : null;
            return new Pair(baseState, state2);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            // A null second half means the mappings were never touched. The collection built from
            // markup is then left as it is.
            if (state.Second != null)
            {
                _pathMappings = PathMappingCollection.Deserialize(this, (string)state.Second);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Builds the template during Init, ahead of view state and postback handling, so the
            // uploader, tree and grid handlers are attached by the time their events fire.
            EnsureChildControls();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Runs on the first request and after a root, extension or filter property changes.
            // Postbacks keep _inited through ViewState, and callbacks set it, so neither rebuilds
            // the tree.
            if (!_inited)
            {
                _EnsureInit();
            }
            base.OnPreRender(e);
        }

        // Render

        protected internal override string GetFallbackContent()
        {
            // Renders a preview copy instead of this instance: the renderer is registered, style
            // and ID are copied, and design mode is updated on the copy. Its children are built
            // and its begin tag, children and end tag are written into a string.
            DesignerServices.PropertyFilterHost.RegisterRenderer(this, (IStyledRenderer)GetState());
            FileExplorer node = (FileExplorer)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
            CopyStyleAndId(this, node);

            node.UpdateDesignMode();
            node.EnsureChildControls();

            StringBuilder b = new StringBuilder();
            StringWriter stringWriter = new StringWriter(b);
            HtmlTextWriter writer = new HtmlTextWriter(stringWriter);

            node.RenderBeginTag(writer);
            node.RenderChildren(writer);
            node.RenderEndTag(writer);

            writer.Flush();
            stringWriter.Flush();
            return b.ToString();
        }

        /// <summary>Client data for FExplorer.js: the selected folder (posted back as the explorer's client state).</summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // data-eo-folder is an empty string when no folder has been selected yet.
            if (!HasState() || WebControlBase.IsRuntimeActive())
            {
                writer.AddAttribute("data-eo-explorer", "1");
                writer.AddAttribute("data-eo-folder", _selectedFolder ?? string.Empty);
            }
        }

        protected override void RenderBody(HtmlTextWriter writer)
        {
            UpdateDesignMode();
            RenderStyleSheet(writer);

            // The header and body come from the callback renderer under the same condition as the
            // data attributes above. FireUnload runs in every case.
            if (!HasState() || WebControlBase.IsRuntimeActive())
            {
                GetLifecycle().RenderHeader(writer);
                GetLifecycle().Render(writer);
            }
            FireUnload(writer);
        }

        private string LL(string key, string onClick)
        {
            // A null onClick leaves the {1} placeholder empty. For example, LL(key, "f('x');")
            // yields <img border="0" src="..." onclick="f('x');" />, with src from
            // ResolveImagePath(key).
            if (onClick != null) { onClick = string.Format(@" onclick=""{0}""", onClick); }
            return string.Format(@"<img border=""0"" src=""{0}""{1} />", ResolveImagePath(key), onClick);
        }

        protected override void RegisterClientState()
        {
            base.RegisterClientState();
            // The base registration and Subscribe come first. Everything below writes client data
            // into the same bag through WriteBag().
            GetLifecycle().Subscribe();

            // Pass the IDs of the inner controls to the client

            System.Web.UI.Control c = FindInnerControl(this, "PathLabel", typeof(Label));
            // Client IDs are written only for the inner controls that are found. The variable c is
            // reused, so after the grid lookup it holds the grid or null.
            if (c != null) { WriteBag()[(int)ControlOptionKey.PathLabelIdKey] = c.ClientID; }

            c = FindInnerControl(this, "FolderTree", typeof(TreeView));
            if (c != null) { WriteBag()[(int)ControlOptionKey.TreeViewIdKey] = c.ClientID; }

            c = FindInnerControl(this, "FileGrid", typeof(Grid));
            if (c != null) { WriteBag()[(int)ControlOptionKey.GridIdKey] = c.ClientID; }

            Grid g = c as Grid;
            if (g != null)
            {
                GridColumn deleteColumn = g.FindColumn("Delete");
                if (deleteColumn is CheckBoxColumn)
                {
                    if (string.IsNullOrEmpty(deleteColumn.HeaderText))
                    {
                        // Only an empty header on a CheckBoxColumn is replaced. The header becomes
                        // an image whose onclick calls the named client function with this
                        // control's ClientID as a quoted argument.
                        deleteColumn.HeaderText = LL("00101060", string.Format(ClientScripts.GetFunctionName("_fx_eo_FileExplorer_DeleteSelected") + "('{0}');", ClientID));
                    }
                }
            }

            WriteBag()[(int)ControlOptionKey.SlotFour] = _callbackEventReference;
            WriteBag()[(int)ControlOptionKey.SelectedFolderKey] = _selectedFolder;
            WriteBag()[(int)ControlOptionKey.NoPreviewHtmlKey] = NoPreviewHtml; // the client shows it (also the default)

            AJAXUploader uploader = FindInnerControl(this, "FileUploader", typeof(AJAXUploader)) as AJAXUploader;
            if (uploader != null)
            {
                // A MaxUploadFileSize of 0 is passed through unchanged.
                uploader.MaxDataSize = MaxUploadFileSize;

                // Tell the client the uploader's client id
                WriteBag()[(int)ControlOptionKey.UploaderIdKey] = uploader.ClientID;
            }

            // Hook up the descendant ToolBars

            System.Web.UI.Control[] toolbars = ControlSearch.FindControlsOfType(this, typeof(ToolBar));
            // Every descendant ToolBar is scanned. An Upload or CancelUpload item binds the
            // uploader's start or stop button as "<toolbar ClientID>:<command>", so with several
            // toolbars the last one wins. The listed view and folder commands are rendered
            // disabled, and other commands are left untouched.
            foreach (ToolBar toolbar in toolbars)
            {
                foreach (ToolBarItem item in toolbar.Items)
                {
                    string cmd = item.CommandName;
                    switch (cmd)
                    {
                        case "Upload":
                            if (uploader != null)
                            {
                                uploader.StartToolBarButton = toolbar.ClientID + ":Upload";
                            }
                            break;
                        case "CancelUpload":
                            if (uploader != null)
                            {
                                uploader.StopToolBarButton = toolbar.ClientID + ":CancelUpload";
                            }
                            break;
                        case "ZoomIn":
                        case "ZoomOut":
                        case "BestFit":
                        case "ActualSize":
                        case "RenameFolder":
                        case "DeleteFolder":
                        case "Refresh":
                        case "NewFolder":
                        case "ThumbnailView":
                        case "GridView":
                            item.Disabled = true;
                            break;
                    }
                }
            }

            // Tell the client the enabled actions

            FolderPermissions flags = FolderPermissions.None;

            // Each call ORs in one bit when the property or its config setting allows the action.
            // The config names are the same ones _IsAllowed uses to check requests again.
            _SetActionFlag(ref flags, ControlOptionKey.AllowCreateFolderKey, FolderPermissions.AllowCreateFolder2, "allowCreateFolder");
            _SetActionFlag(ref flags, ControlOptionKey.AllowRenameFolderKey, FolderPermissions.AllowRenameFolder2, "allowRenameFolder");
            _SetActionFlag(ref flags, ControlOptionKey.AllowDeleteFolderKey, FolderPermissions.AllowDeleteFolder2, "allowDeleteFolder");
            _SetActionFlag(ref flags, ControlOptionKey.AllowUploadKey, FolderPermissions.AllowUpload2, "allowUpload");
            _SetActionFlag(ref flags, ControlOptionKey.AllowRenameFileKey, FolderPermissions.AllowRename, "allowRename");
            _SetActionFlag(ref flags, ControlOptionKey.AllowDeleteFileKey, FolderPermissions.AllowDelete, "allowDelete");

            // Stored as an int bitmask. For example, upload plus file delete gives 8 | 32 = 40.
            WriteBag()[(int)ControlOptionKey.EnabledActionsKey] = (int)flags;

            // Get preview panel

            System.Web.UI.Control preview = FindInnerControl(this, "PreviewPanel", typeof(PlaceHolder));
            // Adds a scrolling div "<ClientID>_p" around a centred table cell "<ClientID>_t" to
            // the PreviewPanel placeholder.
            if (preview != null)
            {
                string s = string.Format("<div id=\"{0}_p\" style=\"overflow:auto;\"><table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" id=\"{0}_t\" width=\"100%\" height=\"100%\"><tr><td align=\"center\" valign=\"middle\"></td></tr></table></div>", ClientID);
                preview.Controls.Add(new LiteralControl(s));
            }

            // Tell the client the target control's id

            if (StringHelpers.IsNonEmpty(TargetControl))
            {
                // The ID is looked up in this control's naming container. If nothing is found, the
                // property keeps its server ID.
                preview = NamingContainer.FindControl(TargetControl);
                if (preview != null)
                {
                    // Allowed types

                    if (!(preview is Label) && !(preview is TextBox))
                    {
                        // Only a Label or a TextBox may receive the selected path, the same types
                        // that TargetControlEditor offers.
                        throw new Exception("TargetControl must be the ID of a TextBox or Label control.");
                    }

                    TargetControl = preview.ClientID;
                }
            }

            // Pass keyboard navigation on to the inner controls

            if (EnableKeyboardNavigation)
            {
                // Turns on keyboard navigation for the inner tree and grid only. It never turns it
                // off.
                if (_folderTree != null)
                {
                    _folderTree.EnableKeyboardNavigation = true;
                }
                if (_fileGrid != null)
                {
                    _fileGrid.EnableKeyboardNavigation = true;
                }
            }
        }

        private void _SetActionFlag(ref FolderPermissions target, ControlOptionKey par, FolderPermissions flag, string propName)
        {
            // A stored value above 0, meaning the property is true, grants the flag straight away.
            // A stored 0, or a missing value (read as -1), defers to the boolean config setting
            // propName, whose default is "false".
            int defValue = SerializableStateBag.GetInt(ReadBag(), (int)par, -1);
            if (defValue > 0)
            {
                target |= flag;
                return;
            }
            if (ConfigReader.GetBoolSetting(applicationPath, "controls/FileExplorer", propName, false, "false"))
            {
                target |= flag;
            }
        }

        private bool _IsAllowed(ControlOptionKey par, FolderPermissions flag, string propName)
        {
            // Applies the same rule to one flag. Callback, grid and upload handlers use it to
            // check each request on the server, whatever the client was told.
            FolderPermissions f = FolderPermissions.None;
            _SetActionFlag(ref f, par, flag, propName);
            return f != FolderPermissions.None;
        }

        private bool _IsUnderRoot(string path)
        {
            string root = RootFolder;
            // Like _EnsureInit, falls back to the "rootFolder" config setting. Both paths are
            // resolved through the mappings and made absolute with Path.GetFullPath, which
            // collapses "." and ".." segments before PathMapping.MatchLength compares them. Any
            // result of 0 or more counts as inside.
            if (!StringHelpers.IsNonEmpty(root)) { root = ConfigReader.GetSetting(applicationPath, "controls/FileExplorer", "rootFolder", true, null); }
            return PathMapping.MatchLength(Path.GetFullPath(PathMappings.ResolvePath(_EnsurePath(root))), Path.GetFullPath(PathMappings.ResolvePath(path))) >= 0;
        }

        // under the root folder or one of the browse-only root folders
        private bool _IsUnderRootFolders(string path)
        {
            // Reading (tree population and file listing) accepts the browse-only folders. The
            // callback actions and uploads check only _IsUnderRoot, so those folders can be listed
            // but not targeted by them.
            if (_IsUnderRoot(path)) { return true; }
            string browseOnlyRootFolders = BrowseOnlyRootFolders;
            if (!StringHelpers.IsNonEmpty(browseOnlyRootFolders)) { browseOnlyRootFolders = ConfigReader.GetSetting(applicationPath, "controls/FileExplorer", "browseOnlyRootFolders", false, null); }
            if (browseOnlyRootFolders == null) { return false; }
            foreach (string rf in browseOnlyRootFolders.Split('|'))
            {
                if (PathMapping.MatchLength(Path.GetFullPath(PathMappings.ResolvePath(_EnsurePath(rf))), Path.GetFullPath(PathMappings.ResolvePath(path))) >= 0) { return true; }
            }
            return false;
        }

        private System.Web.UI.Control FindInnerControl(System.Web.UI.Control parent, string id, System.Type type)
        {
            // Depth-first, pre-order search that returns the first control with a matching ID and
            // an assignable type. A control with a matching ID but the wrong type is passed over,
            // and its children are still searched.
            foreach (System.Web.UI.Control c in parent.Controls)
            {
                if (c.ID == id)
                {
                    if (type.IsAssignableFrom(c.GetType()))
                    {
                        return c;
                    }
                }
                System.Web.UI.Control c2 = FindInnerControl(c, id, type);
                if (c2 != null) { return c2; }
            }
            return null;
        }

        private void _OnPopulateFolderNode(object sender, NavigationItemEventArgs e)
        {
            // The node's joined Path is resolved to a disk folder. Children are added only when
            // that folder exists and lies under the root or a browse-only root.
            string folderInfo = e.TreeNode.Path;
            string folderPath = PathMappings.ResolvePath(folderInfo);

            Regex regex = null;
            if (StringHelpers.IsNonEmpty(FolderNameFilter))
            {
                // The folder filter is case-insensitive and can match anywhere in the name. For
                // example, "^img" lists "Images" and hides "photos".
                regex = new Regex(FolderNameFilter, RegexOptions.IgnoreCase);
            }
            try
            {
                if (Directory.Exists(folderPath) && _IsUnderRootFolders(folderInfo))
                {
                    string[] fpList = Directory.GetDirectories(folderPath);
                    Array.Sort(fpList, StringComparer.OrdinalIgnoreCase); // by name, as Windows lists them (Mono: as the file system does)
                    for (int i = 0; i < fpList.Length; i++)
                    {
                        string fp = fpList[i];
                        string f = Path.GetFileName(fp);
                        // Folders named "_vti_cnf", in any case, are always hidden, whatever the
                        // filter says.
                        if (string.Compare(f, "_vti_cnf", true) == 0)
                        {
                            continue;
                        }
                        if (regex != null)
                        {
                            Match match = regex.Match(f);
                            if (match == null) { continue; }
                            if (!match.Success) { continue; }
                        }
                        TreeNode node = new TreeNode(f);
                        node.ItemID = f;
                        node.PopulateOnDemand = true;
                        // A child's ItemID is only its folder name. PopulateOnDemand lets each
                        // level load when it is expanded.
                        e.TreeNode.ChildNodes.Add(node);
                    }
                }
            }
            catch { }
        }

        private void _OnCallback(object sender, CallbackEventArgs e)
        {
            // Marks the control initialized so that OnPreRender in this callback request leaves
            // the tree and the grid alone.
            _inited = true;

            // Demo result

            if (StringHelpers.IsNonEmpty(_demoResult))
            {
                // A failed upload earlier in the same request answers the callback with
                // "upload_failed".
                e.Data = _demoResult;
                return;
            }

            string args = e.Parameter;

            if (!StringHelpers.IsNonEmpty(args)) { return; }
            // The parameter is parsed into an entry whose Value is the action name and whose
            // Children hold the arguments, in order.
            StateEntry p = ObjectStateUtil.ParseState(args);

            // Process the client request and return result 

            string action = p.Value;
            // The first argument must lie under the main root. An unknown action or a denied
            // permission leaves e.Data unset.
            if (p.Children.Length > 0 && !_IsUnderRoot(p.Children[0].Value)) { return; }
            switch (action)
            {
                case ("new_folder"):
                    // Arguments are the parent folder reference and the requested name. The reply
                    // is the name actually created, which may have a number appended.
                    if (_IsAllowed(ControlOptionKey.AllowCreateFolderKey, FolderPermissions.AllowCreateFolder2, "allowCreateFolder")) { e.Data = _DoCreateFolder(p.Children[0].Value, p.Children[1].Value, true); }
                    break;
                case ("rename_folder"):
                    // Arguments are the existing folder reference and the new name. The unique
                    // name is chosen in that folder's parent.
                    if (_IsAllowed(ControlOptionKey.AllowRenameFolderKey, FolderPermissions.AllowRenameFolder2, "allowRenameFolder")) { e.Data = _DoCreateFolder(p.Children[0].Value, p.Children[1].Value, false); }
                    break;
                case ("delete_folder"):
                    if (_IsAllowed(ControlOptionKey.AllowDeleteFolderKey, FolderPermissions.AllowDeleteFolder2, "allowDeleteFolder")) { e.Data = _DoDeleteFolder(PathMappings.ResolvePath(p.Children[0].Value)); }
                    break;
                case ("rename_file"):
                    // The first argument is a grid key of the form "reference|url", and the second
                    // is the new file name.
                    if (_IsAllowed(ControlOptionKey.AllowRenameFileKey, FolderPermissions.AllowRename, "allowRename")) { e.Data = _DoRenameFile(p.Children[0].Value, p.Children[1].Value); }
                    break;
            }
        }

        private static string _EnsureUnique(string localDir, string folderName, bool isFolder)
        {
            string p = null;
            // Any directory part in the requested name is dropped first. Candidates are tried as
            // "name", then "name 2.ext", "name 3.ext" and so on, until no file (or folder, when
            // isFolder is true) of that name exists.
            folderName = Path.GetFileName(folderName);
            string namePart = Path.GetFileNameWithoutExtension(folderName);
            string extPart = Path.GetExtension(folderName);
            int id = 1;
            while (true)
            {
                // Trace: with report.txt and "report 2.txt" present, id 1 and id 2 exist, so id 3
                // returns "<dir>\report 3.txt". The folder "v1.2" splits into "v1" and ".2",
                // giving "v1 2.2".
                p = id == 1 ? folderName : string.Format("{0} {1}{2}", namePart, id, extPart);
                p = Path.Combine(localDir, p);
                if (isFolder)
                {
                    if (!Directory.Exists(p)) { break; }
                }
                else
                {
                    if (!File.Exists(p)) { break; }
                }
                id++;
            }
            return p;
        }

        /// <summary>
        /// Creates a unique file name in the same directory as the file name specified by <paramref name="fileName"/> by appending a number to it.
        /// </summary>
        /// <param name="fileName">Specify the file name. The file name can be a name of non-existing file.</param>
        /// <returns>Returns file name suffixed with a number so that the file name does not conflict with an existing file.</returns>
        public static string CreateUniqueFileName(string fileName)
        {
            // A bare name has an empty directory part, so existence is checked relative to the
            // process's current directory.
            string dir = Path.GetDirectoryName(fileName);
            string name = Path.GetFileName(fileName);
            return _EnsureUnique(dir, name, false);
        }

        // createOp = true: createFolder, false: renameFolder
        private string _DoCreateFolder(string targetFolder, string folderName, bool createOp)
        {
            // The targetFolder reference is resolved to a disk path. The method returns only the
            // final folder name, or an empty string when the file system call throws.
            string res = targetFolder;
            targetFolder = PathMappings.ResolvePath(targetFolder);

            // Creating makes a subfolder of the target. Renaming picks the new name beside the
            // target, in its parent.
            string baseDir = createOp ? targetFolder : Path.GetDirectoryName(targetFolder);
            string localNewFolderPath = _EnsureUnique(baseDir, folderName, true);

            string newFolderName = Path.GetFileName(localNewFolderPath);

            try
            {
                if (createOp)
                {
                    Directory.CreateDirectory(localNewFolderPath);
                    res = Path.Combine(res, newFolderName);
                    if (FolderCreated != null)
                    {
                        FolderCreated(this, new FileExplorerEventArgs(localNewFolderPath, null));
                    }
                }
                else
                {
                    // When the folder to rename does not exist, a new folder with the unique name
                    // is created and FolderCreated is raised instead of FolderRenamed.
                    if (Directory.Exists(targetFolder))
                    {
                        Directory.Move(targetFolder, localNewFolderPath);
                        if (FolderRenamed != null)
                        {
                            FolderRenamed(this, new FileExplorerEventArgs(targetFolder, localNewFolderPath));
                        }
                    }
                    else
                    {
                        // New folder
                        Directory.CreateDirectory(localNewFolderPath);
                        if (FolderCreated != null)
                        {
                            FolderCreated(this, new FileExplorerEventArgs(localNewFolderPath, null));
                        }
                    }

                    res = Path.GetDirectoryName(res);
                    res = Path.Combine(res, newFolderName);
                }
            }
            catch
            {
                return string.Empty;
            }

            return newFolderName;
        }

        private string _DoRenameFile(string targetFile, string newFileName)
        {
            try
            {
                // The grid key has the form "reference|client url", and only the reference part is
                // resolved. The new name is made unique in the file's own directory.
                string[] split = targetFile.Split('|');
                string target = split[0];
                string localPath = PathMappings.ResolvePath(target);

                string localNewFilePath = null;
                string dir = Path.GetDirectoryName(localPath);
                localNewFilePath = _EnsureUnique(dir, newFileName, false);

                if (File.Exists(localPath))
                {
                    if (Directory.Exists(dir))
                    {
                        File.Move(localPath, localNewFilePath);
                        if (FileRenamed != null)
                        {
                            FileRenamed(this, new FileExplorerEventArgs(localPath, localNewFilePath));
                        }
                        dir = Path.GetDirectoryName(target);
                        localNewFilePath = Path.GetFileName(localNewFilePath);
                        localNewFilePath = Path.Combine(dir, localNewFilePath);
                        // The reply has the same "reference|client url" shape as
                        // FileItem.PathInfo, so the client can update the row key. A missing file
                        // or folder, or any exception, returns an empty string.
                        return localNewFilePath + "|" + PathMappings.ResolveClientPath(localNewFilePath);
                    }
                }
            }
            catch { }
            return string.Empty;
        }

        private string _DoDeleteFolder(string folderPath)
        {
            try
            {
                // Deletes recursively. FolderDeleted is raised even when the folder was already
                // gone, and "Y" means no exception was thrown.
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }
                if (FolderDeleted != null)
                {
                    FolderDeleted(this, new FileExplorerEventArgs(folderPath, null));
                }
                return "Y";
            }
            catch { }
            return string.Empty;
        }

        private void _OnGridSort(object sender, GridColumnEventArgs e)
        {
            _inited = true;

            Grid g = (Grid)sender;
            // An empty grid gives no row to derive the folder from, so the sort is ignored.
            if (g.Items.Count == 0) { return; }
            // The folder comes from the first row's key: the reference part before '|', then its
            // directory. The four-argument overload is used, so _selectedFolder stays unchanged.
            string pathInfo = g.Items[0].Key.ToString().Split('|')[0];
            string dir = Path.GetDirectoryName(pathInfo);
            _InitGetFiles(g, dir, e.Column.Name, e.Column.SortOrder == SortOrder.Ascending);
        }

        private void _OnGridEvent(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            _inited = true;

            Grid g = (Grid)sender;
            CheckBoxColumn chCol = g.FindColumn("Delete") as CheckBoxColumn;

            // The command argument has the "reference|..." form, and its first segment is the
            // folder to list again.
            string v = (string)e.CommandArgument;
            string vDir = v.Split('|')[0];
            string nv = e.CommandName;
            switch (nv)
            {
                case ("update"):
                    _InitGetFiles(g, vDir);
                    return;
                case ("delete_gridview"):
                    // Deleting checked rows needs the Delete column to be a CheckBoxColumn and the
                    // file-delete permission. The grid is listed again in every case.
                    if (chCol != null && _IsAllowed(ControlOptionKey.AllowDeleteFileKey, FolderPermissions.AllowDelete, "allowDelete"))
                    {
                        GridItem[] checkedItems = g.GetCheckedItems(chCol);
                        foreach (GridItem checkedItem in checkedItems)
                        {
                            _DeleteSingleFile(checkedItem);
                        }
                    }
                    _InitGetFiles(g, vDir);
                    return;
                case ("delete_tnview"):
                    // Deletes the single selected row, if any, under the same permission. It is
                    // then listed again.
                    if (g.SelectedItemIndex >= 0 && _IsAllowed(ControlOptionKey.AllowDeleteFileKey, FolderPermissions.AllowDelete, "allowDelete"))
                    {
                        _DeleteSingleFile(g.Items[g.SelectedItemIndex]);
                    }
                    _InitGetFiles(g, vDir);
                    return;
            }
        }

        private void _DeleteSingleFile(GridItem si)
        {
            // Resolves the reference part of the row key. FileDeleted is raised even when the file
            // no longer existed, and failures are swallowed so a batch continues with the next
            // row.
            string s = si.Key.ToString().Split('|')[0];
            s = PathMappings.ResolvePath(s);
            try
            {
                if (File.Exists(s))
                {
                    File.Delete(s);
                }
                if (FileDeleted != null)
                {
                    FileDeleted(this, new FileExplorerEventArgs(s, null));
                }
            }
            catch (DirectoryNotFoundException)
            {
                return;
            }
            catch { }
        }

        private void _InitGetFiles(Grid fileGrid, string currFullDir)
        {
            // Stores the normalized folder for SelectedFolder and the client, then lists it sorted
            // by name, ascending.
            _selectedFolder = _EnsurePath(currFullDir);
            _InitGetFiles(fileGrid, currFullDir, "FileName", true);
        }

        private void _InitGetFiles(Grid fileGrid, string newDir, string sortBy, bool asc)
        {
            fileGrid.Items.Clear();
            // Each row key becomes FileItem.PathInfo, "reference|client url", which the rename,
            // delete and sort handlers split on '|'.
            fileGrid.DataKeyField = "PathInfo";
            ArrayList files = new ArrayList();

            try
            {
                string dir = PathMappings.ResolvePath(newDir);
                string fileTypes = AllowedExtension;
                if (!StringHelpers.IsNonEmpty(fileTypes)) { fileTypes = null; }
                else { fileTypes = fileTypes.ToUpper() + "|"; }
                Regex fileNameFilter = null;
                if (StringHelpers.IsNonEmpty(FileNameFilter))
                {
                    fileNameFilter = new Regex(FileNameFilter, RegexOptions.IgnoreCase);
                }

                // Files are listed only when the folder exists and lies under a root. Otherwise,
                // or on any exception, the grid is bound to an empty list.
                if (Directory.Exists(dir) && _IsUnderRootFolders(newDir))
                {
                    string[] fpList = Directory.GetFiles(dir);
                    for (int i = 0; i < fpList.Length; i++)
                    {
                        string fp = fpList[i];
                        string fileName = Path.GetFileName(fp);
                        if (fileTypes != null)
                        {
                            string ext = Path.GetExtension(fileName).ToUpper() + "|";
                            if (fileTypes.IndexOf(ext) < 0)
                            {
                                continue;
                            }
                        }
                        if (fileNameFilter != null)
                        {
                            Match match = fileNameFilter.Match(fileName);
                            if (match == null) { continue; }
                            if (!match.Success) { continue; }
                        }
                        // The row carries the reference path (newDir plus name). The disk path fp
                        // is used only to read the file's size and extension.
                        string pathInfo = Path.Combine(newDir, fileName);
                        files.Add(new FileItem(this, fp, fileName, pathInfo));
                    }
                    // Sorted in place with the comparer. Any column name other than "FileName"
                    // sorts by byte size.
                    files.Sort(0, files.Count, new FileItem.FileItemComparer(sortBy, asc));
                }
            }
            catch { }

            fileGrid.DataSource = files;
            fileGrid.DataBind();
        }

        private void _OnUploaded(object sender, System.EventArgs e)
        {
            AJAXUploader u = (AJAXUploader)sender;
            try
            {
                string op = _selectedFolder;
                // The upload goes into the folder currently selected, from the grid or from the
                // client pair. It requires that folder to be under the main root and uploads to be
                // allowed.
                if (StringHelpers.IsNonEmpty(op) && _IsUnderRoot(op) && _IsAllowed(ControlOptionKey.AllowUploadKey, FolderPermissions.AllowUpload2, "allowUpload"))
                {
                    op = PathMappings.ResolvePath(op);
                    AJAXPostedFile[] list = u.PostedFiles;
                    for (int i = 0; i < list.Length; i++)
                    {
                        AJAXPostedFile pf = list[i];
                        string fileTypes = AllowedExtension;
                        // The check uses the client's file name. For example, with ".jpg|.gif",
                        // "Photo.JPG" gives ".JPG|", which is found, and "x.png" is skipped.
                        if (StringHelpers.IsNonEmpty(fileTypes) && (fileTypes.ToUpper() + "|").IndexOf(Path.GetExtension(pf.ClientFileName).ToUpper() + "|") < 0) { continue; }
                        string tempFilePath = pf.FinalFileName;
                        // The final file name is preferred, and the temporary one is used when it
                        // is empty. Either one is moved to a unique name in the target folder.
                        if (!StringHelpers.IsNonEmpty(tempFilePath)) { tempFilePath = pf.TempFileName; }
                        string localFilePath = _EnsureUnique(op, pf.ClientFileName, false);
                        File.Move(tempFilePath, localFilePath);
                        if (DemoMode)
                        {
                            if (Page.Session != null)
                            {
                                // The list of demo uploads is kept per session under a fixed key,
                                // which DeleteUploadedFilesForDemoMode reads.
                                ArrayList demoFiles = (ArrayList)Page.Session["eo_fe_demo_files"];
                                if (demoFiles == null)
                                {
                                    demoFiles = new ArrayList();
                                    Page.Session["eo_fe_demo_files"] = demoFiles;
                                }
                                demoFiles.Add(localFilePath);
                            }
                        }
                        if (FileUploaded != null)
                        {
                            FileUploaded(this, new FileExplorerEventArgs(localFilePath, null));
                        }
                    }
                }
            }
            catch
            {
                // Any exception stops the remaining files and is reported to the next callback in
                // this request through _demoResult.
                _demoResult = "upload_failed";
            }
            // Posted files are cleared whether the upload succeeded or not.
            u.ClearPostedFiles();
            // the file list shows the upload (the grid's own callback refresh is not here: WEB_MORE lines of GridRenderer)
            if (_fileGrid != null && StringHelpers.IsNonEmpty(_selectedFolder)) { _InitGetFiles(_fileGrid, _selectedFolder); }
        }

        public static void DeleteUploadedFilesForDemoMode(HttpApplication app)
        {
            // Each path recorded in demo mode for this session is deleted. A failed delete is
            // ignored, and the loop moves on to the next file.
            if (app.Session != null)
            {
                ArrayList demoFiles = (ArrayList)app.Session["eo_fe_demo_files"];
                if (demoFiles != null)
                {
                    foreach (string localFilePath in demoFiles)
                    {
                        try { File.Delete(localFilePath); }
                        catch { }
                    }
                }
            }
        }

        void IPairTarget.SetPair(string selectedFolder, string selectedFile)
        {
            // Only non-empty values overwrite the selection, so an empty value posted by the
            // client keeps the previous folder or file.
            if (StringHelpers.IsNonEmpty(selectedFolder))
            {
                _selectedFolder = selectedFolder;
            }
            if (StringHelpers.IsNonEmpty(selectedFile))
            {
                _selectedFile = selectedFile;
            }
        }

        /// <summary>
        /// Maps virtual path to physical path.
        /// </summary>
        /// <param name="url">The ("~/")relative path. Can be virtual path too.</param>
        /// <returns>Returns the physical path corresponding to the relative or virtual path.</returns>
        public string MapPath(string url)
        {
            // A "~" path goes to Server.MapPath. Otherwise the mapping whose Url has the longest
            // MatchLength is chosen, with the first one kept on ties, and the matched prefix is
            // replaced by that mapping's Path.
            if (!StringHelpers.IsNonEmpty(url)) { return url; }

            if (url.StartsWith("~"))
            {
                return Page.Server.MapPath(url);
            }

            int maxLen = -1;
            int closestPath = -1;
            for (int i = 0; i < PathMappings.Count; i++)
            {
                PathMapping m = PathMappings[i];
                int len = PathMapping.MatchLength(m.Url, url);
                if (len > maxLen)
                {
                    maxLen = len;
                    closestPath = i;
                }
            }
            // When no mapping matches with a length above 0, the URL is mapped by the server as
            // usual.
            if (closestPath >= 0 && maxLen > 0)
            {
                string rootPath = PathMappings[closestPath].Path;
                url = url.Substring(maxLen);
                url = Path.Combine(rootPath, url);
                return url;
            }
            return Page.Server.MapPath(url);
        }

        internal class TargetControlEditor : DropDownListEditor
        {
            /// <summary>
            /// Offers the IDs of every Label and then every TextBox on the owner page, the two
            /// types RegisterClientState accepts.
            /// </summary>
            protected override void PopulateItems(TypeEditContext context, ArrayList items)
            {
                Page page = context.OwnerPage;
                if (page != null)
                {
                    ArrayList controls = new ArrayList();
                    controls.AddRange(ControlSearch.FindControlsOfType(page, typeof(Label)));
                    controls.AddRange(ControlSearch.FindControlsOfType(page, typeof(TextBox)));
                    foreach (System.Web.UI.Control c in controls)
                    {
                        items.Add(c.ID);
                    }
                }
            }
        }

        /// <summary>
        /// One grid row. The Icon, FileName and FileSize properties match the data fields set in
        /// CreateChildControls, and PathInfo matches DataKeyField.
        /// </summary>
        private class FileItem
        {
            private FileExplorer _owner;
            private string _pathInfo;
            private string _fileName;
            private long _size;
            private string _sizeText;
            private string _icon;

            public FileItem(FileExplorer owner, string localPath, string fileName, string pathInfo)
            {
                _owner = owner;
                _fileName = fileName;
                _pathInfo = pathInfo;

                FileInfo info = new FileInfo(localPath);
                _size = info.Length;
                // Whole kilobytes, cut down and never below 1. For example, 0 or 1500 bytes show
                // "1K", and 2048 bytes show "2K".
                int kb = (int)(info.Length / 1024L);
                if (kb == 0) { kb = 1; }
                _sizeText = kb.ToString() + "K";

                string ext = Path.GetExtension(localPath);
                // The icon is chosen by extension through the resource registry and wrapped in an
                // img tag.
                string iconUrl = ResourceRegistry.Instance.RenderIcon(owner, ext);
                _icon = string.Format("<img src=\"{0}\" />", iconUrl);
            }

            public string PathInfo
            {
                // The key is the reference path, a '|', then the client URL resolved from the same
                // reference.
                get { return _pathInfo + "|" + _owner.PathMappings.ResolveClientPath(_pathInfo); }
            }

            public string Url
            {
                get { return _owner.PathMappings.ResolveClientPath(_pathInfo); }
            }

            public string Icon
            {
                get { return _icon; }
            }

            public string FileName
            {
                get { return _fileName; }
            }

            public string FileSize
            {
                get { return _sizeText; }
            }

            public class FileItemComparer : IComparer
            {
                private bool _byName;
                private bool _ascending;

                public FileItemComparer(string sortBy, bool ascending)
                {
                    // Only the column name "FileName" sorts by name. Every other name sorts by the
                    // raw byte size rather than the "K" text.
                    _byName = sortBy == "FileName";
                    _ascending = ascending;
                }

                public int Compare(object x, object y)
                {
                    FileItem a = (FileItem)x;
                    FileItem b = (FileItem)y;
                    if (_ascending)
                    {
                        return CompareItems(a, b);
                    }
                    // Descending order swaps the arguments instead of negating the result.
                    return CompareItems(b, a);
                }

                private int CompareItems(FileItem a, FileItem b)
                {
                    if (a == null && b == null) { return 0; }
                    if (a == null) { return -1; }
                    if (b == null) { return 1; }
                    if (_byName)
                    {
                        return string.Compare(a._fileName, b._fileName, true);
                    }
                    // Math.Sign keeps the result at -1, 0 or 1 even when the long difference would
                    // not fit in an int.
                    return Math.Sign(a._size - b._size);
                }
            }
        }

        /// <summary>
        /// Keys of the paired state node, from ReservedKey (-14) to SlotEleven (11), matching the
        /// range given in the constructor. Values from 0 up include the IDs, the permission mask,
        /// the callback reference and the strings that RegisterClientState writes for the client.
        /// </summary>
        private enum ControlOptionKey
        {
            ReservedKey = -14,
            AllowedExtensionKey = -13,
            FileNameFilterKey = -12,
            FolderNameFilterKey = -11,
            RootFolderKey = -10,
            BrowseOnlyRootFoldersKey = -9,
            MaxUploadFileSizeKey = -8,
            AllowCreateFolderKey = -7,
            AllowRenameFolderKey = -6,
            AllowDeleteFolderKey = -5,
            AllowUploadKey = -4,
            AllowRenameFileKey = -3,
            AllowDeleteFileKey = -2,
            ScriptResourceKey = -1,
            PathLabelIdKey = 0,
            TreeViewIdKey = 1,
            GridIdKey = 2,
            EnabledActionsKey = 3,
            SlotFour = 4,
            UploaderIdKey = 5,
            ClientSideOnFileSelectedKey = 6,
            TargetControlKey = 7,
            NoPreviewHtmlKey = 8,
            DemoModeKey = 9,
            SelectedFolderKey = 10,
            SlotEleven = 11
        }

        /// <summary>
        /// One bit for each Allow* property, packed by _SetActionFlag into EnabledActionsKey and
        /// checked again by _IsAllowed.
        /// </summary>
        [Flags]
        private enum FolderPermissions
        {
            None = 0,
            AllowCreateFolder2 = 1 << 0,
            AllowRenameFolder2 = 1 << 1,
            AllowDeleteFolder2 = 1 << 2,
            AllowUpload2 = 1 << 3,
            AllowRename = 1 << 4,
            AllowDelete = 1 << 5
        }
    }
}
