/*
 * Row keyed by fkiddn that gives a queue's number, its name and a login flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class queuedetails
	{
		[Key]
		public int fkiddn { get; set; }
		public string queuenumber { get; set; }
		public string queuename { get; set; }
		public bool isloggedin { get; set; }
	}
}
