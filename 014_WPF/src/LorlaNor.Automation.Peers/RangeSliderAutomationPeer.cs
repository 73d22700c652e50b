using System.Windows.Automation.Peers;

namespace LorlaNor.Automation.Peers
{
    /// <summary>Exposes a RangeSlider to UI Automation as a range value.</summary>
    public class RangeSliderAutomationPeer : RangeBaseAutomationPeer
    {
        public RangeSliderAutomationPeer(RangeSlider owner) : base(owner) { }

        protected override string GetClassNameCore() { return "RangeSlider"; }

        protected override AutomationControlType GetAutomationControlTypeCore() { return AutomationControlType.Slider; }
    }
}
