/*
 * The label's settings live in a state bag owned by a paired state node, with one slot per
 * StyleIndex value. The nested EditableLabelState resolves the two style slots when the bag is
 * read, lists them as child parts, and builds them on demand through the owner's GetElementStyle.
 */
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELTELIX.Web
{
    partial class EditableLabel
    {
        /// <summary>
        /// Slots 0 and 1 hold the two element styles, and this order fixes the child positions used
        /// by GetChildren and CreateChild.
        /// </summary>
        private static int[] styleIndexes = new int[] { (int)StyleIndex.NormalStyle2, (int)StyleIndex.ActiveStyle2 };

        private class EditableLabelState : App.Internal.PairedStateNode
        {
            private EditableLabel owner;

            /// <summary>
            /// 9 equals StyleIndex.ItemCount, the number of slots the properties use.
            /// </summary>
            public EditableLabelState(EditableLabel label, App.Internal.PairedStateNode parent)
                : base(parent, 0, 9)
            {
                owner = label;
            }

            public override App.Internal.SerializableStateBag GetState()
            {
                App.Internal.SerializableStateBag bag = base.GetState();
                if (bag != null)
                {
                    for (int i = 0; i < EditableLabel.styleIndexes.Length; i++)
                        App.Internal.StateNode.ResolveEntry(bag, EditableLabel.styleIndexes[i]);
                }

                return bag;
            }

            protected override App.Internal.IPartProvider[] GetChildren()
            {
                App.Internal.SerializableStateBag bag = State;
                // One entry per style, which stays null while no bag exists.
                App.Internal.IPartProvider[] r = new App.Internal.IPartProvider[EditableLabel.styleIndexes.Length];
                if (bag != null)
                {
                    for (int i = 0; i < EditableLabel.styleIndexes.Length; i++)
                        r[i] = (App.Internal.IPartProvider)bag[EditableLabel.styleIndexes[i]];
                }

                return r;
            }

            protected override App.Internal.IPartProvider CreateChild(int index)
            {
                // Index 0 yields NormalStyle and 1 yields ActiveStyle, and any higher index yields
                // null.
                if (index < EditableLabel.styleIndexes.Length)
                    return owner.GetElementStyle(EditableLabel.styleIndexes[index]);
                else
                    return null;
            }
        }

        /// <summary>
        /// The values are bag slot numbers, and the properties use 2 to 8 as literals, so
        /// reordering them breaks stored state. NormalStyleAlias shares slot 0.
        /// </summary>
        private enum StyleIndex
        {
            NormalStyle2 = 0,
            NormalStyleAlias = 0,
            ActiveStyle2,
            HintIndex,
            ValueIndex,
            FormatIndex,
            MaxLengthIndex,
            ClientSideOnChangeIndex,
            AutoSelectIndex,
            AllowEditIndex,
            ItemCount
        }

        /// <summary>
        /// Reads without creating a bag, while EnsureStateBag serves writes and style access.
        /// </summary>
        private App.Internal.SerializableStateBag GetStateBag()
        {
            return state.State;
        }

        private App.Internal.SerializableStateBag EnsureStateBag()
        {
            return state.EnsuredState;
        }

        protected override App.Internal.PairedStateNode GetPart()
        {
            return state;
        }

        /// <summary>
        /// Goes through EnsureStateBag, so even reading NormalStyle creates state.
        /// </summary>
        private ElementStyle GetElementStyle(int index)
        {
            return App.Internal.StateNode.GetOrCreateElementStyle(this, EnsureStateBag(), index);
        }

        private ElementStyle GetElementStyle(StyleIndex index)
        {
            return GetElementStyle((int)index);
        }

        private App.Internal.PairedStateNode state;

        protected override void OnStyleRefresh()
        {
            // Reapplies both styles from the current bag.
            ApplyStylesAt(state.State, styleIndexes);
        }

        private void ApplyElementStyle(int index)
        {
            ApplyElementStyle(state.State, index);
        }

        private bool valueChanged;
    }
}
