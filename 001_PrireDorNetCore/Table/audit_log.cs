/*
 * Row shape for one audit entry, with a key, a timestamp, small-integer source, action and
 * object-type codes, the IP address as System.Net.IPAddress, user and object names, and the
 * previous and new data as text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Models.Table
{
    /// Class for Modifying.
    public class audit_log
    {
        [Key]
        public Int32 id { get; set; }
        public DateTimeOffset time_stamp { get; set; }
        public Int16 source { get; set; }
        public System.Net.IPAddress ip { get; set; }
        public Int16 action { get; set; }
        public Int16 object_type { get; set; }
        public String user_name { get; set; }
        public String object_name { get; set; }
        public String prev_data { get; set; }
        public String new_data { get; set; }
    }
}
