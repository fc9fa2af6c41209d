using System;

namespace PrireDor.Models.TcxClones
{
	#region Recording

	#region RecordingAction
	/// <summary>
	/// The recording action.
	/// </summary>
	[Serializable]
	public enum RecordingAction : int
	{
		/// <summary>
		/// Start new recording. SetRecordingSession must be fired as well.
		/// </summary>
		Start = 0,
		/// <summary>
		/// Stop the recording.
		/// </summary>
		Stop = 1,
		/// <summary>
		/// Pause working on recording. Use Resume to continue.
		/// </summary>
		Pause = 2,
		/// <summary>
		/// Resume recording.
		/// </summary>
		Resume = 3
	};
	#endregion

	#endregion
}
