/*
 * Server-side web control that shows a task's progress as an HTML table and runs a long server
 * task inside a postback. Settings live in a state bag keyed by the private SettingKey values:
 * reads go through GetReadState with a default, writes go through GetWriteState, and the Minimum,
 * Maximum and Value setters clamp against each other. On a postback, RaisePostBackEvent makes a
 * task id and RunTaskCore writes headers, registers a TaskState in a static shared table, and
 * raises the global created handler and the instance RunTask handlers before writing closing
 * content. Handlers call ProgressTaskEventArgs.UpdateProgress to stream progress and raise the
 * global progress handler. Skin values fill unset properties in RegisterClientState before image
 * paths and button IDs are resolved, and a static timer drops TaskState entries not touched for
 * ten minutes.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Collections;
using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// An ProgressBar is a graphical component that provides information about the status of a given task. 
	/// </summary>
	[
	Designer(typeof(ProgressBarDesigner)),
	TypeConverter(typeof(BorderImagesConverter))
	,ToolboxData("<{0}:ProgressBar runat=\"server\" Width=\"250px\"></{0}:ProgressBar>")
	,Description("A ProgressBar is a graphical component that provides information about the status of a given task.")
	,ToolboxBitmap(typeof(VELTELIX.Web.ProgressBar),"ProgressBar.bmp")
	,PersistChildren(false)
	,ParseChildren(true)
	]
	public class ProgressBar : WebControl,IAvailable,IPostBackEventHandler
	{
		#region Variables
		/// <summary>
		/// Defaults returned when the bag holds no Maximum or Minimum; the setters also pass them
		/// as the default argument of SetInt.
		/// </summary>
		private const int defaultMaximum = 100; 
		private const int defaultMinimum = 0;
		/// <summary>
		/// State node over the key range from SettingKey.Geometry to SettingKey.Trailer, -6 through
		/// 11; every property below reads and writes through it.
		/// </summary>
		private PairedStateNode stateNode;
		
		#endregion

		#region Properties
		/// <summary>
		/// Read access: the bag is handed to the static SerializableStateBag getters together with
		/// a default, so each lookup supplies its own fallback value.
		/// </summary>
		private SerializableStateBag GetReadState()
		{
			return stateNode.State;
		}

		/// <summary>
		/// Write access goes through EnsuredState, and every setter uses this path rather than
		/// GetReadState.
		/// </summary>
		private SerializableStateBag GetWriteState()
		{
			return stateNode.EnsuredState;
		}

		/// <summary>
		/// Returns the node the constructor built over the base part.
		/// </summary>
		protected override PairedStateNode GetPart()
		{
			return stateNode;
		}

		public ProgressBar()
			: base(HtmlTextWriterTag.Table, typeof (IPollingRenderer))
		{
			// Must be assigned before any property getter runs, since all of them read stateNode.
			stateNode = new PairedStateNode(base.GetPart(), (int)SettingKey.Geometry, (int)SettingKey.Trailer);
			// OnTaskTimeout is handed to the lifecycle's timer; it expects the timer state to be a
			// task id string in Guid form.
			GetLifecycle().StartTimer(new TimerCallback(OnTaskTimeout));
		}

		/// <summary>
		/// Gets or sets the URL of the background image for the left edge of the progess bar.
		/// </summary>
		[
		DefaultValue((string)null),
		Description("Gets or sets the URL of the background image for the left edge of the progess bar."),
		Editor(typeof(ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor))
		]
		public string BackgroundImageLeft
		{
			// The four image properties store raw URLs; RegisterClientState later replaces each
			// with the result of ResolveImagePath.
			get { return SerializableStateBag.GetString(GetReadState(),(int)SettingKey.BackgroundImageLeft2,(string)null); }
			set { GetWriteState().SetString((int)SettingKey.BackgroundImageLeft2,value,null); }
		}
		
		/// <summary>
		/// Gets or sets the URL of the background image for the progess bar.
		/// </summary>
		[
		DefaultValue((string)null),
		Description("Gets or sets the URL of the background image for the progess bar."),
		Editor(typeof(ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor))
		]
		public string BackgroundImage
		{
			get { return SerializableStateBag.GetString(GetReadState(),(int)SettingKey.BackgroundImage2,(string)null); }
			set { GetWriteState().SetString((int)SettingKey.BackgroundImage2,value,null); }
		}
		
		/// <summary>
		/// Gets or sets the URL of the background image for the right edge of the progess bar.
		/// </summary>
		[
		DefaultValue((string)null),
		Description("Gets or sets the URL of the background image for the right edge of the progess bar."),
		Editor(typeof(ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor))
		]
		public string BackgroundImageRight
		{
			get { return SerializableStateBag.GetString(GetReadState(),(int)SettingKey.BackgroundImageRight2,(string)null); }
			set { GetWriteState().SetString((int)SettingKey.BackgroundImageRight2,value,null); }
		}

		/// <summary>
		/// Gets or sets the URL of the image for the progess indicator.
		/// </summary>
		[
		DefaultValue((string)null),
		Description("Gets or sets the URL of the image for the progess indicator."),
		Editor(typeof(ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor))
		]
		public string IndicatorImage
		{
			get { return SerializableStateBag.GetString(GetReadState(),(int)SettingKey.IndicatorImage2,(string)null); }
			set { GetWriteState().SetString((int)SettingKey.IndicatorImage2,value,null); }
		}
		
		/// <summary>
		/// Gets or sets the minimum incrementing width (in pixel) of the indicator image when the indicator is advancing to a new position.
		/// </summary>
		[
		DefaultValue(int.MinValue),
		TypeConverter(typeof(PixelValueConverter)),
		Description("Gets or sets the minimum incrementing width (in pixel) of the indicator image when the indicator is advancing to a new position."),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public int IndicatorIncrement
		{
			// int.MinValue is the unset marker that FirstSet(int, int) recognises, so a skin value
			// is used in its place.
			get { return SerializableStateBag.GetInt (GetReadState(),(int)SettingKey.IndicatorIncrement2);}
			set { 
				// Any other value below 1 is raised to 1: setting 0 or -5 stores 1, while
				// int.MinValue is kept as the unset marker.
				if (value != int.MinValue && value < 1) value = 1;
				GetWriteState() [(int)SettingKey.IndicatorIncrement2] = value;}
		}
		
		/// <summary>
		/// Gets or sets whether indicator image should be repeated or moved. 
		/// </summary>
		[
		DefaultValue(typeof(NullableBool), "Null"),
		Description("Gets or sets whether indicator image should be repeated or moved."),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public NullableBool RepeatIndicatorImage
		{
			// Stored as the enum's int value; NullableBool.Null is the default and is what
			// OnPrepareRender treats as unset.
			get { return (NullableBool)SerializableStateBag.GetInt (GetReadState(),(int)SettingKey.RepeatIndicatorImage2,(int)NullableBool.Null);}
			set {GetWriteState() [(int)SettingKey.RepeatIndicatorImage2] = (int)value;}
		}

		/// <summary>
		/// Gets or sets the color of the ProgressBar's indicator. 
		/// </summary>
		[
		DefaultValue(typeof(Color),""),
		Description("Gets or sets the color of the ProgressBar's indicator.")
		]
		public Color IndicatorColor
		{
			get 
			{
				string color = SerializableStateBag.GetString (GetReadState(),(int)SettingKey.IndicatorColor2);
				// The colour is persisted as a string via InlineStyle.ColorToString and parsed
				// back on each read.
				return InlineStyle.ParseColor (color);
			}
			set {GetWriteState() [(int)SettingKey.IndicatorColor2] = InlineStyle.ColorToString (value);}
		}
		
		/// <summary>
		/// Gets or sets the maximum value of the range of the ProgressBar.
		/// </summary>
		[
		DefaultValue(defaultMaximum),
		Description("Gets or sets the maximum value of the range of the ProgressBar."),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public int Maximum
		{
			get 
			{
				return SerializableStateBag.GetInt (GetReadState(),(int)SettingKey.Maximum2,defaultMaximum);
			}
			set {
				// Keeps Maximum strictly above Minimum: with Minimum 10, setting 5 stores 11.
				// Value is not re-clamped here.
				if (value <= Minimum) value = Minimum + 1;
				GetWriteState().SetInt ((int)SettingKey.Maximum2,value,defaultMaximum);}
		}

		/// <summary>
		/// Gets or sets the minimum value of the range of the ProgressBar.
		/// </summary>
		[
		DefaultValue(defaultMinimum),
		Description("Gets or sets the minimum value of the range of the ProgressBar."),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public int Minimum
		{
			get 
			{
				return SerializableStateBag.GetInt (GetReadState(),(int)SettingKey.Minimum2,defaultMinimum);
			}
			set {
				// The value is first pulled below Maximum, then floored at zero: with Maximum 100,
				// setting 150 stores 99 and setting -3 stores 0.
				if (value > Maximum) value = Maximum - 1;
				if (value < 0) value = 0;
				GetWriteState().SetInt ((int)SettingKey.Minimum2,value,defaultMinimum);
				// After storing, Value is raised to the new Minimum if it lies below it, e.g.
				// Value 5 becomes 20 when Minimum is set to 20.
				if (Value < Minimum) Value = Minimum;}
		}

		/// <summary>
		/// Gets or sets the current position of the ProgressBar. 
		/// </summary>
		[
		DefaultValue(0),
		Description("Gets or sets the current position of the ProgressBar."),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public int Value
		{
			get 
			{
				return SerializableStateBag.GetInt (GetReadState(),(int)SettingKey.CurrentValue,0);
			}
			set {
				// Clamps into [Minimum, Maximum]: with 0..100, 120 stores 100 and -7 stores 0.
				if (value > Maximum) value = Maximum;
				if (value < Minimum) value = Minimum;
				GetWriteState().SetInt ((int)SettingKey.CurrentValue,value,0);}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display the currently completed percentage text at the center of the ProgressBar. 
		/// </summary>
		[
		DefaultValue(false),
		Description("Gets or sets a value indicating whether to display the currently completed percentage text at the center of the ProgressBar."),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public bool ShowPercentage
		{
			get 
			{
				// Stored as 1 or 0 with default 0, so a missing entry reads as false.
				return 0!=SerializableStateBag.GetInt (GetReadState(),(int)SettingKey.ShowPercentage2,0);
			}
			set {GetWriteState().SetInt ((int)SettingKey.ShowPercentage2,value?1:0,0);}
		}

		/// <summary>
		/// Gets or sets a value indicating whether validation is performed when the progress bar triggers RunTask event. 
		/// </summary>
		[
		DefaultValue(true),
		Description("Gets or sets a value indicating whether validation is performed when the progress bar triggers RunTask event.")
		]
		public bool CausesValidation
		{
			get 
			{
				// Same int encoding but with default 1, so a missing entry reads as true.
				return 0!=SerializableStateBag.GetInt (GetReadState(),(int)SettingKey.CausesValidation2,1);
			}
			set 
			{
				GetWriteState().SetInt ((int)SettingKey.CausesValidation2,value?1:0,1);}
		}

		#region StartTaskButton-StopTaskButton
		/// <summary>
		/// Gets or sets the ID of the button that starts a server side task.
		/// </summary>
		[
		DefaultValue((string)null),
		Description("Gets or sets the ID of the button that starts a server side task."),
		Editor(typeof(ButtonIdEditor),typeof(UITypeEditor))
		]
		public string StartTaskButton
		{
			get 
			{
				// Holds the server ID chosen at design time until AssignID overwrites it with the
				// button's ClientID during RegisterClientState.
				return SerializableStateBag.GetString (GetReadState(),(int)SettingKey.StartTaskButton2,(string)null);
			}
			set {GetWriteState().SetString ((int)SettingKey.StartTaskButton2,value,null);}
		}

		/// <summary>
		/// Gets or sets the ID of the button that stops a server side task.
		/// </summary>
		[
		DefaultValue((string)null),
		Description("Gets or sets the ID of the button that stops a server side task."),
		Editor(typeof(ButtonIdEditor),typeof(UITypeEditor))
		]
		public string StopTaskButton
		{
			get 
			{
				return SerializableStateBag.GetString (GetReadState(),(int)SettingKey.StopTaskButton2,(string)null);
			}
			set {GetWriteState().SetString ((int)SettingKey.StopTaskButton2,value,null);}
		}

		#endregion StartTaskButton-StopTaskButton

		/// <summary>
		/// Gets or sets the name of the client side function that is called when the ProgressBar's value has changed. 
		/// </summary>
		[
		DefaultValue((string)null),
		Description("Gets or sets the name of the client side function that is called when the ProgressBar's value has changed."),
		Editor(typeof(ButtonIdEditor), typeof(System.Drawing.Design.UITypeEditor))
		]
		public string ClientSideOnValueChanged
		{
			get 
			{
				return SerializableStateBag.GetString (GetReadState(),(int)SettingKey.ClientSideValueChangedName,(string)null);
			}
			set {GetWriteState().SetString ((int)SettingKey.ClientSideValueChangedName,value,null);}
		}
		#region ClientSideOnTaskDone
		/// <summary>
		/// Gets or sets the name of the client side function that is called when the current task is done.
		/// </summary>
		[
		DefaultValue((string)null)
		]
		public string ClientSideOnTaskDone
		{
			get 
			{
				return SerializableStateBag.GetString (GetReadState(),(int)SettingKey.ClientSideTaskDoneName,(string)null);
			}
			set {GetWriteState().SetString ((int)SettingKey.ClientSideTaskDoneName,value,null);}
		}
		#endregion ClientSideOnTaskDone

		/// <summary>
		/// Gets or sets the ID of the skin applied to the control.
		/// </summary>
		[
		System.ComponentModel.Browsable(true)
		]
		public override string ControlSkinID
		{
			get
			{
				return base.ControlSkinID;
			}
			set
			{
				base.ControlSkinID = value;
			}
		}
		#endregion
		
		#region Task Notify
		/// <summary>
		/// Static, so one set of handlers is shared by every ProgressBar in the application domain.
		/// </summary>
		private static event ProgressTaskEventHandler taskCreated;
		private static event ProgressTaskEventHandler taskProgressed;
		private static event ProgressTaskEventHandler taskStopped;
		/// <summary>
		/// Registers the global notify.
		/// </summary>
		public static void RegisterTaskNotify(ProgressTaskEventHandler taskCreatedHandler, ProgressTaskEventHandler taskProgressedHandler, ProgressTaskEventHandler taskStoppedHandler)
		{
			// Plain assignment: each call replaces all three handlers, and passing null clears
			// one.
			taskCreated = taskCreatedHandler;
			taskProgressed = taskProgressedHandler;
			taskStopped = taskStoppedHandler;
		}
		/// <summary>
		/// Timer callback that stops a task once: a task already at State 2, or no longer in the
		/// table, raises nothing. The stop args are built from id, progress and data with a null
		/// sender, so their IsStopped reads true.
		/// </summary>
		private static void OnTaskTimeout(object state)
		{
			Guid taskID = new Guid((string)state);
			TaskState info = TaskState.FindTask(taskID);
			if (info != null && info.State != 2)
			{
				info.State = 2;
				ProgressTaskEventArgs args = new ProgressTaskEventArgs(taskID,info.Progress, info.Data);
				if (taskStopped != null) taskStopped(null,args);
			}
		}
		internal void RaiseTaskProgressed(ProgressTaskEventArgs e)
		{
			// The sender is the bar on which the task runs.
			if (taskProgressed != null) taskProgressed(this,e);
		}
		private event ProgressTaskEventHandler runTask;

		/// <summary>
		/// Occurs when a server side task is running.
		/// </summary>
		public event ProgressTaskEventHandler RunTask
		{
			add { runTask += value; }
			remove { runTask -= value; }
		}
		/// <summary>
		/// The control reports itself available only while at least one RunTask handler is
		/// attached.
		/// </summary>
		bool App.Internal.IAvailable.IsAvailable() { return runTask != null; }

		private void RunTaskCore(Guid taskid)
		{
			// Headers are written before any handler runs, so progress written by UpdateProgress
			// follows them in the same response.
			GetLifecycle(). WriteHeaders (Page.Response);
			// Constructing the TaskState registers it in the shared table, where OnTaskTimeout can
			// find it by id.
			TaskState info = new TaskState(taskid);
			try
			{
				// raise events
				ProgressTaskEventArgs args = new ProgressTaskEventArgs(this,info,Page.Response);
				// The global created handler fires before the instance RunTask handlers, with the
				// same args object, so both see the same task.
				if (taskCreated != null) taskCreated(this,args);
				if (runTask != null) runTask(this,args);
			}
			finally
			{
				// end the task
				info.State = 1;
				GetLifecycle(). WriteContent (Page.Response,info.TaskId.ToString());
			}
		}
		/// <summary>The control's own setting when it has one, else the skin's.</summary>
		private static string FirstSet(string own, string skin) { return StringHelpers.IsNonEmpty(own) ? own : skin; }
		/// <summary>
		/// Color.Empty is the unset marker for colours.
		/// </summary>
		private static System.Drawing.Color FirstSet(System.Drawing.Color own, System.Drawing.Color skin) { return own.IsEmpty ? skin : own; }
		/// <summary>
		/// int.MinValue is the unset marker, matching IndicatorIncrement's default.
		/// </summary>
		private static int FirstSet(int own, int skin) { return own != int.MinValue ? own : skin; }

		internal IPollingRenderer GetLifecycle()
		{
			// Casts the control's state object; one that is not an IPollingRenderer makes the cast
			// throw InvalidCastException.
			return (IPollingRenderer) GetState();
		}
		#endregion
		#region overriding methods

		protected internal override string GetFallbackContent()
		{
			// Design-time path: registers this control's renderer with the designer property
			// filter host before a preview copy is built.
			DesignerServices.PropertyFilterHost.RegisterRenderer(this,(IStyledRenderer)GetState());
			ProgressBar newControl = (ProgressBar)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
			// Save control specific information to the new object 
			CopyStyleAndId(this, newControl);
			newControl.UpdateDesignMode();

			return newControl.GetLifecycle().GetTagName8 ();
		}

		#region RegisterClientState
		protected override void RegisterClientState()
		{
			// Skin values are merged first, so skin-supplied image URLs are also resolved by the
			// ResolveImagePath calls below.
			OnPrepareRender(true);
			base.RegisterClientState();
			this.BackgroundImage = ResolveImagePath(this.BackgroundImage);
			this.BackgroundImageLeft = ResolveImagePath(this.BackgroundImageLeft);
			this.BackgroundImageRight = ResolveImagePath(this.BackgroundImageRight);
			this.IndicatorImage = ResolveImagePath(this.IndicatorImage);
			// Start button first, then stop button; each call swaps a stored server ID for the
			// target's ClientID.
			AssignID(true);
			AssignID(false);

		}
		private void AssignID(bool startButton)
		{
			string id = startButton?this.StartTaskButton:this.StopTaskButton;
			if (StringHelpers.IsNonEmpty(id))
			{
				// Looked up in the naming container, so the ID must be a server ID in that
				// container; a missing control or one that is not a WebControl leaves the stored
				// ID as is.
				System.Web.UI.Control objCtrl = this.NamingContainer.FindControl(id);
				if (objCtrl is System.Web.UI.WebControls.WebControl)
				{
					System.Web.UI.WebControls.WebControl webCtrl = (System.Web.UI.WebControls.WebControl)objCtrl;
					// Returning false from onclick cancels the button's default browser action, so
					// a click does not submit the form by itself.
					webCtrl.Attributes["onclick"] = "return false;";
					// From here on the property returns the client ID rather than the server ID.
					GetWriteState().SetString ((startButton?(int)SettingKey.StartTaskButton2:(int)SettingKey.StopTaskButton2),objCtrl.ClientID,null);
				}
			}
		}
		#endregion RegisterClientState

		#region CopyFrom
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CopyFrom(ProgressBar src)
		{	
			// Height and the image, colour and indicator settings overwrite whatever this control
			// held.
			Height = src.Height;	
			BackgroundImage = src.BackgroundImage;
			BackgroundImageLeft = src.BackgroundImageLeft;
			BackgroundImageRight = src.BackgroundImageRight;
			IndicatorImage = src.IndicatorImage;
			IndicatorColor = src.IndicatorColor;
			IndicatorIncrement = src.IndicatorIncrement;
			RepeatIndicatorImage = src.RepeatIndicatorImage;
			ShowPercentage = src.ShowPercentage;

			// Maximum, then Minimum, then Value, since each setter clamps against the others:
			// copying Min 150, Max 200 onto a bar at 0..100 sets Max 200 first, so Min 150 is
			// accepted; the reverse order would clamp Minimum to 99.
			Maximum = src.Maximum;
			Minimum = src.Minimum;
			Value = src.Value;  

			this.BorderImages.CopyFrom(src.BorderImages);

			// Border settings are copied only where this control has none of its own.
			if (this.BorderColor == Color.Empty) this.BorderColor = src.BorderColor;
			if (this.BorderWidth == System.Web.UI.WebControls.Unit.Empty) this.BorderWidth = src.BorderWidth;
			if (this.BorderStyle == System.Web.UI.WebControls.BorderStyle.NotSet) this.BorderStyle = src.BorderStyle;
		}
		#endregion CopyFrom
	
		#region Overriding
		protected override void OnPrepareRender(bool permitReset)
		{
			// Skins are merged only when permitReset is true, as in RegisterClientState; the
			// OnPreRender call passes false and returns here.
			if ( !permitReset ) return;
			string strSkinId = ControlSkinID;
			if ( StringHelpers.IsNonEmpty(strSkinId) )
			{
				// "None" is the skin ID that opts out of skinning.
				if (strSkinId != "None")
				{
					ProgressBar objSkin = ProgressBarSkins.GetProgressBar(strSkinId);
					// An unknown skin ID changes nothing.
					if (objSkin!=null)
					{
						// Each unset property takes the skin's value and set properties keep their
						// own; range, Value and ShowPercentage are not taken from the skin.
						if (Height==Unit.Empty) Height =  objSkin.Height;
						BackgroundImage = FirstSet(BackgroundImage,objSkin.BackgroundImage);
						BackgroundImageLeft = FirstSet(BackgroundImageLeft,objSkin.BackgroundImageLeft);
						BackgroundImageRight = FirstSet(BackgroundImageRight,objSkin.BackgroundImageRight);
						IndicatorImage = FirstSet(IndicatorImage,objSkin.IndicatorImage);
						IndicatorColor = FirstSet(IndicatorColor,objSkin.IndicatorColor);
						IndicatorIncrement = FirstSet(IndicatorIncrement,objSkin.IndicatorIncrement);
					
						if (this.RepeatIndicatorImage == NullableBool.Null) this.RepeatIndicatorImage = objSkin.RepeatIndicatorImage;
					}
				}
			}
					
		}
		
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			OnPrepareRender(false);
			GetLifecycle(). Validate ();
		}
		
		/// <summary>
		/// Writes nothing; the control's markup is produced by RenderBody.
		/// </summary>
		protected override void RenderControlContent(HtmlTextWriter writer, bool isChildControl)
		{
		}
		
		protected override void RenderBody(HtmlTextWriter writer)
		{
			// Output order: header, style sheet, id attribute, the lifecycle's main rendering,
			// then FireUnload.
			GetLifecycle(). RenderHeader (writer);
			RenderStyleSheet (writer);
			AddIdAttribute (writer);
			GetLifecycle().Render (writer);
			FireUnload(writer);
		}

		internal override string[] GetStyleClasses()
		{
			// The design-time style list is the set of registered skin names.
			return ProgressBarSkins.GetSkinNames();
		}
		
		#region HasStyleSettings
		protected override bool HasStyleSettings()
		{
			if (base.HasStyleSettings())
				return true;
			// ControlStyle is read only when already created, since reading ControlStyle in
			// ASP.NET creates it.
			if (ControlStyleCreated)
			{
				System.Web.UI.WebControls.Style controlStyle = ControlStyle;	
				if (controlStyle.BackColor != Color.Empty) return true;		
				if (controlStyle.BorderColor != Color.Empty) return true;		
				if (controlStyle.BorderStyle != System.Web.UI.WebControls.BorderStyle.NotSet) return true;		
				if (controlStyle.BorderWidth != Unit.Empty) return true;		
				if (StringHelpers.IsNonEmpty(controlStyle.CssClass)) return true;		
				if (controlStyle.ForeColor != Color.Empty) return true;
				// The three background images count as style settings; IndicatorImage and
				// IndicatorColor do not.
				if (StringHelpers.IsNonEmpty(BackgroundImage)) return true;		
				if (StringHelpers.IsNonEmpty(BackgroundImageLeft)) return true;		
				if (StringHelpers.IsNonEmpty(BackgroundImageRight)) return true;		

			}

			return false;
			
		}
		#endregion HasStyleSettings
		#endregion Overriding
		#endregion overriding methods

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			// The event argument is ignored; every postback starts a task under a fresh Guid.
			System.Guid taskid = System.Guid.NewGuid();
			this.RunTaskCore(taskid);
		}
		/// <summary>
		/// Design-time dropdown for the button ID properties, listing the IDs of Button, LinkButton
		/// and ImageButtonInfo controls in the edited control's naming container.
		/// </summary>
		internal class ButtonIdEditor : SortedDropDownEditor
		{
			#region method overloading
			protected override void PopulateItems(TypeEditContext pctx, System.Collections.ArrayList arr)
			{
				System.Web.UI.Control ctrl = pctx.Component as Control;
				// A component that is not a Control leaves the list empty.
				if (ctrl == null ) return;
				System.Web.UI.Control namingctrl = ctrl.NamingContainer;
				System.Collections.ArrayList all = new System.Collections.ArrayList(); 
				all.AddRange(ControlSearch. FindControlsOfType (namingctrl,typeof(System.Web.UI.WebControls.Button)));
				all.AddRange(ControlSearch. FindControlsOfType (namingctrl,typeof(System.Web.UI.WebControls.LinkButton)));
				all.AddRange(ControlSearch. FindControlsOfType (namingctrl, typeof (ImageButtonInfo)));

				foreach (System.Web.UI.Control ctlr in all)
				{
					string id =ctlr.ID;
					// Controls without an ID are skipped, since AssignID could not find them with
					// FindControl.
					if (StringHelpers.IsNonEmpty(id))
						arr.Add(id);
				}
			}
			#endregion method overloading
		}
		/// <summary>
		/// Per-task record shared between the request running the task and the timer callbacks,
		/// kept in a static Hashtable keyed by task id; each access to the table shown here holds a
		/// Monitor lock on it.
		/// </summary>
		internal class TaskState
		{
			public Guid TaskId;
			/// <summary>
			/// 2 is read as stopped by OnTaskTimeout and ProgressTaskEventArgs.IsStopped; the
			/// constructor and RunTaskCore's finally block set 1.
			/// </summary>
			public int State;
			public int Progress;
			public string Data;
			// list of task info
			private static Hashtable tasks;
			/// <summary>
			/// Held in a static field so the cleanup timer stays referenced.
			/// </summary>
			private static System.Threading.Timer cleanupTimer;
			private const int TaskLifetime = 5*60*1000; // stale tasks are removed every 5 minutes

			static TaskState()
			{
				tasks = new Hashtable();
				tasks = new Hashtable();
				// First sweep after TaskLifetime ms (300000, five minutes), then at that interval.
				cleanupTimer = new System.Threading.Timer(new System.Threading.TimerCallback(cleanup),null,TaskLifetime,TaskLifetime);
			}

			// clean up the stale task in the hash table
			private static void cleanup(object state) 
			{
				Hashtable hash = tasks; 
				System.Threading.Monitor.Enter (hash); 
				try
				{
					// Keys are copied to an array first because a Hashtable cannot be changed
					// while its keys are being enumerated.
					Guid[] ids = new Guid[tasks.Count];
					tasks.Keys.CopyTo (ids,0);
					for (int i = 0;i<ids.Length;i++) 
					{
						TaskState task = (TaskState)tasks[ids[i]];
						if (task != null) 
						{
							// Expiry uses the last Touch time, so a task is removed on the first
							// sweep after ten minutes without a Touch.
							if  (task.IsExpired) tasks.Remove (ids[i]);
						}
					}
				} 
				finally 
				{
					System.Threading.Monitor.Exit (hash);
				}
			}

			public TaskState (Guid taskID)
			{
				this.TaskId = taskID;
				this.State = 1;
				// Touch stamps the creation time, so a new task is not expired on the next sweep.
				this.Touch();


				// add this task to list
				Hashtable hash = tasks; 
				System.Threading.Monitor.Enter (hash); 
				try
				{
					// A duplicate id replaces the earlier entry.
					tasks[TaskId] = this;
				} 
				finally 
				{
					System.Threading.Monitor.Exit (hash);
				}
			}

			public static TaskState FindTask (Guid taskID)
			{
				// get the task from list
				Hashtable hash = tasks; 
				System.Threading.Monitor.Enter (hash); 
				try
				{
					// An unknown or already removed id gives null, which OnTaskTimeout checks.
					return (TaskState)tasks[taskID];
				} 
				finally 
				{
					System.Threading.Monitor.Exit (hash);
				}
			}

			// update last access time
			public void Touch()
			{
				this.accesstime = DateTime.Now;
			}

			// check if this task is stale
			public bool IsExpired 
			{
				get 
				{
					// Ten minutes by local DateTime.Now: a task touched at minute 0 is expired
					// once more than ten minutes have passed.
					return (DateTime.Now - accesstime > new TimeSpan(0,0,10,0,0));
				}
			}
			private DateTime accesstime;
		}

		private enum SettingKey : int
		{
			/// <summary>
			/// Geometry and Trailer bound the key range given to the state node; the setting keys
			/// lie strictly between them.
			/// </summary>
			Geometry = -6, BackgroundImage2 = -5, BackgroundImageLeft2 = -4, BackgroundImageRight2 = -3, IndicatorColor2 = -2, ShowPercentage2 = -1, 
			IndicatorIncrement2 = 0, IndicatorImage2 = 1, Maximum2 = 2, Minimum2 = 3, CurrentValue = 4, RepeatIndicatorImage2 = 5, 
			StartTaskButton2 = 6, StopTaskButton2 = 7, ClientSideValueChangedName = 8, ClientSideTaskDoneName = 9, CausesValidation2 = 10, Trailer = 11
		}
	}

	/// <summary>
	/// Used for ProgressBar's events.
	/// </summary>
	public class ProgressTaskEventArgs : EventArgs
	{
		/// <summary>
		/// Live-task fields, set by the first constructor while RunTaskCore is running.
		/// </summary>
		private ProgressBar progressBar;
		private ProgressBar.TaskState info;
		private System.Web.HttpResponse httpResponse;
		
		/// <summary>
		/// Snapshot fields, set by the second constructor for notifications raised outside a
		/// running request, such as OnTaskTimeout.
		/// </summary>
		private System.Guid taskId;
		private int newValue;
		private string extraData;

		internal ProgressTaskEventArgs(ProgressBar progressBar, ProgressBar.TaskState info, System.Web.HttpResponse httpResponse)
		{
			this.progressBar = progressBar;
			this.info = info;
			this.httpResponse = httpResponse;
		}
		internal ProgressTaskEventArgs(System.Guid taskId, int newValue, string extraData)
		{
			this.taskId = taskId;
			this.newValue = newValue;
			this.extraData = extraData;
		}
		/// <summary>
		/// Gets the task's ID.
		/// </summary>
		public System.Guid TaskID
		{
			// Each property reads the live TaskState when present, else the snapshot field.
			get{return (info==null?taskId:info.TaskId);}
		}
		/// <summary>
		/// Gets a value indicating whether the task is stopped (by calling StopTask function or the user interrupted) or not.
		/// </summary>
		public bool IsStopped
		{
			// A snapshot is always reported as stopped.
			get{return (info==null || info.State == 2);}
		}
		/// <summary>
		/// Gets the task's current value.
		/// </summary>
		public int Value
		{
			get{return (info==null?this.newValue:info.Progress);}
		}
		/// <summary>
		/// Gets extra data passed from the server side code.
		/// </summary>
		public string ExtraData
		{
			get{return (info==null?this.extraData:info.Data);}
		}
		/// <summary>
		/// Updates the task's progress.
		/// </summary>
		/// <returns>Always true.</returns>
		public bool UpdateProgress(int newValue, string extraData)
		{
			if (this.info != null) 
			{
				// Progress is written to the response first, then mirrored into the shared
				// TaskState, then the global progress handler fires with these args.
				progressBar.GetLifecycle().WriteProgress (this.httpResponse,TaskID.ToString(),newValue,extraData);
				info.Progress = newValue;
				info.Data = extraData;
				progressBar.RaiseTaskProgressed (this);
				return true;
			}
			else 
			{
				// In snapshot mode nothing is written or stored.
				return true;
			}
		}
		/// <summary>
		/// Updates the task's progress.
		/// </summary>
		public void UpdateProgress(int newValue)
		{
			// Passes null as extra data.
			UpdateProgress(newValue,(string)null);
		}
	}
}

namespace App.Internal {
	
	/// <summary>
	/// ToolboxItem(false) keeps these classes out of the designer toolbox; CalendarStub adds no
	/// members beyond a parameterless constructor.
	/// </summary>
	[ToolboxItem(false)]
	public class CalendarStub : VELTELIX.Web.Calendar 
	{
		public CalendarStub(){
		}
	}
	[ToolboxItem(false)]
	public class PlaceholderTableControlA : VELTELIX.Web.WebControl 
	{
		private PairedStateNode stateNode;
		/// <summary>
		/// Returns null, since the constructor sets stateNode to null.
		/// </summary>
		protected override PairedStateNode GetPart()
		{
			return stateNode;
		}
		public PlaceholderTableControlA() : base(System.Web.UI.HtmlTextWriterTag.Table,typeof(IStyledRenderer))
		{
			stateNode = null;
		}
	}
	[ToolboxItem(false)]
	public class PlaceholderTableControlB : VELTELIX.Web.WebControl {
		private PairedStateNode stateNode;
		protected override PairedStateNode GetPart()
		{
			return stateNode;
		}
		/// <summary>
		/// Same shape as PlaceholderTableControlA: table tag, IStyledRenderer and a null state
		/// node.
		/// </summary>
		public PlaceholderTableControlB() : base(System.Web.UI.HtmlTextWriterTag.Table,typeof(IStyledRenderer))
		{
			stateNode = null;
		}	
	}
	[ToolboxItem(false)]
	public class PlaceholderTableControlC : VELTELIX.Web.WebControl {
		private PairedStateNode stateNode;
		protected override PairedStateNode GetPart()
		{
			return stateNode;
		}
		/// <summary>
		/// Same shape again: table tag, IStyledRenderer and a null state node returned by GetPart.
		/// </summary>
		public PlaceholderTableControlC() : base(System.Web.UI.HtmlTextWriterTag.Table,typeof(IStyledRenderer))
		{
			stateNode = null;
		}
	}
}
