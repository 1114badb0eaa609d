using System;
using System.Diagnostics;
using Agilent.TMFramework.Configuration;

namespace Agilent.TMFramework.Configuration
{
	/// <summary>
	/// Provides a multilevel policy switch that can be used to adjust the level of
	/// results data to obtain.
	/// </summary>
	public class ResultsLevelPolicySwitch : PolicySwitch
	{
		private const string c_defaultDescription = "Provides a multilevel switch to control results" ;

		#region Construction
		/// <summary>
		/// Initializes a new ResultsLevelPolicySwitch instance with the specified calling
		/// information. Uses the default description.
		/// </summary>
		/// <param name="subsystem">The name of the subsystem making this request.</param>
		/// <param name="displayName">The user-displayable name of the switch.</param>
		public ResultsLevelPolicySwitch( string subsystem, string displayName ) :
			base( subsystem, displayName, c_defaultDescription )
		{
		}	// ResultsLevelPolicySwitch

		/// <summary>
		/// Initializes a new ResultsLevelPolicySwitch instance with the specified calling
		/// information.
		/// </summary>
		/// <param name="subsystem">The name of the subsystem making this request.</param>
		/// <param name="displayName">The user-displayable name of the switch.</param>
		/// <param name="description">The description of the switch.</param>
		public ResultsLevelPolicySwitch( string subsystem, string displayName, string description ) :
			base( subsystem, displayName, description )
		{
		}	// ResultsLevelPolicySwitch
		#endregion

		#region Object Overrides
		/// <summary>
		/// Generates a textual representation of this instance.
		/// </summary>
		/// <returns>This instance's current SwitchSetting value.</returns>
		public override string ToString()
		{
			// Gives the ResultsLevel member name, or the plain number if the setting matches no
			// member.
			return Level.ToString() ;
		}	// ToString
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
			// Every change to SwitchSetting, from any path, ends up here. Values outside None
			// through All are corrected rather than rejected, and a trace line names the switch.
			if ( SwitchSetting < (int) ResultsLevel.None )
			{
				Trace.WriteLine( string.Format(
					ResMgr.ResultsSwitchLevelTooLow, DisplayName ) ) ;
				// The corrected value is in range, so if this assignment raises the handler again,
				// nothing further changes.
				SwitchSetting = (int) ResultsLevel.None ;
			}	// if below zero
			else if ( SwitchSetting > (int) ResultsLevel.All )
			{
				Trace.WriteLine( string.Format(
					ResMgr.ResultsSwitchLevelTooHigh, DisplayName ) ) ;
				SwitchSetting = (int) ResultsLevel.All ;
			}	// if above max
		}	// OnSwitchSettingChanged
		#endregion

		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the <see cref="ResultsLevel"/> enumeration type.
		/// </summary>
		public override Type EnumerationType
		{
			get
			{
				return typeof( ResultsLevel ) ;
			}	// get
		}	// EnumerationType

		/// <summary>
		/// Gets whether the switch is set to its maximum value of <see
		/// cref="ResultsLevel.All"/>.
		/// </summary>
		public bool LogAll
		{
			get
			{
				// This is true only for an exact match, so a setting that matches neither member
				// reads false here and in LogNone.
				return SwitchSetting == (int) ResultsLevel.All ;
			}	// get 
		}	// LogAll

		/// <summary>
		/// Gets whether the switch is set to its minimum value of <see
		/// cref="ResultsLevel.None"/>.
		/// </summary>
		public bool LogNone
		{
			get
			{
				return SwitchSetting == (int) ResultsLevel.None ;
			}	// get
		}	// LogNone

		/// <summary>
		/// Gets or sets the level of results logging as specified in <see
		/// cref="ResultsLevel"/>.
		/// </summary>
		/// <remarks>The switch must be cast to an integer to correctly compare its value to
		/// an instance of <see cref="ResultsLevel"/>.</remarks>
		public ResultsLevel Level
		{
			get
			{
				return (ResultsLevel) SwitchSetting ;
			}	// get
			set
			{
				// There is no range check here. Any ResultsLevel value is cast straight through,
				// and OnSwitchSettingChanged then clamps it to None or All.
				SwitchSetting = (int) value ;
			}	// set
		}	// Level
		#endregion
	}	// ResultsLevelPolicySwitch
}	// Agilent.TMFramework.Configuration
