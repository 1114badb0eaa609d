namespace Agilent.TMFramework.Configuration
{
	using System.Collections;
	using System.Collections.Specialized;

	/// <summary>
	/// Summary description for Configuration.
	/// </summary>
	internal sealed class Config
	{
		/// <summary>
		/// The collection is built once on first access and is not locked, so two first readers on
		/// different threads may each build one.
		/// </summary>
		private static HybridDictionary settings;

		internal static IDictionary InitialConfigurationSettings
		{
			get
			{
				if(settings == null)
				{
					// The true argument makes keys case-insensitive.
					settings = new HybridDictionary(true);
					settings.Add("policies", Policies.InitialConfigurationSettings);
				}
				return settings;
			}
		}
	}
}
