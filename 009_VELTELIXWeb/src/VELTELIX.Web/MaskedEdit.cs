/*
 * A server web control that renders one input element whose content is split into an ordered
 * collection of segments (literal, number, choice or mask). The segment collection and the scalar
 * settings live in numbered slots of a state bag reached through a proxy state node, so reads take
 * the current bag with a default and writes first ensure a bag exists. Text is built by joining
 * segment texts and is set through the renderer or by clearing the non-literal segments. During
 * pre-render the control registers for postback and validates. Posted text arrives through
 * ITextSink.WriteText, which records whether Text changed, and the postback handler raises
 * TextChanged from that flag.
 */
using System;
using System.Text;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Drawing;

using System.Drawing.Design;
using System.ComponentModel.Design;
using App.Internal;

namespace VELTELIX.Web{
    /// <include file='CommonDoc.xml' path='CommonDoc/Class[@name="MaskedEdit"]/*' />
    [Designer (typeof (MaskedEditDesigner))]
    [ParseChildren (true, "Segments")]
    [ToolboxData ("<{0}:MaskedEdit runat=\"server\"></{0}:MaskedEdit>")]
    [DefaultEvent("TextChanged")]
    [ToolboxBitmap(typeof(VELTELIX.Web.MaskedEdit),"MaskedEdit.bmp")]
    [Description("MaskedEdit control provides an enhanced text box that can restrict user input to certain patterns.")]

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Required by internal design.")]
	public class MaskedEdit:WebControl, ITextSink, IPostBackDataHandler{
		/// <summary>
		/// State node that exposes the segment collection as its only child, at slot 0, so the
		/// segments are saved and restored together with the owner's other slots.
		/// </summary>
		private class EditorStateProxy:PairedStateNode{
			private MaskedEdit owner;
			
			/// <summary>
			/// The base gets the slot range 0 to SlotCount, which is 6 here: slots 0 to 5 hold
			/// segments, hint, prompt char, text box style, auto postback and the client-side
			/// handler name.
			/// </summary>
			public EditorStateProxy(MaskedEdit editor, PairedStateNode parentNode):base(parentNode,0,(int)StateIndex.SlotCount){
				owner =editor;
			}
			
			/// <summary>
			/// Returns a one-element array whose entry is the owner's segments field, which is null
			/// until Segments is first read. When State is null the entry stays null.
			/// </summary>
			protected override IPartProvider[] GetChildren(){
				var children=new IPartProvider[1];
				if (State!=null)
				{
					children[0]=owner.segments;
				}
				return children;
			}
			
			/// <summary>
			/// Index 0 goes through the Segments property, so restoring state lazily creates the
			/// collection and stores it in slot 0. Any other index has no child.
			/// </summary>
			protected override IPartProvider CreateChild(int index){
				switch(index){
					case (int)StateIndex.SegmentsIndex:
						return owner.Segments;
					default:
						return null;
				}
			}
		}
		
		private enum StateIndex{		
			/// <summary>
			/// SegmentsSlot is an alias of SegmentsIndex, so both equal 0.
			/// </summary>
			SegmentsSlot=(int)SegmentsIndex,SegmentsIndex=0,Hint2,PromptChar2,TextBoxStyleIndex,AutoPostBack3,ClientSideOnChangeIndex,//View state indices
			SlotCount
		}
		
		private const char DefaultPromptChar='_';
		
		private PairedStateNode stateNode;
		
		/// <summary>
		/// Used by getters: returns the bag as it is. The GetString and GetInt helpers receive it
		/// and apply the default.
		/// </summary>
		private SerializableStateBag CurrentState(){
			return stateNode.State;
		}
		
		/// <summary>
		/// Used by setters and by the style and segment getters, which need a bag to write into.
		/// </summary>
		private SerializableStateBag EnsureState(){
			return stateNode.EnsuredState;
		}
		
		protected override PairedStateNode GetPart(){
			return stateNode;
		}
		
		private MaskedEditSegmentCollection segments;
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicMethod[@name="Constructor"]/*' />
		public MaskedEdit():base(HtmlTextWriterTag.Input,typeof(IScrollRenderer)){
			// Wraps the base part in the proxy so that slot 0 resolves to this control's segments.
			stateNode =new EditorStateProxy(this,base.GetPart());
			MarkStateChanged();
		}
			
		private IScrollRenderer GetRenderer(){
			return (IScrollRenderer)GetState();
		}
		
		/// <summary>
		/// After base registration, each existing segment's Text is assigned to itself, which
		/// passes the value through the segment's setter again. The null check stops this from
		/// creating an empty collection.
		/// </summary>
		protected override void RegisterClientState()
		{
			base.RegisterClientState ();
			
			if (segments != null)
			{
				foreach (MaskedEditSegment childSegment in segments)
				{
					childSegment.Text = childSegment.Text;
				}
			}			
		}
		
		internal bool IsSynced(){
			UpdateDesignMode();
			return HasState();
		}
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="Text"]/*' />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public string Text
		{
			// Joins every segment's text in order, literals included. For example, "(" + "555" +
			// ")" gives "(555)". Reading it creates the collection when none exists.
			get
			{
				var textBuilder=new StringBuilder();
				foreach(MaskedEditSegment segment in Segments)
				{
					textBuilder.Append(segment.Text);
				}
				return textBuilder.ToString();
			}
			set
			{
				// A non-empty value is handed to the renderer's ScrollTo. Null or empty clears
				// every non-literal segment instead.
				if(StringHelpers.IsNonEmpty(value))
				{
					GetRenderer().ScrollTo(value);
				}
				else
				{
					foreach(MaskedEditSegment segment in Segments)
					{
						if(segment.SegmentType==MaskedEditSegmentType.Literal)continue;	//a literal's text is its part of the mask
						segment.Text=null;
					}
				}
			}
		}
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="IsValid"]/*' />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Returns a value indicating whether the current content is valid.")]
		public bool IsValid
		{
			// True when every segment is valid, and also true when the collection is empty.
			get
			{
				foreach(MaskedEditSegment segment in Segments){
					if(!segment.IsValid){
						return false;
					}
				}
				
				return true;
			}
		}	
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="Segments"]/*' />
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		[NotifyParentProperty(true)]
		[Editor(typeof(MaskedEditSegmentsEditor),typeof(UITypeEditor))]
		[Description("Returns a collection of MaskedEditSegment objects that defines input segments.")]
        public MaskedEditSegmentCollection Segments
        {
            get
            {
                // The first access creates the collection, stores it in slot 0 and turns on change
                // tracking, so even a read changes state.
                if (segments == null)
                {
                    segments = new MaskedEditSegmentCollection(this);
                    EnsureState()[ (int)StateIndex.SegmentsIndex ] = segments;
                    StateNode.EnableTrackingFor ( stateNode, segments );
                }
                return segments;
             }
        }

		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="Hint"]/*' />
		[DefaultValue(null)]
		[Description("Sets or gets the hint text of the edit control.")]
		public string Hint
		{
			get
			{
				// Defaults to null when the slot or the bag is absent.
				return SerializableStateBag.GetString(CurrentState(),(int)StateIndex.Hint2,null);
			}

			set
			{
				EnsureState().SetString((int)StateIndex.Hint2,value,null);
			}
		}

		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="Mask"]/*' />
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets the mask for the MaskedEdit control.")]
		public string Mask{
			// Returns the Mask of the first segment of type Mask. Returns null when there is none.
			get {
				foreach(MaskedEditSegment segment in Segments){
					if (segment.SegmentType==MaskedEditSegmentType.Mask)
					{
						return segment.Mask;
					}
				}
				
				return null;
			}
			
			// Replaces all segments, literals included, with a single mask segment. Null leaves
			// the collection empty.
			set {
				Segments.Clear();
				
				if(value!=null){
					Segments.Add(MaskedEditSegment.CreateMaskSegment(value));
				}
			}
		}

		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="PromptChar"]/*' />
		[DefaultValue(DefaultPromptChar)]
		[Description("Gets or sets the prompt char for the edit control.")]
		public char PromptChar{
			// Stored as an int and cast back to char. The default is '_'.
			get{return (char)SerializableStateBag.GetInt(CurrentState(),(int)StateIndex.PromptChar2,DefaultPromptChar);}
			set {EnsureState().SetInt((int)StateIndex.PromptChar2,value,DefaultPromptChar);}
		}
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="TextBoxStyle"]/*' />
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(StyleEditor),typeof(UITypeEditor))]
		public ElementStyle TextBoxStyle{
			// Reading creates the bag and the style object. The setter copies values into the
			// existing style with Assign rather than replacing it.
			get{return StateNode.GetOrCreateElementStyle(this,EnsureState(),(int)StateIndex.TextBoxStyleIndex);}
			set{TextBoxStyle.Assign(value);}
		}

		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="AutoPostBack"]/*' />
		[DefaultValue(false)]
		[Description("Gets or sets a value that indicates whether an automatic postback to the server occurs when the control loses focus.")]
		public bool AutoPostBack{
			// Stored as 1 or 0 with a default of 0.
			get{return SerializableStateBag.GetInt(CurrentState(),(int)StateIndex.AutoPostBack3,0)!=0;}
			set {EnsureState().SetInt((int)StateIndex.AutoPostBack3,value?1:0,0);}
		}

		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="ClientSideOnChange"]/*' />
		[DefaultValue(null)]
		[Description("Gets or sets the name of the client side JavaScript function to be called when the editor contents changes.")]
		public string ClientSideOnChange{
			// Unlike Hint, this uses the overload without an explicit default, and the setter
			// writes the slot directly.
			get{return SerializableStateBag.GetString(CurrentState(),(int)StateIndex.ClientSideOnChangeIndex);}
			set {EnsureState()[(int)StateIndex.ClientSideOnChangeIndex]=value;}
		}

		/// <include file='CommonDoc.xml' path='CommonDoc/PublicEvent[@name="TextChanged"]/*' />
		[Description("Occurs when the content of the MaskedEdit control changes between posts to the server.")]
		public event EventHandler TextChanged;
		
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicMethod[@name="OnPreRender"]/*' />
		protected override void OnPreRender (EventArgs e){
			OnPreRenderCore(e);
		}
		
		/// <summary>
		/// Internal so it can be called outside the page lifecycle. Registering for postback makes
		/// ASP.NET call LoadPostData and RaisePostDataChangedEvent on each postback. The style in
		/// slot 3 is then applied and the renderer validates.
		/// </summary>
		internal void OnPreRenderCore(EventArgs e){
			
			base.OnPreRender(e);
			UpdateDesignMode();
			
			if(!HasState() || WebControlBase.IsRuntimeActive()){
				Page.RegisterRequiresPostBack(this);
				ApplyElementStyle(stateNode.State,(int)StateIndex.TextBoxStyleIndex);
				GetRenderer().Validate();
			}
		}
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicMethod[@name="RenderContents"]/*' />
		protected override void RenderBody(HtmlTextWriter writer){
			
			UpdateDesignMode();
			
			// Static rendering is used when HasState() is true and the runtime is not active. Only
			// the non-static path writes the renderer header.
			bool renderStatic=HasState() && !WebControlBase.IsRuntimeActive();
			
			RenderStyleSheet(writer);
			
			if(!renderStatic){
				GetRenderer().RenderHeader(writer);
			}
			
			//The default font of MaskedEdit should always to be courier new.
			if(!StringHelpers.IsNonEmpty(Font.Name) && !StringHelpers.IsNonEmpty(CssClass) && TextBoxStyle.IsEmpty){
				Style["font-family"]="Courier New";
			}
			
			AddIdAttribute(writer);
			
			// Builds a sample value from the segment definitions: literal text, a number's
			// MaxValue (12 gives "12"), the first entry of a pipe-separated choice list ("Jan|Feb"
			// gives "Jan") and the mask string itself.
			if(HasState()){
				StringBuilder textBuilder=new StringBuilder();
				
				foreach(MaskedEditSegment segment in Segments){
					switch(segment.SegmentType){
						case MaskedEditSegmentType.Literal:
							textBuilder.Append(segment.Text);
							break;
						case MaskedEditSegmentType.Number:
							textBuilder.Append(segment.MaxValue.ToString());
							break;
						case MaskedEditSegmentType.Choice:
							var choiceList=segment.Choices;
							if(StringHelpers.IsNonEmpty(choiceList)){
								var choices=choiceList.Split('|');
								if(choices.Length>0){
									textBuilder.Append(choices[0]);
								}
							}
							break;
						case MaskedEditSegmentType.Mask:
							textBuilder.Append(segment.Mask);
							break;
					}
				}
				
				writer.AddAttribute("value",textBuilder.ToString());
			}
			else{
				// Outside the active runtime, an empty collection is rejected before any rendering
				// happens.
				if(Segments.Count==0 && !WebControlBase.IsRuntimeActive()){
					throw new Exception(String.Format("MaskedEdit {0}'s Segments collection is empty. Please define at least one segment.",ID));
				}
				
				foreach(MaskedEditSegment segment in Segments){
					switch(segment.SegmentType){
						case MaskedEditSegmentType.Literal:
							CheckSegmentValue(segment.SegmentType,"Text",segment.Text);
							break;
						case MaskedEditSegmentType.Number:
							if(segment.MaxValue<0){
								throw new Exception(String.Format("One of '{0}'s segment of type 'Number' has an 'MaxValue' of zero, which is not allowed.",ID));
							}
							break;
						case MaskedEditSegmentType.Choice:
							CheckSegmentValue(segment.SegmentType,"Choices",segment.Choices);
							break;
						case MaskedEditSegmentType.Mask:
							CheckSegmentValue(segment.SegmentType,"Mask",segment.Mask);
							break;
					}
				}
			}
			
			// Both branches finish through the renderer, passing the static flag, and FireUnload
			// then runs with the same writer.
			GetRenderer().Render(writer,renderStatic);
			
			FireUnload(writer);
			
		}
		
		/// <summary>
		/// Returns silently for a non-empty value. Otherwise it throws, naming the control ID, the
		/// segment type and the property that was empty.
		/// </summary>
		private void CheckSegmentValue(MaskedEditSegmentType segmentType,string propertyName,string value){
			if(StringHelpers.IsNonEmpty(value)){
				return;
			}
			
			throw new Exception(String.Format(
				"One of '{0}'s segment of type '{1}' has an empty '{2}' value, which is not allowed. " +
				"You may get this error because you have not set the segment's Type property. " + 
				"In that case please set the segment's Type to the correct value."
				,ID,segmentType,propertyName));
		}

        /// <summary>
        /// Set by WriteText when posted text changes Text, and read by RaisePostDataChangedEvent.
        /// </summary>
        bool hasContentUpdated=false;
		/// <summary>
		/// Whitespace-only input becomes empty, so it clears the segments instead of going to
		/// ScrollTo. Any exception from the Text setter is discarded, and the comparison still runs
		/// against whatever Text then returns. Posting "(555)" over an existing "(555)" sets no
		/// flag.
		/// </summary>
		void ITextSink.WriteText(string text){

			var oldValue=Text;
			try{
				//Convert space to empty string to avoid validation errors.
				if(text!=null &&text.Trim()==string.Empty)
				{
					text=string.Empty;
				}
				Text=text;
			}catch{
			}

            if (oldValue != Text)
            {
                hasContentUpdated = true;
            }
		}

		/// <summary>
		/// TextChanged fires only if a posted write changed Text and a handler is attached.
		/// </summary>
		void IPostBackDataHandler.RaisePostDataChangedEvent(){
			if(hasContentUpdated){
               if (TextChanged!=null)
				{
					TextChanged(this,EventArgs.Empty);
				}
            }
        }
		
		/// <summary>
		/// Returns true without reading postCollection, which lets ASP.NET call
		/// RaisePostDataChangedEvent. The posted text itself arrives through WriteText.
		/// </summary>
		bool IPostBackDataHandler.LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection){
			return true;
		}
		
		/// <summary>
		/// Overridden only to persist BorderImages as a markup attribute.
		/// </summary>
		[PersistenceMode(PersistenceMode.Attribute)]
		public override BorderImages BorderImages{get{return base.BorderImages;}}

		/// <summary>
		/// Each setting is copied when overwrite is true or the target's value is empty or unset,
		/// except PromptChar, which is copied every time. Segments are cloned from the source when
		/// overwrite is true or the target has none, so the two controls do not share segment
		/// objects.
		/// </summary>
		internal void CopyPropertiesFrom(MaskedEdit source,bool overwrite){
            if (overwrite || BackColor == System.Drawing.Color.Empty)
            {
                BackColor = source.BackColor;
            }
            if (overwrite || BorderColor == System.Drawing.Color.Empty)
            {
                BorderColor = source.BorderColor;
            }
            if (overwrite || BorderStyle == BorderStyle.NotSet)
            {
                BorderStyle = source.BorderStyle;
            }
            if (overwrite || BorderWidth == System.Web.UI.WebControls.Unit.Empty)
            {
				BorderWidth = source.BorderWidth;
            }
            if (overwrite || !StringHelpers.IsNonEmpty(CssClass))
			{
				CssClass = source.CssClass;
            }
            if (overwrite || ForeColor == System.Drawing.Color.Empty)
            {
                ForeColor = source.ForeColor;
            }
            if (overwrite || Width == System.Web.UI.WebControls.Unit.Empty)
            {
                Width = source.Width;
            }
            if (overwrite || Height == System.Web.UI.WebControls.Unit.Empty)
            {
                Height = source.Height;
            }
            if (overwrite || TextBoxStyle.IsEmpty)
            {
				TextBoxStyle.Assign(source.TextBoxStyle);
            }
            if (overwrite || BorderImages.IsEmpty)
            {
				BorderImages.CopyFrom(source.BorderImages);
            }
            if (overwrite || !StringHelpers.IsNonEmpty(Hint))
            {
				Hint = source.Hint;
            }
            PromptChar = source.PromptChar;
            if (overwrite || Segments.Count == 0)
            {
                Segments.Clear();
                foreach (MaskedEditSegment sourceSegment in source.Segments)
                {
                    Segments.Add(sourceSegment.Clone());
                }
            }
		}
		
		/// <summary>
		/// Registers this control's renderer, makes a preview copy with the same style and ID, and
		/// returns the copy's static rendering as an HTML string. Both writers are flushed before
		/// the builder is read.
		/// </summary>
		protected internal override string GetFallbackContent() {
			
			DesignerServices.PropertyFilterHost.RegisterRenderer ( this, (IStyledRenderer)GetState() );
			
			MaskedEdit copy=(MaskedEdit)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
			CopyStyleAndId(this,copy);
			copy.UpdateDesignMode();
			
			StringBuilder builder=new StringBuilder();
			System.IO.StringWriter writer=new System.IO.StringWriter(builder);
			HtmlTextWriter htmlWriter=new HtmlTextWriter(writer);
			copy.GetRenderer().Render(htmlWriter,true);
			htmlWriter.Flush();
			writer.Flush();
			return builder.ToString();
		}
	}
}
