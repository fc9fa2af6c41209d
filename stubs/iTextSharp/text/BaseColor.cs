// Stand-in for the iTextSharp package (not served here): the colour the report pages give their header cells.
namespace iTextSharp.text
{
    /// <summary>An RGB colour.</summary>
    public class BaseColor
    {
        /// <summary>Light grey (192, 192, 192).</summary>
        public static readonly BaseColor LIGHT_GRAY = new BaseColor(192, 192, 192);

        internal BaseColor(int red, int green, int blue)
        {
            R = red;
            G = green;
            B = blue;
        }

        internal int R { get; }

        internal int G { get; }

        internal int B { get; }
    }
}
