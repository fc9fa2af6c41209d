// Stand-in for the iTextSharp package (not served here): a run of text, added to a cell with PdfPCell.AddElement.
namespace iTextSharp.text
{
    /// <summary>A piece of text in one font.</summary>
    public class Chunk : IElement
    {
        public Chunk(string? content)
        {
            Content = content ?? string.Empty;
        }

        internal string Content { get; }

        internal Font Font { get; } = Font.Default;
    }
}
