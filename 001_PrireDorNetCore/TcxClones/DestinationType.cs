using System;

namespace PrireDor.Models.TcxClones
{
	#region DestinationType
	/// <summary>
	/// Target a call is sent to.
	/// </summary>
	[Serializable]
	public enum DestinationType : int
	{
		/// <summary>
		/// Explicit numbers pin each value; None = 0 is also default(DestinationType).
		/// </summary>
		None = 0,
		VoiceMail = 1,
		Extension = 2,
		Queue = 3,
		RingGroup = 4,
		IVR = 5,
		External = 6,
		Fax = 7,
		Boomerang = 8,
		Deflect = 9,
		VoiceMailOfDestination = 10,
		Callback = 11
	}
	#endregion
}
