/*
 * Defines a grid column whose editor is a MaskedEdit control that is created on demand and placed
 * in the container the base column supplies. EnsureMaskedEdit creates a default editor with
 * ControlSkinID "None", and GetContainer calls it before adding the editor to the container once.
 * CopyFrom replaces the editor with a fresh copy of the source's. MergeStyle copies the other
 * column's editor whole when this column has none, or copies its properties into the existing one.
 * ClearTooltip requires an existing editor to hold at least one segment.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;

namespace VELTELIX.Web
{
    public class MaskedEditColumn : GridColumn
    {
        public MaskedEditColumn():base(App.Internal.Level2.Level8,true)
        {
        }

        #region MaskedEditColumn specific properties

        /// <summary>
        /// Null until EnsureMaskedEdit runs, a copy is made or an editor is assigned.
        /// </summary>
        MaskedEdit maskedEdit;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public MaskedEdit MaskedEdit
        {
            get
            {
                if (this.maskedEdit != null)
                {
                    // The editor is re-sited on the grid on every read; with no grid its current
                    // Site is kept.
                    if (this.Grid != null) maskedEdit.Site = this.Grid.Site;
                }
                return this.maskedEdit;
            }
            set
            {
                // The outgoing editor is detached from its Site before the field changes;
                // assigning null also detaches it and leaves the column with no editor.
                if (this.maskedEdit != null) this.maskedEdit.Site = null;
                this.maskedEdit = value;
            }
        }

        public void EnsureMaskedEdit()
        {
            if (this.maskedEdit == null)
            {
                this.maskedEdit = new MaskedEdit();
                this.maskedEdit.ControlSkinID = "None";
            }
        }

        private void CopyMaskedEditFrom(MaskedEditColumn source)
        {
            // A new editor is always built here, never the current one reused; the source's Site
            // is copied afterwards, and a source without an editor clears this column's editor.
            // CopyFrom passes true to CopyPropertiesFrom, while MergeStyle passes false.
            if (source.maskedEdit != null)
            {
                this.MaskedEdit = new MaskedEdit();
                this.MaskedEdit.ControlSkinID = "None";
                this.MaskedEdit.CopyPropertiesFrom(source.MaskedEdit, true);
                this.maskedEdit.Site = source.maskedEdit.Site; 
            }
            else this.MaskedEdit = null;
        }

        #endregion

        protected override void CopyFrom(GridColumn source)
        {
            base.CopyFrom(source);
            MaskedEditColumn sourceColumn = (MaskedEditColumn)source;
            this.CopyMaskedEditFrom(sourceColumn);
        }

        internal override void ClearTooltip()
        {
            if (this.maskedEdit != null)
            {
                // Only an existing editor is checked; a column that never created one passes
                // without error.
                if (this.maskedEdit.Segments.Count == 0)
                    throw new Exception("The MaskedEdit control for at least one of the MaskedEditColumn does not contain any MaskedEditSegment. It must contain at least one segment. Please edit the MaskedEdit's Segments property to define segment(s).");

                this.SetTooltip(this.maskedEdit.ClientID);
            }
        }

        internal override bool MergeStyle(GridColumn other)
        {
            MaskedEditColumn otherColumn = ((MaskedEditColumn)other);
            base.MergeStyle(other);
            // A column without an editor takes a full copy of the other's, or stays without one if
            // the other has none; a column with an editor keeps it and receives the other's
            // properties.
            if (this.maskedEdit == null)
            {
                this.CopyMaskedEditFrom(otherColumn);
            }
            else
            {
                if (otherColumn.maskedEdit != null)
                {
                    this.maskedEdit.CopyPropertiesFrom(otherColumn.maskedEdit, false);
                }
            }
            return true;
        }

        #region override protected methods.

        protected internal override System.Web.UI.Control GetContainer()
        {
            this.EnsureMaskedEdit();
            System.Web.UI.Control ctrl = base.GetContainer();
            // The Contains check keeps repeated calls from adding the same editor to the container
            // twice.
            if (!ctrl.Controls.Contains(this.maskedEdit))
            {
                ctrl.Controls.Add(this.maskedEdit);
            }
            return ctrl;
        }
        #endregion
    }
}
