/*
 * Shows a data-template rendering of a framework element on top of that element through its
 * adorner layer. The constructor makes a ContentPresenter with the element as content and the
 * template applied, and keeps it as the adorner's single visual child. If the element is already
 * loaded, the adorner joins the layer at once; otherwise it waits for the element's first Loaded
 * event. ArrangeOverride stretches the presenter over the adorner, and ContentTransform goes to
 * the template's root visual. Dispose detaches a pending Loaded handler and removes the adorner
 * from its layer.
 */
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
        FrameworkElement control;
        ContentPresenter contentPresenter;

        /// <summary>
        /// The control may not be loaded when the constructor is called, so we have to wait.
        /// </summary>
        RoutedEventHandler loadedHandler;

        AdornerLayer adornerLayer;
        UIElement templateRoot;
        Transform contentTransform = Transform.Identity;

        /// <summary>
        /// Creates a new TemplatedAdorner for the specified element.
        /// </summary>
        public TemplatedAdorner(FrameworkElement control, DataTemplate template) : base(control)
        {
            this.control = control;

            // With a null template no presenter is made, so the adorner has no visual children and
            // is never added to a layer.
            if (template != null)
            {
                contentPresenter = new System.Windows.Controls.ContentPresenter();
                contentPresenter.Content = control;
                contentPresenter.ContentTemplate = template;

                AddLogicalChild(contentPresenter);
                AddVisualChild(contentPresenter);

                //We need contents
                contentPresenter.ApplyTemplate();

                // ApplyTemplate above creates the presenter's child, so the root can be read here.
                // It is null if that child is not a UIElement, and ContentTransform then only
                // stores the value.
                templateRoot = VisualTreeHelper.GetChild(contentPresenter, 0) as UIElement;
                
                // GetAdornerLayer searches the element's visual ancestors, so joining is put off
                // until the element is loaded.
                if (control.IsLoaded)
                {                    
                    ShowMyself();
                }
                else
                {
                    loadedHandler = new RoutedEventHandler(OnLoaded);                    
                    control.Loaded += loadedHandler;
                }
            }
        }

        /// <summary>
        /// Gets the content of this adorner.
        /// </summary>
        public ContentPresenter Content
        {
            get { return contentPresenter; }
        }

        /// <summary>
        /// Gets or sets the render transform of the template's root element.
        /// </summary>
        public Transform ContentTransform
        {
            get { return contentTransform; }
            set
            {
                contentTransform = value;
                if(templateRoot != null)
                {
                    templateRoot.RenderTransform = value;
                }
            }
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            if (contentPresenter != null)
                contentPresenter.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));

            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 exists; layout walks children by VisualChildrenCount, which is 0
            // without a template.
            if (index != 0) throw new ArgumentOutOfRangeException("index");
            return contentPresenter;
        }

        protected override int VisualChildrenCount
        {
            get { return contentPresenter == null ? 0 : 1; }
        }

        void ShowMyself()
        {
            // Guards against adding the adorner twice; ShowMyself runs once, from the constructor
            // or from the first Loaded.
            if (adornerLayer != null) throw new InvalidOperationException();

            adornerLayer = AdornerLayer.GetAdornerLayer(AdornedElement);
            // If no layer is found, the adorner is not shown and Dispose has nothing to remove.
            if (adornerLayer != null)
            {                
                adornerLayer.Add(this);
            }
        }

        public void Dispose()
        {
            if (loadedHandler != null)
            {
                control.Loaded -= loadedHandler;
                loadedHandler = null;
            }

            if (adornerLayer != null)
            {
                adornerLayer.Remove(this);
                adornerLayer = null;
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first stops a later Loaded event from calling ShowMyself again, which
            // would throw once a layer is set.
            control.Loaded -= loadedHandler;
            loadedHandler = null;
            ShowMyself();
        }
    }
}
