// Stand-in for DevExpress.Blazor (not served here): the small drawing, printing and spreadsheet-export types
// (DevExpress.Drawing, DevExpress.XtraPrinting, DevExpress.Export) that the grid export callbacks set.
// They are plain value holders read by this stand-in's own CSV/XLSX/PDF writers.
using System.Drawing;

namespace DevExpress.Drawing
{
    [Flags]
    public enum DXFontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

    /// <summary>A font description: family name, size in points and style.</summary>
    public class DXFont
    {
        public DXFont(string name, float size) : this(name, size, DXFontStyle.Regular) { }

        public DXFont(string name, float size, DXFontStyle style)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        public string Name { get; }
        public float Size { get; }
        public DXFontStyle Style { get; }
        public bool Bold => (Style & DXFontStyle.Bold) != 0;
        public bool Italic => (Style & DXFontStyle.Italic) != 0;
    }

    /// <summary>Page margins in hundredths of an inch, as System.Drawing.Printing.Margins uses.</summary>
    public class DXMargins
    {
        public DXMargins() { }

        public DXMargins(float left, float right, float top, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }

        // Margins only holds four integers; it needs no GDI+ and works on every platform.
#pragma warning disable CA1416
        public static implicit operator DXMargins(System.Drawing.Printing.Margins margins) =>
            margins == null ? null : new DXMargins(margins.Left, margins.Right, margins.Top, margins.Bottom);
#pragma warning restore CA1416
    }
}

namespace DevExpress.XtraPrinting
{
    public enum TextAlignment
    {
        TopLeft, TopCenter, TopRight, TopJustify,
        MiddleLeft, MiddleCenter, MiddleRight, MiddleJustify,
        BottomLeft, BottomCenter, BottomRight, BottomJustify
    }

    public enum BorderDashStyle { Solid, Dash, Dot, DashDot, DashDotDot, Double }

    /// <summary>Cell padding; the last argument is the resolution the other four are given in.</summary>
    public struct PaddingInfo
    {
        public PaddingInfo(float left, float right, float top, float bottom, float dpi)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            Dpi = dpi;
        }

        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
        public float Dpi { get; set; }
    }
}

namespace DevExpress.Export
{
    public enum SheetAreaType { Header, DataArea, GroupHeader, GroupFooter, TotalFooter }

    /// <summary>Font settings for an exported spreadsheet cell. Unset members keep the default.</summary>
    public class XlCellFont
    {
        public string Name { get; set; }
        public double Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool StrikeThrough { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>Formatting for an exported spreadsheet cell.</summary>
    public class XlFormattingObject
    {
        public XlCellFont Font { get; set; }
        public Color BackColor { get; set; }
        public string NetFormatString { get; set; }
    }
}

namespace DevExpress.Blazor.Grid.Internal
{
    /// <summary>Only keeps this namespace in the assembly (the project imports it); nothing uses it.</summary>
    internal static class NamespaceMarker
    {
    }
}
