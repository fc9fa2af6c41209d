/*
 * Property-only record keyed by idparameter, declared last; value is a string whatever
 * parametertype holds.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class parameter
	{
		public string name { get; set; }
		public string description { get; set; }
		public int parametertype { get; set; }
		public string value { get; set; }
		[Key]
		public int idparameter { get; set; }
	}
}
