// Stand-in for the iTextSharp package (not served here): a page size, and the base of a table cell (border and background).
namespace iTextSharp.text
{
    /// <summary>An area in points (1/72 inch), lower-left to upper-right.</summary>
    public class Rectangle
    {
        // Border bits: which sides of a cell get a line.
        internal const int TopBorder = 1;
        internal const int BottomBorder = 2;
        internal const int LeftBorder = 4;
        internal const int RightBorder = 8;
        internal const int Box = TopBorder | BottomBorder | LeftBorder | RightBorder;

        internal Rectangle()
        {
        }

        internal Rectangle(float width, float height)
        {
            Width = width;
            Height = height;
        }

        internal float Width { get; }

        internal float Height { get; }

        /// <summary>Which sides get a line: 0 for none; bits 1 top, 2 bottom, 4 left, 8 right.</summary>
        public int Border { get; set; }

        /// <summary>Fill colour; null for none.</summary>
        public BaseColor? BackgroundColor { get; set; }
    }
}
