// Stand-in for DevExpress.Blazor (not served here): the grid exports. CSV is written by hand, XLSX/XLS through
// ClosedXML (XLS is the same workbook under the .xls name) and PDF through PDFsharp; the file is handed to the
// browser by devexpress-stub.js (window.dxStubDownload).
using System.Drawing;
using System.Globalization;
using System.Text;
using ClosedXML.Excel;
using DevExpress.Drawing;
using DevExpress.Export;
using DevExpress.XtraPrinting;
using Microsoft.JSInterop;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.Blazor
{
    public partial class DxGrid
    {
        public async Task ExportToCsvAsync(string fileName, GridCsvExportOptions options)
        {
            var (columns, rows) = ExportData(options);
            var bytes = GridExporter.Csv(columns, rows, options ?? new GridCsvExportOptions());
            await DownloadAsync(WithExtension(fileName, ".csv"), bytes);
        }

        public async Task ExportToXlsxAsync(string fileName, GridXlExportOptions options)
        {
            var (columns, rows) = ExportData(options);
            var bytes = GridExporter.Xlsx(columns, rows, options ?? new GridXlExportOptions(), fileName);
            await DownloadAsync(WithExtension(fileName, ".xlsx"), bytes);
        }

        /// <summary>Writes the same workbook as ExportToXlsxAsync under the .xls name (spreadsheet programs open it by content).</summary>
        public async Task ExportToXlsAsync(string fileName, GridXlExportOptions options)
        {
            var (columns, rows) = ExportData(options);
            // Unlike DevExpress, whose XLS export writes the older binary XLS format, this stub
            // writes the same XLSX workbook bytes as ExportToXlsxAsync, and only the .xls file
            // name differs.
            var bytes = GridExporter.Xlsx(columns, rows, options ?? new GridXlExportOptions(), fileName);
            await DownloadAsync(WithExtension(fileName, ".xls"), bytes);
        }

        public async Task ExportToPdfAsync(string fileName, GridPdfExportOptions options)
        {
            var (columns, rows) = ExportData(options);
            var bytes = GridExporter.Pdf(columns, rows, options ?? new GridPdfExportOptions());
            await DownloadAsync(WithExtension(fileName, ".pdf"), bytes);
        }

        private (List<DxGridDataColumn> Columns, List<object> Rows) ExportData(GridExportOptions options)
        {
            _rows = ComputeRows();
            var columns = VisibleColumns().OfType<DxGridDataColumn>().Where(c => c.ExportEnabled).ToList();
            var rows = options?.ExportSelectedRowsOnly == true ? _rows.Where(_selected.Contains).ToList() : _rows.ToList();
            return (columns, rows);
        }

        private static string WithExtension(string fileName, string extension)
        {
            if (string.IsNullOrWhiteSpace(fileName)) fileName = "Export";
            return fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? fileName : fileName + extension;
        }

        private async Task DownloadAsync(string fileName, byte[] bytes)
        {
            var base64 = Convert.ToBase64String(bytes);
            try
            {
                await JS.InvokeVoidAsync("dxStubDownload", fileName, base64);
            }
            catch (JSException)
            {
                // The page did not load the script through DxResourceManager.RegisterScripts(): load it now and retry.
                await using var module = await JS.InvokeAsync<IJSObjectReference>("import", "./" + DxResourceManager.ScriptPath);
                await JS.InvokeVoidAsync("dxStubDownload", fileName, base64);
            }
        }
    }

    internal static class GridExporter
    {
        public static byte[] Csv(List<DxGridDataColumn> columns, List<object> rows, GridCsvExportOptions options)
        {
            var separator = string.IsNullOrEmpty(options.Separator) ? "," : options.Separator;
            string Escape(string text)
            {
                text ??= string.Empty;
                bool quote = text.Contains(separator) || text.Contains('"') || text.Contains('\n') || text.Contains('\r');
                return quote ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
            }
            var sb = new StringBuilder();
            if (options.ExportHeader) sb.Append(string.Join(separator, columns.Select(c => Escape(c.HeaderText)))).Append("\r\n");
            foreach (var row in rows)
            {
                sb.Append(string.Join(separator, columns.Select(c => Escape(DxGrid.CellText(c, row))))).Append("\r\n");
            }
            return new UTF8Encoding(true).GetPreamble().Concat(Encoding.UTF8.GetBytes(sb.ToString())).ToArray();
        }

        public static byte[] Xlsx(List<DxGridDataColumn> columns, List<object> rows, GridXlExportOptions options, string fileName)
        {
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add(SheetName(options.SheetName ?? Path.GetFileNameWithoutExtension(fileName ?? string.Empty)));
            var widths = new double[columns.Count];
            for (int c = 0; c < columns.Count; c++)
            {
                var column = columns[c];
                var args = new GridExportCustomizeCellEventArgs
                {
                    AreaType = SheetAreaType.Header,
                    ColumnFieldName = column.FieldName,
                    RowIndex = -1,
                    Value = column.HeaderText
                };
                options.CustomizeCell?.Invoke(args);
                var cell = sheet.Cell(1, c + 1);
                SetCellValue(cell, args.Value);
                cell.Style.Font.Bold = true;
                cell.Style.Fill.BackgroundColor = XLColor.FromColor(Color.Gainsboro);
                if (args.Handled) ApplyFormatting(cell, args.Formatting);
                widths[c] = Math.Max(widths[c], column.HeaderText.Length);
            }
            for (int r = 0; r < rows.Count; r++)
            {
                for (int c = 0; c < columns.Count; c++)
                {
                    var column = columns[c];
                    var args = new GridExportCustomizeCellEventArgs
                    {
                        AreaType = SheetAreaType.DataArea,
                        ColumnFieldName = column.FieldName,
                        RowIndex = r,
                        DataItem = rows[r],
                        Value = DxGrid.CellValue(column, rows[r])
                    };
                    options.CustomizeCell?.Invoke(args);
                    var cell = sheet.Cell(r + 2, c + 1);
                    SetCellValue(cell, args.Value);
                    if (args.Handled) ApplyFormatting(cell, args.Formatting);
                    widths[c] = Math.Max(widths[c], DxGrid.CellText(column, rows[r]).Length);
                }
            }
            for (int c = 0; c < columns.Count; c++)
            {
                sheet.Column(c + 1).Width = columns[c].ExportWidth > 0 ? columns[c].ExportWidth / 7.0 : Math.Clamp(widths[c] + 2, 8, 60);
            }
            if (columns.Count > 0) sheet.SheetView.FreezeRows(1);
            using var stream = new MemoryStream();
            workbook.SaveAs(stream);
            return stream.ToArray();
        }

        private static string SheetName(string name)
        {
            var cleaned = new string((name ?? string.Empty).Where(ch => "[]:*?/\\".IndexOf(ch) < 0).ToArray()).Trim('\'').Trim();
            if (cleaned.Length == 0) cleaned = "Sheet1";
            return cleaned.Length > 31 ? cleaned[..31] : cleaned;
        }

        private static void SetCellValue(IXLCell cell, object value)
        {
            switch (value)
            {
                case null:
                    cell.Value = Blank.Value;
                    break;
                case string s:
                    cell.Value = s;
                    break;
                case bool b:
                    cell.Value = b;
                    break;
                case DateTime dt:
                    cell.Value = dt;
                    cell.Style.DateFormat.Format = dt.TimeOfDay == TimeSpan.Zero ? "yyyy-mm-dd" : "yyyy-mm-dd hh:mm:ss";
                    break;
                case DateTimeOffset dto:
                    cell.Value = dto.DateTime;
                    cell.Style.DateFormat.Format = "yyyy-mm-dd hh:mm:ss";
                    break;
                case DateOnly d:
                    cell.Value = d.ToDateTime(TimeOnly.MinValue);
                    cell.Style.DateFormat.Format = "yyyy-mm-dd";
                    break;
                case TimeSpan ts:
                    cell.Value = ts;
                    break;
                case Enum e:
                    cell.Value = e.ToString();
                    break;
                case byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal:
                    cell.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;
                default:
                    cell.Value = Convert.ToString(value, CultureInfo.CurrentCulture);
                    break;
            }
        }

        private static void ApplyFormatting(IXLCell cell, XlFormattingObject formatting)
        {
            if (formatting == null) return;
            var font = formatting.Font;
            if (font != null)
            {
                cell.Style.Font.Bold = font.Bold;
                cell.Style.Font.Italic = font.Italic;
                if (font.Underline) cell.Style.Font.Underline = XLFontUnderlineValues.Single;
                cell.Style.Font.Strikethrough = font.StrikeThrough;
                if (font.Size > 0) cell.Style.Font.FontSize = font.Size;
                if (!string.IsNullOrEmpty(font.Name)) cell.Style.Font.FontName = font.Name;
                if (!font.Color.IsEmpty) cell.Style.Font.FontColor = XLColor.FromColor(font.Color);
            }
            if (!formatting.BackColor.IsEmpty) cell.Style.Fill.BackgroundColor = XLColor.FromColor(formatting.BackColor);
            if (!string.IsNullOrEmpty(formatting.NetFormatString)) cell.Style.NumberFormat.Format = formatting.NetFormatString;
        }

        #region PDF

        private sealed class PdfCell
        {
            public string Text;
            public GridDocumentExportElementStyle Style;
        }

        public static byte[] Pdf(List<DxGridDataColumn> columns, List<object> rows, GridPdfExportOptions options)
        {
            StubFontResolver.EnsureRegistered();

            var defaultStyle = new GridDocumentExportElementStyle { Font = new DXFont("Arial", 9f) };
            var documentArgs = new GridDocumentExportCustomizeDocumentEventArgs
            {
                DefaultElementStyle = defaultStyle,
                Landscape = options.Landscape ?? columns.Count > 6,
                Margins = new DXMargins(50, 50, 50, 50)
            };
            options.CustomizeDocument?.Invoke(documentArgs);
            defaultStyle = documentArgs.DefaultElementStyle ?? defaultStyle;
            defaultStyle.Font ??= new DXFont("Arial", 9f);

            var documentHeader = new GridDocumentExportCustomizeDocumentHeaderFooterEventArgs { ElementStyle = TextStyle(defaultStyle, 12f, DXFontStyle.Bold, TextAlignment.MiddleCenter) };
            options.CustomizeDocumentHeader?.Invoke(documentHeader);
            var documentFooter = new GridDocumentExportCustomizeDocumentHeaderFooterEventArgs { ElementStyle = TextStyle(defaultStyle, null, DXFontStyle.Regular, TextAlignment.MiddleLeft) };
            options.CustomizeDocumentFooter?.Invoke(documentFooter);
            var pageHeader = new GridDocumentExportCustomizePageHeaderFooterEventArgs { ElementStyle = TextStyle(defaultStyle, null, DXFontStyle.Regular, TextAlignment.TopRight) };
            options.CustomizePageHeader?.Invoke(pageHeader);
            var pageFooter = new GridDocumentExportCustomizePageHeaderFooterEventArgs { ElementStyle = TextStyle(defaultStyle, null, DXFontStyle.Regular, TextAlignment.BottomRight) };
            options.CustomizePageFooter?.Invoke(pageFooter);

            // Cells: the default look first, then the page's CustomizeCell (its style is used when it sets Handled).
            var header = columns.Select(c =>
            {
                var style = defaultStyle.Clone();
                style.Font = new DXFont(style.Font.Name, style.Font.Size, style.Font.Style | DXFontStyle.Bold);
                style.BackColor = Color.Gainsboro;
                style.TextAlignment = TextAlignment.MiddleCenter;
                return CustomizeCell(options, DocumentExportAreaType.ColumnHeader, c, -1, null, c.HeaderText, c.HeaderText, style);
            }).ToList();
            var body = rows.Select((row, r) => columns.Select(c =>
            {
                var style = defaultStyle.Clone();
                if (c.TextAlignment == GridTextAlignment.Center) style.TextAlignment = TextAlignment.MiddleCenter;
                else if (c.TextAlignment == GridTextAlignment.Right) style.TextAlignment = TextAlignment.MiddleRight;
                return CustomizeCell(options, DocumentExportAreaType.Cell, c, r, row, DxGrid.CellValue(c, row), DxGrid.CellText(c, row), style);
            }).ToList()).ToList();

            // Page geometry (A4, in points; margins are in hundredths of an inch).
            double pageWidth = documentArgs.Landscape ? 842 : 595, pageHeight = documentArgs.Landscape ? 595 : 842;
            var margins = documentArgs.Margins ?? new DXMargins(50, 50, 50, 50);
            double left = margins.Left * 0.72, right = margins.Right * 0.72, top = margins.Top * 0.72, bottom = margins.Bottom * 0.72;
            double usable = Math.Max(50, pageWidth - left - right);
            var weights = columns.Select(c => c.ExportWidth > 0 ? (double)c.ExportWidth : 100d).ToList();
            double weightSum = weights.Sum();
            var widths = weights.Select(w => weightSum > 0 ? usable * w / weightSum : 0).ToList();

            var fonts = new Dictionary<(string, float, DXFontStyle), XFont>();
            XFont Font(DXFont f)
            {
                f ??= defaultStyle.Font;
                var key = (f.Name ?? "Arial", f.Size > 0 ? f.Size : 9f, f.Style);
                if (!fonts.TryGetValue(key, out var font))
                {
                    var style = XFontStyleEx.Regular;
                    if ((f.Style & DXFontStyle.Bold) != 0) style |= XFontStyleEx.Bold;
                    if ((f.Style & DXFontStyle.Italic) != 0) style |= XFontStyleEx.Italic;
                    if ((f.Style & DXFontStyle.Underline) != 0) style |= XFontStyleEx.Underline;
                    if ((f.Style & DXFontStyle.Strikeout) != 0) style |= XFontStyleEx.Strikeout;
                    font = new XFont(key.Item1, key.Item2, style);
                    fonts[key] = font;
                }
                return font;
            }
            double Pt(float value, float dpi) => value * 72.0 / (dpi > 0 ? dpi : 96);
            double RowHeight(IEnumerable<PdfCell> cells) => cells.Select(c => Font(c.Style.Font).GetHeight() + Pt(c.Style.Padding.Top, c.Style.Padding.Dpi) + Pt(c.Style.Padding.Bottom, c.Style.Padding.Dpi) + 2)
                .DefaultIfEmpty(14).Max();
            double TextHeight(GridDocumentExportElementStyle style, string text) => string.IsNullOrEmpty(text) ? 0 : Font(style.Font).GetHeight() + 6;

            double headerHeight = RowHeight(header);
            var rowHeights = body.Select(RowHeight).ToList();
            double documentHeaderHeight = TextHeight(documentHeader.ElementStyle, documentHeader.Text);
            double documentFooterHeight = TextHeight(documentFooter.ElementStyle, documentFooter.Text);
            double pageHeaderHeight = TextHeight(pageHeader.ElementStyle, pageHeader.Text);
            double pageFooterHeight = TextHeight(pageFooter.ElementStyle, pageFooter.Text);

            // Split the rows into pages.
            var pages = new List<(int First, int Count)>();
            int index = 0;
            do
            {
                double available = pageHeight - top - bottom - pageHeaderHeight - pageFooterHeight - headerHeight - (pages.Count == 0 ? documentHeaderHeight : 0);
                int first = index;
                double used = 0;
                while (index < body.Count && (used + rowHeights[index] <= available || index == first))
                {
                    used += rowHeights[index];
                    index++;
                }
                pages.Add((first, index - first));
            } while (index < body.Count);

            using var document = new PdfDocument();
            document.Info.Title = "Grid export";
            for (int p = 0; p < pages.Count; p++)
            {
                var page = document.AddPage();
                page.Width = XUnit.FromPoint(pageWidth);
                page.Height = XUnit.FromPoint(pageHeight);
                using var gfx = XGraphics.FromPdfPage(page);
                double y = top;
                if (pageHeaderHeight > 0)
                {
                    DrawText(gfx, Font(pageHeader.ElementStyle.Font), pageHeader.ElementStyle, PageText(pageHeader.Text, p + 1, pages.Count), new XRect(left, y, usable, pageHeaderHeight));
                    y += pageHeaderHeight;
                }
                if (p == 0 && documentHeaderHeight > 0)
                {
                    DrawText(gfx, Font(documentHeader.ElementStyle.Font), documentHeader.ElementStyle, documentHeader.Text, new XRect(left, y, usable, documentHeaderHeight));
                    y += documentHeaderHeight;
                }
                y = DrawRow(gfx, header, widths, left, y, headerHeight, Font, Pt);
                for (int r = pages[p].First; r < pages[p].First + pages[p].Count; r++)
                {
                    y = DrawRow(gfx, body[r], widths, left, y, rowHeights[r], Font, Pt);
                }
                if (p == pages.Count - 1 && documentFooterHeight > 0 && y + documentFooterHeight <= pageHeight - bottom - pageFooterHeight)
                {
                    DrawText(gfx, Font(documentFooter.ElementStyle.Font), documentFooter.ElementStyle, documentFooter.Text, new XRect(left, y, usable, documentFooterHeight));
                }
                if (pageFooterHeight > 0)
                {
                    DrawText(gfx, Font(pageFooter.ElementStyle.Font), pageFooter.ElementStyle, PageText(pageFooter.Text, p + 1, pages.Count),
                        new XRect(left, pageHeight - bottom - pageFooterHeight, usable, pageFooterHeight));
                }
            }
            using var stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }

        private static GridDocumentExportElementStyle TextStyle(GridDocumentExportElementStyle baseStyle, float? size, DXFontStyle fontStyle, TextAlignment alignment)
        {
            var style = baseStyle.Clone();
            style.Font = new DXFont(baseStyle.Font.Name, size ?? baseStyle.Font.Size, fontStyle);
            style.BackColor = Color.Empty;
            style.TextAlignment = alignment;
            return style;
        }

        private static PdfCell CustomizeCell(GridPdfExportOptions options, DocumentExportAreaType area, DxGridDataColumn column, int rowIndex,
            object dataItem, object value, string text, GridDocumentExportElementStyle style)
        {
            if (options.CustomizeCell == null) return new PdfCell { Text = text, Style = style };
            var args = new GridDocumentExportCustomizeCellEventArgs
            {
                AreaType = area,
                ColumnFieldName = column.FieldName,
                RowIndex = rowIndex,
                DataItem = dataItem,
                Value = value,
                Text = text,
                ElementStyle = style.Clone()
            };
            options.CustomizeCell(args);
            var result = args.Handled ? args.ElementStyle ?? style : style;
            result.Font ??= style.Font;
            return new PdfCell { Text = args.Text ?? text, Style = result };
        }

        private static string PageText(string text, int page, int pageCount)
        {
            if (string.IsNullOrEmpty(text)) return text;
            try
            {
                return string.Format(CultureInfo.CurrentCulture, text, page, pageCount);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        private static double DrawRow(XGraphics gfx, List<PdfCell> cells, List<double> widths, double x, double y, double height,
            Func<DXFont, XFont> font, Func<float, float, double> pt)
        {
            for (int c = 0; c < cells.Count; c++)
            {
                var cell = cells[c];
                var style = cell.Style;
                var rect = new XRect(x, y, widths[c], height);
                if (!style.BackColor.IsEmpty) gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(style.BackColor.ToArgb())), rect);
                if (!style.BorderColor.IsEmpty && style.BorderWidth > 0)
                {
                    var pen = new XPen(XColor.FromArgb(style.BorderColor.ToArgb()), style.BorderWidth)
                    {
                        DashStyle = style.BorderDashStyle switch
                        {
                            BorderDashStyle.Dash => XDashStyle.Dash,
                            BorderDashStyle.Dot => XDashStyle.Dot,
                            BorderDashStyle.DashDot => XDashStyle.DashDot,
                            BorderDashStyle.DashDotDot => XDashStyle.DashDotDot,
                            _ => XDashStyle.Solid
                        }
                    };
                    gfx.DrawRectangle(pen, rect);
                }
                var padding = style.Padding;
                var inner = new XRect(rect.X + pt(padding.Left, padding.Dpi) + 1, rect.Y + pt(padding.Top, padding.Dpi),
                    Math.Max(1, rect.Width - pt(padding.Left, padding.Dpi) - pt(padding.Right, padding.Dpi) - 2),
                    Math.Max(1, rect.Height - pt(padding.Top, padding.Dpi) - pt(padding.Bottom, padding.Dpi)));
                DrawText(gfx, font(style.Font), style, cell.Text, inner);
                x += widths[c];
            }
            return y + height;
        }

        private static void DrawText(XGraphics gfx, XFont font, GridDocumentExportElementStyle style, string text, XRect rect)
        {
            if (string.IsNullOrEmpty(text)) return;
            text = text.Replace("\r", " ").Replace("\n", " ");
            if (gfx.MeasureString(text, font).Width > rect.Width)
            {
                // Cut the text to the cell width.
                int low = 0, high = text.Length;
                while (low < high)
                {
                    int mid = (low + high + 1) / 2;
                    if (gfx.MeasureString(text[..mid] + "\u2026", font).Width <= rect.Width) low = mid;
                    else high = mid - 1;
                }
                text = low > 0 ? text[..low] + "\u2026" : string.Empty;
                if (text.Length == 0) return;
            }
            var name = style.TextAlignment.ToString();
            var format = new XStringFormat
            {
                Alignment = name.EndsWith("Center") ? XStringAlignment.Center : name.EndsWith("Right") ? XStringAlignment.Far : XStringAlignment.Near,
                LineAlignment = name.StartsWith("Top") ? XLineAlignment.Near : name.StartsWith("Bottom") ? XLineAlignment.Far : XLineAlignment.Center
            };
            var color = style.ForeColor.IsEmpty ? Color.Black : style.ForeColor;
            gfx.DrawString(text, font, new XSolidBrush(XColor.FromArgb(color.ToArgb())), rect, format);
        }

        #endregion
    }

    /// <summary>
    /// Finds a sans-serif TrueType font on the machine for PDFsharp (which has no fonts of its own off Windows):
    /// Arial where present, else Liberation Sans, DejaVu Sans, FreeSans or Noto Sans. Every family maps to that face.
    /// </summary>
    internal sealed class StubFontResolver : IFontResolver
    {
        private static readonly object Lock = new();
        private static bool _registered;
        private static readonly Dictionary<string, byte[]> Cache = new();

        private static readonly Dictionary<string, string[]> Candidates = new()
        {
            ["regular"] = new[] { "arial.ttf", "liberationsans-regular.ttf", "dejavusans.ttf", "freesans.ttf", "notosans-regular.ttf", "segoeui.ttf" },
            ["bold"] = new[] { "arialbd.ttf", "liberationsans-bold.ttf", "dejavusans-bold.ttf", "freesansbold.ttf", "notosans-bold.ttf", "segoeuib.ttf" },
            ["italic"] = new[] { "ariali.ttf", "liberationsans-italic.ttf", "dejavusans-oblique.ttf", "freesansoblique.ttf", "notosans-italic.ttf", "segoeuii.ttf" },
            ["bolditalic"] = new[] { "arialbi.ttf", "liberationsans-bolditalic.ttf", "dejavusans-boldoblique.ttf", "freesansboldoblique.ttf", "notosans-bolditalic.ttf", "segoeuiz.ttf" }
        };

        private static Dictionary<string, string> _files;

        public static void EnsureRegistered()
        {
            lock (Lock)
            {
                if (_registered) return;
                _registered = true;
                if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new StubFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var face = bold && italic ? "bolditalic" : bold ? "bold" : italic ? "italic" : "regular";
            // Fall back to a plainer face of the same font when a style is missing (PDFsharp then simulates it).
            foreach (var candidate in new[] { face, bold ? "bold" : "regular", "regular" }.Distinct())
            {
                if (FindFile(candidate) != null)
                {
                    return new FontResolverInfo("stub-" + candidate, bold && !candidate.Contains("bold"), italic && !candidate.Contains("italic"));
                }
            }
            throw new InvalidOperationException("PDF export: no TrueType sans-serif font (Arial, Liberation Sans, DejaVu Sans, FreeSans or Noto Sans) was found on this machine.");
        }

        public byte[] GetFont(string faceName)
        {
            lock (Lock)
            {
                if (!Cache.TryGetValue(faceName, out var bytes))
                {
                    var path = FindFile(faceName.Replace("stub-", string.Empty));
                    bytes = path == null ? null : File.ReadAllBytes(path);
                    Cache[faceName] = bytes;
                }
                return bytes;
            }
        }

        private static string FindFile(string face)
        {
            lock (Lock)
            {
                _files ??= IndexFonts();
                return Candidates.TryGetValue(face, out var names) ? names.Select(n => _files.GetValueOrDefault(n)).FirstOrDefault(p => p != null) : null;
            }
        }

        private static Dictionary<string, string> IndexFonts()
        {
            var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var dirs = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                Path.Combine(Environment.GetEnvironmentVariable("WINDIR") ?? @"C:\Windows", "Fonts"),
                "/usr/share/fonts", "/usr/local/share/fonts", "/Library/Fonts", "/System/Library/Fonts",
                string.IsNullOrEmpty(home) ? null : Path.Combine(home, ".fonts"),
                string.IsNullOrEmpty(home) ? null : Path.Combine(home, ".local", "share", "fonts")
            };
            foreach (var dir in dirs.Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d)))
            {
                try
                {
                    foreach (var file in Directory.EnumerateFiles(dir, "*.ttf", SearchOption.AllDirectories))
                    {
                        files.TryAdd(Path.GetFileName(file), file);
                    }
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                }
            }
            return files;
        }
    }
}
