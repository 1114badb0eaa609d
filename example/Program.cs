/*
 * Prints the configured policy names and the two Sequencing switch values, and stops there when no
 * argument is given. Otherwise it applies the policy named by the first argument, prints again,
 * resets and prints a third time. An unknown name prints the exception message and exits with 1.
 */
using System;
using Agilent.TMFramework.Configuration;

namespace Example
{
	/// <summary>
	/// Creates two switches under the policies of App.config, and applies and resets the policy
	/// named as the argument.
	/// </summary>
	internal class Program
	{
		private static ResultsLevelPolicySwitch s_level = new ResultsLevelPolicySwitch( "Sequencing", "Publishing Level" );
		private static ThresholdPolicySwitch s_stopCount = new ThresholdPolicySwitch( "Sequencing", "Stop On Fail Count" );

		private static int Main( string[] args )
		{
			Console.WriteLine( "Policies: " + String.Join( ", ", PolicyOverride.AvailablePolicyNames ) );
			Print( "Start" );
			if( args.Length == 0 ) return 0;

			PolicyOverride policyOverride;
			try
			{
				policyOverride = new PolicyOverride( args[0] );
			}
			catch( ArgumentOutOfRangeException e )
			{
				Console.WriteLine( e.Message );
				return 1;
			}
			Print( args[0] );
			// Reset restores the values the switches held before the override.
			policyOverride.Reset();
			Print( "Reset" );
			return 0;
		}

		private static void Print( string heading )
		{
			Console.WriteLine( "{0}: Publishing Level = {1}, Stop On Fail Count = {2}", heading, s_level, s_stopCount.Threshold );
		}
	}
}
