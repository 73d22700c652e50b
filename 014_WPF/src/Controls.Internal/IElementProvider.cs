/*
 * Lets a caller reset a provider, check it is prepared, and get its visual.
 */
namespace Controls.Internal {
    using System.Windows;

    internal interface IElementProvider {
        void Reset();
        bool IsPrepared();
        UIElement GetVisual();
    }
}
