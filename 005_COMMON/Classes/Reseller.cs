/*
 * Holds a reseller's company, contact and address details along with its customers and licenses;
 * the nullable dates and the DoNotContact flag can stay unset, and WooCustomerId keeps an outside
 * customer ID as text.
 */
using System;
using System.Collections.Generic;

namespace LanvoLix.Licensing
{
    public class Reseller
    {
        /// <summary>
        /// Both collections start empty, so a new reseller can take customers and licenses without
        /// a null check.
        /// </summary>
        public Reseller()
        {
            Customers = new HashSet<Customer>();
            Licenses = new HashSet<License>();
        }

        public long ResellerID { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? Action_Welcome { get; set; }
        public DateTime? Action_FollowUp { get; set; }
        public bool? DoNotContact { get; set; }

        public string WooCustomerId { get; set; }

        public virtual ICollection<Customer> Customers { get; set; }
        public virtual ICollection<License> Licenses { get; set; }
    }
}
