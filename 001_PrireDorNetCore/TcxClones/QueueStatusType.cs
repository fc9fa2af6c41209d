using System;

namespace PrireDor.Models.TcxClones
{
	#region Queue

	#region QueueStatusType
	//! Agent status for the queue. LoggedIn -  accepts calls, LoggedOut - does not accept calls 
	[Serializable]
	public enum QueueStatusType : int
	{
		/// <summary>
		/// LoggedOut is 0, so a default or unset value reads as logged out.
		/// </summary>
		LoggedOut = 0,
		LoggedIn = 1
	}
	#endregion

	#region UserStatusType
	//!Current activity of an agent for availability management
	[Serializable]
	public enum UserStatusType : int
	{
		Available = 0,
		Away = 1
	}
	#endregion

	#endregion
}
