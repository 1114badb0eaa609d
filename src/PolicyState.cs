using System.Collections;
using System.Collections.Specialized;

namespace Agilent.TMFramework.Configuration
{
	/// <summary>
	/// Manages the overrides as a group.  
	/// </summary>
	/// <remarks>
	/// <para>
	///		Because this is a base class there are two different uses for PolicyState. First it provides the
	///		base implementation for Policy, so it set up to manage the list of SwitchOverrides. 
	/// </para>
	/// <para>
	///		The second use is when ExtractInitialState is called. Then, a copy of the derived policy (usually
	///		returned as a PolicyState) is returned.  This forms a base class capturing of the policy state coupled
	///		with the switch setting at that time.  The derivation is created by CreatePolicyState as well.
	///	</para>
	///	<para>
	///		In both cases, the derived class has helper functions (specifically OverrideSwitches or OverrideSwitch)
	///		that assert the current state of the system (programmatic policy settings).
	///	</para>
	/// </remarks>
	internal class PolicyState
	{
		// Protected -------------------------------------------------------------------
		protected HybridDictionary m_switchOverrides;

		protected PolicyState()
		{
			m_switchOverrides = new HybridDictionary( true );
		}
		
		/// <summary>
		/// This snapshot keeps each override of the policy about to be applied, but fills in the
		/// values the switches have now, so applying it later restores them.
		/// </summary>
		protected PolicyState( Policy policy, PolicyState activePolicy, IList switches, bool forceOverride )
		{
			m_switchOverrides = new HybridDictionary( true );
			foreach( DictionaryEntry entry in policy.m_switchOverrides )
			{
				SwitchOverride policySwitch = entry.Value as SwitchOverride;
				if( policySwitch != null ) 
				{	// Remember, we're getting the CURRENT state of the policy switch, not the NEW state.
					// The clone is changed below, so the stored policy's own overrides are never
					// touched.
					SwitchOverride clone = policySwitch.Clone();
					m_switchOverrides[clone.CombinedName] = clone;
					if( activePolicy != null )
					{
						foreach( DictionaryEntry activeEntry in activePolicy.m_switchOverrides )
						{
							SwitchOverride currentSwitch = activeEntry.Value as SwitchOverride;
							if( (currentSwitch != null)	&& clone.Matches( currentSwitch ) )
							{
								// Live switches are read after the active policy, so a matching
								// live switch wins over the active policy's override.
								clone.GetCurrentState( currentSwitch );
								if( !forceOverride )
									break;
								// Forcing Override makes a restore rewrite the saved value even
								// when an IgnoreIfAlreadyCorrect rule would skip it.
								clone.OverridePolicy = OverridePolicies.Override;
								break;
							}
						}
					}
					if( switches != null )
					{
						foreach( PolicySwitch currentSwitch in switches )
						{
							if( clone.Matches( currentSwitch ) )
							{
								clone.GetCurrentState( currentSwitch );
								if( !forceOverride )
									break;
								clone.OverridePolicy = OverridePolicies.Override;
								break;
							}
						}
					}
				}
			}
		}

		// Static section created to make useful in base class constructors without the
		// "passed-this-early-warning" syndrome.
		//
		protected static PolicyState CreatePolicyState( Policy policy, PolicyState activePolicy, IList switches, bool forceOverride )
		{
			return new PolicyState( policy, activePolicy, switches, forceOverride );
		}

		// Internal --------------------------------------------------------------------
		internal void OverrideSwitches( IList switches )
		{
			lock( this )
			{
				// A null or empty table leaves every switch as it is.
				if( m_switchOverrides == null ) return;
				if( m_switchOverrides.Count == 0 ) return;

				foreach( DictionaryEntry entry in m_switchOverrides )
				{
					SwitchOverride policySwitch = entry.Value as SwitchOverride;
					// Each override is tried against every switch, so one override can set several
					// switches that match it.
					foreach( PolicySwitch aSwitch in switches )
					{
						if( policySwitch.Matches( aSwitch ) )
						{
							policySwitch.OverrideSwitch( aSwitch );
						}
					}
				}
			}
		}

		internal void OverrideSwitch( PolicySwitch aSwitch )
		{
			if( aSwitch == null ) return;

			lock( this )
			{
				if( m_switchOverrides == null ) return;
				if( m_switchOverrides.Count == 0 ) return;

				foreach( DictionaryEntry entry in m_switchOverrides )
				{
					SwitchOverride policySwitch = entry.Value as SwitchOverride;
					if( policySwitch.Matches( aSwitch ) )
					{
						policySwitch.OverrideSwitch( aSwitch );
					}
				}
			}
		}

		internal virtual string[] GetPolicySwitchOverrideDescriptions()
		{
			string[] retVal;
			int i;
			lock( this )
			{
				if( m_switchOverrides == null )
				{
					retVal = new string[0];
				}
				else
				{
					// The array is sized from Count under the lock, so the loop fills every slot.
					retVal = new string[m_switchOverrides.Count];
					i = 0;
					foreach( DictionaryEntry entry in m_switchOverrides )
					{
						SwitchOverride policySwitch = entry.Value as SwitchOverride;
						retVal[i] = policySwitch.ToString();
						++i;
					}
				}
			}
			return retVal;
		}
	}
}
