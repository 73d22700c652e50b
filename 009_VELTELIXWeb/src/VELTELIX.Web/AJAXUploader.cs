/*
 * Renders a multi-file upload control and, on postback, moves each uploaded temporary file into a
 * final folder. Almost every setting is read and written through a state bag that belongs to the
 * nested UploaderSettingsBridge node, and each setting has a slot keyed by the private SettingKey
 * enum. The names of posted files travel through view state as one '|'-joined string. They come
 * back in through IKeyHandler.HandleKey, which also drops the cached PostedFiles array.
 * OnPreRender registers the control for postback data. RaisePostDataChangedEvent then moves the
 * files, fills an optional AJAXPostedFileList and raises FileUploaded. At run time RenderBody
 * wraps the content in a table and stores the upload info for the client.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using App.Internal;

#endregion

namespace VELTELIX.Web{
/// <summary>
/// AJAXUploader is a file-upload component providing a highly customizable interface to
/// upload multiple files via AJAX to web server without transferring the entire page content
/// to server.
///</summary>
///<seealso cref="AJAXUploaderProgressDialog"/>
[ParseChildren(true)]
[PersistChildren(false)]
[Designer(typeof(AJAXUploaderDesigner))]
[TypeConverter(typeof(BorderImagesConverter))]
[DefaultEvent("FileUploaded")]
[ToolboxData("<{0}:AJAXUploader runat=\"server\" Width=\"250px\"></{0}:AJAXUploader>")]
[Description("VELTELIX.Web AJAXUploader is a file-upload component providing a highly customizable interface to upload multiple files via AJAX to web server. ")]
[ToolboxBitmap(typeof(AJAXUploader),"AJAXUploader.bmp")]
[ValidationProperty("PostedFiles")]
public class AJAXUploader : WebControl, INamingContainer, IKeyHandler, IPostBackDataHandler{
    /// <summary>
    /// Each default serves two purposes: it is the [DefaultValue] attribute of its property, and it
    /// is the fallback passed to the state getter and setter. The designer's idea of an unchanged
    /// value therefore matches what the getter returns when nothing is stored. The posted-file
    /// format uses brace placeholders for the name, type and size.
    /// </summary>
    private const string DEFAULT_BROWSE_BUTTON_TEXT = "Browse...",
                         DEFAULT_UPLOAD_BUTTON_TEXT = "Upload",
                         DEFAULT_DELETE_BUTTON_TEXT = "Delete Selected File(s)",
                         DEFAULT_CANCEL_BUTTON_TEXT = "Cancel",
                         DEFAULT_PROGRESS_SKIN ="Windows_XP",
                         DEFAULT_POSTED_FILE_FORMAT = "{posted_file_name} - {posted_file_type} ({posted_file_size} bytes)";
    /// <summary>
    /// Internal rather than private, so other types in the assembly can reach it. Its placeholders
    /// {transferred}, {total} and {percentage} are filled in outside this class.
    /// </summary>
    internal const string DefaultProgressTextFormat = "Uploading...{transferred} bytes of {total} bytes ({percentage}%) done.";

    /// <summary>
    /// The state node created in the constructor. Every property in this class reads its State or
    /// its EnsuredState.
    /// </summary>
    PairedStateNode _Handler;
    /// <summary>
    /// Lazily built caches. Null means PostedFiles rebuilds the array on its next access. HandleKey
    /// and ClearPostedFiles reset both caches to null.
    /// </summary>
    AJAXPostedFile[] _postedFiles=null, _uploadedFiles=null;
    /// <summary>
    /// Backing field for LayoutTemplate. Setting it also forces the child controls to be created
    /// again.
    /// </summary>
    ITemplate _layoutTemp;
    /// <summary>
    /// Only RaisePostDataChangedEvent sets this, as its last step. OnPreRender reads it to decide
    /// whether to drop the saved file list when SavePostedFileList is false.
    /// </summary>
    bool _isRealPostback = false;

    /// <summary>
    /// Getters read the node's current bag and pass it to the static SerializableStateBag readers
    /// along with a fallback value.
    /// </summary>
    SerializableStateBag _ReadState(){
        return _Handler.State;
    }
    /// <summary>
    /// Setters and _GetSubStyle go through EnsuredState, while getters go through State. This is
    /// the only split between reading and writing in the class.
    /// </summary>
    SerializableStateBag _WriteState(){
        return _Handler.EnsuredState;
    }
    /// <summary>
    /// Hands the bridge node to the base class in place of the part the base would otherwise
    /// supply. The base part is instead kept as the bridge's parent.
    /// </summary>
    protected override PairedStateNode GetPart(){
        return _Handler;
    }

    // Names of the files posted so far, kept across postbacks.
    ArrayList _postedFileNames = new ArrayList(),
    // Names of the files uploaded during the current request.
              _uploadedFileNames = new ArrayList();

    /// <summary>
    /// Constructor of class AJAXUploader.
    ///</summary>
    public AJAXUploader():base(HtmlTextWriterTag.Span, typeof(IUploadRenderer)){
        // The bridge gets base.GetPart() as its parent and owns the key range from FirstKey (-16)
        // with a count of ChildControlCount (23). The state is marked changed right after.
        _Handler = new UploaderSettingsBridge(this, base.GetPart());
        MarkStateChanged();
    }

    /// <summary>
    /// The base constructor was given typeof(IUploadRenderer), and GetState() is cast to that
    /// interface here. Rendering, validation and the posted-file lookup all go through UICore.
    /// </summary>
    IUploadRenderer UICore { get { return (IUploadRenderer)GetState(); } }

    /// <summary>
    /// Registers the renderer with the property filter host, then builds a preview copy of this
    /// control through the active render host. The copy receives this control's style and ID, and
    /// the copy's tag string is returned.
    /// </summary>
    protected internal override string GetFallbackContent(){
        DesignerServices.PropertyFilterHost.RegisterRenderer(this, (IStyledRenderer)GetState());
        AJAXUploader ext = (AJAXUploader)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
        CopyStyleAndId(this, ext);
        string s = ext.UICore.GetTagName12();
        return s;
    }

    /// <summary>
    /// Hidden from editors and only delegates. RenderBody calls base.RenderBeginTag directly on its
    /// non-table path.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void RenderBeginTag(HtmlTextWriter writer)
    {
        base.RenderBeginTag(writer);
    }


    /// <summary>
    /// A pixel width below 250 is raised to 250, so Width="180px" renders as 250px. Percent, em and
    /// other unit types are never clamped.
    /// </summary>
    protected override void Render(System.Web.UI.HtmlTextWriter writer)
    {
        Unit w = Width;
        if (w.Type == UnitType.Pixel && w.Value < 250)
        {
            Width = new Unit(250);
        }

        UpdateDesignMode();

        ((IContainerControl)this).RenderChildren2(writer);
    }
    #region File saving
    /// <summary>
    /// Throws when TempFileLocation is null or empty. Both run-time rendering and reading the
    /// posted files call this first, so neither can proceed without a temp folder.
    /// </summary>
    private void _CheckPostedFileCachedLocation()
    {
        if (!StringHelpers.IsNonEmpty(TempFileLocation))
        {
            throw new Exception(String.Format("{0}.TempFileLocation can not be empty. While uploading, VELTELIX.Web AJAXUploader writes the uploaded contents into temporary files in that directory.", this.ID));
        }
    }
    /// <summary>Client data for Uploader.js: the upload handler's URL and the upload key (temp location, size limit).</summary>
    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
        // Calling the base first keeps the standard ID, class and style attributes. The data-eo-*
        // attributes below are added after them.
        base.AddAttributesToRender(writer);
        // The client data is written only at run time, and only when a temp folder is set.
        if (!DesignerServices.PropertyFilterHost.IsAttached(this) && StringHelpers.IsNonEmpty(TempFileLocation))
        {
            // The renderer packs the temp folder and MaxDataSize into one string. RenderBody
            // stores the same value under UploadInfo.
            writer.AddAttribute("data-eo-uploader", UICore.GetFileName(TempFileLocation, MaxDataSize));
            // The handler URL is resolved from the application root, so it stays valid for pages
            // in subfolders.
            writer.AddAttribute("data-eo-handler", ResolveUrl("~/eo_web.ashx?id=4EF2A06E-5171-4166-82A6-242BD1985E8A"));
            // UniqueID is the key under which ASP.NET routes post data back to this control.
            writer.AddAttribute("data-eo-postback", UniqueID);
        }
    }

    /// <summary>
    /// Run-time checks come before any output. If the temp folder or the file list setup is
    /// invalid, an exception is thrown before a partial tag is written.
    /// </summary>
    protected override void RenderBody(System.Web.UI.HtmlTextWriter writer)
    {
        // Captured before rendering and used at the end for UploadInfo, so the value stored
        // matches the folder that was checked above.
        string lastTempFileLocation = TempFileLocation;
        bool runtime = !DesignerServices.PropertyFilterHost.IsAttached(this);
        if (runtime)
        {
            // Called only for its checks; the returned list is ignored. It throws if FinalFileList
            // is set without FinalFileLocation, or if it names no AJAXPostedFileList.
            _GetPostedFileListControl();
            _CheckPostedFileCachedLocation();
            UICore.RenderHeader(writer);
        }
        RenderStyleSheet(writer);
        if (!runtime)
        {
            // At design time the child controls are built and the styles applied here. At run time
            // OnPreRender does that work instead.
            this.EnsureChildControls();
            ((IKeyHandler)this).Refresh2();
        }
        // The inner controls are enabled at run time and disabled on the design surface.
        UICore.SetEnabled(runtime);

        // A table wrapper is used at run time and in design mode. Only other hosts get the plain
        // span tag from the base class.
        bool bInTable = runtime || DesignerServices.PropertyFilterHost.IsDesignMode();
        if (!bInTable)
        {
            base.RenderBeginTag(writer);
        }else{
            // Added by hand because base.RenderBeginTag is skipped on this path. Without this call
            // the table would lose the ID, style and data-eo-* attributes.
            AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
        }

        // The same contents are rendered on both paths. Only the wrapping differs.
        base.RenderContents(writer);
        
        if (!bInTable){
            base.RenderEndTag(writer);
        }else{
            // Three end tags close td, tr and table, in the reverse of the order in which they
            // were opened.
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }
        FireUnload(writer);
        if (runtime)
        {
            // Stored after the markup so that UICore.Render, which runs next, emits the current
            // folder and size limit.
            _WriteState()[(int)SettingKey.UploadInfo] = UICore.GetFileName(lastTempFileLocation, MaxDataSize);
            UICore.Render(writer);
        }
    }
    #endregion
    #region Public properties
        #region Basic
    /// <summary>
    /// Gets or sets the number of file input elements to be displayed in the AJAXUploader.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(1)]
    [Description("Gets or sets the number of file input elements to be displayed in the AJAXUploader.")]
    public int Rows{
        // Values below 1 are clamped, so 0 or -3 are stored as 1. The default is 1.
        get{ return SerializableStateBag.GetInt(_ReadState(), (int)SettingKey.Rows2, 1); }
        set{ if (value<1) value = 1; _WriteState().SetInt((int)SettingKey.Rows2, value, 1); }
    }

    /// <summary>
    /// Gets or sets whether the AJAXUploader maintains a list of posted files after each postback.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Gets or sets whether the AJAXUploader automatically keeps a list of all uploaded files.")]
    public bool SavePostedFileList{
        // Stored as 1 or 0. Any nonzero value counts as true, and the default is 1, so the list is
        // kept unless this is turned off.
        get{return SerializableStateBag.GetInt(_ReadState(), (int)SettingKey.SavePostedFileList2, 1) != 0;}
        set { _WriteState().SetInt((int)SettingKey.SavePostedFileList2, value ? 1 : 0, 1); }
    }

    /// <summary>
    /// Gets or sets the folder that the uploader saves temporary files on web server.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets the folder that the uploader saves temporary files on web server.")]
    public string TempFileLocation{
        // Required at run time. This class passes the value to the renderer unchanged; unlike
        // FinalFileLocation, it does no '~' mapping here.
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.TempFileLocation2);}
        set { _WriteState()[(int)SettingKey.TempFileLocation2] = value;}
    }

    /// <summary>
    /// Gets or sets the folder that the uploader saves uploaded files on web server.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets the folder that the uploader saves uploaded files on web server.")]
    public string FinalFileLocation{
        // A value starting with '~' is mapped through Server.MapPath when files are moved. If it
        // is empty, files stay in the temp folder and no file list is filled.
        get{return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.FinalFileLocation2);}
        set { _WriteState()[(int)SettingKey.FinalFileLocation2] = value;}
    }

    /// <summary>
    /// Gets or sets the ID of the associated AJAXPostedFileList control.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets the ID of the associated AJAXPostedFileList control.")]
    [Editor(typeof(FinalFileListEditor), typeof(UITypeEditor))]
    public string FinalFileList{
        // Holds a control ID. _GetPostedFileListControl resolves it and requires FinalFileLocation
        // to be set as well.
        get{return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.FinalFileList2);}
        set { _WriteState()[(int)SettingKey.FinalFileList2] = value;}
    }


    /// <summary>
    /// Specifies the limit for the size of uploaded file, in kilobytes.  This limit can be used to prevent denial of service attacks that are caused, for example, by users uploading large files to the server.  The default is not limited.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(0)]
    [Description("Specifies the limit for the size of uploaded file, in kilobytes. This limit can be used to prevent denial of service attacks that are caused, for example, by users uploading large files to the server. The default is not limited.")]
    public int MaxDataSize{
        // The default of 0 is stored as the absent value. The limit reaches the client only inside
        // the string built from TempFileLocation.
        get{ return SerializableStateBag.GetInt(_ReadState(), (int)SettingKey.MaxDataSize2, 0); }
        set{ _WriteState().SetInt((int)SettingKey.MaxDataSize2, value, 0); }
    }

    /// <summary>
    /// Gets or sets the name of the JavaScript function that is called by AJAXUploader periodically during the uploading process.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets the name of the JavaScript function that is called by AJAXUploader periodically during the uploading process.")]
    public string ClientSideOnProgress{
        // Like the other ClientSideOn* properties, this only stores a function name as text for
        // the client side. Nothing here checks that the function exists.
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.ClientSideOnProgress2);}
        set { _WriteState()[(int)SettingKey.ClientSideOnProgress2] = value;}
    }

    /// <summary>
    /// Gets or sets the name of the JavaScript function that is called by AJAXUploader when the upload is started.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets the name of the JavaScript function that is called by AJAXUploader when the upload starts.")]
    public string ClientSideOnStart{
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.ClientSideOnStart2);}
        set { _WriteState()[(int)SettingKey.ClientSideOnStart2] = value;}
    }

    /// <summary>
    /// Gets or sets the name of the JavaScript function that is called by AJAXUploader when the upload is canceled or failed.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets the name of the JavaScript function that is called by AJAXUploader when the uploader has been canceled or failed.")]
    public string ClientSideOnCancel{
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.ClientSideOnCancel2);}
        set { _WriteState()[(int)SettingKey.ClientSideOnCancel2] = value;}
    }


    /// <summary>
    /// Gets or sets the name of the JavaScript function that is called by AJAXUploader when the upload finishes.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets the name of the JavaScript function that is called by AJAXUploader when the upload finishes.")]
    public string ClientSideOnDone{
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.ClientSideOnDone2);}
        set { _WriteState()[(int)SettingKey.ClientSideOnDone2] = value;}
    }

    /// <summary>
    /// Gets or sets the name of the JavaScript function that is called when user selects a file.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets the name of the JavaScript function that is called when user selects a file.")]
    public string ClientSideOnFileSelected{
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.ClientSideOnFileSelected2);}
        set { _WriteState()[(int)SettingKey.ClientSideOnFileSelected2] = value;}
    }

    /// <summary>
    /// Gets or sets the name of the JavaScript function that is called by AJAXUploader when the uploaded file list changes.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets the name of the JavaScript function that is called by AJAXUploader when the uploaded file list changes.")]
    public string ClientSideOnChange{
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.ClientSideOnChange2);}
        set { _WriteState()[(int)SettingKey.ClientSideOnChange2] = value;}
    }

    /// <summary>
    /// Gets or sets the command of the StartUploadToolBarButton
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets a string that specifies a toolbar button to start the upload in the form of ToolBarID:ButtonCommandName.")]
    public string StartToolBarButton{
        // RegisterClientState splits the value at ':' and writes the parts back. For example,
        // "ToolBar1:Start" stores ToolBar1's ClientID under StartToolBarControlId and leaves
        // "Start" in this key.
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.StartToolBarButton2);}
        set { _WriteState()[(int)SettingKey.StartToolBarButton2] = value;}
    }

    /// <summary>
    /// Gets or sets the command of the StopUploadToolBarButton
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets a string that specifies a toolbar button to stop the upload in the form of ToolBarID:ButtonCommandName.")]
    public string StopToolBarButton{
        // Parsed the same way as StartToolBarButton, into StopToolBarControlId and the command
        // name.
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.StopToolBarButton2);}
        set { _WriteState()[(int)SettingKey.StopToolBarButton2] = value;}
    }

    /// <summary>
    /// Gets or sets whether AJAXUploader hides the disabled toolbar item.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Gets or sets a boolean indicating whether AJAXUploader automatically hides a disabled toolbar item.")]
    public bool HideDisabledToolBarButton{
        // Only a stored 1 counts as true, and the default is 0.
        get{return SerializableStateBag.GetInt(_ReadState(), (int)SettingKey.HideDisabledToolBarButton2, 0) == 1;}
        set { _WriteState().SetInt((int)SettingKey.HideDisabledToolBarButton2, value ? 1 : 0, 0); }
    }

        #endregion        
        #region Appearance(Style)
    /// <summary>
    /// Gets or sets the style for the textbox of the file input element.
    ///</summary>
    [Category("Appearance")]
    [Description("Gets or sets the style for the textbox of the file input element.")]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Editor(typeof(StyleEditor),typeof(UITypeEditor))]
    public ElementStyle TextBoxStyle{
        // Reading the style creates it on demand in the write state. The setter copies the given
        // style into that instance with Assign instead of replacing it.
        get{return _GetSubStyle(SettingKey.TextBoxStyle2);}
        set{TextBoxStyle.Assign(value);}
    }

    /// <summary>
    /// Gets or sets the style for the browsebutton.
    ///</summary>
    [Category("Appearance")]
    [Description("Gets or sets the style for the browse button.")]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Editor(typeof(StyleEditor),typeof(UITypeEditor))]
    public ElementStyle BrowseButtonStyle{
        get{return _GetSubStyle(SettingKey.BrowseButtonStyle2);}
        set{BrowseButtonStyle.Assign(value);}
    }

    /// <summary>
    /// Gets or sets the style for the upload button.
    ///</summary>
    [Category("Appearance")]
    [Description("Gets or sets the style for the upload button.")]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Editor(typeof(StyleEditor),typeof(UITypeEditor))]
    public ElementStyle UploadButtonStyle{
        get{return _GetSubStyle(SettingKey.UploadButtonStyle2);}
        set{UploadButtonStyle.Assign(value);}
    }

    /// <summary>
    /// Gets or sets the style for the delete button.
    ///</summary>
    [Category("Appearance")]
    [Description("Gets or sets the style properties for the delete button.")]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Editor(typeof(StyleEditor),typeof(UITypeEditor))]
    public ElementStyle DeleteButtonStyle{
        get{return _GetSubStyle(SettingKey.DeleteButtonStyle2);}
        set{DeleteButtonStyle.Assign(value);}
    }

    /// <summary>
    /// Gets or sets the style for cancel button.
    ///</summary>
    [Category("Appearance")]
    [Description("Gets or sets the style for cancel button.")]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Editor(typeof(StyleEditor),typeof(UITypeEditor))]
    public ElementStyle CancelButtonStyle{
        get{return _GetSubStyle(SettingKey.CancelButtonStyle2);}
        set{CancelButtonStyle.Assign(value);}
    }

    /// <summary>
    /// Gets or sets whether to use link button instead of push button for all the buttons.
    ///</summary>
    [Category("Appearance")]
    [Description("Gets or sets whether to use link button instead of push button for all the buttons.")]
    [DefaultValue(typeof(NullableBool),"Null")]
    [DesignMarker]
    public NullableBool UseLinkButton{
        // The three-state value is stored as its StateBits int. The Null bits are the default, so
        // an unset value is not stored.
        get{ return (NullableBool)SerializableStateBag.GetInt(_ReadState(), (int)SettingKey.UseLinkButton2, NullableBool.Null.StateBits); }
        set{ _WriteState().SetInt((int)SettingKey.UseLinkButton2, value.StateBits, NullableBool.Null.StateBits); }
    }

    /// <summary>
    /// Gets or sets the text for the browse button.
    ///</summary>
    [Category("Appearance")]
    [DefaultValue(DEFAULT_BROWSE_BUTTON_TEXT)]
    [Description("Gets or sets the text for the browse button.")]
    public string BrowseButtonText{
        // SetString gets the default too, so a value equal to "Browse..." matches the getter's
        // fallback.
        get{ return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.BrowseButtonText2, DEFAULT_BROWSE_BUTTON_TEXT); }
        set{ _WriteState().SetString((int)SettingKey.BrowseButtonText2, value, DEFAULT_BROWSE_BUTTON_TEXT); }
    }

    /// <summary>
    /// Gets or sets the text of the upload button.
    ///</summary>
    [Category("Appearance")]
    [DefaultValue(DEFAULT_UPLOAD_BUTTON_TEXT)]
    [Description("Gets or sets the text for the upload button.")]
    public string UploadButtonText{
        get{ return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.UploadButtonText2, DEFAULT_UPLOAD_BUTTON_TEXT); }
        set { _WriteState().SetString((int)SettingKey.UploadButtonText2, value, DEFAULT_UPLOAD_BUTTON_TEXT); }
    }

    /// <summary>
    /// Gets or sets the text for the Delete button.
    ///</summary>
    [Category("Appearance")]
    [DefaultValue(DEFAULT_DELETE_BUTTON_TEXT)]
    [Description("Gets or sets the text for the delete button.")]
    public string DeleteButtonText{
        get{ return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.DeleteButtonText2, DEFAULT_DELETE_BUTTON_TEXT); }
        set { _WriteState().SetString((int)SettingKey.DeleteButtonText2, value, DEFAULT_DELETE_BUTTON_TEXT); }
    }

    /// <summary>
    /// Gets or sets the text for the cancel button.
    ///</summary>
    [Category("Appearance")]
    [DefaultValue(DEFAULT_CANCEL_BUTTON_TEXT)]
    [Description("Gets or sets the text for the cancel button.")]
    public string CancelButtonText{
        get{ return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.CancelButtonText2, DEFAULT_CANCEL_BUTTON_TEXT); }
        set { _WriteState().SetString((int)SettingKey.CancelButtonText2, value, DEFAULT_CANCEL_BUTTON_TEXT); }
    }
    
    /// <summary>
    /// Gets or sets the maximum number of files that can be uploaded.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(0)]
    [Description("Gets or sets the maximum number of files that can be uploaded.")]
    public int MaxFileCount{
        // Stored as an int with 0 as the default; this class does not enforce the limit itself.
        get{ return SerializableStateBag.GetInt(_ReadState(), (int)SettingKey.MaxFileCount2, 0); }
        set { _WriteState().SetInt((int)SettingKey.MaxFileCount2, value, 0); }
    }
    /// <summary>
    /// Gets or sets the id of an AJAXUploader ProgressDialog.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Editor(typeof(ProgressDialogIdEditor), typeof(UITypeEditor))]
    [Description("Gets or sets the ID of an VELTELIX.Web AJAXUploaderProgressDialog which is an VELTELIX.Web Dialog and contains a progress bar indicating current status.")]
    public string ProgressDialogID{
        // Holds a control ID. The ProgressDialogIdEditor drop-down offers the IDs of
        // AJAXUploaderProgressDialog controls on the page.
        get{ return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.ProgressDialogId, null); }
        set { _WriteState().SetString((int)SettingKey.ProgressDialogId, value, null); }
    }

    /// <summary>
    /// Gets or sets the format of file names.
    ///</summary>
    [Category("Appearance")]
    [DefaultValue(DEFAULT_POSTED_FILE_FORMAT)]
    [Description("Gets or sets the format to display posted file names. ")]
    public string PostedFileLabelFormat{
        // Placeholders {posted_file_name}, {posted_file_type} and {posted_file_size} are filled in
        // outside this class.
        get{ return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.PostedFileLabelFormat2, DEFAULT_POSTED_FILE_FORMAT); }
        set { _WriteState().SetString((int)SettingKey.PostedFileLabelFormat2, value, DEFAULT_POSTED_FILE_FORMAT); }
    }

    /// <summary>
    /// Gets or sets the name of the skin for the progress bar.
    ///</summary>
    [Category("Appearance")]
    [DefaultValue(DEFAULT_PROGRESS_SKIN)]
    [Editor(typeof(SkinNameEditor), typeof(UITypeEditor))]
    [Description("Gets or sets the name of the skin which will be applied to the ProgressBar in this AJAXUploader.")]
    public string ProgressBarSkin{
        // SkinNameEditor offers "None" followed by the names from ProgressBarSkins.
        get{ return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.ProgressBarSkin2, DEFAULT_PROGRESS_SKIN); }
        set { _WriteState().SetString((int)SettingKey.ProgressBarSkin2, value, DEFAULT_PROGRESS_SKIN); }
    }

    /// <summary>
    /// Gets or sets the progress text format.
    ///</summary>
    [Category("Appearance")]
    [DefaultValue(DefaultProgressTextFormat)]
    [Editor(typeof(TextDialogEditor), typeof(UITypeEditor))]
    [Description("Gets or sets the format to display the text representing progress of current AJAXUploader.\t")]
    public string ProgressTextFormat{
        // Falls back to DefaultProgressTextFormat with its {transferred}, {total} and {percentage}
        // placeholders.
        get{ return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.ProgressTextFormat2, DefaultProgressTextFormat); }
        set { _WriteState().SetString((int)SettingKey.ProgressTextFormat2, value, DefaultProgressTextFormat); }
    }
    /// <summary>
    /// Gets or sets the template that defines the AJAXUploader's layout.
    ///</summary>
    [Category("Appearance")]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [Browsable(false)]
    [TemplateContainer(typeof(AJAXUploader))]
    [Description("Gets or sets the templated control that is used to define AJAXUploader's layout.")]
    public ITemplate LayoutTemplate
    {
        get { return _layoutTemp; }
        set
        {
            _layoutTemp = value;
            // Clearing the flag makes CreateChildControls rebuild the renderer's children with the
            // new template.
            ChildControlsCreated = false;
        }
    }
    #endregion
        #region File access
    /// <summary>
    /// Gets the files that user has uploaded.
    ///</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public AJAXPostedFile[] PostedFiles{
        // Built once per cache lifetime. HandleKey and ClearPostedFiles set the cache back to
        // null, so the next read reflects the new name list.
        get{
            if (_postedFiles == null){
                _postedFiles = _DownloadPostedFiles();
            }
            return _postedFiles;
        }
    }
    /// <summary>
    /// At run time this asks the renderer for files matching the saved names. On the design surface
    /// it returns fixed sample entries.
    /// </summary>
    AJAXPostedFile[] _DownloadPostedFiles(){
        AJAXPostedFile[] files;
        bool runtime = !DesignerServices.PropertyFilterHost.IsAttached(this);

        if (runtime)
        {
            // Throws when TempFileLocation is empty, so reading PostedFiles at run time needs a
            // temp folder.
            _CheckPostedFileCachedLocation();
            string[] fileNames = (string[])_postedFileNames.ToArray(typeof(string));

            // HandleKey appends names oldest first, so reversing hands the renderer the newest
            // first. For example, [a, b, c] becomes [c, b, a].
            Array.Reverse(fileNames);
            
            files = UICore.GetPostedFiles(fileNames);
        }else{
            // Two design-time samples, file_1.dat and file_2.dat, each application/octet-stream
            // and 123 bytes.
            files = new AJAXPostedFile[2];
            for(int i=0;i<files.Length;i++){
                files[i] = new AJAXPostedFile();
                ((IAnimationHost)files[i]).Animate(null,string.Format("file_{0}.dat",i+1),"application/octet-stream",123);
            }
        }

        return files;
    }
    #endregion
        #region Common
    /// <summary>
    /// Gets or sets a boolean to indicate whether this AJAXUploader automatically posts back the page 
    /// after uploading finishes.  The default is false.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Gets or sets a boolean indicating whether AJAXUploader automatically posts back when uploading process is finished. ")]
    public bool AutoPostBack {
        // Stored as 1 or 0, and only 1 reads as true.
        get{return SerializableStateBag.GetInt(_ReadState(), (int)SettingKey.AutoPostBack2, 0) == 1;}
        set { _WriteState().SetInt((int)SettingKey.AutoPostBack2, value ? 1 : 0, 0); }
    }

    /// <summary>
    /// Gets or sets a boolean to indicate whether the file should be uploaded as soon as 
    /// user has selected a file
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Gets or sets a boolean indicating whether AJAXUploader automatically start uploading as soon as user has selected a file.")]
    public bool AutoUpload {
        get{return SerializableStateBag.GetInt(_ReadState(), (int)SettingKey.AutoUpload2, 0) == 1;}
        set { _WriteState().SetInt((int)SettingKey.AutoUpload2, value ? 1 : 0, 0); }
    }

    /// <summary>
    /// Gets or sets the list of allowed file extensions that can be uploaded, different extensions are separated by '|'.
    ///</summary>
    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("Gets or sets a list of allowed file extensions for the AJAXUploader.")]
    public string AllowedExtension {
        // The getter returns null when nothing is stored. The setter stores the normalized form.
        get {return SerializableStateBag.GetString(_ReadState(), (int)SettingKey.AllowedExtension2, null);}
        set {
            string ext = value;
            if (value != null){
                // Normalizing turns "JPG||.png|gif" into tokens "jpg", "", ".png" and "gif". The
                // empty token is dropped and dots are added, giving ".jpg|.png|.gif".
                ext = ext.ToLower();
                string[] tokens = ext.Split('|');
	            ext = string.Empty;
	            for (int i = 0; i < tokens.Length; i++){
	                if (tokens[i] != null && tokens[i] != string.Empty){
	                    if (!tokens[i].StartsWith(".")) tokens[i] = "." + tokens[i];
	                    if (ext != string.Empty) ext+="|";
	                    ext +=tokens[i];
	                }
                }
            }
            // A null value stays null. An empty string normalizes to an empty string and is stored
            // as is.
            _WriteState().SetString((int)SettingKey.AllowedExtension2, ext, null);
        }
    }
    #endregion
    #endregion

    #region PostedFileList Handling
    /// <summary>
    /// Clears saved posted file list.  Posted files during current postback will not be removed from posted file list.
    /// </summary>
    public void ClearPostedFiles(){
        // Clears both name lists and both caches. OnPreRender calls this after a real postback
        // when SavePostedFileList is false, which is after FileUploaded handlers have already seen
        // the files.
        if (_postedFileNames != null) _postedFileNames.Clear();
        if (_uploadedFileNames != null) _uploadedFileNames.Clear();
        if (_postedFiles!=null) _postedFiles = null;
        if (_uploadedFiles != null) _uploadedFiles = null;
    }

    /// <summary>
    /// The event handler for the FileUploaded event.
    ///</summary>
    public event EventHandler FileUploaded;
    /// <summary>
    /// Returns null when FinalFileList is empty. It throws if FinalFileLocation is empty or if the
    /// ID does not resolve to an AJAXPostedFileList.
    /// </summary>
    AJAXPostedFileList _GetPostedFileListControl(){
        string fileList = FinalFileList;
        if (!StringHelpers.IsNonEmpty(fileList)) return null;
        if (!StringHelpers.IsNonEmpty(FinalFileLocation)) throw new Exception("FinalFileList can not be set unless FinalFileLocation is also set.");
        
        var list = (AJAXPostedFileList)ControlSearch.FindControlByIdAndType(this,fileList,typeof(AJAXPostedFileList));
        if (list == null) throw new Exception(String.Format("FinalFileList '{0}' must be the ID of an AJAXPostedFileList control.",fileList));

        return list;
    }
    #endregion
    #region Child controls and styles
    /// <summary>
    /// The flag guard stops repeated calls from resetting the renderer twice. LayoutTemplate clears
    /// the flag to force a rebuild.
    /// </summary>
    protected override void CreateChildControls()
    {
        if (!this.ChildControlsCreated)
        {
            UpdateDesignMode();
            UICore.Reset3();
            this.ChildControlsCreated = true;
        }
    }
    /// <summary>
    /// Goes through the write state, so even a read of a style property stores a style entry for
    /// that key.
    /// </summary>
    ElementStyle _GetSubStyle(SettingKey key){
        return StateNode.GetOrCreateElementStyle(this, _WriteState(), (int)key);
    }
    #endregion
    #region Lifecycle
    /// <summary>
    /// Registering every time ensures the page calls LoadPostData on the next postback. That in
    /// turn leads to RaisePostDataChangedEvent, which moves the files.
    /// </summary>
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        Page.RegisterRequiresPostBack(this);
        OnPrepareRender(false);
        ((IKeyHandler)this).Refresh2();
        UICore.Validate();
        // True only if RaisePostDataChangedEvent ran in this request. A first GET never clears the
        // list.
        if (_isRealPostback)
        {
            if (!SavePostedFileList)
            {
                ClearPostedFiles();
            }
        }
    }
    /// <summary>
    /// Returns false with both outputs null when the value is empty. Exactly one ':' is required,
    /// so "TB1:Start:x" throws. If the naming container has no control with that ID, the raw ID is
    /// kept.
    /// </summary>
    bool _ParseRequestKeyBasedTBCommand(string property,string value,out string buttonFullID,out string cmdname){
        buttonFullID = null;
        cmdname = null;
        if (StringHelpers.IsNonEmpty(value))
        {
            string[] parts = value.Split(':');
            if (parts.Length != 2) throw new Exception(property + " must be in the form of ToolBarID:CommandName.");
            
            buttonFullID = parts[0];
            System.Web.UI.Control ctl = this.NamingContainer.FindControl(buttonFullID);
            if (ctl != null)
            {
                buttonFullID = ctl.ClientID;
            }
            
            cmdname = parts[1];
            return true;
        }
        return false;
    }
    /// <summary>
    /// The base registers client state between the prepare step and the toolbar parsing.
    /// </summary>
    protected override void RegisterClientState()
    {
        OnPrepareRender(true);
        base.RegisterClientState();

        string buttonFullID,cmdname;
        if (_ParseRequestKeyBasedTBCommand("StartToolBarButton",StartToolBarButton,out buttonFullID,out cmdname)) {
            _WriteState()[(int)SettingKey.StartToolBarControlId] = buttonFullID;
            _WriteState()[(int)SettingKey.StartToolBarButton2] = cmdname;
        }
        if (_ParseRequestKeyBasedTBCommand("StopToolBarButton",StopToolBarButton,out buttonFullID,out cmdname)) {
            _WriteState()[(int)SettingKey.StopToolBarControlId] = buttonFullID;
            _WriteState()[(int)SettingKey.StopToolBarButton2] = cmdname;
        }

        // buttonFullID holds the result of the second parse, so this check runs only when
        // StopToolBarButton is set. The comparison reads both properties back after the writes
        // above.
        if (StringHelpers.IsNonEmpty(buttonFullID)){
            if (StartToolBarButton == StopToolBarButton) throw new Exception("StartToolBarButton and StopToolBarButton can not be the same. Consider setting HideDisabledToolBarButton to true if you do not wish to have two buttons visible at the same time.");
        }
    }

    /// <summary>
    /// Left empty, so calls from OnPreRender and RegisterClientState do nothing in this class.
    /// </summary>
    protected override void OnPrepareRender(bool value)
    {
    }

    /// <summary>
    /// Applies all five sub-styles. Only the textbox gets a fallback of "width:100%", so it fills
    /// the control's width unless styled otherwise.
    /// </summary>
    void IKeyHandler.Refresh2(){
        for (int i = 0; i < _styleKeys.Length; i++)
        {
            string defaultStyle = _styleKeys[i] == (int)SettingKey.TextBoxStyle2 ? "width:100%" : null;
            ApplyElementStyle(_Handler.State, _styleKeys[i], defaultStyle);
        }
    }

    /// <summary>
    /// Uses the same five keys as Refresh2, with no fallback styles.
    /// </summary>
    protected override void OnStyleRefresh()
    {
        ApplyStylesAt(_Handler.State, _styleKeys);
    }

    /// <summary>
    /// Reports style settings if any of the five sub-style slots holds a non-empty style.
    /// </summary>
    protected override bool HasStyleSettings()
    {
        return WebControl.HasNonEmptyStyle(_ReadState(), _styleKeys);
    }

    #endregion

    #region Control state method
    /// <summary>
    /// Joins the saved names with '|', so ["a.tmp", "b.tmp"] becomes "a.tmp|b.tmp". An empty list
    /// becomes null, and when both parts are null nothing is saved.
    /// </summary>
    protected override object SaveViewState()
    {
        object r = base.SaveViewState();

        string ns = string.Empty;
        foreach(string s in _postedFileNames){
            if (ns == string.Empty)
                ns = s;
            else ns+= "|" + s;
        }
        if (ns == string.Empty) ns = null;

        if (r == null && ns == null) return null;
        return new Pair(r, ns);
    }

    /// <summary>
    /// Each restored name goes through HandleKey with isUploaded false. Names from earlier requests
    /// therefore never count toward FileUploaded.
    /// </summary>
    protected override void LoadViewState(object savedState)
    {
        Pair p = (Pair)savedState;
        if (p.First != null)
        {
            base.LoadViewState(p.First);
        }
        if (p.Second != null)
        {
            string[] names = ((string)p.Second).Split('|');
            foreach(string name in names){
                ((IKeyHandler)this).HandleKey(name, false);
            }
        }
    }
    /// <summary>
    /// Duplicates are matched case-insensitively, so "A.TXT" is ignored once "a.txt" is listed. A
    /// new name clears both caches and, when uploaded in this request, also goes to the list that
    /// gates FileUploaded.
    /// </summary>
    void IKeyHandler.HandleKey(string fileName, bool isUploaded){
        foreach(string s in _postedFileNames){
            if (string.Compare(s,fileName,true)==0) return;
        }
        _postedFileNames.Add(fileName);
        _postedFiles = null;_uploadedFiles = null;
        if (isUploaded) _uploadedFileNames.Add(fileName);
    }
    #endregion

    #region IPostBackDataHandler Members
    /// <summary>
    /// This runs on every registered postback because LoadPostData always returns true. Files are
    /// moved first, then the list control is filled, then the event is raised.
    /// </summary>
    void IPostBackDataHandler.RaisePostDataChangedEvent(){
        string dest = FinalFileLocation;
        if (StringHelpers.IsNonEmpty(dest)){
            // Maps an app-relative folder to a physical path. Other values are used as given.
            if (dest.StartsWith("~")) 
                dest = HttpContext.Current.Server.MapPath(dest);

            AJAXPostedFile[] files = this.PostedFiles;
            if (files!=null){
                foreach(AJAXPostedFile file in files){
                    // Path.GetFileName drops any directory part of the client's name, so only the
                    // bare name is joined to the destination.
                    string destFile = Path.GetFileName(file.ClientFileName);
                    destFile = Path.Combine(dest,destFile);
                    // On a name clash a counter starting at 2 is added. For example, report.pdf
                    // becomes report_2.pdf, then report_3.pdf, until a free name is found.
                    if (File.Exists(destFile)){
                        string baseName = Path.GetFileNameWithoutExtension(file.ClientFileName);
                        string ext = Path.GetExtension(file.ClientFileName);
                        int i = 2;
                        while(true){
                            destFile = Path.Combine(dest, string.Format("{0}_{1}{2}",baseName, i, ext));
                            if (!File.Exists(destFile)) break;
                            i++;
                        }
                    }
                    // Moves rather than copies, so the temp file is gone afterward. The final path
                    // is recorded on the file object for the list control and the handlers.
                    File.Move(file.TempFileName,destFile);
                    file.finalFileName = destFile;
                }

                // Throws here if FinalFileList is set but invalid, which is after the files have
                // already been moved.
                AJAXPostedFileList fl = _GetPostedFileListControl();
                if (fl != null)
                {      
                    fl.AddFiles(files);
                }
            }
        }

        // Raised only when something was uploaded in this request and PostedFiles is non-empty.
        if (_uploadedFileNames.Count > 0){
            if (FileUploaded != null){                        
                if (PostedFiles.Length != 0){
                    FileUploaded(this,EventArgs.Empty);
                }
            }
        }

        _isRealPostback = true;
    }
    /// <summary>
    /// Always reports changed data, which makes the page call RaisePostDataChangedEvent for this
    /// control on every postback.
    /// </summary>
    public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection){
        return true;
    }
    #endregion

    /// <summary>
    /// These five keys decide the child order the bridge uses. Index i in GetChildren and
    /// CreateChild refers to the i-th key here.
    /// </summary>
    static int[] _styleKeys = new int[]{
        (int)SettingKey.TextBoxStyle2,
        (int)SettingKey.BrowseButtonStyle2,
        (int)SettingKey.UploadButtonStyle2,
        (int)SettingKey.DeleteButtonStyle2,
        (int)SettingKey.CancelButtonStyle2
    };

    /// <summary>
    /// The state node that owns this control's settings range. It adds the style entries and the
    /// posted-file lists whenever its state is read.
    /// </summary>
    private class UploaderSettingsBridge : PairedStateNode
    {
        private AJAXUploader _owner;

        /// <summary>
        /// The range starts at FirstKey (-16) and spans ChildControlCount (23) slots.
        /// </summary>
        public UploaderSettingsBridge(AJAXUploader owner, PairedStateNode parent) : base(parent, (int)SettingKey.FirstKey, (int)SettingKey.ChildControlCount)
        {
            _owner = owner;
        }

        /// <summary>
        /// Reading the state reads _owner.PostedFiles. At run time this needs TempFileLocation set,
        /// and it builds the file cache.
        /// </summary>
        public override SerializableStateBag GetState()
        {
            SerializableStateBag state = base.GetState();
            if (state != null)
            {
                for (int i = 0; i < AJAXUploader._styleKeys.Length; i++)
                {
                    StateNode.ResolveEntry(state, AJAXUploader._styleKeys[i]);
                }

                AJAXPostedFile[] files = _owner.PostedFiles;
                string[] names = new string[files.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    // Only the bare temp file name goes into the state, never its folder.
                    names[i] = Path.GetFileName(files[i].TempFileName);
                }
                state[(int)SettingKey.PostedFileNameList] = names;

                if (_owner._postedFileNames != null)
                {
                    // The saved names are copied into the state in their stored, oldest-first
                    // order.
                    state[(int)SettingKey.PostedFileIdList] = (string[])_owner._postedFileNames.ToArray(typeof(string));
                }
            }
            return state;
        }

        /// <summary>
        /// Always returns five slots. They stay null when there is no state yet, and otherwise hold
        /// whatever each style key holds.
        /// </summary>
        protected override IPartProvider[] GetChildren()
        {
            SerializableStateBag state = State;
            IPartProvider[] children = new IPartProvider[AJAXUploader._styleKeys.Length];
            if (state != null)
            {
                for (int i = 0; i < AJAXUploader._styleKeys.Length; i++)
                {
                    children[i] = (IPartProvider)state[AJAXUploader._styleKeys[i]];
                }
            }
            return children;
        }

        /// <summary>
        /// Creates the style for indexes 0 to 4 through _GetSubStyle. Higher indexes get null.
        /// </summary>
        protected override IPartProvider CreateChild(int index)
        {
            if (index < AJAXUploader._styleKeys.Length)
            {
                return _owner._GetSubStyle((SettingKey)AJAXUploader._styleKeys[index]);
            }
            return null;
        }
    }

    /// <summary>
    /// Limits the FinalFileList picker to AJAXPostedFileList controls.
    /// </summary>
    internal class FinalFileListEditor : ControlIdEditor
    {
        public FinalFileListEditor() : base(new Type[]{typeof(AJAXPostedFileList)})
        {
        }
    }

    /// <summary>
    /// Lists the ID of every AJAXUploaderProgressDialog on the owner page. The list is empty when
    /// there is no page.
    /// </summary>
    internal class ProgressDialogIdEditor : DropDownListEditor
    {
        protected override void PopulateItems(TypeEditContext context, ArrayList items)
        {
            Page page = context.OwnerPage;
            if (page != null)
            {
                System.Web.UI.Control[] dialogs = ControlSearch.FindControlsOfType(page, typeof(AJAXUploaderProgressDialog));
                foreach (System.Web.UI.Control dialog in dialogs)
                {
                    items.Add(dialog.ID);
                }
            }
        }
    }

    internal class SkinNameEditor : DropDownListEditor
    {
        protected override void PopulateItems(TypeEditContext context, ArrayList items)
        {
            // "None" always comes first, ahead of the registered skin names.
            items.Add("None");
            string[] skins = ProgressBarSkins.GetSkinNames();
            items.AddRange(skins);
        }
    }

    /// <summary>
    /// These values are the slots used in the state bag and view state. Renumbering one moves where
    /// its setting is stored.
    /// </summary>
    private enum SettingKey : int
    {
        TextBoxStyle2 = -16,
        /// <summary>
        /// Shares -16 with TextBoxStyle2 and marks where the bridge's key range begins.
        /// </summary>
        FirstKey = -16,
        SavePostedFileList2 = -15,
        FinalFileList2 = -14,
        FinalFileLocation2 = -13,
        UseLinkButton2 = -12,
        ProgressBarSkin2 = -11,
        BrowseButtonStyle2 = -10,
        UploadButtonStyle2 = -9,
        DeleteButtonStyle2 = -8,
        CancelButtonStyle2 = -7,
        BrowseButtonText2 = -6,
        UploadButtonText2 = -5,
        DeleteButtonText2 = -4,
        CancelButtonText2 = -3,
        TempFileLocation2 = -2,
        Rows2 = 0,
        UploadInfo = 1,
        ClientSideOnProgress2 = 2,
        ClientSideOnStart2 = 3,
        ClientSideOnCancel2 = 4,
        ClientSideOnDone2 = 5,
        ProgressTextFormat2 = 6,
        ProgressDialogId = 7,
        AutoPostBack2 = 8,
        PostedFileLabelFormat2 = 9,
        PostedFileNameList = 10,
        PostedFileIdList = 11,
        AllowedExtension2 = 12,
        MaxFileCount2 = 13,
        AutoUpload2 = 14,
        ClientSideOnChange2 = 15,
        StartToolBarControlId = 16,
        StartToolBarButton2 = 17,
        StopToolBarControlId = 18,
        StopToolBarButton2 = 19,
        HideDisabledToolBarButton2 = 20,
        ClientSideOnFileSelected2 = 21,
        MaxDataSize2 = 22,
        /// <summary>
        /// One past the highest key, MaxDataSize2 = 22. It is passed to the bridge as the count of
        /// its range.
        /// </summary>
        ChildControlCount = 23,
    }
}}
