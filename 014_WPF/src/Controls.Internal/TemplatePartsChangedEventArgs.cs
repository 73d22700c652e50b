/*
 * Event argument types that carry before-and-after state. One serves TemplatePartBinder's
 * PartsChanged notification, pairing the previous and freshly read part maps. The other serves
 * TemplatePresenter's visual-children notification, passing on the added and removed visuals. Both
 * are fixed once built, as their values are set only in their constructors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using Controls.Internal;
using LorlaNor;

namespace Controls.Internal
{
    /// <summary>
    /// Event args for TemplatePartBinder.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class TemplatePartsChangedEventArgs : EventArgs
    {
        #region Constructors (1)

        public TemplatePartsChangedEventArgs(
            string templatePresenterName,
            TemplatePartMap oldReader,
            TemplatePartMap newReader)
        {
            // Despite the property name, this holds the template presenter's name, which is null
            // when the binder was built from a presenter directly.
            PartName = templatePresenterName;
            // OldParts is the map from the previous notification (empty on the first), and
            // NewParts is the one just read.
            OldParts = oldReader;
            NewParts = newReader;
        }

        #endregion Constructors

        #region Properties (3)

        public string PartName
        {
            get;
            private set;
        }

        public TemplatePartMap NewParts 
        {
            get;
            private set;
        }

        public TemplatePartMap OldParts 
        {
            get;
            private set;
        }

        #endregion Properties
   }

    /// <summary>
    /// Eventargs for VisualChildrenChanged event.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class VisualChildrenChangedEventArgs : EventArgs
    {
        #region Fields (2)

        private DependencyObject _visualAdded;
        private DependencyObject _visualRemoved;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Contructor.
        /// </summary>
        public VisualChildrenChangedEventArgs(DependencyObject visualAdded, DependencyObject visualRemoved)
        { 
            // Values come straight from TemplatePresenter.OnVisualChildrenChanged; either may be
            // null, as in a call that only adds or only removes a child.
            _visualAdded = visualAdded;
            _visualRemoved = visualRemoved;
        }

        #endregion Constructors

        #region Properties (2)

        /// <summary>
        /// VisualAdded.
        /// </summary>
        public DependencyObject VisualAdded
        {
            get { return _visualAdded; }
        }

        /// <summary>
        /// VisualRemoved.
        /// </summary>
        public DependencyObject VisualRemoved
        {
            get { return _visualRemoved; }
        }

        #endregion Properties
    }
}
