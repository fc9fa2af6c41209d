/*
 * Property-only record keyed by idextblf; number is a short, so it holds values from -32768 to
 * 32767.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class extblf
	{
		[Key]
		public int idextblf { get; set; }
		public int fkidextdevice { get; set; }
		public short number { get; set; }
		public int fkiddn { get; set; }
	}
}
