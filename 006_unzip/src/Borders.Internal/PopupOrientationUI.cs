/*
 * Draws a small drop-down editor where the user picks the side toward which a popup opens,
 * relative to a fixed box that stands for the triggering control. The mouse handlers hit-test the
 * pointer against that box and keep the hovered side in hiDir, repainting only when it changes.
 * The paint handler outlines the current side in black and the hovered side in red. A click or a
 * toggle of the Auto button stores the choice in SelectedDirection, closes the drop-down through
 * the editor service and sets the flag read by IsConfirmed.
 */
namespace Borders.Internal
{
    using VELTELIX.Web;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    internal class PopupOrientationUI : UserControl
    {
        /// <summary>
        /// Box standing for the trigger control, spanning x 75 to 145 and y 60 to 80; both drawing
        /// and hit-testing split the canvas around its edges.
        /// </summary>
        private Rectangle rectPopup = new Rectangle(0x4b, 60, 70, 20);
        /// <summary>
        /// Result read after the drop-down closes; the constructor overwrites this initial value
        /// with the current one.
        /// </summary>
        public ExpandDirection SelectedDirection = ExpandDirection.TopLeft;
        private System.ComponentModel.Container components = null;
        private Label lblPopup;
        private Panel panClient;
        private CheckBox cbAuto;
        private PictureBox pbClient;
        private IWindowsFormsEditorService service;
        /// <summary>
        /// Side outlined as current while SelectedDirection is Auto.
        /// </summary>
        private ExpandDirection dir;
        private Type titleType;
        private bool popuped = false;
        /// <summary>
        /// Stays false until Load has set the Auto button's initial state, so that programmatic set
        /// is not taken as a user choice.
        /// </summary>
        private bool windowLoaded;
        /// <summary>
        /// Side under the pointer; Auto means none, which also hides the red outline.
        /// </summary>
        private ExpandDirection hiDir;

        public PopupOrientationUI(IWindowsFormsEditorService service, ExpandDirection curValue, ExpandDirection dir, Type type)
        {
            this.InitializeComponent();
            this.titleType = type;
            this.service = service;
            this.SelectedDirection = curValue;
            this.dir = dir;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblPopup = new System.Windows.Forms.Label();
            this.panClient = new System.Windows.Forms.Panel();
            this.cbAuto = new System.Windows.Forms.CheckBox();
            this.pbClient = new System.Windows.Forms.PictureBox();
            this.panClient.SuspendLayout();
            base.SuspendLayout();
            this.lblPopup.Location = new System.Drawing.Point(0, 0);
            this.lblPopup.Name = "lblPopup";
            this.lblPopup.TabIndex = 0;
            this.panClient.Controls.Add(this.cbAuto);
            this.panClient.Controls.Add(this.pbClient);
            this.panClient.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panClient.DockPadding.Bottom = 2;
            this.panClient.DockPadding.Left = 2;
            this.panClient.DockPadding.Right = 2;
            this.panClient.DockPadding.Top = 2;
            this.panClient.Location = new System.Drawing.Point(0, 0);
            this.panClient.Name = "panClient";
            this.panClient.Size = new System.Drawing.Size(0xe0, 180);
            this.panClient.TabIndex = 9;
            this.panClient.Paint += new System.Windows.Forms.PaintEventHandler(this.panClient_Paint);
            this.cbAuto.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbAuto.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.cbAuto.Location = new System.Drawing.Point(2, 0x9a);
            this.cbAuto.Name = "cbAuto";
            this.cbAuto.Size = new System.Drawing.Size(220, 0x18);
            this.cbAuto.TabIndex = 9;
            this.cbAuto.Text = "Auto";
            this.cbAuto.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cbAuto.CheckedChanged += new System.EventHandler(this.cbAuto_CheckedChanged);
            this.pbClient.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbClient.Location = new System.Drawing.Point(2, 2);
            this.pbClient.Name = "pbClient";
            this.pbClient.Size = new System.Drawing.Size(220, 0xb0);
            this.pbClient.TabIndex = 6;
            this.pbClient.TabStop = false;
            this.pbClient.Paint += new System.Windows.Forms.PaintEventHandler(this.pbClient_Paint);
            this.pbClient.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbClient_MouseMove);
            this.pbClient.MouseLeave += new System.EventHandler(this.pbClient_MouseLeave);
            this.pbClient.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbClient_MouseDown);
            base.Controls.Add(this.panClient);
            base.Name = "PopupOriUI";
            base.Size = new System.Drawing.Size(0xe0, 180);
            base.Load += new System.EventHandler(this.PopupOriUI_Load);
            this.panClient.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private void PopupOriUI_Load(object sender, EventArgs e)
        {
            this.cbAuto.BackColor = SystemColors.Control;
            this.cbAuto.Checked = this.SelectedDirection == ExpandDirection.Auto;
            this.panClient.BackColor = SystemColors.Control;
            this.windowLoaded = true;
        }

        private void panClient_Paint(object sender, PaintEventArgs e)
        {
            Rectangle clipRect = this.panClient.ClientRectangle;
            ControlPaint.DrawButton(e.Graphics, clipRect, ButtonState.Pushed);
        }

        /// <summary>
        /// Drawable area above the Auto button: with the designer sizes the button sits at y 154 in
        /// the panel, giving a height of 150, and the 220-wide picture box gives a width of 218.
        /// </summary>
        private Rectangle ClientRect()
        {
            Rectangle rc = this.pbClient.ClientRectangle;
            rc.Height = this.cbAuto.Top - 4;
            rc.Width -= 2;
            return rc;
        }

        /// <summary>
        /// Caption drawn inside the trigger box, chosen by the control type given to the
        /// constructor; any other type, null included, gets the fallback.
        /// </summary>
        private string GetTypeName()
        {
            if (this.titleType == typeof(ColorPicker))
            {
                return "Picker Button";
            }
            if (this.titleType == typeof(DatePicker))
            {
                return "Date Picker";
            }
            if (this.titleType == typeof(TemplatedPopup))
            {
                return "Trigger Ctrl.";
            }
            return "Menu Item";
        }

        private void pbClient_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rc = this.ClientRect();
            g.FillRectangle(new SolidBrush(SystemColors.Control), rc);
            Pen penGray = new Pen(Color.Gray, 1f);
            penGray.DashStyle = DashStyle.Dot;
            Pen penBlack = new Pen(Color.Black, 1f);
            Pen penRed = new Pen(Color.Red, 1f);
            StringFormat sf = new StringFormat();
            sf.Alignment = sf.LineAlignment = StringAlignment.Center;
            g.DrawString(this.GetTypeName(), this.Font, Brushes.Black, new RectangleF(this.rectPopup.Left, this.rectPopup.Top, this.rectPopup.Width, this.rectPopup.Height), sf);
            g.DrawRectangle(penBlack, this.rectPopup);
            // Auto has no area of its own, so the fallback side is outlined instead.
            ExpandDirection dir = this.SelectedDirection;
            if (dir == ExpandDirection.Auto)
            {
                dir = this.dir;
            }
            this.DrawRect(rc, g, dir, penBlack, "Current Popup\r\nMenu Position");
            // The hover outline is skipped when nothing is hovered or when it would cover the
            // current side.
            if ((this.hiDir != ExpandDirection.Auto) && (this.hiDir != dir))
            {
                this.DrawRect(rc, g, this.hiDir, penRed, "New Position\r\nClick to Select");
            }
        }

        /// <summary>
        /// Replaces rect with the region for dir, using the incoming rect only for the far width
        /// and height; for example TopRight in a 218 by 150 area gives x 145, y 0, width 73, height
        /// 80. Auto or any other value draws nothing.
        /// </summary>
        private void DrawRect(Rectangle rect, Graphics g, ExpandDirection dir, Pen pen, string str)
        {
            switch (dir)
            {
                case ExpandDirection.TopLeft:
                    rect = new Rectangle(0, 0, this.rectPopup.Left, this.rectPopup.Bottom);
                    break;

                case ExpandDirection.BottomLeft:
                    rect = new Rectangle(0, this.rectPopup.Top, this.rectPopup.Left, rect.Height - this.rectPopup.Top);
                    break;

                case ExpandDirection.Top:
                    rect = new Rectangle(this.rectPopup.Left, 0, 100, this.rectPopup.Top);
                    break;

                case ExpandDirection.TopRight:
                    rect = new Rectangle(this.rectPopup.Right, 0, rect.Width - this.rectPopup.Right, this.rectPopup.Bottom);
                    break;

                case ExpandDirection.BottomRight:
                    rect = new Rectangle(this.rectPopup.Right, this.rectPopup.Top, rect.Width - this.rectPopup.Right, rect.Height - this.rectPopup.Top);
                    break;

                case ExpandDirection.Bottom:
                    rect = new Rectangle(this.rectPopup.Left, this.rectPopup.Bottom, 100, rect.Height - this.rectPopup.Bottom);
                    break;

                default:
                    return;
            }
            g.FillRectangle(new SolidBrush(SystemColors.Control), rect);
            g.DrawRectangle(pen, rect);
            if (str != null)
            {
                StringFormat sf = new StringFormat();
                sf.Alignment = sf.LineAlignment = StringAlignment.Center;
                g.DrawString(str, this.Font, Brushes.Black, new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height), sf);
            }
        }

        /// <summary>
        /// Left of the box gives TopLeft or BottomLeft and right of it TopRight or BottomRight,
        /// split at the box's top; within its columns, above is Top and below is Bottom. A point
        /// outside the area or over the box returns Auto, so (100, 100) gives Bottom and (100, 70)
        /// gives Auto.
        /// </summary>
        private ExpandDirection HitTest(Point pt)
        {
            if (!this.ClientRect().Contains(pt))
            {
                return ExpandDirection.Auto;
            }
            if (pt.X < this.rectPopup.Left)
            {
                if (pt.Y < this.rectPopup.Top)
                {
                    return ExpandDirection.TopLeft;
                }
                return ExpandDirection.BottomLeft;
            }
            if (pt.X < this.rectPopup.Right)
            {
                if (pt.Y < this.rectPopup.Top)
                {
                    return ExpandDirection.Top;
                }
                if (pt.Y > this.rectPopup.Bottom)
                {
                    return ExpandDirection.Bottom;
                }
                return ExpandDirection.Auto;
            }
            if (pt.Y < this.rectPopup.Top)
            {
                return ExpandDirection.TopRight;
            }
            return ExpandDirection.BottomRight;
        }

        /// <summary>
        /// Commits whatever is highlighted, so a click over the trigger box itself stores Auto.
        /// </summary>
        private void pbClient_MouseDown(object sender, MouseEventArgs e)
        {
            this.SelectedDirection = this.hiDir;
            this.service.CloseDropDown();
            this.popuped = true;
        }

        private void pbClient_MouseMove(object sender, MouseEventArgs e)
        {
            ExpandDirection dir = this.HitTest(new Point(e.X, e.Y));
            // Repaints only when the hovered side changes, not on every move.
            if (dir != this.hiDir)
            {
                this.hiDir = dir;
                this.pbClient.Invalidate();
            }
        }

        private void pbClient_MouseLeave(object sender, EventArgs e)
        {
            // Point (-1, -1) lies outside the area, so the hit test returns Auto and the red
            // outline is cleared.
            this.pbClient_MouseMove(this, new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0));
        }

        private void cbAuto_CheckedChanged(object sender, EventArgs e)
        {
            // Load's assignment of Checked raises this event before windowLoaded is set; after
            // that, any toggle, on or off, selects Auto.
            if (this.windowLoaded)
            {
                this.SelectedDirection = ExpandDirection.Auto;
                this.service.CloseDropDown();
                this.popuped = true;
            }
        }

        /// <summary>
        /// True once a choice was made by click or by the Auto button; stays false if the drop-down
        /// closed any other way.
        /// </summary>
        public bool IsConfirmed
        {
            get
            {
                return this.popuped;
            }
        }
    }
}
