/*
 * Holds the settings for one Editor dialog: its command name, titles, template ID and content and
 * footer templates. It also keeps a link back to the collection that holds it. Setting either
 * template asks the owning collection to reset the editor's child controls. Reading
 * ContainingDialog first asks that collection to make sure the editor's child controls exist, and
 * only then returns the dialog field. The static GetDialogHtml builds the markup for a built-in
 * dialog from its command name: an Add*Dialog helper puts fixed HTML into a throwaway Control,
 * whose children then go through DesignerServices.PropertyFilterHost.ResolveName together with the
 * editor. CreateCopy makes an unattached copy of the settings.
 */
using System.Web.UI;
using System.ComponentModel;
using App.Internal;

namespace VELTELIX.Web {
    /// <summary>
    /// Represents a content of a dialog associated with a command in the Editor control. 
    /// </summary>
    [
    // define basic control properties
    ToolboxItem(false),
    // define UI compatability
    ParseChildren(true) ,
    PersistChildren(false)
    ]
    public class EditorDialogContent : System.Web.UI.Control {
        /// <summary>
        /// The collection's Add, Insert and AddRange set this field, and Remove, RemoveAt and Clear
        /// reset it to null. While it is null the content is detached, so the template setters and
        /// ContainingDialog skip every call to the editor.
        /// </summary>
        internal EditorDialogContentCollection ownerCollection;
        private string _templateID;
        private string _title;
        private string _editTitle;
        private string _commandName;
        private ITemplate _contentTemplate;
        private ITemplate _footerTemplate;
        /// <summary>
        /// ContainingDialog returns this field as it stands, and it may still be null. CreateCopy
        /// does not carry it over to the copy.
        /// </summary>
        internal Dialog dialog;

        /// <summary>
        /// Gets or sets the ID of the template to be used by this dialog.
        /// </summary>
        /// <value>The TemplateID.</value>
        [
        // define misc. control properties
        Description( "Gets or sets the ID of the template to be used by this dialog." ) ,
        DefaultValue( null )
        ]
        public string TemplateID {
            get {
                return _templateID;
            }
            set {
                _templateID = value;
            }
        }

        /// <summary>
        /// Gets or sets the title of the dialog.
        /// </summary>
        [
        // define misc. control properties
        Description( "Gets or sets the title of the dialog." ) ,
        DefaultValue( null )
        ]
        public string Title {
            get {
                return _title;
            }
            set {
                _title = value;
            }
        }

        /// <summary>
        /// Gets or sets the title of the dialog is in edit mode.
        /// </summary>
        [
        // define misc. control properties
        Description( "Gets or sets the title of the dialog is in edit mode." ) ,
        DefaultValue( null )
        ]
        public string EditTitle {
            get {
                return _editTitle;
            }
            set {
                _editTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets the command name of the dialog. 
        /// </summary>
        public string CommandName {
            get {
                return _commandName;
            }
            set {
                _commandName = value;
            }
        }

        /// <summary>
        /// Gets or sets the template to use for the contents of the dialog.
        /// </summary>
        [
        // define misc. control properties
        Browsable( false ) ,
        Description( "The dialog content." ) ,
        PersistenceMode( PersistenceMode.InnerProperty ) ,
        TemplateContainer( typeof( VELTELIX.Web.Editor ) )
        ]
        public ITemplate ContentTemplate {
            get {
                return _contentTemplate;
            }
            set {
                // The reset is requested before the new template is stored. It runs on every
                // assignment, including null or the same template, but only while the content
                // belongs to a collection.
                if( ownerCollection != null )
                    ownerCollection.NotifyDialogsChanged();
                _contentTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the template to use for the footer of the dialog.
        /// </summary>
        [
        // define misc. control properties
        Browsable( false ) ,
        Description( "The dialog footer." ) ,
        PersistenceMode( PersistenceMode.InnerProperty ) ,
        TemplateContainer( typeof( VELTELIX.Web.Editor ) )
        ]
        public ITemplate FooterTemplate {
            get {
                return _footerTemplate;
            }
            set {
                // This follows the same rule as ContentTemplate: notify the owning collection
                // first when attached, then store the template.
                if( ownerCollection != null )
                    ownerCollection.NotifyDialogsChanged();
                _footerTemplate = value;
            }
        }

        /// <summary>
        /// The value is obtained through the owning editor rather than stored as a setting, so it
        /// is hidden from the property grid and from designer serialization.
        /// </summary>
        [
        Browsable( false ) ,
        DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) // do not serialize the property
        ]
        public Dialog ContainingDialog {
            get {
                // RefreshDialogs calls EnsureChildControlsCreated on the owning editor, so merely
                // reading this property can make the editor build its controls. Detached content
                // skips this step and returns the field unchanged.
                if( ownerCollection != null )
                    ownerCollection.RefreshDialogs();
                return dialog;
            }
        }


        /// <summary>
        /// This is marked never-browsable, so it stays public but is hidden from IntelliSense.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        static public string GetDialogHtml( string commandName , Editor ownerEditor ) {
            System.Web.UI.Control control = new System.Web.UI.Control();
            // A command name that matches no case adds nothing to the control, and this includes
            // null. The control then reaches ResolveName with an empty Controls collection instead
            // of throwing.
            switch( commandName ) {
                case "Find":
                    AddFindDialog( control );
                    break;
                case "InsertOrEditImage":
                    AddInsertImageDialog( control );
                    break;
                case "InsertOrEditLink":
                    AddInsertLinkDialog( control );
                    break;
                case "InsertOrEditAnchor":
                    AddInsertAnchorDialog( control );
                    break;
                case "InsertOrEditTable":
                    AddInsertTableDialog( control );
                    break;
                case "Paste":
                    AddPasteDialog( control );
                    break;
            }

            // The control was created at the top of this method, so every command, known or not,
            // takes the ResolveName branch.
            if( control != null ) {
                return DesignerServices.PropertyFilterHost.ResolveName( control.Controls , ownerEditor );
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// Three buttons here, Find Next, Replace and Replace All, pass FindNext, FindReplace and
        /// FindReplaceAll to execDialogCommand. Every built-in dialog in this class names exactly
        /// one button eo_editor_default_button; in this dialog it is Find Next. The two direction
        /// radios share the name eo_editor_find_dir, and Down starts checked.
        /// </summary>
        internal static void AddFindDialog( System.Web.UI.Control control ) {
            string fragment = @"
<div style=""width:400px"">
<table cellspacing=""3"" cellpadding=""1"" border=""0"" style=""float:right;"">
	<tr>
		<td>
			<input type=""button"" name=""eo_editor_default_button"" value=""Find Next"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').execDialogCommand('FindNext', this, event);"" />
		</td>
	</tr>
	<tr>
		<td>
			<input type=""button"" value=""Replace"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').execDialogCommand('FindReplace', this, event);""/>
		</td>
	</tr>
	<tr>
		<td>
			<input type=""button"" value=""Replace All"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').execDialogCommand('FindReplaceAll', this, event);""/>
		</td>
	</tr>
	<tr>
		<td>
			<input type=""button"" value=""Close"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').closeDialog(this, event);"" />
		</td>
	</tr>
</table>
<table cellspacing=""3"" cellpadding=""1"" border=""0"">
	<tr>
		<td width=""90px"" nowrap=""nowrap"">Find what:</td>
		<td>
			<input type=""text"" name=""eo_editor_find_text"" style=""width:200px;"" />
		</td>
	</tr>
	<tr>
		<td>Replace with:</td>
		<td>
			<input type=""text"" name=""eo_editor_replace_with"" style=""width:200px;"" />
		</td>
	</tr>
</table>
<table cellspacing=""3"" cellpadding=""1"" border=""0"">
	<tr>
		<td colspan=""2"" width=""200px"" valign=""top"">
			<input type=""checkbox"" name=""eo_editor_find_match_whole_word"" value=""match_whole_word"" /> Match whole word only <br />
			<input type=""checkbox"" name=""eo_editor_find_match_case"" value=""match_case"" /> Match case
		</td>
        <td>
			<fieldSet style=""width:150px;"">
				<legend>Direction</legend>
				<input type=""radio"" name=""eo_editor_find_dir"" /> Up <br />
				<input type=""radio"" name=""eo_editor_find_dir"" checked /> Down <br />
			</fieldSet>
		</td>
	</tr>
</table>
</div>
";
            // The whole fragment becomes a single LiteralControl child. It is a constant string,
            // so nothing from the request is mixed into it.
            control.Controls.Add( new LiteralControl( fragment ) );
        }

        /// <summary>
        /// The "..." button passes the string 'eo_editor_insertimage_url' to browseFile, and that
        /// string must match the name of the Url input beside it. Renaming either one means
        /// renaming the other.
        /// </summary>
        internal static void AddInsertImageDialog( System.Web.UI.Control control ) {
            string fragment = @"
<table cellspacing=""3"" cellpadding=""1"" border=""0"">
	<tr>
		<td width=""60px"" nowrap=""nowrap"">Url:</td>
		<td colspan=""3"" nowrap=""nowrap"">
			<input type=""text"" name=""eo_editor_insertimage_url"" style=""width:230px;"" /><input type=""button"" style=""width:20px"" value=""..."" onclick=""eo_GetContainer(this, 'Editor').browseFile(this, 'eo_editor_insertimage_url', 'Browse Image', 'images');"" />
		</td>
	</tr>
	<tr>
		<td>Description:</td>
		<td colspan=""3"">
			<input type=""text"" name=""eo_editor_insertimage_desc"" style=""width:250px;"" />
		</td>
	</tr>
	<tr>
		<td>Width:</td>
		<td>
			<input type=""text"" name=""eo_editor_insertimage_width"" style=""width:90px;"" />
		</td>
		<td>Height:</td>
		<td align=""right"">
			<input type=""text"" name=""eo_editor_insertimage_height"" style=""width:90px;"" />
		</td>
	</tr>
	<tr>
		<td align=""right"" colspan=""4"">
			<input type=""button"" name=""eo_editor_default_button"" value=""OK"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').execDialogCommand('InsertOrEditImage', this, event);"" />&nbsp;
			<input type=""button"" value=""Close"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').closeDialog(this, event);"" />
		</td>
	</tr>
</table>
";
            control.Controls.Add( new LiteralControl( fragment ) );
        }

        /// <summary>
        /// The OK button passes 'InsertOrEditLink' to execDialogCommand, the same string as this
        /// dialog's case label in GetDialogHtml. The image, anchor, table and paste dialogs follow
        /// the same pattern.
        /// </summary>
        internal static void AddInsertLinkDialog( System.Web.UI.Control control ) {
            string fragment = @"
<table cellspacing=""3"" cellpadding=""1"" border=""0"">
	<tr>
		<td width=""60px"" nowrap=""nowrap"">Url:</td>
		<td colspan=""3"">
			<input type=""text"" name=""eo_editor_insertlink_url"" style=""width:250px;"" />
		</td>
	</tr>
	<tr>
		<td>Text:</td>
		<td width=""110px"">
			<input type=""text"" name=""eo_editor_insertlink_text"" style=""width:100px;"" />
		</td>
		<td width=""50px"">Target:</td>
		<td aling=""right"">
			<input type=""text"" name=""eo_editor_insertlink_target"" style=""width:80px"" />
		</td>
	</tr>
	<tr>
		<td align=""right"" colspan=""4"">
			<input type=""button"" name=""eo_editor_default_button"" value=""OK"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').execDialogCommand('InsertOrEditLink', this, event);""/>&nbsp;
			<input type=""button"" value=""Close"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').closeDialog(this, event);"" />
		</td>
	</tr>
</table>
";
            control.Controls.Add( new LiteralControl( fragment ) );
        }

        /// <summary>
        /// The anchor dialog has just two text fields, name and text, plus the OK and Close
        /// buttons.
        /// </summary>
        internal static void AddInsertAnchorDialog( System.Web.UI.Control control ) {
            string fragment = @"
<table cellspacing=""3"" cellpadding=""1"" border=""0"">
	<tr>
		<td width=""40px"" nowrap=""nowrap"">Name:</td>
		<td>
			<input type=""text"" name=""eo_editor_insertanchor_name"" style=""width:250px;"" />
		</td>
	</tr>
	<tr>
		<td>Text:</td>
		<td>
			<input type=""text""  name=""eo_editor_insertanchor_text"" style=""width:250px;"" />
		</td>
	</tr>
	<tr>
		<td align=""right"" colspan=""2"">
			<input type=""button"" name=""eo_editor_default_button"" value=""OK"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').execDialogCommand('InsertOrEditAnchor', this, event);"" />&nbsp;
			<input type=""button"" value=""Close"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').closeDialog(this, event);"" />
		</td>
	</tr>
</table>
";
            control.Controls.Add( new LiteralControl( fragment ) );
        }

        /// <summary>
        /// This dialog collects eight free-text values and the border-collapse checkbox. None of
        /// them is parsed or checked on the server side in this class.
        /// </summary>
        internal static void AddInsertTableDialog( System.Web.UI.Control control ) {
            string fragment = @"
<table cellspacing=""3"" cellpadding=""1"" border=""0"">
	<tr>
		<td width=""60px"" nowrap=""nowrap"">Columns:</td>
		<td>
			<input type=""text"" name=""eo_editor_table_cols"" style=""width:100px;"" />
		</td>
		<td width=""60px"" nowrap=""nowrap"">Rows:</td>
		<td>
			<input type=""text"" name=""eo_editor_table_rows"" style=""width:100px;"" />
		</td>
	</tr>
	<tr>
		<td nowrap=""nowrap"">Width:</td>
		<td>
			<input type=""text"" name=""eo_editor_table_width"" style=""width:100px;"" />
		</td>
		<td nowrap=""nowrap"">Height:</td>
		<td>
			<input type=""text"" name=""eo_editor_table_height"" style=""width:100px;"" />
		</td>
	</tr>
	<tr>
		<td nowrap=""nowrap"">Border Size:</td>
		<td>
			<input type=""text"" name=""eo_editor_table_bordersize"" style=""width:100px;"" />
		</td>
		<td nowrap=""nowrap"">Border Color:</td>
		<td>
			<input type=""text"" name=""eo_editor_table_bordercolor"" style=""width:100px;"" />
		</td>
	</tr>
	<tr>
		<td nowrap=""nowrap"">Cell Padding:</td>
		<td>
			<input type=""text"" name=""eo_editor_table_cellpadding"" style=""width:100px;"" />
		</td>
		<td nowrap=""nowrap"">Cell Spacing:</td>
		<td>
			<input type=""text"" name=""eo_editor_table_cellspacing"" style=""width:100px;"" />
		</td>
	</tr>
	<tr>
		<td colspan=""4"">
			<input type=""checkbox"" name=""eo_editor_table_bordercollapse"" /> Border Collapse
		</td>
	</tr>
	<tr>
		<td align=""right"" colspan=""4"">
			<input type=""button"" name=""eo_editor_default_button"" value=""Insert"" style=""width:80px;""  onclick=""eo_GetContainer(this, 'Editor').execDialogCommand('InsertOrEditTable', this, event);"" />&nbsp;
			<input type=""button"" value=""Close"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').closeDialog(this, event);"" />
		</td>
	</tr>
</table>
";
            control.Controls.Add( new LiteralControl( fragment ) );
        }

        /// <summary>
        /// The paste dialog offers a single textarea named eo_editor_paste_text. The user pastes
        /// into it, and its OK button runs the Paste command.
        /// </summary>
        internal static void AddPasteDialog( System.Web.UI.Control control ) {
            string fragment = @"
<p>
Please press Ctrl+V to paste the text, then click OK.
</p>
<div style=""border: solid 1px #7f9db9;background-color:white;"">
	<textarea name=""eo_editor_paste_text"" style=""width:400px;height:250px;"">
	</textarea>
</div>
<p style=""text-align:right;"">
	<input type=""button"" name=""eo_editor_default_button"" value=""OK"" style=""width:80px;""  onclick=""eo_GetContainer(this, 'Editor').execDialogCommand('Paste', this, event);"" />&nbsp;
	<input type=""button"" value=""Close"" style=""width:80px;"" onclick=""eo_GetContainer(this, 'Editor').closeDialog(this, event);"" />
</p>
";
            control.Controls.Add( new LiteralControl( fragment ) );
        }

        /// <summary>
        /// The copy takes CommandName, both templates, TemplateID and Title. EditTitle, the dialog
        /// field and the collection link are not copied.
        /// </summary>
        internal EditorDialogContent CreateCopy() {
            // A new instance starts with a null ownerCollection, so assigning templates to it
            // below triggers no editor reset.
            EditorDialogContent c = new EditorDialogContent();
            c.CommandName = this.CommandName;
            // Only the ITemplate reference is copied, so the original and the copy share the same
            // template object.
            c.ContentTemplate = this.ContentTemplate;
            c.FooterTemplate = this.FooterTemplate;
            c.TemplateID = this.TemplateID;
            c.Title = this.Title;
            return c;
        }
    }
}
