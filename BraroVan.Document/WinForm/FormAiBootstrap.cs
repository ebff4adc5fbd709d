/*
 * Collects a folder name, description and free-text input, turns the input into a JSON result
 * (from an AI chat call, a local envelope, or both), shows a preview rendered by the chosen
 * plugin, and hands the result to that plugin to create the folder. The selected entry drives the
 * placeholders, the Generate label, whether the examples box shows, and the layout. Changing the
 * selection discards any pending result through ClearPreview. Generate fills _lastAiResult and
 * _hasResult, which UpdateButtonStates reads to enable Confirm. Confirm passes the constructor's
 * project and parent ids to ApplyBootstrap and, on success, records the new folder and closes with
 * DialogResult.OK.
 */
using System;
using System.Text.Json;
using System.Windows.Forms;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;

namespace BraroVan.Document.WinForm;

/// <summary>
/// AI Bootstrap dialog. Lists bootstrap-capable plugin folder types, optionally calls
/// AI to translate the user's description into the type's domain shape, shows a preview
/// and lets the selected plugin create the folder from the result.
/// </summary>
internal class FormAiBootstrap : Form
{
    /// <summary>
    /// Set only after ApplyBootstrap succeeds, so callers should read it only when the dialog
    /// returns OK.
    /// </summary>
    public string CreatedFolderName { get; private set; }
    /// <summary>
    /// Stays -1 if the user cancels or ApplyBootstrap throws.
    /// </summary>
    public int CreatedFolderId { get; private set; } = -1;

    // Compact when no preview; expanded when preview is showing. Without this we'd
    // have a large empty grey box dominating the dialog even before the user clicks
    // Generate. Compact also fits more comfortably on small screens.
    private const int CompactWithExamples = 370;
    private const int CompactNoExamples = 290;
    private const int ExpandedHeight = 570;

    /// <summary>
    /// Only an explicit false hides examples; a null selection or null descriptor counts as showing
    /// them and gives 370.
    /// </summary>
    private int CurrentCompactHeight => _selected?.Descriptor?.ShowExamplesField == false
        ? CompactNoExamples : CompactWithExamples;

    /// <summary>
    /// Example with examples shown: hiding sets the minimum height to 370 and the client height to
    /// 370, while showing sets the minimum to 480 and the client height to 570. MinimumSize is
    /// changed before ClientSize so the expanded minimum does not clamp the shrink to compact.
    /// </summary>
    private void SetPreviewVisible(bool visible)
    {
        lblPreview.Visible = visible;
        txtPreview.Visible = visible;
        var compact = CurrentCompactHeight;
        var target = visible ? ExpandedHeight : compact;
        // MinimumSize constrains manual resize; bump or shrink to follow.
        if (visible)
            MinimumSize = new System.Drawing.Size(MinimumSize.Width, 480);
        else
            MinimumSize = new System.Drawing.Size(MinimumSize.Width, compact);
        ClientSize = new System.Drawing.Size(ClientSize.Width, target);
        // Mono keeps a multiline box's minimum height while the dialog is compact, so the anchored
        // preview would grow back past y=510 over the Generate button: its edges are set again.
        if (visible) RepositionPreview(_selected?.Descriptor?.ShowExamplesField ?? true);
    }


    /// <summary>
    /// Index-aligned with cboFolderType.Items, so a combo index maps straight to an entry.
    /// </summary>
    readonly System.Collections.Generic.List<PluginBootstrapDiscovery.Entry> _entries;
    readonly int _projectId;
    readonly int _parentId;

    PluginBootstrapDiscovery.Entry _selected;
    /// <summary>
    /// A default JsonElement until Generate succeeds, and reset by ClearPreview; it is still passed
    /// to ApplyBootstrap when Confirm is allowed without a Generate.
    /// </summary>
    JsonElement _lastAiResult;
    bool _hasResult;

    private System.ComponentModel.IContainer components;
    private Label lblFolderType;
    private ComboBox cboFolderType;
    private Label lblName;
    private TextBox txtName;
    private Label lblDesc;
    private TextBox txtDesc;
    private Label lblPrompt;
    private TextBox txtPrompt;
    private Label lblExamples;
    private TextBox txtExamples;
    private Button btnGenerate;
    private Label lblStatus;
    private Label lblPreview;
    private TextBox txtPreview;
    private Button btnConfirm;
    private Button btnCancel;

    /// <summary>
    /// A null list becomes empty, which leaves _selected null and Confirm disabled.
    /// InitializeComponent must run first because every control used below is created there.
    /// </summary>
    public FormAiBootstrap(System.Collections.Generic.List<PluginBootstrapDiscovery.Entry> entries, int projectId, int parentId)
    {
        InitializeComponent();

        _entries = entries ?? new System.Collections.Generic.List<PluginBootstrapDiscovery.Entry>();
        _projectId = projectId;
        _parentId = parentId;

        Text = Strings.AiBootstrap_Title;
        lblFolderType.Text = Strings.AiBootstrap_FolderTypeLabel;
        lblName.Text = Strings.AiBootstrap_NameLabel;
        lblDesc.Text = Strings.AiBootstrap_DescLabel;
        lblPrompt.Text = Strings.AiBootstrap_PromptLabel;
        lblExamples.Text = Strings.AiBootstrap_ExamplesLabel;
        btnGenerate.Text = Strings.AiBootstrap_GenerateBtn;
        lblPreview.Text = Strings.AiBootstrap_PreviewLabel;
        btnConfirm.Text = Strings.AiBootstrap_ConfirmBtn;
        btnCancel.Text = Strings.AiBootstrap_CancelBtn;

        // Must precede UpdatePlaceholders and UpdateButtonStates, which read the _selected value
        // it sets.
        PopulateFolderTypes();
        UpdatePlaceholders();
        UpdateButtonStates();
        // Open in compact mode; preview area revealed only after the user clicks Generate.
        SetPreviewVisible(false);
    }

    // Hide the type combo and its label when only one type is available -- a dropdown
    // with one entry adds visual noise without giving the user anything to choose from.
    void PopulateFolderTypes()
    {
        cboFolderType.Items.Clear();
        foreach (var e in _entries)
            cboFolderType.Items.Add(e.Descriptor.FolderTypeDisplayName ?? e.AssemblyId);

        if (_entries.Count > 0)
        {
            // Setting the index raises SelectedIndexChanged, so the handler's placeholder, label
            // and preview updates also run here.
            cboFolderType.SelectedIndex = 0;
            _selected = _entries[0];
            UpdateGenerateButtonLabel();
        }

        // With zero or one entry, the combo and its label are both hidden.
        bool singleType = _entries.Count <= 1;
        lblFolderType.Visible = !singleType;
        cboFolderType.Visible = !singleType;
    }

    // Refresh placeholder text and visibility of the examples field whenever the selected
    // folder type changes. The examples field is hidden only when the descriptor opts out.
    void UpdatePlaceholders()
    {
        var d = _selected?.Descriptor;
        SetPlaceholder(txtPrompt, d?.DescriptionPlaceholder ?? "");
        SetPlaceholder(txtExamples, d?.ExamplesPlaceholder ?? "");
        lblStatus.Text = d?.InputHint ?? "";

        // A null descriptor or null flag shows the examples box, matching CurrentCompactHeight.
        bool examples = d?.ShowExamplesField ?? true;
        lblExamples.Visible = examples;
        txtExamples.Visible = examples;
        // Reflow the preview label / textarea when the examples field is hidden so the
        // textarea sits just below the prompt row instead of leaving a gray gap.
        RepositionPreview(examples);
    }

    // net48's TextBox has no PlaceholderText: a grey label inside the box shows the hint while
    // the box is empty and unfocused.
    static void SetPlaceholder(TextBox box, string text)
    {
        // Reuses the first child Label, so later calls on each type change only update the text
        // instead of stacking labels and handlers.
        var cue = box.Controls.OfType<Label>().FirstOrDefault();
        if (cue == null)
        {
            cue = new Label { Dock = DockStyle.Fill, ForeColor = System.Drawing.SystemColors.GrayText, BackColor = box.BackColor };
            cue.Click += (s, e) => box.Focus();
            box.Enter += (s, e) => cue.Visible = false;
            // On leaving, the hint comes back only if the box is still empty and the hint is not
            // blank.
            box.Leave += (s, e) => cue.Visible = box.TextLength == 0 && cue.Text.Length > 0;
            box.Controls.Add(cue);
        }
        cue.Text = text;
        // An empty hint keeps the cue hidden whatever the box holds.
        cue.Visible = box.TextLength == 0 && text.Length > 0 && !box.Focused;
    }

    void RepositionPreview(bool examplesShown)
    {
        // The InitializeComponent layout has examples at Top=219 (label 202) and
        // preview at Top=330 (label 312). When examples are hidden, shift preview up
        // by 102 px so the gap collapses without re-flowing everything above.
        int labelTop = examplesShown ? 312 : 210;
        int textTop = examplesShown ? 330 : 228;
        lblPreview.Top = labelTop;
        txtPreview.Top = textTop;
        // Keep the textarea's bottom edge at y=510.
        int bottomMargin = 510;
        // Height is 510 - 330 = 180 with examples, or 510 - 228 = 282 without.
        txtPreview.Height = bottomMargin - textTop;
    }

    void cboFolderType_SelectedIndexChanged(object sender, EventArgs e)
    {
        int idx = cboFolderType.SelectedIndex;
        // Ignores -1, which the combo reports when it has no selection.
        if (idx < 0 || idx >= _entries.Count) return;
        _selected = _entries[idx];
        UpdatePlaceholders();
        UpdateGenerateButtonLabel();
        ClearPreview();
    }

    void UpdateGenerateButtonLabel()
    {
        string lbl = _selected?.Descriptor?.GenerateButtonLabel;
        // A null or empty plugin label falls back to the localized default.
        btnGenerate.Text = string.IsNullOrEmpty(lbl) ? Strings.AiBootstrap_GenerateBtn : lbl;
    }

    void ClearPreview()
    {
        _hasResult = false;
        _lastAiResult = default;
        txtPreview.Text = "";
        SetPreviewVisible(false);
        UpdateButtonStates();
    }

    /// <summary>
    /// Confirm is enabled when a folder type is selected, a name is entered, and either
    /// the type is AI-backed or Generate has produced a result.
    /// </summary>
    void UpdateButtonStates()
    {
        // For example, with UsesAi false and no Generate yet, Confirm stays disabled until
        // Generate sets _hasResult. An AI-backed type enables Confirm as soon as a name is typed.
        bool canConfirm = (_selected?.Descriptor?.UsesAi ?? true) || _hasResult;
        btnConfirm.Visible = true;
        btnConfirm.Enabled = canConfirm
                          && _selected != null
                          && !string.IsNullOrWhiteSpace(txtName.Text);
    }

    void txtName_TextChanged(object sender, EventArgs e) => UpdateButtonStates();

    /// <summary>
    /// Every exception is caught here, and finally re-enables the controls whether the call
    /// succeeds, fails or throws.
    /// </summary>
    async void btnGenerate_Click(object sender, EventArgs eArgs)
    {
        if (_selected == null) return;
        // An empty prompt is rejected before the dialog goes busy.
        string prompt = (txtPrompt.Text ?? "").Trim();
        if (string.IsNullOrEmpty(prompt))
        {
            ShowInfo(Strings.AiBootstrap_PromptEmpty_Message);
            return;
        }

        string examples = (txtExamples.Text ?? "").Trim();
        SetBusy(true);
        try
        {
            // Non-AI types: treat the typed text as the synthetic AI result so the
            // plugin gets a uniform input shape. FallbackToAi lets bracket / CSV / etc.
            // formats still get a usable preview when deterministic parsing fails.
            if (_selected.Descriptor.UsesAi == false)
            {
                _lastAiResult = BuildSyntheticAiResult(prompt, examples);
                _hasResult = true;
                // The fallback runs only when the plugin finds nothing in the envelope; if the
                // fallback returns null, the synthetic result is kept and _hasResult stays true.
                if (_selected.Descriptor.FallbackToAi && !PluginHasParsedContent(_lastAiResult))
                {
                    var fallback = await TryAiFallbackAsync(prompt, examples);
                    if (fallback.HasValue)
                    {
                        // The merge puts the user's own text back into the AI result so the plugin
                        // still receives description and examples.
                        _lastAiResult = MergeSourceIntoAiResult(fallback.Value, prompt, examples);
                        _hasResult = true;
                    }
                }
                RenderAndShowPreview();
                return;
            }

            // Ask AI to structure the input -- merge prompt + examples so the
            // model sees both the user's intent and the format signal in one chat turn.
            string userText = string.IsNullOrEmpty(examples)
                ? prompt
                : prompt + "\n\nExample data the user provided:\n" + examples;

            // The token cancels the request after 60 seconds.
            using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(60));
            var result = await AiChatClient.PostJsonAsync(_selected.Descriptor.SystemPrompt, userText, cts.Token);

            // On an empty reply the old result and preview are dropped, so Confirm then depends
            // only on UsesAi.
            if (result == null || !result.HasContent)
            {
                ShowInfo(string.Format(Strings.AiBootstrap_ErrorPrefix, result?.Error ?? "(no response)"));
                ClearPreview();
                return;
            }

            _lastAiResult = result.Content;
            _hasResult = true;

            RenderAndShowPreview();
        }
        catch (Exception ex)
        {
            ShowInfo(string.Format(Strings.AiBootstrap_ErrorPrefix, ex.Message));
        }
        finally
        {
            SetBusy(false);
            UpdateButtonStates();
        }
    }

    /// <summary>
    /// Rendering errors go into the preview text rather than a message box, and the preview is
    /// still revealed.
    /// </summary>
    void RenderAndShowPreview()
    {
        string preview;
        try { preview = _selected.Factory().RenderPreview(_lastAiResult) ?? ""; }
        catch (Exception ex) { preview = "Could not render preview: " + ex.Message; }
        txtPreview.Text = preview;
        SetPreviewVisible(true);
    }

    /// <summary>
    /// Wraps the user's typed text+examples in a JSON envelope so non-AI plugin types get
    /// a uniform AiResult input shape. Plugins read <c>description</c> and <c>examples</c>
    /// fields directly and run their own deterministic parser.
    /// </summary>
    static JsonElement BuildSyntheticAiResult(string description, string examples)
    {
        // Null inputs become empty strings so both properties always exist.
        var envelope = new { description = description ?? "", examples = examples ?? "" };
        string json = JsonSerializer.Serialize(envelope);
        using var doc = JsonDocument.Parse(json);
        // The clone outlives the JsonDocument, which the using disposes on return.
        return doc.RootElement.Clone();
    }

    bool PluginHasParsedContent(JsonElement aiResult)
    {
        // A throwing plugin counts as having no content, which lets the AI fallback run.
        try { return _selected.Factory().HasParsedContent(aiResult); }
        catch { return false; }
    }

    /// <summary>
    /// Example: AI {"items":[1],"description":"x"} with prompt "p" becomes
    /// {"description":"p","examples":"","items":[1]}. The user's text replaces same-named AI
    /// properties, and a non-object AI result adds nothing.
    /// </summary>
    static JsonElement MergeSourceIntoAiResult(JsonElement aiObj, string description, string examples)
    {
        using var ms = new System.IO.MemoryStream();
        using (var w = new Utf8JsonWriter(ms))
        {
            w.WriteStartObject();
            w.WriteString("description", description ?? "");
            w.WriteString("examples", examples ?? "");
            if (aiObj.ValueKind == JsonValueKind.Object)
            {
                foreach (var prop in aiObj.EnumerateObject())
                {
                    if (prop.Name == "description" || prop.Name == "examples") continue;
                    prop.WriteTo(w);
                }
            }
            w.WriteEndObject();
        }
        // The writer was flushed when its block closed, and the stream is rewound so parsing
        // starts at the first byte.
        ms.Position = 0;
        using var doc = JsonDocument.Parse(ms);
        return doc.RootElement.Clone();
    }

    /// <summary>
    /// Returns null when there is no system prompt, when the reply is empty, or on any exception,
    /// so the caller keeps its synthetic result.
    /// </summary>
    async System.Threading.Tasks.Task<JsonElement?> TryAiFallbackAsync(string prompt, string examples)
    {
        string sys = _selected.Descriptor.SystemPrompt;
        if (string.IsNullOrEmpty(sys)) return null;
        string userText = string.IsNullOrEmpty(examples)
            ? prompt
            : prompt + "\n\nExample data the user provided:\n" + examples;
        try
        {
            using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(60));
            var result = await AiChatClient.PostJsonAsync(sys, userText, cts.Token);
            if (result == null || !result.HasContent) return null;
            return result.Content;
        }
        catch { return null; }
    }

    void btnConfirm_Click(object sender, EventArgs e)
    {
        if (_selected == null) return;
        // The name is trimmed and must not be blank, while the description may be empty.
        string name = (txtName.Text ?? "").Trim();
        if (string.IsNullOrEmpty(name))
        {
            ShowInfo(Strings.AiBootstrap_NameEmpty_Message);
            return;
        }
        string desc = (txtDesc.Text ?? "").Trim();

        try
        {
            // On an exception the dialog stays open with its inputs intact, so the user can retry.
            int newId = _selected.Factory().ApplyBootstrap(_projectId, _parentId, name, desc, _lastAiResult);
            CreatedFolderId = newId;
            CreatedFolderName = name;
            MessageBox.Show(this, string.Format(Strings.AiBootstrap_Success_Format, name), Strings.AiBootstrap_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, string.Format(Strings.AiBootstrap_ApplyFailed_Format, ex.Message), Strings.AiBootstrap_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Close();
    }

    /// <summary>
    /// Cancel is disabled while busy so the dialog cannot close during a pending call. Confirm is
    /// forced off and recomputed by UpdateButtonStates afterwards.
    /// </summary>
    void SetBusy(bool busy)
    {
        btnGenerate.Enabled = !busy;
        btnCancel.Enabled = !busy;
        cboFolderType.Enabled = !busy;
        txtName.Enabled = !busy;
        txtDesc.Enabled = !busy;
        txtPrompt.Enabled = !busy;
        txtExamples.Enabled = !busy;
        // When not busy, the status line goes back to the descriptor's hint.
        lblStatus.Text = busy ? Strings.AiBootstrap_Generating : (_selected?.Descriptor?.InputHint ?? "");
        Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        if (!busy) UpdateButtonStates(); else btnConfirm.Enabled = false;
    }

    void ShowInfo(string message) =>
        MessageBox.Show(this, message, Strings.AiBootstrap_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);

    protected override void Dispose(bool disposing)
    {
        // Only components is released here; the child controls belong to the form's Controls
        // collection.
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// RepositionPreview and the Mono handling rely on these coordinates: examples at 219, preview
    /// at 330 with its bottom at 510, and buttons at 525. The client starts at the expanded 570,
    /// and the constructor then shrinks it.
    /// </summary>
    private void InitializeComponent()
    {
        lblFolderType = new Label();
        cboFolderType = new ComboBox();
        lblName = new Label();
        txtName = new TextBox();
        lblDesc = new Label();
        txtDesc = new TextBox();
        lblPrompt = new Label();
        txtPrompt = new TextBox();
        lblExamples = new Label();
        txtExamples = new TextBox();
        btnGenerate = new Button();
        lblStatus = new Label();
        lblPreview = new Label();
        txtPreview = new TextBox();
        btnConfirm = new Button();
        btnCancel = new Button();
        SuspendLayout();

        lblFolderType.AutoSize = true;
        lblFolderType.Location = new System.Drawing.Point(15, 18);
        lblFolderType.Name = "lblFolderType";
        lblFolderType.Size = new System.Drawing.Size(80, 13);
        lblFolderType.TabIndex = 0;

        cboFolderType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        cboFolderType.DropDownStyle = ComboBoxStyle.DropDownList;
        cboFolderType.Location = new System.Drawing.Point(130, 15);
        cboFolderType.Name = "cboFolderType";
        cboFolderType.Size = new System.Drawing.Size(505, 21);
        cboFolderType.TabIndex = 1;
        cboFolderType.SelectedIndexChanged += cboFolderType_SelectedIndexChanged;

        lblName.AutoSize = true;
        lblName.Location = new System.Drawing.Point(15, 50);
        lblName.Name = "lblName";
        lblName.Size = new System.Drawing.Size(80, 13);
        lblName.TabIndex = 2;

        txtName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        txtName.Location = new System.Drawing.Point(130, 47);
        txtName.Name = "txtName";
        txtName.Size = new System.Drawing.Size(505, 22);
        txtName.TabIndex = 3;
        txtName.TextChanged += txtName_TextChanged;

        lblDesc.AutoSize = true;
        lblDesc.Location = new System.Drawing.Point(15, 80);
        lblDesc.Name = "lblDesc";
        lblDesc.Size = new System.Drawing.Size(110, 13);
        lblDesc.TabIndex = 4;

        txtDesc.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        txtDesc.Location = new System.Drawing.Point(130, 77);
        txtDesc.Name = "txtDesc";
        txtDesc.Size = new System.Drawing.Size(505, 22);
        txtDesc.TabIndex = 5;

        lblPrompt.AutoSize = true;
        lblPrompt.Location = new System.Drawing.Point(15, 115);
        lblPrompt.Name = "lblPrompt";
        lblPrompt.Size = new System.Drawing.Size(200, 13);
        lblPrompt.TabIndex = 6;

        txtPrompt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        txtPrompt.Location = new System.Drawing.Point(15, 132);
        txtPrompt.Multiline = true;
        txtPrompt.Name = "txtPrompt";
        txtPrompt.ScrollBars = ScrollBars.Vertical;
        txtPrompt.Size = new System.Drawing.Size(620, 60);
        txtPrompt.TabIndex = 7;

        lblExamples.AutoSize = true;
        lblExamples.Location = new System.Drawing.Point(15, 202);
        lblExamples.Name = "lblExamples";
        lblExamples.Size = new System.Drawing.Size(200, 13);
        lblExamples.TabIndex = 8;

        txtExamples.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        txtExamples.Location = new System.Drawing.Point(15, 219);
        txtExamples.Multiline = true;
        txtExamples.Name = "txtExamples";
        txtExamples.ScrollBars = ScrollBars.Vertical;
        txtExamples.Size = new System.Drawing.Size(620, 45);
        txtExamples.TabIndex = 9;

        btnGenerate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        btnGenerate.Location = new System.Drawing.Point(15, 525);
        btnGenerate.Name = "btnGenerate";
        btnGenerate.Size = new System.Drawing.Size(110, 30);
        btnGenerate.TabIndex = 10;
        btnGenerate.UseVisualStyleBackColor = true;
        btnGenerate.Click += btnGenerate_Click;

        lblStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        lblStatus.AutoSize = false;
        lblStatus.Location = new System.Drawing.Point(135, 530);
        lblStatus.Name = "lblStatus";
        lblStatus.Size = new System.Drawing.Size(280, 22);
        lblStatus.ForeColor = System.Drawing.SystemColors.GrayText;
        lblStatus.TabIndex = 11;

        lblPreview.AutoSize = true;
        lblPreview.Location = new System.Drawing.Point(15, 312);
        lblPreview.Name = "lblPreview";
        lblPreview.Size = new System.Drawing.Size(80, 13);
        lblPreview.TabIndex = 12;

        txtPreview.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        txtPreview.Font = new System.Drawing.Font("Segoe UI", 9f);
        txtPreview.Location = new System.Drawing.Point(15, 330);
        txtPreview.Multiline = true;
        txtPreview.Name = "txtPreview";
        txtPreview.ReadOnly = true;
        txtPreview.ScrollBars = ScrollBars.Vertical;
        txtPreview.Size = new System.Drawing.Size(620, 180);
        txtPreview.TabIndex = 13;

        btnConfirm.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnConfirm.Location = new System.Drawing.Point(425, 525);
        btnConfirm.Name = "btnConfirm";
        btnConfirm.Size = new System.Drawing.Size(120, 30);
        btnConfirm.TabIndex = 14;
        btnConfirm.UseVisualStyleBackColor = true;
        btnConfirm.Click += btnConfirm_Click;

        btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnCancel.Location = new System.Drawing.Point(550, 525);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new System.Drawing.Size(85, 30);
        btnCancel.TabIndex = 15;
        btnCancel.UseVisualStyleBackColor = true;
        btnCancel.Click += btnCancel_Click;

        CancelButton = btnCancel;
        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(650, ExpandedHeight);
        Controls.Add(btnCancel);
        Controls.Add(btnConfirm);
        Controls.Add(txtPreview);
        Controls.Add(lblPreview);
        Controls.Add(lblStatus);
        Controls.Add(btnGenerate);
        Controls.Add(txtExamples);
        Controls.Add(lblExamples);
        Controls.Add(txtPrompt);
        Controls.Add(lblPrompt);
        Controls.Add(txtDesc);
        Controls.Add(lblDesc);
        Controls.Add(txtName);
        Controls.Add(lblName);
        Controls.Add(cboFolderType);
        Controls.Add(lblFolderType);
        MinimumSize = new System.Drawing.Size(560, 480);
        Name = "FormAiBootstrap";
        StartPosition = FormStartPosition.CenterParent;
        ResumeLayout(false);
        PerformLayout();
    }
}
