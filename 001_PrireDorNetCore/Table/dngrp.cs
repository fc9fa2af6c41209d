/*
 * Property-only record keyed by iddngrp that pairs an fkidgrp number with an fkiddn number, plus a
 * roletag string and a primarygroup flag.
 */
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class dngrp
	{
		[Key]
		public int iddngrp { get; set; }
		public int fkidgrp { get; set; }
		public int fkiddn { get; set; }
		public string roletag { get; set; }
		public bool primarygroup { get; set; }
	}
}
