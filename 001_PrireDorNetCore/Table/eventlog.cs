/*
 * Property-only record keyed by ideventlog, with a timegenerated DateTime that carries no
 * time-zone offset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class eventlog
	{
		[Key]
		public int ideventlog { get; set; }
		public int entrytype { get; set; }
		public string source { get; set; }
		public int eventid { get; set; }
		public DateTime timegenerated { get; set; }
		/// <summary>
		/// The @ prefix lets the C# keyword params serve as the property name; it holds a string
		/// array that is null until assigned.
		/// </summary>
		public string[] @params { get; set; }
		public string tag { get; set; }
		public string group_dn { get; set; }
	}
}
