/*
 * Runs the main document explorer window. The constructor shows a splash, makes sure a document
 * root folder is known, opens the database on it, builds the right pane, installs the menus and
 * starts the background workers and the LAN share service, whose callbacks are marshalled back
 * onto the UI thread. The Load handler then registers the node context menus, merges built-in and
 * plugin editors, places their controls in the editor body panel and fills the tree from the
 * database, closing the splash last. The quick-event path takes text from a dialog, sends it to
 * the AI chat client, reads the JSON reply into a ParsedEvent and inserts an event row into the
 * calendar folder before refreshing the home dashboard. m_document, m_viewer and m_editor hold the
 * editor entry most recently picked for a file type and are shared by the selection and "new"
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Windows.Forms;
using BraroVan.Document.Editor;


using BraroVan.Document.WinForm;
using BraroVan.Common;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Properties;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;

namespace BraroVan.Document
{
    public partial class FormDocExplorer : System.Windows.Forms.Form , global::BraroVan.Document.Editor.IForm , global::BraroVan.Document.Editor.IHostFileShare {
      bool	m_dropBegin;
      	int m_totalFolderNum;
	int m_totalFilesNum;
        FormImportMessage m_import = new FormImportMessage();
        //repository
        EditorList editor = EditorList.Instance;
        // Runtime registry/loader for external (3rd-party) file-type editor plugins.
        private PluginRegistry pluginRegistry;
        private System.Threading.CancellationTokenSource _pluginUpdateCts;
        /// <summary>
        /// Filled in Load from the "GetInfoUrls" appSetting through ConfigUrls, so it stays null
        /// until Load has run.
        /// </summary>
        private System.Collections.Generic.List<string> _getInfoUrls;
        /// <summary>
        /// Filled in Load from the "UpgradeUrls" appSetting; like _getInfoUrls, it is null before
        /// Load.
        /// </summary>
        private System.Collections.Generic.List<string> _upgradeUrls;
        //form
        FormDisplayContent PopupContentForm = new FormDisplayContent();
        //adsInfo
        Dictionary<string, BraroVan.Common.AdsInfo> m_adsList = new Dictionary<string,BraroVan.Common.AdsInfo>();
        //miscellaneous
        string	m_useremail = "";
        string	m_username = "";
        int    m_userinfoid = 0;
        string m_usernameid;
        string m_userinfoip = "";
   
        TreeNode _copyNode;
        Dictionary<System.Windows.Forms.UserControl,DisplayedFileHistory> _history = new Dictionary<System.Windows.Forms.UserControl,DisplayedFileHistory>();
        /// <summary>
        /// Editor entry for a file type. NewFromEditorMenu_Click sets it from the editor list by
        /// type, and OpenEventFolder reads it right after GetEditorBasedOnFileType to detach the
        /// file menu items and stop the viewer.
        /// </summary>
        EditorControlClass m_document;
        ViewerInfo m_viewer;
        EditorInfo m_editor;
        /// <summary>
        /// Set in Load from the "HelpUrl" appSetting.
        /// </summary>
        string	m_helpurl = "";
        string	m_upgradeurl = "";
        string	m_startapp = "";
        //backup folder
        string	m_backupfolder = "";
        //startup download file
	string m_startupdownloadfile = "";

        // Branded splash window. Created and shown in the constructor.
        private BraroVan.Document.WinForm.FormSplash _splash;
        // flips true after we close the starting-splash, so it is closed only once.
        private bool _startupSplashClosed;
        // safety net timer; stopped and disposed when the splash is closed.
        private System.Windows.Forms.Timer _splashSafetyTimer;
        // Account (login identity) menu.
        private ToolStripMenuItem _accountMenu;
        private ToolStripMenuItem _accountSignIn;
        private ToolStripMenuItem _accountSignOut;

        private DateTime _lastActivatedDriftSweepUtc = DateTime.MinValue;
        private System.Windows.Forms.Panel _panSyncProgress;
        private System.Windows.Forms.Label _lblSyncStatus;
        private System.Windows.Forms.Label _lblSyncErrorCount;
        private System.Windows.Forms.Button _btnSyncOpen;
        private int _syncErrorCount;
        private System.Windows.Forms.Timer _pullRefreshTimer;
        private const int SyncIdxNone = 0;
        private const int SyncIdxUnsynced = 1;
        private const int SyncIdxSyncing = 2;
        private const int SyncIdxSynced = 3;
        private const int SyncIdxConflict = 4;
        private const int SyncIdxError = 5;
        private const int SyncIdxIgnored = 6;
        private const int SyncIdxShared = 7;
        private ImageList _syncStateImages;
        private bool _updatePromptShown;
        private bool _pluginUpdateStaged;
        private HashSet<string> _dedupSession;
        private int _dedupSkippedCount;
        private int _dedupAddedCount;
        private Control _activeEditControl;
        private System.Windows.Forms.Panel panEditorBody;
        private const int DescHeaderHeight = 64;
        private ToolStripMenuItem _newFileMenu;
        private TreeNode _ctxFolderNode;
        private WebView2 _homeView;
        private IContainer components;
        private StatusStrip statusStrip1;
        private MenuStrip menuStrip1;
        private OpenFileDialog openFileDialog1;
        private ToolStripStatusLabel statusFullPath;
        private ToolStripStatusLabel statusFileType;
        private ToolStripStatusLabel statusFileSize;
        private ImageList imageList1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menuImportLocalFolder;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem menuImport;
        private ToolStripMenuItem menuNewFolder;
        private ToolStripMenuItem menuCreateNewFolder;
        private ToolStripMenuItem menuUpdateFolder;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuDeleteFolder;
        private FolderBrowserDialog folderBrowserDialog1;
        private ToolStripMenuItem menuImportFiles;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ContextMenuStrip contextMenuStrip3;
        private ToolStripMenuItem menuRemoveFromDb;
        private ToolStripMenuItem menuDeleteCurrentFile;
        private ToolStripMenuItem mainMenuFile;
        private ToolStripMenuItem mainNewProject;
        private ToolStripMenuItem mainOpenProject;
        private ToolStripMenuItem mainExit;
        private ToolStripMenuItem mainMenuHelp;
        private ToolStripMenuItem mainHelp;
        private ToolStripMenuItem mainAbout;
        private ToolStripMenuItem mainCheckUpdates;
        private ToolStripMenuItem mainSaveAsProject;
        private ToolStripMenuItem toolStripModifyFile;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripStatusLabel statusModifyDate;
        private ToolStripStatusLabel statusUpdate;
        private ToolStripMenuItem menuCurrentSort;
        private ToolStripMenuItem menuSortByType;
        private ToolStripMenuItem menuSortBySize;
        private ToolStripMenuItem menuSortByDate;
        private ToolStripStatusLabel statusSaveType;
        private ToolStripMenuItem toolStripMenuFileName;
        private ToolStripMenuItem mainImportMyFavorite;
        private ToolStripMenuItem subImportMyFavorite;
        private ToolStripMenuItem helpmainmenuOption;
        private ToolStripMenuItem mainMenuPlugins;
        private ToolStripMenuItem mainManagePlugins;
        private ToolStripMenuItem toolMenuItemCopy;
        private ToolStripMenuItem toolStripMenuPaste;
        private ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.Label labVersion;
        private LinkLabel lnkBuy;
        private CheckBox chkSelectByRight;
        private System.Windows.Forms.Label label1;
        private ComboBox comWaiting;
        private ToolStripMenuItem toolStripMenuItemDefaultOpenway;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem toolStripCopyMenuItem;
        private ToolStripMenuItem toolStripAddNewsPage;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem LogoutToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem BelmeTraToolStripMenuItem;
        private WebView2 webBrowser2;
        private SplitContainer splitContainer1;
        private TreeView treeView1;
        private TextBox textBox1;
        private System.Windows.Forms.Panel panSummaryHeader;
        private TextBox txtFileDesc;
        private System.Windows.Forms.Panel panSummaryProgress;
        private System.Windows.Forms.Label lblSummaryProgressText;
        private System.Windows.Forms.Label lblSummaryFailedCount;
        private System.Windows.Forms.Button btnSummaryRetry;
        private WebView2 webBrowser1;
        private System.Windows.Forms.Panel panel1;
        private WebView2 webBrowser3;
        private CheckBox chkKeySelection;
        private ToolStripMenuItem toolStripMenuItemSearch;
        /// <summary>
        /// Column indices 0 to 4 of _folderListView; any code reading sub-items by these indices
        /// depends on this order.
        /// </summary>
        private const int FolderListColName = 0;
        private const int FolderListColType = 1;
        private const int FolderListColPath = 2;
        private const int FolderListColDate = 3;
        private const int FolderListColSize = 4;
        private ListView _folderListView;
        /// <summary>
        /// A single comparer instance is kept for the folder list, so its settings live as long as
        /// the form.
        /// </summary>
        private readonly FolderListComparer _folderListSorter = new FolderListComparer();
        private ToolStripMenuItem _unshareFileItem;
        private ToolStripMenuItem _sendFilePersonItem;
        private ToolStripMenuItem _historyFileItem;
        private ToolStripMenuItem _backupFileItem;
        private ToolStripMenuItem _restoreFileItem;
        private ToolStripMenuItem _renameFileItem;
        private const string SharedWithMeType = "sharedwithme";
        private ContextMenuStrip _swmMenu;
        private TreeNode _swmMenuNode;
        /// <summary>
        /// Selects the tree node of a calendar folder and shows it. Ids of zero or below, and ids
        /// with no node in the tree, are ignored. When the selection changes, the outgoing file's
        /// unsaved content is flushed first. Display errors are swallowed, but the node is still
        /// scrolled into view and the window is still activated.
        /// </summary>
        private void OpenEventFolder(int folderId)
        {
            if (folderId <= 0)
                return;
            TreeNode node = FindFolderNode(treeView1?.Nodes, folderId);
            if (node == null)
                return;
            try
            {
                if (treeView1.SelectedNode != node)
                {
                    var prev = treeView1.SelectedNode?.Tag as BraroVan.Document.Editor.FileDocNodeData;
                    // The previous file is marked "update" only while UpdateUnsavedContent runs,
                    // and is put back to "file" afterwards. UpdateUnsavedContent is also called
                    // when prev is null.
                    if (prev != null) prev.EditStatus = "update";
                    UpdateUnsavedContent(prev);
                    if (prev != null) prev.EditStatus = "file";
                    GetEditorBasedOnFileType(prev);
                    if (m_document != null)
                    {
                        // The outgoing editor takes its items back off the file context menu, and
                        // its viewer actor, if any, is stopped before another node becomes
                        // current.
                        m_document.DetachMenuItems(contextMenuStrip3);
                        m_viewer = m_document.Viewer();
                        if (m_viewer != null && m_viewer.TheClass != null && m_viewer.TheClass.Actor != null)
                            m_viewer.TheClass.Actor.Stop();
                    }
                }
                // Same pair of steps as ShowNewNode: the static CurrentNode is kept in step with
                // the tree selection before the content is displayed.
                treeView1.SelectedNode = node;
                BraroVan.Document.Editor.DocNodeData.CurrentNode = node;
                DisplayDocumentContent(node);
            }
            catch (Exception) { }
            // Reveal the loaded event in the tree and pull Document Explorer to front.
            try { node.EnsureVisible(); } catch { }
            Activate();
        }


        #region Ai Event extraction

        private System.Windows.Forms.ToolStripTextBox _quickSearchBox;

        private async void QuickAddEventFromText()
        {
            try
            {
                // ResolveCalendarFolderId returns -1 when no folder qualifies, so any value of
                // zero or below means there is no calendar to add to.
                int calFolderId = ResolveCalendarFolderId();
                if (calFolderId <= 0)
                {
                    MessageBox.Show(this, Strings.QuickEvent_NoCalendar, Strings.QuickEvent_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                string input;
                using (var dlg = new BraroVan.Document.WinForm.FormQuickEvent())
                {
                    if (dlg.ShowDialog(this) != System.Windows.Forms.DialogResult.OK) return;
                    // A null EventText becomes an empty string. Blank input returns quietly,
                    // without a message.
                    input = (dlg.EventText ?? "").Trim();
                }
                if (string.IsNullOrWhiteSpace(input)) return;

                // A null result means the AI call failed, returned no content, or held a
                // non-string value. A reply without a usable date is reported separately below.
                var parsed = await ParseEventTextAsync(input);
                if (parsed == null)
                {
                    MessageBox.Show(this, Strings.QuickEvent_AiFailed, Strings.QuickEvent_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (!parsed.Date.HasValue)
                {
                    MessageBox.Show(this, Strings.QuickEvent_NoDate, Strings.QuickEvent_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Title, location and time are combined into one description. For example, title
                // "Dentist", location "Clinic" and time "09:30" give "Dentist @ Clinic (09:30)".
                // When the title is blank, the raw input text is used in its place.
                string desc = string.IsNullOrWhiteSpace(parsed.Title) ? input : parsed.Title.Trim();
                if (!string.IsNullOrWhiteSpace(parsed.Location)) desc += " @ " + parsed.Location.Trim();
                if (!string.IsNullOrWhiteSpace(parsed.Time)) desc += " (" + parsed.Time.Trim() + ")";

                // EventDate keeps only the date part (midnight); the time survives only inside the
                // description text.
                var row = new System.Collections.Generic.Dictionary<string, object>
                {
                    ["FolderId"] = calFolderId,
                    ["EventDate"] = parsed.Date.Value.Date,
                    ["EventType"] = 0,
                    ["Description"] = desc
                };
                BraroVan.Common.BusinessClass.Instance.TableEvent.Insert(row, true);

                // Refresh the Home calendar so the new event shows immediately.
                ShowHomeDashboard();

                // "D" formats the date with the current culture's long date pattern.
                MessageBox.Show(this, string.Format(Strings.QuickEvent_Added, desc, parsed.Date.Value.ToString("D")), Strings.QuickEvent_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Picks the calendar folder for new events. It first takes the first distinct FolderId
        /// from the event table that is positive and still has a node in the tree; which one comes
        /// first depends on the database's row order. If none qualifies, or the query throws, it
        /// falls back to the first tree node saved as type "event". It returns -1 when that fails
        /// too.
        /// </summary>
        private int ResolveCalendarFolderId()
        {
            try
            {
                System.Data.DataTable dt = BraroVan.Common.AdoNet.Db.GetDataTable("SELECT DISTINCT FolderId FROM T_Event");
                if (dt != null)
                {
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        int id = 0;
                        // A value that cannot be converted, such as DBNull, leaves id at 0, and
                        // that row is skipped.
                        try { id = System.Convert.ToInt32(dr["FolderId"]); } catch { }
                        if (id > 0 && FindFolderNode(treeView1?.Nodes, id) != null) return id;
                    }
                }
            }
            catch (System.Exception) { }
            TreeNode node = FindFirstNodeBySaveType(treeView1?.Nodes, "event");
            var data = node?.Tag as BraroVan.Document.Editor.DocNodeData;
            return data != null ? data.Id : -1;
        }

        /// <summary>
        /// Holds the fields read from the AI's JSON reply. Date is date-only and null when absent
        /// or unparsable; Time is kept as the raw string.
        /// </summary>
        private class ParsedEvent
        {
            public System.Nullable<System.DateTime> Date;
            public string Time;
            public string Title;
            public string Location;
        }

        /// <summary>
        /// Sends the text with instructions that include today's local date and weekday, so
        /// relative phrases like "tomorrow" can be resolved to an absolute date. Properties are
        /// read only when the reply's root is a JSON object; any other shape yields an empty
        /// ParsedEvent with no date. Any exception, including GetString on a non-string value,
        /// returns null.
        /// </summary>
        private async System.Threading.Tasks.Task<ParsedEvent> ParseEventTextAsync(string text)
        {
            try
            {
                string today = System.DateTime.Now.ToString("yyyy-MM-dd");
                // InvariantCulture gives the English day name whatever the user's locale, matching
                // the English instructions.
                var weekday = System.DateTime.Now.ToString("dddd", System.Globalization.CultureInfo.InvariantCulture);
                string instructions =
                    "You extract a single calendar event from the user's text. " +
                    "Today is " + today + " (" + weekday + "). Resolve relative dates such as 'today', 'tomorrow', 'next Friday' to an absolute date. " +
                    "Respond with ONLY a JSON object of the form {\"date\":\"yyyy-MM-dd\",\"time\":\"HH:mm\",\"title\":\"...\",\"location\":\"...\"}. " +
                    "Use an empty string for any field you cannot determine. Keep title and location in the user's own language.";

                var result = await AiChatClient.PostJsonAsync(instructions, text, System.Threading.CancellationToken.None);
                if (result == null || !result.HasContent) return null;

                var root = result.Content;
                var parsed = new ParsedEvent();
                if (root.ValueKind == System.Text.Json.JsonValueKind.Object)
                {
                    System.Text.Json.JsonElement v;
                    if (root.TryGetProperty("title", out v)) parsed.Title = v.GetString();
                    if (root.TryGetProperty("location", out v)) parsed.Location = v.GetString();
                    if (root.TryGetProperty("time", out v)) parsed.Time = v.GetString();
                    if (root.TryGetProperty("date", out v))
                    {
                        System.DateTime d;
                        // An empty or malformed "date" fails TryParse and leaves Date null. The
                        // caller then shows the no-date message.
                        if (System.DateTime.TryParse(v.GetString(), out d)) parsed.Date = d.Date;
                    }
                }
                return parsed;
            }
            catch (System.Exception) { return null; }
        }
        #endregion


        private static string _afterTitle { get { return Strings.AfterTitle; } }

        #region document
        private event SaveTextToFile OnSaveDisk;
        private event SaveTextToFile OnSaveDb;
        #endregion

        // Closes the starting-up splash exactly once. Stops the safety timer so the
        // splash can't outlive the main window.
        private void CloseStartupSplash() {
            // The flag is set before any cleanup, so a second call returns at once. The timer and
            // the splash are handled in separate try blocks, so a failure with the timer still
            // lets the splash close.
            if (_startupSplashClosed) return;
            _startupSplashClosed = true;
            try {
                if (_splashSafetyTimer != null) {
                    _splashSafetyTimer.Stop();
                    _splashSafetyTimer.Dispose();
                    _splashSafetyTimer = null;
                }
            } catch {
            }
            try {
                if (_splash != null && !_splash.IsDisposed) {
                    _splash.Close();
                }
            } catch {
            }
        }

        /// <summary>
        /// The order matters. The splash is painted first; the root folder is settled before the
        /// database opens; InitializeComponent runs before the menu installers; and panEditorBody
        /// is created here because Load adds the editor controls into it. Any exception is shown as
        /// a message, and construction of the window continues.
        /// </summary>
        public FormDocExplorer() {
            // Show the starting-up splash as the very first thing the user sees.
            _splash = new BraroVan.Document.WinForm.FormSplash();
            try {
                _splash.Show();
                // Pumps pending messages so the splash paints before the synchronous work below
                // blocks the UI thread.
                System.Windows.Forms.Application.DoEvents();

                // If no local document root folder is known yet, show the option
                // form so the user can pick one.
                using (var option = new FormOption()) {
                    // The option dialog is shown only if DocRootFolder is still blank after this
                    // call.
                    option.GetLocalRootPathFile();
                    if (string.IsNullOrWhiteSpace(BraroVan.Document.Editor.DocNodeData.DocRootFolder)) {
                        option.ShowDialog();
                    }
                }
                // The database is opened on whatever root folder is known at this point, before
                // any control or worker exists.
                Program.OpenDatabase(BraroVan.Document.Editor.DocNodeData.DocRootFolder);

                InitializeComponent();
                try { this.Icon = BraroVan.Document.Properties.Resources.AppIcon; } catch { }
                // Microsoft Store builds update through Store, never in-app.
                if (BuildChannel.IsStore) {
                    this.mainCheckUpdates.Visible = false;
                }
                // Registers this form as the IHostFileShare implementation, so other code can
                // resolve it through HostServices.
                BraroVan.Document.Editor.HostServices.Register<BraroVan.Document.Editor.IHostFileShare>(this);
                // Initial size: the smaller of 1600×980 and 82 %/88 % of
                // the primary work area so it actually fits on 1366 × 768 laptops.
                try {
                    // The target size is 82% of the work-area width and 88% of its height, capped
                    // at 1600×980, and never below MinimumSize. For a 1366×728 work area this
                    // gives 1120×640; for 1920×1040 it gives 1574×915.
                    var wa = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                    int w = Math.Min(1600, (int)(wa.Width * 0.82));
                    int h = Math.Min(980,  (int)(wa.Height * 0.88));
                    this.Size = new System.Drawing.Size(Math.Max(this.MinimumSize.Width, w),
                                                        Math.Max(this.MinimumSize.Height, h));
                } catch { }
                InstallAccountMenu();
                InstallBookmarkMenus();
                InstallImportFoldersMenu();
                InstallSearchToolbar();
                InstallFindSimilarMenu();
                RepositionTopBarControls();
                InstallNewFileMenu();
                InstallReconcileMenus();
                InstallShareMenus();
                // Right pane: the summary header above an editor body panel that
                // hosts the text box; laid out on every resize.
                if (splitContainer1 != null && splitContainer1.Panel2 != null) {
                    // textBox1 moves from Panel2 into the new body panel and fills it. Docking is
                    // turned off for both the header and the body so that LayoutRightPane can
                    // position them by hand.
                    panEditorBody = new System.Windows.Forms.Panel();
                    splitContainer1.Panel2.Controls.Add(panEditorBody);
                    if (this.textBox1 != null) {
                        splitContainer1.Panel2.Controls.Remove(this.textBox1);
                        this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
                        panEditorBody.Controls.Add(this.textBox1);
                    }
                    this.panSummaryHeader.Dock = System.Windows.Forms.DockStyle.None;
                    panEditorBody.Dock = System.Windows.Forms.DockStyle.None;
                    this.panSummaryHeader.BringToFront();
                    splitContainer1.Panel2.SizeChanged += (s, e) => LayoutRightPane();
                    LayoutRightPane();
                }

                // The three workers start here, and the FormClosing handler below stops them.
                StartFileSummaryWorker();
                StartFileIndexWorker();
                StartSyncWorker();

                try {
                    BraroVan.Document.Services.Share.LanShareService.Instance.Start();
                    BraroVan.Document.Editor.HostServices.Register<BraroVan.Document.Editor.IPeerShareService>(BraroVan.Document.Services.Share.LanShareService.Instance);
                    // These events may arrive off the UI thread. BeginInvoke needs a window
                    // handle, hence the IsHandleCreated check; events raised before the handle
                    // exists are dropped.
                    BraroVan.Document.Services.Share.LanShareService.Instance.IncomingShareRecorded += (s2, e2) => {
                        try { if (this.IsHandleCreated) this.BeginInvoke(new System.Action(EnsureSharedWithMeNode)); } catch { }
                    };
                    BraroVan.Document.Services.Share.LanShareService.Instance.SharedFileWrittenBack += (s2, fileId) => {
                        try { if (this.IsHandleCreated) this.BeginInvoke(new System.Action(() => RefreshSharedFileNode(fileId))); } catch { }
                    };
                    // Share setup runs once, the first time the form is shown.
                    this.Shown += ShareFirstRunSetup;
                } catch (System.Exception) { }

                // Each Stop call has its own try block, so one failure does not skip the remaining
                // shutdowns.
                this.FormClosing += (s, e) => {
                    try { BraroVan.Document.Services.FileSummaryWorker.Stop(); } catch { }
                    try { BraroVan.Document.Services.FileIndexWorker.Stop(); } catch { }
                    try { BraroVan.Document.Services.SyncWorker.Stop(); } catch { }
                    try { BraroVan.Document.Services.Share.LanShareService.Instance.Stop(); } catch { }
                };
            }
            catch (System.Exception ex) {
                MessageBox.Show("Error:" + ex.ToString());
            }
        }

        // Load: registers the node menus, reads the editor registry (built-ins and plugins),
        // creates the editors in the right pane, then fills the tree from the database.
        private void FormDataDoc_Load(object sender, EventArgs e) {
            // The keys "Main", "Folder" and "File" map the three context menus that DocNodeData
            // looks up by node kind.
            try {
                BraroVan.Document.Editor.DocNodeData.MenuList["Main"] = contextMenuStrip1;
                BraroVan.Document.Editor.DocNodeData.MenuList["Folder"] = contextMenuStrip2;
                BraroVan.Document.Editor.DocNodeData.MenuList["File"] = contextMenuStrip3;

                // Pending removals and upgrades must be applied before the registry reads
                // editorConfig.xml, so the merged XML reflects them.
                PluginStartupActions.ApplyPending();   // removals and staged upgrades from the last session
                pluginRegistry = new PluginRegistry();
                pluginRegistry.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "editorConfig.xml"));
                // The merged built-in and plugin XML feeds the editor list. Base directories are
                // applied before LoadAssembly so the assemblies can be located.
                editor.ReadEditFromXmlDoc(pluginRegistry.ComposeMergedXml());
                pluginRegistry.ApplyBaseDirectories(editor);
                editor.LoadAssembly();
                // The editors' controls go into the body panel created in the constructor, beside
                // textBox1.
                editor.AddControl(panEditorBody.Controls);
                editor.AddExtraImagesIcon(imageList1);
                // Every editor is handed the disk and database save callbacks of this form.
                editor.AttachSaveFunction(FormDocExplorer_OnSaveDisk, FormDocExplorer_OnSaveDb);
                // Each editor's "new" item is appended to the folder context menu and routed to
                // NewFromEditorMenu_Click.
                foreach (ToolStripMenuItem mi in editor.GetMenusForAdding().Values) {
                    mi.Click += NewFromEditorMenu_Click;
                    contextMenuStrip2.Items.Add(mi);
                }

                _getInfoUrls = ConfigUrls("GetInfoUrls");
                _upgradeUrls = ConfigUrls("UpgradeUrls");
                m_helpurl = BelmeTra.Common.CommonUtility.GetValueFromConfig("HelpUrl");

                // The tree is filled last, once the editors and icons it relies on are registered.
                LoadInitDocFromDb();
            }
            catch (System.Exception ex) {
                MessageBox.Show("Error:" + ex.ToString());
            }
            // Placed outside the try block, so the splash closes even when loading fails.
            CloseStartupSplash();
        }

        // An editor's "new" item (named "<type icon>__<editor id>"): a folder type whose editor is a
        // form adds the folder through that form; any other type creates a new file.
        private void NewFromEditorMenu_Click(object sender, EventArgs e) {
            var mi = (ToolStripMenuItem)sender;
            // The type is the part of the item name before "__". For example, "pdf__2" gives
            // "pdf", while the editor id is read from the item's Tag.
            string type = mi.Name.Split(new[] { "__" }, StringSplitOptions.None)[0];
            m_document = editor[type];
            // Nothing happens when the type has no editor entry or no tree node is selected.
            if (m_document == null || treeView1.SelectedNode == null) return;
            m_editor = m_document.Editor((string)mi.Tag);
            ClassInfo m_class = m_editor == null ? null : editor.GetClass(m_editor.AssemblyId, m_editor.ClassId);
            // Non-folder types, and folder types whose class lacks an edit form or an editor,
            // create a plain file using the type's filter and first extension. The new node is
            // shown only when creation succeeded.
            if (!m_document.IsFolder || m_class?.EditForm == null || m_class.Editor == null) {
                if (CreateNewFileNode(m_document.GetFileFilter(), m_document.GetFirstExtension(), type)) ShowNewNode();
                return;
            }
            TreeNode parent = treeView1.SelectedNode;
            // The editor is prepared for a new item: no current node, the current project, and the
            // selected node's id as parent (0 when its tag is not DocNodeData).
            m_class.Editor.CurrentNode = null;
            m_class.Editor.ProjectId = BraroVan.Document.Editor.DocNodeData.ProjectId;
            m_class.Editor.ParentId = (parent.Tag as BraroVan.Document.Editor.DocNodeData)?.Id ?? 0;
            m_class.EditForm.ShowDialog(this);
            if (!m_class.Editor.Succeed) return;
            TreeNode made = m_class.Editor.CurrentNode;
            // The second argument is true when the returned node's tag is not file data, including
            // a null node.
            if (CreateNewTreeNodeForNewFile(made, !(made?.Tag is BraroVan.Document.Editor.FileDocNodeData))) ShowNewNode();
        }

        // The node just added and selected is shown as a click shows it.
        private void ShowNewNode() {
            // Mirrors a click: the static CurrentNode follows the selection before display.
            BraroVan.Document.Editor.DocNodeData.CurrentNode = treeView1.SelectedNode;
            DisplayDocumentContent(treeView1.SelectedNode);
        }

        // An appSettings value holding URLs separated by ';'.
        private static List<string> ConfigUrls(string key) {
            // Splits on ';' and drops empty entries without trimming them. For example, "a;;b"
            // gives ["a","b"], while "a; b" keeps " b" with its space.
            return new List<string>(BelmeTra.Common.CommonUtility.GetValueFromConfig(key)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        }

        // Editors' "save to database": the text becomes the file's content row.
        private void FormDocExplorer_OnSaveDb(object m_sender, string m_content) {
            // Uses the sender editor's file info, or else the selected node's file data. Nothing
            // is saved when no file is found or its Id is below 1.
            var m_editor = m_sender as BraroVan.Document.Editor.IEditorInterface;
            var m_item = m_editor?.TreeNodeFileInfo ?? treeView1.SelectedNode?.Tag as BraroVan.Document.Editor.FileDocNodeData;
            if (m_item == null || m_item.Id < 1) return;
            // Existing content rows for the file are deleted before the new row is inserted, so
            // the file ends up with a single content row holding m_content.
            BraroVan.Common.BusinessClass.Instance.TableFileContent.Delete("FileId=" + m_item.Id);
            BusinessDbClass.InsertFileContentInfoToDatabase(m_item.Id, m_content);
            // HasChanged is cleared only when the sender is an editor; the success message shows
            // either way.
            if (m_editor != null) m_editor.HasChanged = false;
            MessageBox.Show(Strings.SaveSuccess_Message, Strings.SaveSuccess_Title);
        }

        private void ShareFirstRunSetup(object sender, EventArgs e) {
            // Unsubscribes first, so the setup runs only on the first Shown event. Each step below
            // is wrapped, so one failure does not stop the others.
            this.Shown -= ShareFirstRunSetup;
            try { EnsureSharedWithMeNode(); } catch { }
            try { RecolorSharedOutNodes(); } catch { }
            // Skip the network prompt once sharing has been configured.
            if (BraroVan.Document.Services.Share.ShareNetworkSetup.AlreadyConfigured) return;
            try { BraroVan.Document.Services.Share.LanShareService.Instance.EnsureReady(this); } catch { }
        }
    }
}
