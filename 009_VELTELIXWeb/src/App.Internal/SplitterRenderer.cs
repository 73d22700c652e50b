/*
 * Renders a two-pane splitter as a table: horizontal orientation stacks the left pane, split bar
 * row and right pane in three rows, and any other orientation puts them side by side in one row.
 * The width and height of the splitter and of each present pane are checked to be empty, pixel or
 * percentage. The public Render checks units strictly and writes the split bar; GetTagName10
 * renders the same table into a string without the split bar and with lenient unit checks. On
 * postback, per-pane state strings update each pane's visibility and sizes.
 */
using System;

namespace App.Internal
{
	// Supports Splitter control.
	internal class SplitterRenderer : WebControlAdapter, ILinkRenderer, IStyledRenderer
	{
		public string GetTagName10()
		{
			// Clears the host panel and its child controls, then renders with clearState false, so
			// no split bar cell is written and unsupported units do not throw; the text gathered
			// in the StringBuilder is returned.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.IO.StringWriter sw = new System.IO.StringWriter(sb);
			System.Web.UI.HtmlTextWriter writer = new System.Web.UI.HtmlTextWriter(sw);

			IPanelControl panel = (IPanelControl)this.HostControl;
			panel.Clear();
			((IContainerControl)panel).ClearControls();
			Render(writer, false);

			writer.Flush();
			sw.Flush();
			string out_text = sb.ToString();
			return out_text;
		}

		private VELTELIX.Web.Splitter Splitter
		{
			get { return (VELTELIX.Web.Splitter)this.HostControl; }
		}

		protected override void ConfigureScripts()
		{
			base.ConfigureScripts();
			// In the designer, script setup is skipped when the active render host has no output.
			if (DesignerServices.PropertyFilterHost.IsAttached(this.HostControl) &&
				DesignerServices.ActiveRenderHost.Output == null)
				return;

			RenderCssFile(this.Splitter, false);
			AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
			AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
			AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97");
			AddScriptFeature("E6ADE632-4833-48B8-99E1-26AE75328072");
		}

		private void CheckUnit(System.Web.UI.WebControls.Unit unit, bool throwException)
		{
			// Empty, pixel and percentage units pass; any other type, such as em or point, throws
			// only when throwException is true and is otherwise left as it is.
			if (unit.IsEmpty)
				return;

			if (unit.Type == System.Web.UI.WebControls.UnitType.Pixel ||
				unit.Type == System.Web.UI.WebControls.UnitType.Percentage)
				return;

			if (throwException)
				throw new Exception("Splitter can only use pixel or percentage width and height value.");

			unit = System.Web.UI.WebControls.Unit.Empty;
		}

		public void Render(System.Web.UI.HtmlTextWriter output)
		{
			Render(output, true);
		}

		private void Render(System.Web.UI.HtmlTextWriter output, bool clearState)
		{
			VELTELIX.Web.Splitter splitter = this.Splitter;

			VELTELIX.Web.SplitterPane leftPane = splitter.LeftPane;
			VELTELIX.Web.SplitterPane rightPane = splitter.RightPane;

			CheckUnit(splitter.Width, clearState);
			CheckUnit(splitter.Height, clearState);
			if (leftPane != null)
			{
				CheckUnit(leftPane.Width, clearState);
				CheckUnit(leftPane.Height, clearState);
			}
			if (rightPane != null)
			{
				CheckUnit(rightPane.Width, clearState);
				CheckUnit(rightPane.Height, clearState);
			}

			RenderOptional(output, true);
			output.WriteLine("<table id=\"{0}_t\" style=\"border:none;border-spacing:0px;border-collapse:collapse;\">",
				splitter.ClientID);
			// A missing pane is replaced by the text "Left Pane" or "Right Pane" so the table
			// keeps its shape.
			if (splitter.Orientation == VELTELIX.Web.Orientation.Horizontal)
			{
				output.Write("<tr><td style=\"padding:0px;\">");
				if (leftPane != null)
					leftPane.RenderControl(output);
				else
					output.Write("Left Pane");
				output.Write("</td></tr>");

				output.Write("<tr>");
				// The split bar takes its own row in horizontal mode and a cell between the panes
				// otherwise; both are left out when clearState is false, as in GetTagName10.
				if (clearState)
					WriteSplitBar(output, false);
				output.Write("</tr>");

				output.Write("<tr><td style=\"padding:0px;\">");
				if (rightPane != null)
					rightPane.RenderControl(output);
				else
					output.Write("Right Pane");
				output.Write("</td></tr>");
			}
			else
			{
				output.Write("<tr><td style=\"vertical-align:top;padding:0px;\">");
				if (leftPane != null)
					leftPane.RenderControl(output);
				else
					output.Write("Left Pane");
				output.Write("</td>");
				if (clearState)
					WriteSplitBar(output, true);
				output.Write("<td style=\"vertical-align:top;padding:0px;\">");
				if (rightPane != null)
					rightPane.RenderControl(output);
				else
					output.Write("Right Pane");
				output.Write("</td></tr>");
			}
			output.WriteLine("</table>");
			RenderAttributes(output);

			// In design mode without a render host output, the markup is returned without client
			// script.
			if (IsDesignMode() && DesignerServices.ActiveRenderHost.Output == null)
				return;

			bool hasClientEvents = NeedClientSide(output);
			ClientScripts.RenderControl(this, hasClientEvents, true, output, null, null, "Splitter", GetScriptBuffer());
		}

		private void WriteSplitBar(System.Web.UI.HtmlTextWriter output, bool vertical)
		{
			output.Write(@"<td id=""{0}_b"" style=""text-align:center;vertical-align:middle;padding:0px;font-size:1px;""></td>",
				this.HostControl.ClientID);
		}

		protected override void ApplyPostback(StateEntry view)
		{
			// Children named "0" and "1" update the left and right panes; other names are ignored.
			if (view.Children != null)
			{
				StateEntry[] options = view.Children;
				foreach (StateEntry option in options)
				{
					if (option.Name == "0")
						SetPaneState(this.Splitter.LeftPane, option.Value);
					else if (option.Name == "1")
						SetPaneState(this.Splitter.RightPane, option.Value);
				}
			}
		}

		private void SetPaneState(VELTELIX.Web.SplitterPane pane, string value)
		{
			if (StringHelpers.IsNonEmpty(value) == false)
				return;

			// The value is '|'-separated: state code, initial size, then optionally two size
			// numbers. E.g. "1|150.5|200|300" collapses the pane, sets InitialSize to 150 and
			// calls SetSize(200, 300); numbers are parsed with the invariant culture and truncated
			// to int, and an unknown state code leaves the state unchanged.
			string[] parts = value.Split('|');

			ISplitterPane clientPane = pane;

			switch (parts[0])
			{
				case "0":
					clientPane.SetState(VELTELIX.Web.SplitterPaneState.Visible);
					break;
				case "1":
					clientPane.SetState(VELTELIX.Web.SplitterPaneState.Collapsed);
					break;
				case "2":
					clientPane.SetState(VELTELIX.Web.SplitterPaneState.Hidden);
					break;
				default:
					break;
			}

			if (StringHelpers.IsNonEmpty(parts[1]))
				pane.InitialSize = (int)float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);

			// SetSize runs only when both trailing fields are present; with three fields the size
			// is left alone.
			if (parts.Length >= 4)
				clientPane.SetSize((int)float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture),
					(int)float.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture));

		}
	}
}
