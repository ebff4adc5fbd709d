using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BraroVan.Document;
using BraroVan.Document.Editor;
using Xunit;

namespace BraroVan.Tests
{
    // Moves the per-user config folder (XDG_CONFIG_HOME) and rebinds Db: runs with the other such tests.
    [Collection("AppData")]
    public class StartTests
    {
        /// <summary>
        /// NonPublic is included so the private Load handler, fields and static members resolve.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static string NewRoot()
        {
            string dir = Path.Combine(Path.GetTempPath(), "start-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        static TreeView StartAndLoad(out FormDocExplorer form)
        {
            // Load runs as when the window first shows; showing it would also start the share
            // prompt of the Shown event.
            form = new FormDocExplorer();
            // The private Load handler is called directly, with the form as sender.
            typeof(FormDocExplorer).GetMethod("FormDataDoc_Load", Any).Invoke(form, new object[] { form, System.EventArgs.Empty });
            return (TreeView)typeof(FormDocExplorer).GetField("treeView1", Any).GetValue(form);
        }

        /// <summary>
        /// Reads through the program's Strings class, so the expected text follows the current UI
        /// culture.
        /// </summary>
        static string Str(string key) =>
            (string)typeof(FormDocExplorer).Assembly.GetType("BraroVan.Document.Properties.Strings").GetProperty(key, Any).GetValue(null);

        [Fact]
        public void FirstStartMakesTheProjectTreeAndTheSecondStartOpensIt()
        {
            // The document root comes from docroot.txt under the config folder, as at a real start.
            string config = NewRoot(), root = NewRoot();
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            // docroot.txt is read from the "GarriRex" folder under the config folder.
            Directory.CreateDirectory(Path.Combine(config, "GarriRex"));
            File.WriteAllText(Path.Combine(config, "GarriRex", "docroot.txt"), root);

            TreeView tree = StartAndLoad(out var first);
            // The first start creates the SQLite file under SystemData of the document root.
            Assert.True(File.Exists(Path.Combine(root, "SystemData", BraroVan.Common.AdoNet.Db.SqliteFileName)));
            Assert.Single(tree.Nodes);
            // The project node carries an int Tag, while the nodes below it carry DocNodeData.
            Assert.IsType<int>(tree.Nodes[0].Tag);
            TreeNode features = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == Str("Home_Folder_Features"));
            var types = features.Nodes.Cast<TreeNode>().Select(n => (n.Tag as DocNodeData)?.SaveType).ToList();
            Assert.Contains("event", types);
            Assert.Contains("records", types);
            string project = tree.Nodes[0].Text;
            // The first form is disposed before the second start. That start must reopen the same
            // single project without adding a second Features folder.
            first.Dispose();

            tree = StartAndLoad(out var second);
            Assert.Single(tree.Nodes);
            Assert.Equal(project, tree.Nodes[0].Text);
            Assert.Single(tree.Nodes[0].Nodes.Cast<TreeNode>(), n => n.Text == Str("Home_Folder_Features"));
            second.Dispose();
        }

        [Fact]
        public void ImportedSourceFolderComesInWithItsSubfoldersAndFiles()
        {
            string config = NewRoot(), root = NewRoot(), src = NewRoot();
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Directory.CreateDirectory(Path.Combine(config, "GarriRex"));
            File.WriteAllText(Path.Combine(config, "GarriRex", "docroot.txt"), root);
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "a");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "b");
            TreeView tree = StartAndLoad(out var form);

            var sources = new System.Collections.Generic.List<BraroVan.Document.WinForm.FormFirstRunImport.ImportSource>
            {
                new BraroVan.Document.WinForm.FormFirstRunImport.ImportSource { Path = src, Kind = BraroVan.Document.WinForm.FormFirstRunImport.ImportSourceKind.LocalFolder }
            };
            // The private import routine runs with the project node as the parent.
            typeof(FormDocExplorer).GetMethod("RunSourceImports", Any).Invoke(form, new object[] { tree.Nodes[0], sources });

            TreeNode imported = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == Path.GetFileName(src));
            // Subfolders come before files.
            Assert.Equal(new[] { "sub", "a.txt" }, imported.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("b.txt", imported.Nodes[0].Nodes[0].Text);
            int subId = ((DocNodeData)imported.Nodes[0].Tag).Id;
            // The nested file is indexed in T_File under the id of its own folder.
            var rows = BraroVan.Common.AdoNet.Db.GetDataTable("SELECT FileName FROM T_File WHERE FolderId = @f", ("f", (object)subId));
            Assert.Equal("b.txt", rows.Rows[0]["FileName"]);
            form.Dispose();
        }

        [Fact]
        public void AStagedRestoreBecomesTheDatabaseTheProgramOpens()
        {
            string root = NewRoot(), systemData = Path.Combine(root, "SystemData");
            Directory.CreateDirectory(systemData);
            string live = Path.Combine(systemData, BraroVan.Common.AdoNet.Db.SqliteFileName);
            // A staged restore sits beside the live file under the same name plus
            // ".restore-pending".
            File.WriteAllText(live + ".restore-pending", "restored");

            // OpenDatabase is static. Afterwards the staged file has replaced the live one, the
            // marker is gone and Db is bound to the live path.
            typeof(FormDocExplorer).Assembly.GetType("BraroVan.Document.Program").GetMethod("OpenDatabase", Any).Invoke(null, new object[] { root });

            Assert.Equal("restored", File.ReadAllText(live));
            Assert.False(File.Exists(live + ".restore-pending"));
            Assert.Equal(live, BraroVan.Common.AdoNet.Db.CurrentDbFile);
        }
    }
}
