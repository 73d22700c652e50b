using System;
using System.Collections.Generic;
using VELTELIX.Pdf.Acm;

namespace Pdf.Internal
{
    #region LayoutBox
    //Block box ascent group.
    class LayoutBox : IVector3
    {
        #region Fields
        LayoutBox predecessorGroup;
        AcmContent content;
        LayoutGroup name;
        float topMargin;
        float bottomMargin;
        float topPadding;
        float bottomPadding;
        float y0;
        float y1;
        LayerOrder outlineTopTightness= LayerOrder.None;
        LayerOrder outlineBottomTightness= LayerOrder.None;
        int indexInParent= -1;
        #endregion
        #region Init
        /// <summary>
        /// Ascent group of a block box.
        /// </summary>
        /// <param name="content">The block box.</param>
        /// <param name="topMargin">Margin on the top.</param>
        /// <param name="bottomMargin">Margin at the bottom.</param>
        /// <param name="topPadding">Padding on the top.</param>
        /// <param name="bottomPadding">Padding at the bottom.</param>
        public LayoutBox(AcmContent content, float topMargin, float bottomMargin, float topPadding, float bottomPadding)
        {
            this.content= content;
            this.name= new LayoutGroup();
            this.topMargin= topMargin;
            this.bottomMargin= bottomMargin;
            this.topPadding= topPadding;
            this.bottomPadding= bottomPadding;
        }
        #endregion
        #region Properties
        /// <summary>
        /// The block box.
        /// </summary>
        /// <returns>"content" field value.</returns>
        public AcmContent Content
        {
            get
            {
                return content;
            }
        }
        /// <summary>
        /// Offset of the content-box of the block box from the top of this group.
        /// </summary>
        public float X
        {
            get
            {
                return y0;
            }
        }
        /// <summary>
        /// Height of the content-box of the block box.
        /// </summary>
        public float Y
        {
            get
            {
                return y1- y0;
            }
        }
        public float Z
        {
            get
            {
                return name.Z+ this.topPadding+ this.bottomPadding;
            }
        }
        /// <summary>
        /// Offset of the top margin of the block box from the top of this group.
        /// </summary>
        public float Top
        {
            get
            {
                return y0;
            }
        }
        /// <summary>
        /// Offset of the bottom margin of the block box from the top of this group.
        /// </summary>
        public float Bottom
        {
            get
            {
                return y1;
            }
        }
        /// <summary>
        /// Height of the group: its content's ascent and descent with the paddings.
        /// </summary>
        public float Height
        {
            get
            {
                return y1;
            }
        }
        /// <summary>
        /// Offset of the baseline from the top of this group.
        /// </summary>
        public float BaselineOffset
        {
            get
            {
                return y0;
            }
        }
        /// <summary>
        /// Index of this instance in its parent.
        /// </summary>
        public int IndexInParent
        {
            get
            {
                return indexInParent;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Add a child group.
        /// </summary>
        /// <param name="group">Child group to be added.</param>
        /// <returns>The result.</returns>
        public bool AttachChild(IVector3 group)
        {
            if (group is LayoutBox)
                ((LayoutBox)group).predecessorGroup= this;
            bool childUpdated= group!= null? this.name.AddChild(group): this.name.UpdateExtents(0);
            if (!childUpdated) return false;
            //Has empty group's blanks.
            if (this.name.X== 0.0f && this.name.Y== 0.0f)
            {
                this.y0= 0.0f;
                this.y1= 0.0f;
                return true;
            }
            //Update the positions.
            this.y0= this.name.X+ this.topPadding;
            this.y1= this.y0+ this.name.Y+ this.bottomPadding;
            return true;
        }
        /// <summary>
        /// Update the positions.
        /// </summary>
        /// <returns>The result.</returns>
        public bool Relayout()
        {
            return this.AttachChild(null);
        }
        /// <summary>
        /// Determine the outline breaking state.
        /// </summary>
        /// <param name="upward">True: the outline upward breaks.
        /// False: the outline downward breaks.</param>
        /// <param name="dict1">Target dictionary.</param>
        /// <param name="dict2">Target dictionary 2.</param>
        public void AssignEdgeStyles(
            bool upward,
            Dictionary<AcmContent, LayerOrder> dict1,
            Dictionary<AcmContent, LayerOrder> dict2)
        {
            //Get the child groups.
            List<IVector3> childGroups= this.name.GetChildren();
            //If there is no child groups, return.
            if (childGroups== null|| childGroups.Count== 0) return;
            //Get the boundary child group.
            IVector3 childGroup= upward? childGroups[0]: childGroups[childGroups.Count- 1];
            if (childGroup is TokenRun)
            {
                //The child group is a line box.
                TokenRun lineGroup= (TokenRun)childGroup;
                if (upward)
                {
                    if (lineGroup.StartsWithOpen)
                    {
                        this.outlineTopTightness= LayerOrder.Front;
                        //Tell the next group that its outline breaks too.
                        if (childGroups.Count> 1)
                        {
                            childGroup= childGroups[1];
                            if (childGroup is LayoutBox)
                            {
                                ((LayoutBox)childGroup).AssignEdgeStyles(true, dict1, dict2);
                            }
                        }
                    }
                    else
                        this.outlineTopTightness= LayerOrder.Back;
                }
                else
                {
                    if (!lineGroup.EndsWithClose)
                        this.outlineBottomTightness= LayerOrder.Back;
                }
            }
            else if (childGroup is LayoutBox)
            {
                //Next group is a block box.
                if (upward)
                    this.outlineTopTightness= LayerOrder.Back;
                else
                    this.outlineBottomTightness= LayerOrder.Back;
                LayoutBox blockGroup= (LayoutBox)childGroup;
                blockGroup.AssignEdgeStyles(upward, dict1, dict2);
            }
            if (this.content!= null)
            {
                if (this.outlineTopTightness!= LayerOrder.None)
                    this.SetEdgeStyle(this.content, dict1, this.outlineTopTightness);
                if (this.outlineBottomTightness!= LayerOrder.None)
                    this.SetEdgeStyle(this.content, dict2, this.outlineBottomTightness);
            }
        }
        void SetEdgeStyle(
            AcmContent content,
            Dictionary<AcmContent, LayerOrder> dict,
            LayerOrder tightness)
        {
            dict[content]= tightness;
            if (tightness== LayerOrder.Back)
            {
                AcmContent parent= content.Parent;
                if (parent!= null && parent.IsInline)
                    this.SetEdgeStyle(parent, dict, tightness);
            }
        }
        public void ComputeSizes()
        {
            #region Update children first
            bool childUpdated= false;
            List<IVector3> childGroups= this.name.GetChildren();
            if (childGroups!= null)
            {
                foreach (IVector3 childGroup in childGroups)
                {
                    LayoutBox childBlockGroup= childGroup as LayoutBox;
                    if (childBlockGroup== null) continue;
                    childBlockGroup.ComputeSizes();
                    childUpdated= true;
                }
            }
            if (childUpdated)
                this.name.UpdateExtents(0);
            #endregion
            #region Update this
            float height0= this.name.X;
            float height1= this.name.Y;
            height0+= this.topPadding;
            height1+= this.bottomPadding;
            if (this.outlineTopTightness!= LayerOrder.None)
                height0+= this.topMargin;
            if (this.outlineBottomTightness!= LayerOrder.None)
                height1+= this.bottomMargin;
            this.y0= height0;
            this.y1= height0+ height1;
            #endregion
        }
        public void AlignTopGroup()
        {
            //Next child group of the parent at the top.
            LayoutBox ascendant= this;
            List<LayoutBox> ascendantList= new List<LayoutBox>();
            //Find bottom child groups of the parent at the top.
            while (ascendant!= null && ascendant.outlineBottomTightness== LayerOrder.Back)
            {
                ascendantList.Add(ascendant);
                List<IVector3> childGroups= ascendant.name.GetChildren();
                if (childGroups!= null && childGroups.Count> 0 && childGroups[childGroups.Count- 1] is LayoutBox)
                    ascendant= (LayoutBox)childGroups[childGroups.Count- 1];
                else
                    break;
            }
            //Find the maximum space.
            float heightMax= 0.0f;
            //Against each ascendant group.
            for (int i= 1; i< ascendantList.Count; i++)
            {
                ascendant= ascendantList[i];
                if (ascendant.outlineTopTightness!= LayerOrder.None)
                    continue;
                //Iterate the ancestor's children groups, and store the heights into a list.
                List<IVector3> childGroups= new List<IVector3>();
                LayoutBox group= ascendant;
                while (group!= null)
                {
                    LayoutBox parent= group.predecessorGroup;
                    if (parent!= null)
                    {
                        List<IVector3> subGroups= parent.name.GetChildren();
                        for (int j= 0; j< subGroups.Count- 1; j++)//Not include Padding-Box.
                            childGroups.Add(subGroups[j]);
                    }
                    group= parent;
                }
                //Iterate all heights.
                for (int j= 0; j< childGroups.Count; j++)
                {
                    IVector3 childGroup= childGroups[j];
                    if (childGroup.Y> heightMax)
                        heightMax= childGroup.Y;
                }
                heightMax+= ascendant.topMargin;
            }
            //Adjust the height of content-equivalent area.
            if (heightMax> this.Y) this.y1= this.y0+ heightMax;
        }
        public void AlignBottomGroup()
        {
            //Next child group of the parent at the bottom.
            LayoutBox ascendant= this;
            List<LayoutBox> ascendantList= new List<LayoutBox>();
            //Find top children groups of the parents at the bottom.
            while (ascendant!= null && ascendant.outlineTopTightness== LayerOrder.Back)
            {
                ascendantList.Add(ascendant);
                List<IVector3> childGroups= ascendant.name.GetChildren();
                if (childGroups!= null && childGroups.Count> 0 && childGroups[0] is LayoutBox)
                    ascendant= (LayoutBox)childGroups[0];
                else
                    break;
            }
            //Find maximum space.
            //Against next group not overlapped with this instance.
            float heightMax= 0.0f;
            for (int i= 1; i< ascendantList.Count; i++)
            {
                ascendant= ascendantList[i];
                if (ascendant.outlineBottomTightness!= LayerOrder.None)
                    continue;
                //Iterate the ascendant's children groups, and store the heights into a list.
                List<IVector3> childGroups= new List<IVector3>();
                LayoutBox group= ascendant;
                while (group!= null)
                {
                    LayoutBox parent= group.predecessorGroup;
                    if (parent!= null)
                    {
                        List<IVector3> subGroups= parent.name.GetChildren();
                        for (int j= 1; j< subGroups.Count; j++)//Not include Margin.
                            childGroups.Add(subGroups[j]);
                    }
                    group= parent;
                }
                //Iterate all heights.
                for (int j= 0; j< childGroups.Count; j++)
                {
                    IVector3 childGroup= childGroups[j];
                    if (childGroup.X> heightMax)
                        heightMax= childGroup.X;
                }
                heightMax+= ascendant.bottomMargin;
            }
            //Update the positions.
            if (heightMax> this.y0)
            {
                float y0_delta= heightMax- this.y0;
                this.y0+= y0_delta;
                this.y1+= y0_delta;
            }
        }
        public void CollectSiblings(LayoutBox ascendant, List<LayoutBox> list, bool includingTopMargin)
        {
            while (ascendant.content!= null)
            {
                LayoutBox parent= ascendant.predecessorGroup;
                List<IVector3> childGroups= parent.name.GetChildren();
                if (includingTopMargin)
                {
                    for (int i= ascendant.IndexInParent- 1; i>= 0; i--)
                    {
                        IVector3 childGroup= childGroups[i];
                        if (childGroup is LayoutBox) list.Add((LayoutBox)childGroup);
                    }
                }
                else
                {
                    for (int i= ascendant.IndexInParent+ 1; i< childGroups.Count; i++)
                    {
                        IVector3 childGroup= childGroups[i];
                        if (childGroup is LayoutBox) list.Add((LayoutBox)childGroup);
                    }
                }
                if (parent.content!= null)
                    list.Add(parent);
                ascendant= parent;
            }
        }
        public void IndexBoxes(Dictionary<AcmContent, LayoutBox> dict)
        {
            if (content!= null) dict[content]= this;
            List<IVector3> childGroups= name.GetChildren();
            for (int i= 0; i< childGroups.Count; i++)
            {
                IVector3 childGroup= childGroups[i];
                if (!(childGroup is LayoutBox)) continue;
                LayoutBox childBlockGroup= (LayoutBox)childGroup;
                childBlockGroup.indexInParent= i;
                childBlockGroup.IndexBoxes(dict);
            }
        }
        #endregion
    }
    #endregion
}
