/*
 * Holds the styles and wait message for a spell-checker suggestion dialog, and builds its default
 * content. The settings live in a state node of their own, layered over the base dialog's node.
 * The three suggestion-item styles are created on first access through _GetStyle. OnPreRender
 * gives any empty style default CSS, and Finish applies each stored style to the lifecycle. If no
 * ContentTemplate is set when client state is registered, BuildDialogContent supplies a fixed
 * table of panels, buttons and a text box. The nested SpellCheckerStyleStore exposes the style
 * slots as child parts.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace VELTELIX.Web
{
    /// <summary>
    /// Represents a Dialog used by a SpellChecker control to display suggestions.
	/// </summary>
	[ParseChildren(true),
	PersistChildren(false),
	TypeConverter(typeof(App.Internal.BorderImagesConverter)),
    Description("Represents a Dialog used by a SpellChecker control to display suggestions."),
    ToolboxBitmap(typeof(SpellCheckerDialog),"SpellCheckerDialog.bmp"),
    Designer(typeof(App.Internal.SpellCheckerTemplateDesigner))]
    public class SpellCheckerDialog : Dialog,INamingContainer
    {
        /// <summary>
        /// Used as the DefaultValue attribute and also passed as the fallback to both the
        /// WaitMessage getter and its setter.
        /// </summary>
        private const string _DefaultWaitMessage="Please wait...";

		//PROPERTY ARRAY
		enum SuggestionStyleKind
		{
			/// <summary>
			/// Slot indices into this dialog's state bag. Count (5) sizes the node built in
			/// SpellCheckerStyleStore, so any new slot must come before Count.
			/// </summary>
			Unset=0,
            SuggestionItem= 1,
            SuggestionItemHover= 2,
            SuggestionItemSelected=3,
			WaitMessage=4,
			Count=5
        }

        /// <summary>
        /// Holds slot 0 and the three style slots, but not WaitMessage. Finish, GetState and
        /// GetChildren loop over it. A child's position in this array is the index CreateChild
        /// receives: child 1 maps to slot 1, SuggestionItem.
        /// </summary>
        private readonly static int[] _PropIndices=new int[]{(int)SuggestionStyleKind.Unset,
            (int)SuggestionStyleKind.SuggestionItem,
            (int)SuggestionStyleKind.SuggestionItemHover,
            (int)SuggestionStyleKind.SuggestionItemSelected};

        /// <summary>
        /// Set once in the constructor and returned from GetPart, so base-class state handling sees
        /// this dialog's slots.
        /// </summary>
        App.Internal.PairedStateNode _Data;

        /// <summary>
        /// Read path. Finish checks this for null, so it can be null before anything is stored.
        /// </summary>
        App.Internal.SerializableStateBag PropertyArray
        {
            get
            {
                return _Data.State;
            }
        }

        /// <summary>
        /// Write path, used by the setters and by _GetStyle.
        /// </summary>
        App.Internal.SerializableStateBag MyPropertyArray
        {
            get
            {
                return _Data.EnsuredState;
            }
        }

        protected override App.Internal.PairedStateNode GetPart()
        {
            return _Data;
        }

        /// <summary>
        /// Represents a Dialog used by a SpellChecker control to display suggestions.
        /// </summary>
		public SpellCheckerDialog():base()
		{
            // Calls base.GetPart() explicitly because the override would return _Data, which is
            // still null at this point.
            _Data = new SpellCheckerStyleStore(this, base.GetPart());
        }   

        #region Properties

        /// <summary>
        /// Specifies the style for each suggestion item.
        /// </summary>
        [
        Description("Specifies the style for each suggestion item."),
        PersistenceMode(PersistenceMode.InnerProperty),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint),
        Editor(typeof(App.Internal.StyleEditor),typeof(System.Drawing.Design.UITypeEditor))
        ]
        public ElementStyle SuggestionItemStyle
        {
            get
            {
                // Goes through _GetStyle, which works on MyPropertyArray, so even reading the
                // style writes into the bag.
                return _GetStyle(SuggestionStyleKind.SuggestionItem);
            }
            set
            {
                // Copies the given style into the existing style object with Assign instead of
                // replacing the stored slot.
                SuggestionItemStyle.Assign(value);
            }
        }

        /// <summary>
        /// Specifies the style for a suggestion item when mouse hovers over the item.
        /// </summary>
        [
        Description("Specifies the style for a suggestion item when mouse hovers over the item."),
        PersistenceMode(PersistenceMode.InnerProperty),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint),
        Editor(typeof(App.Internal.StyleEditor),typeof(System.Drawing.Design.UITypeEditor))
        ]
        public ElementStyle SuggestionItemHoverStyle
        {
            get
            {
                return _GetStyle(SuggestionStyleKind.SuggestionItemHover);
            }
            set
            {
                SuggestionItemHoverStyle.Assign(value);
            }
        }

        /// <summary>
        /// Specifies the style for a suggestion item when the item is selected.
        /// </summary>
        [
        Description("Specifies the style for a suggestion item when the item is selected."),
        PersistenceMode(PersistenceMode.InnerProperty),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint),
        Editor(typeof(App.Internal.StyleEditor),typeof(System.Drawing.Design.UITypeEditor))
        ]
        public ElementStyle SuggestionItemSelectedStyle
        {
            get
            {
                return _GetStyle(SuggestionStyleKind.SuggestionItemSelected);
            }
            set
            {
                SuggestionItemSelectedStyle.Assign(value);
            }
        }

        /// <summary>
        /// Gets or sets the message to be displayed while the dialog is waiting result from the server.
        /// </summary>
        [
        Description("Gets or sets the message to be displayed while the dialog is waiting result from the server."),
        DefaultValue(_DefaultWaitMessage)
        ]
        public string WaitMessage
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(PropertyArray,(int)SuggestionStyleKind.WaitMessage,_DefaultWaitMessage);
            }
            set
            {
                MyPropertyArray.SetString((int)SuggestionStyleKind.WaitMessage,value,_DefaultWaitMessage);
            }
        }
        #endregion

        /// <summary>
        /// After the base finishes, applies each stored style to the lifecycle. Slots that hold no
        /// style are skipped, so styles that were never touched are not applied.
        /// </summary>
        protected override void Finish()
        {
            base.Finish();
            App.Internal.SerializableStateBag store = PropertyArray;
            if(store!=null)
            {
                foreach(int index in _PropIndices)
                {
                    ElementStyle style = (ElementStyle)store[index];
                    if(style!=null)
                        GetLifecycle().ApplyElementStyle(style, null);
                }
            }
        }

        ElementStyle _GetStyle(int index)
        {
            // The int overload exists because CreateChild works with raw slot numbers.
            return App.Internal.StateNode.GetOrCreateElementStyle(this,MyPropertyArray,index);
        }

        ElementStyle _GetStyle(SuggestionStyleKind index)
        {
            return _GetStyle((int)index);
        }

        /// <summary>
        /// Fills in default CSS only where a style is still empty, and does so before
        /// base.OnPreRender so that base rendering sees it. Checking IsEmpty itself creates each
        /// style through _GetStyle.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if(SuggestionItemStyle.IsEmpty)SuggestionItemStyle.CssText="color:black";
            if(SuggestionItemHoverStyle.IsEmpty)SuggestionItemHoverStyle.CssText="color:#316ac5";
            if(SuggestionItemSelectedStyle.IsEmpty)SuggestionItemSelectedStyle.CssText="background-color:#316ac5;color:white";
            base.OnPreRender(e);
        }


        /// <summary>
        /// The CSS goes in as a raw style attribute instead of through the Panel's style
        /// properties.
        /// </summary>
        private static void _AddPanel(System.Web.UI.Control form,string id,string style)
        {
            Panel panel=new Panel();
            panel.ID=id;
            panel.Attributes["style"]=style;
            form.Controls.Add(panel);
        }

        private static void _AddButton(System.Web.UI.Control form,string id,string text)
        {
            Button button=new Button();
            button.ID=id;
            button.Text=text;
            button.Width=new Unit("120px");
            form.Controls.Add(button);
        }

        /// <summary>
        /// Builds the default content by adding literal HTML fragments and server controls in
        /// document order. Each Add continues the table markup begun by the previous literal, so
        /// reordering or dropping a call leaves the table unbalanced. The IDs given to the panels,
        /// buttons and text box are fixed strings.
        /// </summary>
        internal static void BuildDialogContent(System.Web.UI.Control form)
        {
			form.Controls.Add(new LiteralControl(
@"
		<table cellspacing=""0"" cellpadding=""3"" border=""0"">
			<tr>
				<td colSpan=""3"">Content:
				</td>
			</tr>
			<tr>
				<td vAlign=""top"" width=""330"" colSpan=""2"">"));
            _AddPanel(form,"TextPanel","border-right: gray 1px solid; border-top: gray 1px solid; border-left: gray 1px solid; width: 330px; border-bottom: gray 1px solid; height: 150px");
            form.Controls.Add(new LiteralControl(
				@"
				</td>
				<td vAlign=""top"">"));
            _AddButton(form,"IgnoreOnceButton","Ignore Once");
            form.Controls.Add(new LiteralControl(@"<p>"));
            _AddButton(form,"IgnoreAllButton","Ignore All");
            form.Controls.Add(new LiteralControl(@"</p><p>"));
            _AddButton(form,"AddCustomButton","Add to Dictionary");
            			form.Controls.Add(new LiteralControl(@"
					</p>
				</td>
			</tr>
			<tr>
				<td colSpan=""3"">Suggestions:
				</td>
			</tr>
			<tr>
				<td vAlign=""top"" width=""330"" colSpan=""2"">"));
            _AddPanel(form,"SuggestionPanel","border-right: gray 1px solid; border-top: gray 1px solid; border-left: gray 1px solid; width: 330px; border-bottom: gray 1px solid; padding: 2px; height: 100px");
            form.Controls.Add(new LiteralControl(@"
				</td>
				<td vAlign=""top"">"));
            _AddButton(form,"ChangeButton","Change");
            form.Controls.Add(new LiteralControl(@"<p>"));
            _AddButton(form,"ChangeAllButton","Change All");
            form.Controls.Add(new LiteralControl(@"
					</p>
				</td>
			</tr>
			<tr>
				<td noWrap>
					Change to:
				</td>
				<td align=""right"">"));
			// The replacement-word box; its width is set through a raw style attribute.
			TextBox changingText=new TextBox();
			changingText.ID="ChangeToText";
			changingText.Attributes["style"]="width:220px";
			form.Controls.Add(changingText);
			form.Controls.Add(new LiteralControl(@"
				</td>
				<td></td>
			</tr>
			<tr>
				<td align=""right"" colSpan=""3"">"));
            _AddButton(form,"CloseButton","Close");
			form.Controls.Add(new LiteralControl(@"
				</td>
			</tr>
		</table>"));

        }

        /// <summary>
        /// Installs the built-in layout only when no template was supplied. It does this before
        /// base registration so that the base sees a template.
        /// </summary>
        protected override void RegisterClientState()
        {
			if(ContentTemplate==null)
			{
                ContentTemplate=new App.Internal.DelegateTemplateBuilder(BuildDialogContent,this);
			}

            base.RegisterClientState();
        }

        /// <summary>
        /// State node holding slots 0 to Count-1 over the base dialog's node. It keeps the owner so
        /// that CreateChild can create styles through it.
        /// </summary>
        class SpellCheckerStyleStore:App.Internal.PairedStateNode
        {
            SpellCheckerDialog _Owner;

            public SpellCheckerStyleStore(SpellCheckerDialog owner,App.Internal.PairedStateNode baseImp):base(baseImp,0,(int)SuggestionStyleKind.Count)
            {
                _Owner=owner;
            }

            /// <summary>
            /// Resolves every style slot in the returned bag before handing it out. A null bag is
            /// returned as is.
            /// </summary>
            public override App.Internal.SerializableStateBag GetState()
            {
                App.Internal.SerializableStateBag ret=base.GetState();
                if(ret!=null)
                {
                    foreach(int index in _PropIndices)
                    {
                        App.Internal.StateNode.ResolveEntry(ret,index);
                    }
                }
                return ret;
            }

            protected override App.Internal.IPartProvider[] GetChildren()
            {
                App.Internal.SerializableStateBag store=State;
                // The array always has _PropIndices.Length (4) entries. Entries stay null when the
                // bag is null or a slot is empty, and stored entries are cast to IPartProvider.
                App.Internal.IPartProvider[] children=new App.Internal.IPartProvider[_PropIndices.Length];
                if(store!=null)
                {
                    for(int i=0;i<_PropIndices.Length;i++)
                    {
                        children[i]=(App.Internal.IPartProvider)store[_PropIndices[i]];
                    }
                }
                return children;
            }

            protected override App.Internal.IPartProvider CreateChild(int index)
            {
                // Indices past the end of _PropIndices return null. For example, index 2 creates
                // or returns the SuggestionItemHover style.
                if(index<_PropIndices.Length)
                    return _Owner._GetStyle(_PropIndices[index]);
                return null;
            }
        }
    }

}
