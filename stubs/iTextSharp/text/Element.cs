// Stand-in for the iTextSharp package (not served here): the alignment numbers the report pages pass (they also pass the raw values 0, 1 and 4).
namespace iTextSharp.text
{
    /// <summary>Alignment values for tables and cells.</summary>
    public static class Element
    {
        /// <summary>Horizontal: centred (the pages also write it as 1).</summary>
        public const int ALIGN_CENTER = 1;

        /// <summary>Vertical: at the top of the cell (the pages also write it as 4).</summary>
        public const int ALIGN_TOP = 4;

        // Other values the layout understands when a caller passes them as plain numbers.
        internal const int AlignLeft = 0;
        internal const int AlignRight = 2;
        internal const int AlignMiddle = 5;
        internal const int AlignBottom = 6;
    }
}
