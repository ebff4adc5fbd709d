/*
 * Drives the document explorer's menu and tree handlers the way a user would, then checks the
 * tree, the disk and the database. Each test builds a Program. It gives XDG_CONFIG_HOME a fresh
 * folder whose GarriRex/docroot.txt names a temp root, resets the schema migration flag, opens
 * FormDocExplorer and writes sample files into a separate Docs folder. Import brings Docs in under
 * the project root. The handlers and designer fields are private, so Get and Call reach them by
 * reflection. Click invokes a handler with a null sender. A dialog a handler opens is answered by
 * the queued steps passed to Answering, built from Press and Fill or written inline.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BraroVan.Common.AdoNet;
using BraroVan.Document;
using BraroVan.Document.Editor;
using BraroVan.Document.Services;
using Xunit;

namespace BraroVan.Tests
{
    // The tree's jobs, run on FormDocExplorer as the program starts it on a temporary root. The
    // modal dialogs a job opens are answered in order by Answering; any other dialog gets "No".
    [Collection("AppData")]
    public class TreeTests
    {
        /// <summary>
        /// Public and non-public, instance and static together, so one lookup finds designer
        /// fields, private handlers and static members alike.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static string NewDir(string tag)
        {
            string dir = Path.Combine(Path.GetTempPath(), tag + "-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Tries a field first, then a property; returns null when neither exists or the value
        /// itself is null.
        /// </summary>
        static object Get(object o, string name) =>
            o.GetType().GetField(name, Any)?.GetValue(o) ?? o.GetType().GetProperty(name, Any)?.GetValue(o);

        /// <summary>
        /// Overloads are told apart only by parameter count, and the first method that matches the
        /// name and count is invoked.
        /// </summary>
        static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);

        /// <summary>
        /// Handlers follow the (sender, e) shape, so a null sender and empty args call them as a
        /// click would, minus the sender.
        /// </summary>
        static void Click(FormDocExplorer f, string handler) => Call(f, handler, null, System.EventArgs.Empty);

        static void Answering(System.Action job, params System.Action<Form>[] steps)
        {
            // The steps are applied in the order the dialogs appear, one step per dialog.
            var queue = new Queue<System.Action<Form>>(steps);
            // Holds dialogs already handled, so a dialog still open on a later tick is not
            // answered twice.
            var seen = new HashSet<Form>();
            // A WinForms Timer ticks on the UI thread's message loop, so it keeps firing inside
            // the modal loop of a dialog the job opened.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                // Takes the first visible modal form not yet seen; the main form is not modal, so
                // it is never picked.
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x.Visible && !seen.Contains(x));
                if (dlg == null) return;
                seen.Add(dlg);
                (queue.Count > 0 ? queue.Dequeue() : Press(DialogResult.No))(dlg);
            };
            timer.Start();
            // The timer stops even if the job throws; the DoEvents after it handles messages left
            // by the dialogs that closed.
            try { job(); }
            finally { timer.Stop(); }
            Application.DoEvents();
        }

        /// <summary>
        /// Yields every descendant control recursively, each parent before its own children.
        /// </summary>
        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        // Clicks the dialog's button for r (by DialogResult, else by its text); closes with r when none.
        static System.Action<Form> Press(DialogResult r) => f =>
        {
            // The text match strips "&" mnemonic markers and ignores case, so a button captioned
            // "&Yes" matches DialogResult.Yes.
            var b = All(f).OfType<Button>().FirstOrDefault(x => x.DialogResult == r)
                ?? All(f).OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "").Equals(r.ToString(), System.StringComparison.OrdinalIgnoreCase));
            // With no matching button, setting DialogResult on a modal form closes it with that
            // result.
            if (b != null) b.PerformClick(); else f.DialogResult = r;
        };

        // Fills the dialog's text boxes in order, then presses its accept button.
        static System.Action<Form> Fill(params string[] texts) => f =>
        {
            // Only enabled, editable boxes count, ordered top to bottom; a null entry in texts
            // leaves the box at that position unchanged.
            var boxes = All(f).OfType<TextBox>().Where(t => t.Enabled && !t.ReadOnly).OrderBy(t => t.Top).ToList();
            for (int i = 0; i < texts.Length; i++) if (texts[i] != null) boxes[i].Text = texts[i];
            ((Button)f.AcceptButton ?? All(f).OfType<Button>().OrderBy(b => b.Left).First()).PerformClick();
        };

        /// <summary>
        /// One running explorer per test; Dispose closes it inside Answering, so any dialog raised
        /// while closing gets "No".
        /// </summary>
        sealed class Program : System.IDisposable
        {
            public FormDocExplorer Form;
            public TreeView Tree;
            public string Root, Docs;

            /// <summary>
            /// Static, so it persists across tests; it holds the read's result, so a failed read is
            /// tried again by the next Program.
            /// </summary>
            static bool _registry;

            public Program()
            {
                // The program reads the editor registry beside its exe; a test host runs from
                // elsewhere, so the registry beside the tests is read once here.
                if (!_registry)
                {
                    string dir = System.AppDomain.CurrentDomain.BaseDirectory;
                    _registry = EditorList.Instance.ReadEditFromXml(Path.Combine(dir, "editorConfig.xml"));
                    // The editor and chart base directories point at the test folder too, where
                    // the registry was read.
                    EditorList.Instance.ApplyBaseDirectories(new Dictionary<string, string> { { "editor", dir }, { "chart", dir } });
                }
                string config = NewDir("cfg");
                Root = NewDir("root");
                System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                Directory.CreateDirectory(Path.Combine(config, "GarriRex"));
                // docroot.txt under GarriRex in the fresh config folder gives the explorer the new
                // temp root as its document root.
                File.WriteAllText(Path.Combine(config, "GarriRex", "docroot.txt"), Root);
                // The schema migration runs once per process; each test opens a new database.
                typeof(BusinessDbClass).GetField("_schemaMigrated", Any).SetValue(null, false);
                // Built inside Answering, because opening the form may raise dialogs, which then
                // get "No".
                Answering(() => { Form = new FormDocExplorer(); Form.Show(); Application.DoEvents(); });
                Tree = (TreeView)Get(Form, "treeView1");
                Docs = NewDir("docs");
                // a.txt holds the words the search test looks for, zebra and the dotted term
                // alpha.beta.
                File.WriteAllText(Path.Combine(Docs, "a.txt"), "alpha.beta zebra");
                File.WriteAllText(Path.Combine(Docs, "c.txt"), "charlie");
                // With b.png from an 8x8 bitmap and d.docx from the openxml-doc template, Docs
                // holds four files plus the empty folder sub; the import tests count on those five
                // names.
                new System.Drawing.Bitmap(8, 8).Save(Path.Combine(Docs, "b.png"));
                FileTemplateFactory.CreateOnDisk(Path.Combine(Docs, "d.docx"), "openxml-doc", "delta words", null);
                Directory.CreateDirectory(Path.Combine(Docs, "sub"));
            }

            /// <summary>
            /// Finds the imported folder by the Docs folder's own name among the project root's
            /// children; Single throws when it is absent or duplicated.
            /// </summary>
            public TreeNode Imported => Tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == Path.GetFileName(Docs));

            public TreeNode Node(TreeNode parent, string text) => parent.Nodes.Cast<TreeNode>().Single(n => n.Text == text);

            // Imports Docs under the project root the way the import menus do.
            public TreeNode Import()
            {
                // Docs is added under the project root at the next position after its current
                // children, with no dialogs.
                Form.AddFilesToTreeView(Tree.Nodes[0], Docs, Tree.Nodes[0].Nodes.Count + 1, "");
                return Imported;
            }

            /// <summary>
            /// Sets both the tree's selection and the static current node, so handlers reading
            /// either one see the same node.
            /// </summary>
            public void Select(TreeNode n) { Tree.SelectedNode = n; DocNodeData.CurrentNode = n; }

            public void Dispose() { Answering(() => { Form.Close(); Form.Dispose(); }); }
        }

        /// <summary>
        /// For file nodes only: their Tag is a FileDocNodeData, and its Id is the T_File key.
        /// </summary>
        static int FileId(TreeNode n) => ((FileDocNodeData)n.Tag).Id;

        /// <summary>
        /// Returns the first column of the first row; parameters are passed as name/value pairs.
        /// </summary>
        static object Scalar(string sql, params (string, object)[] ps) => Db.GetDataTable(sql, ps).Rows[0][0];

        [Fact]
        public void ImportLocalFolderAddsTheFolderWithItsFilesToTreeAndDatabase()
        {
            using (var p = new Program())
            {
                ((FolderBrowserDialog)Get(p.Form, "folderBrowserDialog1")).SelectedPath = p.Docs;
                // The menu raises two dialogs in turn: the folder browser, answered OK with the
                // path preset above, and a Yes confirmation.
                Answering(() => Click(p.Form, "menuImportLocalFolder_Click"), Press(DialogResult.OK), Press(DialogResult.Yes));
                TreeNode folder = p.Imported;
                // Folders come before files, and each group is in name order.
                Assert.Equal(new[] { "sub", "a.txt", "b.png", "c.txt", "d.docx" }, folder.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Four T_File rows for the folder, because sub is a folder and gets no file row.
                Assert.Equal(4L, System.Convert.ToInt64(Scalar("SELECT COUNT(*) FROM T_File WHERE FolderId=@f", ("f", ((DocNodeData)folder.Tag).Id))));
            }
        }

        [Fact]
        public void ImportFilesAddsThePickedFilesToTheSelectedFolder()
        {
            using (var p = new Program())
            {
                TreeNode sub = p.Node(p.Import(), "sub");
                p.Select(sub);
                ((OpenFileDialog)Get(p.Form, "openFileDialog1")).InitialDirectory = p.Docs;
                // The file dialog is answered by typing the name into its editable combo box and
                // pressing Open, the way a user picks c.txt from InitialDirectory.
                Answering(() => Click(p.Form, "menuImportFiles_Click"), f =>
                {
                    All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = "c.txt";
                    All(f).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                });
                // The picked file becomes sub's only child, and its row takes sub's FolderId.
                Assert.Equal("c.txt", sub.Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal(((DocNodeData)sub.Tag).Id, Scalar("SELECT FolderId FROM T_File WHERE FileId=@id", ("id", FileId(sub.Nodes[0]))));
            }
        }

        [Fact]
        public void FileInfoIsEditedCopiedToTheClipboardReindexedAndRemoved()
        {
            using (var p = new Program())
            {
                TreeNode c = p.Node(p.Import(), "c.txt");
                int id = FileId(c);
                p.Select(c);
                // The info dialog's two editable boxes, top to bottom, take the new name and the
                // description.
                Answering(() => Click(p.Form, "toolStripModifyFile_Click"), Fill("Charlie", "the c file"));
                Assert.Equal("Charlie", c.Text);
                Assert.Equal("the c file", Scalar("SELECT FileDesc FROM T_File WHERE FileId=@id", ("id", id)));

                Click(p.Form, "toolStripCopyMenuItem_Click");
                // Copy puts the file's full path on the clipboard as a file-drop list.
                Assert.Contains(Path.Combine(p.Docs, "c.txt"), Clipboard.GetFileDropList().Cast<string>());

                // The indexer is stopped so it cannot set LastIndexedAt again between the reindex
                // and the check.
                FileIndexWorker.Stop();
                // Any non-null marker does here; reindexing must reset the column to NULL.
                Db.ExecuteNonQuery("UPDATE T_File SET LastIndexedAt='x' WHERE FileId=@id", ("id", id));
                Click(p.Form, "ReindexFile_Click");
                Assert.Equal(System.DBNull.Value, Scalar("SELECT LastIndexedAt FROM T_File WHERE FileId=@id", ("id", id)));

                Answering(() => Click(p.Form, "menuRemoveFromDb_Click"), Press(DialogResult.Yes));
                // Removing from the database deletes the row, while the next check shows the file
                // stays on disk.
                Assert.Equal(0L, System.Convert.ToInt64(Scalar("SELECT COUNT(*) FROM T_File WHERE FileId=@id", ("id", id))));
                Assert.True(File.Exists(Path.Combine(p.Docs, "c.txt")));

                // After a chart folder was shown, a file whose type is no longer registered (its
                // plugin gone) gets the plain question, not the chart's.
                TreeNode chart = BusinessDbClass.GengerateOneTreeNode(0, "Family", 0, "", "", "chart");
                p.Tree.Nodes[0].Nodes.Add(chart);
                Call(p.Form, "DisplayDocumentContent", chart);
                TreeNode a = p.Node(p.Imported, "a.txt");
                ((FileDocNodeData)a.Tag).ImageKey = "gone";
                p.Select(a);
                string asked = null;
                // The dialog's title is captured before it is answered Yes, then compared with the
                // plain prompt's title.
                Answering(() => Click(p.Form, "menuRemoveFromDb_Click"), f => { asked = f.Text; Press(DialogResult.Yes)(f); });
                Assert.Equal(BraroVan.Document.Properties.Strings.SaveFile_PromptModified_Title, asked);
            }
        }

        [Fact]
        public void IgnorePatternsAndFileTypesAreSavedFromTheAccountMenu()
        {
            using (var p = new Program())
            {
                Answering(() => Click(p.Form, "Ignore_Click"), f =>
                {
                    ((TextBox)Get(f, "txtPatterns")).Text = "*.tmp" + Environment.NewLine + "/root.log";
                    ((Button)Get(f, "btnSave")).PerformClick();
                });
                // A pattern without a slash matches by file name at any depth, so a full path to
                // x.tmp is ignored.
                Assert.True(IgnoreFilter.ShouldIgnore(Path.Combine(p.Docs, "x.tmp")));
                // A leading slash anchors the pattern at the root, so root.log matches but
                // sub/root.log does not.
                Assert.True(IgnoreFilter.ShouldIgnore("root.log"));
                Assert.False(IgnoreFilter.ShouldIgnore("sub/root.log"));
                File.WriteAllText(Path.Combine(p.Docs, "x.tmp"), "scratch");
                // x.tmp is written after the patterns were saved, and the import leaves it out of
                // both the tree and T_File.
                Assert.DoesNotContain(p.Import().Nodes.Cast<TreeNode>(), n => n.Text == "x.tmp");
                Assert.Equal(0L, System.Convert.ToInt64(Scalar("SELECT COUNT(*) FROM T_File WHERE FilePath LIKE '%x.tmp'")));
                Answering(() => Click(p.Form, "FileTypes_Click"), f =>
                {
                    var grid = (DataGridView)Get(f, "_grid");
                    // Cells follow the grid's column order, starting with extension and display
                    // name.
                    grid.Rows.Add(".csv", "CSV table", "Table", "text", "a,b", "9", true, false, null);
                    ((Button)Get(f, "_btnSave")).PerformClick();
                });
                Assert.Equal("CSV table", Scalar("SELECT DisplayName FROM T_FileType WHERE Extension='.csv'"));
                // A save whose first insert fails leaves the saved types as they were.
                long types = System.Convert.ToInt64(Scalar("SELECT COUNT(*) FROM T_FileType"));
                // The trigger aborts any insert of .bad; the row is put first in the grid, so the
                // save's first insert is the one that fails.
                Db.Update("CREATE TRIGGER refuse BEFORE INSERT ON T_FileType WHEN NEW.Extension = '.bad' BEGIN SELECT RAISE(ABORT, 'refused'); END");
                Answering(() => Click(p.Form, "FileTypes_Click"), f =>
                {
                    ((DataGridView)Get(f, "_grid")).Rows.Insert(0, ".bad", "Bad", "Bad", "text", "", "1", true, false, null);
                    // Saved after this step, so the failure's message box is answered by the next.
                    f.BeginInvoke(new System.Action(() => { ((Button)Get(f, "_btnSave")).PerformClick(); f.Close(); }));
                });
                // An unchanged count shows the failed save left the file types as they were.
                Assert.Equal(types, System.Convert.ToInt64(Scalar("SELECT COUNT(*) FROM T_FileType")));
            }
        }

        [Fact]
        public void OpeningAFileShowsItsViewerInTheRightPaneWithItsDescription()
        {
            using (var p = new Program())
            {
                // e.htm is a fifth file, used at the end for the html type's edit-source item.
                File.WriteAllText(Path.Combine(p.Docs, "e.htm"), "<p><b>echo</b></p>");
                TreeNode folder = p.Import();
                var body = (Panel)Get(p.Form, "panEditorBody");
                foreach (TreeNode n in folder.Nodes)
                {
                    p.Select(n);
                    Call(p.Form, "DisplayDocumentContent", n);
                    // Controls already used stay in the panel hidden, so the visible one is what
                    // the node shows: an editor for a file, a ListView for the folder sub.
                    Control shown = body.Controls.Cast<Control>().First(c => c.Visible);
                    if (n.Tag is FileDocNodeData) Assert.IsAssignableFrom<IEditorInterface>(shown);
                    else Assert.IsType<ListView>(shown);
                }
                TreeNode a = p.Node(folder, "a.txt");
                p.Select(a);
                Call(p.Form, "DisplayDocumentContent", a);
                // The visible editor's TextContent holds a.txt's text, so "zebra" is found in it.
                Assert.Contains("zebra", ((IEditorInterface)body.Controls.Cast<Control>().First(c => c.Visible)).TextContent);
                var desc = (TextBox)Get(p.Form, "txtFileDesc");
                // The summary header with the description box is visible while a file is shown.
                Assert.True(((Panel)Get(p.Form, "panSummaryHeader")).Visible);
                desc.Text = "my note";
                // The description is saved when its box loses focus; the Leave handler is called
                // directly because focus never moves in a test.
                Call(p.Form, "txtFileDesc_Leave", null, System.EventArgs.Empty);
                Assert.Equal("my note", Scalar("SELECT FileDesc FROM T_File WHERE FileId=@id", ("id", FileId(a))));

                // The html type's "edit source" item, attached to the file menu, shows the source.
                TreeNode e = p.Node(folder, "e.htm");
                p.Select(e);
                // Showing the html file first attaches its type's menu items to contextMenuStrip3,
                // where e_html is clicked next.
                Call(p.Form, "DisplayDocumentContent", e);
                ((ContextMenuStrip)Get(p.Form, "contextMenuStrip3")).Items["e_html"].PerformClick();
                // After the click the pane shows the raw markup, so the tags themselves are in
                // TextContent.
                Assert.Contains("<b>echo</b>", ((IEditorInterface)body.Controls.Cast<Control>().First(c => c.Visible)).TextContent);
            }
        }

        [Fact]
        public void FolderIsCreatedEditedAndDeleted()
        {
            using (var p = new Program())
            {
                p.Select(p.Tree.Nodes[0]);
                // The new-folder dialog takes the name, then the description; the project root is
                // the parent.
                Answering(() => Click(p.Form, "menuCreateNewFolder_Click"), Fill("Plans", "next year"));
                TreeNode folder = p.Node(p.Tree.Nodes[0], "Plans");
                int id = ((DocNodeData)folder.Tag).Id;
                // A folder created from this menu gets FolderType "db".
                Assert.Equal("db", Scalar("SELECT FolderType FROM T_Folder WHERE FolderId=@id", ("id", id)));
                p.Select(folder);
                // Only the name is filled when editing; the description box keeps its text.
                Answering(() => Click(p.Form, "menuUpdateFolder_Click"), Fill("Plans 2"));
                Assert.Equal("Plans 2", Scalar("SELECT FolderName FROM T_Folder WHERE FolderId=@id", ("id", id)));
                // Deleting asks once; Yes removes both the row and the node.
                Answering(() => Click(p.Form, "menuDeleteFolder_Click"), Press(DialogResult.Yes));
                Assert.Equal(0L, System.Convert.ToInt64(Scalar("SELECT COUNT(*) FROM T_Folder WHERE FolderId=@id", ("id", id))));
                Assert.DoesNotContain(p.Tree.Nodes[0].Nodes.Cast<TreeNode>(), n => n.Text == "Plans 2");
            }
        }

        [Fact]
        public void FileIsRenamedCopiedPastedMovedAndSorted()
        {
            using (var p = new Program())
            {
                TreeNode folder = p.Import(), sub = p.Node(folder, "sub");
                p.Select(p.Node(folder, "c.txt"));
                // The new name is given with its extension; the file on disk takes it, while the
                // node shows the name without extension.
                Answering(() => Click(p.Form, "RenameFile_Click"), Fill("apple.txt"));
                Assert.True(File.Exists(Path.Combine(p.Docs, "apple.txt")));
                Assert.Equal("apple", p.Tree.SelectedNode.Text);

                Click(p.Form, "toolMenuItemCopy_Click");
                p.Select(sub);
                // Copy then paste with sub selected adds one node under sub, backed by a new
                // T_File row in sub's folder.
                Click(p.Form, "toolStripMenuPaste_Click");
                Assert.Single(sub.Nodes);
                Assert.Equal(((DocNodeData)sub.Tag).Id, Scalar("SELECT FolderId FROM T_File WHERE FileId=@id", ("id", FileId(sub.Nodes[0]))));
                // The copy's row names the copied file, not the original.
                Assert.Equal(Path.Combine(p.Docs, "Copy-apple.txt"), Scalar("SELECT FilePath FROM T_File WHERE FileId=@id", ("id", FileId(sub.Nodes[0]))));
                // The copy is written beside the original in Docs with a Copy- prefix, not into a
                // folder of sub's own.
                Assert.True(File.Exists(Path.Combine(p.Docs, "Copy-apple.txt")));

                // Ctrl+drop of a.txt on sub moves it into sub.
                TreeNode a = p.Node(folder, "a.txt");
                // The drop point is a screen point just inside sub's row, as a real drag would
                // report.
                var at = p.Tree.PointToScreen(new System.Drawing.Point(sub.Bounds.X + 2, sub.Bounds.Y + 2));
                // Key state 8 is the Ctrl bit in DragEventArgs.KeyState, making this a Ctrl+drop;
                // the data object carries the dragged TreeNode itself.
                Call(p.Form, "treeView1_DragDrop", p.Tree, new DragEventArgs(new DataObject(a), 8, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
                Assert.Same(sub, a.Parent);
                Assert.Equal(((DocNodeData)sub.Tag).Id, Scalar("SELECT FolderId FROM T_File WHERE FileId=@id", ("id", FileId(a))));

                p.Select(folder);
                Click(p.Form, "toolStripMenuFileName_Click");
                // By name, sub comes last among apple, b.png and d.docx, unlike the import order,
                // which put folders first.
                Assert.Equal(new[] { "apple", "b.png", "d.docx", "sub" }, folder.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Sorting also writes FileOrder to the rows, starting at 1 for the first node.
                Assert.Equal(1, System.Convert.ToInt32(Scalar("SELECT FileOrder FROM T_File WHERE FileId=@id", ("id", FileId(folder.Nodes[0])))));
                Click(p.Form, "menuSortBySize_Click");
                // Folder nodes have no FileSize and are dropped; the sizes that remain must
                // already be ascending.
                var sizes = folder.Nodes.Cast<TreeNode>().Select(n => (n.Tag as FileDocNodeData)?.FileSize).Where(x => x != null).ToList();
                Assert.Equal(sizes.OrderBy(x => x), sizes);
                Click(p.Form, "menuSortByType_Click");
                Click(p.Form, "menuSortByDate_Click");
                // Sorting by type and then by date keeps all four nodes in the folder.
                Assert.Equal(4, folder.Nodes.Count);
                // Back to names after another method: sorted again, not the date order reversed.
                Click(p.Form, "toolStripMenuFileName_Click");
                Assert.Equal(new[] { "apple", "b.png", "d.docx", "sub" }, folder.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void DeletedFileGoesToTheTrashAndIsRestoredFromIt()
        {
            using (var p = new Program())
            {
                TreeNode b = p.Node(p.Import(), "b.png");
                int id = FileId(b);
                p.Select(b);
                // Deleting asks once; Yes takes the node out of the tree while the file stays on
                // disk.
                Answering(() => Click(p.Form, "menuDeleteCurrentFile_Click"), Press(DialogResult.Yes));
                Assert.Null(b.TreeView);
                Assert.True(File.Exists(Path.Combine(p.Docs, "b.png")));
                using (var trash = new BraroVan.Document.WinForm.FormTrash())
                {
                    trash.Show();
                    var list = (ListView)Get(trash, "lvTrash");
                    // Trash items carry their FileId in Tag, which finds the deleted row's item.
                    list.Items.Cast<ListViewItem>().Single(i => (int)i.Tag == id).Selected = true;
                    // The restore handler is called directly, acting on the selected item.
                    Call(trash, "btnRestore_Click", null, System.EventArgs.Empty);
                }
                // DeletedAt returns to NULL, which takes the row out of the trash.
                Assert.Equal(System.DBNull.Value, Scalar("SELECT DeletedAt FROM T_File WHERE FileId=@id", ("id", id)));
            }
        }

        [Fact]
        public void NewProjectOpenProjectAndSaveAsWithBackup()
        {
            using (var p = new Program())
            {
                p.Import();
                string first = p.Tree.Nodes[0].Text, backup = NewDir("backup");
                // The new-project dialog's first box takes the name; the tree switches to the new,
                // empty project.
                Answering(() => Click(p.Form, "mainNewProject_Click"), Fill("Second"));
                Assert.Equal("Second", p.Tree.Nodes[0].Text);
                Assert.Empty(p.Tree.Nodes[0].Nodes);

                Answering(() => Click(p.Form, "mainOpenProject_Click"), f =>
                {
                    var box = (ComboBox)Get(f, "comboBox1");
                    // The combo's items are DataRowViews over T_Project rows, so the first project
                    // is picked by its ProjectName.
                    box.SelectedIndex = box.Items.Cast<DataRowView>().ToList().FindIndex(r => (string)r["ProjectName"] == first);
                    Call(f, "butOk_Click", null, System.EventArgs.Empty);
                });
                Assert.Equal(first, p.Tree.Nodes[0].Text);

                // The empty project is deleted from the same dialog, which stays open.
                Form open = null;
                Answering(() => Click(p.Form, "mainOpenProject_Click"), f =>
                {
                    open = f;
                    var box = (ComboBox)Get(f, "comboBox1");
                    box.SelectedIndex = box.Items.Cast<DataRowView>().ToList().FindIndex(r => (string)r["ProjectName"] == "Second");
                    // Delete is clicked only after this step returns, so its confirmation arrives
                    // as a new dialog for the next step; that step presses Yes and then closes the
                    // still-open dialog the same deferred way.
                    f.BeginInvoke(new System.Action(() => ((Button)Get(f, "butDelete")).PerformClick()));
                }, f => { Press(DialogResult.Yes)(f); open.BeginInvoke(new System.Action(open.Close)); });
                // The empty project's row is gone once Yes is pressed.
                Assert.Equal(0L, System.Convert.ToInt64(Scalar("SELECT COUNT(*) FROM T_Project WHERE ProjectName='Second'")));

                Answering(() => Click(p.Form, "mainSaveAsProject_Click"), f =>
                {
                    var dlg = (FormNewProject)f;
                    // Save-as is set through the dialog's public members: the new title, the
                    // backup box checked and the target folder, then its accept button.
                    dlg.DefaultTitle = "Copy";
                    dlg.chkBackup.Checked = true;
                    dlg.BackupFolder = backup;
                    ((Button)dlg.AcceptButton).PerformClick();
                });
                Assert.Equal("Copy", p.Tree.Nodes[0].Text);
                // The imported folder's own row gets its backup path.
                Assert.Equal(Path.Combine("Copy", Path.GetFileName(p.Docs)), Scalar("SELECT FolderPath FROM T_Folder WHERE FolderId=@id", ("id", ((DocNodeData)p.Imported.Tag).Id)));
                // Documents are copied to backup/Copy/<folder>, and the database to
                // backup/SystemData.
                Assert.True(File.Exists(Path.Combine(backup, "Copy", Path.GetFileName(p.Docs), "a.txt")));
                Assert.True(File.Exists(Path.Combine(backup, "SystemData", Db.SqliteFileName)));
                // GetFullPath now resolves the file's stored path into the backup folder, not the
                // original Docs.
                Assert.Equal(Path.Combine(backup, "Copy", Path.GetFileName(p.Docs), "a.txt"), DocNodeData.GetFullPath(((FileDocNodeData)p.Node(p.Imported, "a.txt").Tag).FilePath));
            }
        }

        [Fact]
        public void SearchFindsWordsInsideImportedFilesAndATermWithADot()
        {
            using (var p = new Program())
            {
                TreeNode a = p.Node(p.Import(), "a.txt");
                // The indexer runs in the background; the loop waits up to 10 seconds until the
                // full-text table matches both a.txt (zebra) and d.docx (delta).
                FileIndexWorker.Start().Kick();
                for (int i = 0; i < 100 && Db.GetDataTable("SELECT FileId FROM T_File_fts WHERE T_File_fts MATCH 'zebra OR delta'").Rows.Count < 2; i++)
                    System.Threading.Thread.Sleep(100);
                // alpha.beta checks that a term containing a dot still finds a.txt.
                foreach (var (q, hit) in new[] { ("zebra", "a.txt"), ("alpha.beta", "a.txt"), ("delta", "d.docx") })
                {
                    // The search form opens without blocking this call, so the last open
                    // FormSearch is the one just opened.
                    Call(p.Form, "OpenSearchWithQuery", q, true);
                    var search = Application.OpenForms.OfType<FormSearch>().Last();
                    var results = (ListView)Get(search, "lvResults");
                    // Results arrive asynchronously; messages are pumped for up to 5 seconds until
                    // the list fills.
                    for (int i = 0; i < 50 && results.Items.Count == 0; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(100); }
                    Assert.Contains(results.Items.Cast<ListViewItem>(), it => it.Text == hit);
                    search.Close();
                }
            }
        }

        [Fact]
        public void DuplicatesFindsTwoCopiesCompareShowsTheirDiffAndADismissedGroupStaysAway()
        {
            using (var p = new Program())
            {
                File.WriteAllText(Path.Combine(p.Docs, "sub", "a.txt"), "alpha.beta zebra");
                // sub/a.txt repeats a.txt's content, while sub/c.txt shares c.txt's name with
                // different content.
                File.WriteAllText(Path.Combine(p.Docs, "sub", "c.txt"), "charlie two");
                p.Import();
                FileIndexWorker.Start().Kick();
                // Waits up to 10 seconds until every file row has a ContentHash, before the scan
                // runs.
                for (int i = 0; i < 100 && System.Convert.ToInt64(Scalar("SELECT COUNT(*) FROM T_File WHERE ContentHash IS NULL OR ContentHash=''")) > 0; i++)
                    System.Threading.Thread.Sleep(100);
                DuplicateScanner.Scan();
                DataRow[] groups = DuplicateScanner.GetOpenGroups().Rows.Cast<DataRow>().ToArray();
                // The duplicates make two open groups: one by content for the a.txt copies, and
                // one whose Notes is "c.txt" for the same-named files.
                int copies = System.Convert.ToInt32(groups.Single(g => (string)g["Notes"] != "c.txt")["GroupId"]);
                int names = System.Convert.ToInt32(groups.Single(g => (string)g["Notes"] == "c.txt")["GroupId"]);
                Assert.Equal(2, DuplicateScanner.GetMembers(copies).Rows.Count);
                // Comparing the c.txt group puts both versions side by side; "charlie" is in at
                // least one pane, and the two panes differ.
                using (var compare = new BraroVan.Document.WinForm.FormCompare(names))
                {
                    compare.Show();
                    Application.DoEvents();
                    Assert.Contains("charlie", ((RichTextBox)Get(compare, "txtLeft")).Text + ((RichTextBox)Get(compare, "txtRight")).Text);
                    Assert.NotEqual(((RichTextBox)Get(compare, "txtLeft")).Text, ((RichTextBox)Get(compare, "txtRight")).Text);
                }
                // A group resolved as dismissed is not reopened by the next scan, while the c.txt
                // group stays open.
                DuplicateScanner.ResolveGroup(copies, "dismissed");
                DuplicateScanner.Scan();
                Assert.DoesNotContain(DuplicateScanner.GetOpenGroups().Rows.Cast<DataRow>(), g => (string)g["Notes"] != "c.txt");
            }
        }

        [Fact]
        public void NewOfficeFileFromItsTypeIsAValidDocumentInTheFolder()
        {
            using (var p = new Program())
            {
                TreeNode folder = p.Import();
                p.Select(folder);
                // The arguments give the extension, the default name and the template kind; Fill
                // then answers the name dialog with Budget.
                Answering(() => Call(p.Form, "NewFileItem_Click", ".xlsx", "Book", "openxml-sheet", null, null, false), Fill("Budget"));
                string path = Path.Combine(p.Docs, "Budget.xlsx");
                // The Open XML SDK validator reports no errors for the created workbook.
                using (var doc = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(path, false))
                    Assert.Empty(new DocumentFormat.OpenXml.Validation.OpenXmlValidator().Validate(doc));
                Assert.Contains(folder.Nodes.Cast<TreeNode>(), n => n.Text == "Budget");
            }
        }

        [Fact]
        public void ReconcileImportsAFileAddedOnDisk()
        {
            using (var p = new Program())
            {
                TreeNode folder = p.Import();
                // later/new.txt is written after the import, so the database does not have it yet.
                Directory.CreateDirectory(Path.Combine(p.Docs, "later"));
                File.WriteAllText(Path.Combine(p.Docs, "later", "new.txt"), "new");
                // The folder's menu is opened over it while the project root stays selected.
                p.Select(p.Tree.Nodes[0]);
                folder.EnsureVisible();
                // The cursor is placed over the imported folder's row, so the menu opened next is
                // over that folder while the selection stays on the project root.
                Cursor.Position = p.Tree.PointToScreen(new System.Drawing.Point(folder.Bounds.X + 2, folder.Bounds.Y + 2));
                var menu = (ContextMenuStrip)Get(p.Form, "contextMenuStrip2");
                menu.Show(p.Tree, System.Drawing.Point.Empty);
                // Showing and closing the menu is all the handler below needs from it.
                menu.Close();
                Answering(() => Click(p.Form, "ReconcileFolder_Click"), f =>
                {
                    // The apply button is the one with no DialogResult; it is enabled once the
                    // dialog is ready, waited for up to 5 seconds, and the OK dialog after it gets
                    // the second step.
                    var apply = All(f).OfType<Button>().First(b => b.DialogResult == DialogResult.None);
                    for (int i = 0; i < 50 && !apply.Enabled; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(100); }
                    apply.PerformClick();
                }, Press(DialogResult.OK));
                // The new file shows up under a later node beneath the imported folder.
                Assert.Single(p.Node(folder, "later").Nodes.Cast<TreeNode>(), n => n.Text == "new.txt");
            }
        }

        [Fact]
        public void SharingAFolderGivesEachFileATokenAndUnsharingTakesThemAway()
        {
            using (var p = new Program())
            {
                int folder = ((DocNodeData)p.Import().Tag).Id;
                const string tokens = "SELECT COUNT(DISTINCT ShareToken) FROM T_File WHERE FolderId=@id AND ShareToken <> ''";
                // Sharing returns the number of files changed, here all four, and gives each one a
                // distinct, non-empty token.
                Assert.Equal(4, BusinessDbClass.SetFolderFilesShareGroup(folder, BusinessDbClass.DefaultShareGroup));
                Assert.Equal(4L, System.Convert.ToInt64(Scalar(tokens, ("id", folder))));
                // A null group clears the tokens, so no non-empty ones remain.
                BusinessDbClass.SetFolderFilesShareGroup(folder, null);
                Assert.Equal(0L, System.Convert.ToInt64(Scalar(tokens, ("id", folder))));
            }
        }

        [Fact]
        public void FavoritesMissingOnThisSystemIsReported()
        {
            using (var p = new Program())
            {
                p.Select(p.Tree.Nodes[0]);
                int before = p.Tree.Nodes[0].Nodes.Count;
                bool reported = false;
                // On a system with no favorites the import opens a message box, answered OK here.
                Answering(() => Click(p.Form, "mainImportMyFavorite_Click"), f => { reported = true; Press(DialogResult.OK)(f); });
                Assert.True(reported);
                // The root gains no node from the failed import.
                Assert.Equal(before, p.Tree.Nodes[0].Nodes.Count);
            }
        }
    }
}
