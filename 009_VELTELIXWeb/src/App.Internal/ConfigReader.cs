/*
 * Reads role-scoped settings from the "eo" configuration section and answers string, bool and int
 * lookups for the current web request. The section's settings elements are grouped by role once
 * and cached application-wide. Each request picks a role: an explicit override, else "*" when
 * authenticated, else "?". It stores that role's element list in HttpContext.Items, and GetSetting
 * searches the list from the last element back. Objects registered through Subscribe sit in a list
 * shared through the application cache, and each gets Apply called whenever the request's role
 * changes.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Web;
using System.Xml;
using System.Configuration;

namespace App.Internal
{

    public class ConfigReader
    {
        /// <summary>
        /// Holds the table last built by AllSettings; the getter returns this field, while the
        /// cache entry only decides when it is rebuilt.
        /// </summary>
        private static RoleSettings infoManager = null;

        private const string ConfigCacheKey = "eo_config";
        private const string ConfigSectionName = "eo";

        /// <summary>
        /// Rebuilds the role table on first use and whenever the "eo_config" cache entry is
        /// missing, for example after eviction; a section that is absent or not an XmlElement
        /// yields a table holding only empty "*" and "?" lists.
        /// </summary>
        private static RoleSettings AllSettings
        {
            get
            {
                if (HttpRuntime.Cache[ConfigCacheKey] == null)
                {
                    XmlElement xmlElement = ConfigurationSettings.GetConfig(ConfigSectionName) as XmlElement;
                    infoManager = new RoleSettings(xmlElement);
                    HttpRuntime.Cache[ConfigCacheKey] = infoManager;
                }
                return infoManager;
            }
        }

        /// <summary>
        /// Maps each role name to the ordered list of settings elements that name it, kept in
        /// document order.
        /// </summary>
        private class RoleSettings
        {
            private Hashtable hashTable = new Hashtable();

            public RoleSettings(XmlElement xmlDataElement)
            {
                if (xmlDataElement != null)
                {
                    foreach (XmlNode settingsNod in xmlDataElement.ChildNodes)
                    {
                        XmlElement settingsEle = settingsNod as XmlElement;
                        if (settingsEle != null)
                        {
                            // Text, whitespace and comment nodes are skipped by the cast above,
                            // but any element other than settings stops loading with an exception.
                            if (settingsEle.Name != "settings")
                                throw new Exception(String.Format("Configuration element '{0}' is not allowed.", settingsEle.Name));
                            string role = ReadXMLEleAttri(settingsEle, "role");
                            // A comma-separated list files the same element under each trimmed
                            // name; role="*, admin" appends it to both the "*" and "admin" lists.
                            string[] roleNames = role.Split(new char[] { ',' });
                            for (int i = 0; i < roleNames.Length; i++)
                            {
                                string roleName = roleNames[i];
                                roleName = roleName.Trim();
                                ArrayList rolePofiles = LoadRolePile(roleName);
                                rolePofiles.Add(settingsEle);
                            }
                        }
                    }
                }
                // Creates the "*" and "?" lists even when no element names them, so the indexer
                // never returns null for these two roles.
                ArrayList pilesForAll = LoadRolePile("*");
                ArrayList newArray = LoadRolePile("?");
            }

            private ArrayList LoadRolePile(string roleName)
            {
                ArrayList configs = (ArrayList)hashTable[roleName];
                if (configs == null)
                {
                    configs = new ArrayList();
                    hashTable[roleName] = configs;
                }
                return configs;
            }

            private string ReadXMLEleAttri(XmlElement element, string name)
            {
                string value = string.Empty;
                XmlAttribute attribute = element.Attributes[name];
                if (attribute != null)
                {
                    value = attribute.Value;
                }
                // Throws when the attribute is absent or when StringHelpers.IsNonEmpty rejects its
                // value, so every settings element must carry a role attribute.
                if (!StringHelpers.IsNonEmpty(value))
                    throw new Exception(String.Format("Configuration element '{0}' must have '{1}' attribute set.", element.Name, name));
                return value;
            }

            /// <summary>
            /// Returns null for any role that no settings element names, apart from "*" and "?";
            /// IndexerName exposes the indexer as Profiles to languages that see it as a property.
            /// </summary>
            [IndexerName("Profiles")]
            public ArrayList this[string role]
            {
                get
                {
                    return (ArrayList)hashTable[role];
                }
            }
        }

        public static string CurrentRole
        {
            set
            {
                // Without an HTTP context there is nowhere to keep the role, so the assignment is
                // ignored.
                if (HttpContext.Current == null)
                    return;
                string oldRole = CurrentRole;
                if (value != oldRole)
                {
                    HttpContext.Current.Items["eo_config.r"] = value;
                    // Re-reading lets a null assignment clear the override: the getter falls back
                    // to "*" or "?", and if that equals the old role the subscribers are not
                    // re-applied.
                    value = CurrentRole;
                }
                ArrayList infos = AllSettings[value];
                // A role other than "*" or "?" with no settings elements throws here, after the
                // override has already been stored.
                if (infos == null)
                    throw new Exception(String.Format("There are no configuration settings for role '{0}'.",value));
                // Stores the list under the same Items key that GetSetting reads.
                HttpContext.Current.Items["eo_config"] = infos;
                if (value != oldRole)
                {
                    // The context is known to exist here, so GetSettingItems returns a list; Apply
                    // runs only when the role actually changed.
                    foreach (IInitializable eachConfig in GetSettingItems)
                        eachConfig.Apply();
                }
            }

            get
            {
                if (HttpContext.Current == null)
                    return "?";
                string role = (string)HttpContext.Current.Items["eo_config.r"];
                if (role != null)
                    return role;

                // Authenticated users get "*"; everyone else, including requests with no user,
                // gets "?".
                if (HttpContext.Current.User != null
                    && HttpContext.Current.User.Identity != null
                    && HttpContext.Current.User.Identity.IsAuthenticated)
				{
                    return "*";
				}
                return "?";
            }
        }

		/// <summary>
		/// The subscriber list lives in the application cache under "eo_config.h", so all requests
		/// share it; it is null outside a request.
		/// </summary>
		private static ArrayList GetSettingItems
		{
			get 
			{ 
				string paramName = ConfigCacheKey + ".h";
				if (HttpContext.Current == null)
					return null;
				ArrayList settingItems = (ArrayList)HttpContext.Current.Cache[paramName];
				if (settingItems == null)
				{
					settingItems = new ArrayList();
					HttpContext.Current.Cache[paramName] = settingItems;
				}
				return settingItems;
			}
		}

		/// <summary>
		/// Registration is silently dropped when there is no HTTP context.
		/// </summary>
		internal static void Subscribe(IInitializable config)
        {
            ArrayList items = GetSettingItems;
            if (items != null)
            {
                GetSettingItems.Add(config);
            }
        }

        public static string GetSetting(string profile, string nodePath, string attrName, bool required, string defaultValue)
        {
            ArrayList configs;
            if(HttpContext.Current!=null)
            { 
                // Assigning the role to itself runs the setter, which fills Items["eo_config"] for
                // this request or throws for a role without settings. Apply is not called, because
                // the role does not change.
                CurrentRole = CurrentRole;
                 configs = (ArrayList)HttpContext.Current.Items[ConfigCacheKey];
            }
            else
                configs = AllSettings["?"];
            if (configs != null)
            {
                // Walks from last to first so later settings elements override earlier ones, and
                // an element without a profile attribute applies to every profile. With two "*"
                // elements holding <menu width="100"/> then <menu width="200"/>, GetSetting(p,
                // "menu", "width", ...) returns "200".
                for (int j = configs.Count - 1; j >= 0; j--)
                {
                    XmlNode node = (XmlNode)configs[j];
                    XmlAttribute valueAttri = node.Attributes["profile"];
                    if (valueAttri != null)
                    {
                        if (valueAttri.Value != profile)
                            continue;
                    }

                    // nodePath is an XPath evaluated relative to the settings element; the last
                    // matching node carrying attrName wins.
                    XmlNodeList nodeEles = node.SelectNodes(nodePath);
                    for (int i = nodeEles.Count - 1; i >= 0; i--)
                    {
                        valueAttri = nodeEles[i].Attributes[attrName];
                        if (valueAttri != null)
                            return valueAttri.Value;
                    }
                }
            }
            // A missing required setting throws only when no default is given; otherwise
            // defaultValue is returned, which may be null for an optional setting.
            if (required)
            {
                if (defaultValue == null)
                    throw new Exception(
                        string.Format("Setting value is required (Role='{0}', Profile='{1}', NodePath='{2}', AttrName='{3}'), please check the documentation for details about how to add VELTELIX configuration items into your web.config.",
                            CurrentRole, profile, nodePath, attrName));
            }
            return defaultValue;
        }

        public static bool GetBoolSetting(string profile, string nodePath, string attrName, bool required, string defaultValue)
        {
            string value = GetSetting(profile, nodePath, attrName, required, defaultValue);
            // Only "1", "yes" and "true", in any letter case, count as true; any other text gives
            // false.
            value = value.ToLower();
            if (value == "1" || value == "yes" || value == "true")
                return true;
            return false;
        }

        public static int GetIntSetting(string profile, string nodePath, string attrName, bool required, string defaultValue)
        {
            string value = GetSetting(profile, nodePath, attrName, required, defaultValue);
            // int.Parse throws FormatException for text that is not an integer.
            return int.Parse(value);
        }
    }
}
