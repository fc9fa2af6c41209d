using System;

namespace PrireDor.Models.TcxClones
{
	#region Group

	#region BusyDetectionType
	/// <summary>
	/// Specifies the scenario when agent considered busy.
	/// </summary>
	[Serializable]
	public enum BusyDetectionType : int
	{
		/// <summary>
		/// Use phone status reported by the phone, e.g. only when actual phone is off-hook.
		/// </summary>
		UsePhoneStatus = 1,
		/// <summary>
		/// Use status reported by the PBX, e.g. only when PBXis aware of active calls or registrations on this DN, including when phone is off-hook.
		/// </summary>
		UsePBXStatus = 2
	};
	#endregion

	#endregion

	#region VMEmailOptionsType

	/// <summary>
	/// Values form two bits: Notification is 1 and Attachment is 2, so AttachmentAndDelete equals
	/// Notification | Attachment (3). A bitwise test for Attachment also matches
	/// AttachmentAndDelete.
	/// </summary>
	[Serializable]
	/// <summary>
	/// Representing the Email Voicemail Option setting collection
	/// 
	/// </summary>
	public enum VMEmailOptionsType
	{
		/// <summary>
		/// None
		/// </summary>
		None = 0, //0000
		/// <summary>
		/// Notification
		/// </summary>
		Notification = 1, //0001
		/// <summary>
		/// Attachment
		/// </summary>
		Attachment = 2, //0010
		/// <summary>
		/// Attachement and Delete
		/// </summary>
		AttachmentAndDelete = 3 //0011
	}
	#endregion

	#region VMPlayMsgDateTimeType
	/// <summary>
	/// Representing the PlayMsgDateTime 12 or 24 HR collection
	/// 
	/// </summary>
	[Serializable]
	public enum VMPlayMsgDateTimeType
	{
		/// <summary>
		/// None
		/// </summary>
		None = 0,
		/// <summary>
		/// 12 HR
		/// </summary>
		Play12Hr = 1,
		/// <summary>
		/// 24 HR
		/// </summary>
		Play24Hr = 2
	}
	#endregion
}
