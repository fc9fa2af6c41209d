/*
 * Property-only record in which every property, including the [Key] idgrpprop, is marked Obsolete,
 * so any code that uses them gets a warning when built.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class grpprop
	{
		[Key]
		[Obsolete]
		public int idgrpprop { get; set; }
		[Obsolete]
		public string grppropname { get; set; }
		[Obsolete]
		public string grppropvalue { get; set; }
		[Obsolete]
		public int grpproptype { get; set; }
		[Obsolete]
		public string grppropdesc { get; set; }
		[Obsolete]
		public int fkidgrp { get; set; }
	}
}
