using System;
using System.Configuration;

namespace Host.Internal
{
    /// <summary>Settings read from the application configuration.</summary>
    internal enum ConfigKey
    {
        /// <summary>The log file; the process id is inserted before the extension.</summary>
        LogFilePath,

        /// <summary>The base URL that stands for the vendor's servers (custom tests, crash reports); see HttpPoster.Resolve.</summary>
        VendorServer,
    }

    /// <summary>
    /// Reads a setting from the appSettings of the application's .config file (key "VELTELIX.Base.Name"),
    /// or else from the environment variable VELTELIX_BASE_NAME.
    /// </summary>
    internal class AppSetting
    {
        public static string Get(ConfigKey key)
        {
            string name = key.ToString();
            string value = null;
            try
            {
                value = ConfigurationManager.AppSettings["VELTELIX.Base." + name];
            }
            catch (ConfigurationException)
            {
            }
            if (string.IsNullOrEmpty(value))
            {
                value = Environment.GetEnvironmentVariable("VELTELIX_BASE_" + name.ToUpperInvariant());
            }
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
