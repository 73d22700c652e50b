using System;
using System.Reflection;

namespace Host.Internal
{
    /// <summary>Finds the file an assembly was loaded from.</summary>
    internal class AssemblyLocator
    {
        /// <summary>
        /// The original file of the assembly (its code base, also when the assembly was shadow-copied),
        /// or null when the assembly was not loaded from a file on disk.
        /// </summary>
        public static string GetOriginalPath(Assembly assembly)
        {
            if (assembly.IsDynamic)
            {
                return null;
            }
            try
            {
                Uri uri = new Uri(assembly.CodeBase);
                if (uri.IsFile && System.IO.File.Exists(uri.LocalPath))
                {
                    return uri.LocalPath;
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
