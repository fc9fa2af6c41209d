// Stand-in for the iTextSharp package (not served here): collects the elements; Close() lays them out with PDFsharp and writes the PDF to the PdfWriter's stream.
using System;
using System.Collections.Generic;
using iTextSharp.text.pdf;

namespace iTextSharp.text
{
    /// <summary>A PDF document being built: Open, Add elements, Close.</summary>
    public class Document
    {
        private readonly List<IElement> _elements = new List<IElement>();
        private bool _open;
        private bool _closed;

        public Document(Rectangle pageSize, float marginLeft, float marginRight, float marginTop, float marginBottom)
        {
            PageSize = pageSize ?? throw new ArgumentNullException(nameof(pageSize));
            MarginLeft = marginLeft;
            MarginRight = marginRight;
            MarginTop = marginTop;
            MarginBottom = marginBottom;
        }

        internal Rectangle PageSize { get; }

        internal float MarginLeft { get; }

        internal float MarginRight { get; }

        internal float MarginTop { get; }

        internal float MarginBottom { get; }

        internal IReadOnlyList<IElement> Elements => _elements;

        internal PdfWriter? Writer { get; set; }

        /// <summary>Starts the document; elements can be added from now on.</summary>
        public void Open()
        {
            if (_closed)
            {
                throw new InvalidOperationException("The document has been closed and cannot be opened again.");
            }

            _open = true;
        }

        /// <summary>Adds an element after those already added.</summary>
        public bool Add(IElement element)
        {
            if (element is null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            if (!_open)
            {
                throw new InvalidOperationException("The document is not open: call Open() before Add().");
            }

            _elements.Add(element);
            return true;
        }

        /// <summary>Ends the document: lays out every element and writes the PDF to the writer's stream.</summary>
        public void Close()
        {
            if (!_open || _closed)
            {
                return;
            }

            _open = false;
            _closed = true;

            if (Writer is null)
            {
                return;
            }

            iTextSharp.Rendering.PdfRenderer.Render(this, Writer.Stream);

            if (Writer.CloseStream)
            {
                Writer.Stream.Dispose();
            }
            else
            {
                Writer.Stream.Flush();
            }
        }
    }
}
