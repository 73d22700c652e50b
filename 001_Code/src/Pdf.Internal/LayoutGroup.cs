using System.Collections.Generic;
using VELTELIX.Pdf.Acm;

namespace Pdf.Internal
{
    #region LayoutGroup
    class LayoutGroup : IVector3
    {
        #region Fields
        float x;
        float y;
        float z;
        List<IVector3> children;
        #endregion
        #region Init
        public LayoutGroup()
        {
        }
        #endregion
        #region Properties
        public float X
        {
            get
            {
                return x;
            }
        }
        public float Y
        {
            get
            {
                return y;
            }
        }
        public float Z
        {
            get
            {
                return z;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Get the child groups.
        /// </summary>
        /// <returns>"children" field value.</returns>
        public List<IVector3> GetChildren()
        {
            return children;
        }
        /// <summary>
        /// Add a child group and update this group's information.
        /// </summary>
        /// <param name="group">Child group to be added.</param>
        /// <returns>True if this group's information is updated.</returns>
        public bool AddChild(IVector3 group)
        {
            if (this.children== null) this.children= new List<IVector3>();
            this.children.Add(group);
            return this.UpdateExtents(this.children.Count- 1);
        }
        /// <summary>
        /// Update this group's information.
        /// </summary>
        /// <param name="startIndex">First child group index whose information has not been the counted.</param>
        /// <returns>True: this group's information has been updated.</returns>
        public bool UpdateExtents(int startIndex)
        {
            bool updated= false;
            if (this.children!= null)
            {
                for (int i= startIndex; i< this.children.Count; i++)
                {
                    //Get the next child group.
                    IVector3 childGroup= this.children[i];
                    if (this.x < childGroup.X)
                    {
                        this.x  = childGroup.X;
                        updated = true;
                    }
                    if (this.y < childGroup.Y)
                    {
                        this.y  = childGroup.Y;
                        updated = true;
                    }
                    if (this.z < childGroup.Z)
                    {
                        this.z  = childGroup.Z;
                        updated = true;
                    }
                }
            }
            return updated;
        }
        #endregion
    }
    #endregion
}
