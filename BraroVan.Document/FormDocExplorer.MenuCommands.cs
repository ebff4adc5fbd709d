/*
 * Handles the document explorer's menu and status-bar commands. These import disk folders such as
 * Favorites into the tree and database, copy and paste file nodes, check membership at start-up,
 * check for app and plugin updates, open help, add news pages and build the online album branch.
 * Several fields carry state between handlers. _copyNode is set by Copy and read by Paste.
 * m_document and m_viewer are refreshed through GetEditorBasedOnFileType before an editor actor is
 * used. m_totalFilesNum and m_totalFolderNum drive the import progress window. At start-up
 * VerifyUser must run before InitialAndSaveUserInfo, because the second only displays the IsLegal,
 * UserVersion and BuyUrl values the first sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Media;
using System.Net;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;
using SystemIcons = System.Drawing.SystemIcons;
using Icon = System.Drawing.Icon;
using Form = System.Windows.Forms.Form;
using ImageList = System.Windows.Forms.ImageList;
using System.Text;
using BelmeTra.Common;
using System.Net.Http;
using System.Data.SqlClient;
using Microsoft.Web.WebView2.Core;
using System.Configuration;
using Velopack;
namespace BraroVan.Document
{
    public partial class FormDocExplorer : System.Windows.Forms.Form, IForm, IHostFileShare
    {
        /// <summary>
        /// Imports the Favorites folder as a child of the selected node in two passes. The first
        /// pass runs CalculateFoldersFiles in the progress window. The second pass is the actual
        /// import.
        /// </summary>
        private void mainImportMyFavorite_Click(object sender, EventArgs e)
        {
            // IsExpired shows its own message when the session is expired, so the handler just
            // returns.
            if (IsExpired()) return;
            string m_folder = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
            if (!FavoritesFolderExists(m_folder)) return;

            m_import.FilesNum = 0;
            m_import.FolderNum = 0;

            // Resets the window's counts and the counters that AddFilesToTreeView increments, so
            // the counting pass starts from zero.
            m_import.SetMessageInfoWindow(true, "");
            m_totalFilesNum = 0;
            m_totalFolderNum = 0;

            m_import.StartFolder = m_folder;

            m_import.SetMessageInfoWindow(false, BraroVan.Document.Properties.Strings.Import_Counting_Favorites_Message);
            // The progress window is shown modeless and owned by this form, so the counting and
            // importing below run while it stays visible.
            m_import.Show(this);
            m_import.CalculateFoldersFiles(m_folder);

            // The counters are cleared again after counting, so the progress shown during import
            // starts from zero.
            m_import.SetMessageInfoWindow(true, "");
            m_totalFilesNum = 0;
            m_totalFolderNum = 0;

            TreeNode curNode = treeView1.SelectedNode;
            // Only .url shortcut files are imported. The new folder's order is one past the
            // current child count.
            AddFilesToTreeView(treeView1.SelectedNode, m_folder, treeView1.SelectedNode.Nodes.Count + 1, ".url");
            // AddFilesToTreeView appends the new folder as the last child of the selected node.
            // Selecting that last child therefore moves the selection onto the imported Favorites
            // folder.
            treeView1.SelectedNode = curNode.Nodes[curNode.Nodes.Count - 1];
            m_import.Hide();
            ExpandNodes();
            textBox1.Text = BraroVan.Document.Properties.Strings.Status_ImportedSuccessfully;
        }

        /// <summary>
        /// Runs the same Favorites import without the progress window or counter resets. The
        /// counters continue from whatever values they already hold.
        /// </summary>
        private void subImportMyFavorite_Click(object sender, EventArgs e)
        {
            if (IsExpired()) return;

            AddFilesToTreeView(treeView1.SelectedNode, Environment.GetFolderPath(Environment.SpecialFolder.Favorites), treeView1.SelectedNode.Nodes.Count + 1, ".url");
        }

        /// <summary>
        /// Imports the disk folder m_path as a "disk" folder node under m_node (order m_order), with
        /// its subfolders and the files whose extension is m_filter (all files when empty), into
        /// the tree and the database.
        /// </summary>
        public void AddFilesToTreeView(TreeNode m_node, string m_path, int m_order, string m_filter)
        {
            // Does nothing for a null node, an empty path or a directory that does not exist.
            // Nothing is created or saved in that case.
            if (m_node == null || string.IsNullOrEmpty(m_path) || !Directory.Exists(m_path)) return;
            // The parent folder id falls back to 0 when the parent's Tag is not a DocNodeData.
            int m_parentid = m_node.Tag is DocNodeData m_parent ? m_parent.Id : 0;
            // Trimming the trailing separator makes GetFileName return the last folder name, so
            // "D:\Docs\Work\" gives "Work". When the name comes out empty, the full path is used
            // as the label instead.
            string m_name = Path.GetFileName(m_path.TrimEnd(Path.DirectorySeparatorChar));
            // The folder is saved as type "disk", and its full path is stored both as its database
            // key text and as its description.
            TreeNode m_folder = GenerateOneTreeNodeAndSaveToDB(string.IsNullOrEmpty(m_name) ? m_path : m_name, m_parentid, m_path, m_order, "disk", m_path);
            m_node.Nodes.Add(m_folder);
            // The pre-increment updates the progress window with the running folder total,
            // including this folder.
            m_import.SetFolderNum = ++m_totalFolderNum;
            // The Id is read after the folder was saved. Every file row inserted below is filed
            // under it.
            int m_folderid = ((DocNodeData)m_folder.Tag).Id;

            // Subfolders are handled before files, so in the tree they come first. Each subfolder
            // gets the current child count as its order, giving 0, 1, 2 and so on. Both lists are
            // sorted ordinally, ignoring case.
            string[] m_subdirs = Directory.GetDirectories(m_path);
            Array.Sort(m_subdirs, StringComparer.OrdinalIgnoreCase);
            foreach (string m_dir in m_subdirs)
            {
                if (Services.IgnoreFilter.ShouldIgnore(m_dir)) continue;
                // Recursion carries the same extension filter down, so nested folders are filtered
                // the same way.
                AddFilesToTreeView(m_folder, m_dir, m_folder.Nodes.Count, m_filter);
            }

            // The search pattern is "*" plus the filter, so ".url" gives "*.url". A null or empty
            // filter gives "*", which matches every file.
            string[] m_files = Directory.GetFiles(m_path, "*" + (m_filter ?? ""));
            Array.Sort(m_files, StringComparer.OrdinalIgnoreCase);
            foreach (string m_file in m_files)
            {
                if (Services.IgnoreFilter.ShouldIgnore(m_file)) continue;
                string m_imagekey = GetFileImagekey(m_file);
                // Each file node takes the current child count as its order, so files are numbered
                // after the subfolders already added.
                TreeNode m_filenode = BusinessDbClass.GengerateOneTreeNode(0, Path.GetFileName(m_file), m_folder.Nodes.Count,
                    m_file, m_file, m_imagekey, Path.GetExtension(m_file), 0);
                // The cast relies on GengerateOneTreeNode having put a FileDocNodeData in the
                // node's Tag.
                FileDocNodeData m_data = (FileDocNodeData)m_filenode.Tag;
                // The size is read from disk before the insert, so the saved row carries it.
                m_data.GetFileSizeFromFile();
                m_folder.Nodes.Add(m_filenode);
                // The database row is written after the node is added, using the folder id
                // captured above and the same image key as the node.
                BusinessDbClass.InsertFileInfoToDatabase(m_data, m_folderid, m_imagekey);
                m_import.SetFileNum = ++m_totalFilesNum;
            }
        }

        /// <summary>
        /// Finds the child TreeNode of <paramref name="parent"/> whose Tag is a
        /// DocNodeData with Id == <paramref name="folderId"/>. Returns null if not
        /// found or if either argument is invalid.
        /// </summary>
        private static TreeNode FindChildByFolderId(TreeNode parent, int folderId)
        {
            // A null parent or a non-positive id returns null without scanning.
            if (parent == null || folderId <= 0) return null;
            foreach (TreeNode child in parent.Nodes)
            {
                // Only direct children are checked, not deeper descendants. The first match wins.
                if (child.Tag is DocNodeData dn && dn.Id == folderId)
                    return child;
            }
            return null;
        }

        /// <summary>
        /// Looks up the installed host plugin whose descriptor claims this
        /// assembly/classId and returns its bootstrap entry. Null when no
        /// plugin claims the class.
        /// </summary>
        private PluginBootstrapDiscovery.Entry TryFindBootstrapForAssembly(string assemblyId, string classId)
        {
            // Returns the first discovered entry whose AssemblyId equals assemblyId, ignoring
            // case, and whose descriptor either has no MatchClassId or one equal to classId. An
            // empty MatchClassId therefore lets a plugin claim every class of that assembly.
            if (string.IsNullOrEmpty(assemblyId)) return null;
            try
            {
                foreach (var entry in PluginBootstrapDiscovery.Discover())
                {
                    if (!string.Equals(entry.AssemblyId, assemblyId,
                            System.StringComparison.OrdinalIgnoreCase))
                        continue;
                    string matchId = entry.Descriptor?.MatchClassId;
                    if (!string.IsNullOrEmpty(matchId) &&
                        !string.Equals(matchId, classId,
                            System.StringComparison.OrdinalIgnoreCase))
                        continue;
                    return entry;
                }
            }
            catch
            {
                // Discovery is best-effort; fall through and return null.
            }
            return null;
        }

        /// <summary>
        /// Does nothing when no plugin registry was loaded.
        /// </summary>
        private void mainManagePlugins_Click(object sender, EventArgs e)
        {
            if (pluginRegistry == null)
                return;

            // The dialog gets the registry and both URL lists, and is disposed once it closes.
            using (var dlg = new FormPluginManager(pluginRegistry, _getInfoUrls, _upgradeUrls))
            {
                dlg.ShowDialog(this);
            }
        }

        private void helpmainmenuOption_Click(object sender, EventArgs e)
        {
            using (FormOption m_option = new FormOption())
                m_option.ShowDialog();
            // If the options dialog left a language change pending, the whole application restarts
            // to apply it.
            if (LocalizationService.RestartPending) Application.Restart();
        }

        private void toolMenuItemCopy_Click(object sender, EventArgs e)
        {
            // Copy only records the node. Nothing is duplicated until Paste runs TreeNodeCopy.
            _copyNode = treeView1.SelectedNode;
        }
        
        private int TreeNodeCopy(TreeNode m_source, TreeNode m_target)
        {
            // An empty target name makes the copy keep the source file's name.
            return TreeNodeCopy(m_source, m_target, "");
        }
        /// <summary>
        /// Duplicates a file node under m_target. For a "disk" file that still exists, the file is
        /// first copied on disk. Then the database row is duplicated and repointed, and a matching
        /// tree node is added. Returns the new FileId, or 0 when no free name was found.
        /// </summary>
        private int TreeNodeCopy(TreeNode m_source, TreeNode m_target, string m_targetName)
        {
            FileDocNodeData node1 = m_source.Tag as FileDocNodeData;
            string m_orPath = DocNodeData.GetFullPath(node1.FilePath);
            string m_newPath = node1.FilePath;
            string m_file_name = Path.GetFileName(m_orPath);
            // Only files saved as "disk" and present on disk are copied. For any other file, the
            // new row keeps the stored FilePath unchanged.
            if (node1.SaveType == "disk" && File.Exists(m_orPath))
            {
                string m_dir = Path.GetDirectoryName(m_orPath);
                m_dir = Path.GetDirectoryName(m_orPath);
                m_file_name = Path.GetFileName(m_orPath);
                if (!string.IsNullOrEmpty(m_targetName))
                {
                    m_file_name = m_targetName;
                }
                // The copy lands in the source file's own directory, whatever folder m_target is.
                m_newPath = Path.Combine(m_dir, m_file_name);
                int i = 0;
                // Each clash adds another "Copy-" prefix, so "a.txt" becomes "Copy-a.txt", then
                // "Copy-Copy-a.txt". If the name with ten prefixes still exists, a warning is
                // shown and 0 is returned with nothing copied or saved.
                while (File.Exists(m_newPath))
                {
                    m_file_name = "Copy-" + m_file_name;
                    m_newPath = Path.Combine(m_dir, m_file_name);
                    i++;
                    if (i > 10)
                    {
                        MessageBox.Show(BraroVan.Document.Properties.Strings.Sync_TooManyFiles_Message, BraroVan.Document.Properties.Strings.Sync_TooManyFiles_Title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return 0;
                    }
                }
                File.Copy(m_orPath, m_newPath);
            }

            // CopyDataRow returns the duplicate row's id. The two updates then move that row to
            // the target folder and give it the new path and name.
            int m_id = BraroVan.Common.BusinessClass.Instance.TableFile.CopyDataRow(node1.Id);
            BraroVan.Common.BusinessClass.Instance.TableFile.Update("UPDATE T_File set FolderId=" +
                ((DocNodeData)m_target.Tag).Id.ToString() + " WHERE FileId=" + m_id.ToString());
            BraroVan.Common.BusinessClass.Instance.TableFile.Update(new Dictionary<string, object> {
                { "FileId", m_id }, { "FilePath", m_newPath }, { "FileName", m_file_name } });
            TreeNode node_file = new TreeNode(m_file_name);

            node_file.ToolTipText = m_source.ToolTipText;
            // The clone keeps the source's other fields, and the lines below overwrite the values
            // that differ for the copy.
            FileDocNodeData m_fileData = node1.Clone();
            m_fileData.Id = m_id;
            m_fileData.FileExt = node1.FileExt;
            m_fileData.FilePath = m_newPath;
            m_fileData.FileName = m_file_name;
            m_fileData.ImageKey = node1.ImageKey;
            m_fileData.FileSize = node1.FileSize;
            node_file.Tag = m_fileData;

            node_file.ImageKey = m_source.ImageKey;
            node_file.SelectedImageKey = m_source.SelectedImageKey;
            // Sharing the source's images and context menu makes the copy look and behave like the
            // original.
            node_file.ContextMenuStrip = m_source.ContextMenuStrip;
            m_target.Nodes.Add(node_file);
            return m_id;
        }


        /// <summary>
        /// Pastes the recorded node under the selected node. After the row is copied, the editor
        /// actor for the file type copies its own content from the old id to the new one.
        /// </summary>
        private void toolStripMenuPaste_Click(object sender, EventArgs e)
        {
            if (IsExpired()) return;

            if (_copyNode == null)
            {
                MessageBox.Show(BraroVan.Document.Properties.Strings.Sync_SelectFile_Message, BraroVan.Document.Properties.Strings.Sync_SelectFile_Title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            FileDocNodeData nodeData = _copyNode.Tag as BraroVan.Document.Editor.FileDocNodeData;
            // GetEditorBasedOnFileType sets m_document, and the viewer is taken from it. File
            // types without an actor are refused before anything is copied.
            GetEditorBasedOnFileType(nodeData);
            if (m_document != null) m_viewer = m_document.Viewer(); else m_viewer = null;
            if (m_viewer == null || m_viewer.TheClass == null || m_viewer.TheClass.Actor == null)
            {
                textBox1.Text = BraroVan.Document.Properties.Strings.Status_NotSupportedTypeShort; textBox1.BringToFront(); return;
            }

            int m_id = TreeNodeCopy(_copyNode, treeView1.SelectedNode);
            // A result of 0 means TreeNodeCopy gave up, so the actor is not asked to copy
            // anything.
            if (m_id > 0)
            {
                m_viewer.TheClass.Actor.Copy(m_id, ((FileDocNodeData)_copyNode.Tag).Id);
            }
        }

        private void lnkBuy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!string.IsNullOrEmpty(BuyUrl))
                BraroVan.Common.Utility.Instance.ExecuteOrOpenDocument(BuyUrl);
        }


        /// <summary>
        /// Shows the version label, colouring it dark blue when licensed and red otherwise. Also
        /// shows or hides the buy link and prefixes the title with a greeting. Returns 1 on
        /// success. On any exception it calls mainExit_Click and returns -3.
        /// </summary>
        public int InitialAndSaveUserInfo()
        {
            try
            {
                m_userinfoid = 0;
                string m_defaultLevel = "S";
                labVersion.Text = UserVersion;
                if (IsLegal)
                {
                    labVersion.ForeColor = Color.DarkBlue;
                }
                else
                {
                    labVersion.ForeColor = Color.Red;
                }
                if (!string.IsNullOrEmpty(BuyUrl))
                {
                    lnkBuy.Visible = true;
                }
                else
                {
                    lnkBuy.Visible = false;
                    // A missing buy URL is stored as an empty string rather than null.
                    BuyUrl = "";
                }
                // The greeting is prefixed to the existing title, so each call adds another
                // greeting.
                this.Text = String.Format(BraroVan.Document.Properties.Strings.Greeting_HelloFormat, SystemInformation.UserName) + this.Text;
                // Lets the form repaint the new label and title before continuing.
                Application.DoEvents();

                if (m_defaultLevel == "no")
                {
                    MessageBox.Show(BraroVan.Document.Properties.Strings.Permission_Denied_Message, BraroVan.Document.Properties.Strings.Permission_Denied_Title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    this.mainExit_Click(this, null);
                }
                // Publishes the user name through the static DocNodeData.UserName for code that
                // reads it there.
                DocNodeData.UserName = m_username;
                return 1;
            }
            catch (Exception e)
            {
                this.mainExit_Click(this, null);
                return -3;
            }
        }

        /// <summary>
        /// VerifyUser sets this to "S" when a full membership reply is parsed, and to "E" when less
        /// than one day remains.
        /// </summary>
        public string MemberLevel { get; set; }

        

        /// <summary>
        /// The membership check at start, for the signed-in account (else the system user), then the
        /// version label and buy link it decides.
        /// </summary>
        private void VerifyMembershipAtStart()
        {
            // A stored user name is used only when the saved settings also hold a valid token.
            // Otherwise the Windows user name is used.
            var s = BelmeTra.Common.Settings.BelmeTraSettings.Load();
            if (s.HasValidToken && !string.IsNullOrEmpty(s.UserName)) m_username = s.UserName;
            m_usernameid = string.IsNullOrEmpty(m_username) ? SystemInformation.UserName : m_username;
            // The id is escaped because VerifyUser puts it directly into a query string.
            VerifyUser(Uri.EscapeDataString(m_usernameid));
            InitialAndSaveUserInfo();
        }

        /// <summary>
        /// Queries the membership service and parses its reply. The service address comes from the
        /// CheckMembershipUrl app setting, with the user id and service id 10 added as query
        /// parameters. ExpiredDays stays 999999 unless a full reply is parsed.
        /// </summary>
        private void VerifyUser(string RegisterUserId)
        {
            string url = ConfigurationManager.AppSettings.Get("CheckMembershipUrl") + "?usernameid=" + RegisterUserId + "&serviceid=10";
            // The whole reply is lowercased, so every parsed field, including the buy URL, is
            // lowercase.
            string m_result = BraroVan.Common.Utility.Instance.GetInfoFromWeb(url).ToLower();
            ExpiredDays = 999999;
            if (!string.IsNullOrEmpty(m_result))
            {
                string myfuncid = "$myfuncid=";
                int beginnum = m_result.IndexOf(myfuncid);
                int endnum = m_result.IndexOf("##", beginnum + myfuncid.Length);
                // The "$myfuncid=" marker must be found after the first character, and a "##" end
                // marker must follow it. Otherwise nothing is parsed.
                if (endnum > beginnum && beginnum > 0)
                {
                    // The text between the markers is split on '$' with empty parts dropped.
                    // Fields 0 and 1 are always read. A full reply also has role, start, end, buy
                    // URL and current date at positions 2 to 6.
                    string[] m_rearr = m_result.Substring(beginnum + myfuncid.Length, endnum - beginnum - myfuncid.Length).Split("$".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    string UserId = m_rearr[0];
                    string LeftDays = m_rearr[1];
                    // A reply with just two fields sets nothing and shows no dialog.
                    if (m_rearr.Length > 2)
                    {
                        string RoleName = m_rearr[2];
                        DateTime StartDate = DateTime.Parse(m_rearr[3]);
                        DateTime EndDate = DateTime.Parse(m_rearr[4]);

                        TimeSpan EndTime = new TimeSpan(EndDate.Ticks);
                        TimeSpan BeginTime = new TimeSpan(StartDate.Ticks);
                        // IntervalTime is the membership length, end minus start, built from raw
                        // tick differences.
                        TimeSpan IntervalTime = new TimeSpan(EndTime.Ticks - BeginTime.Ticks);


                        DateTime CurrentDate = DateTime.Parse(m_rearr[6]);
                        TimeSpan CurrentTime = new TimeSpan(CurrentDate.Ticks);
                        // Days left are measured against the date in the reply (field 6), not the
                        // local clock.
                        TimeSpan LeftTime = new TimeSpan(EndTime.Ticks - CurrentTime.Ticks);

                        // The cast truncates toward zero. For example, 2.9 days left gives 2, and
                        // half a day left gives 0.
                        ExpiredDays = (int)LeftTime.TotalDays;
                        MemberLevel = "S";
                        using (FormAfterLoginInfo m_afterLogin = new FormAfterLoginInfo())
                        {
                            // A membership shorter than 180 days counts as unauthorized, with type
                            // "I" and IsLegal false. A 365-day membership gives type "L", the
                            // authorized label and IsLegal true.
                            if (IntervalTime.TotalDays < 180)
                            {
                                m_afterLogin.UserType = "I";
                                UserVersion = Strings.User_Unauthorized;
                                IsLegal = false;
                            }
                            else
                            {
                                m_afterLogin.UserType = "L";
                                UserVersion = Strings.User_Authorized;
                                IsLegal = true;
                            }
                            if (IntervalTime.TotalDays < 180)
                            {
                                m_afterLogin.UserType = "I";
                            }
                            else
                            {
                                m_afterLogin.UserType = "L";
                            }
                            m_afterLogin.LeftDays = ExpiredDays;
                            m_afterLogin.StartDate = StartDate.ToString("D");
                            m_afterLogin.EndDate = EndDate.ToString("D");
                            // Field 1 is the warning threshold in days. A non-numeric value makes
                            // int.Parse throw out of VerifyUser.
                            m_afterLogin.WarningDays = int.Parse(LeftDays);
                            string m_buyurl = m_rearr[5];
                            // The buy URL arrives encrypted and is decrypted in place through the
                            // ref argument before it is shown.
                            BraroVan.Common.Utility.Decrypt(ref m_buyurl, false);
                            m_afterLogin.BuyUrl = m_buyurl;
                            m_afterLogin.ShowDialog();
                            BuyUrl = m_buyurl;
                        }

                        // Fewer than one whole day left, after truncation, marks the member as
                        // expired with "E".
                        if (ExpiredDays < 1) MemberLevel = "E";
                    }
                }
            }
        }
        public bool IsLegal { get; set; }
        public string UserVersion { get; set; }
        public string UserAlias { get; set; }

        /// <summary>
        /// Asks CommonUtility for a "check" of this login. Returns true only when the reader has a
        /// row with a positive olid, an end date still in the future and no lockout. It then fills
        /// the ref m_olid, m_useremail and UserAlias from that row.
        /// </summary>
        private bool GetLoginInfo(ref string m_olid, string m_machine, string m_address, string m_domain, string m_user)
        {
            SqlDataReader dr = CommonUtility.GetOrSaveLoginInfo(m_domain, m_user, m_machine, m_address, m_userinfoip, "", m_olid, "", "check", System.DateTime.Now);
            if (dr != null)
            {
                if (dr.HasRows && int.Parse(dr["olid"].ToString()) > 0)
                {
                    DateTime endDate = (DateTime)dr["enddate"];
                    if (DateTime.Now.CompareTo(endDate) < 0 && !(bool)dr["isLockedOut"])
                    {
                        m_olid = dr["olid"].ToString();
                        m_useremail = dr["email"].ToString();
                        UserAlias = dr["alias"].ToString();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first address for the machine that is not an IPv6 link-local address, which
        /// may be IPv4 or another IPv6 address. Returns "" when there is none.
        /// </summary>
        private string GetLocalAddress(string m_machine)
        {
            IPAddress[] ipHost = Dns.GetHostAddresses(m_machine);
            foreach (IPAddress m_ip in ipHost)
            {
                if (!m_ip.IsIPv6LinkLocal)
                {
                    return m_ip.ToString();
                }
            }

            return "";
        }
        /// <summary>
        /// Reads the static expiry flag and shows the expiry message when it is set. Any exception
        /// is treated as not expired.
        /// </summary>
        public bool IsExpired()
        {
            try
            {
                if (DocNodeData.IsExpired)
                {
                    DocNodeData.DisplayExpiredMessage();
                    return true;
                }
            }
            catch { }

            return false;
        }

        public int ExpiredDays { get; set; }

        public Dictionary<string, string> LoginResult { get; set; }

        public string BuyUrl { get; set; }

        /// <summary>
        /// InitialAndSaveUserInfo resets m_userinfoid to 0 on each call.
        /// </summary>
        public int UserInfoId
        {
            get { return m_userinfoid; }
        }

        private void mainAbout_Click(object sender, EventArgs e)
        {
            using (FormAboutBox m_aboutBox = new FormAboutBox())
            {
                m_aboutBox.ShowDialog();
            }
        }

        /// <summary>
        /// Store builds and builds that are not installed only get an explanatory message.
        /// Otherwise the app checks for a newer version and stages any plugin upgrades before
        /// asking the user anything. The app is downloaded and restarted only after a Yes. Any
        /// exception resets the cursor and shows its message.
        /// </summary>
        private async void mainCheckUpdates_Click(object sender, EventArgs e)
        {
            // Store builds are updated by the Store, not by this app.
            if (BuildChannel.IsStore)
            {
                MessageBox.Show(this,
                    Strings.Update_ManagedByStore,
                    Strings.Menu_CheckUpdates,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }
            if (!HostUpdateService.IsInstalledBuild())
            {
                MessageBox.Show(this,
                    Strings.Update_NotInstalledBuild,
                    Strings.Menu_CheckUpdates,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                string ver = await HostUpdateService.CheckLatestAsync();
                int pluginsStaged = await StagePluginUpdatesAsync();
                Cursor.Current = Cursors.Default;
                // An empty version string means the app itself is current.
                if (string.IsNullOrEmpty(ver))
                {
                    if (pluginsStaged > 0)
                    {
                        // App itself is current, but plugin updates were staged.
                        if (MessageBox.Show(this,
                                string.Format(Strings.Plugin_Update_Apply_Confirm_Format, pluginsStaged),
                                Strings.Menu_CheckUpdates,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // Restarting applies the staged plugin upgrades, which take effect at
                            // start-up.
                            Application.Restart();
                        }
                        else
                        {
                            ShowPluginUpdateReady(pluginsStaged);
                        }
                        return;
                    }
                    string curVer = HostUpdateService.GetInstalledVersion() ?? "";
                    MessageBox.Show(this,
                        string.Format(Strings.Update_None_Format, curVer),
                        Strings.Menu_CheckUpdates,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    return;
                }
                if (MessageBox.Show(this,
                        string.Format(Strings.Update_Available_Confirm_Format, ver),
                        Strings.Menu_CheckUpdates,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    // Declining the app update still leaves staged plugins pending, so the
                    // status-bar notice is shown.
                    if (pluginsStaged > 0)
                        ShowPluginUpdateReady(pluginsStaged);
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;
                // The download finishes before ApplyAndRestart, which relies on a staged update
                // being present.
                await HostUpdateService.DownloadStagedAsync();
                Cursor.Current = Cursors.Default;
                HostUpdateService.ApplyAndRestart();
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(this, ex.Message, Strings.Menu_CheckUpdates, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>Stages every third-party plugin the feed has a newer version of; the upgrades
        /// apply at the next start. Returns how many were staged.</summary>
        private async Task<int> StagePluginUpdatesAsync()
        {
            if (pluginRegistry == null || _upgradeUrls == null || _upgradeUrls.Count == 0) return 0;
            var feed = await PluginUpdateService.FetchPluginManifestAsync(_upgradeUrls, System.Threading.CancellationToken.None);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int staged = 0;
            foreach (var p in pluginRegistry.All)
            {
                // Only third-party plugins with a base directory are considered. The directory's
                // folder name is the id looked up in the feed.
                if (p.Source != PluginSource.ThirdParty || string.IsNullOrEmpty(p.BaseDirectory)) continue;
                string id = Path.GetFileName(p.BaseDirectory);
                // The seen set skips a second plugin with the same folder name. Ids missing from
                // the feed are skipped too.
                if (!seen.Add(id) || !feed.TryGetValue(id, out var f)) continue;
                // Versions compare numerically, so an installed 1.2.0 against an offered 1.10.0 is
                // staged. An unparseable offered version is skipped. An unparseable installed
                // version counts as older, so it gets staged.
                if (!Version.TryParse(f.Ver, out var offered) || (Version.TryParse(p.Version, out var have) && offered <= have)) continue;
                if (await PluginUpdateService.UpgradeOneAsync(f.Url, pluginRegistry.EditorConfigPath, System.Threading.CancellationToken.None)) staged++;
            }
            return staged;
        }

        /// <summary>
        /// Sets the flag that statusUpdate_Click checks, then reveals the status-bar notice with
        /// the plugin count.
        /// </summary>
        private void ShowPluginUpdateReady(int count)
        {
            _pluginUpdateStaged = true;
            statusUpdate.Text = string.Format(Strings.Plugin_Update_Ready_Format, count);
            statusUpdate.Visible = true;
        }

        private void statusUpdate_Click(object sender, EventArgs e)
        {
            // A staged app update takes precedence. The plugin-only restart is offered only when
            // no app update is staged.
            if (HostUpdateService.HasStagedUpdate)
            {
                if (MessageBox.Show(this, Strings.Update_Restart_Confirm, Strings.Update_Restart_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    HostUpdateService.ApplyAndRestart();
            }
            else if (_pluginUpdateStaged && MessageBox.Show(this, Strings.Plugin_Install_Restart_Confirm, Strings.Update_Restart_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                Application.Restart();
        }

        private void mainHelp_Click(object sender, EventArgs e)
        {
            // Any UI culture starting with "zh" gets the zh fragment. Every other culture gets en.
            string m_uiLang = System.Globalization.CultureInfo.CurrentUICulture.Name
                                .StartsWith("zh", StringComparison.OrdinalIgnoreCase)
                              ? "#lang=zh" : "#lang=en";

            string helpUrl = null;
            if (!string.IsNullOrWhiteSpace(m_helpurl))
                helpUrl = m_helpurl + (m_helpurl.IndexOf('#') < 0 ? m_uiLang : "");

            // Fallback: local smart-assistant/help.html next to the executable.
            if (string.IsNullOrWhiteSpace(helpUrl))
            {
                // Without a configured URL, help falls back to smart-assistant/help.html beside
                // the executable, opened as a file URI with the language fragment. Errors in this
                // lookup are ignored.
                try
                {
                    string baseDir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                    string localHtml = Path.Combine(baseDir, "smart-assistant", "help.html");
                    if (File.Exists(localHtml))
                        helpUrl = new Uri(localHtml).AbsoluteUri + m_uiLang;
                }
                catch { }
            }

            if (string.IsNullOrWhiteSpace(helpUrl)) return;

            try
            {
                // UseShellExecute hands the URL to the default browser. Failures to launch are
                // ignored.
                var psi = new ProcessStartInfo(helpUrl) { UseShellExecute = true };
                Process.Start(psi);
            }
            catch { }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
        }

        private void FormDocExplorer_Resize(object sender, EventArgs e)
        {
            // The date panel's width follows the form width, minus a fixed 710 pixels.
            statusModifyDate.Width = this.Width - 710;
        }

        private void toolStripMenuItemDefaultOpenway_Click(object sender, EventArgs e)
        {
            // Opens the selected file with its default program. Does nothing for non-file nodes or
            // files missing from disk.
            FileDocNodeData docData = (treeView1.SelectedNode.Tag as FileDocNodeData);
            if (docData != null)
            {
                if (File.Exists(DocNodeData.GetFullPath(docData.FilePath)))
                {
                    BraroVan.Common.Utility.Instance.ExecuteOrOpenDocument(DocNodeData.GetFullPath(docData.FilePath), false);
                }
            }
        }

        private void toolStripCopyMenuItem_Click(object sender, EventArgs e)
        {
            FileDocNodeData docData = (treeView1.SelectedNode.Tag as FileDocNodeData);
            if (docData != null)
            {
                if (File.Exists(DocNodeData.GetFullPath(docData.FilePath)))
                {
                    // Placing a file drop list lets the file be pasted into other applications as
                    // a file, not as text.
                    Clipboard.SetFileDropList(new System.Collections.Specialized.StringCollection() { DocNodeData.GetFullPath(docData.FilePath) });
                }
            }
        }

        /// <summary>
        /// Works only when the selected file's editor actor is a WebPageControl. It creates a new
        /// "db" folder beside the selected page, copies the page into it under the folder's name
        /// and links the two through UpdateCurPositionString. The original page is then reselected
        /// with its new title. Any exception is ignored.
        /// </summary>
        private void toolStripAddNewsPage_Click(object sender, EventArgs e)
        {
            FileDocNodeData nodeData = treeView1.SelectedNode.Tag as FileDocNodeData;
            GetEditorBasedOnFileType(nodeData);
            if (m_document != null) m_viewer = m_document.Viewer();
            else m_viewer = null;
            if (m_viewer == null || m_viewer.TheClass == null || m_viewer.TheClass.Actor == null)
            {
                textBox1.Text = BraroVan.Document.Properties.Strings.Status_NotSupportedTypeShort;
                textBox1.BringToFront();
                return;
            }
            WebPageControl wbControl = m_viewer.TheClass.Actor as WebPageControl;
            if (wbControl == null) return;

            FormAddNewsPage m_form = new FormAddNewsPage();
            DocNodeData fData = treeView1.SelectedNode.Tag as DocNodeData;
            // The dialog is seeded with "Folder_" plus the page's file name.
            m_form.FolderName = "Folder_" + fData.FileName;
            m_form.ShowDialog();
            if (m_form.Succeed)
            {
                try
                {
                    Dictionary<string, object> m_nodedata = new Dictionary<string, object>();
                    m_nodedata.Add("FolderName", m_form.FolderName);
                    m_nodedata.Add("FolderDate", System.DateTime.Now);
                    m_nodedata.Add("FolderDesc", fData.Description);
                    m_nodedata.Add("FolderType", "db");
                    DocNodeData fData1 = treeView1.SelectedNode.Parent.Tag as DocNodeData;
                    m_nodedata.Add("ProjectId", DocNodeData.ProjectId);
                    // The new folder's parent is the page's parent folder, so it appears as a
                    // sibling of the page.
                    m_nodedata.Add("ParentFolder", fData1.Id);
                    string path = Path.Combine(Path.GetDirectoryName(DocNodeData.GetFullPath(fData.FilePath)), m_form.FolderName);
                    // ".webtag" is appended unless the path already contains ".webtag" or ".xtag",
                    // checked case-insensitively.
                    if (path.ToLower().IndexOf(".webtag") < 0 &&
                        path.ToLower().IndexOf(".xtag") < 0)
                    {
                        path = path + ".webtag";
                    }

                    m_nodedata.Add("FolderOrder", 1);
                    m_nodedata.Add("FolderPath", path);
                    int m_id = BraroVan.Common.BusinessClass.Instance.TableFolder.Insert(m_nodedata, true);
                    // This replaces whatever the Copy command had recorded. The page node stays in
                    // _copyNode while the new folder is selected.
                    _copyNode = treeView1.SelectedNode;
                    if (m_id > 0)
                    {
                        TreeNode m_node = BusinessDbClass.GengerateOneTreeNode(m_id, m_form.FolderName, 1, "", fData.Description, "db");
                        ((DocNodeData)m_node.Tag).ModifiedDate = DateTime.Now;
                        treeView1.SelectedNode.Parent.Nodes.Add(m_node);
                        treeView1.SelectedNode = m_node;
                        // The copy is named after the folder and lands under the newly selected
                        // folder node.
                        int m_tempid = TreeNodeCopy(_copyNode, treeView1.SelectedNode, m_form.FolderName);
                        if (m_tempid > 0)
                        {
                            m_viewer.TheClass.Actor.Copy(m_tempid, ((FileDocNodeData)_copyNode.Tag).Id);
                            // fData and nodeData are repointed to the original page's parent
                            // folder and the page itself, for UpdateCurPositionString.
                            fData = _copyNode.Parent.Tag as DocNodeData;
                            nodeData = _copyNode.Tag as BraroVan.Document.Editor.FileDocNodeData;
                            treeView1.SelectedNode = _copyNode;
                            wbControl.UpdateCurPositionString(
                                m_form.CurPosTag,
                                m_form.CurPosTemp,
                                fData.FileName,
                                nodeData.FileName,
                                fData.Description,
                                nodeData.Description, m_tempid);
                            // After the reselect above, this retitles the original page, not the
                            // copy.
                            UpdateCurrentPageDescription(m_form.NewTitle);
                            DisplayDocumentContent(treeView1.SelectedNode);
                            wbControl.SetCurrentTagtoContent();
                            
                            wbControl.GetEditor.CleaarUp(m_form.NewTitle);

                        }
                    }
                }
                catch (Exception ee)
                {
                }
            }
        }

        /// <summary>
        /// Writes the new title to FileDesc for the selected file, with single quotes doubled, then
        /// mirrors it into the node's data and tooltip.
        /// </summary>
        private void UpdateCurrentPageDescription(string m_newTitle)
        {
            FileDocNodeData nodeData = (treeView1.SelectedNode.Tag as FileDocNodeData);
            Dictionary<string, object> m_field = new Dictionary<string, object>();
            m_field.Add("FileDesc", m_newTitle);
            m_field.Add("FileId", nodeData.Id);
            string strSql = "UPDATE T_File set FileDesc='" + m_newTitle.Replace("'", "''") + "' WHERE FileID=" + nodeData.Id.ToString();
            BraroVan.Common.BusinessClass.Instance.TableFile.Update(strSql);

            nodeData.Description = m_newTitle;
            treeView1.SelectedNode.ToolTipText = nodeData.Description;
        }

        private void LogoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // On Yes the process exits with code 1. No and Cancel leave the application running.
            if (System.Windows.Forms.MessageBox.Show(Strings.Logout_Confirm_Message, Strings.Confirm_Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                string m_machine = Dns.GetHostName();
                string m_address = GetLocalAddress(m_machine);
                string m_account = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                if (!string.IsNullOrEmpty(m_account))
                {
                    string m_domain = m_account.IndexOf("\\") < 0 ? "" : m_account.Substring(0, m_account.IndexOf("\\"));
                    string m_user = m_account.Substring(m_account.IndexOf("\\") + 1);
                }
                Environment.Exit(1);
            }

        }

        private void BelmeTraToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only one online album branch is allowed. The whole tree is searched for an existing
            // "ol" node first.
            if (treeView1.Nodes.Count == 0) return;
            string m_foldeName = Strings.Album_OnlineSync_Title;
            string m_desc = Strings.Album_OnlineSync_Description;
            TreeNode m_root = treeView1.Nodes[0];
            if (FindFirstNodeBySaveType(treeView1.Nodes, "ol") != null)
            {
                MessageBox.Show(Strings.AddNewsPage_LimitWarning_Message, Strings.AddNewsPage_LimitWarning_Title);
                return;
            }
            try
            {
                // The branch is a top-level "ol" folder with parent id 0, the user name as its key
                // text and order 0.
                TreeNode m_node = GenerateOneTreeNodeAndSaveToDB(m_foldeName, 0, m_username, 0, "ol", m_desc);
                string m_path = "";
                // Photos go under "belmetra" next to the executable when no document root is set,
                // otherwise under the document root. Each user gets a subfolder.
                if (string.IsNullOrEmpty(DocNodeData.DocRootFolder))
                {
                    m_path = Path.Combine(System.Windows.Forms.Application.StartupPath, "belmetra");
                }
                else m_path = DocNodeData.GetFullPath("belmetra");
                CreateSubDirForPhotos(m_path);
                m_path = Path.Combine(m_path, m_username);
                CreateSubDirForPhotos(m_path);
                PopulateDataFromDb(m_node, m_path);

                // The branch is attached under the first root node after its categories are
                // populated.
                m_root.Nodes.Add(m_node);
                treeView1.SelectedNode = m_node;
                DisplayDocumentContent(m_node);
            }
            catch (Exception xe)
            {
            }
        }

        /// <summary>
        /// Searches depth-first in tree order and returns the first node whose SaveType matches.
        /// Returns null when none match.
        /// </summary>
        private static TreeNode FindFirstNodeBySaveType(TreeNodeCollection nodes, string saveType)
        {
            foreach (TreeNode n in nodes)
            {
                var dn = n.Tag as DocNodeData;
                if (dn != null && dn.SaveType == saveType) return n;
                TreeNode child = FindFirstNodeBySaveType(n.Nodes, saveType);
                if (child != null) return child;
            }
            return null;
        }


        // SUB PROCEDURE to poplulate the child nodes with full information that matches the selected node
        public void PopulateDataFromDb(TreeNode _node, string m_rpath)
        {
            DownloadPhoto _download = new DownloadPhoto();
            try
            {

                if (_node.Nodes.Count == 0)
                {
                    // The user name has its quotes doubled, and a null name is queried as an empty
                    // string.
                    DataTable m_olalbumcategory = CommonUtility.GetDataTableByAdapter("select a.OLTypeId,c.Name,c.English,c.Description,c.EnglishDes,c.parent      from OLAlbumCategory  a inner join aspnet_Users d on d.UserId=a.UserId inner join BBCategory c on a.CategoryId=c.CategoryId   where d.UserName='" + (m_username ?? "").Replace("'", "''") + "'");
                    if (m_olalbumcategory != null && m_olalbumcategory.Rows.Count > 0)
                    {
                        // set the current node as parent node
                        int m_parid = (_node.Tag as DocNodeData).Id;
                        string m_desc = BraroVan.Document.Properties.Strings.Album_Category;
                        string m_name = "";
                        int m_id;
                        string m_Rootpath;
                        // A "Chinese" language setting picks the Name and Description columns. Any
                        // other value picks the English columns.
                        string m_lan = CommonUtility.GetValueFromConfig("Language");
                        _download.InitMessage(m_username);
                        foreach (DataRow dr in m_olalbumcategory.Rows)
                        {
                            TreeNode m_node = null;
                            m_id = TreeNodesSortedClass.GetInt(dr, "OLTypeId");
                            if (m_lan == "Chinese")
                            {
                                m_name = TreeNodesSortedClass.GetString(dr, "Name");
                                m_desc = TreeNodesSortedClass.GetString(dr, "Description");
                            }
                            else
                            {
                                m_name = TreeNodesSortedClass.GetString(dr, "English");
                                m_desc = TreeNodesSortedClass.GetString(dr, "EnglishDes");
                            }
                            // The category's OLTypeId serves as the folder's key text, its order
                            // and its directory name.
                            m_node = GenerateOneTreeNodeAndSaveToDB(m_name, m_parid, m_id.ToString(), m_id, "Category", m_desc);
                            m_Rootpath = Path.Combine(m_rpath, m_id.ToString());

                            CreateSubDirForPhotos(m_Rootpath);
                            // Album nodes are built before the category node joins the tree.
                            CreateAlbumTreeNodes(m_node, m_Rootpath, _download);
                            _node.Nodes.Add(m_node);
                        }
                    }

                }
                return;//if the node already has child nodes, the program doesn't bother populating it

            }
            catch
            {
                return;
            }
            finally
            {
                _download.Close();
            }
        }

        private void CreateSubDirForPhotos(string _path)
        {
            // CreateDirectory also creates any missing parent folders.
            if (Directory.Exists(_path) == false)
            {
                Directory.CreateDirectory(_path);
            }
        }

        /// <summary>
        /// Builds the folder node and then saves it, passing the same parent id to both calls.
        /// </summary>
        private TreeNode GenerateOneTreeNodeAndSaveToDB(string m_name, int parId, string m_dbid, int orderId, string m_type, string m_desc)
        {
            TreeNode currentNode = BusinessDbClass.GengerateOneTreeNode(parId, m_name, orderId, m_dbid, m_desc, m_type);
            BusinessDbClass.InsertFolderToDatabase(currentNode.Tag as DocNodeData, parId);
            return currentNode;
        }
    }
}
