/*
 * Property-only record with three plain ints and an int key declared last.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class codec2gateway
	{
		public int fkidgateway { get; set; }
		public int fkidcodec { get; set; }
		public int priority { get; set; }
		[Key]
		public int idcodec2gateway { get; set; }
	}
}
