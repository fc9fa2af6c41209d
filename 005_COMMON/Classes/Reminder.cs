/*
 * Holds one reminder, a note with a date and time, tied to a required staff member and optionally
 * to an organization and a contact through nullable IDs.
 */
using System;

namespace LanvoLix.Licensing
{
    public class Reminder
    {
        public long RemindID { get; set; }
        public long StaffID { get; set; }
        public long? OrgID { get; set; }
        public long? ContactID { get; set; }
        public DateTime RemindDateTime { get; set; }
        public string Note { get; set; }

        public virtual Contact Contact { get; set; }
        public virtual Organization Organization { get; set; }
        public virtual Staff Staff { get; set; }
    }
}
