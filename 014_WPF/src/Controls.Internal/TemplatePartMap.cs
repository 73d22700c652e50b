/*
 * Holds the named elements found in one FrameworkElement's template, looked up once when the map
 * is built. The constructor calls the protected FrameworkElement.GetTemplateChild through
 * reflection for each requested name and keeps only results that are FrameworkElements. Later
 * lookups read that snapshot, so a template change needs a new map. The handler helpers attach or
 * detach routed event handlers on a part by name and do nothing when the name was not found.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using LorlaNor;

namespace Controls.Internal
{
    /// <summary>
    /// Helps getting template parts.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class TemplatePartMap
    {
        #region Constructors (2)

        /// <summary>
        /// Constructor.
        /// </summary>
        internal TemplatePartMap()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="uiparts"></param>
        internal TemplatePartMap(FrameworkElement parent, params string[] uiparts)
        {
            // A duplicate name just writes the same entry again; an unknown name or a child that
            // is not a FrameworkElement leaves no entry, so FindPart later returns null for it.
            foreach (string name in uiparts)
            { 
                FrameworkElement element = TemplatePartMap.GetTemplateChild(parent, name) as FrameworkElement;
                if (element != null) _part[name] = element;
            }
        }

        #endregion Constructors

        #region Fields (1)

        private System.Collections.Generic.Dictionary<string, FrameworkElement> _part = new System.Collections.Generic.Dictionary<string, FrameworkElement>();

        #endregion Fields

        #region Methods (6)

        // Public Methods (5) 

        public void AddPartHandler(string name, RoutedEvent evt, RoutedEventHandler handler)
        { 
            FrameworkElement part = FindPart(name);
            // A missing part is skipped silently, so callers can ask for parts a template may not
            // define.
            if (part != null)
            {
                part.AddHandler(evt, handler);
            }
        }

        /// <summary>
        /// Returns null instead of throwing for names that were not found when the map was built.
        /// </summary>
        public FrameworkElement FindPart(string name)
        {
            FrameworkElement part = null;
            if (_part.TryGetValue(name, out part)) return part;
            return null;
        }

        /// <summary>
        /// Calls FrameworkElement.GetTemplateChild.
        /// </summary>
        internal static object GetTemplateChild(FrameworkElement element, string name)
        { 
            // GetTemplateChild is protected, so it is reached by reflection on FrameworkElement
            // itself; as an instance method of the base type it works for any derived element
            // passed in.
            System.Reflection.MethodInfo method = typeof(FrameworkElement).GetMethod(
                "GetTemplateChild", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Passes on whatever GetTemplateChild yields, which is null when the name is not in
            // the element's applied template.
            object part = method.Invoke(element, new object[] { name });
            return part;
        }

        public void RemovePartHandler(string name, RoutedEvent evt, RoutedEventHandler handler)
        { 
            FrameworkElement part = FindPart(name);
            // Same rule as AddPartHandler: nothing happens for a name with no stored part.
            if (part != null)
            {
                part.RemoveHandler(evt, handler);
            }
        }
        // Names the callers use for FindPart / AddPartHandler / RemovePartHandler.
        public FrameworkElement GetPart(string name) { return FindPart(name); }
        public void AddHandler(string name, RoutedEvent evt, RoutedEventHandler handler) { AddPartHandler(name, evt, handler); }
        public void RemoveHandler(string name, RoutedEvent evt, RoutedEventHandler handler) { RemovePartHandler(name, evt, handler); }
        #endregion Methods
   }
}
