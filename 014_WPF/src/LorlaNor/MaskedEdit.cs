using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace LorlaNor
{
    /// <summary>
    /// A text box made of segments (<see cref="MaskedEditSegment"/> items): each segment edits its
    /// own part and <see cref="Text"/> is the parts joined. Setting Text hands each segment the part
    /// it accepts.
    /// </summary>
    public class MaskedEdit : ItemsControl, IThemedControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(MaskedEdit),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((MaskedEdit)d).OnTextChanged((string)e.NewValue)));

        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MaskedEdit));

        bool updatingText;

        static MaskedEdit()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MaskedEdit), new FrameworkPropertyMetadata(typeof(MaskedEdit)));
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanelProperty.OverrideMetadata(typeof(MaskedEdit), new FrameworkPropertyMetadata(new ItemsPanelTemplate(panel)));
        }

        public MaskedEdit()
        {
            AddHandler(MaskedEditSegment.ValueChangedEvent, new RoutedPropertyChangedEventHandler<object>((s, e) => UpdateText()));
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public event RoutedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            Controls.Internal.ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MaskedEditSegment;
        }

        void OnTextChanged(string text)
        {
            if (!updatingText)
            {
                updatingText = true;
                try
                {
                    string rest = text ?? string.Empty;
                    foreach (object item in Items)
                    {
                        MaskedEditSegment segment = item as MaskedEditSegment;
                        if (segment != null)
                            rest = segment.MatchText(rest);
                    }
                }
                finally
                {
                    updatingText = false;
                }
            }
            RaiseEvent(new RoutedEventArgs(TextChangedEvent, this));
        }

        /// <summary>Joins the segments' texts into <see cref="Text"/>.</summary>
        void UpdateText()
        {
            if (updatingText)
                return;
            StringBuilder text = new StringBuilder();
            foreach (object item in Items)
            {
                MaskedEditSegment segment = item as MaskedEditSegment;
                if (segment != null)
                    text.Append(segment.Text);
            }
            updatingText = true;
            try
            {
                Text = text.ToString();
            }
            finally
            {
                updatingText = false;
            }
        }
    }
}
