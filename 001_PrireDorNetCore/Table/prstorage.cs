/*
 * Property-only record keyed by idprstorage, declared last; expires and cid are 64-bit longs,
 * while the other numbers are ints.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class prstorage
	{
		public string keyid { get; set; }
		public string contact { get; set; }
		public long expires { get; set; }
		public long cid { get; set; }
		public int priority { get; set; }
		public bool usepriority { get; set; }
		[Key]
		public int idprstorage { get; set; }
	}
}
