// Stand-in for Forms9Patch.ToPdfService (HTML to PDF). There is no HTML renderer off-device, so this writes
// a minimal valid PDF (A4, Helvetica, Latin-1: other characters become '?') that holds the HTML's text,
// line by line, with the markup, scripts and styles left out. The file goes to the temp folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Forms9Patch
{
    public class ToFileResult
    {
        public ToFileResult(bool isError, string result)
        {
            IsError = isError;
            Result = result;
        }

        public bool IsError { get; }

        /// <summary>The PDF's path, or the error text.</summary>
        public string Result { get; }
    }

    public static class ToPdfService
    {
        private const int LinesPerPage = 64, Width = 100;

        /// <summary>
        /// Nothing of the layout survives: lines are cut every 100 characters even mid-word, and
        /// images and table layout are dropped, unlike the device service, which prints the
        /// rendered page.
        /// </summary>
        public static Task<ToFileResult> ToPdfAsync(string html, string fileName) => Task.Run(() => {
            try {
                var path = Path.Combine(Path.GetTempPath(), fileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? fileName : fileName + ".pdf");
                File.WriteAllBytes(path, Pdf(Lines(html ?? "")));
                return new ToFileResult(false, path);
            } catch (Exception ex) {
                return new ToFileResult(true, ex.Message);
            }
        });

        private static List<string> Lines(string html)
        {
            var text = Regex.Replace(html, @"\s+", " ");
            text = Regex.Replace(text, @"<(script|style|head)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/tr|/h\d|/li|/table|/title)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
            var lines = new List<string>();
            foreach (var line in text.Split('\n').Select(l => Regex.Replace(l, " +", " ").Trim()).Where(l => l.Length > 0))
                for (int i = 0; i < line.Length; i += Width) lines.Add(line.Substring(i, Math.Min(Width, line.Length - i)));
            return lines;
        }

        private static byte[] Pdf(List<string> lines)
        {
            var pages = Enumerable.Range(0, Math.Max(1, (lines.Count + LinesPerPage - 1) / LinesPerPage))
                                  .Select(p => lines.Skip(p * LinesPerPage).Take(LinesPerPage)).ToList();
            var objects = new List<string> {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R")) + $"] /Count {pages.Count} >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            for (int i = 0; i < pages.Count; i++) {
                var content = "BT /F1 10 Tf 12 TL 40 814 Td\n" +
                              string.Concat(pages[i].Select(l => "(" + l.Replace(@"\", @"\\").Replace("(", @"\(").Replace(")", @"\)") + ") '\n")) + "ET";
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
                objects.Add($"<< /Length {Encoding.Latin1.GetByteCount(content)} >>\nstream\n{content}\nendstream");
            }
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++) {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
