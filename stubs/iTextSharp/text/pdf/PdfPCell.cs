// Stand-in for the iTextSharp package (not served here): a table cell holding either a Phrase or elements added with AddElement.
using System.Collections.Generic;
using iTextSharp.text;

namespace iTextSharp.text.pdf
{
    /// <summary>One cell of a <see cref="PdfPTable"/>.</summary>
    public class PdfPCell : Rectangle
    {
        private readonly List<IElement> _elements = new List<IElement>();

        /// <summary>An empty cell; fill it with <see cref="AddElement"/>. Its elements are laid out left-aligned.</summary>
        public PdfPCell()
        {
            Border = Box;
        }

        /// <summary>A cell showing <paramref name="phrase"/>, aligned by <see cref="HorizontalAlignment"/>.</summary>
        public PdfPCell(Phrase phrase)
            : this()
        {
            Phrase = phrase;
        }

        internal PdfPCell(PdfPCell other)
        {
            Border = other.Border;
            BackgroundColor = other.BackgroundColor;
            Colspan = other.Colspan;
            VerticalAlignment = other.VerticalAlignment;
            HorizontalAlignment = other.HorizontalAlignment;
            PaddingLeft = other.PaddingLeft;
            Phrase = other.Phrase;
            _elements.AddRange(other._elements);
        }

        /// <summary>How many columns the cell spans (1 unless set).</summary>
        public int Colspan { get; set; } = 1;

        /// <summary>Vertical alignment: 4 top (default), 5 middle, 6 bottom.</summary>
        public int VerticalAlignment { get; set; } = Element.ALIGN_TOP;

        /// <summary>Horizontal alignment of a Phrase cell: 0 left (default), 1 centre, 2 right.</summary>
        public int HorizontalAlignment { get; set; } = Element.AlignLeft;

        /// <summary>Space between the left edge and the text, in points (2 unless set).</summary>
        public float PaddingLeft { get; set; } = DefaultPadding;

        internal const float DefaultPadding = 2f;

        internal float PaddingRight => DefaultPadding;

        internal float PaddingTop => DefaultPadding;

        internal float PaddingBottom => DefaultPadding;

        internal Phrase? Phrase { get; }

        internal IReadOnlyList<IElement> Elements => _elements;

        /// <summary>Adds <paramref name="element"/> below the cell's earlier elements.</summary>
        public void AddElement(Chunk element)
        {
            if (element is not null)
            {
                _elements.Add(element);
            }
        }
    }
}
