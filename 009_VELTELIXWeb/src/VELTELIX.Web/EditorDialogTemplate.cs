/*
 * Holds a named dialog template for the editor and notifies an owning
 * EditorDialogTemplateCollection whenever the template is replaced. A static helper appends a
 * right-aligned row holding an OK button and a Cancel button to any container control. Clone
 * copies the name and the template reference into a new instance, and leaves that instance without
 * an owner.
 */
#region Using Directive

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;

#endregion
namespace VELTELIX.Web
{
  /// <summary>
  /// Represents a dialog template that defines the user interface for a dialog editor.
  /// </summary>
  public class EditorDialogTemplate
  {

    #region Constructor

    /// <summary>
    /// Creates a dialog template.
    /// </summary>
    public EditorDialogTemplate()
    {
    }

    #endregion

    #region Members

    string name;
    /// <summary>
    /// Gets or sets the name of the template.
    /// </summary>
    [
    DefaultValue(null),
    Description( "Gets or sets the name of the template." )
    ]
    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        name = value;
      }
    }

	/// <summary>
	/// When this is non-null, the DialogTemplate setter calls NotifyDialogsChanged on it; when it
	/// is null, assignments change only the field.
	/// </summary>
	internal EditorDialogTemplateCollection Owner;

    ITemplate dialogTemplate;
    /// <summary>
    /// Gets or sets the dialog template.
    /// </summary>
    [
    Browsable( false ),
    TemplateContainer( typeof( Editor ) ),
    PersistenceMode( PersistenceMode.InnerProperty ),
    Description( "Gets or sets the dialog template." )
    ]
    public ITemplate DialogTemplate
    {
      get
      {
        return dialogTemplate;
      }
      set
      {
        // The owner is notified before the field is updated, and it is notified even when the same
        // template is assigned again.
        if( Owner != null ) Owner.NotifyDialogsChanged();
        dialogTemplate = value;
      }
    }

    #endregion

    #region Method

    /// <summary>
    /// Adds four sibling controls in a fixed order: an opening div literal, AcceptButton,
    /// CancelButton, then the closing div literal. The order matters because the div wraps the
    /// buttons only by their position in Controls.
    /// </summary>
    static internal void AddDialogButtons( Control container )
    {
      container.Controls.Add( new LiteralControl( "<div align=\"right\" style=\"padding-right:4px;\">" ) );
      emitButton( container, "AcceptButton", "OK" );
      emitButton( container, "CancelButton", "Cancel" );
      container.Controls.Add( new LiteralControl( "</div>" ) );
    }
    static void emitButton( Control container, string id, string text )
    {

      Button accept = new Button();
      accept.ID = id;
      accept.Text = text;
      // Unit(int) is measured in pixels, so each button is 80px wide.
      accept.Width = new Unit( 80 );
      container.Controls.Add( accept );
    }

    /// <summary>
    /// The clone's Owner stays null, and the ITemplate reference is shared rather than copied.
    /// </summary>
    internal EditorDialogTemplate Clone()
    {
      EditorDialogTemplate result = new EditorDialogTemplate();
      result.Name = Name;
      // result.Owner is still null at this point, so this assignment triggers no notification.
      result.DialogTemplate = DialogTemplate;
      return result;
    }

    #endregion
  }
}
