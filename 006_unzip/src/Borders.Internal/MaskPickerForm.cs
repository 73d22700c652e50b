/*
 * Shows a modal dialog that lists fixed input-mask presets and writes the chosen one into the
 * MaskedEdit passed to the constructor. On Load, each preset object becomes a list view row whose
 * Tag holds the preset. On OK, the selected row's preset rebuilds the control's segment
 * collection. Each preset is a nested subclass whose ApplySegments override calls small helpers,
 * and each helper appends one configured segment.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Borders.Internal
{
    class MaskPickerForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ListView masksListView;
        private System.Windows.Forms.ColumnHeader descriptionColumn;
        private System.Windows.Forms.ColumnHeader sampleColumn;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// This is the control whose Segments are replaced on OK. Nothing else in the form reads
        /// it.
        /// </summary>
        private VELTELIX.Web.MaskedEdit maskedEdit;

        public MaskPickerForm(VELTELIX.Web.MaskedEdit maskedEdit)
        {
            InitializeComponent();
            this.maskedEdit = maskedEdit;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The OK and Cancel buttons carry DialogResult values, so either one closes the dialog.
        /// The AcceptButton and CancelButton settings bind Enter and Escape to them. The list is
        /// filled in the Load handler wired at the end, not here. The icon comes from the form's
        /// resources.
        /// </summary>
        private void InitializeComponent(){
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MaskPickerForm));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.masksListView = new System.Windows.Forms.ListView();
            this.descriptionColumn = new System.Windows.Forms.ColumnHeader();
            this.sampleColumn = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(88, 176);
            this.okButton.Name = "btnOK";
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // btnCancel
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(176, 176);
            this.cancelButton.Name = "btnCancel";
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            // 
            // lvMasks
            // 
            this.masksListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.descriptionColumn,
            this.sampleColumn});
            this.masksListView.FullRowSelect = true;
            this.masksListView.Location = new System.Drawing.Point(8, 8);
            this.masksListView.Name = "lvMasks";
            this.masksListView.Size = new System.Drawing.Size(312, 160);
            this.masksListView.TabIndex = 3;
            this.masksListView.View = System.Windows.Forms.View.Details;
            // 
            // descriptionColumn
            // 
            this.descriptionColumn.Text = "Description";
            this.descriptionColumn.Width = 180;
            // 
            // sampleColumn
            // 
            this.sampleColumn.Text = "Sample";
            this.sampleColumn.Width = 120;
            // 
            // MaskForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(330, 208);
            this.Controls.Add(this.masksListView);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MaskForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Masks";
            this.Load += new System.EventHandler(this.MaskPickerForm_Load);
            this.ResumeLayout(false);
        }

		// user event handlers

        private void OkButton_Click(object sender, System.EventArgs e) {
            // With nothing selected, OK still closes the dialog with DialogResult.OK but leaves
            // the segments untouched.
            if (this.masksListView.SelectedItems.Count > 0)
            {
                MaskPreset preset;
                // AddPreset stored the preset object in the row's Tag.
                preset = (MaskPreset)this.masksListView.SelectedItems[0].Tag;
                // The collection is cleared first, so the preset replaces the existing segments
                // instead of appending to them.
                this.maskedEdit.Segments.Clear();
                preset.ApplySegments(this.maskedEdit.Segments);
            }
        }

        /// <summary>
        /// The label fills the first column and the sample fills the Sample column. The preset
        /// itself is kept in Tag for OkButton_Click.
        /// </summary>
        private void AddPreset(MaskPreset preset) {
            System.Windows.Forms.ListViewItem i;
            i = this.masksListView.Items.Add(preset.Label);
            i.SubItems.Add(preset.Sample);
            i.Tag = preset;
        }

        /// <summary>
        /// Rows appear in the order added here, seven presets in all, because no sorting is set on
        /// the list view.
        /// </summary>
        private void MaskPickerForm_Load(object sender, System.EventArgs e) {
            AddPreset(new MaskPreset.ZipCode5Preset());
            AddPreset(new MaskPreset.ZipCode9Preset());
            AddPreset(new MaskPreset.CanadaPostalCodePreset());
            AddPreset(new MaskPreset.UsPhonePreset());
            AddPreset(new MaskPreset.UsPhoneNoAreaCodePreset());
            AddPreset(new MaskPreset.UsSsnPreset());
            AddPreset(new MaskPreset.ShortTimePreset());
        }

        #region Private Classes
        /// <summary>
        /// This is the base for all presets. It holds a display label and a sample string, and it
        /// provides helpers that each build a single segment of one type and append it to the given
        /// collection.
        /// </summary>
        private class MaskPreset {
            string label;
            string sample;

            public MaskPreset(string label, string sample) {
                this.label = label;
                this.sample = sample;
            }

            public string Label {
                get {
                    return label;
                }
    
            }

            public string Sample {
                get {
                    return sample;
                }
        
            }

            void AddLiteral(VELTELIX.Web.MaskedEditSegmentCollection segments,string text) {
                VELTELIX.Web.MaskedEditSegment s;
                s = new VELTELIX.Web.MaskedEditSegment();
                s.SegmentType = VELTELIX.Web.MaskedEditSegmentType.Literal;
                s.Text = text;
                segments.Add(s);
            }

            /// <summary>
            /// Creates a Number segment with the given MinValue and MaxValue bounds.
            /// </summary>
            void AddInteger(VELTELIX.Web.MaskedEditSegmentCollection segments,int minValue,int maxValue) {
                VELTELIX.Web.MaskedEditSegment s;
                s = new VELTELIX.Web.MaskedEditSegment();
                s.SegmentType = VELTELIX.Web.MaskedEditSegmentType.Number;
                s.MinValue = minValue;
                s.MaxValue = maxValue;
                segments.Add(s);
            }

            /// <summary>
            /// The choices string is stored as given. The short time preset passes "AM|PM".
            /// </summary>
            void AddList(VELTELIX.Web.MaskedEditSegmentCollection segments,string choices) {
                VELTELIX.Web.MaskedEditSegment s;
                s = new VELTELIX.Web.MaskedEditSegment();
                s.SegmentType = VELTELIX.Web.MaskedEditSegmentType.Choice;
                s.Choices = choices;
                segments.Add(s);
            }

            void AddMask(VELTELIX.Web.MaskedEditSegmentCollection segments,string mask) {
                VELTELIX.Web.MaskedEditSegment s;
                s = new VELTELIX.Web.MaskedEditSegment();
                s.SegmentType = VELTELIX.Web.MaskedEditSegmentType.Mask;
                s.Mask = mask;
                segments.Add(s);
            }

            /// <summary>
            /// The base adds nothing, so a preset that did not override this would leave the
            /// just-cleared collection empty.
            /// </summary>
            public virtual void ApplySegments(VELTELIX.Web.MaskedEditSegmentCollection segments) {
            }

            /// <summary>
            /// Like the other zip, phone and SSN presets, this one uses one Mask segment holding
            /// the whole pattern.
            /// </summary>
            public class ZipCode5Preset : MaskPreset {

                public ZipCode5Preset()
                    : base("U.S. Zip Code (5 digits)", "98052") {
                }

                public override void ApplySegments(VELTELIX.Web.MaskedEditSegmentCollection segments) {
                    this.AddMask(segments, "00000");
                }
            }

            public class ZipCode9Preset : MaskPreset {

                public ZipCode9Preset()
                    : base("U.S. Zip Code (9 digits)", "98052-6399") {
                }

                public override void ApplySegments(VELTELIX.Web.MaskedEditSegmentCollection segments) {
                    this.AddMask(segments, "00000-0000");
                }
            }

            public class CanadaPostalCodePreset : MaskPreset {

                public CanadaPostalCodePreset()
                    : base("Canada Zip Code", "T3H 5M6") {
                }

                public override void ApplySegments(VELTELIX.Web.MaskedEditSegmentCollection segments) {
                    this.AddMask(segments, ">AAA AAA");
                }
            }

            public class ShortTimePreset : MaskPreset {

                public ShortTimePreset()
                    : base("Short Time", "13:05 PM") {
                }

                /// <summary>
                /// Unlike the single-mask presets, this builds five segments: a number from 1 to
                /// 12, a ":" literal, a number from 0 to 59, a space literal, and an AM/PM choice.
                /// </summary>
                public override void ApplySegments(VELTELIX.Web.MaskedEditSegmentCollection segments) {
                    this.AddInteger(segments, 1, 12);
                    this.AddLiteral(segments, ":");
                    this.AddInteger(segments, 0, 59);
                    this.AddLiteral(segments, " ");
                    this.AddList(segments, "AM|PM");
                }
            }

            public class UsPhonePreset : MaskPreset {

                public UsPhonePreset()
                    : base("U.S. Phone Number", "800-123-4567") {
                }

                public override void ApplySegments(VELTELIX.Web.MaskedEditSegmentCollection segments) {
                    this.AddMask(segments, "000-000-0000");
                }
            }

            public class UsPhoneNoAreaCodePreset : MaskPreset {

                public UsPhoneNoAreaCodePreset()
                    : base("U.S. Phone Number (No Area Code)", "123-4567") {
                }

                public override void ApplySegments(VELTELIX.Web.MaskedEditSegmentCollection segments) {
                    this.AddMask(segments, "000-0000");
                }
            }

            public class UsSsnPreset : MaskPreset {

                public UsSsnPreset()
                    : base("U.S. Social Security Number", "123-10-1234") {
                }

                public override void ApplySegments(VELTELIX.Web.MaskedEditSegmentCollection segments) {
                    this.AddMask(segments, "000-00-0000");
                }
            }
        }

        #endregion
    }
}
