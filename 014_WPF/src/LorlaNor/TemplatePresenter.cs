/*
 * A ContentPresenter that raises a bubbling TemplateApplied routed event each time its
 * OnApplyTemplate runs, and tracks whether its current content template has been applied. The flag
 * is set in OnApplyTemplate and cleared when ContentTemplate changes, which lets
 * TemplatePartBinder decide whether to read parts at once or wait for the event. A change of
 * ContentStringFormat forces the presenter to rebuild its template. Visual child changes are
 * forwarded through an internal event.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Controls.Internal;

namespace LorlaNor
{
    /// <summary>
    /// Hooks to the TemplateApplied event.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class TemplatePresenter : ContentPresenter
    {
        #region Constructors (2)

        static TemplatePresenter()
        {
            // Bubble routing lets ancestors of the presenter handle TemplateApplied as well as
            // handlers on the presenter itself.
            TemplateAppliedEvent = EventManager.RegisterRoutedEvent(
                "TemplateApplied",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(TemplatePresenter));
            // Replaces ContentStringFormat metadata for this type with a null default and a change
            // callback.
            ContentStringFormatProperty.OverrideMetadata(
                typeof(TemplatePresenter),
                new FrameworkPropertyMetadata(
                    null,
                    (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                    {
                        TemplatePresenter presenter = (TemplatePresenter)d;
                        // Clears ContentPresenter's private _templateIsCurrent field by
                        // reflection, so the next ApplyTemplate picks the template again under the
                        // new format instead of keeping the current one.
                        typeof(ContentPresenter).GetField("_templateIsCurrent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(presenter, false);
                        // Reapplies straight away only when a template had already been applied;
                        // before that, nothing is rebuilt here.
                        if (presenter.IsTemplateApplied) presenter.ApplyTemplate();
                    }));
        }

        #endregion Constructors

        #region Events (2)

        /// <summary>
        /// TemplateApplied.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler TemplateApplied
        {
            add
            {
                AddHandler(TemplateAppliedEvent, value);
            }
            remove
            {
                RemoveHandler(TemplateAppliedEvent, value);
            }
        }

        /// <summary>
        /// TemplateAppliedEvent
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly RoutedEvent TemplateAppliedEvent;

        #endregion Events

        #region Properties (1)

        internal bool IsTemplateApplied
        {
            get
            {
                return _templateApplied;
            }
        }

        #endregion Properties

        #region Methods (4)

        // Internal Methods (1) 

        internal event ItemStateCallback VisualChildrenChanged;

        // Private Methods (3) 

        bool _templateApplied;

        protected override void OnContentTemplateChanged(
            DataTemplate oldContentTemplate, 
            DataTemplate newContentTemplate)
        {
            // Cleared before the base call so IsTemplateApplied reports false until
            // OnApplyTemplate runs for the new template; TemplatePartBinder then waits for the
            // event instead of reading parts at once.
            _templateApplied = false;
            base.OnContentTemplateChanged(oldContentTemplate, newContentTemplate);
        }

        /// <summary>
        /// OnApplyTemplate.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Set before raising the event so handlers that check IsTemplateApplied already see
            // true.
            _templateApplied = true;
            _raiseApplyTemplateEvent();
        }

        private void _raiseApplyTemplateEvent()
        {
            RaiseEvent(new RoutedEventArgs(TemplateAppliedEvent, this));
        }

        protected override void OnVisualChildrenChanged(
            DependencyObject visualAdded, 
            DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            // Forwarded after the base handling, with the same added and removed visuals.
            if (VisualChildrenChanged != null) VisualChildrenChanged(this, new VisualChildrenChangedEventArgs(visualAdded, visualRemoved));
        }

        #endregion Methods
    }
}
