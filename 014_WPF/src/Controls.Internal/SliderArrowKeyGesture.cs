/*
 * Matches an unmodified key press on a slider against two keys, so that one gesture stands for a
 * single movement direction. Which of the two keys fires depends on whether the slider's direction
 * is effectively reversed.
 */
using System.Windows;
using System.Windows.Input;

#nullable enable

#pragma warning disable CS1591

namespace Controls.Internal {
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class SliderArrowKeyGesture : InputGesture {
        private readonly bool _isHorizontal;
        private readonly Key _downKey;
        private readonly Key _upKey;

        public SliderArrowKeyGesture(Key upKey, Key downKey, bool horizontal) {
            _upKey = upKey;
            _downKey = downKey;
            _isHorizontal = horizontal;
        }

        private bool IsReversed(LorlaNor.SliderBase slider) {
            if (!_isHorizontal) {
                return slider.IsDirectionReversed;
            }
            // Right-to-left flow flips a horizontal slider, so the result is an exclusive-or. For
            // example, IsDirectionReversed true with RightToLeft gives false, not reversed.
            return slider.IsDirectionReversed != (slider.FlowDirection == FlowDirection.RightToLeft);
        }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs) {
            if ((inputEventArgs is KeyEventArgs) && (targetElement is LorlaNor.SliderBase)) {
                // Any held modifier, such as Shift, means no match.
                if (Keyboard.Modifiers == 0) {
                    Key key = KeyAccess.GetRealKey((KeyEventArgs)inputEventArgs);
                    if (_upKey == key) {
                        // The up key matches only when not reversed, and the down key only when
                        // reversed.
                        return !this.IsReversed((LorlaNor.SliderBase)targetElement);
                    }
                    if (_downKey == key) {
                        return this.IsReversed((LorlaNor.SliderBase)targetElement);
                    }
                    return false;
                }
            }
            return false;
        }
    }
}
