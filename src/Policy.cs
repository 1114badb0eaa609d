/*
 * Holds one named policy: a trimmed name, a description and a table of switch overrides inherited
 * from PolicyState. PolicyManager builds each policy from configuration entries through
 * AddOverride, and MergePolicy folds in a later definition that has the same name. GetCurrentState
 * captures the current switch values that this policy would change, so they can be restored later.
 */
using System;
using System.Collections;

namespace Agilent.TMFramework.Configuration
{
	/// <summary>
	/// Internal classes to support PolicyManager
	/// </summary>
	internal class Policy : PolicyState
	{
		string m_name;
		string m_description;

		internal Policy( string displayName, string description )
		{
			this.DisplayName = displayName;
			this.Description = description;
		}

		public string DisplayName
		{
			get
			{
				return m_name;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "Name" );
				}
				// Trimming lets names compare without surrounding spaces.
				m_name = value.Trim();
			}
		}

		public string Description
		{
			get
			{
				return m_description;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "Description" );
				}
				m_description = value;
			}
		}

		internal void AddOverride( string displayName, string subsystem, string value, string policyString )
		{
			if( displayName == null )
			{
				throw new ArgumentNullException("displayName");
			}

			displayName = displayName.Trim();
			if( displayName.Length == 0 )
			{
				throw new ArgumentException( String.Format( ResMgr.ArgumentStringIsEmpty, "switch display name") );
			}

			if( subsystem == null )
			{
				subsystem = "";
			}
			subsystem = subsystem.Trim();


			if( value == null )
			{
				throw new ArgumentNullException( "value" );
			}
			value = value.Trim();

			if( value.Length == 0 && displayName.Length == 0 )
			{
				throw new ArgumentException( String.Format( ResMgr.ArgumentStringIsEmpty, "switch value" ) );
			}

			
			// Get the policy override for this switch in particular
			OverridePolicies policy = OverridePolicies.Override;
			// Names parse case-insensitively, so "ignore" gives Ignore; failing that, a number
			// such as "2" gives IgnoreIfAlreadyCorrect; anything else keeps Override.
			if( policyString != null && policyString.Length > 0 )
			{
				try
				{
					policy = (OverridePolicies) Enum.Parse(typeof(OverridePolicies), policyString, true );
				}
				catch
				{	// let's try it as an integer?
					try
					{
						policy = (OverridePolicies) int.Parse( policyString );
					}
					catch 
					{	// just ignore it if not valid
					}
				}
			}

			SwitchOverride aswitch = new SwitchOverride( displayName, subsystem, value, policy );
			// Keyed by CombinedName, so a repeated override for the same switch replaces the
			// earlier one.
			this.m_switchOverrides[aswitch.CombinedName] = aswitch;
		}

		internal void MergePolicy( Policy policy )
		{
			foreach( DictionaryEntry entry in policy.m_switchOverrides )
			{
				SwitchOverride policySwitch = entry.Value as SwitchOverride;

				if( policySwitch != null ) 
				{
					// Incoming entries replace ones with the same CombinedName; the others are
					// kept.
					this.m_switchOverrides[policySwitch.CombinedName] = policySwitch;
				}
			}
		}

		internal PolicyState GetCurrentState( PolicyState activePolicy, IList activeSwitches )
		{
			// Passing true makes each captured override that matched a switch use Override, so
			// restoring writes the saved values back regardless of the configured policy.
			return PolicyState.CreatePolicyState( this, activePolicy, activeSwitches, true );
		}
	}
}
