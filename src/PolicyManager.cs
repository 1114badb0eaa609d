using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;

namespace Agilent.TMFramework.Configuration
{
	/// <summary>
	/// Factory and accessors for policies management
	/// </summary>
	internal sealed class Policies
	{
		private static PolicyManager s_policyManager;

		internal static PolicyManager Manager
		{
			get
			{
				// Double-checked creation makes every caller share one manager.
				if( s_policyManager == null )
				{
					lock( typeof( PolicyManager ) )
					{
						if( s_policyManager == null )
							s_policyManager = new PolicyManager();
					}
				}
				return s_policyManager;
			}
		}

		internal static IDictionary InitialConfigurationSettings
		{
			get { return PolicyManager.InitialConfigurationSettings; }
		}
	}

	/// <summary>
	/// Internal PolicyManager - manages to the settings from configurationSettings as well as provides the
	/// accessors to change switches.
	/// </summary>
	internal class PolicyManager
	{
		private string m_defaultPolicy;
		private HybridDictionary m_policies;
		private Policy m_activePolicy;
		private ArrayList m_activeSwitches;

		// Internal --------------------------------------------------------------------
		internal PolicyManager() 
		{
			m_defaultPolicy = "";
			m_policies = new HybridDictionary(true);
			m_activePolicy = null;
			m_activeSwitches = new ArrayList();
			this.InitializeSettings();
		}

		internal static IDictionary InitialConfigurationSettings
		{
			get
			{
				HybridDictionary polset = new HybridDictionary( true );
				HybridDictionary policyEntry = null;

				// Lowercase "default" is read as "Default" later; the lookup works because this
				// table ignores case.
				polset["default"] = "Normal";

				// Unlike the other policies, this table is case-sensitive, so its "name" and
				// "description" lookups need the exact lowercase keys.
				policyEntry = new HybridDictionary();
				policyEntry["name"] = "Normal";
				policyEntry["description"] = "Use this policy for normal testing";
				policyEntry["Publishing Level"] = BuildSwitchEntry("Publishing Level", "Sequencing", "All", "Override" );
				policyEntry["Stop On Fail Count"] = BuildSwitchEntry("Stop On Fail Count", "Sequencing", "1", "Override" );
				polset["Normal"] = policyEntry;

				policyEntry = new HybridDictionary(true);
				policyEntry["name"] = "Error Recovery";
				policyEntry["description"] = "Use during error recovery to suppress results publishing and run past failures.";
				policyEntry["Publishing Level"] = BuildSwitchEntry("Publishing Level", "Sequencing", "None", "Override" );
				policyEntry["Stop On Fail Count"] = BuildSwitchEntry("Stop On Fail Count", "Sequencing", "0", "Override" );
				polset["Error Recovery"] = policyEntry;

				policyEntry = new HybridDictionary(true);
				policyEntry["name"] = "Initialization";
				policyEntry["description"] = "Use during initialization to suppress results publishing and run past failures.";
				policyEntry["Publishing Level"] = BuildSwitchEntry("Publishing Level", "Sequencing", "None", "Override" );
				policyEntry["Stop On Fail Count"] = BuildSwitchEntry("Stop On Fail Count", "Sequencing", "0", "Override" );
				polset["Initialization"] = policyEntry;

				policyEntry = new HybridDictionary(true);
				policyEntry["name"] = "Debug";
				policyEntry["description"] = "Use during debugging sessions to include more information";
				policyEntry["Publishing Level"] = BuildSwitchEntry("Publishing Level", "Sequencing", "All", "Override" );
				policyEntry["Stop On Fail Count"] = BuildSwitchEntry("Stop On Fail Count", "Sequencing", "0", "Override" );
				polset["Debug"] = policyEntry;

				return polset;
			} // end InitialConfigurationSettings get
		} // end property

		private static IDictionary BuildSwitchEntry( string name, string subsystem, string value, string policy )
		{
			HybridDictionary switchEntry = new HybridDictionary(true);
			switchEntry["name"] = name;
			switchEntry["subsystem"] = subsystem;
			switchEntry["value"] = value;
			switchEntry["policy"] = policy;

			return switchEntry;
		}

		private void InitializeSettings()
		{
			IDictionary section;

			// A configuration section is used when it holds a "policies" table; otherwise the
			// built-in defaults apply.
			section = ConfigurationSettings.GetConfig( "agilent.tmFramework.configuration") as IDictionary;
			if( section != null )
			{
				section = section["policies"] as IDictionary;
			}
			if( section == null )
			{
				section = InitialConfigurationSettings;
			}

			string defaultstr;
			if( section.Contains("Default") )
			{
				defaultstr = section["Default"] as string;
				if( defaultstr != null )
				{
					this.m_defaultPolicy = defaultstr.Trim();
				}
			}

			// The "Default" entry is a string, not a table, so the type test skips it along with
			// any other non-table values.
			foreach( DictionaryEntry entry in section )
			{
				IDictionary policySection = entry.Value as IDictionary;
				if( policySection != null )
				{
					// A policy without a "name" entry is named after its key; a blank name drops
					// the policy.
					string policyName = this.GetStringEntry( policySection, "name", entry.Key.ToString() ).Trim();
					if( policyName.Length != 0 )
					{
						string description = this.GetStringEntry( policySection, "description", "" );

						Policy policy = new Policy( policyName, description );

						// Add the items for all "switches"
						this.AddSwitches( policy, policySection );

						this.MergePolicy( policyName, policy );
						// The default policy becomes active only by exact, case-sensitive match of
						// its trimmed name, although the policy table ignores case.
						if( policy.DisplayName == m_defaultPolicy )
						{
							this.m_activePolicy = policy;
						}
					}
				}
			}
		}

		private void MergePolicy( string policyName, Policy policy )
		{
			// A second section with the same name merges into the first rather than replacing it.
			if( !this.m_policies.Contains( policyName ) )
			{
				this.m_policies.Add( policyName ,policy );
				return;
			}

			Policy originalPolicy = this.m_policies[policyName] as Policy;
			if( originalPolicy == null ) return;
			originalPolicy.MergePolicy( policy );
		}

		private void AddSwitches( Policy policy, IDictionary policyItems )
		{
			if( policy == null ) return;
			if( policyItems == null ) return;
			foreach( DictionaryEntry entry in policyItems )
			{
				IDictionary switchInfo;
				switchInfo = entry.Value as IDictionary;
				if( switchInfo != null )
				{
					string displayName;
					// Non-table entries such as "name" and "description" are skipped, so only
					// nested tables become switch overrides.
					displayName = GetStringEntry( switchInfo, "name" , entry.Key.ToString() );
					displayName = displayName.Trim();
					if( displayName.Length == 0 ) continue;

					string value;
					value = GetStringEntry( switchInfo, "value", null );
					// Switches with no value or a blank value are skipped.
					if( value == null ) continue;
					value = value.Trim();
					if( value.Length == 0 ) continue;
					
					string subsystem;
					subsystem = GetStringEntry( switchInfo, "subsystem", null );
					if( subsystem == null )
					{
						// "section" is read as another key for the subsystem when "subsystem" is
						// missing.
						subsystem = GetStringEntry( switchInfo, "section", "" );
					}
					
					string policyString;
					policyString = GetStringEntry( switchInfo, "policy", null );

					policy.AddOverride( displayName, subsystem, value, policyString );
				}
			}
		}

		private string GetStringEntry( IDictionary section, string key, string defaultValue)
		{
			if( section == null ) return defaultValue;
			string retVal = defaultValue;
			if( section.Contains( key ) )
			{
				// A value that is present but not a string gives the default.
				string valueString = section[key] as string;
				if( valueString != null )
				{
					retVal = valueString;
				}
			}

			return retVal;
		}

		/// <summary>
		/// This adds a instance of a PolicySwitch to the policy manager.  Instances in the manager are
		/// managed between the parameters and the configurationSetting type controls.
		/// </summary>
		public void AddSwitchInstance( PolicySwitch newSwitch )
		{
			lock( this )
			{
				this.m_activeSwitches.Add( newSwitch );
				// Switches are recorded even when no policy is active, so a later policy change
				// still reaches them.
				if( m_activePolicy == null ) return;
				m_activePolicy.OverrideSwitch( newSwitch );
			}
		}

		/// <summary>
		/// This removes an instance of a PolicySwitch from the list.
		/// </summary>
		public void RemoveSwitchInstance( PolicySwitch aSwitch )
		{
			lock( this )
			{
				this.m_activeSwitches.Remove( aSwitch );
			}
		}

	
		/// <summary>
		/// Returns the name of the current policy.
		/// </summary>
		public string CurrentPolicyName
		{
			get
			{
				if( m_activePolicy == null ) return "";
				return m_activePolicy.DisplayName;
			}
		}
	
		/// <summary>
		/// Returns the description of the tuning associated with the current policy 
		/// </summary>
		public string CurrentPolicyDescription
		{
			get
			{
				if( m_activePolicy == null ) return "";
				return m_activePolicy.Description;
			}
		}
	
		/// <summary>
		/// Returns an array of strings with the names of the tunings available from the current configurationSetting
		/// </summary>
		public string[] AvailablePolicyNames
		{
			get
			{
				string[] retVal;
				int i;
				lock( this )
				{
					if( this.m_policies == null ) return new String[0];
					retVal = new String[this.m_policies.Count];
					i = 0;
					foreach( DictionaryEntry entry in this.m_policies )
					{
						retVal[i] = entry.Key as string;
						++i;
					}
				}
				return retVal;
			}
		}
	
		/// <summary>
		/// Returns the description of the policy name.
		/// </summary>
		/// <returns>The description of the policy name asked for or an empty string if not found</returns>
		public string GetPolicyDescription( string policyName )
		{
			string retVal;
			lock( this )
			{
				if( m_policies == null ) return "";

				// Firstly, this is an optimization of testing for a policy before trying to get the policy
				if( !m_policies.Contains( policyName ) )
					return "";

				// Get the policy acts as an interlocked access to detect changes in the table and also return null
				// if it it wasn't found
				Policy policy = m_policies[policyName] as Policy;
				if( policy == null ) return "";

				retVal = policy.Description;
			}
			return retVal;
		}
		
		/// <summary>
		/// Returns the strings for all switch override descriptions.
		/// </summary>
		/// <returns>The a string enumeration with all the description of the policy name asked for or an empty enumerated collection if not found</returns>
		public string[] GetPolicySwitchOverrideDescriptions( string policyName )
		{
			string[] retVal;
			lock( this )
			{
				if( m_policies == null ) return new string[0];

				// Firstly, this is an optimization of testing for a policy before trying to get the policy
				if( !m_policies.Contains( policyName ) )
					return new string[0];

				// Get the policy acts as an interlocked access to detect changes in the table and also return null
				// if it it wasn't found
				Policy policy = m_policies[policyName] as Policy;
				if( policy == null ) return new string[0];

				retVal = policy.GetPolicySwitchOverrideDescriptions();
			}
			return retVal;
		}

		/// <summary>
		/// Sets the configurationSetting for the specified configurationSetting name
		/// </summary>
		/// <param name="policyName">policyName</param>
		public void OverrideSwitches( string policyName )
		{
			OverrideSwitches( policyName, false );
		}

		/// <summary>
		/// Sets the configurationSetting for the specified configurationSetting name
		/// </summary>
		/// <param name="policyName">policyName</param>
		/// <param name="allowMissingPolicyNames">Don't throw an exception if it is missing</param>
		public void OverrideSwitches( string policyName, bool allowMissingPolicyNames )
		{
			lock( this )
			{
				if( !m_policies.Contains( policyName ) )
				{
					if( !allowMissingPolicyNames )
						throw new ArgumentOutOfRangeException( "policyName", policyName, ResMgr.PolicyNameNotFound );

					return;
				}

				// It had better be a policy instance, if it isn't then we don't know what to do with it
				Policy policy = m_policies[policyName] as Policy;
				// When missing names are allowed, a non-Policy entry leaves policy null and the
				// next call dereferences it.
				if( policy == null && !allowMissingPolicyNames )
					throw new ArgumentOutOfRangeException( "policyName", policyName, ResMgr.PolicyNameNotFound );

				// Do the magical change!
				policy.OverrideSwitches( this.m_activeSwitches );
				// The active policy changes only after its overrides have been applied to the live
				// switches.
				m_activePolicy = policy;
			}
		}

		internal void OverrideSwitches( PolicyState policyState )
		{
			if( policyState == null )
				throw new ArgumentNullException("policyState");
			// Applying a snapshot does not change the active policy, so the name reported
			// afterwards stays that of the overriding policy.
			lock( this )
				policyState.OverrideSwitches( this.m_activeSwitches );
		}

		internal PolicyState GetCurrentState( string policyName )
		{
			return GetCurrentState( policyName, false );
		}

		/// <summary>
		/// Sets the configurationSetting for the specified configurationSetting name
		/// </summary>
		/// <param name="policyName">policyName</param>
		/// <param name="allowMissingPolicyNames">Don't throw an exception if it is missing</param>
		/// <returns>the work to actually do the policy setting (null if allowedMissing was true)</returns>
		public PolicyState GetCurrentState( string policyName, bool allowMissingPolicyNames )
		{
			PolicyState retVal;
			lock( this )
			{
				if( !m_policies.Contains( policyName ) )
				{
					if( !allowMissingPolicyNames )
						throw new ArgumentOutOfRangeException( "policyName", policyName, ResMgr.PolicyNameNotFound );

					return null;
				}

				// It had better be a policy instance, if it isn't then we don't know what to do with it
				Policy policy = m_policies[policyName] as Policy;
				if( policy == null && !allowMissingPolicyNames )
					throw new ArgumentOutOfRangeException( "policyName", policyName, ResMgr.PolicyNameNotFound );

				// Return the actual policyState that provides the work required to complete the policy application
				retVal = policy.GetCurrentState( this.m_activePolicy, this.m_activeSwitches);
			}
			return retVal;
		}
	}
}
