namespace Borders.Internal
{
    using VELTELIX.Web;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class CalendarBuilderForm2 : BaseBuilderForm
    {
        private Container components;

        public CalendarBuilderForm2()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            base.AutoScaleBaseSize = new Size(5, 13);
            base.ClientSize = new Size(620, 0x1f2);
            base.DockPadding.All = 8;
            base.MinimumSize = new Size(600, 480);
            base.Name = "CalendarBuilder";
            this.Text = "CalendarBuilder";
        }

        protected override DesignerBaseControl CreateMainPage()
        {
            return new SkinEditorForm();
        }

        public VELTELIX.Web.Calendar EditedCalendar
        {
            get
            {
                return (VELTELIX.Web.Calendar) base.EditedControl;
            }
            set
            {
                base.EditedControl = value;
            }
        }

        protected override VELTELIX.Web.WebControl CloneControl(VELTELIX.Web.WebControl control)
        {
            VELTELIX.Web.Calendar c = null;
            if (control is DatePicker)
            {
                c = new DatePicker();
            }
            else if (control is PopupCalendar)
            {
                c = new PopupCalendar();
            }
            else
            {
                c = new VELTELIX.Web.Calendar();
            }
            ((CalendarAdapter) c).AddChild(control);
            return c;
        }

        protected override void CopyControlSettings(VELTELIX.Web.WebControl target, VELTELIX.Web.WebControl source)
        {
            VELTELIX.Web.Calendar calendar = (VELTELIX.Web.Calendar) target;
            VELTELIX.Web.Calendar template = (VELTELIX.Web.Calendar) source;
            calendar.CopyFrom(template, true);
        }

        public void ApplySkinTo(VELTELIX.Web.Calendar target, string skinName, bool isCss)
        {
            if (isCss)
            {
                target.ControlSkinID = skinName;
            }
            else
            {
                DateTime minValue = new DateTime(1, 1, 1);
                VELTELIX.Web.Calendar calendar = CalendarSamples.GetSkin(skinName);
                if (calendar != null)
                {
                    target.CopyFrom(calendar, false);
                }
                if (target.VisibleDate == minValue)
                {
                    target.VisibleDate = DateTime.Today;
                }
                this.EditedCalendar.ControlSkinID = "None";
            }
        }

        public override void LoadControl(string skinName, bool isCss)
        {
            VELTELIX.Web.Calendar calendar = this.EditedCalendar;
            this.ApplySkinTo(calendar, skinName, isCss);
        }

        public override void ConfigureSaveDialog(SaveFileDialog saveDialog)
        {
            saveDialog.Filter = "EO.Web Calendar File|*.EO.Calendar.ascx|All Files|*.*";
            saveDialog.DefaultExt = ".EO.Calendar.ascx";
            saveDialog.FilterIndex = 1;
        }

        public override VELTELIX.Web.WebControl[] GetAvailableControls()
        {
            return CalendarSamples.GetSortedSkins();
        }

        public override string[] GetTemplateIds()
        {
            return new string[] { "Calendar", "Date Picker", "Popup Calendar" };
        }

        public override object CreateControl(string name)
        {
            VELTELIX.Web.Calendar calendar = null;
            if (name == "Calendar")
            {
                calendar = new VELTELIX.Web.Calendar();
            }
            else if (name == "Popup Calendar")
            {
                calendar = new PopupCalendar();
            }
            else
            {
                calendar = new DatePicker();
            }
            calendar.SelectedDate = DateTime.Today;
            return calendar;
        }

        public override string[] GetSkinIds()
        {
            if (this.EditedCalendar is PopupCalendar)
            {
                return null;
            }
            return CalendarSamples.GetDefaultSkinIds();
        }
    }
}
