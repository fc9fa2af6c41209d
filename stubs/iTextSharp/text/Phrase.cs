// Stand-in for the iTextSharp package (not served here): the text of a table cell, given to new PdfPCell(Phrase).
namespace iTextSharp.text
{
    /// <summary>A piece of text that may wrap over several lines.</summary>
    public class Phrase : IElement
    {
        public Phrase(string? content)
        {
            Content = content ?? string.Empty;
        }

        internal string Content { get; }

        internal Font Font { get; } = Font.Default;
    }
}
