using System;

namespace PrireDor.Models.TcxClones
{
	#region IVR

	#region IVRForwardType
	/// <summary>
	/// Transfer and menu action to perform after a specific key pressed.
	/// </summary>
	[Serializable]
	public enum IVRForwardType : int
	{
		/// <summary>
		/// End the call
		/// </summary>
		EndCall = 0,
		/// <summary>
		/// Forward the call to an extension
		/// </summary>
		Extension = 1,
		/// <summary>
		/// Forward the call to a ring group
		/// </summary>
		RingGroup = 2,
		/// <summary>
		/// Forward the call to a queue
		/// </summary>
		Queue = 3,
		/// <summary>
		/// Forward to another IVR
		/// </summary>
		IVR = 4,
		/// <summary>
		/// Forward the call to voice mail of the IVR
		/// </summary>
		VoiceMail = 5,
		/// <summary>
		/// Initiate dial by name to a specified department
		/// </summary>
		CallByName = 6,
		/// <summary>
		/// Repeat the prompt
		/// </summary>
		RepeatPrompt = 7,
		/// <summary>
		/// IVR transfers a call to a custom phone number which is defined by the user (not a extension number)
		/// </summary>
		CustomInput = 8
	};
	#endregion

	#endregion
}
