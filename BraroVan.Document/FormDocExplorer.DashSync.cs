/*
 * Builds the Home and Account menus of the explorer window and wires their items to dialogs and
 * tool windows. It also starts three background workers (file summaries, file indexing and sync)
 * whose events drive two status bands and the per-file glyphs in the tree. Event handlers pass
 * their UI work through RunOnUi before touching controls. The sync band lives in panel1, and the
 * glyph numbers used by LoadBackupGlyphByFileId and ApplyStateRecursive are positions in the image
 * list that EnsureSyncStateImages builds. Pull and conflict events debounce a reload of the
 * group-shared folder. RefreshAccountMenu does nothing until InstallAccountMenu has assigned
 * _accountMenu.
 */
#nullable disable
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Services;
using BraroVan.Document.Services.Share;
using BraroVan.Document.WinForm;

namespace BraroVan.Document
{
    public partial class FormDocExplorer
    {
        /// <summary>
        /// Builds the Account menu and inserts it before Help, then puts the Home menu first. It
        /// hangs every extra account tool on the Account drop-down and sets the initial sign-in
        /// state at the end.
        /// </summary>
        private void InstallAccountMenu()
        {
            _accountSignIn = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.App_Menu_SignIn };
            _accountSignIn.Click += AccountSignIn_Click;
            _accountSignOut = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.App_Menu_SignOut };
            _accountSignOut.Click += AccountSignOut_Click;

            _accountMenu = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.App_Menu_Account };
            _accountMenu.DropDownItems.Add(_accountSignIn);
            _accountMenu.DropDownItems.Add(_accountSignOut);
            // Re-reading the stored session each time the menu opens keeps Sign in / Sign out
            // correct even when the session changed without a click here.
            _accountMenu.DropDownOpening += (s, e) => RefreshAccountMenu();

            // IndexOf gives -1 when Help is not on the strip, so Account is then appended at the
            // end; otherwise it takes Help's slot and pushes Help one place right.
            int helpIdx = menuStrip1.Items.IndexOf(mainMenuHelp);
            if (helpIdx < 0) menuStrip1.Items.Add(_accountMenu);
            else              menuStrip1.Items.Insert(helpIdx, _accountMenu);

            // Home top-level menu: Show Home, Import files…, Import local folder…,
            // plus the dashboard's settings and history windows.
            ToolStripMenuItem homeMenu = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Home_MenuItem };
            ToolStripMenuItem homeShow = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Home_Menu_Show };
            homeShow.Click += (s, e) => ShowHomeDashboard();
            // The start opens the Home page too, once the window is up.
            Shown += (s, e) => ShowHomeDashboard();
            ToolStripMenuItem homeImportFiles = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Home_Menu_ImportFiles };
            homeImportFiles.Click += menuImportFiles_Click;
            ToolStripMenuItem homeImportFolder = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Home_Menu_ImportFolder };
            homeImportFolder.Click += menuImportLocalFolder_Click;
            ToolStripMenuItem homeSettings = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Dash_SettingsMenuItem };
            homeSettings.Click += (s, e) => OpenDashboardSettings();
            ToolStripMenuItem homeHist = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.DashHist_MenuItem };
            homeHist.Click += (s, e) => OpenDashboardHistory();
            homeMenu.DropDownItems.AddRange(new ToolStripItem[] {
                homeShow, new ToolStripSeparator(),
                homeImportFiles, homeImportFolder, new ToolStripSeparator(),
                homeSettings, homeHist,
            });
            // Inserting Home at 0 shifts every item right by one, so Account still sits directly
            // before Help.
            menuStrip1.Items.Insert(0, homeMenu);

            ToolStripMenuItem displayName = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.DisplayName_MenuItem };
            displayName.Click += SetDisplayName_Click;
            _accountMenu.DropDownItems.Add(displayName);

            ToolStripMenuItem license = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.License_Title };
            // The licence dialog is modal and is disposed by the using block once it closes.
            license.Click += (s, e) => { using (var f = new FormLicense(_getInfoUrls)) f.ShowDialog(this); };
            _accountMenu.DropDownItems.Add(license);

            ToolStripMenuItem backupStatus = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Backup_Status_MenuItem };
            backupStatus.Click += (s, e) =>
            {
                // Any exception from building or showing the backup status dialog is swallowed, so
                // a failing click simply shows nothing.
                try
                {
                    using (var f = new FormBackupStatus())
                        f.ShowDialog(this);
                }
                catch (Exception) { }
            };
            _accountMenu.DropDownItems.Add(backupStatus);

            ToolStripMenuItem aiSettings = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.AiSettings_MenuItem };
            aiSettings.Click += AiSettings_Click;
            _accountMenu.DropDownItems.Add(aiSettings);

            ToolStripMenuItem aiBootstrap = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.AiBootstrap_MenuItem };
            aiBootstrap.Click += AiBootstrap_Click;
            _accountMenu.DropDownItems.Add(aiBootstrap);

            // Account submenu mirrors of the Home-panel toggles (Settings…,
            // History…) so they're reachable without the side panel open.
            ToolStripMenuItem acctDashSettings = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Dash_SettingsMenuItem };
            acctDashSettings.Click += (s, e) => OpenDashboardSettings();
            _accountMenu.DropDownItems.Add(acctDashSettings);
            ToolStripMenuItem acctDashHist = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.DashHist_MenuItem };
            acctDashHist.Click += (s, e) => OpenDashboardHistory();
            _accountMenu.DropDownItems.Add(acctDashHist);

            ToolStripMenuItem duplicates = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Duplicates_MenuItem };
            duplicates.Click += Duplicates_Click;
            _accountMenu.DropDownItems.Add(duplicates);

            ToolStripMenuItem trash = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Trash_MenuItem };
            trash.Click += Trash_Click;
            _accountMenu.DropDownItems.Add(trash);

            ToolStripMenuItem notesCalendar = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.NotesCalendar_MenuItem };
            notesCalendar.Click += NotesCalendar_Click;
            _accountMenu.DropDownItems.Add(notesCalendar);

            ToolStripMenuItem ignore = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Ignore_MenuItem };
            ignore.Click += Ignore_Click;
            _accountMenu.DropDownItems.Add(ignore);

            ToolStripMenuItem fileTypes = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.FileTypes_MenuItem };
            fileTypes.Click += FileTypes_Click;
            _accountMenu.DropDownItems.Add(fileTypes);

            ToolStripMenuItem sync = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.Sync_MenuItem };
            sync.Click += Sync_Click;
            _accountMenu.DropDownItems.Add(sync);

            ToolStripMenuItem syncConflicts = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.SyncConflicts_MenuItem };
            syncConflicts.Click += SyncConflicts_Click;
            _accountMenu.DropDownItems.Add(syncConflicts);

            ToolStripMenuItem sharedFiles = new ToolStripMenuItem { Text = BraroVan.Document.Properties.Strings.SharedFiles_MenuItem };
            sharedFiles.Click += SharedFiles_Click;
            _accountMenu.DropDownItems.Add(sharedFiles);
            // Runs after _accountMenu is assigned, so the null guard passes and exactly one of
            // Sign in / Sign out is visible from the start.
            RefreshAccountMenu();
        }

        /// <summary>
        /// Opens the sign-in dialog; once signed in, the premium folders are added and the gated plugins
        /// the licence covers are installed in the background.
        /// </summary>
        private void AccountSignIn_Click(object sender, EventArgs e)
        {
            // A cancelled or failed sign-in returns here, leaving the menu, user name and tree
            // untouched.
            using (var f = new FormSignIn())
                if (f.ShowDialog(this) != DialogResult.OK) return;
            RefreshAccountMenu();
            // The user name is reloaded from settings, and the previous m_username is kept when
            // the stored name is null.
            m_username = BelmeTra.Common.Settings.BelmeTraSettings.Load().UserName ?? m_username;
            // A failure while adding the premium folders is swallowed, so the plugin install below
            // still starts.
            try { AddPremiumFeaturesToTree(); } catch { }
            // The task is discarded, so the click handler returns at once while the gated plugins
            // install in the background.
            _ = EnsureGatedPluginsOnSignInAsync();
        }

        /// <summary>
        /// Signing out clears only the access token and its expiry and saves settings. User and
        /// display names stay stored, and the menu then flips back to Sign in.
        /// </summary>
        private void AccountSignOut_Click(object sender, EventArgs e)
        {
            var s = BelmeTra.Common.Settings.BelmeTraSettings.Load();
            s.AccessToken = null;
            s.TokenExpiresAt = null;
            s.Save();
            RefreshAccountMenu();
        }

        /// <summary>Sign in or Sign out by the stored session; the menu names the signed-in account.</summary>
        private void RefreshAccountMenu()
        {
            // Menu events can reach this before InstallAccountMenu has built the menu; nothing is
            // done then.
            if (_accountMenu == null) return;
            var s = BelmeTra.Common.Settings.BelmeTraSettings.Load();
            bool signedIn = s.HasValidToken;
            // The display name is preferred and the user name is the fallback. The suffix is added
            // only when signed in with a non-empty name, giving e.g. "Account (name)"; otherwise
            // the plain menu text remains.
            string who = string.IsNullOrEmpty(s.DisplayName) ? s.UserName : s.DisplayName;
            _accountSignIn.Visible = !signedIn;
            _accountSignOut.Visible = signedIn;
            _accountMenu.Text = BraroVan.Document.Properties.Strings.App_Menu_Account
                + (signedIn && !string.IsNullOrEmpty(who) ? " (" + who + ")" : "");
        }

        /// <summary>Asks for the name this device shows to LAN-share peers.</summary>
        private void SetDisplayName_Click(object sender, EventArgs e)
        {
            // A fixed-size dialog is built in code: a prompt label, a text box pre-filled with the
            // current name, and an OK button.
            using (var f = new Form { Text = BraroVan.Document.Properties.Strings.DisplayName_MenuItem, ClientSize = new System.Drawing.Size(320, 100),
                       FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var txt = new TextBox { Text = ShareIdentity.DisplayName, Location = new System.Drawing.Point(12, 34), Size = new System.Drawing.Size(296, 23) };
                var ok = new Button { Text = BraroVan.Document.Properties.Strings.Common_OK, DialogResult = DialogResult.OK, Location = new System.Drawing.Point(233, 66) };
                f.Controls.AddRange(new Control[] { new Label { Text = BraroVan.Document.Properties.Strings.DisplayName_Prompt, Location = new System.Drawing.Point(12, 10), AutoSize = true }, txt, ok });
                // With OK as AcceptButton, Enter confirms; closing the window with its close box
                // returns Cancel, so nothing is stored.
                f.AcceptButton = ok;
                if (f.ShowDialog(this) != DialogResult.OK) return;
                // txt.Text is passed on as entered, including an empty string.
                ShareIdentity.DisplayName = txt.Text;
            }
            // The confirmation is shown only after the dialog was accepted and disposed.
            MessageBox.Show(this, BraroVan.Document.Properties.Strings.DisplayName_Saved, BraroVan.Document.Properties.Strings.DisplayName_MenuItem);
        }

        /// <summary>
        /// Opens the shared-files window modelessly with this form as owner. It gets
        /// OpenFileFromSearch as its way to open a file, and each click opens a new instance.
        /// </summary>
        private void SharedFiles_Click(object sender, EventArgs e)
        {
            new FormSharedFiles(OpenFileFromSearch).Show(this);
        }

        private void SyncConflicts_Click(object sender, EventArgs e)
        {
            // Modeless and owned by the explorer, so it stays above it and closes with it;
            // repeated clicks open further windows.
            new FormSyncConflicts().Show(this);
        }

        private void Ignore_Click(object sender, EventArgs e)
        {
            // Modal; the using block disposes the dialog when it closes.
            using (var f = new FormIgnoreSettings()) f.ShowDialog(this);
        }

        private void FileTypes_Click(object sender, EventArgs e)
        {
            using (var f = new FormFileTypes())
            {
                f.ShowDialog(this);
            }
        }

        private void NotesCalendar_Click(object sender, EventArgs e)
        {
            // The calendar receives two callbacks: one to open a file and one to add an event from
            // typed text.
            new FormNotesCalendar(OpenFileFromSearch, QuickAddEventFromText).Show(this);
        }

        private void Sync_Click(object sender, EventArgs e)
        {
            // Sync settings open modelessly, so the explorer and the running sync band stay usable
            // meanwhile.
            new FormSyncSettings().Show(this);
        }

        private void Duplicates_Click(object sender, EventArgs e)
        {
            // The duplicates window opens found files through the same OpenFileFromSearch callback
            // as search results.
            new FormDuplicates(OpenFileFromSearch).Show(this);
        }

        private void Trash_Click(object sender, EventArgs e)
        {
            new FormTrash().Show(this);
        }

        private void AiSettings_Click(object sender, EventArgs e)
        {
            using (var f = new FormAiSettings())
            {
                // A cancelled settings dialog returns before the kick, so the summary worker is
                // only woken after settings were accepted.
                if (f.ShowDialog(this) != DialogResult.OK) return;
                // Kick the file-summary worker so it picks up the newly-enabled provider /
                // endpoint / model immediately, otherwise the worker stays in its idle
                // poll loop and the user assumes "it doesn't work".
                try { FileSummaryWorker.Instance?.Kick(); } catch { }
            }
        }

        /// <summary>Creates a folder of a plugin type (e.g. a family chart) from a typed description,
        /// under the selected folder, then reloads the tree and selects it.</summary>
        private void AiBootstrap_Click(object sender, EventArgs e)
        {
            // A folder node is the parent; the project root (Tag is an int) or a file gives 0, the top level.
            var parent = treeView1.SelectedNode;
            var d = parent?.Tag as DocNodeData;
            bool inFolder = d != null && !(d is FileDocNodeData);
            // The dialog gets the discovered plugin bootstraps, the current project and the parent
            // folder id, which is 0 for the top level.
            using (var f = new FormAiBootstrap(PluginBootstrapDiscovery.Discover(), DocNodeData.ProjectId, inFolder ? d.Id : 0))
            {
                // A non-positive CreatedFolderId means nothing was created, so the tree is left as
                // it is.
                if (f.ShowDialog(this) != DialogResult.OK || f.CreatedFolderId <= 0) return;
                if (inFolder)
                {
                    // Inside a folder only that folder's children are reloaded. The new node is
                    // selected when found; otherwise the parent stays selected.
                    ReloadFolderChildren(parent);
                    treeView1.SelectedNode = FindChildByFolderId(parent, f.CreatedFolderId) ?? parent;
                    return;
                }
                // A new top-level folder needs the whole tree rebuilt: cleared, refilled from the
                // database, expanded and its sort status reset, in that order, before the new
                // folder is searched for.
                treeView1.Nodes.Clear();
                BusinessDbClass.FillParentNode(treeView1.Nodes);
                ExpandNodes();
                TreeNodesSortedClass.InitStatus();
                treeView1.SelectedNode = FindFolderNode(treeView1.Nodes, f.CreatedFolderId);
            }
        }

        /// <summary>
        /// Starts the summary worker and subscribes to its batch, progress and failure events. Any
        /// start-up exception is swallowed, so the explorer runs without summaries rather than
        /// failing.
        /// </summary>
        private void StartFileSummaryWorker()
        {
            try
            {
                var w = FileSummaryWorker.Start();
                w.Progress += OnFileSummaryProgress;
                w.FailedListChanged += OnFileSummaryFailedListChanged;
                w.BatchStarted += OnFileSummaryBatchStarted;
                if (btnSummaryRetry != null) btnSummaryRetry.Text = BraroVan.Document.Properties.Strings.AiSummary_Retry;
            }
            catch (Exception) { }
        }

        // Summary band (panSummaryProgress): batch count, the file just described, failures + Retry.
        private int _summaryBatchTotal, _summaryBatchDone;

        /// <summary>
        /// A new batch resets the done counter to 0 and shows the band with the batch size. These
        /// two fields are written only inside RunOnUi callbacks here.
        /// </summary>
        private void OnFileSummaryBatchStarted(object sender, int total)
        {
            RunOnUi(() =>
            {
                _summaryBatchTotal = total;
                _summaryBatchDone = 0;
                lblSummaryProgressText.Text = string.Format(BraroVan.Document.Properties.Strings.AiSummary_Preparing_Format, total);
                panSummaryProgress.Visible = true;
            });
        }

        private void OnFileSummaryProgress(object sender, FileSummaryProgress p)
        {
            RunOnUi(() =>
            {
                // Counts every progress event, AI or local. For a batch of 5, the third event with
                // Remaining 2 formats the remaining-text with 3, 5 and 2.
                _summaryBatchDone++;
                string mode = p.UsedAi ? BraroVan.Document.Properties.Strings.AiSummary_Mode_Ai : BraroVan.Document.Properties.Strings.AiSummary_Mode_Local;
                // "{mode} · Summarising {done} of {total}[, {remaining} left]"
                lblSummaryProgressText.Text = mode + " · " + (p.Remaining > 0
                    ? string.Format(BraroVan.Document.Properties.Strings.AiSummary_Status_FormatRemaining, _summaryBatchDone, _summaryBatchTotal, p.Remaining)
                    : string.Format(BraroVan.Document.Properties.Strings.AiSummary_Status_Format, _summaryBatchDone, _summaryBatchTotal));
                // Made visible again on every event, because an earlier hide timer may have hidden
                // the band mid-run.
                panSummaryProgress.Visible = true;
                // The file's node takes its new description, selected or not; the selected file's
                // header shows it at once.
                if (FindFileNode(treeView1.Nodes, p.FileId)?.Tag is FileDocNodeData f)
                {
                    f.Description = p.Description;
                    // The tag is compared by reference, so the header text only changes when the
                    // updated file is the selected node.
                    if (treeView1.SelectedNode?.Tag == f) txtFileDesc.Text = p.Description;
                }
                // Caught up with nothing failed: the band hides after a moment.
                if (p.Remaining == 0 && (FileSummaryWorker.Instance?.FailedCount ?? 0) == 0)
                {
                    // A one-shot timer created per caught-up event. It disposes itself on its
                    // first tick and checks FailedCount again, because a failure during those 3.5
                    // seconds must keep the band up.
                    var t = new Timer { Interval = 3500 };
                    t.Tick += (s, e) => { t.Dispose(); if ((FileSummaryWorker.Instance?.FailedCount ?? 0) == 0) panSummaryProgress.Visible = false; };
                    t.Start();
                }
            });
        }

        private void OnFileSummaryFailedListChanged(object sender, EventArgs e)
        {
            // The failure count is read from the sender before marshalling. A sender that is not a
            // FileSummaryWorker counts as 0, which hides the label and Retry.
            int failed = (sender as FileSummaryWorker)?.FailedCount ?? 0;
            RunOnUi(() =>
            {
                lblSummaryFailedCount.Text = string.Format(BraroVan.Document.Properties.Strings.AiSummary_FailedCount_Format, failed);
                lblSummaryFailedCount.Visible = failed > 0;
                btnSummaryRetry.Visible = failed > 0;
                // Failures force the band visible, but a count of 0 does not hide it; hiding is
                // left to the caught-up timer in OnFileSummaryProgress.
                if (failed > 0) panSummaryProgress.Visible = true;
            });
        }

        private void btnSummaryRetry_Click(object sender, EventArgs e)
        {
            // Asks the worker to retry all failed files; errors are swallowed, and nothing happens
            // when no worker instance exists.
            try { FileSummaryWorker.Instance?.RetryAll(); } catch { }
        }

        /// <summary>Starts the file indexing worker and requests a drift sweep
        /// whenever the explorer is activated, at most once a minute.</summary>
        private void StartFileIndexWorker()
        {
            // The worker is started first, so the Activated handler below normally finds an
            // instance to ask.
            try { FileIndexWorker.Start(); } catch (Exception) { }

            // Activating the window after external edits triggers a drift sweep,
            // throttled to once per minute.
            Activated += (s, e) =>
            {
                // Throttle example: sweeps at 0 s, skips an activation at 45 s, and sweeps again
                // at 65 s.
                if ((DateTime.UtcNow - _lastActivatedDriftSweepUtc).TotalSeconds < 60)
                    return;

                // The timestamp is stored before the request, so a failing request still counts
                // toward the one-minute window.
                _lastActivatedDriftSweepUtc = DateTime.UtcNow;
                try { FileIndexWorker.Instance?.RequestDriftSweep(); }
                catch { }
            };
        }

        private void StartSyncWorker()
        {
            try
            {
                // The band is built before subscribing, so the first progress event already has
                // controls to update. If building fails, the band stays null and UpdateSyncBand
                // ignores events.
                InstallSyncProgressBand();
                SyncWorker.Start().Progress += OnSyncProgress;
            }
            catch (Exception) { }
        }

        // ---------------------------------------------------------------
        // Sync progress band + per-node state icons
        // ---------------------------------------------------------------

        /// <summary>Builds a slim, unobtrusive progress band docked to the bottom of
        /// the left panel (panel1). Shows the file being synced right now and how many
        /// remain. Hidden when sync is caught up / idle.</summary>
        private void InstallSyncProgressBand()
        {
            // Repeat calls keep the existing band instead of adding a second one to panel1.
            if (_panSyncProgress != null) return;
            try
            {
                _panSyncProgress = new Panel
                {
                    Dock = DockStyle.Bottom,
                    Height = 28,
                    BackColor = System.Drawing.Color.FromArgb(232, 255, 240),
                    BorderStyle = BorderStyle.FixedSingle,
                    Visible = false,
                    Name = "panSyncProgress",
                };
                _btnSyncOpen = new Button
                {
                    Dock = DockStyle.Right,
                    Width = 110,
                    FlatStyle = FlatStyle.System,
                    UseVisualStyleBackColor = true,
                    Visible = false,
                    Text = "View errors",
                };
                // The button opens the same sync conflicts window as the Account menu item.
                _btnSyncOpen.Click += (s, e) => SyncConflicts_Click(s, e);
                _lblSyncErrorCount = new Label
                {
                    Dock = DockStyle.Right,
                    Width = 80,
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                    Padding = new Padding(0, 0, 6, 0),
                    ForeColor = System.Drawing.Color.Firebrick,
                    Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Bold),
                    Visible = false,
                };
                _lblSyncStatus = new Label
                {
                    Dock = DockStyle.Fill,
                    Padding = new Padding(10, 0, 8, 0),
                    TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
                    AutoEllipsis = true,
                    Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular),
                    ForeColor = System.Drawing.Color.SeaGreen,
                };
                // WinForms lays out docked controls from the last added to the first. The button
                // docks rightmost, the error count docks to its left, and the status label fills
                // the rest.
                _panSyncProgress.Controls.Add(_lblSyncStatus);
                _panSyncProgress.Controls.Add(_lblSyncErrorCount);
                _panSyncProgress.Controls.Add(_btnSyncOpen);
                panel1.Controls.Add(_panSyncProgress);
            }
            catch (Exception) { }
        }

        private void OnSyncProgress(object sender, SyncProgress p)
        {
            // Marshal onto the UI thread before touching any control.
            RunOnUi(() => UpdateSyncBand(p));
        }

        private void UpdateSyncBand(SyncProgress p)
        {
            // Ignores events before the band exists and null progress reports.
            if (_panSyncProgress == null || p == null) return;
            // Every error event raises the running count and reveals the count label and the View
            // errors button.
            if (p.Status == "error")
            {
                _syncErrorCount++;
                _lblSyncErrorCount.Text = $"Errors: {_syncErrorCount}";
                _lblSyncErrorCount.Visible = true;
                _btnSyncOpen.Visible = true;
            }

            // Unknown statuses, including "conflict", fall through to "Syncing …". For example,
            // synced with 3 remaining reads "Synced name — 3 remaining".
            string msg;
            if (p.Status == "synced")
                msg = p.Remaining > 0
                    ? $"Synced {p.FileName} — {p.Remaining} remaining"
                    : "Synced " + p.FileName + " — caught up";
            else if (p.Status == "error")
                msg = "Sync error on " + p.FileName + ": " + p.Error;
            else if (p.Status == "ignored")
                msg = "Ignored " + p.FileName;
            else if (p.Status == "pulled")
                msg = "Received " + p.FileName;
            else
                msg = "Syncing " + p.FileName + "…";
            _lblSyncStatus.Text = msg;
            _panSyncProgress.Visible = true;

            // A pull/conflict adds files to a group folder the pipeline did not create,
            // so the on-screen tree would stay stale. Refresh once the burst settles.
            if (p.Status == "pulled" || p.Status == "conflict")
                ScheduleGroupSharedRefresh();

            // The band is set to hide after a caught-up sync or a pull, but the timer is only
            // armed while no error has been counted.
            if ((p.Status == "synced" && p.Remaining == 0) || p.Status == "pulled")
            {
                if (_syncErrorCount == 0)
                {
                    var t = new Timer { Interval = 3500 };
                    t.Tick += (s, e) =>
                    {
                        // Stopping and disposing in the first tick makes the timer fire once. The
                        // count is checked again because an error may arrive during the delay.
                        t.Stop(); t.Dispose();
                        if (_syncErrorCount == 0)
                            _panSyncProgress.Visible = false;
                    };
                    t.Start();
                }
            }

            // Any failure while repainting the node's glyph is swallowed so the band update still
            // stands.
            try { ApplySyncStateToNode(p.FileId); } catch { }
        }

        // Repaints one file's glyph after its sync state changed: the node's own level is run
        // through the same pass ApplyAllSyncStateIcons makes over the whole tree.
        private void ApplySyncStateToNode(int fileId)
        {
            // Files without a node in the loaded tree are skipped.
            TreeNode node = FindFileNode(treeView1.Nodes, fileId);
            if (node == null) return;
            EnsureSyncStateImages();
            // Repaints the node's sibling level and their subtrees, or the root level for a
            // top-level file. Shared ids and backup glyphs are reloaded from the database on each
            // call.
            ApplyStateRecursive(node.Parent?.Nodes ?? treeView1.Nodes, LoadSharedFileIds(), IsBackupActive() ? LoadBackupGlyphByFileId() : null);
        }

        /// <summary>
        /// Debounce: each call restarts one lazily created 1.8 s timer. Events at 0 s, 1.0 s and
        /// 2.5 s give a single refresh at about 4.3 s.
        /// </summary>
        private void ScheduleGroupSharedRefresh()
        {
            if (_pullRefreshTimer == null)
            {
                _pullRefreshTimer = new Timer { Interval = 1800 };
                _pullRefreshTimer.Tick += (s, e) =>
                {
                    // Stopping in the tick makes the refresh run once per burst, until the next
                    // call restarts the timer.
                    _pullRefreshTimer.Stop();
                    RefreshGroupSharedTree();
                };
            }
            _pullRefreshTimer.Stop();
            _pullRefreshTimer.Start();
        }

        private void RefreshGroupSharedTree()
        {
            try
            {
                // No group-shared folder in this project gives 0, and nothing is reloaded.
                int groupId = GetGroupSharedFolderId();
                if (groupId <= 0) return;

                var groupNode = FindNodeByFolderId(treeView1.Nodes, groupId);
                // A loaded group folder gets only its children reloaded. When it has no node yet,
                // the whole tree is rebuilt so it appears.
                if (groupNode != null) ReloadFolderChildren(groupNode);
                else
                {
                    treeView1.Nodes.Clear();
                    BusinessDbClass.FillParentNode(treeView1.Nodes);
                    ExpandNodes();
                    TreeNodesSortedClass.InitStatus();
                }
            }
            catch (Exception) { }
        }

        private static int GetGroupSharedFolderId()
        {
            try
            {
                // Picks the lowest FolderId among top-level folders (ParentFolder 0) of the
                // current project whose FolderType is groupshared in any letter case.
                DataTable dt = Db.GetDataTable("SELECT FolderId FROM T_Folder WHERE ParentFolder = 0 AND ProjectId = "
                    + DocNodeData.ProjectId + " AND LOWER(FolderType) = 'groupshared' ORDER BY FolderId LIMIT 1");
                if (dt != null && dt.Rows.Count > 0) return Convert.ToInt32(dt.Rows[0]["FolderId"]);
            }
            catch { }
            // Any query failure or empty result gives 0, which callers treat as no group folder.
            return 0;
        }

        /// <summary>
        /// Depth-first, parent before children, returning the first match. Only nodes whose
        /// ItemType is folder match, so a file sharing the id is passed over.
        /// </summary>
        private static TreeNode FindNodeByFolderId(TreeNodeCollection nodes, int id)
        {
            foreach (TreeNode n in nodes)
            {
                DocNodeData dn = n.Tag as DocNodeData;
                if (dn != null && dn.Id == id && string.Equals(dn.ItemType, "folder", StringComparison.OrdinalIgnoreCase))
                    return n;

                TreeNode child = FindNodeByFolderId(n.Nodes, id);
                if (child != null) return child;
            }

            return null;
        }

        /// <summary>Lazily builds the per-node sync-state icon set. Overlay images are
        /// state-specific: pending/syncing/synced/conflict/error/ignored/shared.</summary>
        private void EnsureSyncStateImages()
        {
            // The list is built once. Its order is the glyph numbering: blank 0, pending 1,
            // syncing 2, synced 3, conflict 4, error 5, ignored 6 and shared 7, as used by
            // LoadBackupGlyphByFileId and ApplyStateRecursive.
            if (_syncStateImages != null) return;
            _syncStateImages = new ImageList
            {
                ImageSize = new System.Drawing.Size(14, 14),
                ColorDepth = ColorDepth.Depth32Bit,
            };
            // 0 ·  no state (blank)
            _syncStateImages.Images.Add(MakeStateIcon(System.Drawing.Color.Transparent, "", System.Drawing.Color.Transparent));
            // 1 ·  not yet synced (grey dot)
            _syncStateImages.Images.Add(MakeStateIcon(System.Drawing.Color.LightGray, "?", System.Drawing.Color.DimGray));
            // 2 ·  syncing (blue arrow)
            _syncStateImages.Images.Add(MakeStateIcon(System.Drawing.Color.CornflowerBlue, "↑", System.Drawing.Color.White));
            // 3 ·  synced (green check)
            _syncStateImages.Images.Add(MakeStateIcon(System.Drawing.Color.SeaGreen, "✓", System.Drawing.Color.White));
            // 4 ·  conflict (amber bang)
            _syncStateImages.Images.Add(MakeStateIcon(System.Drawing.Color.DarkOrange, "!", System.Drawing.Color.White));
            // 5 ·  error (red x)
            _syncStateImages.Images.Add(MakeStateIcon(System.Drawing.Color.Firebrick, "✕", System.Drawing.Color.White));
            // 6 ·  ignored (grey dash)
            _syncStateImages.Images.Add(MakeStateIcon(System.Drawing.Color.DarkGray, "—", System.Drawing.Color.White));
            // 7 ·  shared only (shared-node colour glyph)
            _syncStateImages.Images.Add(MakeStateIcon(SharedNodeColor, "⇄", System.Drawing.Color.White));
            // Once assigned, each node's StateImageIndex selects an icon from this list.
            treeView1.StateImageList = _syncStateImages;
        }

        private static System.Drawing.Image MakeStateIcon(System.Drawing.Color background, string glyph, System.Drawing.Color glyphColor)
        {
            // Draws a 14×14 ARGB icon. The 13×13 circle fits in the bitmap, and a fully
            // transparent background skips the fill, so icon 0 stays blank.
            var bmp = new System.Drawing.Bitmap(14, 14, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var g = System.Drawing.Graphics.FromImage(bmp))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                if (background.A != 0)
                {
                    using (var bg = new System.Drawing.SolidBrush(background))
                        g.FillEllipse(bg, 0, 0, 13, 13);
                }
                if (!string.IsNullOrEmpty(glyph))
                {
                    using (var f = new System.Drawing.Font("Segoe UI", 7f, System.Drawing.FontStyle.Bold))
                    using (var b = new System.Drawing.SolidBrush(glyphColor))
                    {
                        var sz = g.MeasureString(glyph, f);
                        // Centres the glyph and raises it by 1 px. For example, a measured width
                        // of 8 gives x = 3.
                        g.DrawString(glyph, f, b, (14 - sz.Width) / 2f, (14 - sz.Height) / 2f - 1);
                    }
                }
            }
            return bmp;
        }

        /// <summary>Walks every tree node and applies both the state image (synced,
        /// conflict, error, ignored) and the shared-node colour.</summary>
        private void ApplyAllSyncStateIcons()
        {
            // The shared set and the backup map are loaded once and reused for every node in the
            // walk.
            EnsureSyncStateImages();
            var shared = LoadSharedFileIds();
            var backupByFileId = IsBackupActive() ? LoadBackupGlyphByFileId() : null;
            ApplyStateRecursive(treeView1.Nodes, shared, backupByFileId);
        }

        private static System.Collections.Generic.HashSet<int> LoadSharedFileIds()
        {
            // Holds ids of non-deleted files with a non-empty ShareToken. Any failure yields an
            // empty set, so no node is marked shared.
            var shared = new System.Collections.Generic.HashSet<int>();
            try
            {
                var dt = Db.GetDataTable(
                    "SELECT FileId FROM T_File WHERE ShareToken IS NOT NULL AND ShareToken <> '' AND (DeletedAt IS NULL OR DeletedAt = '')");
                if (dt != null) foreach (System.Data.DataRow r in dt.Rows) if (r["FileId"] != DBNull.Value) shared.Add(Convert.ToInt32(r["FileId"]));
            }
            catch { }
            return shared;
        }

        /// <summary>True when the first enabled T_SyncProvider is configured for
        /// backup mode; the per-file backup glyphs only apply then.</summary>
        private static bool IsBackupActive()
        {
            try
            {
                // Only the first enabled provider row is read. Its Mode must equal backup ignoring
                // case; a missing row or any error gives false.
                var dt = Db.GetDataTable("SELECT Mode FROM T_SyncProvider WHERE Enabled = 1 LIMIT 1");
                return dt != null && dt.Rows.Count > 0
                    && string.Equals(Convert.ToString(dt.Rows[0]["Mode"]), "backup", StringComparison.OrdinalIgnoreCase);
            }
            catch { return false; }
        }

        /// <summary>Bulk-load every visible file's glyph slot so
        /// ApplyStateRecursive can paint each node in one pass.</summary>
        private System.Collections.Generic.Dictionary<int, int> LoadBackupGlyphByFileId()
        {
            // Only non-deleted files with a non-empty ContentHash get an entry. Files left out
            // fall back to the shared or blank glyph in ApplyStateRecursive.
            var map = new System.Collections.Generic.Dictionary<int, int>();
            try
            {
                var dt = Db.GetDataTable(
                    "SELECT FileId, SyncStatus, ContentHash, RemoteHash FROM T_File WHERE (DeletedAt IS NULL OR DeletedAt = '') AND ContentHash IS NOT NULL AND ContentHash <> ''");
                if (dt == null) return map;
                foreach (System.Data.DataRow r in dt.Rows)
                {
                    if (r["FileId"] == DBNull.Value) continue;
                    int fileId = Convert.ToInt32(r["FileId"]);
                    string status = Convert.ToString(r["SyncStatus"]);
                    string contentHash = Convert.ToString(r["ContentHash"]);
                    string remoteHash = Convert.ToString(r["RemoteHash"]);
                    int glyph;
                    // Precedence: error 5, conflict 4, syncing 2, then synced 3 when RemoteHash is
                    // non-empty and equals ContentHash exactly; anything else counts as syncing.
                    // An idle file with an empty RemoteHash therefore shows 2.
                    if (string.Equals(status, "error", StringComparison.OrdinalIgnoreCase)) glyph = 5;
                    else if (string.Equals(status, "conflict", StringComparison.OrdinalIgnoreCase)) glyph = 4;
                    else if (string.Equals(status, "syncing", StringComparison.OrdinalIgnoreCase)) glyph = 2;
                    else if (!string.IsNullOrEmpty(remoteHash) && string.Equals(remoteHash, contentHash, StringComparison.Ordinal)) glyph = 3;
                    else glyph = 2;
                    // Indexer assignment, so a repeated FileId keeps the glyph of its last row.
                    map[fileId] = glyph;
                }
            }
            catch (Exception) { }
            return map;
        }

        private void ApplyStateRecursive(TreeNodeCollection nodes, System.Collections.Generic.HashSet<int> shared, System.Collections.Generic.Dictionary<int, int> backup)
        {
            foreach (TreeNode node in nodes)
            {
                // Only real file nodes with a positive id are painted; folder and reference-file
                // nodes keep whatever state image they had.
                if (node.Tag is FileDocNodeData fd && !(fd is Services.Share.ReferenceFileNodeData) && fd.Id > 0)
                {
                    bool isShared = shared.Contains(fd.Id);
                    int glyph = 0;
                    // A backup glyph beats the shared glyph 7, but a shared file still gets the
                    // shared colour. A shared file in error shows glyph 5 in the shared colour.
                    if (backup != null && backup.TryGetValue(fd.Id, out int bg)) glyph = bg;
                    else if (isShared) glyph = 7;
                    node.StateImageIndex = glyph;
                    // Color.Empty gives non-shared nodes the tree's default text colour again.
                    node.ForeColor = isShared ? SharedNodeColor : System.Drawing.Color.Empty;
                }
                // Recurses into every node's children, folders included, so files at any depth are
                // reached.
                if (node.Nodes.Count > 0) ApplyStateRecursive(node.Nodes, shared, backup);
            }
        }
    }
}
