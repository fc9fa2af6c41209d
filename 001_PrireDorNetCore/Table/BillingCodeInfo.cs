/*
 * Row pairing a billing code, marked as key, with a rate name and decimal rate.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
	public class BillingCodeInfo
	{
		[Key]
		public string billcode { get; set; }
		public string ratename { get; set; }
		public decimal rate { get; set; }
	}
}
