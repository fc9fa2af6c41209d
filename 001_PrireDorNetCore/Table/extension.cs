/*
 * Property-only record keyed by fkiddn rather than a separate id, mixing non-nullable bool and int
 * settings with nullable ints that stay null when unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	/// <summary>
	/// The @ prefix makes the class name read as the plain identifier extension.
	/// </summary>
	public class @extension
	{
		[Key]
		public int fkiddn { get; set; }
		public string authid { get; set; }
		public string authpswd { get; set; }
		public string outcid { get; set; }
		public bool recrdout { get; set; }
		public bool recrdin { get; set; }
		public bool accstatus { get; set; }
		public bool accconfig { get; set; }
		public int? noanswtimeout { get; set; }
		public int? busydetection { get; set; }
		public bool isinternal { get; set; }
		public bool isbindtoms { get; set; }
		public bool issupportreinvite { get; set; }
		public bool issupportreplaces { get; set; }
		public int castatus { get; set; }
		public int qstatus { get; set; }
		public bool enabled { get; set; }
		/// <summary>
		/// use_srtp is an int here, not a bool, so it can carry more than two values.
		/// </summary>
		public int use_srtp { get; set; }
		public bool hidepresence { get; set; }
		public int? currentprofile { get; set; }
		public int? overrideprofile { get; set; }
		public int? fallbackprofile { get; set; }
		public int? currentprofileoverride { get; set; }
		/// <summary>
		/// DateTimeOffset keeps the UTC offset with the time; the value is null when no expiry is
		/// stored.
		/// </summary>
		public DateTimeOffset? overrideexpiresat { get; set; }
		public int fkidcalendar { get; set; }
	}
}
