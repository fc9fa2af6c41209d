// Stand-in for the iTextSharp package (not served here): lays out a Document's elements on pages with PDFsharp and saves the PDF.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace iTextSharp.Rendering
{
    /// <summary>
    /// Draws text elements as wrapped lines and tables as grids of cells (equal columns, colspan,
    /// background colour, borders), starting a new page whenever the next line or row does not fit.
    /// </summary>
    internal sealed class PdfRenderer : IDisposable
    {
        private const double BorderWidth = 0.5;
        private const double LeadingFactor = 1.25;

        private readonly Document _document;
        private readonly PdfDocument _pdf = new PdfDocument();
        private readonly Dictionary<float, XFont> _fonts = new Dictionary<float, XFont>();
        private XGraphics? _gfx;
        private double _y;

        private PdfRenderer(Document document)
        {
            _document = document;
        }

        private double PageWidth => _document.PageSize.Width;

        private double PageHeight => _document.PageSize.Height;

        private double Top => _document.MarginTop;

        private double Bottom => PageHeight - _document.MarginBottom;

        private double Left => _document.MarginLeft;

        private double ContentWidth => Math.Max(1, PageWidth - _document.MarginLeft - _document.MarginRight);

        private XGraphics Gfx => _gfx ?? throw new InvalidOperationException("No page has been started.");

        /// <summary>Writes <paramref name="document"/> as PDF to <paramref name="output"/>, leaving the stream open.</summary>
        internal static void Render(Document document, Stream output)
        {
            StandInFontResolver.EnsureInstalled();
            using var renderer = new PdfRenderer(document);
            renderer.Run(output);
        }

        public void Dispose()
        {
            _gfx?.Dispose();
            _gfx = null;
            _pdf.Dispose();
        }

        private void Run(Stream output)
        {
            _pdf.Info.Creator = "iTextSharp stand-in (PDFsharp)";
            NewPage();

            foreach (IElement element in _document.Elements)
            {
                switch (element)
                {
                    case PdfPTable table:
                        DrawTable(table);
                        break;
                    case Phrase phrase:
                        DrawParagraph(phrase.Content, phrase.Font);
                        break;
                    case Chunk chunk:
                        DrawParagraph(chunk.Content, chunk.Font);
                        break;
                }
            }

            _gfx?.Dispose();
            _gfx = null;
            _pdf.Save(output, false);
        }

        private void NewPage()
        {
            _gfx?.Dispose();
            PdfPage page = _pdf.AddPage();
            page.Width = XUnit.FromPoint(PageWidth);
            page.Height = XUnit.FromPoint(PageHeight);
            _gfx = XGraphics.FromPdfPage(page);
            _y = Top;
        }

        private bool AtPageTop => _y <= Top + 0.01;

        /// <summary>
        /// The cache is keyed only on size, so every font is drawn in one regular family, and
        /// DrawLine always uses a black brush; in iTextSharp a Font's family, style and colour are
        /// applied to the text.
        /// </summary>
        private XFont GetFont(Font font)
        {
            if (!_fonts.TryGetValue(font.Size, out XFont? xfont))
            {
                xfont = new XFont(
                    StandInFontResolver.FamilyName,
                    font.Size,
                    XFontStyleEx.Regular,
                    new XPdfFontOptions(PdfFontEncoding.Unicode));
                _fonts[font.Size] = xfont;
            }

            return xfont;
        }

        private double LineHeight(Font font) => font.Size * LeadingFactor;

        private void DrawParagraph(string text, Font font)
        {
            XFont xfont = GetFont(font);
            double lineHeight = LineHeight(font);
            foreach (string line in Wrap(text, xfont, ContentWidth))
            {
                if (_y + lineHeight > Bottom && !AtPageTop)
                {
                    NewPage();
                }

                DrawLine(line, xfont, Left, _y, lineHeight);
                _y += lineHeight;
            }
        }

        private void DrawTable(PdfPTable table)
        {
            int columns = table.NumberOfColumns;
            double width = ContentWidth * Math.Clamp(table.WidthPercentage, 0f, 100f) / 100.0;
            if (width <= 0)
            {
                return;
            }

            double x0 = table.HorizontalAlignment switch
            {
                Element.ALIGN_CENTER => Left + ((ContentWidth - width) / 2),
                Element.AlignRight => Left + ContentWidth - width,
                _ => Left,
            };
            double columnWidth = width / columns;

            _y += table.SpacingBefore;
            if (_y > Bottom)
            {
                NewPage();
            }

            foreach (List<PlacedCell> row in BuildRows(table))
            {
                foreach (PlacedCell placed in row)
                {
                    placed.Lines = CellLines(placed.Cell, placed.Span * columnWidth, out XFont font, out double lineHeight);
                    placed.Font = font;
                    placed.LineHeight = lineHeight;
                }

                double rowHeight = 0;
                foreach (PlacedCell placed in row)
                {
                    double needed = placed.Cell.PaddingTop + placed.Cell.PaddingBottom + (placed.Lines.Count * placed.LineHeight);
                    rowHeight = Math.Max(rowHeight, needed);
                }

                // A row that does not fit goes to a new page, but a row taller than a whole page
                // is drawn past the bottom margin in this stub; iTextSharp by default splits such
                // a row across pages.
                if (_y + rowHeight > Bottom && !AtPageTop)
                {
                    NewPage();
                }

                // Fill and text first, borders last, so no neighbour's background covers a border line.
                foreach (PlacedCell placed in row)
                {
                    DrawCell(placed, CellBox(placed, x0, columnWidth, rowHeight));
                }

                foreach (PlacedCell placed in row)
                {
                    DrawBorders(placed.Cell.Border, CellBox(placed, x0, columnWidth, rowHeight));
                }

                _y += rowHeight;
            }

            _y += table.SpacingAfter;
        }

        private XRect CellBox(PlacedCell placed, double x0, double columnWidth, double rowHeight)
            => new XRect(x0 + (placed.Column * columnWidth), _y, placed.Span * columnWidth, rowHeight);

        /// <summary>Places the cells in rows, left to right; a cell that does not fit the rest of a row starts the next one.</summary>
        private static List<List<PlacedCell>> BuildRows(PdfPTable table)
        {
            int columns = table.NumberOfColumns;
            var rows = new List<List<PlacedCell>>();
            var current = new List<PlacedCell>();
            int column = 0;

            foreach (PdfPCell cell in table.Cells)
            {
                int span = Math.Clamp(cell.Colspan, 1, columns);
                if (column + span > columns)
                {
                    rows.Add(current);
                    current = new List<PlacedCell>();
                    column = 0;
                }

                current.Add(new PlacedCell(cell, column, span));
                column += span;
                if (column == columns)
                {
                    rows.Add(current);
                    current = new List<PlacedCell>();
                    column = 0;
                }
            }

            // A last row left incomplete is still drawn, with its missing cells left blank.
            if (current.Count > 0)
            {
                // iTextSharp leaves out an incomplete last row unless CompleteRow is called on the
                // table; this stub draws it anyway.
                rows.Add(current);
            }

            return rows;
        }

        private List<string> CellLines(PdfPCell cell, double cellWidth, out XFont font, out double lineHeight)
        {
            double textWidth = Math.Max(1, cellWidth - cell.PaddingLeft - cell.PaddingRight);
            var lines = new List<string>();
            Font usedFont = Font.Default;

            if (cell.Phrase is not null)
            {
                usedFont = cell.Phrase.Font;
                lines.AddRange(Wrap(cell.Phrase.Content, GetFont(usedFont), textWidth));
            }

            foreach (IElement element in cell.Elements)
            {
                if (element is Chunk chunk)
                {
                    usedFont = chunk.Font;
                    lines.AddRange(Wrap(chunk.Content, GetFont(usedFont), textWidth));
                }
            }

            font = GetFont(usedFont);
            lineHeight = LineHeight(usedFont);
            return lines;
        }

        private void DrawCell(PlacedCell placed, XRect box)
        {
            PdfPCell cell = placed.Cell;
            XGraphics gfx = Gfx;

            if (cell.BackgroundColor is BaseColor color)
            {
                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(255, color.R, color.G, color.B)), box);
            }

            double textHeight = placed.Lines.Count * placed.LineHeight;
            double innerTop = box.Top + cell.PaddingTop;
            double innerHeight = box.Height - cell.PaddingTop - cell.PaddingBottom;
            double y = cell.VerticalAlignment switch
            {
                Element.AlignMiddle => innerTop + ((innerHeight - textHeight) / 2),
                Element.AlignBottom => innerTop + innerHeight - textHeight,
                _ => innerTop,
            };

            double innerLeft = box.Left + cell.PaddingLeft;
            double innerWidth = Math.Max(0, box.Width - cell.PaddingLeft - cell.PaddingRight);

            // Elements added with AddElement keep their own (left) alignment; a Phrase cell follows HorizontalAlignment.
            int alignment = cell.Phrase is not null ? cell.HorizontalAlignment : Element.AlignLeft;

            foreach (string line in placed.Lines)
            {
                double x = innerLeft;
                if (alignment == Element.ALIGN_CENTER || alignment == Element.AlignRight)
                {
                    double lineWidth = gfx.MeasureString(line, placed.Font).Width;
                    double free = Math.Max(0, innerWidth - lineWidth);
                    x += alignment == Element.ALIGN_CENTER ? free / 2 : free;
                }

                DrawLine(line, placed.Font, x, y, placed.LineHeight);
                y += placed.LineHeight;
            }
        }

        private void DrawBorders(int border, XRect box)
        {
            if (border <= 0)
            {
                return;
            }

            var pen = new XPen(XColors.Black, BorderWidth);
            XGraphics gfx = Gfx;
            if ((border & Rectangle.TopBorder) != 0)
            {
                gfx.DrawLine(pen, box.Left, box.Top, box.Right, box.Top);
            }

            if ((border & Rectangle.BottomBorder) != 0)
            {
                gfx.DrawLine(pen, box.Left, box.Bottom, box.Right, box.Bottom);
            }

            if ((border & Rectangle.LeftBorder) != 0)
            {
                gfx.DrawLine(pen, box.Left, box.Top, box.Left, box.Bottom);
            }

            if ((border & Rectangle.RightBorder) != 0)
            {
                gfx.DrawLine(pen, box.Right, box.Top, box.Right, box.Bottom);
            }
        }

        private void DrawLine(string line, XFont font, double x, double top, double lineHeight)
        {
            if (line.Length == 0)
            {
                return;
            }

            // Centre the font's own line height inside the leading.
            double fontHeight = font.GetHeight();
            double offset = Math.Max(0, (lineHeight - fontHeight) / 2);
            Gfx.DrawString(line, font, XBrushes.Black, new XRect(x, top + offset, PageWidth, fontHeight), XStringFormats.TopLeft);
        }

        /// <summary>
        /// Breaks <paramref name="text"/> into lines no wider than <paramref name="width"/>: at line breaks,
        /// then between words (runs of spaces inside a line are kept), a word too long for a line is split by characters.
        /// </summary>
        private List<string> Wrap(string text, XFont font, double width)
        {
            var lines = new List<string>();
            string normalized = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Replace('\t', ' ');
            foreach (string paragraph in normalized.Split('\n'))
            {
                WrapParagraph(paragraph, font, width, lines);
            }

            return lines;
        }

        private void WrapParagraph(string paragraph, XFont font, double width, List<string> lines)
        {
            if (paragraph.Length == 0)
            {
                lines.Add(string.Empty);
                return;
            }

            var line = new StringBuilder();
            foreach (string token in Tokens(paragraph))
            {
                bool isSpace = token[0] == ' ';
                if (line.Length == 0 && isSpace)
                {
                    continue;
                }

                if (Measure(line + token, font) <= width)
                {
                    line.Append(token);
                    continue;
                }

                if (isSpace)
                {
                    lines.Add(line.ToString());
                    line.Clear();
                    continue;
                }

                if (line.Length > 0)
                {
                    lines.Add(line.ToString().TrimEnd());
                    line.Clear();
                }

                // The word alone: split it wherever it overflows.
                foreach (char c in token)
                {
                    if (line.Length > 0 && Measure(line.ToString() + c, font) > width)
                    {
                        lines.Add(line.ToString());
                        line.Clear();
                    }

                    line.Append(c);
                }
            }

            lines.Add(line.ToString().TrimEnd());
        }

        private static IEnumerable<string> Tokens(string text)
        {
            int start = 0;
            for (int i = 1; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == ' ') != (text[start] == ' '))
                {
                    yield return text.Substring(start, i - start);
                    start = i;
                }
            }
        }

        private double Measure(string text, XFont font) => Gfx.MeasureString(text, font).Width;

        private double Measure(StringBuilder text, XFont font) => Measure(text.ToString(), font);

        private sealed class PlacedCell
        {
            internal PlacedCell(PdfPCell cell, int column, int span)
            {
                Cell = cell;
                Column = column;
                Span = span;
            }

            internal PdfPCell Cell { get; }

            internal int Column { get; }

            internal int Span { get; }

            internal List<string> Lines { get; set; } = new List<string>();

            internal XFont Font { get; set; } = null!;

            internal double LineHeight { get; set; }
        }
    }
}
