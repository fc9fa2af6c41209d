// Stand-in for the iTextSharp package (not served here): ties a Document to the stream its PDF is written to on Document.Close().
using System;
using System.IO;
using iTextSharp.text;

namespace iTextSharp.text.pdf
{
    /// <summary>Writes a <see cref="Document"/> as PDF to a stream.</summary>
    public class PdfWriter
    {
        private PdfWriter(Stream stream)
        {
            Stream = stream;
        }

        internal Stream Stream { get; }

        /// <summary>Whether Document.Close() also closes the stream (true unless set otherwise).</summary>
        public bool CloseStream { get; set; } = true;

        /// <summary>Makes <paramref name="document"/> write itself to <paramref name="os"/> when it is closed.</summary>
        public static PdfWriter GetInstance(Document document, Stream os)
        {
            if (document is null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            if (os is null)
            {
                throw new ArgumentNullException(nameof(os));
            }

            if (!os.CanWrite)
            {
                throw new ArgumentException("The stream cannot be written to.", nameof(os));
            }

            var writer = new PdfWriter(os);
            document.Writer = writer;
            return writer;
        }
    }
}
