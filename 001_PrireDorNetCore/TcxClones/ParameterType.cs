using System;

namespace PrireDor.Models.TcxClones
{
	#region Peoperty

	#region PropertyType
	/// <summary>
	/// Type in the Property
	/// </summary>
	[Serializable]
	public enum PropertyType : int
	{
		/// <summary>
		/// Text
		/// </summary>
		String = 0,
		/// <summary>
		/// Int
		/// </summary>
		Int32 = 1
	};
	#endregion

	#endregion

	#region Parameter

	#region ParameterType
	/// <summary>
	/// Type in the Parameter
	/// </summary>
	[Serializable]
	public enum ParameterType : int
	{
		/// <summary>
		/// Text
		/// </summary>
		String = 0,
		/// <summary>
		/// Int
		/// </summary>
		Int32 = 1
	};
	#endregion

	#endregion
}
