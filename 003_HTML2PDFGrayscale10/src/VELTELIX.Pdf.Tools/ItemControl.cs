/*
 * Header-and-content control carrying an ItemType value that defaults to ItemType.Resource and is
 * settable and bindable from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// Child elements written inside the tag in XAML go to Content.
    /// </summary>
    [ContentProperty( "Content" )]
    class ItemControl : HeaderedContentControl
    {
        public static readonly DependencyProperty ItemTypeProperty = DependencyProperty.Register( "ItemType",
            typeof( ItemType ), typeof( ItemControl ), new FrameworkPropertyMetadata( ItemType.Resource ) );

        public ItemType ItemType
        {
            get { return (ItemType)GetValue( ItemTypeProperty ); }
            set { SetValue( ItemTypeProperty, value ); }
        }

    }
}
