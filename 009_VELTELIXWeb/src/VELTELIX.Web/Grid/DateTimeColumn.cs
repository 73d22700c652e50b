/*
 * Defines a grid column whose editor is a DatePicker that is created on demand and placed in the
 * container the base column supplies. EnsureDatePicker builds a default picker, styled from the
 * "Outlook2003" skin when that skin is found, and GetContainer calls it before adding the picker
 * to the container once. CopyFrom and MergeStyle both go through CopyDatePickerFrom, which
 * overwrites this column's picker from another column's picker and also copies its Site. Reading
 * the DatePicker property points an existing picker's Site at the owning grid's Site.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
namespace VELTELIX.Web
{
    public class DateTimeColumn : GridColumn
    {
        public DateTimeColumn():base(App.Internal.Level2.Level7,true)
        {
        }

        #region DateTimeColumn specific properties

        /// <summary>
        /// Null until EnsureDatePicker runs, a copy is made or a picker is assigned; ClearTooltip
        /// and MergeStyle act only when it is set.
        /// </summary>
        DatePicker datePicker;
        [Browsable(false)]
        [Description("Gets or sets the DatePicker object used by this column.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public DatePicker DatePicker
        {
            get
            {
                if (this.datePicker != null)
                {
                    // The picker is re-sited on every read, so it follows the grid the column is
                    // bound to; with no grid the current Site is kept.
                    if(this.Grid!=null) this.datePicker.Site = this.Grid.Site;
                }
                return this.datePicker;
            }
            set { this.datePicker = value; }
        }
        public void EnsureDatePicker()
        {
            if (this.datePicker == null)
            {
                this.datePicker = new DatePicker();
                // If the skin lookup returns null, the new picker keeps its own defaults;
                // ControlSkinID is set to "None" either way.
                Calendar cal = App.Internal.DatePickerSkins.GetSkin("Outlook2003");
                if (cal != null)
                {
                    this.datePicker.CopyFrom(cal,false);
                }
                this.datePicker.ControlSkinID = "None";
            }
        }

        #endregion

        internal override void ClearTooltip()
        {
            if (this.datePicker != null)
            {
                // Columns that never created a picker do nothing here.
                this.SetTooltip(this.datePicker.ClientID);
            }
        }

        /// <summary>
        /// Makes this column's picker mirror the source's: an existing picker is reused and
        /// overwritten, a missing one is created first, and a source without a picker leaves this
        /// column with none.
        /// </summary>
        private void CopyDatePickerFrom(DateTimeColumn source)
        {
            if (source.datePicker != null)
            {
                this.EnsureDatePicker();

                this.DatePicker.ControlSkinID = "None";
                this.DatePicker.CopyFrom(source.datePicker, false);
                // The Site is copied separately after CopyFrom, so the copy is sited where the
                // source picker was.
                this.datePicker.Site = source.datePicker.Site;
            }
            else this.datePicker = null;
        }

        protected override void CopyFrom(GridColumn source)
        {
            base.CopyFrom(source);
            DateTimeColumn sourceColumn = (DateTimeColumn)source;
            this.CopyDatePickerFrom(sourceColumn);
        }

        internal override bool MergeStyle(GridColumn other)
        {
            DateTimeColumn otherColumn = ((DateTimeColumn)other);
            base.MergeStyle(other);
            if (this.datePicker != null)
            {
                // Merging only copies the picker when both columns already have one; a column
                // without a picker stays without one, and MergeStyle always reports success.
                if (otherColumn.datePicker != null) this.CopyDatePickerFrom(otherColumn);
            }
            return true;
        }
        #region override protected methods.

        protected internal override System.Web.UI.Control GetContainer()
        {
            this.EnsureDatePicker();
            System.Web.UI.Control ctrl = base.GetContainer();
            // The Contains check keeps repeated calls from adding the same picker to the container
            // twice.
            if (!ctrl.Controls.Contains(this.datePicker))
            {
                ctrl.Controls.Add(this.datePicker);
            }
            return ctrl;
        }
        #endregion
    }
}
