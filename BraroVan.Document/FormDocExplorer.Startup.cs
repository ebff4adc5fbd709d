/*
 * Saves editor content to disk and runs the explorer form's start-up and first-run setup. A save
 * first picks a writer: a UTF-8 writer without a byte-order mark for "rtf" editors,
 * File.WriteAllText otherwise. The content then goes to one of three places. A shared reference
 * file is written locally and pushed back to its sender. A "disk" node is written in place, with a
 * history snapshot if its file row has a share token. Any other node gets a save dialog. At
 * start-up the tree is filled from the database when a current project exists; otherwise a default
 * project is created and seeded with feature folders and a dated note. The import wizards, the
 * online restore offer and the sign-in routine that installs entitled plugins all build on the
 * same tree and project state.
 */
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.WinForm;
using System.Text;

namespace BraroVan.Document;

public partial class FormDocExplorer : System.Windows.Forms.Form, IForm, IHostFileShare
{
    /// <summary>
    /// Handles an editor's save request, where the sender is the editor and m_content is its full
    /// text. A selected shared reference node takes priority over normal saving, and the handler
    /// returns after that branch whatever the outcome.
    /// </summary>
    private void FormDocExplorer_OnSaveDisk(object m_sender, string m_content)
    {
        IEditorInterface m_editor = m_sender as IEditorInterface;

        ActualFuncForSaveToDisk operationFunction;

        // Both writers have the ActualFuncForSaveToDisk shape (path, content, encoding), so the
        // rest of the handler and SaveToDiskFunction call either one the same way.
        if (m_editor.EditorInfo.Icon == "rtf")
        {
            //如果是关于RTF的特殊处理
            operationFunction = new ActualFuncForSaveToDisk(WriteRTFFileToDisk);
        }
        else
        {
            operationFunction = File.WriteAllText;
        }

        // Files opened from a shared folder are saved back to the sender's
        // machine over the Peer Share wire instead of the local disk.
        if (treeView1.SelectedNode?.Tag is Services.Share.ReferenceFileNodeData refData)
        {
            // The permission check ignores case, and any other value, null included, counts as
            // review-only. HasChanged is then cleared even though nothing was written, so the
            // editor stops reporting unsaved changes.
            if (!string.Equals(refData.Permission, "readwrite", StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show(this, Properties.Strings.Share_ReviewOnly_NoSave, Properties.Strings.Share_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (m_editor != null)
                {
                    m_editor.HasChanged = false;
                }
                return;
            }
            try
            {
                // The local copy is written before the push-back. If the share service isn't
                // registered, ok is false and the warning shows, but the local file has already
                // changed. HasChanged is cleared whether the push-back succeeded or not; only an
                // exception leaves it set.
                operationFunction(refData.FilePath, m_content, Encoding.UTF8);
                var share = Editor.HostServices.Get<Editor.IPeerShareService>();
                bool ok = share != null && share.SaveSharedFileBack(refData.SenderDevice, refData.ShareToken, refData.FilePath);
                MessageBox.Show(this,
                    ok ? string.Format(Properties.Strings.Share_SavedBack_Format, refData.FileName)
                       : Properties.Strings.Share_SaveBackFailed,
                    Properties.Strings.Share_Title,
                    MessageBoxButtons.OK,
                    ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                if (m_editor != null)
                {
                    m_editor.HasChanged = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,
                    Properties.Strings.Share_SaveBackFailed + " " + ex.Message,
                    Properties.Strings.Share_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return;
        }

        // HasChanged is cleared and the success box shown only when SaveToDiskFunction reports a
        // write. A cancelled dialog or a failed write leaves the editor marked as changed.
        if (SaveToDiskFunction(m_content, m_editor.EditorInfo.GetFileFilter(), m_editor.EditorInfo.Icon, operationFunction))
        {
            MessageBox.Show(Properties.Strings.SaveSuccess_HardDisk_Message, Properties.Strings.SaveSuccess_HardDisk_Title);
            m_editor.HasChanged = false;
        }
    }

    /// <summary>
    /// Returns true only when content was actually written. A selected node whose Tag isn't
    /// FileDocNodeData returns false with no message. The selected node is dereferenced directly,
    /// so a node must be selected.
    /// </summary>
    private bool SaveToDiskFunction(string m_content,
        string m_filter,
        string m_ext,
        ActualFuncForSaveToDisk m_saver)
    {
        var m_item = treeView1.SelectedNode.Tag as FileDocNodeData;

        Encoding m_encoder = Encoding.UTF8;

        if (m_item == null)
        {
            return false;
        }

        try
        {
            // "disk" nodes hold a path that GetFullPath resolves, and they are overwritten without
            // asking. Every other SaveType asks for a location, then stores the chosen path and
            // extension on the node data.
            if (m_item.SaveType == "disk")
            {
                string m_path = DocNodeData.GetFullPath(m_item.FilePath);

                m_saver(m_path, m_content, m_encoder);
                // The share snapshot runs only on this in-place branch, not after a save made
                // through the dialog.
                SnapshotIfShared(m_item.Id, m_path);
                return true;
            }
            else
                using (System.Windows.Forms.SaveFileDialog m_dialog = new SaveFileDialog())
                {
                    // For example, a node titled "Report" in an "rtf" editor proposes
                    // "Report.rtf", and the dialog opens in the executable's folder.
                    m_dialog.FileName = treeView1.SelectedNode.Text + "." + m_ext;
                    m_dialog.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                    m_dialog.DefaultExt = m_ext;
                    m_dialog.Filter = m_filter;

                    if (m_dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The node now points at the chosen file, so it is the target that later
                        // code reading FilePath sees.
                        m_item.FilePath = m_dialog.FileName;
                        m_item.FileExt = Path.GetExtension(m_dialog.FileName);

                        m_saver(m_item.FilePath, m_content, m_encoder);

                        treeView1.SelectedNode.ToolTipText = m_item.FilePath;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
        }
        catch
        {
            // Catches failures from the writer or the dialog, reports them with a generic error,
            // and returns false so the caller keeps the editor marked as changed.
            MessageBox.Show(Properties.Strings.SaveFile_Error_Message,
                Properties.Strings.SaveFile_Error_Title,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);

            return false;
        }
    }

    /// <summary>
    /// Takes a history snapshot only for files whose T_File row has a non-empty ShareToken. Ids of
    /// zero or below, missing rows, DBNull and empty tokens all skip the snapshot.
    /// </summary>
    private void SnapshotIfShared(int fileId, string fullPath)
    {
        try
        {
            if (fileId <= 0) return;
            System.Data.DataTable t = Db.GetDataTable("SELECT ShareToken FROM T_File WHERE FileId = " + fileId);
            if (t == null || t.Rows.Count == 0) return;
            bool shared = t.Rows[0]["ShareToken"] != null
                && t.Rows[0]["ShareToken"] != DBNull.Value
                && !string.IsNullOrEmpty(System.Convert.ToString(t.Rows[0]["ShareToken"]));
            if (shared)
            {
                Services.Share.FileHistory.Snapshot(fileId, fullPath, Services.Share.ShareIdentity.User);
            }
        }
        catch (Exception)
        {
            // best-effort: snapshot failures must not break a save
        }
    }

    /// <summary>
    /// Overwrites any existing file (append is false) and always encodes as UTF-8 without a
    /// byte-order mark, whatever encoding the caller passes.
    /// </summary>
    private void WriteRTFFileToDisk(string m_path, string m_content, Encoding m_encoder)
    {
        //NET Framework里面的File.WriteAllText(path, m_content, Encoding.UTF8)使用的UTF8会带有BOM的UTF8
        //导致字符串一开始就有多余的字符。导致解析失败。
        //这里使用不带BOM的UTF8，先写流，然后关闭流。
        using (System.IO.StreamWriter sw = new StreamWriter(m_path, false, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false)))
        {
            sw.Write(m_content);
            sw.Close();
        }
    }

    /// <summary>
    /// Lets LoadInitDocFromDb marshal itself onto the UI thread.
    /// </summary>
    private delegate void LoadInitDataEvent();

    private void LoadInitDocFromDb()
    {
        // When called from another thread, the method re-enters itself through a synchronous
        // Invoke, so the tree work below always runs on the UI thread.
        if (this.InvokeRequired)
        {
            LoadInitDataEvent m_event = new LoadInitDataEvent(LoadInitDocFromDb);

            this.Invoke(m_event);
        }
        else
        {
            // m_import is the progress form that BusinessDbClass reports to while loading; it is
            // hidden once the tree is filled.
            BusinessDbClass.MsgForm = m_import;

            // A failed schema migration is ignored so loading still proceeds.
            try { BusinessDbClass.EnsureSchemaMigrations(); } catch { }

            if (HasCurrentProject())
            {
                // The counters are reset before each full load. SuppressLoadUi keeps loaded rows
                // from opening in the editor, and the finally block clears it even if
                // FillParentNode throws.
                m_import.FilesNum = 0;
                m_import.FolderNum = 0;
                BusinessDbClass.SuppressLoadUi = true;
                try
                {
                    BusinessDbClass.FillParentNode(treeView1.Nodes);
                }
                finally
                {
                    BusinessDbClass.SuppressLoadUi = false;
                }
                m_import.Hide();
            }
            else
            {
                // Also reached when the project query fails, because HasCurrentProject turns
                // errors into false.
                RunFirstRunSilentSetup();
            }

            try
            {
                // Premium folders are added only when a tree exists and an account is signed in.
                // Their errors are ignored so start-up finishes.
                if (treeView1.Nodes.Count > 0 && Services.SyncWorker.IsSignedIn())
                {
                    AddPremiumFeaturesToTree();
                }
            }
            catch { }

            // Selects the first root node, which is the project root.
            if (treeView1.Nodes.Count > 0)
            {
                treeView1.SelectedNode = treeView1.Nodes[0];
            }
        }
    }

    /// <summary>
    /// Counts T_Project rows whose ProjectStatus is 'current'. An empty result or any exception is
    /// treated as having no project.
    /// </summary>
    private bool HasCurrentProject()
    {
        try
        {
            var dt = BusinessClass.Instance.TableProject.GetDataTable(
                "select count(*) as N from T_Project where ProjectStatus='current'");
            if (dt == null || dt.Rows.Count == 0) return false;
            return Convert.ToInt32(dt.Rows[0]["N"]) > 0;
        }
        catch { return false; }
    }

    /// <summary>
    /// Because the method is async void, the try block is what keeps errors away from the UI
    /// message loop. The steps are: confirm, sign in if needed, enable the managed provider, then
    /// run the interactive restore.
    /// </summary>
    private async void OfferOnlineRestore()
    {
        try
        {
            if (MessageBox.Show(this,
                "Restore your library from NexiUni Backup (your online account backup)?",
                "Restore from backup", MessageBoxButtons.OKCancel, MessageBoxIcon.Question)
                != DialogResult.OK) return;

            // Sign-in reuses the menu handler. The state is checked again afterwards because the
            // user can cancel, and in that case the method quietly ends.
            if (!Services.SyncWorker.IsSignedIn())
                AccountSignIn_Click(this, EventArgs.Empty);
            if (!Services.SyncWorker.IsSignedIn()) return;

            EnableManagedBackup();

            await BraroVan.Document.WinForm.RestoreFlow.RunInteractive(this, "NexiUni Backup");
        }
        catch (Exception) { }
    }

    // The restore provider must be the enabled one for the restore flow to run.
    // A fresh profile has none, so turn on the 'managed' provider
    // (creating it if it doesn't exist yet).
    private static void EnableManagedBackup()
    {
        try
        {
            // LIMIT 1 picks a single managed s3 provider if more than one exists.
            var dt = Db.GetDataTable(
                "SELECT ProviderId FROM T_SyncProvider WHERE Kind='s3' AND CredMode='managed' LIMIT 1");
            // Every provider is disabled first, so the managed one ends up as the only enabled
            // provider, whether it is an existing row or the newly inserted one.
            Db.Update("UPDATE T_SyncProvider SET Enabled = 0");
            if (dt != null && dt.Rows.Count > 0)
            {
                Db.Update("UPDATE T_SyncProvider SET Enabled = 1 WHERE ProviderId = "
                    + Convert.ToInt32(dt.Rows[0]["ProviderId"]));
            }
            else
            {
                Db.Update("INSERT INTO T_SyncProvider (Kind, DisplayName, CredMode, Flavor, Mode, Enabled) "
                    + "VALUES ('s3', 'NexiUni Backup', 'managed', 'b2', 'backup', 1)");
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Only a requested restore skips project creation. Otherwise the project is created whenever
    /// the wizard is Accepted, and imports also need an OK result.
    /// </summary>
    private void RunFirstRunImportWizard()
    {
        using (var wizard = new WinForm.FormFirstRunImport(firstRun: true))
        {
            DialogResult result = wizard.ShowDialog(this);

            // Restore branch: hand off to the online restore.
            if (wizard.RestoreRequested)
            {
                // OfferOnlineRestore is async void, so this call returns at its first await and
                // the wizard is disposed while the restore continues.
                OfferOnlineRestore();
                return;
            }

            if (!wizard.Accepted) return;

            int projId = InsertFirstRunProject(wizard.ProjectName);
            if (projId <= 0) return;

            // The new id is set before FillParentNode so the tree loads the new project. Unlike
            // the start-up load, UI loading isn't suppressed here.
            DocNodeData.ProjectId = projId;
            treeView1.Nodes.Clear();

            BusinessDbClass.FillParentNode(treeView1.Nodes);

            if (treeView1.Nodes.Count == 0) return;
            var nexi = treeView1.Nodes[0];

            // An accepted wizard with another result, or with no sources, still leaves the new
            // project in place, just without imports.
            if (result == DialogResult.OK && wizard.SelectedSources.Count > 0)
            {
                RunSourceImports(nexi, wizard.SelectedSources);
            }

            treeView1.SelectedNode = nexi;
        }
    }

    /// <summary>
    /// Inserts the first project as the current one and returns its id (0 or below on failure).
    /// </summary>
    private int InsertFirstRunProject(string name)
    {
        // The name fills both ProjectName and Description. A null user name or document root is
        // stored as an empty string. Any failure maps to -1, which callers read as no project.
        try
        {
            var row = new Dictionary<string, object>
            {
                ["UserId"] = m_username ?? string.Empty,
                ["ProjectName"] = name,
                ["ProjectStatus"] = "current",
                ["Description"] = name,
                ["RootFolder"] = DocNodeData.DocRootFolder ?? string.Empty,
                ["CreatedDate"] = DateTime.Now,
                ["UpdatedDate"] = DateTime.Now
            };
            return BusinessClass.Instance.TableProject.Insert(row, true);
        }
        catch (Exception) { return -1; }
    }

    /// <summary>
    /// Imports each chosen source under the node: a local folder as it is, a browser's bookmarks
    /// as .url files written to &lt;root&gt;\Bookmarks\&lt;name&gt; and imported from there.
    /// </summary>
    private void RunSourceImports(TreeNode root, IList<WinForm.FormFirstRunImport.ImportSource> sources)
    {
        // The totals are reset so the import counters reflect only this run.
        m_totalFilesNum = 0;
        m_totalFolderNum = 0;
        foreach (var src in sources)
        {
            try
            {
                string path = src.Path;
                string filter = "";
                // A bookmark source is first turned into .url files on disk, then that folder is
                // imported with a ".url" filter. Folder sources are imported with an empty filter.
                if (src.Kind == WinForm.FormFirstRunImport.ImportSourceKind.ChromiumBookmarks)
                {
                    string baseDir = string.IsNullOrEmpty(DocNodeData.DocRootFolder) ? Application.StartupPath : DocNodeData.DocRootFolder;
                    // For example, a profile with ShortName "Work" writes to
                    // <root>\Bookmarks\Work. It falls back to DisplayName when ShortName is null,
                    // and to the start-up folder when no root is set.
                    path = Path.Combine(baseDir, "Bookmarks", SanitizeFileName(src.ShortName ?? src.DisplayName));
                    WriteBookmarkFiles(Editor.BookmarkImport.BookmarkImporter.LoadFromChromium(src.Path), path);
                    filter = ".url";
                }
                // Passing the current child count appends the imported content after the existing
                // children. Each source has its own try, so one failed source doesn't stop the
                // others.
                AddFilesToTreeView(root, path, root.Nodes.Count, filter);
            }
            catch (Exception) { }
        }
        root.Expand();
    }

    /// <summary>
    /// Recreates the bookmark folder tree on disk, with one Internet Shortcut file per link. Empty
    /// sanitized names become "Link" or "Folder". Two links whose sanitized titles match write the
    /// same file, and the later one replaces the earlier.
    /// </summary>
    private void WriteBookmarkFiles(Editor.BookmarkImport.BookmarkFolder folder, string dir)
    {
        Directory.CreateDirectory(dir);
        foreach (var item in folder.Items)
        {
            string name = SanitizeFileName(item.Title);
            if (string.IsNullOrEmpty(name)) name = "Link";
            File.WriteAllText(Path.Combine(dir, name + ".url"), "[InternetShortcut]\r\nURL=" + item.Url + "\r\n");
        }
        foreach (var sub in folder.Folders)
        {
            string name = SanitizeFileName(sub.Name);
            WriteBookmarkFiles(sub, Path.Combine(dir, string.IsNullOrEmpty(name) ? "Folder" : name));
        }
    }

    /// <summary>
    /// Creates the default project and seeds the tree without showing any dialog. The splash is
    /// closed here on every failure path; on success it stays for later start-up code.
    /// </summary>
    private void RunFirstRunSilentSetup()
    {
        try
        {
            int projId = InsertFirstRunProject(Properties.Strings.FirstRun_DefaultProjectName!);
            if (projId <= 0)
            {
                CloseStartupSplash();
                return;
            }

            DocNodeData.ProjectId = projId;
            treeView1.Nodes.Clear();

            // Suppress the per-row FireLoad so freshly inserted features don't
            // auto-open in the editor pane on first launch.
            BusinessDbClass.SuppressLoadUi = true;
            // The finally block guarantees SuppressLoadUi is reset even if the fill throws.
            try { BusinessDbClass.FillParentNode(treeView1.Nodes); }
            finally { BusinessDbClass.SuppressLoadUi = false; }

            if (treeView1.Nodes.Count == 0)
            {
                CloseStartupSplash();
                return;
            }

            var nexi = treeView1.Nodes[0];

            // Provisioning errors are swallowed so the root still gets selected.
            try { AutoProvisionFeatures(nexi); } catch (Exception) { }

            treeView1.SelectedNode = nexi;
        }
        catch (Exception)
        {
            CloseStartupSplash();
        }
    }

    /// <summary>
    /// Adds the standard feature folders (for editors that resolve) and a dated
    /// release note under the features folder of a new project.
    /// </summary>
    private void AutoProvisionFeatures(System.Windows.Forms.TreeNode root)
    {
        // EnsureFeatureFolder never returns null, so the null check only guards a Tag that isn't
        // DocNodeData. The features folder's id becomes the parent id of every node added below.
        var features = EnsureFeatureFolder(root, Properties.Strings.Home_Folder_Features);
        var fdata = features?.Tag as DocNodeData;
        if (fdata == null) return;

        int fid = fdata.Id;
        int order = 0;

        // order is shared by the local function and is incremented for each attempted node. Types
        // with no registered editor are skipped before they take an order slot.
        void AddTyped(string name, string? dbid, string type)
        {
            if (!IsEditorTypeRegistered(type)) return;
            try
            {
                var node = GenerateOneTreeNodeAndSaveToDB(name, fid, dbid ?? string.Empty, order++, type, string.Empty);
                features!.Nodes.Add(node);
            }
            catch (Exception) { }
        }

        AddTyped(Properties.Strings.Feature_Calendar, "", "event");
        AddTyped(Properties.Strings.Feature_Activity, "", "records");

        // The dated note is added after the typed nodes, at the next child position.
        try { CreateDatedNote(features); } catch (Exception) { }

        features!.Expand();
    }

    /// <summary>
    /// Returns the project root's child folder with the given name, creating it (a top-level "db"
    /// folder, as ReconcileReleaseNoteParent makes it) when there is none.
    /// </summary>
    private TreeNode EnsureFeatureFolder(TreeNode root, string name)
    {
        // A match needs a folder node (DocNodeData but not FileDocNodeData) whose text equals the
        // name exactly, case included.
        foreach (TreeNode child in root.Nodes)
        {
            if (child.Tag is DocNodeData d && !(d is FileDocNodeData) && child.Text == name) return child;
        }
        // A new folder gets parent id 0, order 0 and type "db". It is inserted at index 0 so it
        // appears first under the root.
        TreeNode node = GenerateOneTreeNodeAndSaveToDB(name, 0, string.Empty, 0, "db", name);
        root.Nodes.Insert(0, node);
        return node;
    }

    /// <summary>
    /// (Re)adds whichever premium feature folders aren't in the tree yet.
    /// Returns the number of features added.
    /// </summary>
    private int AddPremiumFeaturesToTree()
    {
        // Can be called again safely. Each type already present among the folder's direct children
        // is skipped, so repeated sign-ins don't add duplicates, including the "records" node that
        // first-run setup may already have created.
        if (treeView1.Nodes.Count == 0) return 0;
        var nexi = treeView1.Nodes[0];
        var features = EnsureFeatureFolder(nexi, Properties.Strings.Home_Folder_Features);
        var fdata = features?.Tag as DocNodeData;
        if (fdata == null) return 0;

        int fid = fdata.Id;
        // Numbering starts after the existing children, so new nodes sort after them.
        int order = features!.Nodes.Count;
        int added = 0;

        bool HasTyped(string type)
        {
            foreach (System.Windows.Forms.TreeNode c in features!.Nodes)
            {
                if (c.Tag is DocNodeData d
                    && string.Equals(d.SaveType, type, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        void AddPremium(string name, string? dbid, string type)
        {
            // Skips the type when no editor is registered for it or when a child of the same
            // SaveType (compared ignoring case) already exists.
            if (!IsEditorTypeRegistered(type) || HasTyped(type)) return;
            try
            {
                var node = GenerateOneTreeNodeAndSaveToDB(name, fid, dbid ?? string.Empty, order++, type, string.Empty);
                features!.Nodes.Add(node);
                added++;
            }
            catch (Exception) { }
        }

        AddPremium(Properties.Strings.Feature_AirWeb, "", "airweb");
        AddPremium(Properties.Strings.Feature_AirChat, "", "airchat");
        AddPremium(Properties.Strings.Feature_Activity, "", "records");

        if (IsEditorTypeRegistered("ol") && !HasTyped("ol"))
        {
            try
            {
                // The photo-sync node stores the user name where other feature nodes store an
                // empty id.
                var olNode = GenerateOneTreeNodeAndSaveToDB(
                    Properties.Strings.Feature_PhotoSync,
                    fid,
                    m_username ?? string.Empty,
                    order++,
                    "ol",
                    string.Empty);

                features!.Nodes.Add(olNode);

                // Photo folders sit under the start-up folder when no document root is set,
                // otherwise under the root's "belmetra" path. A per-user subfolder is added only
                // when a user name exists.
                string olRoot = string.IsNullOrEmpty(DocNodeData.DocRootFolder)
                    ? Path.Combine(Application.StartupPath, "belmetra")
                    : DocNodeData.GetFullPath("belmetra");
                // The shared photo folder is always created. The per-user folder is created only
                // when a user name exists.
                CreateSubDirForPhotos(olRoot);
                if (!string.IsNullOrEmpty(m_username))
                    CreateSubDirForPhotos(Path.Combine(olRoot, m_username));
                added++;
            }
            catch (Exception) { }
        }

        // The folder is expanded only when something new was added.
        if (added > 0) features!.Expand();
        return added;
    }

    /// <summary>
    /// After sign-in, refreshes the license, starts trials where needed and
    /// installs the gated plugins the user is entitled to. Saves a diagnostics
    /// trace and, if possible, uploads it. Returns the number of plugins installed.
    /// </summary>
    private async Task<int> EnsureGatedPluginsOnSignInAsync()
    {
        // The run has no cancellation. corr is "ent-" plus the local time as yyyyMMdd-HHmmss, and
        // it ties the saved trace to the uploaded diagnostics.
        int installed = 0;
        var ct = CancellationToken.None;

        string corr = "ent-" + DateTime.Now.ToString("yyyyMMdd-HHmmss");
        var trace = Services.EntitlementTrace.Start("Sign-in → unlock gated plugins", corr);

        // These values are captured for the finally block, so the diagnostics upload can use them
        // after an early return.
        string? capturedAuthUrl = null;
        string? capturedApiKey = null;
        try
        {
            try { trace.Log("Account: " + (Services.SyncWorker.IsSignedIn() ? "signed-in" : "signed-out")); } catch { }

            // Without upgrade URLs or a plugin registry there is nothing to install, so it returns
            // before any network calls.
            if (_upgradeUrls == null || _upgradeUrls.Count == 0 || pluginRegistry == null)
            {
                trace.Step("Preconditions", "ABORT — no upgrade URLs, or plugin registry not ready");
                return 0;
            }

            // 1) Bootstrap + refresh first so the api key and entitlements are
            //    current before deciding anything below.
            try
            {
                // Key sync and entitlement refresh failures are logged but don't stop the run,
                // because the license store below may still hold usable values.
                await LicenseApiKeySync.RunAsync(ct);
                trace.Step("GET /api/auth/apikey (key sync)", "done");
            }
            catch (Exception ex) { trace.Step("GET /api/auth/apikey (key sync)", "FAILED: " + ex.Message); }

            try
            {
                if (_getInfoUrls != null)
                {
                    await LicenseRefreshService.RunAsync(_getInfoUrls, ct);
                    trace.Step("GET /api/entitlements (refresh)", "done");
                }
            }
            catch (Exception ex) { trace.Step("GET /api/entitlements (refresh)", "FAILED: " + ex.Message); }

            // The store is loaded only after the refresh so it reads the newest key and
            // entitlements.
            var lic = new LicenseStore();
            lic.Load();
            capturedApiKey = lic.ApiKey;
            trace.Log("API key: " + (string.IsNullOrEmpty(lic.ApiKey) ? "EMPTY" : "present"));
            trace.Log("Entitlements: [" + string.Join(", ", lic.Entitlements) + "]");

            if (string.IsNullOrEmpty(lic.ApiKey))
            {
                trace.Step("API key", "ABORT — sign-in yielded no license key. Check /api/auth/apikey and that the JWT is valid.");
                return 0;
            }

            Dictionary<string, (string Ver, string Url)> feed;
            try
            {
                feed = await PluginUpdateService.FetchPluginManifestAsync(_upgradeUrls, ct);
            }
            catch (Exception ex)
            {
                trace.Step("GET smart-config.xml (plugin manifest)", "FAILED: " + ex.Message);
                return 0;
            }
            // Both a null and an empty manifest end the run, since no plugin could be matched to a
            // download.
            if (feed == null || feed.Count == 0)
            {
                trace.Step("GET smart-config.xml (plugin manifest)", "ABORT — empty/unreachable. URLs: " + string.Join(" , ", _upgradeUrls));
                return 0;
            }
            trace.Step("GET smart-config.xml (plugin manifest)", "ok — " + feed.Count + " plugin(s): [" + string.Join(", ", feed.Keys) + "]");

            // 2) For each gated plugin: start a trial if the user has no
            //    entitlement yet. An ineligible response just falls through to
            //    the normal entitlement check.
            string? authApiUrl = BelmeTra.Common.Settings.BelmeTraSettings.Load().AuthApiUrl;
            // Captured only here, so any abort before this point skips the diagnostics upload.
            capturedAuthUrl = authApiUrl;
            trace.Log("Auth API URL: " + (string.IsNullOrEmpty(authApiUrl) ? "EMPTY (trials cannot be started)" : authApiUrl));

            string cfgPath = pluginRegistry.EditorConfigPath;
            if (string.IsNullOrEmpty(cfgPath))
            {
                trace.Step("EditorConfig path", "ABORT — empty");
                return 0;
            }
            var gated = new[]
            {
                (Id: "records", Feature: "records-pro"),
                (Id: "airchat", Feature: "airchat-pro"),
            };

            foreach (var g in gated)
            {
                trace.Log("── Plugin '" + g.Id + "' (feature '" + g.Feature + "') ──");

                // An existing plugin folder counts as installed and is skipped regardless of
                // license state.
                if (Directory.Exists(PluginPaths.GetPluginFolder(g.Id)))
                {
                    trace.Step("Folder check", "already installed — skip");
                    continue;
                }

                bool trialJustStarted = false;
                // A trial is attempted only when the feature is missing and an auth URL exists. A
                // failed or refused attempt falls through to the decision below.
                if (!lic.HasEntitlement(g.Feature) && !string.IsNullOrEmpty(authApiUrl))
                {
                    trace.Step("Entitlement", "not present — attempting POST /api/entitlements/trial");
                    try
                    {
                        using var client = new BelmeTra.Common.Api.AuthApiClient(authApiUrl!);
                        bool started = await client.StartTrialAsync(lic.ApiKey, g.Feature, ct);
                        trace.Step("POST /api/entitlements/trial", "started=" + started + " (reason: " + (client.LastTrialReason ?? "-") + ")");
                        if (started)
                        {
                            trialJustStarted = true;
                            try { if (_getInfoUrls != null) await LicenseRefreshService.RunAsync(_getInfoUrls, ct); } catch { }
                            // The store is reloaded so the check below and later plugins see the
                            // refreshed entitlements.
                            lic = new LicenseStore();
                            lic.Load();
                            trace.Step("Entitlements after trial", "[" + string.Join(", ", lic.Entitlements) + "]");
                        }
                    }
                    catch (Exception ex) { trace.Step("POST /api/entitlements/trial", "EXCEPTION: " + ex.Message); }
                }
                else if (lic.HasEntitlement(g.Feature))
                {
                    trace.Step("Entitlement", "already present");
                }
                else
                {
                    trace.Step("Entitlement", "not present and no Auth API URL — cannot start a trial");
                }

                // Don't download a plugin the user isn't licensed for and whose
                // trial isn't running.
                if (!lic.HasEntitlement(g.Feature) && !trialJustStarted)
                {
                    trace.Step("Decision", "SKIP — no license/trial for '" + g.Feature + "' (server said not eligible, or entitlement not granted)");
                    continue;
                }

                // The manifest is keyed by plugin id. An entry without a download URL is treated
                // like a missing one.
                if (!feed.TryGetValue(g.Id, out var entry) || string.IsNullOrEmpty(entry.Url))
                {
                    trace.Step("Manifest entry", "SKIP — '" + g.Id + "' not in the plugin feed (or no download url)");
                    continue;
                }

                trace.Step("Download+install", "from " + entry.Url);
                try
                {
                    bool ok = await PluginUpdateService.UpgradeOneAsync(entry.Url, cfgPath, ct);
                    trace.Step("Install result", (ok ? "INSTALLED" : "FAILED") + " — " + (PluginUpdateService.LastStatus ?? "-"));
                    // Only successful installs are counted, and the count is what the method
                    // returns.
                    if (ok) installed++;
                }
                catch (Exception ex) { trace.Step("Install result", "EXCEPTION: " + ex.Message); }
            }

            trace.Log("Summary: installed " + installed + " plugin(s) this run" + (installed > 0 ? " (restart required to activate)." : "."));

            if (installed > 0)
            {
                // The registry is reloaded from the same config path so it reflects the newly
                // installed plugins.
                try { pluginRegistry.Load(cfgPath); } catch { }
            }
        }
        catch (Exception ex)
        {
            trace.Log("UNEXPECTED: " + ex.Message);
        }
        finally
        {
            // The trace is saved on every exit, early returns included. The upload runs only when
            // both the auth URL and the API key were captured, so aborts before the auth URL is
            // read upload nothing.
            trace.Save();

            // Upload diagnostics. Best-effort.
            try
            {
                if (!string.IsNullOrEmpty(capturedAuthUrl) && !string.IsNullOrEmpty(capturedApiKey))
                {
                    using var client = new BelmeTra.Common.Api.AuthApiClient(capturedAuthUrl!);
                    await client.UploadEntitlementDiagAsync(
                        corr,
                        capturedApiKey!,
                        "installed " + installed,
                        trace.Text,
                        ct);
                }
            }
            catch { }
        }

        return installed;
    }

    /// <summary>
    /// Adds one release-note RTF named after today's date under the parent folder and records it in
    /// the database. The file is written only if it doesn't exist yet, but the node and database
    /// row are added on every call, so a second call on the same day adds another entry for the
    /// same file.
    /// </summary>
    private void CreateDatedNote(System.Windows.Forms.TreeNode? parent)
    {
        if (parent == null || !(parent.Tag is DocNodeData parentData)) return;

        string docTitle = DateTime.Now.ToString("yyyy-MM-dd") + " " + Properties.Strings.Feature_ReleaseNote;
        string rootDir = DocNodeData.DocRootFolder;
        string notesDir = string.IsNullOrEmpty(rootDir)
            ? Path.Combine(Application.StartupPath, "notes")
            : Path.Combine(rootDir, "Notes");
        // A failure to create the folder is ignored here; the write below then fails and ends the
        // method without a node.
        try { if (!Directory.Exists(notesDir)) Directory.CreateDirectory(notesDir); } catch { }

        string docFileName = SanitizeFileName(docTitle);
        if (string.IsNullOrEmpty(docFileName)) docFileName = "Note";
        string docPath = Path.Combine(notesDir, docFileName + ".rtf");

        try
        {
            if (!File.Exists(docPath))
                WriteRTFFileToDisk(docPath, BuildReleaseNoteRtf(DateTime.Now.ToString("yyyy-MM-dd")), Encoding.UTF8);
        }
        catch { return; }

        string imgKey = GetFileImagekey(docPath);
        // The "rtf" icon is the fallback when the file's image key is empty or "unknown".
        if (string.IsNullOrEmpty(imgKey) || imgKey == "unknown") imgKey = "rtf";

        var node = BusinessDbClass.GengerateOneTreeNode(0, docTitle, parent.Nodes.Count, docPath, string.Empty, imgKey, ".rtf", 0);
        if (!(node.Tag is FileDocNodeData fileData)) return;
        fileData.GetFileSizeFromFile();
        fileData.ImageKey = imgKey;
        fileData.FileExt = ".rtf";
        // The node is added to the tree before its row is inserted with the parent's id.
        parent.Nodes.Add(node);
        BusinessDbClass.InsertFileInfoToDatabase(fileData, parentData.Id, imgKey);
    }

    /// <summary>
    /// Builds a fixed RTF document and puts the date into the italic second line. The caller writes
    /// it without a byte-order mark so the text starts with the RTF header.
    /// </summary>
    private static string BuildReleaseNoteRtf(string date)
    {
        return
            @"{\rtf1\ansi\deff0{\fonttbl{\f0 Segoe UI;}}" +
            @"\f0\fs28\b NexiUni - Release Notes\b0\par" +
            @"\fs18\i " + date + @"\i0\fs20\par" +
            @"\par Welcome to NexiUni! Here is what this release brings.\par" +
            @"\par\b What you can do\b0\par" +
            @"\bullet  Keep documents, photos, notes and your calendar in one place.\par" +
            @"\bullet  Build a website with the guided NexiUni AirWeb wizard.\par" +
            @"\bullet  Back up and sync your photos with Online Photo Sync.\par" +
            @"\bullet  Capture quick notes and track your activity.\par" +
            @"\bullet  Sign in to unlock AI tools and premium plugins (Records, NexiUni AirChat).\par" +
            @"\par\b Getting started\b0\par" +
            @"\bullet  Import your files from the top Import menu.\par" +
            @"\bullet  Sign in or register (free) from the Account menu to unlock premium features.\par" +
            @"\bullet  Right-click any folder to add notes, calendars and more.\par" +
            @"\par " +
            @"Thanks for trying NexiUni. Use the Support and Feedback page any time to reach us.\par" +
            @"}";
    }

    /// <summary>
    /// An empty type, a missing editor host or any exception gives false. The provisioning code
    /// above adds nodes only for types the host reports as registered.
    /// </summary>
    private bool IsEditorTypeRegistered(string type)
    {
        if (string.IsNullOrEmpty(type) || editor == null) return false;
        try { return editor.IsTypeRegistered(type); }
        catch { return false; }
    }

    /// <summary>
    /// Public surface for the Home tab's "Import Folders" card — same code path
    /// as the first-run wizard, but for users that already have a project. If
    /// there is no project yet, the first-run wizard runs instead.
    /// </summary>
    public void ShowImportFoldersWizard()
    {
        // An empty tree means there is no project yet, so the first-run wizard runs instead.
        if (treeView1.Nodes.Count == 0)
        {
            RunFirstRunImportWizard();
            return;
        }

        using (var wizard = new WinForm.FormFirstRunImport(firstRun: false))
        {
            // A cancelled wizard or one with no selected sources changes nothing; otherwise the
            // imports are appended under the first root node.
            if (wizard.ShowDialog(this) != DialogResult.OK) return;
            if (wizard.SelectedSources.Count == 0) return;

            var nexi = treeView1.Nodes[0];
            RunSourceImports(nexi, wizard.SelectedSources);
            treeView1.SelectedNode = nexi;
        }
    }
}
