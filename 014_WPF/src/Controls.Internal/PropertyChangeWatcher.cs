using System;
using System.Reflection;
using System.Windows;
using System.ComponentModel;

namespace Controls.Internal
{
    /// <summary>
    /// Allows listening to changes to the value of a dependency property and performing an action immediately.
    /// </summary>
    [Obfuscation(Exclude=false, Feature="rename", ApplyToMembers=true)]
    class PropertyChangeWatcher<T> : IDisposable
    {
        DependencyObject element;
        DependencyPropertyDescriptor descriptor;
        Action action;

        /// <summary>
        /// Creates a new object and adds the associated action immediately.
        /// </summary>
        public PropertyChangeWatcher(DependencyObject element, DependencyProperty property, Action action)
        {
            this.element = element;
            this.action = action;
            descriptor = DependencyPropertyDescriptor.FromProperty(property, typeof(T));
            if(descriptor != null)
            {
                descriptor.AddValueChanged(element, OnEventHandled);
            }
        }

        void OnEventHandled(object sender, EventArgs e)
        {
            if (action != null) action();
        }

        public void Dispose()
        {
            if(descriptor != null)
            {
                descriptor.RemoveValueChanged(element, OnEventHandled);
                descriptor = null;                
            }
        }
    }
}
