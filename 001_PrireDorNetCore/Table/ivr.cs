/*
 * Property-only record keyed by fkiddn; updated is a nullable DateTime without an offset, null
 * when no time is stored.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class ivr
	{
		[Key]
		public int fkiddn { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public DateTime? updated { get; set; }
		public bool usemsexch { get; set; }
		public string prompt { get; set; }
		public int timeoutaction { get; set; }
		/// <summary>
		/// timeout and fkforwardtodn are nullable, while timeoutaction is a plain int that defaults
		/// to 0.
		/// </summary>
		public int? timeout { get; set; }
		public int? fkforwardtodn { get; set; }
		public string fwdtooutsidenumber { get; set; }
	}
}
