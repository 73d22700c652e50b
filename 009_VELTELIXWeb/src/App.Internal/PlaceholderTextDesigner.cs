/*
 * A container designer that paints centered gray hint text over the control and exposes a single
 * editable "Content" region. Custom painting is switched on only when hint text was given, so the
 * parameterless form paints nothing extra. Subclasses narrow when the hint shows by overriding
 * CanAcceptControl.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Web.UI.Design;

internal class PlaceholderTextDesigner : System.Web.UI.Design.ContainerControlDesigner
    {
        /// <summary>
        /// Holds the hint text, which stays null when the designer is built with the parameterless
        /// constructor.
        /// </summary>
        private string _ControlName;

        public PlaceholderTextDesigner(string designString)
        {
            _ControlName = designString;
        }

        public PlaceholderTextDesigner() : this(null)
        {
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            if (_ControlName != null)
            {
                this.SetViewFlags(ViewFlags.CustomPaint, true);
            }
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        /// <summary>
        /// By default the hint shows for any control, and subclasses can restrict this.
        /// </summary>
        protected virtual bool CanAcceptControl(System.Web.UI.Control ctrl)
        {
            return true;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                if (CanAcceptControl(this.ViewControl))
                {
                    Rectangle rect = base.GetBounds();
                    // Text is drawn only when both sides exceed 30 pixels, so small controls stay
                    // clear.
                    if (rect.Width > 30 && rect.Height > 30)
                    {
                        StringFormat format = new StringFormat();
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;
                        e.Graphics.DrawString(_ControlName, SystemFonts.DialogFont,
                            SystemBrushes.GrayText,
                            new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height),
                            format);
                    }
                }
            }
            catch
            {
            }
        }

        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            // The region HTML is built by the shared base helper under the name "_Content", titled
            // "Content".
            string result = ControlDesignerBase.GetRegionHtml(this, regions, "_Content", "Content");
            return result;
        }
    }
}
