// Stand-in for the iTextSharp package (not served here): CallLogReport.cs only names this type in a using alias; text is drawn in one standard sans font.
namespace iTextSharp.text
{
    /// <summary>The font text is drawn in.</summary>
    public class Font
    {
        internal static readonly Font Default = new Font();

        /// <summary>Size in points.</summary>
        internal float Size { get; } = 10f;
    }
}
