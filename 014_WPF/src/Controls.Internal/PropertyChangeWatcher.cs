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
        DependencyObject jfvi;
        DependencyPropertyDescriptor jfvj;
        Action jfvk;

        /// <summary>
        /// Creates a new object and adds the associated action immediately.
        /// </summary>
        public PropertyChangeWatcher(DependencyObject element, DependencyProperty property, Action action)
        {
            jfvi = element;
            jfvk = action;
            jfvj = DependencyPropertyDescriptor.FromProperty(property, typeof(T));
            if(jfvj != null)
            {
                jfvj.AddValueChanged(element, OnEventHandled);
            }
        }

        void OnEventHandled(object sender, EventArgs e)
        {
            if (jfvk != null) jfvk();
        }

        public void Dispose()
        {
            if(jfvj != null)
            {
                jfvj.RemoveValueChanged(jfvi, OnEventHandled);
                jfvj = null;                
            }
        }
    }
}
