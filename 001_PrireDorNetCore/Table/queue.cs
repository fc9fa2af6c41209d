/*
 * Row of a queue keyed by fkiddn, holding its name, polling strategy, two timeouts and an optional
 * fkidmanager.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class queue
	{
		[Key]
		public int fkiddn { get; set; }
		public string name { get; set; }
		public int pollingstrategy { get; set; }
		public int ringtimeout { get; set; }
		public int masterTimeout { get; set; }
		public int? fkidmanager { get; set; }
	}
}
