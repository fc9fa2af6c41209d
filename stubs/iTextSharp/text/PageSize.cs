// Stand-in for the iTextSharp package (not served here): the page size the report pages use.
namespace iTextSharp.text
{
    /// <summary>Standard page sizes in points.</summary>
    public static class PageSize
    {
        /// <summary>ISO A4 portrait, 595 x 842 points.</summary>
        public static Rectangle A4 => new Rectangle(595f, 842f);
    }
}
