namespace Agilent.TMFramework.Configuration
{
	using System;
	using System.Globalization;

	/// <summary>
	/// One configured override for a policy switch, identified by display name and optional
	/// subsystem; the entry text is bound to an int lazily.
	/// </summary>
	internal class SwitchOverride : ICloneable
	{
		// Instance members
		private string m_displayName;
		private string m_subsystem;
		private string m_entry;
		private OverridePolicies m_overridePolicy;

		// Bound value
		private object m_boundValue;

		// Constructor
		internal SwitchOverride(string displayName, string subsystem, string value, OverridePolicies overridePolicy)
		{
			if (subsystem == null)
				throw new ArgumentNullException("subsystem", 
					String.Format(ResMgr.ArgumentStringCannotBeNull, "switch subsystem name"));

			if (displayName == null)
				throw new ArgumentNullException("displayName", 
					String.Format(ResMgr.ArgumentStringCannotBeNull, "switch display name"));

			// Rejects names that are only whitespace before the DisplayName setter trims them.
			if (displayName.Trim().Length == 0)
				throw new ArgumentException(String.Format(ResMgr.ArgumentStringIsEmpty, "switch display name"));

			this.OverridePolicy = overridePolicy;
			this.DisplayName = displayName;
			this.Subsystem = subsystem;
			// The Entry setter throws on null, so a null value fails only after the name checks
			// above.
			this.Entry = value;
			this.m_boundValue = null;
		}

		// Private constructor (used by clone)
		private SwitchOverride(string displayName, string subsystem, string entry, OverridePolicies overridePolicy, object boundValue)
		{
			this.m_displayName = displayName;
			this.m_subsystem = subsystem;
			this.m_entry = entry;
			this.m_overridePolicy = overridePolicy;
			this.m_boundValue = boundValue;
		} // end of private constructor

		// Clone
		public SwitchOverride Clone()
		{
			// The bound value is copied too, so a clone of a bound override does not re-bind
			// against its switch.
			return new SwitchOverride(this.m_displayName, this.m_subsystem, this.m_entry, this.m_overridePolicy, this.m_boundValue);
		} // end of Clone

		// Implementation of ICloneable
		object ICloneable.Clone()
		{
			return this.Clone();
		} // end of ICloneable.Clone

		// DisplayName property
		public string DisplayName
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("DisplayName");
				} // end of if()

				this.m_displayName = value.Trim();

				// check after trim
				if (this.m_displayName.Length == 0)
					throw new ArgumentException(
						String.Format(ResMgr.ArgumentStringIsEmpty, "DisplayName"));

			} // end of set
			get { return this.m_displayName; } // end of get

		} // end of property DisplayName

		// Subsystem property
		public string Subsystem
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Subsystem");
				} // end of if()

				this.m_subsystem = value.Trim();

			} // end of set
			get
			{
				if (this.m_subsystem == null)
					return "";

				return this.m_subsystem;
			} // end of get

		} // end of property Subsystem

		public string CombinedName
		{
			get
			{
				string entryName = this.DisplayName;

				// An empty subsystem yields the bare display name with no leading dot.
				if (this.Subsystem.Length > 0)
				{
					entryName = this.Subsystem + "." + this.DisplayName;
				}

				return entryName;
			}
		}

		// Entry name
		public string Entry
		{
			set
			{
				lock (this) // multi-thread synchronization
				{
					if (value == null)
					{
						throw new ArgumentNullException("Entry");
					} // end of if
 
					this.m_entry = value.Trim();

					// delay binding until GetBoundValue() called
					this.m_boundValue = null;
				} // end of lock
			} // end of set

			get { return this.m_entry; }
		} // end of Entry

		// Bound value
		public int Value
		{
			get
			{
				lock (this) // multi-thread synchronization
				{
					if (this.m_boundValue == null)
					{
						// Numbers joined by '|' are OR-ed as in OverrideSwitch; an enumeration name
						// needs the switch's type, so it stays unbound until OverrideSwitch binds it.
						int tempSwitchValue = 0, tokenValue;
						foreach (string exprToken in this.m_entry.Split('|'))
						{
							if (!Int32.TryParse(exprToken.Trim(), out tokenValue))
								return 0;
							tempSwitchValue |= tokenValue;
						} // end of foreach
						this.m_boundValue = tempSwitchValue;
					} // end of if()

					return (null != this.m_boundValue) ? (int)this.m_boundValue : 0;
				} // end of lock
			} // end of get
		}

		public OverridePolicies OverridePolicy
		{
			set
			{
				this.m_overridePolicy = value;
			} // end of set()

			get
			{
				return this.m_overridePolicy;
			} // end of get
		}

		// End of public members

		public bool Matches(PolicySwitch aSwitch)
		{
			if (aSwitch == null) // just in case
				return false;

			string subsystemName = this.Subsystem;

			if (String.Compare(this.DisplayName, aSwitch.DisplayName, true, CultureInfo.InvariantCulture) == 0)
			{
				// An override with no subsystem matches a switch of that name in every subsystem.
				if (subsystemName.Length > 0)
				{
					if (String.Compare(subsystemName, aSwitch.Subsystem, 
						true, CultureInfo.InvariantCulture) != 0)
						return false;
				}

				return true;
			}

			return false;
		}

		public bool Matches(SwitchOverride overrideSwitch)
		{
			if (overrideSwitch == null) // just in case
				return false;

			string subsystemName = this.Subsystem;

			if (String.Compare(this.DisplayName, overrideSwitch.DisplayName, true, CultureInfo.InvariantCulture) == 0)
			{
				if (subsystemName.Length > 0)
				{
					if (String.Compare(subsystemName, overrideSwitch.Subsystem, true, CultureInfo.InvariantCulture) != 0)
						return false;
				}

				return true;
			}

			return false;
		}

		// Function to override policy switch
		public void OverrideSwitch(PolicySwitch aSwitch)
		{
			lock (this) // synchronize this object in special case the Entry property
						// is set while meanwhile we are trying to override.
			{

				// Captured before binding, because UpdateSwitch below changes the switch setting
				// while parsing each token.
				int originalSwitch = aSwitch.SwitchSetting;

				// Unbound, first time through
				if (null == this.m_boundValue)
				{
					// This structure (the SwitchOverride) does not know the
					// enumeration type of the PolicySwitch being overridden.
					// So we bind the value to the string representation
					// before overriding it. Note that the string
					// representation may be either an enumeration name
					// or a text representation of an integer.

					string[] controlExpressions = this.Entry.Split('|');
					// Tokens separated by '|' are OR-ed together, so "1|4" binds to 5.
					int tempSwitchValue = 0;
					foreach (string exprToken in controlExpressions)
					{
						aSwitch.UpdateSwitch(exprToken.Trim());
						tempSwitchValue |= aSwitch.SwitchSetting;
					} // end of foreach

					this.m_boundValue = tempSwitchValue;
					// Restores the switch so the policy comparison below sees its real setting
					// rather than the last parsed token.
					aSwitch.SwitchSetting = originalSwitch;
				}

				int boundValue = (int)this.m_boundValue;

				// Now override the value
				if ((this.m_overridePolicy == OverridePolicies.Override && originalSwitch != boundValue)
					|| (this.m_overridePolicy == OverridePolicies.IgnoreIfAlreadyCorrect && originalSwitch != boundValue)
					|| (this.m_overridePolicy == OverridePolicies.Minimum && originalSwitch < boundValue)
					|| (this.m_overridePolicy == OverridePolicies.Maximum && originalSwitch > boundValue))
				{
					// Set the switch to the overriden value
					aSwitch.SwitchSetting = boundValue;
				} // end of if()
			} // end of synchronize lock
		} // end of function

		// Function to get current value of switch
		public void GetCurrentState(PolicySwitch aSwitch)
		{
			lock (this) // synchronize this object in special case the Entry property
			{			// is set while meanwhile we are trying to override.
				// Save switch settings in case it's necessary to restore them
				int currSwitchValue = aSwitch.SwitchSetting;

				// The bound value is taken straight from the switch, so a later Value or
				// OverrideSwitch call uses it without parsing the entry.
				this.m_boundValue = currSwitchValue;
				// The entry follows it as a number, unless an enumeration name is found below.
				this.m_entry = currSwitchValue.ToString();

				// Get the enumerated type of the PolicySwitch
				Type enumType = aSwitch.EnumerationType;

				// Try to convert the enumerated value of the numeric value
				if (null != enumType)
				{
					try
					{
						// Gives the enumeration name where one exists, so the entry reads back in
						// the same form it could be configured with.
						Object newObj = enumType.IsEnum ? Enum.ToObject(enumType, currSwitchValue)
							: Convert.ChangeType(currSwitchValue, enumType);

						if (null != newObj)
						{
							this.m_entry = newObj.ToString();
						} // end of if
						else
						{
							this.m_entry = currSwitchValue.ToString();
						} // end of else
					} // end of try
					catch (Exception)
					{
						// must not of had an enumerated value, therefore
						// this string is the numeric value
						this.m_entry = currSwitchValue.ToString();
					} // end of catch
				}
			} // end of synchronize lock
		} // end of function

		// Function to clone current value of switch
		public void GetCurrentState(SwitchOverride switchOverride)
		{
			lock (this) // synchronize this object in special case the Entry property
			{
				// Reads the other object's fields without taking its lock.
				this.m_entry = switchOverride.m_entry;
				this.m_boundValue = switchOverride.m_boundValue;
			} // end of synchronize lock
		} // end of function

		// Function to get string corresponding to the current value of the switch
		public override string ToString()
		{
			return string.Format(ResMgr.OverrideDescription,
				this.m_subsystem, this.m_displayName, this.m_entry, this.m_overridePolicy.ToString());
		} // end of function

	} // end of class SwitchOverride

	public enum ResultsLevel
	{
		None, All
	} // end of enum ResultsLevel

} // end of namespace Agilent.TMFramework.Configuration
