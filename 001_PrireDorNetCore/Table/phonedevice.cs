/*
 * Property-only record keyed by idphonedevice, with four descriptive strings and four can... flags
 * that default to false.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class phonedevice
	{
		[Key]
		public int idphonedevice { get; set; }
		public string manufacturer { get; set; }
		public string model { get; set; }
		public string revision { get; set; }
		public string useragentidentifer { get; set; }
		public bool canreinvite { get; set; }
		public bool canreplaces { get; set; }
		public bool canrecvonly { get; set; }
		public bool canblanksdp { get; set; }
	}
}
