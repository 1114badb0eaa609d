using System;

namespace Agilent.TMFramework.Configuration
{
	/// <summary>
	/// The PolicyOverride class is used primarily to automate programmatic overriding of one or more switches and restoring the
	/// previous settings.
	/// </summary>
	/// <remarks>
	/// <para>The PolicyOverride class is a simple way of applying a policy and then restoring the previous policies (say from the
	/// INI file policies) without having to get the active states.  Simply build the PolicyOverride with the policy name and 
	/// then call Reset when the policies should be restored. 
	/// </para>
	/// <para>NOTE, this class has an explicit LifeTimeService to retain indefinitely.  The default lifetime service of remoteable
	/// objects (.MarshalByRefObject) disposes at a random time for what lifetime services are required reasons (GC of course).
	/// </para>
	/// </remarks>
	public class PolicyOverride : MarshalByRefObject
	{
		private PolicyState m_initialSettings;
		private string m_policyName;
		private bool m_allowMissingPolicyNames;

		/// <summary>
		/// Creates a new policy override which applies the given policy and keeps the values of any overriden switches.
		/// </summary>
		/// <param name="policyName">The name of the policy to apply, as it appears in the section of the configuration file that defines the policies</param>
		public PolicyOverride( string policyName )
		{
			if( policyName == null )
			{
				throw new ArgumentNullException( "policyName", String.Format( ResMgr.ArgumentStringCannotBeNull, "policy name" ));
			}

			this.m_policyName = policyName;
			this.m_allowMissingPolicyNames = false;
			// The state must be saved before the overrides are applied, or the snapshot would
			// capture the new values and Reset would restore nothing.
			this.SaveCurrentState();
			this.ApplyOverrides();
		}


		/// <summary>
		/// Creates a new policy override which applies the given policy and keeps the values of any overriden switches.
		/// </summary>
		/// <param name="policyName">The name of the policy to apply, as it appears in the section of the configuration file that defines the policies</param>
		/// <param name="allowMissingPolicyNames">Whether or not to allow the policy name to be missing from the available policies</param>
		public PolicyOverride( string policyName, bool allowMissingPolicyNames )
		{
			if( policyName == null )
			{
				throw new ArgumentNullException( "policyName", String.Format( ResMgr.ArgumentStringCannotBeNull, "policy name" ) );
			}

			this.m_allowMissingPolicyNames = allowMissingPolicyNames;
			this.m_policyName = policyName;
			this.SaveCurrentState();
			this.ApplyOverrides();
		}

		/// <summary>
		/// Overridden to retain this instance indefinitely.
		/// </summary>
		/// <returns></returns>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Gets the name of the policy
		/// </summary>
		public string Name
		{
			get 
			{
				return m_policyName;
			}
		}

		/// <summary>
		/// Returns whether or not policy overrides made without the policy defined
		/// </summary>
		public bool AllowMissingPolicyNames
		{
			get
			{
				return m_allowMissingPolicyNames;
			}
		}

		/// <summary>
		/// Returns a string array containing all of the policies available in the policy manager
		/// </summary>
		public static string[] AvailablePolicyNames
		{
			get
			{
				return PolicyOverride.Manager.AvailablePolicyNames;
			}
		}

		/// <summary>
		/// Converts the current state of the policy prior to overriding. 
		/// </summary>
		public void SaveCurrentState()
		{
			// With missing names allowed, an unknown policy gives null here, which makes Reset do
			// nothing.
			m_initialSettings = Manager.GetCurrentState( this.m_policyName, this.m_allowMissingPolicyNames );
		}

		/// <summary>
		/// Sets the globally available policies back to the initial state
		/// </summary>
		public void Reset()
		{
			// Reset can run more than once, and each call writes the same saved values again.
			if( this.m_initialSettings != null )
				Manager.OverrideSwitches( this.m_initialSettings );
		}

		/// <summary>
		/// Explicitly called to apply the overrides.  May ONLY be called ONCE.
		/// </summary>
		public void ApplyOverrides()
		{
			Manager.OverrideSwitches( this.m_policyName, this.m_allowMissingPolicyNames );
		}

		internal static PolicyManager Manager
		{
			get
			{
				return Policies.Manager;
			}
		}
	}

}
