using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BraroVan.Document.Editor
{
    /// <summary>
    /// Viewer of an airweb folder: takes the site profile, then runs the site wizard flow
    /// (EnsureProject, CreateSite, CreatePage, GenerateLayout, PublishPreview) and keeps the result
    /// in the folder's SiteFileConfig.
    /// </summary>
    public class AirWebSiteControl : UserControl, IEditorInterface
    {
        /// <summary>
        /// This order must match the labels in the constructor and the values array in Display. The
        /// names are the keys written by ReadProfile and by ProfileJson in CreateSiteAsync.
        /// </summary>
        private static readonly string[] Fields = { "kind", "who", "purpose", "about", "category", "offer", "mission", "description" };
        private readonly Dictionary<string, TextBox> _boxes = new Dictionary<string, TextBox>();
        private readonly TextBox _txtName = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _txtDomain = new TextBox { Dock = DockStyle.Fill };
        private readonly Button _butCreate = new Button { AutoSize = true };
        /// <summary>
        /// A height of 0 leaves the height free, so the text wraps at 520 pixels.
        /// </summary>
        private readonly Label _lblStatus = new Label { AutoSize = true, MaximumSize = new Size(520, 0) };
        private readonly LinkLabel _lnkPreview = new LinkLabel { AutoSize = true };
        private SiteFileConfig _config = new SiteFileConfig();

        public AirWebSiteControl()
        {
            var grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Padding = new Padding(8) };
            // The label column is a fixed 170 pixels. The input column takes the rest.
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            string[] labels =
            {
                L("Kind (individual / business)", "类型（individual / business）"), L("Who (student / professional)", "身份（student / professional）"),
                L("Main purpose", "主要用途"), L("About me", "关于我"), L("Business category", "行业类别"), L("What you offer", "提供的产品或服务"),
                L("What makes you special", "特色"), L("More details", "其他说明"),
            };
            for (int i = 0; i < Fields.Length; i++)
            {
                _boxes[Fields[i]] = new TextBox { Dock = DockStyle.Fill };
                AddRow(grid, labels[i], _boxes[Fields[i]]);
            }
            AddRow(grid, L("Website name", "网站名称"), _txtName);
            AddRow(grid, L("Preview domain", "预览域名"), _txtDomain);
            _butCreate.Text = L("Create website", "生成网站");
            _butCreate.Click += async (s, e) => await CreateSiteAsync(CancellationToken.None);
            AddRow(grid, "", _butCreate);
            AddRow(grid, "", _lblStatus);
            AddRow(grid, "", _lnkPreview);
            // The link opens whatever its own text holds, which is the saved preview URL.
            _lnkPreview.LinkClicked += (s, e) => BraroVan.Common.Utility.Instance.ExecuteOrOpenDocument(_lnkPreview.Text);
            Controls.Add(grid);
        }

        private static void AddRow(TableLayoutPanel grid, string label, Control c)
        {
            grid.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            grid.Controls.Add(c);
        }

        public SaveTextToFile SaveToDisk { get; set; }
        public SaveTextToFile SaveToDb { get; set; }
        public FileDocNodeData TreeNodeFileInfo { get; set; }
        public EditorControlClass EditorInfo { get; set; }
        public bool HasChanged { get; set; }
        public string TextContent { get; set; }
        public bool DocumentLoaded { get; set; }
        public string MissingInstalledMessage => "";
        public bool LoadControl => true;
        public void Create() { }
        public void Close() { }
        public void Play() { }
        public void Stop() { }
        public void Copy(int m_newId, int m_oldId) { }

        /// <summary>The airweb folder shown: the host's selected node.</summary>
        private DocNodeData Folder => DocNodeData.CurrentNode?.Tag as DocNodeData;

        /// <summary>Where the folder's SiteFileConfig is kept.</summary>
        public string ConfigPath => Folder == null ? null : DocNodeData.GetFullPath("airweb-" + Folder.Id + ".json");

        public string StatusText => _lblStatus.Text;

        public void Display()
        {
            _config = SiteFileConfig.Load(ConfigPath);
            // An empty ProfileJson gives a blank profile, so every box starts empty.
            SiteProfile profile = string.IsNullOrEmpty(_config.ProfileJson) ? new SiteProfile() : SiteProfile.FromJson(JsonDocument.Parse(_config.ProfileJson).RootElement);
            string[] values = { profile.Kind, profile.Who, profile.Purpose, profile.About, profile.Category, profile.Offer, profile.Mission, profile.Description };
            for (int i = 0; i < Fields.Length; i++) _boxes[Fields[i]].Text = values[i] ?? "";
            _txtName.Text = Folder?.FileName ?? "";
            _txtDomain.Text = _config.Domain ?? "";
            _lnkPreview.Text = _config.PreviewUrl ?? "";
            // A SiteId above 0 marks a site that was already created.
            _lblStatus.Text = _config.SiteId > 0 ? L("Website created.", "网站已生成。") : "";
            DocumentLoaded = true;
        }

        private SiteProfile ReadProfile()
        {
            var values = new Dictionary<string, string>();
            foreach (string f in Fields) values[f] = _boxes[f].Text.Trim();
            // The values are converted to JSON and back so the profile goes through the same
            // FromJson path as a saved ProfileJson.
            return SiteProfile.FromJson(JsonDocument.Parse(JsonSerializer.Serialize(values)).RootElement);
        }

        /// <summary>Runs the wizard flow for the entered profile and saves the folder's SiteFileConfig.</summary>
        public async Task<bool> CreateSiteAsync(CancellationToken ct)
        {
            using (var client = new SiteWizardClient())
            {
                if (!client.IsConfigured)
                {
                    _lblStatus.Text = L("Please sign in first.", "请先登录。");
                    // This return happens before the button is disabled, so the button stays
                    // usable.
                    return false;
                }
                SiteProfile profile = ReadProfile();
                // A blank name is replaced by the profile's suggested name.
                string name = string.IsNullOrWhiteSpace(_txtName.Text) ? profile.SuggestName() : _txtName.Text.Trim();
                // Disabled so a second click cannot start another run. The finally block enables
                // it again on every path below.
                _butCreate.Enabled = false;
                try
                {
                    _lblStatus.Text = L("Creating the website…", "正在生成网站…");
                    // The steps run in order because each one needs the id returned by the one
                    // before.
                    int projectId = await client.EnsureProjectAsync(name, ct);
                    long siteId = await client.CreateSiteAsync(name, profile.Description, _txtDomain.Text, projectId, ct);
                    long pageId = await client.CreatePageAsync(siteId, "Home", "home", ct);
                    string prompt = profile.BuildPrompt();
                    GenerateResult gen = await client.GenerateLayoutAsync(siteId, pageId, prompt, ct);
                    if (!gen.Success)
                    {
                        _lblStatus.Text = L("Layout generation failed: ", "版面生成失败：") + gen.Error;
                        // Returns before publishing or saving, so the existing config file stays
                        // as it was.
                        return false;
                    }
                    string preview = await client.PublishPreviewAsync(siteId, _txtDomain.Text, ct);
                    _config = new SiteFileConfig
                    {
                        SiteId = siteId, PageId = pageId, ProjectId = projectId, Domain = _txtDomain.Text.Trim(),
                        PreviewUrl = preview, Prompt = prompt,
                        ProfileJson = JsonSerializer.Serialize(new
                        {
                            kind = profile.Kind, who = profile.Who, purpose = profile.Purpose, about = profile.About,
                            category = profile.Category, offer = profile.Offer, mission = profile.Mission, description = profile.Description
                        }),
                    };
                    _config.Save(ConfigPath);
                    _lnkPreview.Text = preview ?? "";
                    _lblStatus.Text = L("Website created.", "网站已生成。");
                    return true;
                }
                catch (Exception ex)
                {
                    // On any failure the message is shown, and the config is neither replaced nor
                    // saved.
                    _lblStatus.Text = ex.Message;
                    return false;
                }
                finally
                {
                    _butCreate.Enabled = true;
                }
            }
        }

        private static string L(string en, string zh)
        {
            // Any Chinese UI culture ("zh") gets the second text. All other cultures get English.
            return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? zh : en;
        }
    }
}
