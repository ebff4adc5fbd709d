using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BraroVan.Document.Editor.BookmarkImport;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor;

/// <summary>
/// Dialog for importing browser bookmarks from a .html Netscape file, an IE .url collection,
/// or a Chromium browser profile and turning them into a bookmark tree.
/// </summary>
public partial class FormBookmarkImport : Form
{
    /// <summary>The root of the imported tree, populated after a successful Load.</summary>
    public BookmarkFolder? LoadedRoot { get; private set; }

    /// <summary>The root holding only the checked folders and items, built when Import is clicked.</summary>
    public BookmarkFolder? SelectedRoot { get; private set; }

    /// <summary>
    /// Parallel to cmbSource.Items: combo index i maps to entry i here for every i below Count.
    /// </summary>
    private readonly List<(BookmarkSource Source, string Path)> _availableSources = new();

    public FormBookmarkImport()
    {
        InitializeComponent();
        ApplyLocalizedLabels();
        PopulateSources();
        UpdateButtons();
        // A typed or pasted path enables Load as a browsed one does.
        txtPath.TextChanged += (s, e) => UpdateButtons();
    }

    /// <summary>
    /// The custom entry in the combo box that lets the user select a Netscape HTML file via the file dialog.
    /// The last item in the combo is always this entry.
    /// </summary>
    const string CustomHtmlLabel = "(Netscape HTML bookmark file…)";

    // Suppresses re-entrant AfterCheck handling while CheckRecursive is updating descendant nodes.
    private bool _suppressCheckRecursion;

    private void ApplyLocalizedLabels()
    {
        Text = Strings.Bookmark_ImportTitle;
        lblSource.Text = Strings.Bookmark_SourceLabel;
        btnBrowse.Text = Strings.Bookmark_BrowseButton;
        btnLoad.Text = Strings.Bookmark_LoadButton;
        btnImport.Text = Strings.Bookmark_ImportButton;
        btnCancel.Text = Strings.Bookmark_CancelButton;
        lblPreview.Text = Strings.Bookmark_PreviewLabel;
        lblStatus.Text = string.Empty;
        openFileDialog.Filter = Strings.Bookmark_FileFilter;
    }

    private void PopulateSources()
    {
        _availableSources.Clear();
        cmbSource.Items.Clear();

        foreach (var (source, path) in BookmarkImporter.DetectAvailableSources())
        {
            _availableSources.Add((source, path));
            cmbSource.Items.Add(DisplayNameFor(source) + "  —  " + Truncate(path, 60));
        }

        // Always allow a custom Netscape HTML file.
        cmbSource.Items.Add(CustomHtmlLabel);

        // The list always holds at least the custom entry, so index 0 is selected; this fires
        // cmbSource_SelectedIndexChanged, which fills txtPath and refreshes the buttons.
        cmbSource.SelectedIndex = cmbSource.Items.Count > 0 ? 0 : -1;
    }

    private static string DisplayNameFor(BookmarkSource s) => s switch
    {
        BookmarkSource.Chrome => "Google Chrome",
        BookmarkSource.Edge => "Microsoft Edge",
        BookmarkSource.Brave => "Brave Browser",
        BookmarkSource.IEFavorites => "Windows Favorites (.url folder)",
        _ => s.ToString()
    };

    /// <summary>
    /// Keeps the tail of the path. For a 100-character path with n = 60, the result is "…" plus the
    /// last 59 characters, 60 in all.
    /// </summary>
    private static string Truncate(string s, int n) =>
        string.IsNullOrEmpty(s) || s.Length <= n ? s : "…" + s[^(n - 1)..];

    /// <summary>
    /// The custom entry is always added after the detected sources, so its index equals
    /// _availableSources.Count.
    /// </summary>
    private bool IsCustomHtmlSelected =>
        cmbSource.SelectedIndex >= 0 && cmbSource.SelectedIndex == cmbSource.Items.Count - 1;

    private void cmbSource_SelectedIndexChanged(object? sender, EventArgs e)
    {
        if (IsCustomHtmlSelected)
        {
            txtPath.Text = string.Empty;
        }
        else if (cmbSource.SelectedIndex >= 0 && cmbSource.SelectedIndex < _availableSources.Count)
        {
            txtPath.Text = _availableSources[cmbSource.SelectedIndex].Path;
        }
        UpdateButtons();
    }

    private void btnBrowse_Click(object? sender, EventArgs e)
    {
        if (IsCustomHtmlSelected)
        {
            // The filter is reset here because the fallback branch below overwrites it on the
            // shared dialog.
            openFileDialog.Filter = Strings.Bookmark_FileFilter;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                txtPath.Text = openFileDialog.FileName;
        }
        else if (cmbSource.SelectedIndex >= 0
                 && cmbSource.SelectedIndex < _availableSources.Count
                 && _availableSources[cmbSource.SelectedIndex].Source == BookmarkSource.IEFavorites)
        {
            folderDialog.SelectedPath = txtPath.Text;
            if (folderDialog.ShowDialog(this) == DialogResult.OK)
                txtPath.Text = folderDialog.SelectedPath;
        }
        else
        {
            // Chromium profiles keep bookmarks in a file named Bookmarks, which has no extension.
            openFileDialog.Filter = "All files|*.*";
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                txtPath.Text = openFileDialog.FileName;
        }
        UpdateButtons();
    }

    private void btnLoad_Click(object? sender, EventArgs e)
    {
        // Cleared before loading so a failed load leaves no stale tree or root behind.
        tree.Nodes.Clear();
        LoadedRoot = null;

        try
        {
            if (IsCustomHtmlSelected)
            {
                // Checked up front so a missing file reaches the catch below, where the status
                // shows the path as the message.
                if (!System.IO.File.Exists(txtPath.Text))
                    throw new System.IO.FileNotFoundException(txtPath.Text);
                LoadedRoot = BookmarkImporter.LoadFromNetscapeHtml(txtPath.Text);
            }
            else if (cmbSource.SelectedIndex >= 0 && cmbSource.SelectedIndex < _availableSources.Count)
            {
                // The stored path is discarded: loading uses txtPath.Text, which the user may have
                // edited or browsed.
                var (source, _) = _availableSources[cmbSource.SelectedIndex];
                // Every detected source other than IEFavorites is read as a Chromium profile.
                if (source == BookmarkSource.IEFavorites)
                    LoadedRoot = BookmarkImporter.LoadFromIEFavorites(txtPath.Text);
                else
                    LoadedRoot = BookmarkImporter.LoadFromChromium(txtPath.Text);
            }

            if (LoadedRoot is null)
            {
                lblStatus.Text = Strings.Bookmark_LoadFailed;
                return;
            }

            PopulateTreeView(LoadedRoot);
            lblStatus.Text = string.Format(Strings.Bookmark_LoadedSummary_Format,
                                           LoadedRoot.TotalFolderCount,
                                           LoadedRoot.TotalItemCount);
        }
        catch (Exception ex)
        {
            // Any load failure is reported in the status line, and the dialog stays open.
            lblStatus.Text = string.Format(Strings.Bookmark_LoadError_Format, ex.Message);
        }

        UpdateButtons();
    }

    private void PopulateTreeView(BookmarkFolder root)
    {
        tree.BeginUpdate();
        tree.Nodes.Clear();

        foreach (var f in root.Folders)
            AddFolderToTreeView(tree.Nodes, f);
        foreach (var item in root.Items)
            AddItemToTreeView(tree.Nodes, item);

        foreach (TreeNode n in tree.Nodes)
            CheckRecursive(n, true);

        tree.ExpandAll();
        if (tree.Nodes.Count > 0)
            tree.Nodes[0].EnsureVisible();
        tree.EndUpdate();
    }

    private void AddFolderToTreeView(TreeNodeCollection parent, BookmarkFolder folder)
    {
        // For example, a folder named Bar whose TotalItemCount is 12 shows as "[Bar]  (12)".
        var node = new TreeNode($"[{folder.Name}]  ({folder.TotalItemCount})")
        {
            Tag = folder,
            Checked = true
        };
        parent.Add(node);

        foreach (var sub in folder.Folders)
            AddFolderToTreeView(node.Nodes, sub);
        foreach (var item in folder.Items)
            AddItemToTreeView(node.Nodes, item);
    }

    private void AddItemToTreeView(TreeNodeCollection parent, BookmarkItem item)
    {
        var node = new TreeNode(item.Title)
        {
            Tag = item,
            Checked = true,
            ToolTipText = item.Url
        };
        parent.Add(node);
    }

    private void tree_AfterCheck(object? sender, TreeViewEventArgs e)
    {
        if (_suppressCheckRecursion)
            return;
        try
        {
            // Set before cascading so the AfterCheck events raised for descendants return early.
            // Unchecking a folder unchecks everything below it.
            _suppressCheckRecursion = true;
            CheckRecursive(e.Node!, e.Node!.Checked);
        }
        finally
        {
            _suppressCheckRecursion = false;
        }
    }

    private void CheckRecursive(TreeNode n, bool check)
    {
        n.Checked = check;
        foreach (TreeNode c in n.Nodes)
            CheckRecursive(c, check);
    }

    private void UpdateButtons()
    {
        btnLoad.Enabled = !string.IsNullOrWhiteSpace(txtPath.Text);
        btnImport.Enabled = LoadedRoot is not null && tree.Nodes.Count > 0;
    }

    private void btnImport_Click(object? sender, EventArgs e)
    {
        if (LoadedRoot is null)
        {
            // btnImport carries DialogResult.OK, so the dialog would close on this click; setting
            // None keeps it open.
            DialogResult = DialogResult.None;
            return;
        }

        // Build a new root containing only checked nodes.
        SelectedRoot = new BookmarkFolder { Name = LoadedRoot.Name };

        foreach (TreeNode n in tree.Nodes)
            CopyCheckedTo(n, SelectedRoot);

        // The dialog stays open, but SelectedRoot is left assigned.
        if (SelectedRoot.TotalItemCount == 0)
        {
            DialogResult = DialogResult.None;
            lblStatus.Text = Strings.Bookmark_NothingSelected;
            return;
        }
    }

    private void CopyCheckedTo(TreeNode src, BookmarkFolder dst)
    {
        if (src.Tag is BookmarkFolder folder)
        {
            // An unchecked folder drops its whole subtree, even children that were re-checked
            // later, because checking a child never re-checks its parent.
            if (!src.Checked)
                return;
            var newFolder = new BookmarkFolder { Name = folder.Name };
            foreach (TreeNode child in src.Nodes)
                CopyCheckedTo(child, newFolder);
            // The copied folder is kept only when its TotalItemCount is above zero.
            if (newFolder.TotalItemCount > 0)
                dst.Folders.Add(newFolder);
        }
        else if (src.Tag is BookmarkItem item)
        {
            if (src.Checked)
                dst.Items.Add(item);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components is not null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
