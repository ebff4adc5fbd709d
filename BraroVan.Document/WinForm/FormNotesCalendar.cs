/*
 * Shows a month calendar beside a list of the files dated on the selected day. ReloadMonth queries
 * files whose FileDate falls in the displayed month, padded by seven days on each side. It filters
 * them by note extension and keyword, then groups the rows by day in _byDay. The calendar's
 * DayQueryInfo handler reads that map to label and shade day cells, and ShowDay reads it to fill
 * the list. Double-clicking a row passes its file id to the caller's openFile callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;
using Pabo.Calendar;
using MonthCalendar = Pabo.Calendar.MonthCalendar;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// 日历备忘：左侧月历（农历/节假日/有文档日 高亮），右侧所选日期的备忘条目
    /// （.rtf、.md、.txt）。支持关键字搜索缩小范围。
    /// </summary>
    public class FormNotesCalendar : Form
    {

        #region Constructors

        public FormNotesCalendar(Action<int> openFile, Action quickAddEvent = null)
        {
            _openFile = openFile;
            _quickAddEvent = quickAddEvent;
            InitializeComponent();
            // Layout and loading wait for Load, when the split container has its real width; the
            // try covers splitter values that don't fit. With a 980-pixel client width the
            // splitter lands at 686, leaving roughly 290 pixels for the list panel, above the 260
            // minimum.
            Load += (_, _) =>
            {
                try
                {
                    // 先校正右侧容器与分割比例
                    _split.SplitterDistance = (int)(_split.ClientSize.Width * 0.7);
                    _split.Panel2MinSize = 260;
                }
                catch { }
                // ActiveMonth is set before ReloadMonth because ReloadMonth reads it to choose the
                // query window.
                _calendar.ActiveMonth.Year = DateTime.Now.Year;
                _calendar.ActiveMonth.Month = DateTime.Now.Month;
                ReloadMonth();
                // 高亮今天并自动显示今天的备忘条目
                try { _calendar.SelectDate(DateTime.Now); } catch { }
                // ShowDay is called directly, so today's list is filled even if SelectDate throws.
                ShowDay(DateTime.Now);
            };
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The month change, pressing Enter in the search box and toggling the notes-only box each
        /// rebuild _byDay through ReloadMonth.
        /// </summary>
        private void InitializeComponent()
        {
            Text = Strings.NotesCalendar_Title;
            ClientSize = new Size(980, 560);
            MinimumSize = new Size(720, 420);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;

            _split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.None };

            _calendar = new MonthCalendar
            {
                Dock = DockStyle.Fill,
                ShowWeeknumbers = true, // 显示周次，便于快速定位所在周
                Theme = true,
            };
            _calendar.DayQueryInfo += Calendar_DayQueryInfo;
            _calendar.DaySelected += Calendar_DaySelected;
            _calendar.MonthChanged += (s, e) =>
            {
                ReloadMonth();
            };
            // Day-cell context menu: a right click selects the day, then offers the quick event.
            var dayMenu = new ContextMenuStrip();
            dayMenu.Items.Add(Strings.QuickEvent_Title, null, (_, _) => _quickAddEvent?.Invoke());
            _calendar.ContextMenuStrip = dayMenu;
            _split.Panel1.Controls.Add(_calendar);

            // 右侧顶部筛选区
            var top = new Panel { Dock = DockStyle.Top, Height = 64, Padding = new Padding(8, 8, 8, 0) };
            var lblSearch = new Label
            {
                Text = Strings.NotesCalendar_SearchLabel,
                AutoSize = true,
                Location = new Point(8, 12)
            };
            _txtSearch = new TextBox
            {
                Location = new Point(60, 8),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            _txtSearch.Width = 280;
            _txtSearch.KeyDown += (_, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; ReloadMonth(); } };
            _chkNotesOnly = new CheckBox
            {
                Text = Strings.NotesCalendar_NotesOnly,
                Checked = true,
                AutoSize = true,
                Location = new Point(60, 36)
            };
            _chkNotesOnly.CheckedChanged += (_, _) => ReloadMonth();
            top.Controls.Add(lblSearch);
            top.Controls.Add(_txtSearch);
            top.Controls.Add(_chkNotesOnly);

            _list = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false
            };
            _list.Columns.Add(Strings.NotesCalendar_Col_Name, 160);
            _list.Columns.Add(Strings.NotesCalendar_Col_Folder, 110);
            _list.Columns.Add(Strings.NotesCalendar_Col_Date, 80);
            _list.DoubleClick += (_, _) =>
            {
                if (_list.SelectedItems.Count == 0) return;
                if (_list.SelectedItems[0].Tag is int fileId && fileId > 0)
                {
                    try { _openFile?.Invoke(fileId); } catch { }
                }
            };

            _emptyHint = new Label
            {
                Text = Strings.NotesCalendar_DayEmpty,
                Dock = DockStyle.Bottom,
                Height = 22,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(8, 0, 0, 0),
                ForeColor = SystemColors.GrayText,
                Visible = false
            };
            _split.Panel2.Controls.Add(_list);
            _split.Panel2.Controls.Add(_emptyHint);
            _split.Panel2.Controls.Add(top);

            Controls.Add(_split);
        }

        /// <summary>
        /// 重载当前展示月的日期范围（前后各留一周，确保月历跨月日格也能标出）及条目分布。
        /// </summary>
        private void ReloadMonth()
        {
            // Cleared first so that a failed query leaves no stale day marks.
            _byDay.Clear();
            try
            {
                int y = _calendar.ActiveMonth.Year;
                int m = _calendar.ActiveMonth.Month;
                // 跨月日格也精确高亮：拉取可见窗口 [首日 - 7, 末日 + 7) 的全部备忘日
                var start = new DateTime(y, m, 1).AddDays(-7);
                // The end is exclusive; a 30-day month gives a 7 + 30 + 7 = 44-day window.
                var end = new DateTime(y, m, 1).AddMonths(1).AddDays(7);

                var pars = new Dictionary<DataColumn, object>
                {
                    [new DataColumn("StartDate", typeof(DateTime))] = start,
                    [new DataColumn("EndDate", typeof(DateTime))] = end
                };

                var dt = BusinessClass.Instance.TableFile.GetDataTable(
                    "select t.FileId, t.FileName, t.FileDate, t.FileExt, t.FileDesc, " +
                    "       f.FolderName " +
                    "from T_File t left join T_Folder f on f.FolderId = t.FolderId " +
                    "where t.FileDate >= @StartDate and t.FileDate < @EndDate " +
                    "  and (t.DeletedAt is null or t.DeletedAt = '')",
                    pars);
                // Still refreshes, so the calendar and list reflect the now-empty map.
                if (dt == null)
                {
                    RefreshAfterReload();
                    return;
                }
                // 关键字搜索：优先走 FTS5 全文索引（Sqlite），否则回退内存 Contains
                var matchedIds = QueryKeywordMatches(_txtSearch.Text);
                bool notesOnly = _chkNotesOnly.Checked;
                // A whitespace-only search counts as no keyword.
                string kw = (_txtSearch.Text ?? "").Trim().ToLowerInvariant();

                foreach (DataRow r in dt.Rows)
                {
                    var ext = Convert.ToString(r["FileExt"]) ?? "";
                    // The extension comparison ignores case, and the stored FileExt must include
                    // the leading dot to match.
                    if (notesOnly && !_noteExts.Contains(ext)) continue;
                    if (kw.Length > 0)
                    {
                        if (matchedIds != null)
                        {
                            if (!matchedIds.Contains(SafeInt(r["FileId"]))) continue;
                        }
                        else
                        {
                            // Unlike the FTS path, which joins words with AND, the fallback
                            // matches the whole trimmed keyword as one substring, so "team
                            // meeting" must appear as that exact phrase.
                            var text = (Convert.ToString(r["FileName"]) + "\n" + Convert.ToString(r["FileDesc"])).ToLowerInvariant();
                            if (!text.Contains(kw)) continue;
                        }
                    }
                    // Parsing the string form accepts both DateTime and text values; rows with
                    // unparsable dates are skipped, and .Date drops the time so each row lands
                    // under its day.
                    if (DateTime.TryParse(Convert.ToString(r["FileDate"]), out var dv))
                    {
                        var k = dv.Date;
                        if (!_byDay.TryGetValue(k, out var list)) _byDay[k] = list = new List<DataRow>();
                        list.Add(r);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Also reached after an exception, so the view always matches _byDay.
            RefreshAfterReload();
        }

        private void RefreshAfterReload()
        {
            // The repaint makes DayQueryInfo read the rebuilt map, and the selected day is shown
            // again so the list follows the new filters.
            try { _calendar.Refresh(); } catch { }
            // 若当前有选中日，刷新列表
            if (_calendar.SelectedDates.Count > 0)
                ShowDay(_calendar.SelectedDates[0]);
            else
                _list.Items.Clear();
        }

        /// <summary>
        /// 用 SQLite FTS5 做关键字全文检索，返回命中的 FileId 集合。
        /// 非 Sqlite、索引表不存在或查询失败时返回 null → 调用方回退内存 Contains 匹配。
        /// </summary>
        private static HashSet<int> QueryKeywordMatches(string keyword)
        {
            keyword = (keyword ?? "").Trim();
            if (keyword.Length == 0) return null;
            // Only the SQLite provider is assumed to have the T_File_fts table.
            if (Db.DataProvider != "Microsoft.Data.Sqlite") return null;
            try
            {
                var expr = ToFtsExpression(keyword);
                if (expr.Length == 0) return null;
                // The expression sits inside a SQL string literal, quoted by ToFtsExpression.
                var dt = Db.GetDataTable("SELECT FileId FROM T_File_fts WHERE T_File_fts MATCH '" + expr + "'");
                var set = new HashSet<int>();
                if (dt != null)
                    foreach (DataRow r in dt.Rows) set.Add(SafeInt(r["FileId"]));
                return set;
            }
            catch { return null; } // 索引缺失/FTS5 未编译进来 → 回退
        }

        /// <summary>把用户输入转成安全的 FTS5 MATCH 表达式：每个空白分词去掉标点后加 * 前缀匹配。</summary>
        private static string ToFtsExpression(string keyword)
        {
            // Only spaces and tabs split words. For "foo-bar baz", the hyphen is dropped, giving
            // "foobar* AND baz*".
            var words = keyword.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var terms = new List<string>(words.Length);
            foreach (var w in words)
            {
                var sb = new StringBuilder();
                foreach (var ch in w)
                    if (char.IsLetterOrDigit(ch) || ch == '.' || ch == '_') sb.Append(ch);
                // Words left with no kept characters are skipped; if every word is skipped, the
                // result is empty and the caller falls back to substring matching.
                if (sb.Length > 0) terms.Add(sb + "*");
            }
            // MATCH 位于 SQL 字符串字面量内：单引号需整体转义（' → ''）
            return string.Join(" AND ", terms).Replace("'", "''");
        }

        /// <summary>
        /// Text priority is holiday name, then lunar label, then note count. Note shading is
        /// applied last, so a holiday with notes keeps its red text but gets the blue vertical fill
        /// instead of MistyRose.
        /// </summary>
        private void Calendar_DayQueryInfo(object sender, DayQueryInfoEventArgs e)
        {
            var day = e.Date;
            var holiday = HolidayProvider.GetHolidayName(day, CultureInfo.CurrentUICulture);
            var lunar = HolidayProvider.GetLunarDayLabel(day, CultureInfo.CurrentUICulture);
            var hasNote = _byDay.TryGetValue(day.Date, out var list);
            if (holiday != null)
            {
                e.Info.Text = holiday;
                e.Info.TextColor = System.Drawing.Color.Red;
                e.Info.DateColor = System.Drawing.Color.Red;
                e.Info.BackColor1 = System.Drawing.Color.White;
                e.Info.BackColor2 = System.Drawing.Color.MistyRose;
                e.Info.GradientMode = mcGradientMode.HorizontalFill;
            }
            else if (lunar != null)
            {
                e.Info.Text = lunar;
                e.Info.TextColor = System.Drawing.Color.Gray;
            }
            else if (hasNote)
            {
                e.Info.Text = list.Count.ToString();
            }
            if (hasNote)
            {
                e.Info.BackColor1 = System.Drawing.Color.WhiteSmoke;
                e.Info.BackColor2 = System.Drawing.Color.LightBlue;
                e.Info.GradientMode = mcGradientMode.VerticalFill;
            }
            // 关键：文本/颜色赋值后声明 OwnerDraw 才会应用自定义绘制
            e.OwnerDraw = (holiday != null) || (lunar != null) || hasNote;
        }

        private void Calendar_DaySelected(object sender, DaySelectedEventArgs e)
        {
            if (e.Days == null || e.Days.Length == 0) return;
            // Only the first selected day is shown; its string is parsed with the current culture.
            if (DateTime.TryParse(e.Days[0], out var d)) ShowDay(d);
        }

        /// <summary>
        /// 显示某一天的备忘条目列表（无条目时显示空状态提示）。
        /// </summary>
        private void ShowDay(DateTime day)
        {
            _list.Items.Clear();
            if (_byDay.TryGetValue(day.Date, out var list))
            {
                foreach (var r in list)
                {
                    var item = new ListViewItem(Convert.ToString(r["FileName"])) { Tag = SafeInt(r["FileId"]) };
                    item.SubItems.Add(Convert.ToString(r["FolderName"]));
                    // The date column shows the requested day, not each row's own FileDate.
                    item.SubItems.Add(day.ToString("yyyy-MM-dd"));
                    _list.Items.Add(item);
                }
            }
            _emptyHint.Visible = _list.Items.Count == 0;
        }

        /// <summary>
        /// Returns 0 for null, DBNull or unconvertible values; the double-click handler ignores id
        /// 0.
        /// </summary>
        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            try { return Convert.ToInt32(v); } catch { return 0; }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// 备忘文档类型白名单：.rtf、.md、.txt。
        /// </summary>
        private static readonly HashSet<string> _noteExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".rtf", ".md", ".txt"
        };
        private readonly Action<int> _openFile;
        private readonly Action _quickAddEvent;
        private SplitContainer _split;
        private MonthCalendar _calendar;
        private TextBox _txtSearch;
        private CheckBox _chkNotesOnly;
        private ListView _list;
        private Label _emptyHint;
        /// <summary>
        /// Keyed by midnight dates and rebuilt on each ReloadMonth. Each list holds rows of the
        /// latest query's DataTable.
        /// </summary>
        private readonly Dictionary<DateTime, List<DataRow>> _byDay = new Dictionary<DateTime, List<DataRow>>();

        #endregion
    }
}
