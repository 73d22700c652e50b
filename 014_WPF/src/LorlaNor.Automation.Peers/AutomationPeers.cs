using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LorlaNor.Automation.Peers
{
    /// <summary>Exposes a LorlaNor Expander to UI Automation (expand/collapse pattern).</summary>
    public class ExpanderAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider
    {
        public ExpanderAutomationPeer(Expander owner) : base(owner) { }

        Expander Expander { get { return (Expander)Owner; } }

        protected override string GetClassNameCore() { return "Expander"; }

        protected override AutomationControlType GetAutomationControlTypeCore() { return AutomationControlType.Group; }

        public override object GetPattern(PatternInterface patternInterface)
        {
            return patternInterface == PatternInterface.ExpandCollapse ? this : base.GetPattern(patternInterface);
        }

        public ExpandCollapseState ExpandCollapseState
        {
            get { return Expander.IsExpanded ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed; }
        }

        public void Expand() { Expander.IsExpanded = true; }

        public void Collapse() { Expander.IsExpanded = false; }

        internal void NotifyExpandingCollapsingEvent(bool oldValue, bool newValue)
        {
            RaisePropertyChangedEvent(ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty,
                oldValue ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed,
                newValue ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed);
        }
    }

    /// <summary>Exposes a LorlaNor ProgressBar to UI Automation.</summary>
    public class ProgressBarAutomationPeer : System.Windows.Automation.Peers.ProgressBarAutomationPeer
    {
        public ProgressBarAutomationPeer(ProgressBar owner) : base(owner) { }

        protected override string GetClassNameCore() { return "ProgressBar"; }
    }

    /// <summary>Exposes a LorlaNor selector (ListBox, TabControl) to UI Automation.</summary>
    public abstract class SelectorAutomationPeerBase : SelectorAutomationPeer
    {
        protected SelectorAutomationPeerBase(Selector owner) : base(owner) { }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new ItemPeer(item, this);
        }

        sealed class ItemPeer : SelectorItemAutomationPeer
        {
            readonly bool isTab;

            internal ItemPeer(object item, SelectorAutomationPeer owner) : base(item, owner) { isTab = owner.Owner is TabControl; }

            protected override AutomationControlType GetAutomationControlTypeCore() { return isTab ? AutomationControlType.TabItem : AutomationControlType.ListItem; }

            protected override string GetClassNameCore() { return isTab ? "TabItem" : "ListBoxItem"; }
        }
    }

    public class ListBoxAutomationPeer : SelectorAutomationPeerBase
    {
        public ListBoxAutomationPeer(ListBox owner) : base(owner) { }

        protected override string GetClassNameCore() { return "ListBox"; }

        protected override AutomationControlType GetAutomationControlTypeCore() { return AutomationControlType.List; }
    }

    public class TabControlAutomationPeer : SelectorAutomationPeerBase
    {
        public TabControlAutomationPeer(TabControl owner) : base(owner) { }

        protected override string GetClassNameCore() { return "TabControl"; }

        protected override AutomationControlType GetAutomationControlTypeCore() { return AutomationControlType.Tab; }
    }
}

namespace LorlaNor
{
    /// <summary>Exposes a LorlaNor Slider to UI Automation as a range value.</summary>
    public class SliderAutomationPeer : RangeBaseAutomationPeer
    {
        public SliderAutomationPeer(Slider owner) : base(owner) { }

        protected override string GetClassNameCore() { return "Slider"; }

        protected override AutomationControlType GetAutomationControlTypeCore() { return AutomationControlType.Slider; }
    }
}
