using System.Windows;
using System.Windows.Controls;

namespace LorlaNor
{
    /// <summary>
    /// The frame (title bar and border) around a floating dock view; DockContainer.FloatViewFrameStyle
    /// styles it.
    /// </summary>
    public class WindowChrome : HeaderedContentControl
    {
        static WindowChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowChrome), new FrameworkPropertyMetadata(typeof(WindowChrome)));
        }
    }
}
