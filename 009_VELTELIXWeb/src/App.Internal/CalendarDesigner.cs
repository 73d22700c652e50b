/*
 * Supplies design-time support for the Calendar control. It offers one verb, "Edit Calendar...",
 * which opens the control's edit dialog. It picks the design surface HTML from the calendar's
 * readiness and skin, and passes component changes to the property-filter host before the base
 * designer sees them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using System.Windows.Forms.Design;
using System.Xml.Xsl;
using System.Xml.XPath;
using VELTELIX.Web;
using App.Internal;
namespace App.Internal {
	internal class CalendarDesigner : ControlDesignerBase {
		public override System.ComponentModel.Design.DesignerVerbCollection Verbs {
			get {
				DesignerVerbCollection verbs=new DesignerVerbCollection();
				verbs.Add(new System.ComponentModel.Design.DesignerVerb("Edit Calendar...",OnEditCalendar));
				return verbs;
			}
		}
		/// <summary>
		/// A ready calendar shows its fallback content plus the notice. A calendar with a skin
		/// other than "None" shows fallback content without the notice. Any other calendar gets a
		/// placeholder naming its type, and a non-Calendar component falls back to the base HTML.
		/// </summary>
		public override string GetDesignTimeHtml() {
			string notice=ControlDesignerBase.GetDesignTimeNotice();
			VELTELIX.Web.Calendar calendar=this.Component as VELTELIX.Web.Calendar;
			if (calendar != null) {
				if (((IPanelControl)calendar).IsReady) {
					return calendar.GetFallbackContent()+notice;
				}
				if (StringHelpers.IsNonEmpty(calendar.ControlSkinID)&&calendar.ControlSkinID != "None") {
					return calendar.GetFallbackContent();
				}
				return this.CreatePlaceholderHtml(
				string.Format("The {0} has no style settings. Right click to select styles.",calendar.GetType().Name))
				+ notice;
			}
			return base.GetDesignTimeHtml();
		}
		private void OnEditCalendar(object sender,System.EventArgs e) {
			VELTELIX.Web.Control.ShowEditDialog(this,false);
		}
		/// <summary>
		/// When the property-filter host reports the change as handled by returning true, the base
		/// designer is not notified.
		/// </summary>
		public override void OnComponentChanged(object sender,ComponentChangedEventArgs ce) {
			if (DesignerServices.PropertyFilterHost.OnComponentChanged(this,sender,ce)) {
				return;
			}
			base.OnComponentChanged(sender,ce);
		}
	}
}
