/*
 * Property-only record keyed by iddnrange2rule; foromdn and todn are strings, so no numeric
 * ordering between them is enforced here.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class dnrange2rule
	{
		[Key]
		public int iddnrange2rule { get; set; }
		public int fkidoutboundrule { get; set; }
		public string foromdn { get; set; }
		public string todn { get; set; }
	}
}
