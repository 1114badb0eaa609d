/*
 * Exercises the policy library through xUnit: switch construction and validation, value limits,
 * parsing of text by switch type, each override rule, applying and resetting a policy with
 * PolicyOverride, the manager's descriptions, and building policy tables from XML with
 * ConfigSectionHandler. Switches named under Sequencing pick up the configured policies, so the
 * expected values follow the test configuration's Normal, Debug and Error Recovery policies.
 */
using System;
using System.Collections;
using System.Xml;
using Agilent.TMFramework.Configuration;
using Xunit;

// The policy manager and its switches live as long as the process, so tests run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Tests
{
	public class PolicyTests
	{
		// Each test starts under the default policy, whatever an earlier test applied.
		public PolicyTests()
		{
			// Only the constructor's effect is wanted; the object is dropped without Reset, so
			// Normal stays applied for the test.
			new PolicyOverride( "Normal" );
		}

		/// <summary>
		/// Lets a test choose EnumerationType, which decides how UpdateSwitch reads text:
		/// typeof(bool) turns True into 1, and null still lets GetCurrentState record the setting.
		/// </summary>
		private class TypedSwitch : PolicySwitch
		{
			private Type m_type;

			public TypedSwitch( Type type ) : base( "Tests", "Flag", "" )
			{
				m_type = type;
			}

			public override Type EnumerationType
			{
				get { return m_type; }
			}
		}

		[Fact]
		public void NewSwitchStartsWithTheDefaultPolicy()
		{
			ResultsLevelPolicySwitch level = new ResultsLevelPolicySwitch( "Sequencing", "Publishing Level" );
			ThresholdPolicySwitch threshold = new ThresholdPolicySwitch( "Sequencing", "Stop On Fail Count" );

			// Under Normal a new level switch logs all and the threshold is 1.
			Assert.True( level.LogAll );
			Assert.Equal( 1, threshold.Threshold );
		}

		[Fact]
		public void NullOrBlankSwitchNamesThrow()
		{
			Exception error = Assert.Throws<ArgumentNullException>( () => new ThresholdPolicySwitch( null, "Name" ) );
			Assert.StartsWith( "switch subsystem name cannot be null", error.Message );
			error = Assert.Throws<ArgumentNullException>( () => new ResultsLevelPolicySwitch( "Tests", null ) );
			Assert.StartsWith( "switch display name cannot be null", error.Message );
			// A blank display name is an ArgumentException rather than ArgumentNullException, with
			// a message of its own.
			error = Assert.Throws<ArgumentException>( () => new ThresholdPolicySwitch( "Tests", " " ) );
			Assert.Equal( "DisplayName must be a valid non-empty string", error.Message );

			// The switches that threw are finalized without ever having been registered.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		[Fact]
		public void SwitchValuesKeepToTheirLimits()
		{
			ThresholdPolicySwitch threshold = new ThresholdPolicySwitch( "Limits", "Threshold" );
			threshold.Threshold = 4;
			// A negative threshold throws and leaves the earlier 4 in place.
			Exception error = Assert.Throws<ArgumentOutOfRangeException>( () => threshold.Threshold = -1 );
			Assert.Contains( "The threshold of switch 'Threshold' cannot be below 0", error.Message );
			Assert.Equal( 4, threshold.Threshold );
			// SwitchSetting skips that check, and a negative setting such as -3 reads as no
			// threshold.
			threshold.SwitchSetting = -3;
			Assert.True( threshold.HasNoThreshold );

			ResultsLevelPolicySwitch level = new ResultsLevelPolicySwitch( "Limits", "Level" );
			// Out-of-range levels map to the ends: 5 gives All and -2 gives None.
			level.SwitchSetting = 5;
			Assert.Equal( ResultsLevel.All, level.Level );
			level.SwitchSetting = -2;
			Assert.True( level.LogNone );
		}

		[Fact]
		public void ValueTextParsesByTheSwitchType()
		{
			ResultsLevelPolicySwitch level = new ResultsLevelPolicySwitch( "Parse", "Level" );
			// Level names match regardless of case.
			level.UpdateSwitch( "all" );
			Assert.True( level.LogAll );
			level.UpdateSwitch( "NONE" );
			Assert.True( level.LogNone );

			TypedSwitch flag = new TypedSwitch( typeof( bool ) );
			flag.UpdateSwitch( "True" );
			Assert.Equal( 1, flag.SwitchSetting );
			flag.UpdateSwitch( "false" );
			Assert.Equal( 0, flag.SwitchSetting );

			ThresholdPolicySwitch threshold = new ThresholdPolicySwitch( "Parse", "Threshold" );
			threshold.UpdateSwitch( "7" );
			Assert.Equal( 7, threshold.Threshold );
			// Text that is not a number leaves the threshold at 0, not at the previous 7.
			threshold.UpdateSwitch( "seven" );
			Assert.Equal( 0, threshold.Threshold );

			// Parts separated by | combine: 1 and 4 give 5.
			new SwitchOverride( "Threshold", "Parse", "1|4", OverridePolicies.Override ).OverrideSwitch( threshold );
			Assert.Equal( 5, threshold.Threshold );

			// Without a switch, Value binds numbers alone and leaves a name for OverrideSwitch.
			Assert.Equal( 5, new SwitchOverride( "Threshold", "Parse", "1|4", OverridePolicies.Override ).Value );
			SwitchOverride all = new SwitchOverride( "Level", "Parse", "All", OverridePolicies.Override );
			Assert.Equal( 0, all.Value );
			// Here All is resolved against the level switch's enumeration.
			all.OverrideSwitch( level );
			Assert.True( level.LogAll );
		}

		[Fact]
		public void EachOverrideRuleActsOnItsSwitch()
		{
			// "3" and "4" are Minimum and Maximum given as numbers.
			string[] rules = { "Override", "ignore", "IgnoreIfAlreadyCorrect", "minimum", "3", "Maximum", "4" };
			// Traced with entry 3: Override and IgnoreIfAlreadyCorrect set 5 to 3, ignore keeps 5,
			// Minimum raises 1 to 3 but keeps 5, and Maximum lowers 5 to 3 but keeps 1.
			int[] before = { 5, 5, 5, 1, 5, 5, 1 };
			int[] after = { 3, 5, 3, 3, 5, 3, 1 };
			Policy policy = new Policy( "Rules", "" );
			ArrayList switches = new ArrayList();
			for( int i = 0; i < rules.Length; ++i )
			{
				// Every rule carries entry 3, and the shared name Switch i pairs the i-th override
				// with the i-th switch.
				policy.AddOverride( "Switch " + i, "Rules", "3", rules[i] );
				ThresholdPolicySwitch aSwitch = new ThresholdPolicySwitch( "Rules", "Switch " + i );
				aSwitch.Threshold = before[i];
				switches.Add( aSwitch );
			}

			policy.OverrideSwitches( switches );

			for( int i = 0; i < rules.Length; ++i )
			{
				Assert.Equal( after[i], ((ThresholdPolicySwitch) switches[i]).Threshold );
			}
		}

		[Fact]
		public void PolicyOverrideSetsLiveSwitchesAndResetRestoresThem()
		{
			ResultsLevelPolicySwitch level = new ResultsLevelPolicySwitch( "Sequencing", "Publishing Level" );
			ThresholdPolicySwitch threshold = new ThresholdPolicySwitch( "Sequencing", "Stop On Fail Count" );
			// Debug is applied and never reset, so it is the state that recovery.Reset returns to.
			new PolicyOverride( "Debug" );

			// The policy name matches regardless of case.
			PolicyOverride recovery = new PolicyOverride( "error RECOVERY" );
			Assert.True( level.LogNone );
			Assert.Equal( 0, threshold.Threshold );

			// The values come back as Debug left them, not as the default policy has them.
			recovery.Reset();
			Assert.True( level.LogAll );
			Assert.Equal( 0, threshold.Threshold );
			Assert.Equal( new[] { "Normal", "Error Recovery", "Initialization", "Debug" }, PolicyOverride.AvailablePolicyNames );

			// A saved state reads its entry from the switch, whatever type the switch has.
			TypedSwitch untyped = new TypedSwitch( null );
			untyped.SwitchSetting = 2;
			SwitchOverride saved = new SwitchOverride( "Flag", "Tests", "1", OverridePolicies.Override );
			saved.GetCurrentState( untyped );
			// Entry is SwitchSetting as decimal text.
			Assert.Equal( "2", saved.Entry );
		}

		[Fact]
		public void UnknownOrNullPolicyNames()
		{
			ThresholdPolicySwitch threshold = new ThresholdPolicySwitch( "Sequencing", "Stop On Fail Count" );
			Exception error = Assert.Throws<ArgumentOutOfRangeException>( () => new PolicyOverride( "No Such Policy" ) );
			Assert.StartsWith( "The policy name is not one of the available policies", error.Message );

			threshold.Threshold = 9;
			// With true an unknown name is accepted instead of throwing; Reset then leaves the
			// threshold at 9 and the current policy at Normal.
			PolicyOverride missing = new PolicyOverride( "No Such Policy", true );
			missing.Reset();
			Assert.Equal( 9, threshold.Threshold );
			Assert.Equal( "Normal", Policies.Manager.CurrentPolicyName );

			Assert.Throws<ArgumentNullException>( () => new PolicyOverride( null ) );
		}

		[Fact]
		public void ManagerDescribesItsPolicies()
		{
			PolicyManager manager = Policies.Manager;
			Assert.Equal( "Normal", manager.CurrentPolicyName );
			Assert.Equal( "Use this policy for normal testing", manager.CurrentPolicyDescription );
			// Lookup by name ignores case.
			Assert.Equal( "Use during debugging sessions to include more information", manager.GetPolicyDescription( "debug" ) );
			// Each override reads as subsystem.name = value (rule).
			Assert.Equal( new[] { "Sequencing.Publishing Level = None (Override)", "Sequencing.Stop On Fail Count = 0 (Override)" },
				manager.GetPolicySwitchOverrideDescriptions( "Error Recovery" ) );
			// An unknown name yields an empty description and no overrides.
			Assert.Equal( "", manager.GetPolicyDescription( "No Such Policy" ) );
			Assert.Empty( manager.GetPolicySwitchOverrideDescriptions( "No Such Policy" ) );
		}

		[Fact]
		public void SectionHandlerBuildsThePolicyTables()
		{
			XmlDocument document = new XmlDocument();
			// A comment node sits among the elements, and the parse still yields the Quiet policy.
			document.LoadXml( "<section><policies default='Quiet'><!-- one policy -->"
				+ "<policy name='Quiet' description='No results'>"
				+ "<switch name='Publishing Level' section='Sequencing' value='None' policy='Maximum'/>"
				+ "</policy></policies></section>" );

			// Create needs only the section node here; parent and context are null.
			IDictionary section = (IDictionary) new ConfigSectionHandler().Create( null, null, document.DocumentElement );

			IDictionary policies = (IDictionary) section["policies"];
			// The default attribute is stored under the key Default beside the policies, each
			// keyed by its name.
			Assert.Equal( "Quiet", policies["Default"] );
			IDictionary policy = (IDictionary) policies["Quiet"];
			Assert.Equal( "No results", policy["description"] );
			// A switch is keyed by its name within the policy and keeps value, policy and section
			// as strings.
			IDictionary aSwitch = (IDictionary) policy["Publishing Level"];
			Assert.Equal( "None", aSwitch["value"] );
			Assert.Equal( "Maximum", aSwitch["policy"] );
			Assert.Equal( "Sequencing", aSwitch["section"] );
		}
	}
}
