using System;
using System.Collections.Generic;
using System.Windows;

namespace VELTELIX.Base
{
    /// <summary>
    /// Keeps the themed elements that have been initialized, so that a theme change can reach them.
    /// </summary>
    public static class ThemeManager
    {
        static readonly List<WeakReference> s_Elements = new List<WeakReference>();

        public static void Register(FrameworkElement element)
        {
            lock (s_Elements)
            {
                s_Elements.RemoveAll(r => !r.IsAlive);
                s_Elements.Add(new WeakReference(element));
            }
        }
    }
}
