using System;

namespace PrireDor.Models.TcxClones
{
	#region Rules

	#region RuleCallTypeType
	/// <summary>
	/// Rule represent a service in BRIVOLIA defining how phone calls are transferred/proceeded under certain conditions. Type of the calls the rule handles.
	/// </summary>
	[Serializable]
	public enum RuleCallTypeType : int
	{
		/// <summary>
		/// Handles all calls
		/// </summary>
		AllCalls = 1,
		/// <summary>
		/// Handles all internal calls, e.g. both caller and callee are extensions.
		/// </summary>
		InternalCallsOnly = 2,
		/// <summary>
		/// External calls only, e.g. the caller is external party and the callee is extension.
		/// </summary>
		ExternalCallsOnly = 3
	}
	#endregion

	#region RuleHoursType
	//! Working hours schedule types for rules
	[Serializable]
	public enum RuleHoursType : int
	{ AllHours = 1, OfficeHours = 2, OutOfOfficeHours = 3, SpecificHours = 4, SpecificHoursExcludingHolidays = 5, OutOfSpecificHours = 6, OutOfSpecificHoursIncludingHolidays = 7 }
	#endregion

	#region RuleConditionType
	//! Condition in the call forwarding rule
	/*! The condition is a circumstance under which the rule can be applied for the 
	call referenced to the given extension and if it's matched the actions are executed */
	[Serializable]
	public enum RuleConditionType : int
	{
		/// <summary>
		/// If the phone was not answered after certain time.
		/// </summary>
		NoAnswer = 1,
		/// <summary>
		/// Extension is busy, e.g. is already in call
		/// </summary>
		PhoneBusy = 2,
		/// <summary>
		/// Extension is not registered, e.g. is not online in BRIVOLIA and can't receive calls.
		/// </summary>
		PhoneNotRegistered = 3,
		/// <summary>
		/// Forward all calls, has higher priority than Phone Busy and No answer
		/// </summary>
		ForwardAll = 4,
		/// <summary>
		/// Checks if caller number matches some criteria and if so performs specified actions
		/// </summary>
		BasedOnCallerID = 5,
		/// <summary>
		/// Values are explicit, so reordering lines leaves stored numbers unchanged. All three
		/// enums in this file start at 1, so default(T), which is 0, is not a named value. Check
		/// Enum.IsDefined before trusting a zero read from storage or a freshly constructed object.
		/// </summary>
		BasedOnDID = 6
	}
	#endregion

	#endregion
}
