using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BraroVan.Document.Editor;
using DocumentFormat.OpenXml.Packaging;

namespace BraroVan.Document.Services
{
    /// <summary>
    /// Plain-text preview of a document for the indexer, the summary worker and Compare: text files
    /// are read as they are, RTF through a RichTextBox, Word/Excel/PowerPoint through OpenXml, PDF through PdfPig. Images,
    /// videos and other binaries give "". A missing file gives NOT_EXIST_FILE.
    /// </summary>
    public static class SmartPreviewExtractor
    {
        public const string NOT_EXIST_FILE = "<<NOT_EXIST_FILE>>";

        static readonly HashSet<string> _imageExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".webp", ".ico" };
        static readonly HashSet<string> _videoExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { ".mp4", ".avi", ".mov", ".mkv", ".wmv", ".flv", ".webm", ".mpg", ".mpeg", ".m4v", ".asf", ".3gp" };
        static readonly HashSet<string> _textExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".txt", ".md", ".html", ".htm", ".xml", ".json", ".csv", ".log", ".css", ".js", ".ts", ".jsx", ".tsx",
            ".py", ".cs", ".vb", ".yaml", ".yml", ".sql", ".sh", ".ps1", ".bat", ".cmd", ".ini", ".toml",
            ".java", ".go", ".rb", ".php", ".kt", ".rs", ".swift", ".c", ".cpp", ".h", ".url"
        };

        public static bool IsImage(string path) => _imageExts.Contains(Path.GetExtension(path ?? "") ?? "");

        public static bool IsVideo(string path) => _videoExts.Contains(Path.GetExtension(path ?? "") ?? "");

        public static string ExtractPreview(string path, int maxChars)
        {
            string full = DocNodeData.GetFullPath(path);
            if (string.IsNullOrEmpty(full) || !File.Exists(full)) return NOT_EXIST_FILE;
            string ext = Path.GetExtension(full).ToLowerInvariant();
            try
            {
                string text;
                if (_textExts.Contains(ext)) text = ReadHead(full, maxChars);
                else if (ext == ".rtf") text = RtfText(full);
                else if (ext == ".docx" || ext == ".docm")
                {
                    using (var doc = WordprocessingDocument.Open(full, false))
                        text = string.Join("\n", doc.MainDocumentPart.Document.Body
                            .Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().Select(p => p.InnerText));
                }
                else if (ext == ".xlsx" || ext == ".xlsm")
                {
                    using (var doc = SpreadsheetDocument.Open(full, false))
                    {
                        var shared = doc.WorkbookPart.SharedStringTablePart?.SharedStringTable;
                        var sb = new StringBuilder();
                        foreach (var ws in doc.WorkbookPart.WorksheetParts)
                            foreach (var c in ws.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>())
                            {
                                string v = c.CellValue?.Text ?? c.InnerText;
                                if (c.DataType?.Value == DocumentFormat.OpenXml.Spreadsheet.CellValues.SharedString && shared != null
                                    && int.TryParse(v, out int i))
                                    v = shared.ElementAt(i).InnerText;
                                if (!string.IsNullOrEmpty(v)) sb.Append(v).Append(' ');
                                if (sb.Length > maxChars) break;
                            }
                        text = sb.ToString();
                    }
                }
                else if (ext == ".pptx" || ext == ".pptm")
                {
                    using (var doc = PresentationDocument.Open(full, false))
                        text = string.Join("\n", doc.PresentationPart.SlideParts
                            .SelectMany(s => s.Slide.Descendants<DocumentFormat.OpenXml.Drawing.Text>()).Select(t => t.Text));
                }
                else if (ext == ".pdf")
                {
                    var sb = new StringBuilder();
                    using (var pdf = UglyToad.PdfPig.PdfDocument.Open(full))
                        foreach (var page in pdf.GetPages())
                        {
                            sb.AppendLine(page.Text);
                            if (sb.Length > maxChars) break;
                        }
                    text = sb.ToString();
                }
                else return string.Empty;
                return text.Length > maxChars ? text.Substring(0, maxChars) : text;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        // A RichTextBox takes the text out of the RTF. It is made on the UI thread when there is
        // one: Mono's font code crashes when a worker measures text while the window paints.
        // Elsewhere the WinForms context the control installs is taken off again, so a worker's
        // awaits don't post to a thread that never pumps.
        static string RtfText(string full)
        {
            Func<string> read = () => { using (var rtb = new RichTextBox { Rtf = File.ReadAllText(full) }) return rtb.Text; };
            Form ui = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (ui != null && ui.InvokeRequired) return (string)ui.Invoke(read);
            var context = System.Threading.SynchronizationContext.Current;
            try { return read(); }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(context); }
        }

        static string ReadHead(string full, int maxChars)
        {
            using (var fs = new FileStream(full, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sr = new StreamReader(fs))
            {
                var buf = new char[Math.Max(0, maxChars)];
                int n = sr.ReadBlock(buf, 0, buf.Length);
                return new string(buf, 0, n);
            }
        }
    }
}
