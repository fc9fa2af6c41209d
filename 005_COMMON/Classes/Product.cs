/*
 * Models a product record with its linked actions, licenses and Products_NopProducts rows, and
 * lets products contain one another through parent and child collections of the same type.
 * Products_NopProducts pairs an int NopProdID with a long product ID and points back to one
 * Product.
 */
using System;
using System.Collections.Generic;

namespace LanvoLix.Licensing
{
    public class Product
    {
        /// <summary>
        /// Every navigation collection starts as an empty HashSet, so a new Product can be added to
        /// at once without null checks; code that loads a Product may replace them through the
        /// setters.
        /// </summary>
        public Product()
        {
            Actions = new HashSet<Action>();
            this.Products_NopProducts = new HashSet<Products_NopProducts>();
            ChildProducts = new HashSet<Product>();
            ParentProducts = new HashSet<Product>();
            Licenses = new HashSet<License>();
        }

        public long ProdID { get; set; }
        public string ProdName { get; set; }
        public string ProdLongName { get; set; }
        public string Version { get; set; }
        public string ProdType { get; set; }
        public string Build { get; set; }
        public string Status { get; set; }
        public string UpgradeGroup { get; set; }
        public string RenewalLink { get; set; }
        /// <summary>
        /// Nullable, so a product can be marked parent, not parent, or left unset.
        /// </summary>
        public bool? IsParentProduct { get; set; }

        public virtual ICollection<Action> Actions { get; set; }
        public virtual ICollection<Products_NopProducts> Products_NopProducts { get; set; }
        public virtual ICollection<Product> ChildProducts { get; set; }
        public virtual ICollection<Product> ParentProducts { get; set; }
        public virtual ICollection<License> Licenses { get; set; }
    }

    public class Products_NopProducts
    {
        public int id { get; set; }
        public int NopProdID { get; set; }
        public long KeyManagerProdID { get; set; }
        public string PBXVer { get; set; }
        public bool IsMonthlyBilling { get; set; }

        public virtual Product Product { get; set; }
    }
}
