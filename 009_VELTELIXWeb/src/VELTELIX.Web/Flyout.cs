/*
 * A templated popup for flyout menus that wraps the base state node in one pairing the hidden and
 * shown modes, then hands that node back to the base class.
 */
#region Using Directive

using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using App.Internal;

#endregion

namespace VELTELIX.Web 
{
  /// <summary>
  /// Represents a flyout menu.
  /// </summary>
  [
  ToolboxData( "<{0}:Flyout runat=\"server\"></{0}:Flyout>" ),
  ToolboxBitmap( typeof( Flyout ), "Flyout.bmp" )
  ]
  public class Flyout : TemplatedPopup
  {
    #region Members

    PairedStateNode stateNode;

    SerializableStateBag GetState()
    {
      return stateNode.State;
    }

    SerializableStateBag GetEnsuredState()
    {
      return stateNode.EnsuredState;
    }
    
    /// <summary>
    /// Returns the wrapping node, so base code that calls GetPart works through it rather than
    /// through the base node.
    /// </summary>
    protected override PairedStateNode GetPart()
    {
      return stateNode;
    }

    #endregion

    #region Property holder

    enum FlyoutMode
    {
      Hidden = 0,
      Shown = 1
    }
    #endregion

    #region Constructor

    /// <summary>
    /// Initialize a new instance of Flyout
    /// </summary>
    public Flyout() : base( typeof( FlyoutControl ), true )
    {
      // Wraps the node from the base class's GetPart, with Hidden passed as 0 and Shown as 1.
      stateNode = new PairedStateNode( base.GetPart(), (int)FlyoutMode.Hidden, (int)FlyoutMode.Shown );
    }
    #endregion
  }
}
