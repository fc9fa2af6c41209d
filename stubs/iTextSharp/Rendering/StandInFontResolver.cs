// Stand-in for the iTextSharp package (not served here): PDFsharp's core build finds no fonts by itself on Linux, so this finds a sans-serif TrueType file on the machine and hands it to PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace iTextSharp.Rendering
{
    /// <summary>
    /// Serves one sans-serif TrueType font found on the machine under the family name <see cref="FamilyName"/>.
    /// It is installed as PDFsharp's fallback font resolver only, so a resolver the application sets itself is left alone.
    /// On Debian the package fonts-dejavu-core (or fonts-liberation) provides a suitable file.
    /// </summary>
    internal sealed class StandInFontResolver : IFontResolver
    {
        internal const string FamilyName = "iTextSharp StandIn Sans";
        private const string RegularFace = "iTextSharpStandInSans-Regular";
        private const string BoldFace = "iTextSharpStandInSans-Bold";

        // Preferred files, best first: Helvetica-like metrics, then common free sans families.
        private static readonly string[] RegularCandidates =
        {
            "LiberationSans-Regular.ttf", "arial.ttf", "Arial.ttf", "DejaVuSans.ttf", "FreeSans.ttf", "NotoSans-Regular.ttf",
        };

        private static readonly string[] BoldCandidates =
        {
            "LiberationSans-Bold.ttf", "arialbd.ttf", "Arial Bold.ttf", "DejaVuSans-Bold.ttf", "FreeSansBold.ttf", "NotoSans-Bold.ttf",
        };

        private static readonly object Gate = new object();
        private static bool _installed;

        private readonly string _regularPath;
        private readonly string? _boldPath;
        private readonly Dictionary<string, byte[]> _cache = new Dictionary<string, byte[]>();

        private StandInFontResolver(string regularPath, string? boldPath)
        {
            _regularPath = regularPath;
            _boldPath = boldPath;
        }

        /// <summary>Makes sure PDFsharp can resolve <see cref="FamilyName"/>; throws when no font file can be found.</summary>
        internal static void EnsureInstalled()
        {
            lock (Gate)
            {
                if (_installed)
                {
                    return;
                }

                if (GlobalFontSettings.FallbackFontResolver is StandInFontResolver)
                {
                    _installed = true;
                    return;
                }

                List<string> files = FindFontFiles();
                string? regular = Pick(files, RegularCandidates) ?? files.FirstOrDefault(IsPlainFace) ?? files.FirstOrDefault();
                if (regular is null)
                {
                    // EnsureInstalled throws here when no .ttf file is found on the machine,
                    // whereas iTextSharp draws its standard fonts, such as Helvetica, from metrics
                    // built into the library and needs no font file.
                    throw new InvalidOperationException(
                        "No TrueType font file was found to write the PDF with (looked under /usr/share/fonts, " +
                        "/usr/local/share/fonts, ~/.fonts, ~/.local/share/fonts and the Windows and macOS font folders). " +
                        "On Debian or Ubuntu install one with: apt-get install -y fonts-dejavu-core");
                }

                string? bold = Pick(files, BoldCandidates);
                var resolver = new StandInFontResolver(regular, bold);
                if (GlobalFontSettings.FallbackFontResolver is null)
                {
                    GlobalFontSettings.FallbackFontResolver = resolver;
                }
                else if (GlobalFontSettings.FontResolver is null)
                {
                    GlobalFontSettings.FontResolver = resolver;
                }
                else
                {
                    throw new InvalidOperationException(
                        "PDFsharp already has both a font resolver and a fallback font resolver set, " +
                        "so the iTextSharp stand-in cannot add its own.");
                }

                _installed = true;
            }
        }

        public FontResolverInfo? ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // Only our own family: any other family the application asks PDFsharp for is not ours to answer.
            if (!string.Equals(familyName, FamilyName, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            if (isBold && _boldPath is not null)
            {
                return new FontResolverInfo(BoldFace, false, isItalic);
            }

            // In this stub, italic is never a real face. Bold is not one either when no bold file
            // was found. The two flags ask PDFsharp to slant or thicken the regular file, whereas
            // iTextSharp's standard Helvetica family has real bold and oblique faces.
            return new FontResolverInfo(RegularFace, isBold, isItalic);
        }

        public byte[]? GetFont(string faceName)
        {
            string path = faceName == BoldFace && _boldPath is not null ? _boldPath : _regularPath;
            lock (_cache)
            {
                if (!_cache.TryGetValue(path, out byte[]? data))
                {
                    data = File.ReadAllBytes(path);
                    _cache[path] = data;
                }

                return data;
            }
        }

        private static bool IsPlainFace(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string[] styled = { "Bold", "Italic", "Oblique", "Mono", "Symbol", "Light", "Condensed" };
            return !styled.Any(word => name.Contains(word, StringComparison.OrdinalIgnoreCase));
        }

        private static string? Pick(List<string> files, string[] candidates)
        {
            foreach (string name in candidates)
            {
                string? hit = files.FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
                if (hit is not null)
                {
                    return hit;
                }
            }

            return null;
        }

        private static List<string> FindFontFiles()
        {
            var folders = new List<string>
            {
                "/usr/share/fonts",
                "/usr/local/share/fonts",
                "/Library/Fonts",
                "/System/Library/Fonts",
            };

            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (!string.IsNullOrEmpty(home))
            {
                folders.Add(Path.Combine(home, ".fonts"));
                folders.Add(Path.Combine(home, ".local", "share", "fonts"));
            }

            string windowsFonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            if (!string.IsNullOrEmpty(windowsFonts))
            {
                folders.Add(windowsFonts);
            }

            var options = new EnumerationOptions
            {
                RecurseSubdirectories = true,
                IgnoreInaccessible = true,
                MatchCasing = MatchCasing.CaseInsensitive,
            };

            var files = new List<string>();
            foreach (string folder in folders.Distinct())
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }

                try
                {
                    files.AddRange(Directory.EnumerateFiles(folder, "*.ttf", options));
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            files.Sort(StringComparer.Ordinal);
            return files;
        }
    }
}
