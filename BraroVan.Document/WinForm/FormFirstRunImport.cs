using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using BraroVan.Document.Editor.BookmarkImport;
using BraroVan.Document.Properties;

namespace BraroVan.Document.WinForm
{
    /// <summary>
    /// First-run import dialog. One themed screen that:
    ///   - Asks for a project name up front, defaulting to the localisable "My Project"
    ///     so the user doesn't have to invent one before starting.
    ///   - Lists the default sources (Chrome, Edge, My Documents, My Pictures); rows whose
    ///     source is missing on this machine are shown but can't be checked.
    ///   - Lets the user add further folders of their own.
    /// </summary>
    public partial class FormFirstRunImport : Form
    {
        private readonly bool _firstRun;

        /// <summary>
        /// Suppresses cboLanguage.SelectedIndexChanged while we are programmatically
        /// repopulating the combo itself (PopulateLanguagePicker, ApplyLocalizedStrings).
        /// Otherwise setting SelectedIndex on an empty combo fires the event with no
        /// items, and changing item text mid-population fires it again on the just-
        /// removed entry.
        /// </summary>
        private bool _suppressLanguageEvent;

        /// <summary>
        /// Tracks whether the project-name field still holds the auto-applied first-run
        /// default. When the user picks another UI language, ApplyLocalizedStrings refreshes
        /// that field to the new default — but only when they haven't hand-typed a custom
        /// name, otherwise we'd silently overwrite their work.
        /// </summary>
        private string _lastAppliedDefaultProjectName;

        /// <summary>
        /// This stays null until Import or Skip closes the dialog. The restore link never sets it.
        /// </summary>
        public string ProjectName { get; private set; }
        public IList<ImportSource> SelectedSources { get; }
        public bool Accepted { get; private set; }
        public bool RestoreRequested { get; private set; }

        /// <param name="firstRun">
        /// True (default) when this dialog appears as the First Run / Create flow — 
        /// project-name field pre-filled, "Skip" wording, restore link visible.
        /// False when re-importing into an existing collection (AddSource) — the project
        /// name is owned by the collection rather than the user, so the field hides, the
        /// title / intro mention importing into the open collection, and the button
        /// wording reflects that we're not creating a new project.
        /// </param>
        public FormFirstRunImport(bool firstRun = true)
        {
            SelectedSources = new List<ImportSource>();
            _firstRun = firstRun;

            // Every step below reads or moves designer controls, so InitializeComponent must come
            // first. ConfigureModeChrome relies on the designer's original Top values.
            InitializeComponent();
            PopulateLanguagePicker();
            ApplyLocalizedStrings();
            ConfigureModeChrome();

            PopulateDefaultSources();

            // Pre-fill the project name with the (localisable) default and select it so
            // the user can either accept it as-is or type over it without manually
            // clearing the field first. Remember it as the most recently auto-applied
            // default so a later language change can refresh it without disturbing a
            // hand-typed name.
            if (_firstRun)
            {
                txtProjectName.Text = Strings.FirstRun_DefaultProjectName;
                _lastAppliedDefaultProjectName = txtProjectName.Text;
                txtProjectName.SelectAll();

                var restoreLink = new LinkLabel
                {
                    Text = Strings.FirstRun_RestoreOnline,
                    AutoSize = true,
                    Anchor = AnchorStyles.Left | AnchorStyles.Bottom
                };
                int linkY = btnImport.Bottom + 10;
                restoreLink.Location = new System.Drawing.Point(20, linkY);
                // The restore link sits 10px under the action row: 352 + 30 + 10 = 392. The 400px
                // form is too short for that, so it grows to fit the link plus a 12px margin, e.g.
                // 419 for a 15px-high link.
                if (ClientSize.Height < linkY + restoreLink.PreferredHeight + 12)
                    ClientSize = new System.Drawing.Size(ClientSize.Width, linkY + restoreLink.PreferredHeight + 12);
                restoreLink.LinkClicked += (s, e) =>
                {
                    RestoreRequested = true;
                    // Restore closes with Cancel and leaves Accepted false. The caller tells it
                    // apart from a plain cancel only by RestoreRequested.
                    DialogResult = DialogResult.Cancel;
                    Close();
                };
                Controls.Add(restoreLink);
                restoreLink.BringToFront();
            }
        }

        private void PopulateLanguagePicker()
        {
            _suppressLanguageEvent = true;
            try
            {
                cboLanguage.Items.Clear();
                // A null language maps to empty, matches no entry, and falls back to the first
                // item.
                string current = LocalizationService.CurrentLanguage ?? string.Empty;
                int selectIndex = 0;
                for (int i = 0; i < LocalizationService.SupportedLanguages.Length; i++)
                {
                    var lang = LocalizationService.SupportedLanguages[i];
                    cboLanguage.Items.Add(lang.Item2);
                    if (string.Equals(lang.Item1, current, StringComparison.OrdinalIgnoreCase))
                        selectIndex = i;
                }
                // Setting SelectedIndex = 0 on an empty combo throws, so an empty language list
                // leaves nothing selected.
                if (cboLanguage.Items.Count > 0)
                    cboLanguage.SelectedIndex = selectIndex;
            }
            finally
            {
                _suppressLanguageEvent = false;
            }
        }

        private void ApplyLocalizedStrings()
        {
            Text = _firstRun ? Strings.FirstRun_Title : Strings.ImportFolders_Title;
            lblWelcome.Text = _firstRun ? Strings.FirstRun_Welcome : Strings.ImportFolders_Welcome;
            lblIntro.Text = _firstRun ? Strings.FirstRun_Intro : Strings.ImportFolders_Intro;
            lblProjectName.Text = Strings.FirstRun_ProjectNameLabel;
            lblFoldersHeader.Text = Strings.FirstRun_FoldersHeader;
            lblReassure.Text = Strings.FirstRun_LinkReassurance;
            btnAddFolder.Text = Strings.ImportFolders_AddFolder;
            btnImport.Text = Strings.FirstRun_Import;
            // Cancel button in AddSource mode reads "Cancel" rather than the first-run "Skip".
            btnSkip.Text = _firstRun ? Strings.FirstRun_Skip : Strings.BelmeTra_Cancel_Fallback;
            lblLanguage.Text = Strings.FirstRun_LanguageLabel;
        }

        private void cboLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_suppressLanguageEvent)
                return;
            int idx = cboLanguage.SelectedIndex;
            // The combo index maps straight onto SupportedLanguages because PopulateLanguagePicker
            // adds items in that same order. Any reordering or filtering there breaks this lookup.
            if (idx < 0 || idx >= LocalizationService.SupportedLanguages.Length)
                return;
            string newLang = LocalizationService.SupportedLanguages[idx].Item1;
            if (string.Equals(newLang, LocalizationService.CurrentLanguage, StringComparison.OrdinalIgnoreCase))
                return;

            LocalizationService.SetLanguage(newLang);

            // Capture the folders the user already added with their checkbox state,
            // tear down the list, then rebuild with localized default names and the
            // same user-added entries.
            var savedCheckedPaths = new List<(ImportSource Source, bool Checked)>();
            for (int i = 0; i < lstSources.Items.Count; i++)
            {
                var src = lstSources.Items[i] as ImportSource;
                if (src == null) continue;
                // Default rows are dropped rather than saved. They are rebuilt below with fresh
                // localized names, a fresh presence check and a fresh "not found" suffix, and they
                // come back unchecked.
                if (src.IsDefault)
                {
                    continue;
                }
                savedCheckedPaths.Add((src, lstSources.GetItemChecked(i)));
            }

            // This runs after SetLanguage, and the default rows below are rebuilt from the same
            // Strings lookups.
            ApplyLocalizedStrings();

            lstSources.Items.Clear();
            PopulateDefaultSources();
            foreach (var (src, isChecked) in savedCheckedPaths)
            {
                lstSources.Items.Add(src, isChecked);
            }

            // Refresh the project-name field to whatever the new default is, but only when
            // the user hasn't typed their own name. Empty or matching the prior auto-applied
            // value → safe to swap. Custom finished name → leave alone.
            if (_firstRun
                && (string.IsNullOrEmpty(txtProjectName.Text)
                    || txtProjectName.Text == _lastAppliedDefaultProjectName))
            {
                _suppressLanguageEvent = true;
                try
                {
                    txtProjectName.Text = Strings.FirstRun_DefaultProjectName;
                    _lastAppliedDefaultProjectName = txtProjectName.Text;
                    txtProjectName.SelectAll();
                }
                finally
                {
                    _suppressLanguageEvent = false;
                }
            }
        }

        private void ConfigureModeChrome()
        {
            if (_firstRun)
                return;

            // AddSource mode: hide the project-name label/field (the collection already has a
            // name; we don't ask for one). The folders header and list slide up into the freed
            // space so the user has a taller select-area to scan.
            lblProjectName.Visible = false;
            txtProjectName.Visible = false;
            // Measured from the designer positions: 162 - 102 = 60, so the header moves to 102,
            // the list to 124 and its height grows from 140 to 200, keeping its bottom at 324. A
            // second call would measure 0 and change nothing.
            int labelHeaderOffset = lblFoldersHeader.Top - lblProjectName.Top;
            lblFoldersHeader.Top -= labelHeaderOffset;
            lstSources.Top -= labelHeaderOffset;
            lstSources.Height += labelHeaderOffset;
            // The reassurance label and button row keep their Top values, which lines up
            // because the list grows by exactly the distance it moved up.
        }

        private void PopulateDefaultSources()
        {
            // Browsers first — Chrome and Edge get the top of the list. Each row is only
            // enabled when the portable bookmark file is actually on the host.
            TryAddChromium(BookmarkImporter.GetChromeBookmarksPath(), Strings.FirstRun_Chrome, "Chrome");
            TryAddChromium(BookmarkImporter.GetEdgeBookmarksPath(), Strings.FirstRun_Edge, "Edge");

            // Then the per-user documents/pictures libraries. Same logic: present means
            // enabled, absent means disabled.
            TryAddLocalFolder(Environment.SpecialFolder.MyDocuments, Strings.FirstRun_MyDocuments);
            TryAddLocalFolder(Environment.SpecialFolder.MyPictures, Strings.FirstRun_MyPictures);
        }

        private void TryAddChromium(string path, string displayName, string shortName)
        {
            bool present = !string.IsNullOrEmpty(path) && File.Exists(path);
            var src = new ImportSource
            {
                DisplayName = displayName,
                ShortName = shortName,
                Path = present ? path : null,
                Kind = ImportSourceKind.ChromiumBookmarks,
                IsDefault = true,
            };
            AddSourceRow(src, present);
        }

        private void TryAddLocalFolder(Environment.SpecialFolder sf, string displayName)
        {
            string path = SafeFolder(sf);
            bool present = !string.IsNullOrEmpty(path);
            var src = new ImportSource
            {
                DisplayName = displayName,
                Path = present ? path : null,
                Kind = ImportSourceKind.LocalFolder,
                IsDefault = true,
            };
            AddSourceRow(src, present);
        }

        private void AddSourceRow(ImportSource src, bool enabled)
        {
            // Disabled rows still appear so the user knows the option exists, but they
            // can't be checked and the title gets a "not found" suffix.
            if (!enabled)
                src.DisplayName += "   (" + Strings.FirstRun_NotFound + ")";
            lstSources.Items.Add(src, isChecked: false);
        }

        private static string SafeFolder(Environment.SpecialFolder sf)
        {
            try
            {
                string p = Environment.GetFolderPath(sf);
                return Directory.Exists(p) ? p : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private void lstSources_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Refuse to check rows that don't actually have a backing path on this host.
            if (e.NewValue != CheckState.Checked)
                return;
            var src = lstSources.Items[e.Index] as ImportSource;
            // ItemCheck fires before the state changes, so overwriting NewValue cancels the check.
            if (src != null && string.IsNullOrEmpty(src.Path))
                e.NewValue = CheckState.Unchecked;
        }

        private void btnAddFolder_Click(object sender, EventArgs e)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                fbd.Description = Strings.ImportFolders_PickFolder_Description;
                fbd.ShowNewFolderButton = false;
                if (fbd.ShowDialog(this) != DialogResult.OK)
                    return;
                if (string.IsNullOrEmpty(fbd.SelectedPath))
                    return;

                // Re-pick of an already-known path: just toggle its check on instead of
                // creating a duplicate row.
                foreach (var existing in lstSources.Items)
                {
                    var known = existing as ImportSource;
                    // Paths compare case-insensitively, as Windows paths do. Default rows with a
                    // null Path never match. A pick equal to a present default folder checks that
                    // default row instead of adding a new one.
                    if (known != null && string.Equals(known.Path, fbd.SelectedPath, StringComparison.OrdinalIgnoreCase))
                    {
                        int idx = lstSources.Items.IndexOf(known);
                        lstSources.SetItemChecked(idx, true);
                        lstSources.SelectedIndex = idx;
                        return;
                    }
                }

                var custom = new ImportSource
                {
                    DisplayName = new DirectoryInfo(fbd.SelectedPath).Name,
                    Path = fbd.SelectedPath,
                    Kind = ImportSourceKind.LocalFolder,
                };
                int newIdx = lstSources.Items.Add(custom, isChecked: true);
                lstSources.SelectedIndex = newIdx;
            }
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            string name = (txtProjectName.Text ?? string.Empty).Trim();
            // Only the first-run flow requires a name. In AddSource mode the field is hidden and
            // never pre-filled, so ProjectName ends up empty.
            if (_firstRun && string.IsNullOrEmpty(name))
            {
                MessageBox.Show(this, Strings.FirstRun_ProjectName_Required,
                    Strings.FirstRun_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtProjectName.Focus();
                return;
            }

            ProjectName = name;
            SelectedSources.Clear();
            for (int i = 0; i < lstSources.Items.Count; i++)
            {
                if (!lstSources.GetItemChecked(i)) continue;
                var src = lstSources.Items[i] as ImportSource;
                // Rows without a Path are filtered again here, so SelectedSources only ever holds
                // sources with a Path.
                if (src != null && !string.IsNullOrEmpty(src.Path))
                    SelectedSources.Add(src);
            }
            Accepted = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Dismiss the dialog. The two modes interpret the "decline" path differently —
        /// in the first-run flow we replace an empty name with the localised default and
        /// mark the dialog accepted without any sources; in the AddSource flow we just
        /// close with Cancel.
        /// </summary>
        private void btnSkip_Click(object sender, EventArgs e)
        {
            string fallback = (txtProjectName.Text ?? string.Empty).Trim();
            if (_firstRun && string.IsNullOrEmpty(fallback))
                fallback = Strings.FirstRun_DefaultProjectName;

            ProjectName = fallback;
            SelectedSources.Clear();
            Accepted = _firstRun;
            // Ignore marks a first-run skip, as distinct from OK (import) and Cancel (restore link
            // or AddSource cancel). Here Accepted is true with no sources.
            DialogResult = _firstRun ? DialogResult.Ignore : DialogResult.Cancel;
            Close();
        }

        public sealed class ImportSource
        {
            public string DisplayName { get; set; }
            public string Path { get; set; }
            public ImportSourceKind Kind { get; set; }
            /// <summary>Short identifier like "Chrome" or "Edge".</summary>
            public string ShortName { get; set; }
            /// <summary>Whether this row was pre-populated from the host's standard Windows
            /// locations (browsers / My Documents / My Pictures). False for folders the user
            /// added themselves via the "Add folder" button.</summary>
            public bool IsDefault { get; set; }

            public override string ToString()
            {
                // CheckedListBox renders rows through ToString, e.g. "Name   — C:\Data". Rows
                // without a Path show the name alone.
                if (!string.IsNullOrEmpty(Path))
                    return DisplayName + "   — " + Path;
                return DisplayName;
            }
        }

        public enum ImportSourceKind
        {
            ChromiumBookmarks,
            LocalFolder,
        }
    }
}
