/*
 * Property-only record keyed by idoutboundrule; numlength is a string rather than a number, and so
 * are masknumbers and masktransform.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class outboundrule
	{
		[Key]
		public int idoutboundrule { get; set; }
		public string name { get; set; }
		public string masknumbers { get; set; }
		public string masktransform { get; set; }
		public int priority { get; set; }
		public int calltype { get; set; }
		public string numlength { get; set; }
		public int fkidtenant { get; set; }
	}
}
