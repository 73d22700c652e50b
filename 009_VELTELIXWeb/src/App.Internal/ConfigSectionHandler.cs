/*
 * Hands the configuration section XmlNode back unchanged, leaving all parsing to the caller of
 * GetConfig.
 */
using System.Configuration;
using System.Xml;

namespace App.Internal
{
	public class ConfigSectionHandler : IConfigurationSectionHandler
	{
		object IConfigurationSectionHandler.Create(object parent,
			object configContext,
			XmlNode section)
		{
			return section;
		}
	}
}
