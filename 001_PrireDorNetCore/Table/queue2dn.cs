/*
 * Link row keyed by idqueue2dn that ties fkidqueue to fkiddn, with a priority and a login flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class queue2dn
	{
		[Key]
		public int idqueue2dn { get; set; }
		public int fkidqueue { get; set; }
		public int fkiddn { get; set; }
		public int priority { get; set; }
		public bool isloggedin { get; set; }
	}
}
