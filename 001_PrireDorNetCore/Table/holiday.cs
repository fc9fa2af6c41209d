/*
 * Property-only record keyed by idholiday that stores a start date as separate year, month and day
 * ints, with nullable end_ parts and second counts.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class holiday
	{
		[Key]
		public int idholiday { get; set; }
		public int dtyear { get; set; }
		public int dtmonth { get; set; }
		public int dtday { get; set; }
		public string name { get; set; }
		public int fkidtenant { get; set; }
		public string prompt { get; set; }
		/// <summary>
		/// Because the date parts are separate ints, nothing here checks that they form a real
		/// date; dtmonth 2 with dtday 30, for example, can be stored.
		/// </summary>
		public int? end_dtyear { get; set; }
		public int? end_dtmonth { get; set; }
		public int? end_dtday { get; set; }
		public int? dtseconds { get; set; }
		public int? end_dtseconds { get; set; }
		public int? fkidgrp { get; set; }
	}
}
