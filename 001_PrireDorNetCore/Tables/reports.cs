/*
 * Two row shapes: crm_cache stores a contact found for a number, with its CRM URL and its creation
 * and last-check times, and scheduled_reports stores a named report for a dn, with type and
 * schedule codes, filter text, a link, parameters and email addresses.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Tables
{
    public class crm_cache
    {
        public int id { get; set; }
        public string number { get; set; }
        public string contact { get; set; }
        public string crm_url { get; set; }
        public DateTimeOffset created_at { get; set; }
        public DateTimeOffset last_checked { get; set; }
    }
    public class scheduled_reports
    {
        public int id { get; set; }
        public string dn { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public int schedule_type { get; set; }
        public string filter_description { get; set; }
        public string report_link { get; set; }
        public string report_params { get; set; }
        public string email_addresses { get; set; }
    }
}
