using System;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using Controls.Internal;

namespace LorlaNor
{
    /// <summary>
    /// An adorner that displays the adorned element through a data template.
    /// </summary>
    [Obfuscation(Exclude=false, Feature="rename", ApplyToMembers=true)]
    class TemplatedAdorner : Adorner, IDisposable
    {
        FrameworkElement nktr;
        ContentPresenter tivv;

        /// <summary>
        /// The control may not be loaded when the constructor is called, so we have to wait.
        /// </summary>
        RoutedEventHandler tivw;

        AdornerLayer xctj;
        UIElement huwi;
        Transform tivx = Transform.Identity;

        /// <summary>
        /// Creates a new TemplatedAdorner for the specified element.
        /// </summary>
        public TemplatedAdorner(FrameworkElement control, DataTemplate template) : base(control)
        {
            nktr = control;

            if (template != null)
            {
                tivv = new System.Windows.Controls.ContentPresenter();
                tivv.Content = control;
                tivv.ContentTemplate = template;

                AddLogicalChild(tivv);
                AddVisualChild(tivv);

                //We need contents
                tivv.ApplyTemplate();

                huwi = VisualTreeHelper.GetChild(tivv, 0) as UIElement;
                
                if (control.IsLoaded)
                {                    
                    ShowMyself();
                }
                else
                {
                    tivw = new RoutedEventHandler(OnLoaded);                    
                    control.Loaded += tivw;
                }
            }
        }

        /// <summary>
        /// Gets the content of this adorner.
        /// </summary>
        public ContentPresenter Content
        {
            get { return tivv; }
        }

        /// <summary>
        /// Gets or sets the render transform of the template's root element.
        /// </summary>
        public Transform ContentTransform
        {
            get { return tivx; }
            set
            {
                tivx = value;
                if(huwi != null)
                {
                    huwi.RenderTransform = value;
                }
            }
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            if (tivv != null)
                tivv.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));

            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0) throw new ArgumentOutOfRangeException("index");
            return tivv;
        }

        protected override int VisualChildrenCount
        {
            get { return tivv == null ? 0 : 1; }
        }

        void ShowMyself()
        {
            if (xctj != null) throw new InvalidOperationException();

            xctj = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (xctj != null)
            {                
                xctj.Add(this);
            }
        }

        public void Dispose()
        {
            if (tivw != null)
            {
                nktr.Loaded -= tivw;
                tivw = null;
            }

            if (xctj != null)
            {
                xctj.Remove(this);
                xctj = null;
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            nktr.Loaded -= tivw;
            tivw = null;
            ShowMyself();
        }
    }
}
