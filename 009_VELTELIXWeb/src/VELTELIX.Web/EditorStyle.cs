#region Using Directive

using System.ComponentModel;

#endregion

namespace VELTELIX.Web
{
  /// <summary>
  /// Represents an editor style.
  /// </summary>
  public class EditorStyle : App.Internal.IPartProvider, App.Internal.ManagedStateList.IStateKeyed
  {

    #region Members

    /// <summary>
    /// Gets or sets the name of the style.
    /// </summary>
    [
    DefaultValue( (string)null ),
    Description( "Gets or sets the name of the style." )
    ]
    public string Name {
      get { return App.Internal.SerializableStateBag.GetString( GetState(), 0, null ); }
      set { GetEnsuredState().SetString( 0, value, null ); }
    }

    /// <summary>
    /// Gets or sets the tag name of the style.
    /// </summary>
    [
    DefaultValue( (string)null ),
    Description( "Gets or sets the tag name of the style." )
    ]
    public string TagName
    {
      get
      {
        return App.Internal.SerializableStateBag.GetString( GetState(), (int)StyleProperty.TagName, null );
      }
      set
      {
        GetEnsuredState().SetString( (int)StyleProperty.TagName, value, null );
      }
    }

    /// <summary>
    /// Gets or sets the CSS class of the style.
    /// </summary>
    [
    DefaultValue( (string)null ),
    Description( "Gets or sets the CSS class of the style." )
    ]
    public string CssClass
    {
      get
      {
        return App.Internal.SerializableStateBag.GetString( GetState(), (int)StyleProperty.CssClass2, null );
      }
      set
      {
        GetEnsuredState().SetString( (int)StyleProperty.CssClass2, value, null );
      }
    }

	/// <summary>
    /// Specifies whether the selection should be expanded to include the whole paragraph before applying the style.
    /// </summary>
    [
    DefaultValue( false ),
    Description( "Specifies whether the selection should be expanded to include the whole paragraph before applying the style." )
    ]
    public bool FullParagrah {
      get { return App.Internal.SerializableStateBag.GetInt( GetState(), (int)StyleProperty.FullParagraph, 0 ) != 0; }
      set { GetEnsuredState().SetInt( (int)StyleProperty.FullParagraph, value ? 1 : 0, 0 ); }
    }

	#region Property bag

	internal Editor Owner;
	enum StyleProperty
	{
	  Name2 = 0,
	  NameAlias = 0,
	  TagName = 1,
	  CssClass2 = 2,
	  FullParagraph = 3,
	  Extra = 4
	}

    App.Internal.PairedStateNode stateNode;
    App.Internal.SerializableStateBag GetState()
    {
      return stateNode.State;
    }
	App.Internal.SerializableStateBag GetEnsuredState()
    {
      return stateNode.EnsuredState;
    }
	App.Internal.StateNode App.Internal.IPartProvider.GetPart()
	{
	  return GetPart();
	}
    /// <summary>
    /// Gets the style's state node.
    /// </summary>
    protected virtual App.Internal.PairedStateNode GetPart()
    {
      return stateNode;
    }

	string App.Internal.ManagedStateList.IStateKeyed.GetKey()
	{
	  return null;
	}

    #endregion

    #endregion

    #region Constructor

    /// <summary>
    /// Constructs an EditorStyle object
    /// </summary>
    public EditorStyle()
    {
      stateNode = new App.Internal.PairedStateNode( null, (int)StyleProperty.Name2, (int)StyleProperty.Extra );
    }

    #endregion

    #region Method
    
    internal EditorStyle Clone()
    {
      EditorStyle result = new EditorStyle();
      result.Name = this.Name;
      result.TagName = this.TagName;
      result.CssClass = this.CssClass;
      result.FullParagrah = this.FullParagrah;
      return result;
    }
    #endregion
  }

}
