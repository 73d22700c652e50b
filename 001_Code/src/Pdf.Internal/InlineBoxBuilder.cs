/*
 * Builds a tree of LayoutBox groups for the inline ancestors of non-block content, so that each
 * token run lands in the group of its own element, and tracks the horizontal insets those
 * ancestors add. The constructor seeds a chain up to the context boundary under a content-less
 * root. AddLine pops and pushes groups as the content changes. LayoutAll must run before FindBox
 * or GetEdge return anything but null or None.
 */
using System;
using System.Collections.Generic;
using VELTELIX.Base;
using VELTELIX.Pdf.Acm;

namespace Pdf.Internal
{
    #region InlineBoxBuilder
    class InlineBoxBuilder
    {
        #region Fields
        AcmContent firstContentNotAdded;
        AcmContent lastContentOfNextParsingContext;
        /// <summary>
        /// Element whose group is groupChain[0]; the chain holds this element's groups and then its
        /// ancestors' groups, innermost first, with the root last.
        /// </summary>
        AcmContent currentAscendant;
        float leftPaddingSum;
        float rightPaddingSum;
        LayoutBox deepestGroup;
        /// <summary>
        /// Each entry is a child of the entry after it.
        /// </summary>
        List<LayoutBox> groupChain= new List<LayoutBox>();
        Dictionary<AcmContent, LayerOrder> tightnessDict1= new Dictionary<AcmContent, LayerOrder>();
        Dictionary<AcmContent, LayerOrder> tightnessDict2= new Dictionary<AcmContent, LayerOrder>();
        Dictionary<AcmContent, LayoutBox> deepestGroup_dict= new Dictionary<AcmContent, LayoutBox>();
        #endregion
        #region Init
        /// <summary>
        /// For content that is not a block box.
        /// </summary>
        public InlineBoxBuilder(
            AcmContent firstContentNotAdded,
            AcmContent lastContentOfNextContext)
        {
            this.lastContentOfNextParsingContext = lastContentOfNextContext;
            this.firstContentNotAdded= firstContentNotAdded;
            // Block content has no inline ancestors to group, so it is refused before any state is
            // built.
            if (firstContentNotAdded.IsBlock)
                throw new InvalidOperationException();
            this.currentAscendant= firstContentNotAdded;
            this.groupChain= new List<LayoutBox>();

            //Get padded element.
            AcmContent blockBox= firstContentNotAdded;
            LayoutBox lastGroup, lastGroup_cur= null;
            // Climbs through inline ancestors, stopping at the context boundary or at the first
            // non-inline element; neither of these gets a group.
            while (!(blockBox== lastContentOfNextContext || !blockBox.IsInline))
            {
                //Get the box's border, padding, and margin.
                AcmPadding padding= blockBox.GetEffectiveStyle().Padding;
                // Border widths count with the margin, so a group's outer top and bottom space is
                // margin plus border, with padding kept separate.
                AcmPadding marginFinal= blockBox.GetEffectiveStyle().Margin+ blockBox.GetEffectiveStyle().Border.GetWidths();
                //Create ascendant group.
                lastGroup= new LayoutBox(
                    blockBox,
                    marginFinal.Top, marginFinal.Bottom,
                    padding.Top, padding.Bottom);
                //Update sum items.
                this.leftPaddingSum+= padding.Left+ marginFinal.Left;
                // For example, two ancestors each with right padding 2 and right margin plus
                // border 3 give a right inset of 10.
                this.rightPaddingSum+= padding.Right+ marginFinal.Right;
                //Insert the group to the ascendant list.
                if (lastGroup_cur!= null) lastGroup.AttachChild(lastGroup_cur);
                this.groupChain.Add(lastGroup);
                lastGroup_cur= lastGroup;
                //Get the parent box.
                blockBox= blockBox.Parent;
            }
            // The root has no content and zero spacing and becomes RootBox; if the loop did not
            // run, lastGroup_cur is null and AttachChild only refreshes the root's extents.
            lastGroup= new LayoutBox(null, 0.0f, 0.0f, 0.0f, 0.0f);
            lastGroup.AttachChild(lastGroup_cur);
            this.groupChain.Add(lastGroup);
            this.deepestGroup= this.groupChain[this.groupChain.Count- 1];
        }
        #endregion
        #region Properties
        /// <summary>
        /// Covers only the ancestors seeded by the constructor; AddLine does not change it.
        /// </summary>
        public float LeftInset
        {
            get
            {
                return leftPaddingSum;
            }
        }
        public float RightInset
        {
            get
            {
                return rightPaddingSum;
            }
        }
        public LayoutBox RootBox
        {
            get
            {
                return deepestGroup;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Add a line to this data.
        /// </summary>
        /// <param name="line">The line to be added.</param>
        /// <returns>Result state.</returns>
        public bool AddLine(TokenLine line)
        {
            // Returns true when any run's attach changed extents.
            bool changed= false;
            for (int i= 0; i< line.Segments.Length; i++)
            {
                TokenRun child= line.Segments[i];
                AcmContent content= child.Content;
                //Has no content.
                if (content== null) continue;
                //Is a block box.
                if (content.IsBlock)
                    throw new InvalidOperationException();
                //Remove deserted instances.
                if (this.currentAscendant!= content)
                {
                    // Groups shared by the current and the new content stay; only the part below
                    // their common ancestor is replaced.
                    AcmContent ancestor= BaseObject.FindCommonAncestor(currentAscendant, content);
                    //No ancestor.
                    if (ancestor== null)
                        throw new InvalidOperationException();
                    // With a boundary set, the common ancestor must lie inside it, so runs cannot
                    // leave the context's subtree.
                    if (this.lastContentOfNextParsingContext!= null)
                    {
                        if (!ancestor.IsInside(this.lastContentOfNextParsingContext))
                            throw new InvalidOperationException();
                    }
                    // Pops groups innermost first, taking off the same right margin, border and
                    // padding that pushing added.
                    while (this.currentAscendant!= ancestor)
                    {
                        AcmStyle style= this.currentAscendant.GetEffectiveStyle();
                        AcmPadding padding= style.GetMarginBorderPadding();
                        this.rightPaddingSum  -= padding.Right;
                        this.groupChain.RemoveAt(0);
                        this.currentAscendant  = this.currentAscendant.Parent;
                    }
                    //Add new data.
                    List<LayoutBox> groupList= new List<LayoutBox>();
                    AcmContent ascendant= content;
                    // Collects groups from the new content up to, but not including, the ancestor,
                    // innermost first.
                    while (ascendant!= ancestor)
                    {
                        //Get padding, margin and border.
                        AcmPadding padding= ascendant.GetEffectiveStyle().Padding;
                        AcmPadding marginFinal= ascendant.GetEffectiveStyle().Margin+ ascendant.GetEffectiveStyle().Border.GetWidths();
                        //Create a group.
                        LayoutBox group= new LayoutBox(
                            ascendant,
                            marginFinal.Top, marginFinal.Bottom,
                            padding.Top, padding.Bottom);
                        //Get right padding sum.
                        this.rightPaddingSum+= padding.Right+ marginFinal.Right;
                        //Insert the group.
                        groupList.Add(group);
                        //Go next.
                        ascendant= ascendant.Parent;
                    }
                    // Inserts outermost first, so each new group hangs under the current head and
                    // becomes the new head.
                    for (int j= groupList.Count- 1; j>= 0; j--)
                    {
                        LayoutBox group= groupList[j];
                        if (this.groupChain.Count> 0) this.groupChain[0].AttachChild(group);
                        this.groupChain.Insert(0, group);
                    }
                    this.currentAscendant= content;
                }
                //Update the data.
                LayoutBox fg= this.groupChain[0];
                if (fg.AttachChild(child)) changed= true;
            }
            #region Update
            if (changed)
            {
                // Refreshes from index 0 outward, so each parent recomputes after its child.
                for(int i= 0; i< this.groupChain.Count; i++)
                    this.groupChain[i].Relayout();
            }
            #endregion
            //Return the changed state.
            return changed;
        }
        public LayoutBox FindBox(AcmContent content)
        {
            LayoutBox group= null;
            // Null for content without a group, or for any content before LayoutAll fills the
            // table.
            if (this.deepestGroup_dict.TryGetValue(content, out group))
                return group;
            return null;
        }
        /// <summary>
        /// Order matters: indexing sets child indexes, the two passes set top then bottom
        /// tightness, ComputeSizes adds margins only where tightness is set, and the alignment
        /// steps use those sizes.
        /// </summary>
        public void LayoutAll()
        {
            LayoutBox deepGroup= this.RootBox;
            //Create deepest group table for easy search.
            this.RootBox.IndexBoxes(this.deepestGroup_dict);
            deepGroup.AssignEdgeStyles(true, this.tightnessDict1, this.tightnessDict2);
            deepGroup.AssignEdgeStyles(false, this.tightnessDict1, this.tightnessDict2);
            deepGroup.ComputeSizes();
            deepGroup.AlignTopGroup();
            deepGroup.AlignBottomGroup();
        }
        public LayerOrder GetEdge(AcmContent content, bool upward)
        {
            // upward picks the top-edge table, otherwise the bottom-edge one.
            Dictionary<AcmContent, LayerOrder> dict= upward? this.tightnessDict1: this.tightnessDict2;
            LayerOrder result= LayerOrder.None;
            return !dict.TryGetValue(content, out result)? LayerOrder.None: result;
        }
        #endregion
    }
    #endregion
}
