/*
 * Runs a file search on a background thread, shows the matches in a list view, and keeps a small
 * store of named saved searches. Clicking Search copies the filter controls into a SearchContext,
 * stamps it with a new run id and hands it to RunSearch. RunSearch builds one SQL string through
 * BuildSearchSql and its helpers, runs the query and passes the rows back to the UI through
 * InvokeIfNeeded. _runId and _stop are shared between the UI and the worker: rows are shown only
 * if their run is still the newest and Stop was not pressed. Saved searches store the filter
 * controls as a small JSON string, written by BuildFiltersJson and read back by ApplyFiltersJson.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>
    /// Top-level non-modal search window. Queries T_File_fts when the provider is SQLite,
    /// otherwise falls back to LIKE over FileName / FileDesc / LocalSummary.
    /// Cancellable; a failed query shows as no matches.
    /// </summary>
    public partial class FormSearch : Form
    {
        /// <summary>The Explorer node the user right-clicked — used as the optional subtree filter.</summary>
        public TreeNode CurrentNode;

        /// <summary>Action to invoke when a result is double-clicked.</summary>
        private readonly Action<int> _onOpenFile;

        /// <summary>Optional pre-populated query (used by the "grep on folder" context menu item).</summary>
        public string InitialQuery;

        /// <summary>If true, the search auto-runs as soon as the form loads (combines with InitialQuery).</summary>
        public bool AutoRun;

        /// <summary>
        /// Worker for the latest search. A new click replaces this reference without waiting for or
        /// ending the previous thread.
        /// </summary>
        private Thread _thread;
        /// <summary>
        /// Set by Stop on the UI thread and read by the worker and by the result loop. It is
        /// volatile so the worker sees the write without a lock. Each new search resets it to
        /// false.
        /// </summary>
        private volatile bool _stop;
        /// <summary>
        /// Goes up by one on each search. A worker whose ctx.RunId no longer equals it throws its
        /// rows away, so only the newest of overlapping searches fills the list. It is only read or
        /// changed through Interlocked.
        /// </summary>
        private long _runId;

        /// <summary>Cached list of saved searches — refreshed after every save/delete.</summary>
        private DataTable _savedSearches;

        /// <summary>
        /// With no open-file callback, double-clicking a result does nothing.
        /// </summary>
        public FormSearch() : this(null)
        {
        }

        /// <summary>
        /// onOpenFile receives the FileId of a double-clicked result and may be null. Escape closes
        /// the window and Ctrl+F selects the keyword box. These key handlers fire even when a child
        /// control has focus because InitializeComponent sets KeyPreview.
        /// </summary>
        public FormSearch(Action<int> onOpenFile)
        {
            InitializeComponent();
            _onOpenFile = onOpenFile;
            Load += FormSearch_Load;
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape) { Close(); return; }
                if (e.Control && e.KeyCode == Keys.F) { txtKeyword.Focus(); txtKeyword.SelectAll(); e.Handled = true; return; }
            };
        }

        /// <summary>
        /// CurrentNode, InitialQuery and AutoRun are read only here, so they must be set before the
        /// form loads. The date pickers default to a five-year window ending today, and the subtree
        /// check box appears only when a node was given.
        /// </summary>
        private void FormSearch_Load(object sender, EventArgs e)
        {
            dtpFrom.Value = DateTime.Today.AddYears(-5);
            dtpTo.Value = DateTime.Today;
            chkLimitSubtree.Visible = CurrentNode != null;
            ReloadSavedSearches();

            if (!string.IsNullOrWhiteSpace(InitialQuery))
            {
                txtKeyword.Text = InitialQuery;
                txtKeyword.SelectAll();
            }
            txtKeyword.Focus();
            // Auto-run calls the click handler directly, so it goes through the same empty-keyword
            // check and threading as a user click.
            if (AutoRun && !string.IsNullOrWhiteSpace(txtKeyword.Text))
                btnSearch_Click(this, EventArgs.Empty);
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            string keyword = (txtKeyword.Text ?? string.Empty).Trim();
            // A keyword that is empty or only whitespace starts nothing and leaves the current
            // results in place.
            if (keyword.Length == 0) return;

            // Clearing _stop here means a Stop pressed during an earlier run does not block this
            // one. Any older worker still running is filtered out by the run id instead.
            _stop = false;
            long runId = Interlocked.Increment(ref _runId);

            btnSearch.Enabled = false;
            btnStop.Enabled = true;
            lvResults.Items.Clear();
            lblStatus.Text = "Searching…";

            // The context is copied on the UI thread so the worker never touches controls. To is
            // moved to 23:59:59 of the chosen day so the whole end day is included: picking 10
            // March gives an upper bound of 10 March 23:59:59. LimitSubtree also requires the box
            // to be visible, which happens only when CurrentNode was set.
            var ctx = new SearchContext
            {
                Keyword = keyword,
                IncludeContent = chkIncludeContent.Checked,
                UseFrom = chkUseFrom.Checked,
                From = dtpFrom.Value.Date,
                UseTo = chkUseTo.Checked,
                To = dtpTo.Value.Date.AddDays(1).AddSeconds(-1),
                ExtFilter = (txtExt.Text ?? string.Empty).Trim(),
                LimitSubtree = chkLimitSubtree.Visible && chkLimitSubtree.Checked,
                SubtreeRootFolderId = ExtractFolderId(CurrentNode),
                RunId = runId,
            };

            // The thread is a background thread, so a query still running does not keep the
            // process alive after the main threads end.
            _thread = new Thread(() => RunSearch(ctx)) { IsBackground = true, Name = "FormSearch.Run" };
            _thread.Start();
        }

        /// <summary>
        /// Stop does not interrupt the query. It only sets the flag, so the worker drops its rows
        /// when the query returns. The buttons are reset here at once.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            _stop = true;
            btnSearch.Enabled = true;
            btnStop.Enabled = false;
            lblStatus.Text = "Stopped";
        }

        /// <summary>
        /// Runs on the worker thread. Any exception from building or running the query leaves dt
        /// null, and the UI shows that the same way as zero rows.
        /// </summary>
        private void RunSearch(SearchContext ctx)
        {
            DataTable dt = null;
            try
            {
                string sql = BuildSearchSql(ctx);
                dt = Db.GetDataTable(sql);
            }
            catch (Exception)
            {
            }

            // Stale or stopped runs return without touching the UI. Their buttons were already
            // reset by Stop or now belong to the newer run.
            if (ctx.RunId != Interlocked.Read(ref _runId)) return;
            if (_stop) return;

            // Filling the rows happens on the UI thread. total is the row count returned by the
            // query, which BuildSearchSql caps at 500. The status line shows both the listed item
            // count and that total, so the two differ only if the loop broke early on _stop.
            InvokeIfNeeded(() =>
            {
                int total = (dt != null) ? dt.Rows.Count : 0;
                if (total == 0) {
                    lblStatus.Text = "No matches";
                    btnSearch.Enabled = true;
                    btnStop.Enabled = false;
                    return;
                }
                lvResults.BeginUpdate();
                try
                {
                    foreach (DataRow r in dt.Rows)
                    {
                        if (_stop) break;
                        var item = new ListViewItem(SafeStr(r["FileName"]));
                        item.SubItems.Add(SafeStr(r["FolderName"]));
                        item.SubItems.Add(FormatDate(r["FileDate"]));
                        item.SubItems.Add(FormatSize(r["FileSize"]));
                        item.SubItems.Add(SafeStr(r["Snippet"]));
                        // The Tag holds the FileId as an int, which lvResults_DoubleClick reads
                        // back.
                        item.Tag = SafeInt(r["FileId"]);
                        lvResults.Items.Add(item);
                    }
                }
                finally { lvResults.EndUpdate(); }
                lblStatus.Text = string.Format(Strings.Search_FoundFormat, lvResults.Items.Count, total);
                btnSearch.Enabled = true;
                btnStop.Enabled = false;
            });
        }

        /// <summary>
        /// Assembles one SQL statement as text with the values written in directly. With the SQLite
        /// provider it matches against the T_File_fts full-text table and sorts by rank. Otherwise
        /// it runs LIKE over three columns and sorts newest first. Both branches end their WHERE
        /// clause with the deleted-row check, so every optional clause after it can start with AND.
        /// </summary>
        private static string BuildSearchSql(SearchContext ctx)
        {
            bool fts = Db.DataProvider == "Microsoft.Data.Sqlite";
            string fts5Expr = ToFtsExpression(ctx.Keyword, ctx.IncludeContent);
            // The LIKE path only doubles quotes, so % and _ typed by the user keep their wildcard
            // meaning.
            string escaped = EscapeSqlLiteral(ctx.Keyword);

            var sb = new StringBuilder();

            // Optional CTE for subtree filter.
            if (ctx.LimitSubtree && ctx.SubtreeRootFolderId > 0)
            {
                // The recursive CTE collects the root folder id plus every descendant folder
                // reached through ParentFolder. A WITH clause has to come before the SELECT. The
                // matching IN filter further down uses the same condition, so the CTE is only
                // added when it is used. A folder id of 0 means no folder was found and leaves
                // both out.
                sb.Append("WITH RECURSIVE subtree(FolderId) AS ( ");
                sb.Append("  SELECT ").Append(ctx.SubtreeRootFolderId).Append(" ");
                sb.Append("  UNION ALL ");
                sb.Append("  SELECT f.FolderId FROM T_Folder f, subtree s WHERE f.ParentFolder = s.FolderId ");
                sb.Append(") ");
            }

            if (fts)
            {
                sb.Append("SELECT t.FileId AS FileId, t.FileName, t.FileDate, t.FileSize, t.FileExt, ");
                sb.Append("       coalesce(fol.FolderName, '') AS FolderName, ");
                // Column -1 lets FTS5 pick the best-matching column. Hits are wrapped in brackets,
                // cut text is marked with an ellipsis, and the snippet is limited to about eight
                // tokens.
                sb.Append("       snippet(T_File_fts, -1, '[', ']', '…', 8) AS Snippet ");
                sb.Append("FROM T_File_fts ");
                sb.Append("JOIN T_File   t   ON t.FileId    = T_File_fts.FileId ");
                sb.Append("LEFT JOIN T_Folder fol ON fol.FolderId = t.FolderId ");
                // ToFtsExpression has already doubled any quotes, so the expression can go
                // straight inside this literal.
                sb.Append("WHERE T_File_fts MATCH '").Append(fts5Expr).Append("' ");
                sb.Append("AND (t.DeletedAt IS NULL OR t.DeletedAt = '') ");
            }
            else
            {
                sb.Append("SELECT t.FileId AS FileId, t.FileName, t.FileDate, t.FileSize, t.FileExt, ");
                sb.Append("       coalesce(fol.FolderName, '') AS FolderName, ");
                // Without full-text search, the Match column shows the description, else the
                // summary, else the file name, whichever is first non-null.
                sb.Append("       coalesce(t.FileDesc, t.LocalSummary, t.FileName) AS Snippet ");
                sb.Append("FROM T_File t ");
                sb.Append("LEFT JOIN T_Folder fol ON fol.FolderId = t.FolderId ");
                sb.Append("WHERE (t.FileName LIKE '%").Append(escaped).Append("%' ");
                sb.Append("   OR  t.FileDesc LIKE '%").Append(escaped).Append("%' ");
                sb.Append("   OR  t.LocalSummary LIKE '%").Append(escaped).Append("%') ");
                sb.Append("AND (t.DeletedAt IS NULL OR t.DeletedAt = '') ");
            }

            if (ctx.LimitSubtree && ctx.SubtreeRootFolderId > 0)
                sb.Append("AND t.FolderId IN (SELECT FolderId FROM subtree) ");

            // The bounds are written in yyyy-MM-dd HH:mm:ss form, so FileDate is compared against
            // text in that layout.
            if (ctx.UseFrom)
                sb.Append("AND t.FileDate >= '").Append(ctx.From.ToString("yyyy-MM-dd HH:mm:ss")).Append("' ");
            if (ctx.UseTo)
                sb.Append("AND t.FileDate <= '").Append(ctx.To.ToString("yyyy-MM-dd HH:mm:ss")).Append("' ");

            string extClause = BuildExtClause(ctx.ExtFilter);
            if (extClause.Length > 0)
                sb.Append("AND ").Append(extClause).Append(" ");

            // rank is the FTS5 relevance column. LIMIT 500 caps both paths.
            sb.Append(fts ? "ORDER BY rank " : "ORDER BY t.FileDate DESC ");
            sb.Append("LIMIT 500");
            return sb.ToString();
        }

        /// <summary>
        /// Convert a free keyword into an FTS5 expression. Each whitespace-separated term
        /// becomes a prefix-match (word*) AND'd together. Column scopes the match unless
        /// includeContent is on, in which case we search every column.
        /// </summary>
        private static string ToFtsExpression(string keyword, bool includeContent)
        {
            // For example, "report q3" with content off becomes `{FileName FileDesc LocalSummary}
            // : "report"* AND {FileName FileDesc LocalSummary} : "q3"*`.
            string[] terms = keyword.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // A keyword made only of spaces or tabs gives an empty expression.
            if (terms.Length == 0) return string.Empty;

            var parts = new System.Collections.Generic.List<string>(terms.Length);
            foreach (string t in terms)
            {
                // FTS5 strips most punctuation in unicode61 anyway; alpha/digits stay.
                var b = new StringBuilder(t.Length);
                foreach (char c in t)
                    if (char.IsLetterOrDigit(c) || c == '.' || c == '_')
                        b.Append(c);
                // Terms left empty after the character filter are dropped, so "- a" keeps only the
                // "a" term.
                if (b.Length == 0) continue;

                // Quoted, so a term with "." or "_" is one phrase and not an FTS5 syntax error.
                string safe = "\"" + b.ToString() + "\"*";
                if (!includeContent)
                {
                    // The column filter limits each term to those three columns on its own. The
                    // AND join means every term must match somewhere among them.
                    parts.Add("{FileName FileDesc LocalSummary} : " + safe);
                }
                else
                {
                    parts.Add(safe);
                }
            }
            // The result is placed inside a single-quoted SQL literal in BuildSearchSql.
            return EscapeSqlLiteral(string.Join(" AND ", parts));
        }

        /// <summary>'.pdf, .docx' → "t.FileExt = '.pdf' OR t.FileExt = '.docx'".</summary>
        private static string BuildExtClause(string raw)
        {
            // Splits on commas, semicolons and spaces and adds a missing leading dot, so
            // "pdf;docx" gives (t.FileExt = '.pdf' OR t.FileExt = '.docx'). The parentheses stop
            // the OR group from mixing with the surrounding ANDs.
            if (string.IsNullOrWhiteSpace(raw)) return string.Empty;
            string[] tokens = raw.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var parts = new System.Collections.Generic.List<string>(tokens.Length);
            foreach (string t in tokens)
            {
                string v = t.Trim();
                if (v.Length == 0) continue;
                if (!v.StartsWith(".")) v = "." + v;
                parts.Add("t.FileExt = '" + EscapeSqlLiteral(v) + "'");
            }
            return parts.Count == 0 ? string.Empty : "(" + string.Join(" OR ", parts) + ")";
        }

        /// <summary>
        /// Doubles single quotes so the text can sit inside a quoted SQL literal. null becomes
        /// empty.
        /// </summary>
        private static string EscapeSqlLiteral(string s) => (s ?? string.Empty).Replace("'", "''");

        /// <summary>
        /// Walks from the node toward the root and returns the Id of the first DocNodeData tag.
        /// Nodes tagged FileDocNodeData that have a parent are skipped, so a right-clicked file
        /// resolves to its folder. A file node with no parent is not skipped and is tested like any
        /// other node. Returning 0 turns the subtree filter off.
        /// </summary>
        private static int ExtractFolderId(TreeNode node)
        {
            if (node == null) return 0;
            for (TreeNode cur = node; cur != null; cur = cur.Parent)
            {
                if (cur.Tag is FileDocNodeData && cur.Parent != null) continue;
                if (cur.Tag is DocNodeData dn) return dn.Id;
            }
            return 0;
        }

        // ---------------- saved searches ----------------

        private void ReloadSavedSearches()
        {
            // Any query error leaves the combo with only the (none) entry.
            try
            {
                _savedSearches = BusinessClass.Instance.TableFile.GetDataTable(
                    "SELECT SavedSearchId, Name, Query, Filters FROM T_SavedSearch ORDER BY Name");
            }
            catch (Exception)
            {
                _savedSearches = null;
            }

            cmbSaved.Items.Clear();
            cmbSaved.Items.Add("(none)");
            if (_savedSearches != null)
                foreach (DataRow r in _savedSearches.Rows)
                    cmbSaved.Items.Add(SafeStr(r["Name"]));
            // Setting index 0 raises SelectedIndexChanged. With idx -1, that handler just disables
            // Delete and leaves the filters alone.
            cmbSaved.SelectedIndex = 0;
            btnDeleteSearch.Enabled = false;
        }

        /// <summary>
        /// Combo index 0 is the (none) entry, so entry k maps to row k-1 of _savedSearches. Both
        /// come from the same load, so their order matches. Picking a saved search fills the
        /// controls but does not run it.
        /// </summary>
        private void cmbSaved_SelectedIndexChanged(object sender, EventArgs e)
        {
            int idx = cmbSaved.SelectedIndex - 1; // - 1 because index 0 = "(none)"
            btnDeleteSearch.Enabled = idx >= 0;
            if (idx < 0 || _savedSearches == null || idx >= _savedSearches.Rows.Count) return;

            DataRow r = _savedSearches.Rows[idx];
            txtKeyword.Text = SafeStr(r["Query"]);
            ApplyFiltersJson(SafeStr(r["Filters"]));
        }

        private void btnSaveSearch_Click(object sender, EventArgs e)
        {
            // The prompt starts with the query text as the suggested name.
            string q = (txtKeyword.Text ?? string.Empty).Trim();
            if (q.Length == 0) return;
            string name = PromptForName(q);
            if (string.IsNullOrWhiteSpace(name)) return;

            try
            {
                // CreatedAt is stored as a UTC round-trip ("o") timestamp string. Saving under an
                // existing name replaces that entry by deleting it before the insert.
                var data = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "Name", name.Trim() },
                    { "Query", q },
                    { "Filters", BuildFiltersJson() },
                    { "CreatedAt", DateTime.UtcNow.ToString("o") },
                };
                // Upsert by Name (delete existing then insert).
                BusinessClass.Instance.TableFile.GetDataTable(
                    "DELETE FROM T_SavedSearch WHERE Name = '" + EscapeSqlLiteral(name.Trim()) + "'");
                Db.Update(
                    "INSERT INTO T_SavedSearch (Name, Query, Filters, CreatedAt) VALUES ('" +
                    EscapeSqlLiteral(name.Trim()) + "', '" +
                    EscapeSqlLiteral(q) + "', '" +
                    EscapeSqlLiteral((string)data["Filters"]) + "', '" +
                    EscapeSqlLiteral((string)data["CreatedAt"]) + "')");
                // Reloading rebuilds the combo and resets it to (none).
                ReloadSavedSearches();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Save failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes by the SavedSearchId of the row behind the selected entry. Ids of 0 or less are
        /// ignored, and SafeInt also returns 0 for values it cannot read.
        /// </summary>
        private void btnDeleteSearch_Click(object sender, EventArgs e)
        {
            int idx = cmbSaved.SelectedIndex - 1;
            if (idx < 0 || _savedSearches == null || idx >= _savedSearches.Rows.Count) return;
            int id = SafeInt(_savedSearches.Rows[idx]["SavedSearchId"]);
            if (id <= 0) return;
            try
            {
                Db.Update("DELETE FROM T_SavedSearch WHERE SavedSearchId = " + id);
                ReloadSavedSearches();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Delete failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes keys with no space after the colon, which the key matching in JsonBool and
        /// JsonStr depends on. Dates are written as yyyy-MM-dd, the exact format ApplyFiltersJson
        /// parses. Only the subtree flag is stored, not the folder.
        /// </summary>
        private string BuildFiltersJson()
        {
            // Hand-rolled — the column is a free-form JSON string.
            var sb = new StringBuilder();
            sb.Append("{");
            sb.Append("\"includeContent\":").Append(chkIncludeContent.Checked ? "true" : "false");
            sb.Append(",\"useFrom\":").Append(chkUseFrom.Checked ? "true" : "false");
            sb.Append(",\"from\":\"").Append(dtpFrom.Value.ToString("yyyy-MM-dd")).Append("\"");
            sb.Append(",\"useTo\":").Append(chkUseTo.Checked ? "true" : "false");
            sb.Append(",\"to\":\"").Append(dtpTo.Value.ToString("yyyy-MM-dd")).Append("\"");
            sb.Append(",\"ext\":\"").Append(((txtExt.Text ?? string.Empty).Replace("\"", "\\\""))).Append("\"");
            sb.Append(",\"limitSubtree\":").Append(chkLimitSubtree.Checked ? "true" : "false");
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Missing keys fall back to defaults: includeContent to true, the other flags to false. A
        /// bad or missing date keeps the picker's current value, while a missing ext clears the
        /// box. limitSubtree is set even when that box is hidden, but a search only honours it
        /// while the box is visible.
        /// </summary>
        private void ApplyFiltersJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            // Bare minimum: scan for known keys and pluck values.
            chkIncludeContent.Checked = JsonBool(json, "includeContent", true);
            chkUseFrom.Checked = JsonBool(json, "useFrom", false);
            chkUseTo.Checked = JsonBool(json, "useTo", false);
            chkLimitSubtree.Checked = JsonBool(json, "limitSubtree", false);
            string from = JsonStr(json, "from");
            string to = JsonStr(json, "to");
            if (DateTime.TryParseExact(from, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var df)) dtpFrom.Value = df;
            if (DateTime.TryParseExact(to, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt2)) dtpTo.Value = dt2;
            txtExt.Text = JsonStr(json, "ext");
        }

        /// <summary>
        /// Finds "key": and compares the literal right after the colon. For useTo, idx points at
        /// the opening quote, and start = idx + 5 + 3 lands just past the colon.
        /// </summary>
        private static bool JsonBool(string json, string key, bool fallback)
        {
            int idx = json.IndexOf("\"" + key + "\":");
            if (idx < 0) return fallback;
            int start = idx + key.Length + 3;
            if (start + 4 <= json.Length && json.Substring(start, 4) == "true") return true;
            if (start + 5 <= json.Length && json.Substring(start, 5) == "false") return false;
            return fallback;
        }

        /// <summary>
        /// Returns the text between the value's opening quote and the next double quote. start =
        /// idx + key.Length + 4 skips the key's two quotes, the colon and the value's opening
        /// quote. An empty value gives end == start and returns empty.
        /// </summary>
        private static string JsonStr(string json, string key)
        {
            int idx = json.IndexOf("\"" + key + "\":\"");
            if (idx < 0) return string.Empty;
            int start = idx + key.Length + 4;
            int end = json.IndexOf('"', start);
            if (end <= start) return string.Empty;
            return json.Substring(start, end - start);
        }

        /// <summary>
        /// Modal dialog built in code. It returns the typed text on OK, possibly blank, which the
        /// caller rejects, and null on Cancel or close. The text is read before the using block
        /// disposes the dialog.
        /// </summary>
        private static string PromptForName(string defaultName)
        {
            using (var dlg = new Form())
            {
                dlg.Text = "Save search";
                dlg.Width = 360;
                dlg.Height = 140;
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.MaximizeBox = false;
                dlg.MinimizeBox = false;
                dlg.StartPosition = FormStartPosition.CenterParent;
                Label lbl = new Label { Text = "Name:", Left = 12, Top = 18, Width = 60, AutoSize = true };
                TextBox txt = new TextBox { Left = 70, Top = 14, Width = 260, Text = defaultName };
                Button ok = new Button { Text = "OK", Left = 174, Top = 56, Width = 75, DialogResult = DialogResult.OK };
                Button cancel = new Button { Text = "Cancel", Left = 255, Top = 56, Width = 75, DialogResult = DialogResult.Cancel };
                dlg.Controls.AddRange(new Control[] { lbl, txt, ok, cancel });
                dlg.AcceptButton = ok;
                dlg.CancelButton = cancel;
                return dlg.ShowDialog() == DialogResult.OK ? txt.Text : null;
            }
        }

        /// <summary>
        /// Only a positive int tag opens a file, and the action is the one given to the
        /// constructor.
        /// </summary>
        private void lvResults_DoubleClick(object sender, EventArgs e)
        {
            if (lvResults.SelectedItems.Count == 0) return;
            object tag = lvResults.SelectedItems[0].Tag;
            int fileId = (tag is int i) ? i : 0;
            if (fileId <= 0) return;
            _onOpenFile?.Invoke(fileId);
        }

        /// <summary>
        /// Posts the worker's update to the UI thread with BeginInvoke, so the worker does not wait
        /// for it to finish. It skips the call once the form is disposed or has no handle, and
        /// ignores exceptions thrown while posting.
        /// </summary>
        private void InvokeIfNeeded(Action a)
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                if (InvokeRequired) BeginInvoke(a);
                else a();
            }
            catch (Exception) { /* window closed */ }
        }

        /// <summary>
        /// null and DBNull both read as empty.
        /// </summary>
        private static string SafeStr(object v) => v == null || v == DBNull.Value ? string.Empty : v.ToString();
        /// <summary>
        /// long values inside the int range convert directly, and any other value goes through its
        /// text. null, DBNull, out-of-range and unparseable values give 0.
        /// </summary>
        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int i) return i;
            if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            return int.TryParse(v.ToString(), out int r) ? r : 0;
        }
        /// <summary>
        /// Shows the date part in the current culture. Text that does not parse is shown unchanged.
        /// </summary>
        private static string FormatDate(object v)
        {
            string s = SafeStr(v);
            if (string.IsNullOrEmpty(s)) return string.Empty;
            return DateTime.TryParse(s, out DateTime d) ? d.ToShortDateString() : s;
        }
        /// <summary>
        /// Uses 1024-based units, with one decimal up to MB and two for GB. For example, 1536 gives
        /// 1536/1024 = 1.5 KB, and 5000000 gives 5000000/1048576 ≈ 4.8 MB. Zero, negative and
        /// unparseable sizes show blank.
        /// </summary>
        private static string FormatSize(object v)
        {
            long n = long.TryParse(SafeStr(v), out long x) ? x : 0;
            if (n <= 0) return string.Empty;
            if (n < 1024) return n.ToString() + " B";
            if (n < 1024 * 1024) return (n / 1024.0).ToString("0.#") + " KB";
            if (n < 1024 * 1024 * 1024) return (n / 1048576.0).ToString("0.#") + " MB";
            return (n / 1073741824.0).ToString("0.##") + " GB";
        }

        /// <summary>
        /// Holds the values that RunSearch and BuildSearchSql need. It is filled once on the UI
        /// thread before the worker starts and is only read after that.
        /// </summary>
        private sealed class SearchContext
        {
            public string Keyword;
            public bool IncludeContent;
            public bool UseFrom;
            public DateTime From;
            public bool UseTo;
            public DateTime To;
            public string ExtFilter;
            public bool LimitSubtree;
            public int SubtreeRootFolderId;
            public long RunId;
        }
    }

    partial class FormSearch
    {
        /// <summary>
        /// Disposed together with the form when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel panTop;
        private System.Windows.Forms.Label lblKeyword;
        private System.Windows.Forms.TextBox txtKeyword;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Button btnStop;

        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.DateTimePicker dtpFrom;
        private System.Windows.Forms.CheckBox chkUseFrom;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.DateTimePicker dtpTo;
        private System.Windows.Forms.CheckBox chkUseTo;
        private System.Windows.Forms.Label lblExt;
        private System.Windows.Forms.TextBox txtExt;
        private System.Windows.Forms.CheckBox chkIncludeContent;
        private System.Windows.Forms.CheckBox chkLimitSubtree;

        private System.Windows.Forms.Label lblSaved;
        private System.Windows.Forms.ComboBox cmbSaved;
        private System.Windows.Forms.Button btnSaveSearch;
        private System.Windows.Forms.Button btnDeleteSearch;

        private System.Windows.Forms.ListView lvResults;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colFolder;
        private System.Windows.Forms.ColumnHeader colModified;
        private System.Windows.Forms.ColumnHeader colSize;
        private System.Windows.Forms.ColumnHeader colSnippet;

        private System.Windows.Forms.Panel panBottom;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnClose;

        /// <summary>
        /// Disposes the component container only on an explicit dispose, then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout in code: a top filter panel, a bottom status bar and a list that fills
        /// the rest. The list is added before the two docked panels, so the panels take their edges
        /// first and the list fills what remains. AcceptButton makes Enter run a search, and
        /// KeyPreview routes keys to the form's KeyDown handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(FormSearch));
            this.panTop = new System.Windows.Forms.Panel();
            this.lblKeyword = new System.Windows.Forms.Label();
            this.txtKeyword = new System.Windows.Forms.TextBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.lblFrom = new System.Windows.Forms.Label();
            this.dtpFrom = new System.Windows.Forms.DateTimePicker();
            this.chkUseFrom = new System.Windows.Forms.CheckBox();
            this.lblTo = new System.Windows.Forms.Label();
            this.dtpTo = new System.Windows.Forms.DateTimePicker();
            this.chkUseTo = new System.Windows.Forms.CheckBox();
            this.lblExt = new System.Windows.Forms.Label();
            this.txtExt = new System.Windows.Forms.TextBox();
            this.chkIncludeContent = new System.Windows.Forms.CheckBox();
            this.chkLimitSubtree = new System.Windows.Forms.CheckBox();
            this.lblSaved = new System.Windows.Forms.Label();
            this.cmbSaved = new System.Windows.Forms.ComboBox();
            this.btnSaveSearch = new System.Windows.Forms.Button();
            this.btnDeleteSearch = new System.Windows.Forms.Button();
            this.lvResults = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colFolder = new System.Windows.Forms.ColumnHeader();
            this.colModified = new System.Windows.Forms.ColumnHeader();
            this.colSize = new System.Windows.Forms.ColumnHeader();
            this.colSnippet = new System.Windows.Forms.ColumnHeader();
            this.panBottom = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();

            this.panTop.SuspendLayout();
            this.panBottom.SuspendLayout();
            this.SuspendLayout();

            // panTop layout
            this.panTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panTop.Height = 140;
            this.panTop.Padding = new System.Windows.Forms.Padding(8);
            this.panTop.Controls.Add(this.lblKeyword);
            this.panTop.Controls.Add(this.txtKeyword);
            this.panTop.Controls.Add(this.btnSearch);
            this.panTop.Controls.Add(this.btnStop);
            this.panTop.Controls.Add(this.lblFrom);
            this.panTop.Controls.Add(this.dtpFrom);
            this.panTop.Controls.Add(this.chkUseFrom);
            this.panTop.Controls.Add(this.lblTo);
            this.panTop.Controls.Add(this.dtpTo);
            this.panTop.Controls.Add(this.chkUseTo);
            this.panTop.Controls.Add(this.lblExt);
            this.panTop.Controls.Add(this.txtExt);
            this.panTop.Controls.Add(this.chkIncludeContent);
            this.panTop.Controls.Add(this.chkLimitSubtree);
            this.panTop.Controls.Add(this.lblSaved);
            this.panTop.Controls.Add(this.cmbSaved);
            this.panTop.Controls.Add(this.btnSaveSearch);
            this.panTop.Controls.Add(this.btnDeleteSearch);

            this.lblKeyword.AutoSize = true; this.lblKeyword.Location = new System.Drawing.Point(12, 14);
            this.lblKeyword.Text = "Search:";
            this.txtKeyword.Location = new System.Drawing.Point(72, 10);
            this.txtKeyword.Width = 420;
            this.txtKeyword.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top;
            this.btnSearch.Location = new System.Drawing.Point(500, 8); this.btnSearch.Size = new System.Drawing.Size(80, 25);
            this.btnSearch.Text = "Search"; this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            this.btnStop.Location = new System.Drawing.Point(586, 8); this.btnStop.Size = new System.Drawing.Size(60, 25);
            this.btnStop.Text = "Stop"; this.btnStop.UseVisualStyleBackColor = true; this.btnStop.Enabled = false;
            this.btnStop.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);

            this.chkUseFrom.AutoSize = true; this.chkUseFrom.Location = new System.Drawing.Point(12, 44);
            this.chkUseFrom.Text = "From";
            this.dtpFrom.Location = new System.Drawing.Point(80, 40); this.dtpFrom.Width = 130;
            this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.chkUseTo.AutoSize = true; this.chkUseTo.Location = new System.Drawing.Point(220, 44);
            this.chkUseTo.Text = "To";
            this.dtpTo.Location = new System.Drawing.Point(270, 40); this.dtpTo.Width = 130;
            this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.lblExt.AutoSize = true; this.lblExt.Location = new System.Drawing.Point(410, 44);
            this.lblExt.Text = "Ext:";
            this.txtExt.Location = new System.Drawing.Point(450, 40); this.txtExt.Width = 100;
            new ToolTip().SetToolTip(this.txtExt, ".pdf, .docx");
            this.lblFrom.Visible = false; this.lblTo.Visible = false; // labels redundant when checkbox has the text

            this.chkIncludeContent.AutoSize = true; this.chkIncludeContent.Location = new System.Drawing.Point(12, 72);
            this.chkIncludeContent.Text = "Include file content"; this.chkIncludeContent.Checked = true;
            this.chkLimitSubtree.AutoSize = true; this.chkLimitSubtree.Location = new System.Drawing.Point(170, 72);
            this.chkLimitSubtree.Text = "Limit to current folder";

            this.lblSaved.AutoSize = true; this.lblSaved.Location = new System.Drawing.Point(12, 102);
            this.lblSaved.Text = "Saved:";
            this.cmbSaved.Location = new System.Drawing.Point(72, 99); this.cmbSaved.Width = 280;
            this.cmbSaved.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSaved.SelectedIndexChanged += new System.EventHandler(this.cmbSaved_SelectedIndexChanged);
            this.btnSaveSearch.Location = new System.Drawing.Point(360, 98); this.btnSaveSearch.Size = new System.Drawing.Size(80, 25);
            this.btnSaveSearch.Text = "Save..."; this.btnSaveSearch.UseVisualStyleBackColor = true;
            this.btnSaveSearch.Click += new System.EventHandler(this.btnSaveSearch_Click);
            this.btnDeleteSearch.Location = new System.Drawing.Point(446, 98); this.btnDeleteSearch.Size = new System.Drawing.Size(60, 25);
            this.btnDeleteSearch.Text = "Delete"; this.btnDeleteSearch.UseVisualStyleBackColor = true; this.btnDeleteSearch.Enabled = false;
            this.btnDeleteSearch.Click += new System.EventHandler(this.btnDeleteSearch_Click);

            // lvResults
            this.lvResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvResults.View = System.Windows.Forms.View.Details;
            this.lvResults.FullRowSelect = true;
            this.lvResults.GridLines = true;
            this.lvResults.MultiSelect = false;
            this.lvResults.HideSelection = false;
            this.lvResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.colName, this.colFolder, this.colModified, this.colSize, this.colSnippet });
            this.lvResults.DoubleClick += new System.EventHandler(this.lvResults_DoubleClick);
            this.colName.Text = "Name"; this.colName.Width = 220;
            this.colFolder.Text = "Folder"; this.colFolder.Width = 160;
            this.colModified.Text = "Modified"; this.colModified.Width = 110;
            this.colSize.Text = "Size"; this.colSize.Width = 80; this.colSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colSnippet.Text = "Match"; this.colSnippet.Width = 360;

            // panBottom
            this.panBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panBottom.Height = 32;
            this.panBottom.Padding = new System.Windows.Forms.Padding(8, 6, 8, 6);
            this.panBottom.Controls.Add(this.lblStatus);
            this.panBottom.Controls.Add(this.btnClose);
            this.lblStatus.AutoSize = true; this.lblStatus.Location = new System.Drawing.Point(12, 9);
            this.lblStatus.Text = "";
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Size = new System.Drawing.Size(80, 25);
            this.btnClose.Text = "Close"; this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += (s, e) => this.Close();

            // form
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(960, 560);
            this.MinimumSize = new System.Drawing.Size(720, 400);
            this.KeyPreview = true;
            this.AcceptButton = this.btnSearch;
            this.Controls.Add(this.lvResults);
            this.Controls.Add(this.panTop);
            this.Controls.Add(this.panBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            try { this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon"); } catch { }
            this.MaximizeBox = true;
            this.Name = "FormSearch";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            try { resources.ApplyResources(this, "$this"); } catch { }

            // Reposition close button on resize.
            this.panBottom.Resize += (s, e) =>
                this.btnClose.Location = new System.Drawing.Point(this.panBottom.Width - this.btnClose.Width - 12, 3);
            // Search and Stop keep to the panel's real right edge (Mono took their anchors from the
            // panel's default width), and the keyword box ends before them.
            this.panTop.Resize += (s, e) =>
            {
                this.btnStop.Left = this.panTop.Width - this.btnStop.Width - 12;
                this.btnSearch.Left = this.btnStop.Left - this.btnSearch.Width - 6;
                this.txtKeyword.Width = this.btnSearch.Left - this.txtKeyword.Left - 8;
            };

            this.panBottom.ResumeLayout(false);
            this.panBottom.PerformLayout();
            this.panTop.ResumeLayout(false);
            this.panTop.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
