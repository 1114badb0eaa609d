namespace Agilent.TMFramework.Configuration
{
	using System.Collections;
	using System.Collections.Specialized;
	using System.Configuration;
	using System.Xml;

	/// <summary>
	/// Summary description for Configuration.
	/// </summary>
	internal sealed class Config
	{
		/// <summary>
		/// The collection is built on first access and published only when complete, so two first
		/// readers on different threads may each build one, but neither sees a partial one.
		/// </summary>
		private static HybridDictionary settings;

		internal static IDictionary InitialConfigurationSettings
		{
			get
			{
				if(settings == null)
				{
					// The true argument makes keys case-insensitive.
					HybridDictionary table = new HybridDictionary(true);
					table.Add("policies", Policies.InitialConfigurationSettings);
					settings = table;
				}
				return settings;
			}
		}
	}

	/// <summary>
	/// Reads the policies section of the program's configuration file into the nested tables
	/// that PolicyManager reads, shaped like Config.InitialConfigurationSettings.
	/// </summary>
	public sealed class ConfigSectionHandler : IConfigurationSectionHandler
	{
		/// <summary>
		/// Each attribute becomes a string entry, and each child element a table keyed by its
		/// name attribute, or by its tag where it has none.
		/// </summary>
		public object Create(object parent, object configContext, XmlNode section)
		{
			// The true argument makes keys case-insensitive.
			HybridDictionary table = new HybridDictionary(true);
			foreach(XmlAttribute attribute in section.Attributes)
			{
				table[attribute.Name] = attribute.Value;
			}
			foreach(XmlElement child in section.SelectNodes("*"))
			{
				string key = child.HasAttribute("name") ? child.GetAttribute("name") : child.Name;
				table[key] = Create(parent, configContext, child);
			}
			return table;
		}
	}
}
