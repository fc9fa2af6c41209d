/*
 * Property-only record keyed by idinboundrule holding three parallel destination sets: the base
 * forwardtypeto, fkforwardtodn and fwdtooutsidenumber trio, plus outofhours_ and holiday_ trios
 * that each come with their own use_ flag.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class inboundrule
	{
		[Key]
		public int idinboundrule { get; set; }
		public int fkidexternalline { get; set; }
		public int fkidrulecondition { get; set; }
		public int fkidrulecalltype { get; set; }
		public int forwardtypeto { get; set; }
		public int? fkforwardtodn { get; set; }
		public string fwdtooutsidenumber { get; set; }
		public string conditiondata { get; set; }
		public int fkidcalendar { get; set; }
		public int priority { get; set; }
		public string rulename { get; set; }
		public string customdata { get; set; }
		/// <summary>
		/// In the outofhours_ and holiday_ trios, the fkforwardtodn values are nullable, while the
		/// forwardtypeto ints and the use_ flags default to 0 and false.
		/// </summary>
		public bool use_outofhours_destination { get; set; }
		public int outofhours_forwardtypeto { get; set; }
		public int? outofhours_fkforwardtodn { get; set; }
		public string outofhours_fwdtooutsidenumber { get; set; }
		public bool use_holiday_destination { get; set; }
		public int holiday_forwardtypeto { get; set; }
		public int? holiday_fkforwardtodn { get; set; }
		public string holiday_fwdtooutsidenumber { get; set; }
	}
}
