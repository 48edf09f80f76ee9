// Shared by the Aspose.Pdf, Cells and Slides stand-ins: picks installed TrueType fonts for text
// drawn with PdfSharpCore. A font that is not installed (Arial on Linux) falls back to a similar
// one, and a character the chosen font lacks (Chinese in a Latin font) to any installed font that
// has it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ofdrw.Net.Converter.Pdf;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;
using SixLabors.Fonts;
using SixLabors.Fonts.Unicode;

namespace AsposeSpire.PdfWork
{
    internal static class PdfFonts
    {
        // Tried after the requested family, before the other installed fonts.
        private static readonly string[] Preferred =
        {
            "Arial", "Liberation Sans", "Arimo", "DejaVu Sans", "SimHei", "DengXian", "Droid Sans Fallback"
        };

        private static readonly object Gate = new object();
        private static readonly Dictionary<string, List<SixLabors.Fonts.Font>> Candidates = new Dictionary<string, List<SixLabors.Fonts.Font>>();
        private static readonly Dictionary<string, XFont> Made = new Dictionary<string, XFont>();
        private static readonly Dictionary<string, XFont> Chosen = new Dictionary<string, XFont>();
        private static bool _resolverInstalled;

        /// <summary>
        /// The font to draw one text element (a character, or a surrogate pair) in: the requested
        /// family if it is installed and has the character, else the first installed font that has
        /// it, else the first candidate, which draws it as a missing glyph.
        /// </summary>
        internal static XFont For(string family, string element, double size)
        {
            lock (Gate)
            {
                string choice = family + "|" + element + "|" + size;
                if (Chosen.TryGetValue(choice, out var chosen))
                {
                    return chosen;
                }
                if (!Candidates.TryGetValue(family ?? "", out var candidates))
                {
                    candidates = FindCandidates(family);
                    Candidates[family ?? ""] = candidates;
                }
                var codePoint = new CodePoint(char.ConvertToUtf32(element, 0));
                var font = candidates.FirstOrDefault(f => f.TryGetGlyphs(codePoint, out var glyphs) && glyphs.Count > 0 && glyphs[0].GlyphMetrics.GlyphId != 0)
                    ?? candidates[0];
                font.TryGetPath(out string path);
                string key = path + "|" + size;
                if (!Made.TryGetValue(key, out var made))
                {
                    // The file is registered with Ofdrw.Net's resolver and drawn under the family
                    // name it hands back.
                    EnsureResolver();
                    string registered = PdfFontRegistry.RegisterFontFace(File.ReadAllBytes(path), false, false);
                    made = new XFont(registered, size, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
                    Made[key] = made;
                }
                Chosen[choice] = made;
                return made;
            }
        }

        /// <summary>
        /// PdfSharpCore has one font resolver per process, which cannot be changed once a font is
        /// used: before any is, this installs Ofdrw.Net's over one that answers a family that is
        /// not installed (an OFD's 宋体, say) with a font that has Chinese and Latin letters where
        /// one is installed, as SimHei is on Chinese Windows or LXGW WenKai (Debian's
        /// fonts-lxgw-wenkai) on Linux, else with a Latin one.
        /// </summary>
        internal static void EnsureResolver()
        {
            lock (Gate)
            {
                if (!_resolverInstalled)
                {
                    GlobalFontSettings.FontResolver = PdfFontRegistry.CreateResolver(new FallbackResolver());
                    _resolverInstalled = true;
                }
            }
        }

        private sealed class FallbackResolver : IFontResolver
        {
            private static readonly string[] Fallbacks = { "SimHei", "DengXian", "LXGW WenKai", "Arial", "Liberation Sans", "DejaVu Sans" };
            private readonly PdfSharpCore.Utils.FontResolver _installed = new PdfSharpCore.Utils.FontResolver { NullIfFontNotFound = true };

            public string DefaultFontName
            {
                get { return _installed.DefaultFontName; }
            }

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return _installed.ResolveTypeface(familyName, isBold, isItalic)
                    ?? Fallbacks.Select(name => _installed.ResolveTypeface(name, isBold, isItalic)).FirstOrDefault(info => info != null)
                    ?? new PdfSharpCore.Utils.FontResolver().ResolveTypeface(familyName, isBold, isItalic);
            }

            public byte[] GetFont(string faceName)
            {
                return _installed.GetFont(faceName);
            }
        }

        private static List<SixLabors.Fonts.Font> FindCandidates(string family)
        {
            // PdfSharpCore reads TrueType outlines only, so .ttc collections and .otf files are left
            // out.
            var installed = SystemFonts.Families
                .Select(f => f.CreateFont(12, FontStyle.Regular))
                .Where(f => f.TryGetPath(out string path) && path.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase))
                .ToList();
            var order = new[] { family }.Concat(Preferred).ToList();
            return installed
                .OrderBy(f =>
                {
                    int rank = order.FindIndex(name => string.Equals(name, f.Family.Name, StringComparison.OrdinalIgnoreCase));
                    return rank < 0 ? order.Count : rank;
                })
                .ToList();
        }
    }
}
