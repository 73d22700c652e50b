/*
 * Serves as an abstract base for popup controls whose body comes from a template and is rendered
 * inside a hidden div. Its settings are kept by slot number in a state node. Init builds the child
 * tree, a plain container wrapped in a div, and a subclass may move that wrapper into a
 * single-cell table. Before rendering, the trigger IDs are resolved to client IDs and the
 * wrapper's client ID is stored, so client script can find both.
 */
using System.Web.UI;
using System;
using System.Text;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Drawing.Design;
using App.Internal;

namespace VELTELIX.Web {
  [ParseChildren(true)]
  [PersistChildren(false)]
  [Designer(typeof(ControlFrameDesigner))]
  public abstract class TemplatedPopup:WebControl {
    /// <summary>
    /// Names the slot numbers that the properties use as literals: 0 holds the trigger IDs, 1 the
    /// expand direction, 2 and 3 the offsets, and 4 the wrapper's client ID.
    /// </summary>
    private enum PopupSlot:int {
      ForTrigger=0,TriggerSlot=0,ExpandDirectionSlot=1,OffsetXSlot=2,OffsetYSlot=3,ClientIdSlot=4,ContentSlot=5
    }
    private bool contentTemplateRequired;
    private ITemplate contentTemplate;
    private System.Web.UI.Control contentContainer;
    private StyleRenderControl contentWrapper;
    private PairedStateNode stateNode;

    private SerializableStateBag CurrentState
    {
      get
      {
        return stateNode.State;
      }
    }
    private SerializableStateBag WritableState
    {
      get
      {
        return stateNode.EnsuredState;
      }
    }
    protected override PairedStateNode GetPart()
    {
      return stateNode;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TemplatedPopup"/> class.
    /// </summary>
    protected TemplatedPopup(Type type,bool templateRequired):base(HtmlTextWriterTag.Div,type)
    {
      contentTemplateRequired=templateRequired;
      stateNode=new PairedStateNode(base.GetPart(),0,5);
    }

    [DefaultValue(null)]
    [Description(@"Gets or sets the ID of the trigger control.")]
    public string TriggerId
    {
      get
      {
        return SerializableStateBag.GetString(CurrentState,0);
      }
      set
      {
        WritableState[0]=value;
      }
    }

    [DefaultValue(ExpandDirection.Auto)]
    [Editor(typeof(ExpandDirectionEditor),typeof(UITypeEditor))]
    [Description(@"Gets or sets the popup expand direction.")]
    public ExpandDirection ExpandDirection
    {
      get
      {
        // Slot 1 is stored as an int with a fallback of 0 when it is unset.
        return(ExpandDirection)SerializableStateBag.GetInt(WritableState,1,0);
      }
      set
      {
        WritableState.SetInt(1,(int)value,0);
      }
    }

    [DefaultValue(0)]
    [Description(@"Gets the horizontal offset of the default popup start location and the actual start location.")]
    public int OffsetX
    {
      get
      {
        return SerializableStateBag.GetInt(WritableState,2,0);
      }
      set
      {
        WritableState.SetInt(2,value,0);
      }
    }

    [DefaultValue(0)]
    [Description(@"Gets the vertical offset of the default popup start location and the actual start location.")]
    public int OffsetY
    {
      get
      {
        return SerializableStateBag.GetInt(WritableState,3,0);
      }
      set
      {
        WritableState.SetInt(3,value,0);
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.
    Hidden)]
    public System.Web.UI.Control ContentContainer
    {
      get
      {
        // Returns null when there is no template; otherwise it builds the children first, so the
        // container is never read before it exists.
        if(contentTemplate!=null)
        {
          EnsureChildControls();
          return contentContainer;
        }
        return null;
      }
    }
    private IHeaderRenderer GetHeaderRenderer()
    {
      return(IHeaderRenderer)GetState();
    }

    [TemplateInstanceAttribute(TemplateInstance.Single)]
    [PersistenceModeAttribute(PersistenceMode.InnerProperty)]
    [Browsable(false)]
    [Description(@"Gets or sets the content template.")]
    public ITemplate ContentTemplate
    {
      get
      {
        return contentTemplate;
      }
      set
      {
        contentTemplate=value;
        // Marks the children as stale so the next EnsureChildControls rebuilds them with the new
        // template.
        ChildControlsCreated=false;
      }
    }
    protected override void CreateChildControls()
    {
      contentContainer=new System.Web.UI.Control();
      InstantiateContent(contentContainer);
      contentWrapper=new StyleRenderControl("<div id=\"{client_id}\"","</div>");
      contentWrapper.Controls.Add(contentContainer);
      Controls.Add(contentWrapper);
    }
    /// <summary>
    /// Requires CreateChildControls to have run, because it moves the existing contentWrapper out
    /// of the top-level controls and into the table cell.
    /// </summary>
    protected virtual void CreateWrapperTable(ElementStyle style)
    {
      Controls.Clear();
      StyleRenderControl table=new StyleRenderControl("<table style=\"border-collapse:collapse;\" cellpadding=\"0\" cellspacing=\"0\"><tr><td","</td></tr></table>");
      contentWrapper.CaptureStyle(GetHeaderRenderer(),style);
      table.Controls.Add(contentWrapper);
      Controls.Add(table);
    }
    protected virtual void InstantiateContent(System.Web.UI.Control container)
    {
      if(contentTemplate!=null)
      {
        contentTemplate.InstantiateIn(container);
      }
    }
    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      // Builds the children at init so that contentWrapper exists before RegisterClientState and
      // RenderBody use it.
      EnsureChildControls();
    }
    protected override void RegisterClientState()
    {
      base.RegisterClientState();
      if(StringHelpers.IsNonEmpty(TriggerId))
      {
        // TriggerId may list several IDs separated by commas, for example "btnA, btnB".
        string[] ids=TriggerId.Split(new char[]{',',},StringSplitOptions.None);
        for(int i=0;i<ids.Length;i++)
        {
          string id=ids[i].Trim();
          if(StringHelpers.IsNonEmpty(id))
          {
            // Each trimmed, non-empty ID is looked up in the naming container. If found, it is
            // replaced by its client ID; otherwise the original, untrimmed entry is kept.
            System.Web.UI.Control trigger=NamingContainer.FindControl(id);
            if(trigger!=null)
            {
              ids[i]=trigger.ClientID;
            }
          }
        }
        // The string in slot 0 is replaced by the resolved array.
        WritableState[0]=ids;
      }
      WritableState[4]=contentWrapper.ClientID;
    }
    protected override void RenderBody(HtmlTextWriter writer)
    {
      if(contentTemplate==null)
      {
        // A missing template is allowed unless the subclass asked for one in the constructor.
        if(contentTemplateRequired)
        {
          throw new Exception(string.Format("ContentTemplate for '{0} must be set.",this.ID));
        }
      }
      UpdateDesignMode();
      // The header is written before the body and Render after it, but only when HasState() is
      // false.
      if(!HasState())
      {
        GetHeaderRenderer().RenderHeader(writer);
      }
      // The wrapper starts hidden, and client script must show it.
      contentWrapper.SetStyleAttributes("style=\"display:none;\"");
      writer.Write("<div id=\"{0}\">",ClientID);
      RenderChildren(writer);
      writer.Write("</div>");
      if(!HasState())
      {
        GetHeaderRenderer().Render(writer);
      }
    }
  }
}
