using System;

namespace PrireDor.Models.TcxClones
{
	/// <summary>
	/// Values are explicit and start at -1; _Any and Everywhere are filter values, not states of a
	/// connection.
	/// </summary>
	[Serializable]
	public enum ConnectionStatus : int
	{
		/// <summary>
		/// No filtering by status
		/// </summary>
		_Any = -1,
		/// <summary>
		/// Not available
		/// </summary>
		Undefined = 0,
		/// <summary>
		/// In progress
		/// </summary>
		Dialing = 1,
		/// <summary>
		/// In progress
		/// </summary>
		Ringing = 2,
		/// <summary>
		/// Connected, e.g. call in progress
		/// </summary>
		Connected = 3,
		/// <summary>
		/// Another party paused the conversation
		/// </summary>
		Hold = 4,
		/// <summary>
		/// The part is on hold
		/// </summary>
		Held = 5,
		/// <summary>
		/// No filtering by status, on every node
		/// </summary>
		Everywhere = 6
    }
}
