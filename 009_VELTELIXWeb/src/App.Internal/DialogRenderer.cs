/*
 * Renders a Dialog host control as nested HTML tables: a header row with title, icon and min/close
 * buttons, a content cell, an optional footer row holding message-box buttons or footer
 * HTML/template, and a resize grip. Render buffers the output and hands off to RenderBody, which
 * reads the mode flag from IsDesignMode(), fills the shared messageSpec field for MsgBox hosts,
 * then calls RenderTable. RenderTable calls RenderHeaderRow, RenderContent, RenderFooter and
 * RenderResizeGrip in document order. messageSpec must be set before RenderTable, because the
 * footer decision, the header title and the content branch all read it. Outside design mode the
 * dialog is hidden and a client init script follows the markup.
 */
namespace App.Internal
{
	using System ;
	using System.Drawing;
	using System.Web ;
	using System.Web.UI ;
	using System.Web.UI.HtmlControls ;
	using System.Web.UI.WebControls ;
	using System.IO;
	using System.Text;
	using System.Xml.XPath ;
	using System.Xml.Xsl ;
	using System.Resources ;
	using System.Security.Permissions ;

	using VELTELIX.Base ;
	using VELTELIX.Base.UI ;
	// using VELTELIX.Base.UI.Design ; (a namespace of the designer assembly, not used here)
	using VELTELIX.Web ;

	/// <summary>
	/// Every member reaches the control through HostControl, using DialogControl for the typed
	/// cast.
	/// </summary>
	internal class DialogRenderer : WebControlAdapter , ITextRenderer , IStyledRenderer, IDialogRenderer {
		/// <summary>
		/// A host that is not a Dialog makes this cast throw InvalidCastException.
		/// </summary>
		private VELTELIX.Web.Dialog DialogControl
		{
			get
			{
				return (VELTELIX.Web.Dialog)HostControl ;
			}
		}

		/// <summary>
		/// Assigned in RenderBody only when the host is a MsgBox; a non-null value switches the
		/// header title, the content and the footer to message-box output. As a field it keeps its
		/// value between renders.
		/// </summary>
		private MessageBoxSpec messageSpec ;

		protected override void ConfigureScripts()
		{
			base.ConfigureScripts();
			#region Include Scripts & Style Sheets
			// The whole block is skipped when the designer property-filter host is attached to
			// this control and the active render host has no output.
			if (!(DesignerServices.PropertyFilterHost.IsAttached(HostControl) && DesignerServices.ActiveRenderHost.Output == null))
			{
				RenderCssFile(DialogControl,false) ;
				AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
				AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
				AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8") ;
				AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
				AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212") ;
				AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97");
				AddScriptFeature("BE4FC493-3396-4151-BB41-B6BB20E37BCF");
				AddScriptFeature("EEDAF886-DA85-4135-9A5F-A76A3C02E6EA") ;
				// The upload-progress and spell-checker dialog types each add their own extra
				// features on top of the common set.
				if (DialogControl is AJAXUploaderProgressDialog )
				{
					AddScriptFeature("FF7E7371-EA62-4D1E-B326-4030B887EE4D");
				}
				if (DialogControl is SpellCheckerDialog )
				{
					AddScriptFeature("2F3A4F4D-8C6F-4FB3-8162-48CF202E59D1");
					AddScriptFeature("04B6D6AB-4703-4C64-A762-1A9D09B7077E");
				}
			}
			#endregion Include Scripts & Style Sheets
		}

		/// <summary>
		/// Resets the host panel (Clear, ClearControls, Finish), renders through Render into an
		/// in-memory StringBuilder and returns the markup. Child controls are cleared before
		/// rendering, so they are gone after the call.
		/// </summary>
		public string GetTagName5()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			StringWriter tw = new StringWriter(sb);
			System.Web.UI.HtmlTextWriter hw = new HtmlTextWriter(tw);

			IPanelControl c = (IPanelControl) HostControl;
			c.Clear() ;
			((IContainerControl)c).ClearControls() ;
			((IRenderableBlock)c).Finish() ;
			
            Render(hw);

			// Both writers are flushed before sb is read, so buffered text reaches the builder.
			hw.Flush();
			tw.Flush();
			string text = sb.ToString();
			return text;
		}

		/// <summary>
		/// All body output goes through scope.HtmlWriter. The using disposes the scope even if
		/// rendering throws.
		/// </summary>
		public void Render( System.Web.UI.HtmlTextWriter writer )
		{
			using (HtmlBufferScope scope = new HtmlBufferScope(writer))
			{
				RenderBody(scope.HtmlWriter) ;
			}
		}

		private void RenderBody( System.Web.UI.HtmlTextWriter writer )
		{
			// True when IsDesignMode() returns false. Each helper receives it and chooses runtime
			// markup (class-based spacing, style names, hidden dialog, init script) or design-time
			// markup (cellspacing attributes, GetClientScript URLs, placeholders).
			bool isModuleDialogResponse = !this.IsDesignMode() ;

			VELTELIX.Web.Dialog c = DialogControl ;
			writer.Write( mbly( isModuleDialogResponse , isModuleDialogResponse ) ) ;

			// The pixel height is read here, before RenderTable clears it. For example, 300.5px
			// becomes "300" and is passed to the init script.
			string height = null ;
			#region Get dialog height
			if( isModuleDialogResponse )
			{
				if( c.Height.Type == System.Web.UI.WebControls.UnitType.Pixel )
				{
					height = ( (int) c.Height.Value ).ToString() ;
				}
			}
			#endregion

			// Becomes the grip image URL. It is rewritten through GetClientScript only in design
			// mode, and only when it is non-empty.
			string resizeUrl = DialogControl.ResizeImageUrl ;
			if( ! isModuleDialogResponse && StringHelpers.IsNonEmpty( resizeUrl ) )
			{
				resizeUrl = GetClientScript( resizeUrl ) ;
			}

			if( isModuleDialogResponse )
				c.Style.Add( "display" , "none" ) ;

			if( DialogControl is VELTELIX.Web.MsgBox )
			{
				#region Update message box property info
				string title = null ;
				// The same text is shown by the design-time placeholder and by the runtime
				// fallback spec.
				string defaultMessage = "Call server side show method or client side msgBox method to display the message box." ;
				if( !isModuleDialogResponse )
				{
					// In design mode a placeholder spec with one OK button is used, so the
					// designer shows the message layout and a footer.
					messageSpec = new MessageBoxSpec( "Title", defaultMessage, title, new VELTELIX.Web.MsgBoxButton[]{
						new VELTELIX.Web.MsgBoxButton( "OK", null, null )
					} );
				}
				else
				{
					// At runtime the spec comes from the state provider. If that returns null, an
					// "Error" spec with the default text is used instead.
					messageSpec = ((IRenderableBlock)DialogControl).GetStateProvider() ;
					if( messageSpec == null )
					{
						messageSpec = new MessageBoxSpec( "Error", defaultMessage, title, new VELTELIX.Web.MsgBoxButton[]{
							new VELTELIX.Web.MsgBoxButton( "OK", null, null )
						} );
					}
				}
				#endregion
			}

			// Render table
			RenderTable( c , writer , isModuleDialogResponse , resizeUrl ) ;
			// The CSS text is written after the closing table tag, inside the buffered output.
			writer.Write( GetCssText() );

			#region Render initialization script
			if( isModuleDialogResponse )
			{
				// Scripts render inline when the host implements IStateOwner (as RegisteredDialog
				// does) or when mbki(writer) is true.
				bool inline = HostControl is IStateOwner || mbki( writer ) ;
				string init = GetScriptBuffer() ;
				ClientScripts.RenderControl(
					this, inline
					, true
					, writer
					, null
					, height
					, "Dialog"
					, init
				) ;
			}
			#endregion
		}
	
		private void RenderTable(
			VELTELIX.Web.Dialog c
			, System.Web.UI.HtmlTextWriter tw
			, bool isModuleDialogResponse
			, string grip
			)
		{
			// Read before the runtime pixel height is cleared below, so the design-time 99%
			// content row still reflects the original height.
			bool setHeight =
				!c.Height.IsEmpty ;

			if( isModuleDialogResponse
				&& c.Height.Type == System.Web.UI.WebControls.UnitType.Pixel )
			{
				// At runtime a pixel height is removed from the control before Render2 is called.
				// RenderBody has already read that value for the init script.
				c.Height = Unit.Empty ;
			}

			// True for any footer HTML or template, and for every MsgBox render, because
			// messageSpec is then non-null.
			bool withFooter =
				StringHelpers.IsNonEmpty( c.FooterHtml )
				|| c.FooterTemplate != null
				|| messageSpec != null ;

			((IPanelControl)c).Render2(tw) ;
			// At runtime the eo_no_border_spacing class replaces the cellspacing and cellpadding
			// attributes.
			tw.AddAttribute( "border" , "0" ) ;
			if( isModuleDialogResponse )
			{
				tw.AddAttribute( "class" , "eo_no_border_spacing" ) ;
			}
			else
			{
				tw.AddAttribute( "cellspacing" , "0" ) ;
				tw.AddAttribute( "cellpadding" , "0" ) ;
			}
			tw.RenderBeginTag( HtmlTextWriterTag.Table ) ;
			
			// Header
			RenderHeaderRow( 
				string.Format(
					"<tr><td align=\"left\"><div id=\"{0}_headerDiv\" "
					, c.ClientID
					)
				, "</div></td></tr><tr "
				, c
				, tw
				, isModuleDialogResponse
				) ;
			// The header's close string leaves "<tr " open, so the content row's attributes are
			// appended here; the 99% height applies only in design mode with a set height.
			if( ! isModuleDialogResponse && setHeight )
				tw.Write( " height=\"99%\"" ) ;
			tw.Write( "><td valign=\"top\">" ) ;

			// Content
			tw.Write( "<table id=\"{0}_contentTable\" border=\"0\" "
				, c.ClientID ) ;
			if( ! isModuleDialogResponse )
			{
				tw.Write( "cellspacing=\"0\" cellpadding=\"0\" " ) ;
			}
			// position:relative is added only without a footer. In that case the absolutely placed
			// resize grip is written inside this table and anchors to it.
			tw.Write( "style=\"{0}width:100%;height:100%;\" "
				, withFooter ? string.Empty : "position:relative;" ) ;
			if( isModuleDialogResponse )
			{
				tw.Write( "class=\"eo_no_border_spacing\" " ) ;
			}

			tw.Write( "><tr><td height=\"100%\"" ) ;
			WebControlAdapter.WriteStyleAttribute(
				tw
				, c.ContentStyleActive
				, ! isModuleDialogResponse
				, string.Empty
				) ;
			// NotSet alignments default to left/top. The enum name is lowercased, e.g.
			// HorizontalAlign.Center becomes "center".
			HorizontalAlign h = c.HorizontalAlign ;
			VerticalAlign v = c.VerticalAlign ;
			if( h == HorizontalAlign.NotSet )
				h = HorizontalAlign.Left ;
			if( v == VerticalAlign.NotSet )
				v = VerticalAlign.Top ;
			tw.Write( " align=\"{0}\" " , h.ToString().ToLower() ) ;
			tw.Write( "valign=\"{0}\"" , v.ToString().ToLower() ) ;
			tw.Write( ">" ) ;

			RenderContent( c , tw , isModuleDialogResponse ) ;

			if( ! withFooter )
			{
				// Without a footer, the resize grip goes inside the content area
				RenderResizeGrip( c , tw , grip , isModuleDialogResponse ) ;
			}

			tw.Write( "</td></tr></table>" ) ;
			
			tw.Write( "</td></tr>" ) ;

			// Footer
			if( withFooter )
			{
				// This relatively positioned div anchors the grip to the footer's bottom-right
				// corner when a footer exists.
				tw.Write(
					"<tr><td><div id=\"{0}_footerDiv\" style=\"position:relative;width:auto;\">"
					, c.ClientID
					) ;
				RenderFooter(
					string.Format( "<table id=\"{0}_footerTable\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%;\"><tr><td "
					, c.ClientID
					)
					, "</td></tr></table>"
					, c
					, tw
					, isModuleDialogResponse
					) ;
				RenderResizeGrip( c , tw , grip , isModuleDialogResponse ) ;
				tw.Write( "</div></td></tr>" ) ;
			}
		
			// Closes the table opened by RenderBeginTag, so the hand-written tags between the two
			// calls must balance.
			tw.RenderEndTag() ;
		}

         /// <summary>
         /// Writes the open string, the header style, an optional background image, the title and
         /// the buttons, then the close string. The title is HeaderHtml, replaced by
         /// messageSpec.Title when a spec exists, then passed through HeaderHtmlFormat. For
         /// example, a format of "&lt;b&gt;{0}&lt;/b&gt;" with a title of "Save" gives
         /// "&lt;b&gt;Save&lt;/b&gt;".
         /// </summary>
         private void RenderHeaderRow(
			  string open
			  , string close
			  , VELTELIX.Web.Dialog c
			  , System.Web.UI.HtmlTextWriter w
			  , bool isModuleDialogResponse
			  )
		{
			bool positionRelative = false ;
			
			w.Write( "{0} " , open ) ;
			WebControlAdapter.WriteStyleAttribute(
				w
				, c.HeaderStyleActive
				, ! isModuleDialogResponse
				) ;
			// At runtime a header image makes the cell relative. The absolute image layer (z-index
			// 1) then sits beneath the content div (z-index 2).
			if( isModuleDialogResponse
				&& StringHelpers.IsNonEmpty( c.HeaderImageUrl ) )
			{
				w.Write( " style=\"position:relative\"" ) ;
				positionRelative = true ;
			}
			w.Write( ">" ) ;

			if( positionRelative )
			{
				w.Write(
					"<div style=\"position:absolute;left:0px;top:0px;width:100%;height:{0}px;z-index:1;\"><img src=\"{1}\" width=\"100%\" height=\"100%\" alt=\"\" /></div>"
					, c.HeaderImageHeight
					, c.HeaderImageUrl
					) ;
			}

			string iconUrl = DialogControl.IconUrl ;
			string closeButtonUrl = DialogControl.CloseButtonUrl ;
			string minButtonUrl = DialogControl.MinimizeButtonUrl ;
			string restoreButtonUrl = DialogControl.RestoreButtonUrl ;
			
			// In design mode non-empty URLs pass through GetClientScript; at runtime they are
			// written unchanged.
			if( ! isModuleDialogResponse )
			{
				if( StringHelpers.IsNonEmpty( iconUrl ) )
					iconUrl = GetClientScript( iconUrl ) ;
				if( StringHelpers.IsNonEmpty( closeButtonUrl ) )
					closeButtonUrl = GetClientScript( closeButtonUrl ) ;
				if( StringHelpers.IsNonEmpty( minButtonUrl ) )
					minButtonUrl = GetClientScript( minButtonUrl ) ;
				if( StringHelpers.IsNonEmpty( restoreButtonUrl ) )
					restoreButtonUrl = GetClientScript( restoreButtonUrl ) ;
			}

			// Render header contents
			string headerHtml = c.HeaderHtml ;
			if( messageSpec != null )
				headerHtml = messageSpec.Title ;
			if( StringHelpers.IsNonEmpty( c.HeaderHtmlFormat ) )
			{
				headerHtml = string.Format( c.HeaderHtmlFormat , headerHtml ) ;
			}
			if( isModuleDialogResponse )
			{
				w.Write( "<div style=\"position:relative;z-index:2;\">" ) ;
				
				// Icon
				if( StringHelpers.IsNonEmpty( iconUrl ) )
				{
					w.Write(
						"<table id=\"{0}_headerTableL\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr>"
						, c.ClientID
						) ;
					if( StringHelpers.IsNonEmpty( iconUrl ) )
					{
						w.Write(
							"<td valign=\"middle\"><img src=\"{0}\" alt=\"\" style=\"margin-right:8px;\"/></td>"
							, iconUrl
							) ;
					}
					w.Write(
						"<td id=\"{0}_headerHtml\" valign=\"middle\">{1}</td>"
						, c.ClientID
						, headerHtml
						) ;
					w.Write( "</tr></table>" ) ;
				}
				else
				{
					w.Write(
						"<div id=\"{0}_headerHtml\">{1}</div>"
						, c.ClientID
						, headerHtml
						) ;
				}
				
				// Buttons
				w.Write( "<table id=\"{0}_headerTableR\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"position:absolute;right:0px;top:0px;\"><tr>"
						, c.ClientID
						) ;
				
				if( StringHelpers.IsNonEmpty( minButtonUrl ) )
				{
					w.Write(
						"<td valign=\"middle\"><img id=\"{0}_min\" alt=\"\" src=\"{1}\" /></td>"
						, c.ClientID
						, minButtonUrl
						) ;
				}
				// At runtime the {id}_close image is written whether or not a URL is set; without
				// one it is hidden with display:none.
				w.Write(
					"<td valign=\"middle\"><img id=\"{0}_close\" alt=\"\""
					, c.ClientID
					) ;
				if( StringHelpers.IsNonEmpty( closeButtonUrl ) )
				{
					w.Write( " src=\"{0}\"" , closeButtonUrl ) ;
				}
				else
				{
					w.Write( " style=\"display:none\"" ) ;
				}
				w.Write( "/></td>" ) ;
				
				w.Write( "</tr></table>" ) ;
				w.Write( "</div>" ) ;
			}
			else
			{
				w.Write(
					"<div style=\"position:relative\">"
					) ;
				if( StringHelpers.IsNonEmpty( iconUrl ) )
				{
					w.Write(
						"<img src=\"{0}\" alt=\"\" />&nbsp;"
						, iconUrl
						) ;
				}
				w.Write( headerHtml ) ;
				// In design mode the button table appears only when a minimize or close URL
				// exists, and the buttons carry no hidden placeholders.
				if( StringHelpers.IsNonEmpty( minButtonUrl )
					|| StringHelpers.IsNonEmpty( closeButtonUrl ) )
				{
					w.Write(
						"<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"position:absolute;right:0px;top:0px;\"><tr>"
						) ;
					if( StringHelpers.IsNonEmpty( minButtonUrl ) )
					{
						w.Write(
							"<td valign=\"middle\"><img id=\"{0}_min\" alt=\"\" src=\"{1}\" /></td>"
							, DialogControl.ClientID
							, minButtonUrl
							) ;
					}
					if( StringHelpers.IsNonEmpty( closeButtonUrl ) )
					{
						w.Write(
							"<td valign=\"middle\"><img id=\"{0}_close\" alt=\"\" src=\"{1}\" /></td>"
							, DialogControl.ClientID
							, closeButtonUrl
							) ;
					}
					w.Write( "</tr></table>" ) ;
				}
				w.Write( "</div>" ) ;
			}

			w.Write( close ) ;
		}

		/// <summary>
		/// Writes the footer cell, then exactly one body, checked in this order: message-box
		/// buttons (a spec with at least one button), the footer template via RenderEnd, or
		/// FooterHtml. The close string follows.
		/// </summary>
		private void RenderFooter(
			string open
			, string close
			, VELTELIX.Web.Dialog c
			, System.Web.UI.HtmlTextWriter w
			, bool isModuleDialogResponse
			)
		{
			w.Write( "{0} id=\"{1}_footer\" " , open , c.ClientID ) ;
			if( ! isModuleDialogResponse )
				w.Write( "style=\"text-align:center\" " ) ;
			// Design mode gets an inline text-align:center; the extra eo_align_center argument
			// goes to WriteStyleAttribute along with the footer style.
			WebControlAdapter.WriteStyleAttribute(
				w
				, c.FooterStyleActive
				, ! isModuleDialogResponse
				, null
				, "eo_align_center"
				) ;
			w.Write( ">" ) ;

			if( messageSpec != null && messageSpec.Buttons.Length != 0 )
			{
				// MsgBox
				MsgBox box = (MsgBox)DialogControl ;
				w.Write(
					"<table id=\"{0}_msg_b\" style=\"display:inline-table;\" border=\"0\" cellpadding=\"0\"><tr>"
					, box.ClientID
					) ;
				// In design mode each onclick becomes void(...), which evaluates its arguments and
				// does nothing else.
				string dispatcher = "void" ;
				if( isModuleDialogResponse )
				{
					dispatcher = ClientScripts.GetFunctionName( "_fx_MsgBox_ButtonClick_Dispatcher" ) ;
				}
				for( int i = 0 ;  i < messageSpec.Buttons.Length ; i ++ )
				{
					MsgBoxButton btn = messageSpec.Buttons[ i ] ;
					// The command defaults to the button index, e.g. a third button without
					// CommandName sends "2". It is attribute-encoded into data-eo-cmd.
					string command = btn.CommandName ?? i.ToString() ;
					string call = string.Format(
						"onclick=\"{0}(event, '{1}', {2});\" data-eo-cmd=\"{3}\"" , dispatcher , box.ClientID , i , System.Web.HttpUtility.HtmlAttributeEncode( command ) ) ;
					// Each command is registered for ASP.NET event validation under the box's
					// UniqueID, so a postback carrying it passes validation. Without a Page this
					// step is skipped.
					if( isModuleDialogResponse && box.Page != null )
						box.Page.ClientScript.RegisterForEventValidation( box.UniqueID , command ) ;
				
					w.Write(
						"<td style=\"padding-right:{0}px\">"
						, box.MsgBoxButtonSpacing );
					// Custom writes a div, LinkButton an anchor, and ImageButton an img whose
					// source comes from Text. Any other type writes an input button with
					// HTML-encoded Text.
					switch( box.MsgBoxButtonType )
					{
						case MsgBoxButtonType.Custom:
						{
							w.Write( "<div {0} " , call ) ;
							WebControlAdapter.WriteStyleAttribute( w , box.MsgBoxButtonStyle , !isModuleDialogResponse ) ;
							w.Write( ">" ) ;
							w.Write( btn.Text ) ;
							w.Write( "</div>" ) ;
							break ;
						}
						case MsgBoxButtonType.LinkButton:
						{
							w.Write( "<a href=\"javascript:void(0);\" {0} " , call ) ;
							WebControlAdapter.WriteStyleAttribute( w , box.MsgBoxButtonStyle , !isModuleDialogResponse ) ;
							w.Write( ">" ) ;
							w.Write( btn.Text ) ;
							w.Write( "</a>" ) ;
							break ;
						}
						case MsgBoxButtonType.ImageButton:
						{
							// For image buttons Text names the image: GetStyleName resolves it at
							// runtime and GetClientScript in design mode.
							w.Write( 
								"<img {0} src=\"{1}\" "
								, call
								, ( isModuleDialogResponse ? GetStyleName( btn.Text ) : GetClientScript( btn.Text ) ) ) ;
							WebControlAdapter.WriteStyleAttribute( w , box.MsgBoxButtonStyle , !isModuleDialogResponse ) ;
							w.Write( " />" ) ;
							break ;
						}
						default:
						{
							w.Write(
								"<input type=\"button\" {0} value=\"{1}\" "
								, call
								, System.Web.HttpUtility.HtmlEncode( btn.Text ) ) ;
							WebControlAdapter.WriteStyleAttribute( w , box.MsgBoxButtonStyle , !isModuleDialogResponse ) ;
							w.Write( " />" ) ;
							break ;
						}
					}

					w.Write( "</td>" ) ;
				}
				w.Write( "</tr></table>" ) ;
			}
			else if( DialogControl.FooterTemplate != null )
			{
				((IRenderableBlock)HostControl).RenderEnd( w ) ;
			}
			else
			{
				if( StringHelpers.IsNonEmpty( c.FooterHtml ) )
				{
					w.Write( c.FooterHtml ) ;
				}
			}

			w.Write( close ) ;
		}

		/// <summary>
		/// Acts only when AllowResize is set. A non-empty grip URL takes precedence; otherwise
		/// runtime writes a 9x9 image from GetStyleName("Blank") and design mode writes nothing.
		/// The z-index of 30000 keeps the grip above the content.
		/// </summary>
		private void RenderResizeGrip(
			VELTELIX.Web.Dialog c
			, System.Web.UI.HtmlTextWriter w
			, string grip
			, bool isModuleDialogResponse
			)
		{
			// Render resizer
			if( c.AllowResize )
			{
				if( StringHelpers.IsNonEmpty( grip ) )
				{
					w.Write(
						"<img style=\"position:absolute;right:0px;bottom:0px;z-index:30000;\" src=\"{0}\" id=\"{1}_grip\" alt=\"\" />"
						, grip
						, c.ClientID
						);
				}
				else if( isModuleDialogResponse )
				{
					string gripImage = GetStyleName( "Blank" ) ;
					w.Write(
						"<img style=\"position:absolute;right:0px;bottom:0px;z-index:30000;\" src=\"{0}\" id=\"{1}_grip\" alt=\"\" width=\"9px\" height=\"9px\" />"
						, gripImage
						, c.ClientID
						);
				}
			}
		}

		private void RenderContent(
			VELTELIX.Web.Dialog c
			, System.Web.UI.HtmlTextWriter w
			, bool isModuleDialogResponse
			)
		{
			// In design mode a panel that is not ready gets only this instruction text.
			if( ! isModuleDialogResponse && ! ((IPanelControl)c).IsReady )
			{
				w.Write( "This dialog does not have any style settings. Right click and select \"Edit Dialog...\" to choose styles." ) ;
				return ;
			}

			if( messageSpec != null )
			{
				#region Render message box content
				MsgBox msgBox = (MsgBox)DialogControl ;
				// The icon/text table is used at runtime, or in design mode when Caption is
				// non-empty. Otherwise the text goes into a plain div.
				if( isModuleDialogResponse || StringHelpers.IsNonEmpty( messageSpec.Caption ) )
				{
					// Caption serves as the icon name, resolved through GetClientScript in design
					// mode or GetStyleName at runtime.
					string icon = messageSpec.Caption ;

#region Render custom icon
					if( StringHelpers.IsNonEmpty( icon ) )
					{
						if( ! isModuleDialogResponse )
						{
							icon = GetClientScript( icon ) ;
						}
						else
						{
							icon = GetStyleName( icon ) ;
						}
					}
#endregion

					w.Write(
						"<table id=\"{0}_msg_bd\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr>"
						, DialogControl.ClientID
						) ;
					w.Write( "<td valign=\"top\" " ) ;
					WebControlAdapter.WriteStyleAttribute( w , msgBox.MsgBoxIconStyle , ! isModuleDialogResponse ) ;
					w.Write(
						"><img id=\"{0}_msg_i\" alt=\"\""
						, DialogControl.ClientID
						) ;
					// The {id}_msg_i image is always written in this branch; without an icon it is
					// hidden.
					if( StringHelpers.IsNonEmpty( icon ) )
					{
						w.Write( " src=\"{0}\"" , icon ) ;
					}
					else
					{
						w.Write( " style=\"display:none\"" ) ;
					}
					w.Write( " />" ) ;
					w.Write( "</td>" ) ;
					w.Write(
						"<td valign=\"top\" id=\"{0}_msg_t\" "
						, DialogControl.ClientID
						) ;
					WebControlAdapter.WriteStyleAttribute(
						w
						, msgBox.MsgBoxTextStyle
						, !isModuleDialogResponse
						) ;
					w.Write( ">" ) ;
					w.Write( messageSpec.Text ) ;
					w.Write( "</td>" ) ;
					w.Write( "</tr></table>" ) ;

					return ;
				}

				w.Write(
					"<div id=\"{0}_msg_t\""
					, DialogControl.ClientID
					) ;
				WebControlAdapter.WriteStyleAttribute(
					w
					, msgBox.MsgBoxTextStyle
					, !isModuleDialogResponse
					) ;
				w.Write( ">" ) ;
				w.Write( messageSpec.Text ) ;
				w.Write( "</div>" ) ;

				return ;
				#endregion
			}
			else
			{
				// For non-message dialogs the sources are checked in this order: ContentUrl
				// iframe, ContentHtml, then ContentTemplate. The first non-empty one wins and
				// returns.
				string contentUrl = DialogControl.ContentUrl ;

				#region Render Iframe
				if( StringHelpers.IsNonEmpty( contentUrl ) )
				{
					if( isModuleDialogResponse )
					{
						// At runtime ContentUrl itself is not written. src stays empty unless the
						// request is secure or ForceSSL is set, in which case it points to the
						// blank script URL.
						contentUrl = string.Empty ;
						if( HttpContext.Current != null )
						{
							if( HttpContext.Current.Request.IsSecureConnection
								|| DialogControl.ForceSSL )
							{
								contentUrl = string.Format(
									" src=\"{0}\""
									, ScriptLibrary.GetBlankScriptUrl() ) ;
							}
						}
					}
					else
					{
						// In design mode the raw ContentUrl becomes the iframe src.
						contentUrl = string.Format(
							" src=\"{0}\""
							, contentUrl ) ;
					}
					w.Write(
						"<iframe id=\"{0}_iframe\" {1} frameborder=\"0\" height=\"100%\" width=\"100%\" "
						, DialogControl.ClientID
						, contentUrl
						) ;
					WebControlAdapter.WriteStyleAttribute(
						w
						, c.ContentFrameStyle
						, !isModuleDialogResponse );
					w.Write( "></iframe>" ) ;
					return ;
				}
				#endregion

				#region Render HTML Source Code
				if( StringHelpers.IsNonEmpty( c.ContentHtml ) )
				{
					w.Write( c.ContentHtml ) ;
					return ;
				}
				#endregion
				
				#region Render Content Template
				if( c.ContentTemplate != null )
				{
					((IRenderableBlock)c).RenderStart(w);
					return ;
				}
				#endregion
			}

			// Reached only when no content source matched. The hint is shown in design mode only.
			if( ! isModuleDialogResponse )
			{
				w.Write(
					"<span style=\"FONT-SIZE:12px; FONT-FAMILY:Tahoma\">Please edit ContentTemplate or FooterTemplate property to edit the content/footer of the dialog.</span>"
					) ;
			}
		}
	}
}
