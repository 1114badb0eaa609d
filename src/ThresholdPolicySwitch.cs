using System;
using System.Diagnostics;
using Agilent.TMFramework.Configuration;

namespace Agilent.TMFramework.Configuration
{
	/// <summary>
	/// Provides a general ThresholdPolicySwitch that can be defined down in the test
	/// program, but provides members not defined in the general PolicySwitch object, such
	/// as a non-negative threshold value.
	/// </summary>
	public class ThresholdPolicySwitch : PolicySwitch
	{
		private const string c_defaultDescription = "Provides a positive integer threshold to modify behavior" ;

		#region Construction
		/// <summary>
		/// Initializes a new ThresholdPolicySwitch instance with the specified
		/// parameters. Uses the default description.
		/// </summary>
		/// <param name="subsystem">The name of the subsystem making this request.</param>
		/// <param name="displayName">The user-displayable name of the switch.</param>
		public ThresholdPolicySwitch( string subsystem, string displayName ) :
			base( subsystem, displayName, c_defaultDescription )
		{
		}	// ThresholdPolicySwitch

		/// <summary>
		/// Initializes a new ThresholdPolicySwitch instance with the specified
		/// parameters.
		/// </summary>
		/// <param name="subsystem">The name of the subsystem making this request.</param>
		/// <param name="displayName">The user-displayable name of the switch.</param>
		/// <param name="description">The description of the switch.</param>
		public ThresholdPolicySwitch( string subsystem, string displayName,
			string description ) :
			base( subsystem, displayName, description )
		{
		}	// ThresholdPolicySwitch
		#endregion

		#region Private Methods

		#region Event Handlers
		/// <summary>
		/// Called when the value of PolicySwitch.SwitchSetting has changed.
		/// </summary>
		/// <remarks>Checks for valid switch values, and limits the value if it is out of
		/// range.</remarks>
		protected override void OnSwitchSettingChanged()
		{
			// Only a lower bound applies, and any non-negative integer is kept. Negative settings
			// that arrive other than through Threshold are clamped to 0 with a trace line instead
			// of throwing.
			if ( SwitchSetting < 0 )
			{
				Trace.WriteLine( string.Format(
					ResMgr.ThresholdSwitchTooLow, DisplayName ) ) ;
				SwitchSetting = 0 ;
			}	// if below zero
		}	// OnSwitchSettingChanged
		#endregion

		#endregion

		#region Public Properties
		/// <summary>
		/// Gets whether the switch is set to its minimum value of 0.
		/// </summary>
		public bool HasNoThreshold
		{
			get
			{
				// Because negative settings are clamped to 0, this is also true after a negative
				// value has been corrected.
				return SwitchSetting == 0 ;
			}	// get
		}	// HasNoThreshold

		/// <summary>
		/// Gets or sets the threshold on this switch.
		/// </summary>
		/// <remarks>Checks for valid switch values, throwing <see
		/// cref="ArgumentOutOfRangeException"/> if the provided value is too low.</remarks>
		public int Threshold
		{
			get
			{
				return SwitchSetting ;
			}	// get
			set
			{
				// A negative value throws before SwitchSetting is assigned, so the previous
				// setting stays in place.
				if ( value < 0 )
				{
					throw new ArgumentOutOfRangeException( "Threshold", value,
						string.Format( ResMgr.ThresholdSwitchTooLow, DisplayName ) ) ;
				}	// if below zero

				SwitchSetting = value ;
			}	// set
		}	// Threshold
		#endregion
	}	// ThresholdPolicySwitch
}	// Agilent.TMFramework.Configuration
