/*
 * Property-only record whose key idextensionforward is declared in the middle of the class; it
 * holds both a nullable fkforwardtodn and a fwdtooutsidenumber string, and nothing here requires
 * one or the other to be set.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class extensionforward
	{
		public int fkidextension { get; set; }
		public int fkidrulecondition { get; set; }
		public int forwardtypeto { get; set; }
		public int? fkforwardtodn { get; set; }
		public string fwdtooutsidenumber { get; set; }
		[Key]
		public int idextensionforward { get; set; }
		public int fkidrulecalltype { get; set; }
		public string conditiondata { get; set; }
		public int fkidcalendar { get; set; }
		public int priority { get; set; }
		public bool enabled { get; set; }
	}
}
