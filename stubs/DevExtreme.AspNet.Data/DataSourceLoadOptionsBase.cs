// Stand-in for the DevExtreme.AspNet.Data package (not served here): the load-options settings the grids' CustomizeLoadOptions callbacks set.
namespace DevExtreme.AspNet.Data
{
    /// <summary>Settings for how a grid's data source loads its data.</summary>
    public class DataSourceLoadOptionsBase
    {
        /// <summary>Names of the key properties of a row.</summary>
        public string[]? PrimaryKey { get; set; }

        /// <summary>Whether paging goes through the primary key.</summary>
        public bool? PaginateViaPrimaryKey { get; set; }

        /// <summary>Whether the primary key is added as the last sort.</summary>
        public bool? SortByPrimaryKey { get; set; }

        /// <summary>Whether grouping is done by the data source rather than in memory.</summary>
        public bool? RemoteGrouping { get; set; }
    }
}
