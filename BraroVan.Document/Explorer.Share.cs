/*
 * Links the explorer's file tree and the T_File and T_IncomingShare tables to chat-side sharing
 * through the IHostFileShare members. For outgoing shares, a file gets a random token (an existing
 * one is reused), a permission of "read" or "readwrite", and a SharedFileRef built from its row,
 * its name with an extension and its size on disk. Incoming shares are stored in T_IncomingShare
 * and appear as reference nodes in the tree. Opening one finds the node by token (and sender
 * device where given), calls EnsureSharedWithMeNode and searches once more if it is missing, then
 * fetches the sender's copy to a temp file and displays it. Menu handlers set or clear the share
 * group of a file or folder and recolour nodes, and AfterSelect fills the status bar and window
 * title. Most paths swallow exceptions and report failure as null or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Services;
using BraroVan.Document.Services.Share;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    // 文件分享相关部分（部分类）：设置/取消分享、对外暴露 IHostFileShare（聊天发送/打开共享文件），
    // 以及树节点选中时的状态栏与标题。
    public partial class FormDocExplorer : Form, IForm, IHostFileShare
    {
        /// <summary>桌面端直接点开分享引用节点：拉取共享源到本地副本 → 显示内容。
        /// 拉取失败时提示原因，保留节点，之后点击即可重试。</summary>
        private void OpenSharedReference(ReferenceFileNodeData rf)
        {
            // Without a registered peer share service the method returns silently and leaves the
            // node as it was.
            IPeerShareService live = HostServices.Get<IPeerShareService>();
            if (live == null) return;
            string tmp;
            try
            {
                // The wait cursor covers only the fetch, and finally restores it even when the
                // fetch throws. That exception is not caught here, so it reaches the caller.
                UseWaitCursor = true;
                tmp = live.FetchSharedFileToTemp(rf.SenderDevice, rf.ShareToken, rf.FileName);
            }
            finally
            {
                UseWaitCursor = false;
            }
            // An empty result means the fetch failed. rf.FilePath is left untouched, so clicking
            // the node again retries the whole fetch.
            if (string.IsNullOrEmpty(tmp))
            {
                string reason = null;
                // Diagnosis is best effort. If it throws or returns nothing, the generic
                // owner-offline text is shown instead.
                try { reason = live.DiagnoseFetch(rf.SenderDevice, rf.ShareToken); } catch { }
                MessageBox.Show(this, string.IsNullOrEmpty(reason) ? Strings.SharedFiles_OwnerOffline : reason,
                    Strings.Share_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // 复制产生的只读属性剥掉，避免打开后仍只读。
            try { File.SetAttributes(tmp, FileAttributes.Normal); } catch { }
            // The node is pointed at the temp copy and its icon key is refreshed before display.
            // DisplayDocumentContent reads treeView1.SelectedNode, so rf is expected to be that
            // node's tag; both token-based callers select the node first.
            rf.FilePath = tmp;
            rf.ImageKey = GetFileImagekey(tmp);  // 查后缀 → 正确小图标
            // 立即显示内容，用户马上看到。
            try { DisplayDocumentContent(treeView1.SelectedNode); } catch (Exception) { }
            // Only "readwrite" (in any letter case) counts as editable. Null, "read" or any other
            // value shows the review-only hint. This step changes only the status text.
            bool editable = string.Equals(rf.Permission, "readwrite", StringComparison.OrdinalIgnoreCase);
            try
            {
                statusModifyDate.Text = editable ? Strings.Share_EditableHint : Strings.Share_ReviewOnlyTitle;
            }
            catch { }
        }

        /// <summary>桌面端多选列表：可全选，附"允许编辑"勾选。取消返回 null。</summary>
        private static List<int> PickManyFromList(IWin32Window owner, string title, List<string> items, out bool allowEdit)
        {
            // An out parameter must be assigned on every path, including cancel, so it starts as
            // false.
            allowEdit = false;
            using Form dlg = new Form
            {
                Text = title,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(420, 340),
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false
            };
            CheckBox chkAll = new CheckBox { Text = Strings.Share_EveryoneOnline, AutoSize = true, Location = new Point(12, 10) };
            CheckedListBox list = new CheckedListBox { Location = new Point(12, 36), Size = new Size(396, 218), CheckOnClick = true };
            foreach (string item in items)
            {
                list.Items.Add(item);
            }
            // Toggling the "everyone" box sets every row to its state. Unchecking a single row
            // afterwards does not clear chkAll.
            chkAll.CheckedChanged += (s, e) =>
            {
                for (int n = 0; n < list.Items.Count; n++)
                {
                    list.SetItemChecked(n, chkAll.Checked);
                }
            };
            CheckBox chkAllowEdit = new CheckBox { Text = Strings.Share_AllowEditingCheck, AutoSize = true, Location = new Point(12, 264) };
            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(252, 298), Size = new Size(75, 26) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 298), Size = new Size(75, 26) };
            dlg.Controls.Add(chkAll);
            dlg.Controls.Add(list);
            dlg.Controls.Add(chkAllowEdit);
            dlg.Controls.Add(btnOk);
            dlg.Controls.Add(btnCancel);
            dlg.AcceptButton = btnOk;
            dlg.CancelButton = btnCancel;
            // Cancel, Esc or closing the window returns null, and allowEdit stays false.
            if (dlg.ShowDialog(owner) != DialogResult.OK) return null;
            allowEdit = chkAllowEdit.Checked;
            List<int> picked = new();
            // CheckedIndices are positions in the order of items, so callers map them back through
            // the same list. Pressing OK with nothing checked returns an empty list, not null.
            foreach (int index in list.CheckedIndices)
            {
                picked.Add(index);
            }
            return picked;
        }

        // ===================== IHostFileShare：聊天/贴边面板 ↔ 文件系统 =====================

        /// <summary>聊天里挑一个已分享的文件发送：列出有 ShareToken 的文件，选中后返回共享引用。</summary>
        SharedFileRef IHostFileShare.PickAndShareForChat(IWin32Window owner, string permission)
        {
            // Holds one tuple per shared file. Its order is the order shown in the picker, so the
            // picked index maps straight back into this list.
            List<(int fileId, int folderId, string fileName, string filePath, string sharePermission)> files = new();
            try
            {
                // Lists only files that have a non-empty token and are not deleted (DeletedAt is
                // NULL or empty), sorted by name without regard to case.
                DataTable dt = Db.GetDataTable("SELECT FileId, FolderId, FileName, FilePath, SharePermission FROM T_File WHERE ShareToken IS NOT NULL AND ShareToken <> ''   AND (DeletedAt IS NULL OR DeletedAt = '') ORDER BY FileName COLLATE NOCASE");
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // A NULL FolderId becomes 0. Convert.ToString turns NULL text columns into
                        // empty strings.
                        files.Add((Convert.ToInt32(row["FileId"]),
                            row["FolderId"] == DBNull.Value ? 0 : Convert.ToInt32(row["FolderId"]),
                            Convert.ToString(row["FileName"]),
                            Convert.ToString(row["FilePath"]),
                            Convert.ToString(row["SharePermission"])));
                    }
                }
            }
            catch { }
            // A failed query is treated the same as having no shared files: the user sees the "no
            // shared files" notice and gets null.
            if (files.Count == 0)
            {
                MessageBox.Show(owner, Strings.Share_NoSharedFiles, Strings.Share_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            // Returns -1 on cancel or an empty list. Otherwise the index is into files.
            int index = PickFromList(owner, Strings.Share_PickFileTitle, files.ConvertAll(x => x.fileName));
            if (index < 0) return null;
            var picked = files[index];
            // Every listed file already has a token, so this normally returns the stored one. The
            // permission in the result comes from the row and defaults to "read" when empty.
            string key = EnsureShareToken(picked.fileId);
            long size = 0L;
            try
            {
                // The stored FilePath is checked as it is. A missing or unreadable file gives Size
                // 0 rather than failing the pick.
                string path = picked.filePath;
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    size = new FileInfo(path).Length;
                }
            }
            catch { }
            // SharedBy and SharedByDevice identify this side as the sender. The device together
            // with Key is what the receiving side later uses to find the reference node.
            return new SharedFileRef
            {
                Key = key,
                FileName = WithExt(picked.fileName, picked.filePath),
                Size = size,
                Permission = string.IsNullOrEmpty(picked.sharePermission) ? "read" : picked.sharePermission,
                SharedBy = DocNodeData.UserName,
                SharedByDevice = ShareIdentity.Device
            };
        }

        /// <summary>把指定文件设为分享（读写/只读），标记树节点，返回共享引用。</summary>
        SharedFileRef IHostFileShare.ShareFileForChat(int fileId, string permission)
        {
            // Ids of zero or less are rejected before any database work.
            if (fileId <= 0) return null;
            try
            {
                // The token is ensured before the permission is written. If no token can be
                // produced, null is returned and SharePermission is left unchanged.
                string key = EnsureShareToken(fileId);
                if (string.IsNullOrEmpty(key)) return null;
                // Any value other than "readwrite" (in any case) becomes "read", so only these two
                // fixed strings ever reach the UPDATE text.
                string perm = string.Equals(permission, "readwrite", StringComparison.OrdinalIgnoreCase) ? "readwrite" : "read";
                Db.Update("UPDATE T_File SET SharePermission = '" + perm + "' WHERE FileId = " + fileId.ToString());
                string fileName = "";
                string filePath = "";
                // If no row is found, name and path stay empty; WithExt("", "") then yields "".
                DataTable dt = Db.GetDataTable("SELECT FileName, FilePath FROM T_File WHERE FileId = " + fileId.ToString() + " LIMIT 1");
                if (dt != null && dt.Rows.Count > 0)
                {
                    fileName = Convert.ToString(dt.Rows[0]["FileName"]);
                    filePath = Convert.ToString(dt.Rows[0]["FilePath"]);
                }
                long size = 0L;
                try
                {
                    // Unlike the chat picker, the stored path is first resolved with
                    // DocNodeData.GetFullPath before its size is read.
                    string fullPath = DocNodeData.GetFullPath(filePath);
                    if (!string.IsNullOrEmpty(fullPath) && File.Exists(fullPath))
                    {
                        size = new FileInfo(fullPath).Length;
                    }
                }
                catch { }
                try
                {
                    // Marking the node is cosmetic. A file not loaded in the tree is skipped, and
                    // a failure here does not undo the share.
                    TreeNode node = FindFileNode(treeView1?.Nodes, fileId);
                    if (node != null) MarkNodeShared(node);
                }
                catch { }
                return new SharedFileRef
                {
                    Key = key,
                    FileName = WithExt(fileName, filePath),
                    Size = size,
                    Permission = perm,
                    SharedBy = DocNodeData.UserName,
                    SharedByDevice = ShareIdentity.Device
                };
            }
            catch (Exception)
            {
                // The token and permission already written stay in the database even though the
                // caller receives null.
                return null;
            }
        }

        /// <summary>已有 token 就复用，没有就生成一个新的。</summary>
        private static string EnsureShareToken(int fileId)
        {
            if (fileId <= 0) return null;
            try
            {
                string token = ReadShareToken(fileId);
                if (!string.IsNullOrEmpty(token)) return token;
                // The WHERE guard writes only while the token is still unset, so a token stored
                // between the read and this update is kept. The re-read returns whichever token is
                // stored. SQLite's hex(randomblob(16)) gives 32 lowercase hex characters.
                Db.Update("UPDATE T_File SET ShareToken = lower(hex(randomblob(16))) WHERE FileId = " + fileId.ToString() + " AND (ShareToken IS NULL OR ShareToken = '')");
                return ReadShareToken(fileId);
            }
            catch
            {
                // Any database error yields null, which callers treat as "cannot share".
                return null;
            }
        }

        /// <summary>
        /// Returns null when the file row does not exist. A NULL column comes back as "" through
        /// Convert.ToString, so callers test IsNullOrEmpty for "no token". Database exceptions are
        /// not caught here.
        /// </summary>
        private static string ReadShareToken(int fileId)
        {
            DataTable dt = Db.GetDataTable("SELECT ShareToken FROM T_File WHERE FileId = " + fileId.ToString() + " LIMIT 1");
            if (dt == null || dt.Rows.Count <= 0) return null;
            return Convert.ToString(dt.Rows[0]["ShareToken"]);
        }

        /// <summary>文件名没带扩展名时，按路径补上。</summary>
        private static string WithExt(string name, string path)
        {
            string ext;
            try
            {
                // Path.GetExtension includes the dot. With name "report" and path
                // "C:\a\report.docx", ext is ".docx" and the result is "report.docx".
                ext = Path.GetExtension(path ?? "");
            }
            catch
            {
                ext = "";
            }
            if (string.IsNullOrEmpty(ext)) return name ?? "";
            // A name that already ends with the extension is kept as it is, e.g. "Report.DOCX"
            // with ".docx". A null name with ext ".txt" falls through and becomes ".txt".
            if (name != null && name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) return name;
            return name + ext;
        }

        /// <summary>桌面端单选列表：双击或确定返回所选序号，取消返回 -1。</summary>
        private static int PickFromList(IWin32Window owner, string title, List<string> items)
        {
            using Form dlg = new Form
            {
                Text = title,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(420, 300),
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false
            };
            ListBox list = new ListBox { Location = new Point(12, 12), Size = new Size(396, 240) };
            foreach (string item in items)
            {
                list.Items.Add(item);
            }
            // The first row is preselected so OK works at once. With an empty list SelectedIndex
            // is -1, so even OK returns -1.
            if (list.Items.Count > 0) list.SelectedIndex = 0;
            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(252, 262), Size = new Size(75, 26) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 262), Size = new Size(75, 26) };
            // A double-click accepts only when a row is selected. Setting DialogResult and closing
            // ends ShowDialog the same way the OK button does.
            list.DoubleClick += (s, e) =>
            {
                if (list.SelectedIndex >= 0)
                {
                    dlg.DialogResult = DialogResult.OK;
                    dlg.Close();
                }
            };
            dlg.Controls.Add(list);
            dlg.Controls.Add(btnOk);
            dlg.Controls.Add(btnCancel);
            dlg.AcceptButton = btnOk;
            dlg.CancelButton = btnCancel;
            // The index counts rows in the order of items. Cancel or closing the window gives -1.
            return dlg.ShowDialog(owner) == DialogResult.OK ? list.SelectedIndex : -1;
        }

        string IHostFileShare.ResolveLocalPath(SharedFileRef reference)
        {
            if (reference == null || string.IsNullOrEmpty(reference.Key)) return null;
            try
            {
                // The reference key is the file's share token.
                DataTable dt = Db.GetDataTable("SELECT FilePath FROM T_File WHERE ShareToken = @key LIMIT 1",
                    new (string, object)[] { ("key", reference.Key) });
                // The token is matched without the DeletedAt filter. The stored path is returned
                // only if it exists as stored; it is not passed through GetFullPath.
                if (dt != null && dt.Rows.Count > 0)
                {
                    string path = Convert.ToString(dt.Rows[0]["FilePath"]);
                    if (!string.IsNullOrEmpty(path) && File.Exists(path)) return path;
                }
            }
            catch { }
            return null;
        }

        /// <summary>按共享引用打开本地已同步的文件；本地还没有时触发一次同步。</summary>
        bool IHostFileShare.OpenSharedFile(SharedFileRef reference, IWin32Window owner)
        {
            if (reference == null || string.IsNullOrEmpty(reference.Key)) return false;
            try
            {
                DataTable dt = Db.GetDataTable("SELECT FileId FROM T_File WHERE ShareToken = @key LIMIT 1",
                    new (string, object)[] { ("key", reference.Key) });
                if (dt != null && dt.Rows.Count > 0)
                {
                    int fileId = Convert.ToInt32(dt.Rows[0]["FileId"]);
                    if (fileId > 0)
                    {
                        // A token matching a local file opens that file by id and reports success.
                        OpenFileFromSearch(fileId);
                        return true;
                    }
                }
            }
            catch { }
            // When no local file matched or the lookup failed, a sync pass is kicked so the file
            // may arrive later. The call still returns false, and the caller may retry.
            try { SyncWorker.Start().Kick(); } catch { }
            return false;
        }

        string IHostFileShare.ResolveLocalPathForToken(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            try
            {
                DataTable dt = Db.GetDataTable("SELECT FilePath FROM T_File WHERE ShareToken = @tok AND (DeletedAt IS NULL OR DeletedAt = '') LIMIT 1",
                    new (string, object)[] { ("tok", token) });
                if (dt != null && dt.Rows.Count > 0)
                {
                    string path = Convert.ToString(dt.Rows[0]["FilePath"]);
                    // The resolved full path is tried first, then the raw stored path. null means
                    // neither exists or the file is deleted.
                    string fullPath = DocNodeData.GetFullPath(path);
                    if (!string.IsNullOrEmpty(fullPath) && File.Exists(fullPath)) return fullPath;
                    if (!string.IsNullOrEmpty(path) && File.Exists(path)) return path;
                }
            }
            catch { }
            return null;
        }

        /// <summary>按 (发送端设备 + token) 找到共享引用节点并打开。</summary>
        bool IHostFileShare.OpenSharedByToken(string senderDevice, string token)
        {
            if (string.IsNullOrEmpty(senderDevice) || string.IsNullOrEmpty(token)) return false;
            try
            {
                // If the node is not found, EnsureSharedWithMeNode is called and the search runs
                // once more; a second miss returns false.
                TreeNode oNode = FindReferenceNode(senderDevice, token);
                if (oNode == null)
                {
                    EnsureSharedWithMeNode();
                    oNode = FindReferenceNode(senderDevice, token);
                }
                if (oNode?.Tag is ReferenceFileNodeData rf)
                {
                    // The node is selected before OpenSharedReference because that method displays
                    // treeView1.SelectedNode. true means the node was found and opened, even if
                    // the fetch then failed and showed a message.
                    treeView1.SelectedNode = oNode;
                    DocNodeData.CurrentNode = oNode;
                    OpenSharedReference(rf);
                    try { oNode.EnsureVisible(); } catch { }
                    // Brings the explorer to the front after opening from the chat side.
                    Activate();
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>聊天气泡里的打开信号只带 token：按 token 找共享引用节点并打开。</summary>
        bool IHostFileShare.OpenSharedByTokenOnly(string token)
        {
            if (string.IsNullOrEmpty(token)) return false;
            try
            {
                // Matches on token alone. If several senders share the same token, the first node
                // in depth-first order wins.
                TreeNode oNode = FindReferenceNodeByToken(token);
                if (oNode == null)
                {
                    EnsureSharedWithMeNode();
                    oNode = FindReferenceNodeByToken(token);
                }
                if (oNode?.Tag is ReferenceFileNodeData rf)
                {
                    treeView1.SelectedNode = oNode;
                    DocNodeData.CurrentNode = oNode;
                    OpenSharedReference(rf);
                    try { oNode.EnsureVisible(); } catch { }
                    Activate();
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        private TreeNode FindReferenceNodeByToken(string token)
        {
            return FindReferenceNodeByTokenIn(treeView1?.Nodes, token);
        }

        /// <summary>
        /// Depth-first, parent before children, with an ordinal, case-sensitive comparison. Nodes
        /// of any tag type are descended into.
        /// </summary>
        private static TreeNode FindReferenceNodeByTokenIn(TreeNodeCollection nodes, string token)
        {
            if (nodes == null) return null;
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is ReferenceFileNodeData rf && string.Equals(rf.ShareToken, token, StringComparison.Ordinal))
                {
                    return node;
                }
                TreeNode found = FindReferenceNodeByTokenIn(node.Nodes, token);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>按 token 打开自己分享出去的文件。</summary>
        bool IHostFileShare.OpenOwnFileByToken(string token)
        {
            if (string.IsNullOrEmpty(token)) return false;
            try
            {
                // Deleted files are excluded, so a token of a deleted file returns false.
                DataTable dt = Db.GetDataTable("SELECT FileId FROM T_File WHERE ShareToken = @tok AND (DeletedAt IS NULL OR DeletedAt = '') LIMIT 1",
                    new (string, object)[] { ("tok", token) });
                if (dt == null || dt.Rows.Count == 0) return false;
                int fileId = Convert.ToInt32(dt.Rows[0]["FileId"]);
                // The file must already be a node in the tree; otherwise false is returned and
                // nothing is loaded.
                TreeNode oNode = FindFileNode(treeView1?.Nodes, fileId);
                if (oNode == null) return false;
                treeView1.SelectedNode = oNode;
                DocNodeData.CurrentNode = oNode;
                DisplayDocumentContent(oNode);
                try { oNode.EnsureVisible(); } catch { }
                Activate();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private TreeNode FindReferenceNode(string senderDevice, string token)
        {
            return FindReferenceNodeIn(treeView1?.Nodes, senderDevice, token);
        }

        /// <summary>
        /// Both the sender device and the token must match exactly (ordinal). Search order is the
        /// same depth-first walk as the token-only variant.
        /// </summary>
        private static TreeNode FindReferenceNodeIn(TreeNodeCollection nodes, string senderDevice, string token)
        {
            if (nodes == null) return null;
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is ReferenceFileNodeData rf
                    && string.Equals(rf.SenderDevice, senderDevice, StringComparison.Ordinal)
                    && string.Equals(rf.ShareToken, token, StringComparison.Ordinal))
                {
                    return node;
                }
                TreeNode found = FindReferenceNodeIn(node.Nodes, senderDevice, token);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>记下别人分享给我的文件，并刷新"与我共享"节点。</summary>
        void IHostFileShare.RecordIncomingShare(string senderDevice, string senderName, string token, string fileName, long size, string permission)
        {
            if (string.IsNullOrEmpty(senderDevice) || string.IsNullOrEmpty(token)) return;
            try
            {
                // The subselect copies the SenderEndpoint already stored for this sender and
                // token, so re-recording a share keeps it. With no earlier row it is NULL.
                Db.ExecuteNonQuery("INSERT OR REPLACE INTO T_IncomingShare (SenderDevice, SenderName, Token, FileName, Size, Permission, SharedAt, SenderEndpoint) VALUES (@dev, @name, @tok, @file, @size, @perm, @at, (SELECT SenderEndpoint FROM T_IncomingShare WHERE SenderDevice = @dev AND Token = @tok))",
                    new (string, object)[]
                    {
                        ("dev", senderDevice),
                        ("name", senderName),
                        ("tok", token),
                        ("file", fileName),
                        ("size", size > 0L ? size : 0L),
                        ("perm", permission),
                        ("at", DateTime.UtcNow.ToString("o"))
                    });
                try
                {
                    // BeginInvoke queues the refresh on the UI thread and needs a window handle.
                    // Before the handle exists, only the row is saved and the tree is not
                    // refreshed.
                    if (IsHandleCreated)
                    {
                        BeginInvoke(new Action(EnsureSharedWithMeNode));
                    }
                }
                catch { }
            }
            catch (Exception) { }
        }

        bool IHostFileShare.OpenLocalFileReadOnly(string localPath, string displayName)
        {
            try
            {
                if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath)) return false;
                // Hands the path to the shell's associated application. true means the launch was
                // accepted, not that the file opened.
                Process.Start(new ProcessStartInfo(localPath) { UseShellExecute = true });
                return true;
            }
            catch (Exception) { return false; }
        }

        // ===================== 文件 / 文件夹菜单命令 =====================

        private void UnshareFile_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode?.Tag is not FileDocNodeData fileTag || fileTag.Id <= 0) return;
            // The token is read before the share group changes so the revoke broadcast afterwards
            // can carry it.
            string token = ReadShareToken(fileTag.Id);
            BusinessDbClass.SetFileShareGroup(fileTag.Id, null, "readwrite");
            try
            {
                // Resets the shared look of the node. A failure here is ignored because the
                // database change is already done.
                treeView1.SelectedNode.ForeColor = Color.Empty;
                treeView1.SelectedNode.StateImageIndex = 0;
            }
            catch { }
            if (!string.IsNullOrEmpty(token))
            {
                // Peers are notified only when the file had a token.
                try { LanShareService.Instance.BroadcastRevoke(token); } catch { }
            }
        }

        private void ShareSelectedFolder(string permission)
        {
            if (treeView1.SelectedNode?.Tag is not DocNodeData folderTag || folderTag.Id <= 0) return;
            // Applies group "default" with the given permission to the folder's files. The
            // returned count is shown to the user.
            int count = BusinessDbClass.SetFolderFilesShareGroup(folderTag.Id, "default", permission);
            RecolorSharedNodes(treeView1.SelectedNode);
            MessageBox.Show(this, string.Format(Strings.Share_FolderShared_Format, count), Strings.Share_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void UnshareFolder_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode?.Tag is not DocNodeData folderTag || folderTag.Id <= 0) return;
            // A null group clears sharing, and the permission is reset to "readwrite".
            int count = BusinessDbClass.SetFolderFilesShareGroup(folderTag.Id, null, "readwrite");
            RecolorSharedNodes(treeView1.SelectedNode);
            MessageBox.Show(this, string.Format(Strings.Share_FolderUnshared_Format, count), Strings.Share_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>按分享状态重新给文件夹下的文件节点着色（递归子文件夹）。</summary>
        private void RecolorSharedNodes(TreeNode folderNode)
        {
            if (folderNode == null) return;
            foreach (TreeNode node in folderNode.Nodes)
            {
                // File nodes are checked first and coloured from IsFileShared. Other DocNodeData
                // nodes are treated as folders and recursed, and nodes with other tags are left
                // alone.
                if (node.Tag is FileDocNodeData fileTag && fileTag.Id > 0)
                {
                    node.ForeColor = IsFileShared(fileTag.Id) ? SharedNodeColor : Color.Empty;
                }
                else if (node.Tag is DocNodeData)
                {
                    RecolorSharedNodes(node);
                }
            }
        }

        // ===================== 节点选中：状态栏 / 标题 =====================

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Every step is inside one try, so a failure part-way leaves the status bar and
                // title only partly updated.
                statusFullPath.Text = e.Node.FullPath;
                if (e.Node.Tag is FileDocNodeData descTag)
                {
                    UpdateFileDescHeader(descTag);
                }
                else
                {
                    txtFileDesc.Text = "";
                }
                // Root nodes can have an empty FullPath, so the node text is used for the title
                // instead.
                if (e.Node.FullPath == "")
                {
                    Text = e.Node.Text + _afterTitle;
                }
                else
                {
                    Text = e.Node.FullPath + _afterTitle;
                }
                // Top-level nodes show fixed assistant and welcome texts and skip the type lookup.
                if (e.Node.Parent == null)
                {
                    statusFileSize.Text = Strings.Status_SmartAssistant;
                    statusFileType.Text = Strings.Status_Welcome;
                    return;
                }
                if (e.Node.Tag is FileDocNodeData)
                {
                    FileDocNodeData fileTag = treeView1.SelectedNode.Tag as FileDocNodeData;
                    // The editor is looked up by the node's icon key. m_document is a form-wide
                    // field and is overwritten on each file or typed-folder selection.
                    m_document = editor[fileTag.ImageKey];
                    if (m_document == null)
                    {
                        statusFileType.Text = Strings.Status_UnknownType;
                    }
                    else
                    {
                        statusFileType.Text = m_document.IconList[fileTag.ImageKey].Filter;
                    }
                    // The title prefers the file's stored path and falls back to the node text.
                    if (fileTag.FilePath == "")
                    {
                        Text = e.Node.Text + _afterTitle;
                    }
                    else
                    {
                        Text = fileTag.FilePath + _afterTitle;
                    }
                }
                else if (treeView1.SelectedNode.Tag is DocNodeData folderTag)
                {
                    // "disk" and "db" get fixed labels. Any other SaveType is looked up as an
                    // editor type, and the raw value is shown if no editor exists.
                    if (folderTag.SaveType == "disk")
                    {
                        statusFileType.Text = Strings.Status_Folder;
                    }
                    else if (folderTag.SaveType == "db")
                    {
                        statusFileType.Text = Strings.Status_Library;
                    }
                    else
                    {
                        m_document = editor[folderTag.SaveType];
                        statusFileType.Text = m_document == null ? folderTag.SaveType ?? "" : m_document.DocType;
                    }
                }
            }
            catch { }
        }

        private void DisplayDifferentImageBasedOnSaveType(string m_type)
        {
            // Only the exact value "disk" gets the disk image; any other value, including null,
            // shows the database image.
            if (m_type == "disk")
            {
                statusSaveType.Image = Resources.disk;
                return;
            }
            statusSaveType.Image = Resources.db;
        }
    }
}
