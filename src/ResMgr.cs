namespace Agilent.TMFramework.Configuration
{
	using System;
	using System.Resources;
	using System.Globalization;

	/// <summary>
	/// Static holder for the assembly's localized strings; every accessor goes through one shared
	/// ResourceManager created on first use.
	/// </summary>
	internal sealed class ResMgr 
	{
		private static ResourceManager s_rm = null;

		// Don't let anyone create an instance of this
		private ResMgr() {}

		// Get a pointer to the resource manager
		internal static ResourceManager ResourceManager 
		{
			get 
			{
				if (s_rm == null) 
				{
					// The return value is ignored here because InitResourceManager has already
					// stored the instance in s_rm.
					InitResourceManager();
				}

				return s_rm;
			}
		}

		// Initialize the resource manager
		private static ResourceManager InitResourceManager() 
		{
			if (s_rm == null) 
			{
				// Lock only the type being initialized
				Type type = typeof(ResMgr);

				// Locking on the Type object means any other code that locks typeof(ResMgr)
				// contends with this initialization.
				lock (type)
				{
					// Double-Checked Locking pattern to reduce locking
					if (s_rm == null) 
					{
						string ns = type.Namespace;
						// The base name is this type's namespace plus ".Res", so the resources
						// must be embedded under that name in the same assembly.
						s_rm = new ResourceManager(ns + ".Res", type.Module.Assembly);
					}
				}
			}

			return s_rm;
		}
		
		// Mimic what ResourceManager does wrt default language lookup (current UI language)
		internal static string GetString(string name) 
		{
			// Demand initialization
			if (s_rm == null) 
			{
				InitResourceManager();
			}

			// ResourceManager.GetString returns null when the name has no entry, so the property
			// getters below can hand back null.
			return s_rm.GetString(name);
		}
		
		// Use this when want to use a different language
		internal static string GetString(string name, CultureInfo culture) 
		{
			// Demand initialization
			if (s_rm == null) 
			{
				InitResourceManager();
			}

			return s_rm.GetString(name, culture);
		}
		
		// Mimic what ResourceManager does wrt default language lookup (current UI language)
		internal static object GetObject(string name) 
		{
			// Demand initialization
			if (s_rm == null) 
			{
				InitResourceManager();
			}

			return s_rm.GetObject(name);
		}
		
		
		// Use this when want to use a different language
		internal static object GetObject(string name, CultureInfo culture) 
		{
			// Demand initialization
			if (s_rm == null) 
			{
				InitResourceManager();
			}

			return s_rm.GetObject(name, culture);
		}

		internal static String ArgumentStringCannotBeNull
		{
			get
			{
				return ResMgr.GetString("ArgumentStringCannotBeNull");
			}
		}

		internal static String ArgumentStringIsEmpty
		{
			get
			{
				return ResMgr.GetString("ArgumentStringIsEmpty");
			}
		}

		internal static String ThresholdSwitchTooLow 
		{
			get 
			{
				return ResMgr.GetString("ThresholdSwitch_ThresholdTooLow");
			}
		}

		internal static String ResultsSwitchLevelTooLow 
		{
			get 
			{
				return ResMgr.GetString("ResultsLevelSwitch_LevelTooLow");
			}
		}

		internal static String ResultsSwitchLevelTooHigh 
		{
			get 
			{
				return ResMgr.GetString("ResultsLevelSwitch_LevelTooHigh");
			}
		}

		internal static String PolicyNameNotFound
		{
			get
			{
				return ResMgr.GetString("PolicyNameNotFound");
			}
		}

		internal static String OverrideDescription
		{
			get
			{
				return ResMgr.GetString("PolicyOverrideDescription");
			}
		}

		internal static String DefaultSwitchListing
		{
			get
			{
				return ResMgr.GetString("PolicySelector_DefaultSwitchListing");
			}
		}

		internal static String SwitchListingMissingPolicy
		{
			get
			{
				return ResMgr.GetString("PolicySelector_SwitchListingMissingPolicy");
			}
		}

	}
}
