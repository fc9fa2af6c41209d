// Stand-in for the iTextSharp package (not served here): a grid of cells filled left to right, row by row.
using System;
using System.Collections.Generic;
using iTextSharp.text;

namespace iTextSharp.text.pdf
{
    /// <summary>A table with a fixed number of equally wide columns.</summary>
    public class PdfPTable : IElement
    {
        private readonly List<PdfPCell> _cells = new List<PdfPCell>();

        public PdfPTable(int numColumns)
        {
            if (numColumns < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(numColumns), "A table needs at least one column.");
            }

            NumberOfColumns = numColumns;
        }

        internal int NumberOfColumns { get; }

        internal IReadOnlyList<PdfPCell> Cells => _cells;

        /// <summary>Width as a percentage of the space between the page margins (80 unless set).</summary>
        public float WidthPercentage { get; set; } = 80f;

        /// <summary>Where a table narrower than the margins sits: 0 left, 1 centre (default), 2 right.</summary>
        public int HorizontalAlignment { get; set; } = Element.ALIGN_CENTER;

        /// <summary>Space above the table, in points.</summary>
        public float SpacingBefore { get; set; }

        /// <summary>Space below the table, in points.</summary>
        public float SpacingAfter { get; set; }

        /// <summary>Adds a copy of <paramref name="cell"/> in the next free position.</summary>
        public void AddCell(PdfPCell cell)
        {
            if (cell is null)
            {
                throw new ArgumentNullException(nameof(cell));
            }

            _cells.Add(new PdfPCell(cell));
        }

        /// <summary>Adds a bordered cell showing <paramref name="text"/> (null shows as empty).</summary>
        public void AddCell(string? text)
        {
            // iTextSharp builds a cell added as text from the table's DefaultCell settings; this
            // stub has no DefaultCell, so nothing is copied.
            _cells.Add(new PdfPCell(new Phrase(text ?? string.Empty)));
        }
    }
}
