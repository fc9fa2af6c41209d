/*
 * Property-only record keyed by idcodec; its ints are non-nullable and default to 0, while the two
 * strings default to null.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class codec
	{
		[Key]
		public int idcodec { get; set; }
		public int visibility { get; set; }
		public string codecname { get; set; }
		public string codecrfcname { get; set; }
		public int samplingrate { get; set; }
	}
}
