/*
 * Records one time entry by a staff member, optionally tied to an organization, an opportunity and
 * an invoice, with hours, rates, tax, no-charge and mileage amounts and billing flags. Every
 * amount and flag is nullable, so any of them can be absent.
 */
using System;

namespace LanvoLix.Licensing
{
    public class Time
    {
        public long TimeID { get; set; }
        public long StaffID { get; set; }
        public long? OrgID { get; set; }
        public long? OppID { get; set; }
        public long? InvoiceID { get; set; }
        public string Activity { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool? Taxible { get; set; }
        public decimal? TaxRate { get; set; }
        public decimal? Hours { get; set; }
        public decimal? LaborRate { get; set; }
        public decimal? Cost { get; set; }
        public decimal? Tax { get; set; }
        public decimal? NoChargeRate { get; set; }
        public decimal? NoCharge { get; set; }
        public decimal? Miles { get; set; }
        public decimal? MilesRate { get; set; }
        public decimal? MilesValue { get; set; }
        public bool? Invoiced { get; set; }
        public bool? NonBillable { get; set; }
        public bool? CompTime { get; set; }

        public virtual Opportunity Opportunity { get; set; }
        public virtual Organization Organization { get; set; }
        /// <summary>
        /// A second navigation to Organization, separate from Organization above.
        /// </summary>
        public virtual Organization Organization1 { get; set; }
        public virtual Staff Staff { get; set; }
    }
}
