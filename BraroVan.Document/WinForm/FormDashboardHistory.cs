/*
 * Lets the user browse archived dashboard briefing items one day at a time or by text search, and
 * hands a chosen document or folder back to the caller. The constructor builds the controls and
 * then loads the day list from DashboardArchive. Picking a day and running a search both end in
 * FillItems, which fills the list view and keeps each ArchiveItem in its row's Tag.
 * Double-clicking a row reads that item's Link: file: and folder: links set a result id and close
 * with OK, http(s) links open in the shell, and any other link does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using BraroVan.Document.Properties;
using BraroVan.Document.Services;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// 历史记录 / 搜索 / 回查：总览的每日简报按天留底（DashboardArchive），这里浏览、搜索并回到来源
    /// （新闻打开原文、文档定位到文件夹、天气/活动只读回放）。
    /// </summary>
    public class FormDashboardHistory : Form
    {
        private ListBox _lstDays;
        private TextBox _txtSearch;
        private Button _btnSearch;
        private ListView _lvItems;

        /// <summary>双击文档条目时设置：要在文档树定位并预览的文件 id（>0 时对话框以 OK 关闭）。</summary>
        public int ResultFileId { get; private set; }

        /// <summary>双击文件夹提醒条目时设置：文档树要导航到的文件夹 id（>0 时对话框以 OK 关闭）。</summary>
        public int ResultFolderId { get; private set; }

        public FormDashboardHistory()
        {
            // InitializeComponent must run first, because LoadDays writes to _lstDays and its
            // SelectedIndexChanged handler must already be attached.
            InitializeComponent();
            LoadDays();
        }

        private void InitializeComponent()
        {
            Text = Properties.Strings.DashHist_Title;
            ClientSize = new System.Drawing.Size(820, 540);
            StartPosition = FormStartPosition.CenterScreen;
            MinimumSize = new System.Drawing.Size(620, 380);
            ShowInTaskbar = false;

            var uiFont = new System.Drawing.Font("Segoe UI", 9F);

            // 顶部：搜索栏
            var topPanel = new Panel { Dock = DockStyle.Top, Height = 40 };
            var lblSearch = new Label
            {
                Text = Properties.Strings.DashHist_Search,
                AutoSize = true,
                Location = new System.Drawing.Point(10, 12),
                Font = uiFont
            };
            _txtSearch = new TextBox
            {
                Location = new System.Drawing.Point(70, 9),
                Size = new System.Drawing.Size(300, 23),
                Font = uiFont
            };
            _txtSearch.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; DoSearch(); } };
            _btnSearch = new Button
            {
                Text = Properties.Strings.DashHist_SearchBtn,
                Location = new System.Drawing.Point(378, 8),
                Size = new System.Drawing.Size(90, 25),
                Font = uiFont
            };
            _btnSearch.Click += (s, e) => DoSearch();
            topPanel.Controls.Add(lblSearch);
            topPanel.Controls.Add(_txtSearch);
            topPanel.Controls.Add(_btnSearch);

            // 左：按天列表
            _lstDays = new ListBox
            {
                Dock = DockStyle.Left,
                Width = 150,
                Font = uiFont,
                IntegralHeight = false
            };
            _lstDays.SelectedIndexChanged += (s, e) => ShowSelectedDay();

            var split = new Splitter { Dock = DockStyle.Left, Width = 4 };

            // 右：条目列表
            _lvItems = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false,
                HideSelection = false,
                Font = uiFont,
                GridLines = false
            };
            _lvItems.Columns.Add(Properties.Strings.DashHist_Col_Date, 90);
            _lvItems.Columns.Add(Properties.Strings.DashHist_Col_Section, 80);
            _lvItems.Columns.Add(Properties.Strings.DashHist_Col_Title, 260);
            _lvItems.Columns.Add(Properties.Strings.DashHist_Col_Detail, 220);
            _lvItems.Columns.Add(Properties.Strings.DashHist_Col_Source, 120);
            _lvItems.DoubleClick += (s, e) => OpenSelectedItem();

            Controls.Add(_lvItems);
            Controls.Add(split);
            Controls.Add(_lstDays);
            Controls.Add(topPanel);
        }

        private void LoadDays()
        {
            _lstDays.BeginUpdate();
            _lstDays.Items.Clear();
            foreach (var d in DashboardArchive.Days())
                _lstDays.Items.Add(new DayEntry(d));
            _lstDays.EndUpdate();
            // Setting SelectedIndex raises SelectedIndexChanged, which fills the items for the
            // first day that Days() returned. With no days, the item list is cleared directly.
            if (_lstDays.Items.Count > 0)
                _lstDays.SelectedIndex = 0;
            else
                FillItems(new List<DashboardArchive.ArchiveItem>(), false);
        }

        private void ShowSelectedDay()
        {
            // When nothing is selected, for example right after a search, this does nothing and
            // the list view keeps its current rows.
            if (_lstDays.SelectedItem is DayEntry entry)
                FillItems(DashboardArchive.ItemsForDay(entry.Date), false);
        }

        private void DoSearch()
        {
            string q = _txtSearch.Text.Trim();
            // An empty or whitespace query shows the selected day's items again. If a search
            // cleared the selection, the old results stay.
            if (q.Length == 0)
            {
                ShowSelectedDay();
                return;
            }
            // ClearSelected raises SelectedIndexChanged. ShowSelectedDay then finds no selection
            // and returns, so it cannot overwrite the search hits written next. The hits may span
            // several days, so the date column is filled.
            _lstDays.ClearSelected();
            FillItems(DashboardArchive.Search(q), true);
        }

        private void FillItems(List<DashboardArchive.ArchiveItem> items, bool showDate)
        {
            _lvItems.BeginUpdate();
            _lvItems.Items.Clear();
            foreach (var it in items)
            {
                // In a single-day view the date cell is blank, because the day list already shows
                // that date.
                var lvi = new ListViewItem(showDate ? FormatDate(it.Date) : "");
                lvi.SubItems.Add(SectionLabel(it.Section));
                lvi.SubItems.Add(it.Title);
                lvi.SubItems.Add(it.Summary);
                lvi.SubItems.Add(it.Source);
                // The row keeps its ArchiveItem in Tag so that OpenSelectedItem can read its Link
                // later.
                lvi.Tag = it;
                _lvItems.Items.Add(lvi);
            }
            _lvItems.EndUpdate();
        }

        private void OpenSelectedItem()
        {
            if (_lvItems.SelectedItems.Count == 0) return;
            if (!(_lvItems.SelectedItems[0].Tag is DashboardArchive.ArchiveItem it)) return;
            // A null Link becomes empty and matches no prefix. For example, "file:42" gives
            // Substring(5) = "42", so ResultFileId becomes 42. A non-numeric suffix fails TryParse
            // and falls through to the later checks.
            string link = it.Link ?? "";
            // 文档提醒 → 关闭对话框让总览去预览该文件（到期日在哪一天不要紧）。
            if (link.StartsWith("file:", StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(link.Substring(5), out int fileId))
            {
                ResultFileId = fileId;
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // 文件夹提醒 → 关闭对话框让总览去定位该文件夹。
            if (link.StartsWith("folder:", StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(link.Substring(7), out int folderId))
            {
                ResultFolderId = folderId;
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // 新闻等网页 → 默认浏览器打开。
            if (link.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                link.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // UseShellExecute hands the URL to the default browser. Any launch failure is
                    // caught and the dialog stays open.
                    Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
                }
                catch { }
            }
            // 天气/活动等不可回放的条目：这里仅展示当时快照（条目双击没有二级弹窗）。
        }

        // ---------------- 展示辅助 ----------------

        private static string SectionLabel(string section) => section switch
        {
            "news" => Properties.Strings.DashHist_Sec_News,
            "weather" => Properties.Strings.DashHist_Sec_Weather,
            "doc" => Properties.Strings.DashHist_Sec_Doc,
            "event" => Properties.Strings.DashHist_Sec_Event,
            _ => section ?? ""
        };

        /// <summary>yyyy-MM-dd → 当前语言的短日期。</summary>
        private static string FormatDate(string isoDate)
        {
            // Only exact yyyy-MM-dd strings are reformatted. Anything else is shown unchanged, and
            // null is shown as empty.
            if (DateTime.TryParseExact(isoDate, "yyyy-MM-dd",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d))
                return d.ToString("d", CultureInfo.CurrentUICulture);
            return isoDate ?? "";
        }

        private sealed class DayEntry
        {
            public readonly string Date;
            public DayEntry(string date) { Date = date; }
            /// <summary>
            /// The ListBox shows the text from ToString, while Date keeps the raw string that
            /// ShowSelectedDay passes to ItemsForDay.
            /// </summary>
            public override string ToString() => FormatDate(Date);
        }
    }
}
