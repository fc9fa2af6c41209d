/*
 * User row keyed by id that links a dn to a first and last name, an email and a role string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class users
	{
		[Key]
		public int id { get; set; }
		public string dn { get; set; }
		public string firstname { get; set; }
		public string lastname { get; set; }
		public string email { get; set; }
		public string role { get; set; }
	}
}
