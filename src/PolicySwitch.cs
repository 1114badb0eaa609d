using System;

namespace Agilent.TMFramework.Configuration
{
	/// <summary>
	/// Enumerator to select different OverridePolicies.
	/// </summary>
	/// <remarks>
	/// When manipulating PolicySwitches normally the switch is only updated if the new setting is different from the
	/// exisitng setting.  In rare cases this isn't desirable behavior, so the OverridePolcies select one of several
	/// different behaviors.  The default for most switches is OverridePolicies.Override.
	/// </remarks>
	public enum OverridePolicies 
	{
		/// <summary>
		/// When switches are set THEY WILL ALWAYS BE UPDATED
		/// </summary>
		/// <remarks>
		/// Usually policies are NOT updated if the new value is the same as the current value.  In the (rare) cases
		/// that the life-cycle of the switch setting is based on steps rather than the enumeration of the switch, it's
		/// desirable to update regardless.
		/// </remarks>
		Override,
		/// <summary>
		/// When switches are set THEY WILL NOT BE UPDATED
		/// </summary>
		/// <remarks>
		/// Usually policies are NOT updated if the new value is the same as the current value.  If you really desire to
		/// ignore policy switch sets or policyOverride setting, use this switch option.
		/// </remarks>
		Ignore,
		/// <summary>
		/// When switches are set THEY WILL BE UPDATED ONLY IF DIFFERENT
		///</summary>
		/// <remarks>
		/// Usually policies are NOT updated if the new value is the same as the current value.
		///</remarks>
		IgnoreIfAlreadyCorrect,
		/// <summary>
		/// When switches are set THEY WILL BE RAISED ONLY IF BELOW the value
		/// </summary>
		Minimum,
		/// <summary>
		/// When switches are set THEY WILL BE LOWERED ONLY IF ABOVE the value
		/// </summary>
		Maximum
	}

	/// <summary>
	/// An enumeration is a set of values that represent tunes of a policy switch. 
	/// 
	/// An enumeration must be an ordered list from "lowest", "least destructive" option 
	/// to "highest", "most destructive".
	/// </summary>
	/// <remarks>
	/// An enumeration is a set of values that represent tunes of a policy switch.	This is most useful for user interfaces so that the
	/// control layer can provide which values are appropriate to switch in policies.  Policy switches do NOT have to have
	/// enumerations.  If the switch represents something that is not meaningfully defined as an enumeration then simply return
	/// the default value( typeof(int) ) result of EnumerationType.
	/// </remarks>
	public abstract class PolicySwitch : MarshalByRefObject 
	{
		private string m_subsystem;
		private string m_displayName;
		private string m_description;
		private int    m_switchSetting;
		private PolicyManager m_manager;

		/// <summary>
		/// Constructor for a PolicySwitch.  
		/// </summary>
		/// <remarks>
		/// A valid constructor for PolicySwitch must have three parameters: subsystem name, display name and description.
		/// </remarks>
		public PolicySwitch( string subsystem, string displayName, string description )
		{
			if( subsystem == null )
			{
				throw new ArgumentNullException("subsystem", String.Format( ResMgr.ArgumentStringCannotBeNull, "switch subsystem name") );
			}

			if( displayName == null )
			{
				throw new ArgumentNullException("displayName", String.Format( ResMgr.ArgumentStringCannotBeNull, "switch display name") );
			}

			// The manager is fetched before validation of the display name finishes, but
			// registration happens only at the end, so a switch that throws here is never added to
			// the active list.
			m_manager = Agilent.TMFramework.Configuration.Policies.Manager;
			m_subsystem = subsystem;
			m_displayName = displayName.Trim();
			if( m_displayName.Length == 0 )
			{
				throw new ArgumentException( String.Format("{0} must be a valid non-empty string", "DisplayName") );
			}
			m_description = description;
			m_switchSetting = 0;
			// Registration applies the active policy at once, so a new switch starts with the
			// policy value rather than 0 when a matching override exists.
			if( m_manager != null )
				m_manager.AddSwitchInstance( this );
		}

		/// <summary>
		/// A switch whose constructor threw before the manager was fetched has none to leave.
		/// </summary>
		~PolicySwitch()
		{
			if( m_manager != null )
				m_manager.RemoveSwitchInstance( this );
		}

		/// <summary>
		/// Overridden to retain the switch instance indefinitely
		/// </summary>
		/// <returns></returns>
		public override object InitializeLifetimeService()
		{
			// Returning null gives this remoted object an infinite lease, so it is not
			// disconnected while clients still hold a proxy.
			return null;
		}
		/// <summary>
		/// Gets the subsystem name for the policy switch.
		/// </summary>
		public string Subsystem
		{
			get
			{
				if( m_subsystem == null ) return "";
				return m_subsystem;
			}
		}

		/// <summary>
		/// Gets the display name of the policy switch
		/// </summary>
		public string DisplayName
		{
			get
			{
				return m_displayName;
			}
		}

		/// <summary>
		/// Gets or sets the value of the switch.
		/// </summary>
		/// <remarks>
		/// This implementation of the policy switch uses the default int value of each switch. This property may be overridden
		/// or hidden to provide enumerated switches.  If this method is overridden, you may also want to override the EnumerationType
		/// property of this class, which otherwise simply returns the int type.
		///	</remarks>
		public virtual int SwitchSetting
		{
			get
			{
				return m_switchSetting;
			}
			set
			{
				// Setting the same value again raises no change notification, so
				// OnSwitchSettingChanged runs only on a real change.
				if( value == m_switchSetting ) return;	// we don't need to do anything if it's the same!
				m_switchSetting = value;

				OnSwitchSettingChanged();
			}
		}

		/// <summary>
		/// Gets the type used to enumerate this policySwitch.  
		/// </summary>
		/// <remarks>
		/// This function need only be overridded when a switch is used that has an enumeration or is NOT a default int switch.
		/// Classes overriding this function should return a .Net enumerated type for policy switches that are enumerated.  Policy
		/// switches that aren't enumerated should return an integer type.  If this function is not overridden it will return
		/// typeof( int ).
		/// </remarks>
		public virtual Type EnumerationType
		{
			get
			{
				return typeof( int );
			}
		}

		/// <summary>
		/// A derived class should override and provide functionality if events should be raised when the value of 
		/// the switch changes.  
		/// </summary>
		virtual protected void OnSwitchSettingChanged()
		{}

		/// <summary>
		/// Non-enum types, including the default int, give an empty array rather than null, so
		/// callers can iterate without a check.
		/// </summary>
		internal string[] EnumerationNames
		{
			get
			{
				Type enumerationType;
				enumerationType = this.EnumerationType;
				if( enumerationType == null )
					return new String[0];

				if( !enumerationType.IsEnum)
					return new String[0];

				return Enum.GetNames( enumerationType );
			}
		}

		/// <summary>
		/// Any text that cannot be parsed by the rules below ends up as 0, so a bad configuration
		/// value silently sets the switch to its lowest setting.
		/// </summary>
		internal void UpdateSwitch( string value )
		{
			int intValue;
			try
			{
				Type enumerationType;
				enumerationType = this.EnumerationType;
				// Bool switches take "true" or "false" as 1 or 0, then fall back to a plain
				// integer, so "1" also works.
				if( enumerationType == typeof( bool ) )
				{
					try
					{
						intValue = bool.Parse( value ) ? 1 : 0;
					}
					catch
					{	// maybe it's just an integer?
						intValue = int.Parse( value );
					}
				}
				else if( (enumerationType != null) && enumerationType.IsEnum )
				{
					try
					{
						// Enum names match case-insensitively, so "all" and "All" give the same
						// value; a numeric string that fails here is tried as an integer.
						intValue = (int) Enum.Parse( enumerationType, value, true );
					}
					catch
					{	// Fall back to treating it just like an integer.
						intValue = int.Parse( value );
					}
				}
				else
				{
					intValue = int.Parse( value );
				}		
			}
			catch
			{
				intValue = 0;
			}

			// This goes through the virtual setter, so derived switches see the change and equal
			// values are skipped.
			SwitchSetting = intValue;
		}

		/// <summary>
		/// Returns the PolicyManager used by the system
		/// </summary>
		/// <remarks>
		/// In general, users of switches should not/need not interact with the PolicyManager except
		/// through these helper functions, which manage the correct instances of the PolicyManager.
		/// At this point (2002-12-17) the PolicyManager is not a singleton class since it is not necessarily obvious 
		/// that a that class should be a singleton.  However, all uses of the class uses the instance return from
		/// this property method. 
		/// </remarks>
		internal static PolicyManager Manager
		{
			get
			{
				return Policies.Manager;
			}
		}
		
		/// <summary>
		/// Returns a textual (int) representation of the underlying SwitchSetting
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.SwitchSetting.ToString();
		}
	}
}
