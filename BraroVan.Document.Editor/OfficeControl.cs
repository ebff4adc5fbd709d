/*
 * Shows .docx, .xlsx and .pptx files as a read-only preview inside a WinForms control. The
 * contents are turned into an HTML page, written to a temp file, and shown by navigating an
 * embedded WebView2 to that file. Display checks that the node's file exists, waits for the single
 * WebView2 start-up, then runs DisplayCore on the UI thread, which picks a converter by file
 * extension. Each converter walks the Open XML package with the SDK, appends HTML-encoded text to
 * a StringBuilder and wraps it with HtmlShell; legacy formats, unknown formats and errors get a
 * message page instead. A toolbar button opens the original file in the shell's associated
 * application.
 */
using Microsoft.Web.WebView2.Core;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace BraroVan.Document.Editor
{
    public class OfficeControl : UserControl, IEditorInterface
    {
        /// <summary>
        /// Set before the first await of a WebView2 start-up so later calls do not start a second
        /// one. It is cleared when start-up fails, so the next call retries, and cleared by Create
        /// when it builds a fresh view.
        /// </summary>
        private bool _coreInitStarted;
        /// <summary>
        /// Completes when the current start-up attempt ends, whether or not it succeeded; calls
        /// that arrive while it is pending await it.
        /// </summary>
        private Task? _initTask;
        /// <summary>
        /// Set by the NavigationCompleted handler and cleared at the start of every DisplayCore, so
        /// it reads false while a new page is being built.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Temp-folder path of the preview page written most recently; CleanupTempFile deletes that
        /// file and sets this back to null.
        /// </summary>
        private string? _tempHtmlPath;

        /// <summary>
        /// Label and button text come from localized resources and replace the fixed text set in
        /// InitializeComponent.
        /// </summary>
        public OfficeControl()
        {
            InitializeComponent();
            lblStatus.Text = string.Empty;
            btnOpenInApp.Text = Properties.Strings.Office_OpenInApp;
            toolTip.SetToolTip(btnOpenInApp, Properties.Strings.Office_OpenInApp_Tooltip);
        }

        #region IEditorInterface

        public SaveTextToFile SaveToDisk { get; set; }
        public SaveTextToFile SaveToDb { get; set; }
        public FileDocNodeData TreeNodeFileInfo { get; set; }
        public EditorControlClass EditorInfo { get; set; }
        public string TextContent { get; set; }
        public bool HasChanged { get; set; }
        public bool LoadControl => true;
        public string MissingInstalledMessage => Properties.Strings.Office_NotInstalled_Message;
        /// <summary>
        /// The getter reports _isLoaded; the setter discards any value assigned to it.
        /// </summary>
        public bool DocumentLoaded { get => _isLoaded; set { } }

        /// <summary>
        /// Builds a new WebView2 when there is none or the old one was disposed, for example after
        /// Close. Child index 0 makes WinForms dock the view last, so Fill takes only the space
        /// below the top-docked toolbar. Start-up is then begun without waiting for it.
        /// </summary>
        public void Create()
        {
            if (webView == null || webView.IsDisposed)
            {
                webView = new Microsoft.Web.WebView2.WinForms.WebView2
                {
                    Dock = DockStyle.Fill,
                    MinimumSize = new System.Drawing.Size(20, 20),
                };
                webView.Name = "webView";
                this.Controls.Add(webView);
                this.Controls.SetChildIndex(webView, 0);
                _coreInitStarted = false;
            }
            _ = EnsureInitAsync();
        }

        /// <summary>
        /// Disposing a control that is already disposed, or null, is tolerated; Create builds a new
        /// view before the next use.
        /// </summary>
        public void Close()
        {
            try { webView?.Dispose(); } catch { }
            CleanupTempFile();
        }

        public void Play() { }
        /// <summary>
        /// Stops a navigation in progress; before start-up CoreWebView2 is null and the call does
        /// nothing.
        /// </summary>
        public void Stop()
        {
            try { webView?.CoreWebView2?.Stop(); } catch { }
        }

        public void Copy(int m_newId, int m_oldId) { }

        /// <summary>
        /// The file check runs before waiting, so a missing file is reported at once.
        /// </summary>
        public void Display()
        {
            if (TreeNodeFileInfo == null) return;
            string filePath = DocNodeData.GetFullPath(TreeNodeFileInfo.FilePath);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                ShowStatusOnly(Properties.Strings.Office_FileNotFound);
                return;
            }
            // EnsureInitAsync catches its own errors, so this continuation runs even when start-up
            // failed. The current synchronization context puts DisplayCore on the UI thread, which
            // lblStatus and WebView2 need.
            _ = EnsureInitAsync().ContinueWith(_ => DisplayCore(filePath),
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion

        /// <summary>
        /// Builds and shows one preview. A converter error becomes an error paragraph inside its
        /// own page. An exception thrown here, for example while writing the temp file, switches to
        /// a separate error page.
        /// </summary>
        private void DisplayCore(string filePath)
        {
            try
            {
                // DocumentLoaded stays false until the page for this file has finished navigating.
                _isLoaded = false;
                // The previous preview file is deleted before a new one is written.
                CleanupTempFile();

                // The match ignores case, so "Report.DOCX" takes the .docx branch; a name with no
                // extension gives an empty string and the default branch.
                string ext = (Path.GetExtension(filePath) ?? string.Empty).ToLowerInvariant();
                string html;
                string status;
                switch (ext)
                {
                    case ".docx":
                        html = ConvertDocxToHtml(filePath, out status);
                        break;
                    case ".xlsx":
                        html = ConvertXlsxToHtml(filePath, out status);
                        break;
                    case ".pptx":
                        html = ConvertPptxToHtml(filePath, out status);
                        break;
                    // Older binary Office formats are not parsed; only a message page is shown.
                    case ".doc":
                    case ".xls":
                    case ".ppt":
                        html = BuildMessagePage(Properties.Strings.Office_LegacyFormat_Message);
                        status = Properties.Strings.Office_LegacyFormat_Status;
                        break;
                    default:
                        html = BuildMessagePage(Properties.Strings.Office_UnsupportedFormat_Message);
                        status = Properties.Strings.Office_UnsupportedFormat_Status;
                        break;
                }

                lblStatus.Text = status;

                // The GUID in "N" format is 32 hex digits with no hyphens, so every preview gets a
                // new file name.
                _tempHtmlPath = Path.Combine(Path.GetTempPath(), "skywalker-office-preview-" + Guid.NewGuid().ToString("N") + ".html");
                // UTF8Encoding(true) writes a byte-order mark, which agrees with the page's utf-8
                // meta charset.
                File.WriteAllText(_tempHtmlPath, html, new UTF8Encoding(true));
                // If start-up failed, CoreWebView2 is null; the file is still written but nothing
                // is shown.
                if (webView?.CoreWebView2 != null)
                {
                    var uri = new Uri(_tempHtmlPath);
                    webView.CoreWebView2.Navigate(uri.AbsoluteUri);
                }
            }
            catch (Exception ex)
            {
                // The nested try keeps a failure while showing the error page from escaping the
                // UI-thread continuation.
                try
                {
                    string errHtml = BuildMessagePage(string.Format(Properties.Strings.Office_PreviewError_Format, ex.Message));
                    _tempHtmlPath = Path.Combine(Path.GetTempPath(), "skywalker-office-preview-" + Guid.NewGuid().ToString("N") + ".html");
                    File.WriteAllText(_tempHtmlPath, errHtml, new UTF8Encoding(true));
                    webView?.CoreWebView2?.Navigate(new Uri(_tempHtmlPath).AbsoluteUri);
                    lblStatus.Text = Properties.Strings.Office_PreviewError_Status;
                }
                catch { }
            }
        }

        /// <summary>
        /// Puts the message both on the status label and on a message page in the view.
        /// </summary>
        private void ShowStatusOnly(string msg)
        {
            lblStatus.Text = msg;
            try
            {
                string html = BuildMessagePage(msg);
                _tempHtmlPath = Path.Combine(Path.GetTempPath(), "skywalker-office-preview-" + Guid.NewGuid().ToString("N") + ".html");
                File.WriteAllText(_tempHtmlPath, html, new UTF8Encoding(true));
                webView?.CoreWebView2?.Navigate(new Uri(_tempHtmlPath).AbsoluteUri);
            }
            catch { }
        }

        private async Task EnsureInitAsync()
        {
            // One start per view. A second caller during a pending init waits for that init to
            // end before returning.
            if (_coreInitStarted)
            {
                if (_initTask != null) await _initTask;
                return;
            }
            // The flag is set before the first await, so a call made while this one is suspended
            // takes the waiting branch.
            _coreInitStarted = true;
            // RunContinuationsAsynchronously makes callers awaiting _initTask resume later, not
            // inline inside TrySetResult.
            var initDone = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _initTask = initDone.Task;
            try
            {
                await webView.EnsureCoreWebView2Async();
                // Registered once for each core, so every later navigation, including message
                // pages, sets _isLoaded.
                webView.CoreWebView2.NavigationCompleted += (s, e) => { _isLoaded = true; };
                webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
            }
            catch
            {
                // Lets the next Create or Display try start-up again.
                _coreInitStarted = false;
            }
            finally
            {
                // Runs in finally so that waiting callers are released whether start-up succeeded
                // or threw.
                initDone.TrySetResult(true);
            }
        }

        /// <summary>
        /// Opens the original file, not the preview, with the application the shell associates with
        /// it.
        /// </summary>
        private void btnOpenInApp_Click(object sender, EventArgs e)
        {
            try
            {
                if (TreeNodeFileInfo == null) return;
                string path = DocNodeData.GetFullPath(TreeNodeFileInfo.FilePath);
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    MessageBox.Show(Properties.Strings.Office_FileNotFound, Properties.Strings.Office_OpenInApp,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // UseShellExecute must be true to open a document path through its file
                // association; .NET Core defaults it to false.
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Properties.Strings.Office_PreviewError_Format, ex.Message),
                    Properties.Strings.Office_OpenInApp, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Temp helpers

        /// <summary>
        /// A failed delete is ignored, and the path is cleared either way.
        /// </summary>
        private void CleanupTempFile()
        {
            try
            {
                if (!string.IsNullOrEmpty(_tempHtmlPath) && File.Exists(_tempHtmlPath))
                    File.Delete(_tempHtmlPath);
            }
            catch { }
            _tempHtmlPath = null;
        }

        /// <summary>
        /// Wraps a body fragment in a complete page with a fixed stylesheet. The title is
        /// HTML-encoded here, but bodyInnerHtml is inserted as is, so callers must encode any
        /// document text themselves. The sheet-title, slide, slide-title and msg classes are the
        /// ones the converters and BuildMessagePage emit.
        /// </summary>
        private static string HtmlShell(string title, string bodyInnerHtml)
        {
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\">");
            sb.Append("<title>").Append(WebUtility.HtmlEncode(title ?? string.Empty)).Append("</title>");
            sb.Append("<style>")
              .Append("body{font-family:Segoe UI,Microsoft YaHei,Arial,sans-serif;margin:24px;color:#222;background:#fff;}")
              .Append("h1,h2,h3{margin:0.6em 0 0.3em;}")
              .Append("p{margin:0.4em 0;line-height:1.5;}")
              .Append("table{border-collapse:collapse;margin:8px 0;}")
              .Append("th,td{border:1px solid #d0d0d0;padding:4px 8px;vertical-align:top;}")
              .Append("th{background:#f3f3f3;}")
              .Append(".sheet-title{font-weight:bold;margin-top:18px;padding:4px 8px;background:#eef2f7;border-left:4px solid #4a86b8;}")
              .Append(".slide{margin:18px 0;padding:16px 20px;border:1px solid #d8d8d8;border-radius:4px;background:#fafafa;}")
              .Append(".slide-title{font-weight:bold;font-size:1.1em;border-bottom:1px solid #e0e0e0;padding-bottom:4px;margin-bottom:8px;}")
              .Append(".msg{margin:40px auto;max-width:640px;padding:24px;border:1px solid #e0e0e0;border-radius:6px;background:#fafafa;text-align:center;}")
              .Append(".msg h2{margin-top:0;color:#555;}")
              .Append("</style></head><body>");
            sb.Append(bodyInnerHtml);
            sb.Append("</body></html>");
            return sb.ToString();
        }

        /// <summary>
        /// A centered box with the localized preview title as a heading and the encoded message
        /// below it; a null message gives an empty paragraph.
        /// </summary>
        private static string BuildMessagePage(string message)
        {
            var sb = new StringBuilder();
            sb.Append("<div class=\"msg\"><h2>");
            sb.Append(WebUtility.HtmlEncode(Properties.Strings.Office_PreviewTitle));
            sb.Append("</h2><p>");
            sb.Append(WebUtility.HtmlEncode(message ?? string.Empty));
            sb.Append("</p></div>");
            return HtmlShell(Properties.Strings.Office_PreviewTitle, sb.ToString());
        }

        #endregion

        #region Word (.docx) -> HTML

        /// <summary>
        /// The file is opened read-only. Only paragraphs and tables that are direct children of the
        /// body are rendered; other body elements are skipped. On an exception, HTML already built
        /// is kept and an error paragraph follows it, and status becomes the error status. The
        /// closing div is added in both cases.
        /// </summary>
        private string ConvertDocxToHtml(string filePath, out string status)
        {
            var sb = new StringBuilder();
            sb.Append("<div class=\"docx\">");

            try
            {
                using (var doc = WordprocessingDocument.Open(filePath, false))
                {
                    var main = doc.MainDocumentPart;
                    // A package with no main part or body gives an empty-document note, but status
                    // still reports a normal read-only preview.
                    if (main?.Document?.Body == null)
                    {
                        sb.Append("<p>").Append(WebUtility.HtmlEncode(Properties.Strings.Office_EmptyDocument)).Append("</p>");
                    }
                    else
                    {
                        foreach (var element in main.Document.Body.ChildElements)
                        {
                            if (element is Paragraph para)
                            {
                                RenderParagraph(para, sb);
                            }
                            else if (element is Table tbl)
                            {
                                RenderTable(tbl, sb);
                            }
                        }
                    }
                }
                status = Properties.Strings.Office_ReadOnlyPreview;
            }
            catch (Exception ex)
            {
                sb.Append("<p style=\"color:#a00;\">");
                sb.Append(WebUtility.HtmlEncode(string.Format(Properties.Strings.Office_PreviewError_Format, ex.Message)));
                sb.Append("</p>");
                status = Properties.Strings.Office_PreviewError_Status;
            }

            sb.Append("</div>");
            return HtmlShell(Path.GetFileName(filePath), sb.ToString());
        }

        /// <summary>
        /// The tag is chosen by prefix on the lower-cased style id: "Heading1" gives h1,
        /// "Heading2Char" gives h2, "Heading7" gives h4, and "Heading10" gives h1 because it starts
        /// with "heading1". "Title" gives h1, and any other style gives p. Only runs that are
        /// direct children are read, so runs nested in other elements, such as hyperlinks, are not
        /// shown.
        /// </summary>
        private static void RenderParagraph(Paragraph para, StringBuilder sb)
        {
            string? styleId = para.ParagraphProperties?.ParagraphStyleId?.Val?.Value;
            string tag = "p";
            if (!string.IsNullOrEmpty(styleId))
            {
                string s = styleId.ToLowerInvariant();
                if (s.StartsWith("heading1") || s == "heading1") tag = "h1";
                else if (s.StartsWith("heading2") || s == "heading2") tag = "h2";
                else if (s.StartsWith("heading3") || s == "heading3") tag = "h3";
                else if (s.StartsWith("heading")) tag = "h4";
                else if (s == "title") tag = "h1";
            }

            var inner = new StringBuilder();
            foreach (var run in para.Elements<Run>())
            {
                RenderRun(run, inner);
            }

            string content = inner.ToString();
            // A blank paragraph is always written as a non-breaking-space p, whatever its heading
            // tag, so empty lines keep their height.
            if (string.IsNullOrWhiteSpace(content))
            {
                sb.Append("<p>&nbsp;</p>");
                return;
            }
            sb.Append('<').Append(tag).Append('>').Append(content).Append("</").Append(tag).Append('>');
        }

        /// <summary>
        /// Bold, italic and underline are detected only by whether the element is present; its
        /// value attribute is not read. Closing tags are inserted at the front of post, so they
        /// nest in reverse: bold plus italic gives
        /// "&lt;strong&gt;&lt;em&gt;x&lt;/em&gt;&lt;/strong&gt;". The tags wrap each Text child
        /// separately, a tab becomes four non-breaking spaces, and any other child element is
        /// dropped.
        /// </summary>
        private static void RenderRun(Run run, StringBuilder sb)
        {
            var props = run.RunProperties;
            bool bold = props?.Bold != null;
            bool italic = props?.Italic != null;
            bool underline = props?.Underline != null;

            var pre = new StringBuilder();
            var post = new StringBuilder();
            if (bold) { pre.Append("<strong>"); post.Insert(0, "</strong>"); }
            if (italic) { pre.Append("<em>"); post.Insert(0, "</em>"); }
            if (underline) { pre.Append("<u>"); post.Insert(0, "</u>"); }

            foreach (var child in run.ChildElements)
            {
                if (child is DocumentFormat.OpenXml.Wordprocessing.Text t)
                {
                    sb.Append(pre);
                    sb.Append(WebUtility.HtmlEncode(t.Text));
                    sb.Append(post);
                }
                else if (child is Break)
                {
                    sb.Append("<br/>");
                }
                else if (child is TabChar)
                {
                    sb.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
                }
            }
        }

        /// <summary>
        /// Every cell becomes a td, with no header cells and no column or row spans. Only
        /// paragraphs directly inside a cell are rendered, so a table nested in a cell does not
        /// appear.
        /// </summary>
        private static void RenderTable(Table tbl, StringBuilder sb)
        {
            sb.Append("<table>");
            foreach (var row in tbl.Elements<TableRow>())
            {
                sb.Append("<tr>");
                foreach (var cell in row.Elements<TableCell>())
                {
                    sb.Append("<td>");
                    foreach (var para in cell.Elements<Paragraph>())
                    {
                        RenderParagraph(para, sb);
                    }
                    sb.Append("</td>");
                }
                sb.Append("</tr>");
            }
            sb.Append("</table>");
        }

        #endregion

        #region Excel (.xlsx) -> HTML

        /// <summary>
        /// The file is opened read-only and errors are handled as in the Word converter. Shared
        /// strings are read once into a list, in order, so a cell's shared-string index addresses
        /// it directly. InnerText joins all rich-text runs of an item. Sheets appear in workbook
        /// order.
        /// </summary>
        private string ConvertXlsxToHtml(string filePath, out string status)
        {
            var sb = new StringBuilder();
            try
            {
                using (var spreadsheet = SpreadsheetDocument.Open(filePath, false))
                {
                    var wb = spreadsheet.WorkbookPart;
                    if (wb == null || wb.Workbook == null)
                    {
                        sb.Append("<p>").Append(WebUtility.HtmlEncode(Properties.Strings.Office_EmptyDocument)).Append("</p>");
                    }
                    else
                    {
                        var sst = wb.SharedStringTablePart?.SharedStringTable;
                        var values = new List<string>();
                        if (sst != null)
                        {
                            foreach (var item in sst.Elements<DocumentFormat.OpenXml.Spreadsheet.SharedStringItem>())
                            {
                                values.Add(item.InnerText);
                            }
                        }

                        foreach (var sheet in wb.Workbook.Descendants<DocumentFormat.OpenXml.Spreadsheet.Sheet>())
                        {
                            // A sheet whose relationship id is missing, or whose part is not a
                            // worksheet (such as a chart sheet), gets no title and no table.
                            if (sheet.Id == null) continue;
                            var wsPart = wb.GetPartById(sheet.Id!) as WorksheetPart;
                            if (wsPart == null) continue;

                            sb.Append("<div class=\"sheet-title\">");
                            sb.Append(WebUtility.HtmlEncode(sheet.Name ?? "Sheet"));
                            sb.Append("</div>");

                            RenderSheet(wsPart, values, sb);
                        }
                    }
                }
                status = Properties.Strings.Office_ReadOnlyPreview;
            }
            catch (Exception ex)
            {
                sb.Append("<p style=\"color:#a00;\">");
                sb.Append(WebUtility.HtmlEncode(string.Format(Properties.Strings.Office_PreviewError_Format, ex.Message)));
                sb.Append("</p>");
                status = Properties.Strings.Office_PreviewError_Status;
            }

            return HtmlShell(Path.GetFileName(filePath), sb.ToString());
        }

        private static void RenderSheet(WorksheetPart wsPart, List<string> sharedStrings, StringBuilder sb)
        {
            var sheetData = wsPart.Worksheet.Elements<DocumentFormat.OpenXml.Spreadsheet.SheetData>().FirstOrDefault();
            if (sheetData == null) return;

            sb.Append("<table>");

            // Each row is padded to the largest column count, so the table stays rectangular.
            // Cells are placed by their column reference, so a row holding only A1 and C1 renders
            // with an empty cell between them.
            int maxCol = 0;
            // First pass over the rows: for cells A1 and C1, c becomes max(1, 1) = 1 and then
            // max(2, 3) = 3. A cell without a reference gives index 0, so c + 1 still counts it in
            // sequence.
            foreach (var r in sheetData.Elements<DocumentFormat.OpenXml.Spreadsheet.Row>())
            {
                int c = 0;
                foreach (var rc in r.Elements<DocumentFormat.OpenXml.Spreadsheet.Cell>())
                    c = Math.Max(c + 1, GetColumnIndex(rc.CellReference?.Value));
                if (c > maxCol) maxCol = c;
            }

            // Only rows present in SheetData are written, so a row number that has no stored row
            // leaves no empty tr.
            foreach (var row in sheetData.Elements<DocumentFormat.OpenXml.Spreadsheet.Row>())
            {
                sb.Append("<tr>");
                int colCount = 0;
                foreach (var cell in row.Elements<DocumentFormat.OpenXml.Spreadsheet.Cell>())
                {
                    int target = GetColumnIndex(cell.CellReference?.Value);
                    // For cell B2 alone, with maxCol 3, this loop pads one empty cell before B2
                    // and the loop after the cells pads one more. A target that is not ahead of
                    // colCount, such as 0 from a missing reference, adds no padding.
                    while (colCount + 1 < target)
                    {
                        sb.Append("<td></td>");
                        colCount++;
                    }
                    sb.Append("<td>");
                    sb.Append(WebUtility.HtmlEncode(GetCellText(cell, sharedStrings)));
                    sb.Append("</td>");
                    colCount++;
                }
                while (colCount < maxCol)
                {
                    sb.Append("<td></td>");
                    colCount++;
                }
                sb.Append("</tr>");
            }

            sb.Append("</table>");
        }

        /// <summary>
        /// Reads the leading letters as a base-26 number starting at A = 1. "A" gives 1, "Z" gives
        /// 26, "AA" gives 1×26+1 = 27, and "AB12" gives 28. Reading stops at the first non-letter;
        /// null or empty gives 0.
        /// </summary>
        private static int GetColumnIndex(string? cellRef)
        {
            int col = 0;
            foreach (char ch in cellRef ?? string.Empty)
            {
                if (!char.IsLetter(ch)) break;
                col = col * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            }
            return col;
        }

        /// <summary>
        /// An empty CellValue falls back to the inline string's direct Text element. A
        /// shared-string index that is not a number or is out of range gives an empty string. A
        /// Boolean "1" becomes TRUE and any other Boolean value becomes FALSE. Every other type
        /// returns the stored text unchanged, with no number format applied, so a date shows as its
        /// serial number.
        /// </summary>
        private static string GetCellText(DocumentFormat.OpenXml.Spreadsheet.Cell cell, List<string> sharedStrings)
        {
            if (cell == null) return string.Empty;
            string? raw = cell.CellValue?.InnerText;
            if (string.IsNullOrEmpty(raw))
            {
                var inline = cell.InlineString?.Text?.Text;
                if (!string.IsNullOrEmpty(inline)) return inline!;
                return string.Empty;
            }

            if (cell.DataType != null)
            {
                var dt = cell.DataType.Value;
                if (dt == DocumentFormat.OpenXml.Spreadsheet.CellValues.SharedString)
                {
                    if (int.TryParse(raw, out int idx) && idx >= 0 && idx < sharedStrings.Count)
                        return sharedStrings[idx];
                    return string.Empty;
                }
                if (dt == DocumentFormat.OpenXml.Spreadsheet.CellValues.Boolean)
                {
                    return raw == "1" ? "TRUE" : "FALSE";
                }
            }
            return raw;
        }

        #endregion

        #region PowerPoint (.pptx) -> HTML

        /// <summary>
        /// Slides follow the SlideIdList order. slideIndex is incremented before the skip checks,
        /// so slide numbers match list positions even when a slide part cannot be resolved. The
        /// empty-document note appears only when the list is missing or has no entries. The file is
        /// opened read-only and errors are handled as in the Word converter.
        /// </summary>
        private string ConvertPptxToHtml(string filePath, out string status)
        {
            var sb = new StringBuilder();
            try
            {
                using (var doc = PresentationDocument.Open(filePath, false))
                {
                    var pp = doc.PresentationPart;
                    if (pp == null || pp.Presentation == null)
                    {
                        sb.Append("<p>").Append(WebUtility.HtmlEncode(Properties.Strings.Office_EmptyDocument)).Append("</p>");
                    }
                    else
                    {
                        int slideIndex = 0;
                        var slideIdList = pp.Presentation.SlideIdList?.Elements<DocumentFormat.OpenXml.Presentation.SlideId>()
                                           ?? Enumerable.Empty<DocumentFormat.OpenXml.Presentation.SlideId>();
                        foreach (var sldId in slideIdList)
                        {
                            slideIndex++;
                            if (sldId.RelationshipId == null) continue;
                            var part = pp.GetPartById(sldId.RelationshipId!) as SlidePart;
                            if (part == null) continue;

                            RenderSlide(part, slideIndex, sb);
                        }

                        if (slideIndex == 0)
                        {
                            sb.Append("<p>").Append(WebUtility.HtmlEncode(Properties.Strings.Office_EmptyDocument)).Append("</p>");
                        }
                    }
                }
                status = Properties.Strings.Office_ReadOnlyPreview;
            }
            catch (Exception ex)
            {
                sb.Append("<p style=\"color:#a00;\">");
                sb.Append(WebUtility.HtmlEncode(string.Format(Properties.Strings.Office_PreviewError_Format, ex.Message)));
                sb.Append("</p>");
                status = Properties.Strings.Office_PreviewError_Status;
            }

            return HtmlShell(Path.GetFileName(filePath), sb.ToString());
        }

        /// <summary>
        /// Every DrawingML paragraph anywhere in the slide becomes its own p, in document order.
        /// Only direct Run children are read, so fields and line breaks add no text. Unlike the
        /// Word converter, Bold and Italic are read by value, and a missing value counts as false.
        /// Italic wraps outside bold, giving "&lt;em&gt;&lt;strong&gt;x&lt;/strong&gt;&lt;/em&gt;";
        /// underline is not rendered.
        /// </summary>
        private static void RenderSlide(SlidePart slidePart, int slideNum, StringBuilder sb)
        {
            sb.Append("<div class=\"slide\">");
            sb.Append("<div class=\"slide-title\">");
            // The number passed to the format string counts from 1.
            sb.Append(WebUtility.HtmlEncode(string.Format(Properties.Strings.Office_Slide_Format, slideNum)));
            sb.Append("</div>");

            if (slidePart.Slide != null)
            {
                foreach (var txb in slidePart.Slide.Descendants<DocumentFormat.OpenXml.Drawing.Paragraph>())
                {
                    var pSb = new StringBuilder();
                    foreach (var run in txb.Elements<DocumentFormat.OpenXml.Drawing.Run>())
                    {
                        var props = run.RunProperties;
                        bool bold = props?.Bold?.Value ?? false;
                        bool italic = props?.Italic?.Value ?? false;
                        string text = WebUtility.HtmlEncode(run.Text?.Text ?? string.Empty);
                        if (bold) text = "<strong>" + text + "</strong>";
                        if (italic) text = "<em>" + text + "</em>";
                        pSb.Append(text);
                    }
                    string content = pSb.ToString();
                    if (string.IsNullOrWhiteSpace(content))
                        sb.Append("<p>&nbsp;</p>");
                    else
                        sb.Append("<p>").Append(content).Append("</p>");
                }
            }
            sb.Append("</div>");
        }

        #endregion

        /// <summary>
        /// Only a disposing call releases the designer container and the view, and deletes the last
        /// temp page; webView is set to null afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
                try { if (webView != null) { webView.Dispose(); webView = null; } } catch { }
                CleanupTempFile();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 32-pixel toolbar docked at the top, holding the button and the status label,
        /// with the WebView2 filling the rest. webView is added before toolBar, so toolBar is
        /// docked first and the fill gets the remaining area. AllowExternalDrop false stops files
        /// dropped on the view from replacing the preview.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolBar = new Panel();
            btnOpenInApp = new Button();
            lblStatus = new Label();
            webView = new Microsoft.Web.WebView2.WinForms.WebView2();
            toolTip = new ToolTip(components);
            toolBar.SuspendLayout();
            ((ISupportInitialize)webView).BeginInit();
            SuspendLayout();

            // toolBar
            toolBar.BackColor = System.Drawing.Color.FromArgb(245, 245, 245);
            toolBar.Controls.Add(btnOpenInApp);
            toolBar.Controls.Add(lblStatus);
            toolBar.Dock = DockStyle.Top;
            toolBar.Location = new System.Drawing.Point(0, 0);
            toolBar.Name = "toolBar";
            toolBar.Size = new System.Drawing.Size(640, 32);
            toolBar.TabIndex = 0;

            // btnOpenInApp
            btnOpenInApp.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            btnOpenInApp.AutoSize = true;
            btnOpenInApp.Location = new System.Drawing.Point(4, 4);
            btnOpenInApp.Name = "btnOpenInApp";
            btnOpenInApp.Size = new System.Drawing.Size(120, 24);
            btnOpenInApp.TabIndex = 0;
            btnOpenInApp.Text = "Open in app";
            btnOpenInApp.UseVisualStyleBackColor = true;
            btnOpenInApp.Click += btnOpenInApp_Click;

            // lblStatus
            lblStatus.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            lblStatus.AutoEllipsis = true;
            lblStatus.Location = new System.Drawing.Point(132, 8);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new System.Drawing.Size(500, 16);
            lblStatus.TabIndex = 1;
            lblStatus.Text = "";
            lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // webView
            webView.AllowExternalDrop = false;
            webView.CreationProperties = null;
            webView.DefaultBackgroundColor = System.Drawing.Color.White;
            webView.Dock = DockStyle.Fill;
            webView.Location = new System.Drawing.Point(0, 32);
            webView.MinimumSize = new System.Drawing.Size(20, 20);
            webView.Name = "webView";
            webView.Size = new System.Drawing.Size(640, 328);
            webView.TabIndex = 1;
            webView.ZoomFactor = 1D;

            // OfficeControl
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(webView);
            Controls.Add(toolBar);
            Name = "OfficeControl";
            Size = new System.Drawing.Size(640, 360);

            toolBar.ResumeLayout(false);
            toolBar.PerformLayout();
            ((ISupportInitialize)webView).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Container that owns the tooltip; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Panel toolBar;
        private Button btnOpenInApp;
        private Label lblStatus;
        private Microsoft.Web.WebView2.WinForms.WebView2 webView;
        private ToolTip toolTip;
    }
}
