/*
 * Reads named parts from a TemplatePresenter's applied template and reports each new set of parts
 * to subscribers. Bind finds the presenter, either by name inside the owning control's template or
 * as passed in, and subscribes to its TemplateApplied event. Each time that event fires, a fresh
 * TemplatePartMap is built and PartsChanged is raised with the previous map and the new one. The
 * previous map is kept in a field, so the first notification carries an empty map as the old
 * parts.
 */
using System.Windows;
using LorlaNor;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Reflection;

namespace Controls.Internal
{
    /// <summary>
    /// Helps to read named tempate parts. 
    /// Must call Bind() when OnApplyTemplate is called, and wait for the TemplateApplied 
    /// event to be fired on the control.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class TemplatePartBinder
    {
        #region Constructors (2)

        public TemplatePartBinder(
            Control counter,
            string templatePresenterName,
            params string[] uiparts)
        {
            // Only stored here; Bind resolves the presenter by this name within the control's
            // template on every call.
            _counter = counter;
            _templatePresenterName = templatePresenterName;
            _partNames = uiparts;
        }

        public TemplatePartBinder(
            TemplatePresenter templatePresenter,
            params string[] uiparts)
        {
            // With a presenter given directly, _counter and _templatePresenterName stay null, so
            // Bind uses this presenter as is and PartsChanged reports a null PartName.
            _templatePresenter = templatePresenter;
            _partNames = uiparts;
        }

        #endregion Constructors

        #region Fields (5)

        private Control _counter;
        private TemplatePresenter _templatePresenter;
        private string _templatePresenterName;
        private string[] _partNames;
        /// <summary>
        /// Map from the last notification; it starts empty so the first PartsChanged gets an empty
        /// OldParts rather than null.
        /// </summary>
        private TemplatePartMap _reader = new TemplatePartMap();

        #endregion Fields

        #region Events (1)

        /// <summary>
        /// PartsChanged.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public event ItemCallback PartsChanged;

        #endregion Events

        #region Properties (1)

        /// <summary>
        /// TemplatePresenter.
        /// </summary>
        public TemplatePresenter Presenter
        {
            get
            {
                return _templatePresenter;
            }
        }

        #endregion Properties

        #region Methods (3)

        // Public Methods (1) 

        /// <summary>
        /// Bind.
        /// </summary>
        public void Bind()
        {
            // Unhooks the presenter from any earlier Bind, so repeated calls leave one handler on
            // the same presenter and a replaced presenter stops notifying.
            if (_templatePresenter != null) _templatePresenter.RemoveHandler(TemplatePresenter.TemplateAppliedEvent, new RoutedEventHandler(_FireReadedEvent));
            TemplatePresenter presenter = null;
            if (_counter != null)
            {
                // The as cast yields null both when no element has that name and when it is not a
                // TemplatePresenter; either way nothing is hooked below.
                presenter = _counter.Template.FindName(_templatePresenterName, _counter) as TemplatePresenter;
            }
            else
            {
                presenter = _templatePresenter;
            }
            if (presenter != null)
            {
                presenter.AddHandler(TemplatePresenter.TemplateAppliedEvent, new RoutedEventHandler(_FireReadedEvent));
                _templatePresenter = presenter;

                // If the template presenter's ApplyTemplate is already called and we already hooked its TemplateApplied event, 
                // make sure that the _FireReadedEvent is always called.
                if (presenter.IsTemplateApplied) _FireReadedEvent(null, null);
            }
        }
        // Private Methods (2) 

        void _FireReadedEvent(object sender, RoutedEventArgs e)
        {
            // Reads every requested name from the presenter's current template; names not found
            // are simply absent from the new map.
            TemplatePartMap helper = new TemplatePartMap(_templatePresenter, _partNames);
            try
            {
                // PartName carries the presenter's name, not a part name; handlers get the
                // previous map too, so they can for example detach handlers from old parts and
                // attach them to new ones.
                if (PartsChanged != null) PartsChanged(this, new TemplatePartsChangedEventArgs(_templatePresenterName, _reader, helper));
            }
            finally
            {
                // Done in finally so the new map becomes the old one even when a handler throws;
                // the next notification then reports it as OldParts.
                _reader = helper;
            }
        }

        #endregion Methods
    }
}
