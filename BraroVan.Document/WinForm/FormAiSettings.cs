/*
 * Edits the note-worker AI settings in a working copy loaded from the persisted settings, and
 * writes it back only when OK is pressed. The designer layout is extended in code with profile,
 * cost, detection, model-pull and usage controls. The flat ApiKey, ApiUrl, Model and VisionModel
 * fields back the four text boxes, so every profile switch, add or remove reads the boxes and cost
 * boxes into the working copy first, calls ActivateProfile, then refills the boxes. An entitlement
 * check makes the provider fields read-only and locks the profile controls when configuration is
 * not allowed. Local AI detection runs when the dialog is first shown and on demand, and its
 * result drives an optional pull of recommended models.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// Settings dialog for the note worker (AI augmentation). Lets the user
    /// enable/disable the whole pipeline, point at any OpenAI-compatible
    /// backend (local Qwen via llama.cpp, LM Studio, Ollama, OpenAI), and switch
    /// between named provider profiles.
    /// </summary>
    public partial class FormAiSettings : Form
    {
        /// <summary>
        /// Working copy — edits live here until OK, Cancel discards them.
        /// </summary>
        private Common.Ai.AiSettings _settings;

        // Profile management UI: a combo of named profiles with +/- buttons.
        /// <summary>Guards against the combo firing profile-swap logic while itself is being repopulated.</summary>
        private bool _loadingProfiles;
        /// <summary>Result of the most recent local AI detection, for the Pull button.</summary>
        private Services.LocalAiInfo _lastInfo;

        /// <summary>
        /// These controls are created in code by InstallAiProfileUi rather than by the designer, so
        /// each stays null until that method runs; several methods test for null before touching
        /// them.
        /// </summary>
        private System.Windows.Forms.ComboBox _cmbProfile;
        private System.Windows.Forms.Button _btnDetect;
        private System.Windows.Forms.CheckBox _chkPreferLocal;
        private System.Windows.Forms.Label _lblDetect;
        private System.Windows.Forms.Button _btnPull;
        private System.Windows.Forms.Label _lblUsage;
        private System.Windows.Forms.TextBox _txtCostIn;
        private System.Windows.Forms.TextBox _txtCostOut;
        private System.Windows.Forms.Label _lblGate;          // gate note, shown when providers can't be configured
        private System.Windows.Forms.Button _btnAddProv;
        private System.Windows.Forms.Button _btnRemoveProv;

        /// <summary>
        /// Read by UpdateRemoveButton, so the remove button stays disabled while configuration is
        /// locked, even when a third-party profile is active.
        /// </summary>
        private bool _canConfigure = true;        // false when providers can't be configured

        public FormAiSettings()
        {
            // The order matters: captions need the designer controls, PopulateProfiles inside
            // InstallAiProfileUi needs the loaded Profiles, and LoadIntoUi needs the added
            // checkbox and cost boxes to exist.
            InitializeComponent();
            ApplyLocalizedStrings();
            _settings = Common.Ai.AiSettings.Load();
            InstallAiProfileUi();
            LoadIntoUi();
            RefreshUsage();
            // Detection starts from Shown, so the window is already visible while it awaits;
            // failures inside detection end up as text in the detection label rather than being
            // thrown.
            this.Shown += async (_, _) => await RunDetectionAsync();
        }

        /// <summary>
        /// The designer sets no captions at all, so without this call every label, checkbox and
        /// button would show empty text.
        /// </summary>
        private void ApplyLocalizedStrings()
        {
            this.Text = Properties.Strings.AiSettings_Title;
            lblHeader.Text = Properties.Strings.AiSettings_Header;
            chkWorkerEnabled.Text = Properties.Strings.AiSettings_WorkerEnabled;
            chkAiEnabled.Text = Properties.Strings.AiSettings_AiEnabled;
            lblApiKey.Text = Properties.Strings.AiSettings_ApiKeyLabel;
            lblApiUrl.Text = Properties.Strings.AiSettings_ApiUrlLabel;
            lblModel.Text = Properties.Strings.AiSettings_ModelLabel;
            lblVisionModel.Text = Properties.Strings.AiSettings_VisionModelLabel;
            lblShortThreshold.Text = Properties.Strings.AiSettings_ShortThresholdLabel;
            lblShortThresholdHint.Text = Properties.Strings.AiSettings_ShortThresholdHint;
            btnOk.Text = Properties.Strings.AiSettings_Ok;
            btnCancel.Text = Properties.Strings.AiSettings_Cancel;
        }

        /// <summary>
        /// Adds the provider/detection/pull controls to the designer-built dialog.
        /// Everything else (name/URL/key/model fields, OK/Cancel) stays as-is;
        /// the active profile still edits those same top-level fields, so OK/Cancel
        /// semantics are unchanged.
        /// </summary>
        private void InstallAiProfileUi()
        {
            // Grow the dialog to fit the provider/detection block.
            this.ClientSize = new System.Drawing.Size(534, 560);
            // The added block reaches y 512 (usage button at 486 plus its 26 height), so OK and
            // Cancel move to 520 to sit below it.
            btnOk.Location = new System.Drawing.Point(btnOk.Location.X, 520);
            btnCancel.Location = new System.Drawing.Point(btnCancel.Location.X, 520);

            // The added rows start at y 296–300, where the designer had placed OK and Cancel
            // (302); that is why those buttons were moved first.
            var lblProfile = new System.Windows.Forms.Label { Text = Properties.Strings.AiSettings_ProfileLabel, AutoSize = true, Location = new System.Drawing.Point(16, 300), Font = new System.Drawing.Font("Segoe UI", 9f) };
            _cmbProfile = new System.Windows.Forms.ComboBox { DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(140, 297), Size = new System.Drawing.Size(108, 23), Font = new System.Drawing.Font("Segoe UI", 9f) };
            // The handler is attached before PopulateProfiles sets SelectedIndex; the
            // _loadingProfiles flag stops that programmatic selection from running the swap logic.
            _cmbProfile.SelectedIndexChanged += cmbProfile_SelectedIndexChanged;
            _btnAddProv = new System.Windows.Forms.Button { Text = "+", Location = new System.Drawing.Point(252, 296), Size = new System.Drawing.Size(28, 26), Font = new System.Drawing.Font("Segoe UI", 9f), UseVisualStyleBackColor = true };
            _btnAddProv.Click += (_, _) => AddProvider();
            _btnRemoveProv = new System.Windows.Forms.Button { Text = "−", Location = new System.Drawing.Point(282, 296), Size = new System.Drawing.Size(28, 26), Font = new System.Drawing.Font("Segoe UI", 9f), UseVisualStyleBackColor = true };
            _btnRemoveProv.Click += (_, _) => RemoveProvider();
            _btnDetect = new System.Windows.Forms.Button { Text = Properties.Strings.AiSettings_DetectBtn, Location = new System.Drawing.Point(340, 296), Size = new System.Drawing.Size(176, 26), Font = new System.Drawing.Font("Segoe UI", 9f), UseVisualStyleBackColor = true };
            _btnDetect.Click += async (_, _) => await RunDetectionAsync();
            var lblCost = new System.Windows.Forms.Label { Text = Properties.Strings.AiSettings_CostLabel, AutoSize = true, Location = new System.Drawing.Point(16, 332), Font = new System.Drawing.Font("Segoe UI", 9f) };
            _txtCostIn = new System.Windows.Forms.TextBox { Location = new System.Drawing.Point(200, 329), Size = new System.Drawing.Size(60, 23), Font = new System.Drawing.Font("Segoe UI", 9f) };
            var lblCostSep = new System.Windows.Forms.Label { Text = "/", AutoSize = true, Location = new System.Drawing.Point(266, 332), Font = new System.Drawing.Font("Segoe UI", 9f) };
            _txtCostOut = new System.Windows.Forms.TextBox { Location = new System.Drawing.Point(280, 329), Size = new System.Drawing.Size(60, 23), Font = new System.Drawing.Font("Segoe UI", 9f) };
            var lblCostHint = new System.Windows.Forms.Label { Text = Properties.Strings.AiSettings_CostHint, AutoSize = false, Location = new System.Drawing.Point(348, 332), Size = new System.Drawing.Size(170, 30), ForeColor = System.Drawing.SystemColors.GrayText, Font = new System.Drawing.Font("Segoe UI", 8.25f) };
            _chkPreferLocal = new System.Windows.Forms.CheckBox { Text = Properties.Strings.AiSettings_PreferLocal, AutoSize = true, Location = new System.Drawing.Point(16, 362), Font = new System.Drawing.Font("Segoe UI", 9f) };
            _lblGate = new System.Windows.Forms.Label { Text = Properties.Strings.AiSettings_GateNote, AutoSize = false, Location = new System.Drawing.Point(16, 388), Size = new System.Drawing.Size(500, 18), ForeColor = System.Drawing.Color.Firebrick, Font = new System.Drawing.Font("Segoe UI", 8.5f), Visible = false };
            _lblDetect = new System.Windows.Forms.Label { AutoSize = false, Location = new System.Drawing.Point(16, 410), Size = new System.Drawing.Size(500, 46), ForeColor = System.Drawing.SystemColors.HotTrack, Font = new System.Drawing.Font("Segoe UI", 8.5f) };
            _btnPull = new System.Windows.Forms.Button { Location = new System.Drawing.Point(16, 458), Size = new System.Drawing.Size(320, 26), Font = new System.Drawing.Font("Segoe UI", 9f), UseVisualStyleBackColor = true, Visible = false };
            _btnPull.Click += async (_, _) => await PullRecommendedAsync();
            _lblUsage = new System.Windows.Forms.Label { AutoSize = false, Location = new System.Drawing.Point(16, 490), Size = new System.Drawing.Size(360, 20), ForeColor = System.Drawing.SystemColors.GrayText, Font = new System.Drawing.Font("Segoe UI", 8.5f) };
            var btnUsageDetails = new System.Windows.Forms.Button { Text = Properties.Strings.AiSettings_UsageDetailsBtn, Location = new System.Drawing.Point(386, 486), Size = new System.Drawing.Size(130, 26), Font = new System.Drawing.Font("Segoe UI", 9f), UseVisualStyleBackColor = true };
            // The details dialog is modal, and the summary line is re-read after it closes.
            btnUsageDetails.Click += (_, _) => { using var f = new FormAiUsage(); f.ShowDialog(this); RefreshUsage(); };

            this.Controls.Add(lblProfile);
            this.Controls.Add(_cmbProfile);
            this.Controls.Add(_btnAddProv);
            this.Controls.Add(_btnRemoveProv);
            this.Controls.Add(_btnDetect);
            this.Controls.Add(lblCost);
            this.Controls.Add(_txtCostIn);
            this.Controls.Add(lblCostSep);
            this.Controls.Add(_txtCostOut);
            this.Controls.Add(lblCostHint);
            this.Controls.Add(_chkPreferLocal);
            this.Controls.Add(_lblGate);
            this.Controls.Add(_lblDetect);
            this.Controls.Add(_btnPull);
            this.Controls.Add(_lblUsage);
            this.Controls.Add(btnUsageDetails);

            // ApplyEntitlementChrome runs after PopulateProfiles because its UpdateRemoveButton
            // call inspects the active profile.
            PopulateProfiles();
            ApplyEntitlementChrome();
        }

        /// <summary>
        /// Locks the provider configuration and shows the gate note when the
        /// user is not entitled to configure providers.
        /// </summary>
        private void ApplyEntitlementChrome()
        {
            // The text boxes become read-only rather than disabled; Enabled is set separately by
            // ApplyAiEnabledChrome, so a box can be enabled yet read-only.
            _canConfigure = AiEntitlements.CanConfigureProviders();
            bool pro = _canConfigure;

            if (_cmbProfile != null) _cmbProfile.Enabled = pro;
            if (_chkPreferLocal != null) _chkPreferLocal.Enabled = pro;
            if (_btnPull != null) _btnPull.Enabled = pro;
            if (_btnAddProv != null) _btnAddProv.Enabled = pro;
            // This must follow the assignment above, since UpdateRemoveButton reads _canConfigure.
            UpdateRemoveButton();
            txtApiKey.ReadOnly = !pro;
            txtApiUrl.ReadOnly = !pro;
            txtModel.ReadOnly = !pro;
            txtVisionModel.ReadOnly = !pro;
            if (_txtCostIn != null) _txtCostIn.ReadOnly = !pro;
            if (_txtCostOut != null) _txtCostOut.ReadOnly = !pro;

            if (_lblGate != null) _lblGate.Visible = !pro;
        }

        /// <summary>
        /// Lists profile names in list order and selects the one matching ActiveProfile ignoring
        /// case; with no match index 0 is selected. Example: profiles [Local, Work] with
        /// ActiveProfile "work" selects index 1. With no profiles nothing is selected.
        /// </summary>
        private void PopulateProfiles()
        {
            // Set so that clearing and reselecting do not push the current text box values into
            // some profile through the change handler.
            _loadingProfiles = true;
            _cmbProfile.Items.Clear();
            int idx = 0;
            for (int i = 0; i < _settings.Profiles.Count; i++)
            {
                _cmbProfile.Items.Add(_settings.Profiles[i].Name);
                if (string.Equals(_settings.Profiles[i].Name, _settings.ActiveProfile, StringComparison.OrdinalIgnoreCase))
                    idx = i;
            }
            if (_cmbProfile.Items.Count > 0) _cmbProfile.SelectedIndex = idx;
            _loadingProfiles = false;
        }

        /// <summary>Switching profiles swaps which entry of the working
        /// copy's Profiles list is the active one; the shared form's top-level
        /// fields then show that profile's values for editing.</summary>
        private void cmbProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A programmatic selection during repopulation must not trigger the push/activate/pull
            // sequence.
            if (_loadingProfiles) return;
            var name = _cmbProfile.SelectedItem as string;
            if (string.IsNullOrEmpty(name)) return;

            PushUiToFlat();                 // save unsaved edits to the OUTGOING profile
            PushCostToActive();             // ...including its cost fields
            _settings.ActivateProfile(name);
            PullFlatToUi();                 // load the incoming profile's values
            PullCostFromActive();
            // The incoming profile may be of a different Kind, which decides whether it can be
            // removed.
            UpdateRemoveButton();
        }

        private void UpdateRemoveButton()
        {
            if (_btnRemoveProv == null) return;
            var a = _settings.GetActiveProfile();
            // Remove is enabled only for Kind "thirdparty" (compared ignoring case) and only while
            // configuration is allowed.
            _btnRemoveProv.Enabled = _canConfigure && a != null && string.Equals(a.Kind, "thirdparty", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>New third-party provider with OpenAI defaults; the form's
        /// fields are pointed at it so Name/URL/key/model are editable right away.</summary>
        private void AddProvider()
        {
            // PromptText returns null on Cancel; null or whitespace-only input ends the add with
            // nothing changed.
            var name = PromptText(Properties.Strings.AiSettings_NewProviderPrompt);
            if (string.IsNullOrWhiteSpace(name)) return;
            name = name.Trim();
            // A clashing name gets the current time appended, e.g. "Work" entered at 14:05:09
            // becomes "Work 140509", because activation and selection look profiles up by name.
            if (_settings.Profiles.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
                name = name + " " + DateTime.Now.ToString("HHmmss");

            PushUiToFlat();                 // save pending edits to the OUTGOING profile
            PushCostToActive();
            _settings.Profiles.Add(new Common.Ai.AiProfile
            {
                Name = name,
                Kind = "thirdparty",
                ApiUrl = "https://api.openai.com/v1/chat/completions",
                ApiKey = "",
                Model = "gpt-4o-mini",
                VisionModel = "gpt-4o-mini",
            });
            // The new profile is appended before activation, so ActivateProfile can find it by
            // name.
            _settings.ActivateProfile(name);

            // Repopulating after the add lists the new entry and selects it through ActiveProfile;
            // the loading flag keeps this from triggering another swap.
            PopulateProfiles();
            PullFlatToUi();
            PullCostFromActive();
            UpdateRemoveButton();
        }

        /// <summary>Only third-party profiles can be removed.</summary>
        private void RemoveProvider()
        {
            var a = _settings.GetActiveProfile();
            if (a == null || !string.Equals(a.Kind, "thirdparty", StringComparison.OrdinalIgnoreCase)) return;
            // The same Kind check as UpdateRemoveButton guards here, and nothing is removed unless
            // the user answers Yes.
            if (MessageBox.Show(this, string.Format(Properties.Strings.AiSettings_RemoveProviderConfirm, a.Name),
                    Properties.Strings.AiSettings_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;

            _settings.Profiles.Remove(a);
            // The first remaining profile becomes active, or null when none remain. Nothing is
            // pushed beforehand, so unsaved text-box edits to the removed profile are dropped when
            // PullFlatToUi refills the boxes.
            _settings.ActivateProfile(_settings.Profiles.Count > 0 ? _settings.Profiles[0].Name : null);

            PopulateProfiles();
            PullFlatToUi();
            PullCostFromActive();
            UpdateRemoveButton();
        }

        /// <summary>Tiny single-line input dialog (WinForms has no InputBox).</summary>
        private string PromptText(string prompt)
        {
            // The dialog is disposed at the end of this method; the text box is read inside the
            // return expression, before disposal.
            using var f = new Form
            {
                Text = Properties.Strings.AiSettings_Title,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new System.Drawing.Size(360, 110),
                MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false
            };
            var lbl = new Label { Text = prompt, AutoSize = false, Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(336, 32) };
            var txt = new TextBox { Location = new System.Drawing.Point(12, 48), Size = new System.Drawing.Size(336, 23) };
            // Giving each button a DialogResult makes a click close the modal dialog with that
            // result.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(192, 78), Size = new System.Drawing.Size(75, 25) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(273, 78), Size = new System.Drawing.Size(75, 25) };
            f.Controls.Add(lbl); f.Controls.Add(txt); f.Controls.Add(ok); f.Controls.Add(cancel);
            f.AcceptButton = ok; f.CancelButton = cancel;
            // The text is returned untrimmed; AddProvider does the trimming.
            return f.ShowDialog(this) == DialogResult.OK ? txt.Text : null;
        }

        /// <summary>Cost fields belong to the active Profile (persisted); read on switch/save.</summary>
        private void PushCostToActive()
        {
            // With no active profile there is nowhere to store the costs, so the boxes are
            // ignored.
            var a = _settings.GetActiveProfile();
            if (a == null) return;
            // The null-conditional covers boxes not yet created; ParseCost turns a null or
            // unparsable text into 0.
            a.CostInPerMTok = ParseCost(_txtCostIn?.Text);
            a.CostOutPerMTok = ParseCost(_txtCostOut?.Text);
        }

        private void PullCostFromActive()
        {
            var a = _settings.GetActiveProfile();
            // "0.####" shows at most four decimals and drops trailing zeros: 2 shows "2", 0.15
            // shows "0.15", 0.123456 shows "0.1235". The decimal separator follows the current
            // culture, as ParseCost expects.
            if (_txtCostIn != null) _txtCostIn.Text = (a?.CostInPerMTok ?? 0).ToString("0.####");
            if (_txtCostOut != null) _txtCostOut.Text = (a?.CostOutPerMTok ?? 0).ToString("0.####");
        }

        private static double ParseCost(string s)
        {
            // NumberStyles.Any accepts current-culture thousands separators and currency symbols,
            // e.g. "1,000.5" under en-US gives 1000.5. Negative or unparsable input yields 0, e.g.
            // "-3" gives 0.
            return double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out var d) && d >= 0 ? d : 0;
        }

        private async System.Threading.Tasks.Task RunDetectionAsync()
        {
            // The Shown handler can reach here before the added controls exist only if
            // installation has not run; the null check covers that.
            if (_btnDetect == null) return;
            _btnDetect.Enabled = false;
            _lblDetect.Text = Properties.Strings.AiSettings_Detecting;
            // The Pull button is hidden until the new result decides again whether it applies.
            _btnPull.Visible = false;
            try
            {
                _lastInfo = await Services.LocalAiDetector.DetectAsync();
                _lblDetect.Text = BuildDetectionText(_lastInfo);
                // Only the text model is compared against the installed list, ignoring case; the
                // vision model appears only in the button caption.
                if (_lastInfo.LocalViable && !_lastInfo.InstalledModels.Contains(_lastInfo.RecommendedModel, StringComparer.OrdinalIgnoreCase))
                {
                    _btnPull.Text = string.Format(Properties.Strings.AiSettings_PullBtn_Format, _lastInfo.RecommendedModel, _lastInfo.RecommendedVisionModel);
                    _btnPull.Visible = true;
                }
                // Detection only informs; the user opts in via the settings
                // fields/profile UI.
            }
            catch (Exception ex) { _lblDetect.Text = ex.GetBaseException().Message; }
            finally { _btnDetect.Enabled = true; }
        }

        private static string BuildDetectionText(Services.LocalAiInfo info)
        {
            var sb = new System.Text.StringBuilder();
            // Produces two lines: VRAM (or unknown when VramBytes is 0 or less) and local server
            // state, with "?" standing in for a null version. The second line prefers recommended
            // over viable over not recommended.
            sb.Append(info.VramBytes > 0 ? string.Format(Properties.Strings.AiSettings_VramFormat, info.VramGB) : Properties.Strings.AiSettings_VramUnknown);
            sb.Append("  ");
            sb.Append(info.OllamaRunning ? string.Format(Properties.Strings.AiSettings_OllamaRunning_Format, info.OllamaVersion ?? "?") : Properties.Strings.AiSettings_OllamaNotRunning);
            sb.Append("\r\n");
            sb.Append(info.LocalRecommended ? Properties.Strings.AiSettings_LocalRecommended
                    : info.LocalViable ? Properties.Strings.AiSettings_LocalViable
                    : Properties.Strings.AiSettings_LocalNotRecommended);
            return sb.ToString();
        }

        private async System.Threading.Tasks.Task PullRecommendedAsync()
        {
            // Without a detection result there are no model names to pull.
            if (_lastInfo == null) return;
            // Detection is also disabled so it cannot replace _lastInfo while the pull loop is
            // reading it.
            _btnPull.Enabled = false; _btnDetect.Enabled = false;
            try
            {
                // The single token spans both downloads, so the 30 minutes are shared by the whole
                // loop.
                var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromMinutes(30)); // multi-GB downloads
                bool ok = true;
                foreach (var model in new[] { _lastInfo.RecommendedModel, _lastInfo.RecommendedVisionModel })
                {
                    // A blank model name is skipped and does not count as a failure.
                    if (string.IsNullOrWhiteSpace(model)) continue;
                    bool pulled = await Services.LocalAiDetector.PullModelAsync(model, status =>
                    {
                        // BeginInvoke posts the label update to the UI thread; any exception from
                        // posting, such as once the window handle is gone, is ignored so progress
                        // reporting cannot end the pull.
                        try { this.BeginInvoke((Action)(() => _lblDetect.Text = string.Format(Properties.Strings.AiSettings_Pulling_Format, model, status))); } catch { }
                    }, cts.Token);
                    // One failed pull marks the whole run failed, but the loop still tries the
                    // other model.
                    ok &= pulled;
                }
                _lblDetect.Text = ok ? Properties.Strings.AiSettings_PullDone : Properties.Strings.AiSettings_PullFailed;
                // On failure the button stays visible so the pull can be retried.
                if (ok) _btnPull.Visible = false;
            }
            catch (Exception ex) { _lblDetect.Text = ex.GetBaseException().Message; }
            finally { _btnPull.Enabled = true; _btnDetect.Enabled = true; }
        }

        private void RefreshUsage()
        {
            // The detailed ledger stays in "View usage..." (Details).
            try
            {
                // Sums Calls, TokensIn and TokensOut over all rows, e.g. rows (3, 1000, 200) and
                // (2, 500, 50) give 5 calls, 1500 in and 250 out. Zero calls, a null table or any
                // exception (such as a DBNull cell) shows the no-usage text.
                var totals = Services.AiUsageLedger.Totals();
                long calls = 0, tIn = 0, tOut = 0;
                if (totals != null)
                    foreach (System.Data.DataRow r in totals.Rows)
                    {
                        calls += Convert.ToInt64(r["Calls"]);
                        tIn += Convert.ToInt64(r["TokensIn"]);
                        tOut += Convert.ToInt64(r["TokensOut"]);
                    }
                _lblUsage.Text = calls == 0 ? Properties.Strings.AiSettings_UsageNone : string.Format(Properties.Strings.AiSettings_Usage_Format, calls, tIn, tOut);
            }
            catch { _lblUsage.Text = Properties.Strings.AiSettings_UsageNone; }
        }

        /// <summary>
        /// Trims each box into the flat fields; a null Text becomes empty.
        /// </summary>
        private void PushUiToFlat()
        {
            _settings.ApiKey = (txtApiKey.Text ?? string.Empty).Trim();
            _settings.ApiUrl = (txtApiUrl.Text ?? string.Empty).Trim();
            _settings.Model = (txtModel.Text ?? string.Empty).Trim();
            _settings.VisionModel = (txtVisionModel.Text ?? string.Empty).Trim();
        }

        /// <summary>
        /// Unlike LoadIntoUi, this substitutes no defaults, so an empty field shows as an empty
        /// box.
        /// </summary>
        private void PullFlatToUi()
        {
            txtApiKey.Text = _settings.ApiKey ?? string.Empty;
            txtApiUrl.Text = _settings.ApiUrl ?? string.Empty;
            txtModel.Text = _settings.Model ?? string.Empty;
            txtVisionModel.Text = _settings.VisionModel ?? string.Empty;
        }

        private void LoadIntoUi()
        {
            chkWorkerEnabled.Checked = _settings.WorkerEnabled;
            chkAiEnabled.Checked = _settings.Enabled;
            txtApiKey.Text = _settings.ApiKey ?? string.Empty;
            // Empty stored values fall back to the OpenAI endpoint and model, but only in the
            // boxes; the working copy changes only when OK pushes them.
            txtApiUrl.Text = string.IsNullOrEmpty(_settings.ApiUrl) ? "https://api.openai.com/v1/chat/completions" : _settings.ApiUrl;
            txtModel.Text = string.IsNullOrEmpty(_settings.Model) ? "gpt-4o-mini" : _settings.Model;
            // An empty VisionModel becomes "gpt-4o-mini" when ApiUrl is also empty, and the second
            // literal when an ApiUrl is stored.
            txtVisionModel.Text = !string.IsNullOrEmpty(_settings.VisionModel) ? _settings.VisionModel
                : string.IsNullOrEmpty(_settings.ApiUrl) ? "gpt-4o-mini" : "qwen2.5vl:7b";
            // Clamped into 0–5000 because NumericUpDown rejects values outside its range: a stored
            // 9000 shows 5000 and -5 shows 0.
            numShortThreshold.Value = Math.Min(numShortThreshold.Maximum, Math.Max(numShortThreshold.Minimum, _settings.ShortContentSkipThreshold));
            if (_chkPreferLocal != null) _chkPreferLocal.Checked = _settings.PreferLocalFirst;
            PullCostFromActive();
            // Called directly because setting Checked to the designer default (false) raises no
            // CheckedChanged, so the handler would not run.
            ApplyAiEnabledChrome();
        }

        private void chkAiEnabled_CheckedChanged(object sender, EventArgs e) => ApplyAiEnabledChrome();

        private void ApplyAiEnabledChrome()
        {
            // Disabling the boxes keeps their values; OK still saves them whatever this checkbox
            // says.
            bool on = chkAiEnabled.Checked;
            txtApiKey.Enabled = on;
            txtApiUrl.Enabled = on;
            txtModel.Enabled = on;
            txtVisionModel.Enabled = on;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Every UI value, including the active profile's text and cost fields, must reach the
            // working copy before Save writes it.
            _settings.WorkerEnabled = chkWorkerEnabled.Checked;
            _settings.Enabled = chkAiEnabled.Checked;
            PushUiToFlat();
            PushCostToActive();
            _settings.ShortContentSkipThreshold = (int)numShortThreshold.Value;
            _settings.PreferLocalFirst = _chkPreferLocal.Checked;
            _settings.Save();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Nothing is written, so every edit held only in the working copy is dropped with the
            // dialog.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
