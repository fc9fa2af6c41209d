/*
 * Property-only record keyed by idivrmenuitem; code is a string, and destinationtype and
 * fkdestinationdn are nullable ints.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class ivrmenuitem
	{
		[Key]
		public int idivrmenuitem { get; set; }
		public int fkidivr { get; set; }
		public string code { get; set; }
		public int? destinationtype { get; set; }
		public int? fkdestinationdn { get; set; }
		public string destinationout { get; set; }
	}
}
