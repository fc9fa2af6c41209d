/*
 * Row shape with an integer primary key and two text columns, __name and owner.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrireDor.Data.Models {
    public class s_wmpolling {
        [Key]
        public Int32 id { get; set; }
        public String __name { get; set; }
        public String owner { get; set; }
    }
}
