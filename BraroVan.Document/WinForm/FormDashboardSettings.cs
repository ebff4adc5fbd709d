/*
 * Edits the saved DashboardSettings. The constructor loads them, builds the fixed-layout controls
 * and copies the values into those controls. From then on, the controls and the _cities list hold
 * the working state until btnSave_Click writes everything back and calls Save. The news source
 * list is rebuilt from NewsCatalog whenever the language combo changes, and a normalized URL key
 * carries over check states and custom sources. New sources come from the search dialog built in
 * PromptSource. Clocks and cities are edited in their own dialogs. Cancel closes without calling
 * Save.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using BraroVan.Document.Properties;
using BraroVan.Document.Services;

namespace BraroVan.Document.WinForm
{
    public class FormDashboardSettings : Form
    {
        /// <summary>
        /// The clocks dialog writes straight into this instance. Everything else is copied in from
        /// the controls in btnSave_Click, just before Save.
        /// </summary>
        private DashboardSettings _settings;
        private Label _lblCities;
        private ComboBox _cmbUnits;
        private ComboBox _cmbLanguage;
        private ListView _lvSources;
        private CheckBox _chkCurate;
        private CheckBox _chkTranslate;
        private CheckBox _chkSummary;
        private ComboBox _cmbRetention;
        /// <summary>
        /// This is the working city list shown in _lblCities. On save it is joined with ", " into
        /// WeatherLocation.
        /// </summary>
        private List<string> _cities = new List<string>();

        public FormDashboardSettings()
        {
            _settings = DashboardSettings.Load();
            InitializeComponent();
            // LoadIntoUi needs the controls that InitializeComponent creates.
            LoadIntoUi();
        }

        private void InitializeComponent()
        {
            Text = Strings.Dash_Title;
            ClientSize = new Size(524, 470);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            var uiFont = new System.Drawing.Font("Segoe UI", 9F);

            // ---------------- 天气 ----------------
            AddLabel(Strings.Dash_WeatherSection, 14, 12, bold: true);

            var btnClocks = MakeButton(Strings.Dash_ClocksBtn, 372, 8, 136);
            btnClocks.Click += (s, e) =>
            {
                using (var f = new FormClocks(_settings.Clocks))
                {
                    if (f.ShowDialog(this) == DialogResult.OK) _settings.Clocks = f.Clocks;
                }
            };

            AddLabel(Strings.Dash_CitiesLabel, 16, 40);
            _lblCities = new Label
            {
                Location = new Point(70, 40),
                Size = new Size(298, 20),
                Font = uiFont,
                AutoEllipsis = true,
                ForeColor = SystemColors.GrayText
            };
            Controls.Add(_lblCities);

            var btnCities = MakeButton(Strings.Dash_CitiesEditBtn, 372, 36, 136);
            btnCities.Click += (s, e) =>
            {
                using (var f = new FormWeatherCities(_cities))
                {
                    if (f.ShowDialog(this) == DialogResult.OK)
                    {
                        _cities = f.Cities;
                        UpdateCitiesLabel();
                    }
                }
            };

            AddLabel(Strings.Dash_Units, 16, 72);
            _cmbUnits = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(120, 69),
                Size = new Size(160, 23),
                Font = uiFont
            };
            _cmbUnits.Items.AddRange(new object[] { Strings.Dash_Units_Metric, Strings.Dash_Units_Imperial });
            Controls.Add(_cmbUnits);

            AddLabel(Strings.Dash_Language, 300, 72);
            _cmbLanguage = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(380, 69),
                Size = new Size(128, 23),
                Font = uiFont
            };
            _cmbLanguage.Items.AddRange(new object[] { Strings.Dash_Lang_Auto, "English", "中文" });
            Controls.Add(_cmbLanguage);

            // ---------------- 新闻 ----------------
            AddLabel(Strings.Dash_NewsSection, 14, 108, bold: true);
            AddLabel(Strings.Dash_Sources, 16, 134);

            _lvSources = new ListView
            {
                Location = new Point(16, 154),
                Size = new Size(492, 150),
                View = View.Details,
                CheckBoxes = true,
                FullRowSelect = true,
                GridLines = true,
                Font = uiFont
            };
            _lvSources.HeaderStyle = ColumnHeaderStyle.None;
            _lvSources.Columns.Add(Strings.Dash_Col_Name, 470);
            Controls.Add(_lvSources);

            var btnAdd = MakeButton(Strings.Dash_AddBtn, 16, 310, 150);
            btnAdd.Click += (s, e) =>
            {
                NewsSource ns = PromptSource(null);
                if (ns != null) AddSourceRow(ns);
            };

            var btnRemove = MakeButton(Strings.Dash_RemoveBtn, 172, 310, 80);
            btnRemove.Click += (s, e) =>
            {
                if (_lvSources.SelectedItems.Count > 0)
                    _lvSources.Items.Remove(_lvSources.SelectedItems[0]);
            };

            _chkCurate = MakeCheck(Strings.Dash_AiCurate, 16, 344);
            _chkTranslate = MakeCheck(Strings.Dash_AiTranslate, 16, 368);
            _chkSummary = MakeCheck(Strings.Dash_AiSummary, 16, 392);

            AddLabel(Strings.Dash_RetentionLabel, 300, 347);
            _cmbRetention = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(392, 344),
                Size = new Size(116, 23),
                Font = uiFont
            };
            _cmbRetention.Items.AddRange(new object[]
            {
                Strings.Dash_Retention_1m, Strings.Dash_Retention_3m, Strings.Dash_Retention_6m,
                Strings.Dash_Retention_1y, Strings.Dash_Retention_Forever
            });
            Controls.Add(_cmbRetention);

            // ---------------- 底部按钮 ----------------
            var btnSave = MakeButton(Strings.Dash_Save, 320, 430, 90);
            btnSave.Click += btnSave_Click;

            var btnCancel = MakeButton(Strings.Dash_Cancel, 418, 430, 90);
            btnCancel.DialogResult = DialogResult.Cancel;
            CancelButton = btnCancel;
        }

        private void LoadIntoUi()
        {
            _cities = _settings.EffectiveWeatherLocations();
            UpdateCitiesLabel();

            _cmbUnits.SelectedIndex = _settings.IsImperial ? 1 : 0;
            // An empty Language maps to Auto (index 0), and any code starting with "zh" maps to
            // index 2. Any other code, such as "fr", maps to English (index 1).
            _cmbLanguage.SelectedIndex = string.IsNullOrWhiteSpace(_settings.Language) ? 0
                : _settings.Language.StartsWith("zh", StringComparison.OrdinalIgnoreCase) ? 2 : 1;

            _chkCurate.Checked = _settings.NewsAiCurate;
            _chkTranslate.Checked = _settings.NewsAiTranslate;
            _chkSummary.Checked = _settings.NewsAiSummary;

            // The stored day count is found in _retentionDays. A value that is not in the table,
            // such as 60, falls back to index 3, which is 365 days.
            int ri = Array.IndexOf(_retentionDays, _settings.ArchiveRetentionDays);
            _cmbRetention.SelectedIndex = ri >= 0 ? ri : DefaultRetentionIndex;

            PopulateSources();
            // The handler is attached only after SelectedIndex is set and the first fill is done,
            // so the setup above does not trigger an early rebuild.
            _cmbLanguage.SelectedIndexChanged += (s, e) => PopulateSources();
        }

        private void UpdateCitiesLabel()
        {
            _lblCities.Text = _cities != null && _cities.Count > 0
                ? string.Join(", ", _cities)
                : Strings.Cities_None;
        }

        /// <summary>下拉当前选择对应的语言代码。</summary>
        private string LangForCombo()
        {
            if (_cmbLanguage.SelectedIndex == 2) return "zh";
            if (_cmbLanguage.SelectedIndex == 1) return "en";
            // Auto follows the UI culture's two-letter code, so the catalog and keyword feeds
            // track the display language.
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// 按“目录语言 + 用户自定义”重建新闻源列表：目录源沿用之前的勾选状态；自定义源保留。
        /// </summary>
        private void PopulateSources()
        {
            var prevChecked = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var otherChecked = new List<NewsSource>();
            // An empty list counts as a first fill, and check states then come from the saved
            // settings. Otherwise they come from the current rows, so unsaved ticks survive a
            // language switch. If the user has removed every row, the next rebuild also takes the
            // saved-settings path.
            bool firstLoad = _lvSources.Items.Count == 0;
            if (firstLoad)
            {
                foreach (var ns in _settings.NewsSources ?? new List<NewsSource>())
                    if (ns != null && ns.Enabled) prevChecked.Add(MatchKey(ns.Url));
            }
            else
            {
                foreach (ListViewItem li in _lvSources.Items)
                {
                    if (!(li.Tag is NewsSource ns)) continue;
                    if (li.Checked) prevChecked.Add(MatchKey(ns.Url));
                    // Rows not named "catalog" (loaded custom rows and added ones) are carried
                    // over whether or not they are checked.
                    if (li.Name != "catalog") otherChecked.Add(ns);
                }
            }

            string lang = LangForCombo();
            _lvSources.BeginUpdate();
            _lvSources.Items.Clear();
            var catalogKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var e in NewsCatalog.ForLanguage(lang))
            {
                var ns = new NewsSource { Label = e.Name, Url = e.Url, Enabled = true };
                catalogKeys.Add(MatchKey(e.Url));
                // A catalog row is checked when its MatchKey was checked before. So a Google News
                // feed ticked under one language stays ticked after the catalog switches to
                // another language's variant.
                var li = new ListViewItem(e.Name) { Tag = ns, Name = "catalog", Checked = prevChecked.Contains(MatchKey(e.Url)) };
                _lvSources.Items.Add(li);
            }
            // 自定义源（不在目录里的）→ 保留。
            var custom = firstLoad
                ? (_settings.NewsSources ?? new List<NewsSource>()).Where(x => x != null && !catalogKeys.Contains(MatchKey(x.Url))).ToList()
                : otherChecked;
            foreach (var ns in custom)
            {
                // A custom source whose key now matches a catalog entry is skipped, so it is not
                // listed twice.
                if (ns == null || catalogKeys.Contains(MatchKey(ns.Url))) continue;
                var li = new ListViewItem(string.IsNullOrWhiteSpace(ns.Label) ? ns.Url : ns.Label)
                {
                    Tag = ns,
                    Name = "custom",
                    Checked = firstLoad ? ns.Enabled : prevChecked.Contains(MatchKey(ns.Url))
                };
                _lvSources.Items.Add(li);
            }
            _lvSources.EndUpdate();
        }

        /// <summary>源的匹配键：谷歌新闻不同语言重定向后等同（剥掉 ?参数）；其他源按 URL 原样（大小写不敏感）。</summary>
        private static string MatchKey(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            if (NewsCatalog.IsGoogleNews(url))
            {
                // Google News URLs are cut at the first '?', so language variants that differ only
                // in query parameters share one key. Other URLs are trimmed and lowercased.
                int q = url.IndexOf('?');
                return (q < 0 ? url : url.Substring(0, q)).ToLowerInvariant();
            }
            return url.Trim().ToLowerInvariant();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // 城市清单变了 → 作废旧坐标（下次刷新重新解析）。
            string newCities = string.Join(", ", _cities ?? new List<string>());
            // The comparison ignores case, so only a real change to the city list clears the
            // cached coordinates.
            if (!string.Equals(newCities, _settings.WeatherLocation ?? "", StringComparison.OrdinalIgnoreCase))
            {
                _settings.WeatherLat = null;
                _settings.WeatherLon = null;
            }

            _settings.WeatherLocation = newCities;
            _settings.Units = _cmbUnits.SelectedIndex == 1 ? "imperial" : "metric";
            // Auto is stored as null, and LoadIntoUi maps null back to index 0.
            _settings.Language = _cmbLanguage.SelectedIndex == 2 ? "zh"
                : _cmbLanguage.SelectedIndex == 1 ? "en" : null;
            _settings.NewsAiCurate = _chkCurate.Checked;
            _settings.NewsAiTranslate = _chkTranslate.Checked;
            _settings.NewsAiSummary = _chkSummary.Checked;
            int ri = _cmbRetention.SelectedIndex;
            // Index 4 maps to 0, meaning keep forever. An index out of range falls back to 365
            // days.
            _settings.ArchiveRetentionDays = _retentionDays[ri >= 0 && ri < _retentionDays.Length ? ri : DefaultRetentionIndex];

            // 只保存勾选的源，URL 按当前语言规整。
            string lang = _settings.Language
                ?? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // The source list is replaced by the checked rows only, so unchecked custom sources
            // are dropped from settings. Each URL goes through Relocalize for the chosen language,
            // or for the UI culture's language under Auto.
            _settings.NewsSources = new List<NewsSource>();
            foreach (ListViewItem li in _lvSources.Items)
            {
                if (!li.Checked || !(li.Tag is NewsSource ns)) continue;
                // A row that reaches this point is checked, so Enabled is set true whatever the
                // source object held before.
                ns.Enabled = true;
                ns.Url = NewsCatalog.Relocalize(ns.Url, lang);
                _settings.NewsSources.Add(ns);
            }

            _settings.Save();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void AddSourceRow(NewsSource ns)
        {
            // Added rows are named "custom" so that PopulateSources carries them across language
            // changes. They start checked.
            var li = new ListViewItem(string.IsNullOrWhiteSpace(ns.Label) ? ns.Url : ns.Label)
            {
                Checked = true,
                Tag = ns,
                Name = "custom"
            };
            _lvSources.Items.Add(li);
        }

        /// <summary>搜索添加新闻源：按目录搜索；可选目录项、关键词搜索项，或直接填写 URL。</summary>
        private NewsSource PromptSource(NewsSource existing)
        {
            // The result is read from the dialog's controls inside this block, before the dialog
            // is disposed.
            using (var dlg = new Form())
            {
                dlg.Text = Strings.Dash_Title;
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ClientSize = new Size(440, 330);
                dlg.MinimizeBox = false;
                dlg.MaximizeBox = false;
                dlg.ShowInTaskbar = false;

                var lblS = new Label { Text = Strings.Dash_SearchSources, Location = new Point(12, 12), AutoSize = true };
                var txtS = new TextBox { Location = new Point(12, 34), Size = new Size(416, 23), Text = existing?.Label ?? "" };

                var list = new ListBox
                {
                    Location = new Point(12, 62),
                    Size = new Size(416, 150),
                    IntegralHeight = false
                };
                var lblHint = new Label { Text = Strings.Dash_SearchHint, Location = new Point(12, 216), AutoSize = true, ForeColor = SystemColors.GrayText };

                var lblU = new Label { Text = Strings.Dash_SourceUrl, Location = new Point(12, 246), AutoSize = true };
                var txtU = new TextBox { Location = new Point(110, 243), Size = new Size(318, 23), Text = existing?.Url ?? "" };

                var ok = new Button { Text = Strings.Dash_Save, DialogResult = DialogResult.OK, Location = new Point(272, 290), Size = new Size(75, 26) };
                var cancel = new Button { Text = Strings.Dash_Cancel, DialogResult = DialogResult.Cancel, Location = new Point(353, 290), Size = new Size(75, 26) };

                // 填充候选：有关键词时首项是关键词搜索源；其余是目录里匹配关键词的源。
                var matches = new List<NewsCatalog.Entry>();
                void Refilter()
                {
                    matches.Clear();
                    string q = (txtS.Text ?? "").Trim();
                    // With a keyword, the first candidate is a keyword feed for the language
                    // currently chosen in the combo. Catalog search results follow it.
                    if (q.Length > 0)
                        matches.Add(new NewsCatalog.Entry(string.Format(Strings.Dash_KeywordOption, q),
                            NewsCatalog.KeywordFeedUrl(q, LangForCombo())));
                    matches.AddRange(NewsCatalog.Search(q));
                    list.BeginUpdate();
                    list.Items.Clear();
                    foreach (var m in matches) list.Items.Add(m.Name);
                    list.EndUpdate();
                    // Selecting the first candidate raises SelectedIndexChanged, which copies its
                    // URL into txtU. Typing in the search box therefore replaces a URL typed by
                    // hand.
                    if (list.Items.Count > 0) list.SelectedIndex = 0;
                }
                txtS.TextChanged += (s, e) => Refilter();
                list.SelectedIndexChanged += (s, e) =>
                {
                    if (list.SelectedIndex >= 0 && list.SelectedIndex < matches.Count)
                        txtU.Text = matches[list.SelectedIndex].Url;
                };
                list.DoubleClick += (s, e) => { if (list.SelectedIndex >= 0) ok.PerformClick(); };
                // Running the filter once before showing fills the list from the existing label,
                // or from an empty query when adding.
                Refilter();

                dlg.Controls.AddRange(new Control[] { lblS, txtS, list, lblHint, lblU, txtU, ok, cancel });
                dlg.AcceptButton = ok;
                dlg.CancelButton = cancel;

                if (dlg.ShowDialog(this) != DialogResult.OK) return null;

                // 确定生效的源：选中了候选项且 URL 框仍是该候选的地址就用候选（目录项或关键词搜索项）；否则用 URL 框（贴 RSS 地址）。
                if (list.SelectedIndex >= 0 && list.SelectedIndex < matches.Count
                    && string.Equals((txtU.Text ?? "").Trim(), (matches[list.SelectedIndex].Url ?? "").Trim(), StringComparison.Ordinal))
                {
                    var m = matches[list.SelectedIndex];
                    return new NewsSource { Label = m.Name, Url = m.Url, Enabled = true };
                }
                // If the URL box no longer holds the selected candidate's address, the typed URL
                // is used. Its label is the search text, or the URL itself when the search box is
                // blank, and an empty URL returns null. Topic and Enabled come from existing, so
                // with no existing source Enabled defaults to true.
                string url = (txtU.Text ?? "").Trim();
                if (string.IsNullOrWhiteSpace(url)) return null;
                return new NewsSource
                {
                    Label = string.IsNullOrWhiteSpace(txtS.Text) ? url : txtS.Text.Trim(),
                    Url = url,
                    Topic = existing?.Topic,
                    Enabled = existing?.Enabled ?? true
                };
            }
        }

        // ---------------- UI 辅助 ----------------

        private void AddLabel(string text, int x, int y, bool bold = false)
        {
            // Each label gets its own Font. The bold style marks section headers.
            var l = new Label
            {
                Text = text,
                Location = new Point(x, y),
                AutoSize = true,
                Font = new System.Drawing.Font("Segoe UI", 9F, bold ? FontStyle.Bold : FontStyle.Regular)
            };
            Controls.Add(l);
        }

        private Button MakeButton(string text, int x, int y, int w)
        {
            var b = new Button
            {
                Text = text,
                Location = new Point(x, y),
                Size = new Size(w, 26),
                UseVisualStyleBackColor = true
            };
            // The helpers add the control to the form and return it, so callers can position it
            // and wire its events.
            Controls.Add(b);
            return b;
        }

        private CheckBox MakeCheck(string text, int x, int y)
        {
            var c = new CheckBox
            {
                Text = text,
                Location = new Point(x, y),
                AutoSize = true,
                Font = new System.Drawing.Font("Segoe UI", 9F)
            };
            Controls.Add(c);
            return c;
        }

        /// <summary>归档保留期下拉的天数表（最后一项 0 = 永久），与控件里的文字一一对应。</summary>
        private static readonly int[] _retentionDays = { 30, 90, 180, 365, 0 };
        private const int DefaultRetentionIndex = 3; // 一年
    }
}
