/*
 * Property-only record keyed by idgwpar2parvalue; linktype is a short, so it ranges from -32768 to
 * 32767.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class gwpar2parvalue
	{
		[Key]
		public int idgwpar2parvalue { get; set; }
		public short linktype { get; set; }
		public int fkidgwpar { get; set; }
		public int fkidgwparvalue { get; set; }
	}
}
