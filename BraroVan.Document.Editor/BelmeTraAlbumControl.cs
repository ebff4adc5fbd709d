using System.Net;
using BelmeTra.Common.Api;
using BelmeTra.Common.Models;
using BelmeTra.Common.Settings;
using BelmeTra.Common.Storage;
using BelmeTra.Common.Upload;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor;

/// <summary>
/// Viewer of an online album node (.ol): lists the signed-in user's albums and an album's photos
/// through BelmeTraPhotoClient; creates, renames and shares albums, queues photo uploads in the
/// LocalPhotoCatalog for the UploadWorker, and saves a photo through PhotoSaveAsDialog.
/// </summary>
public class BelmeTraAlbumControl : UserControl, IEditorInterface
{
    private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
    private readonly ToolStripStatusLabel status = new ToolStripStatusLabel();
    private readonly ToolStripButton butBack;
    private List<Album> _albums = new List<Album>();
    private Album? _openAlbum;
    private LocalPhotoCatalog? _catalog;
    private UploadWorker? _worker;

    public BelmeTraAlbumControl()
    {
        var bar = new ToolStrip();
        bar.Items.Add(Button(Strings.BelmeTra_RefreshAlbums, async () => await LoadAlbumsAsync()));
        bar.Items.Add(Button(Strings.BelmeTra_Album_New, async () => await CreateAlbumAsync()));
        bar.Items.Add(Button(Strings.BelmeTra_Album_Rename, async () => await RenameAlbumAsync()));
        bar.Items.Add(Button(Strings.BelmeTra_AlbumShare_Button, async () => await ShareAlbumAsync()));
        bar.Items.Add(Button(Strings.BelmeTra_Upload, () => { QueueUploads(); return Task.CompletedTask; }));
        bar.Items.Add(Button(Strings.BelmeTra_Photo_SaveAs, async () => await SavePhotoAsAsync()));
        butBack = Button(Strings.BelmeTra_BackToAlbums, async () => await LoadAlbumsAsync());
        bar.Items.Add(butBack);
        // Double-click only opens albums from the album list; in the photo view the tags are
        // Photo, not Album.
        list.DoubleClick += async (s, e) => { if (_openAlbum == null && SelectedAlbum != null) await OpenAlbumAsync(SelectedAlbum); };
        var strip = new StatusStrip();
        strip.Items.Add(status);
        Controls.Add(list);
        Controls.Add(bar);
        Controls.Add(strip);
    }

    private static ToolStripButton Button(string text, Func<Task> action)
    {
        var b = new ToolStripButton(text);
        b.Click += async (s, e) => await action();
        return b;
    }

    public SaveTextToFile SaveToDisk { get; set; }
    public SaveTextToFile SaveToDb { get; set; }
    public FileDocNodeData TreeNodeFileInfo { get; set; }
    public EditorControlClass EditorInfo { get; set; }
    public bool HasChanged { get; set; }
    public string TextContent { get; set; }
    public bool DocumentLoaded { get; set; }
    public string MissingInstalledMessage => "";
    public bool LoadControl => true;
    public void Create() { }
    public void Close() { _worker?.Stop(); }
    public void Play() { }
    public void Stop() { }
    public void Copy(int m_newId, int m_oldId) { }

    /// <summary>
    /// Not awaited; errors end up in the status line through CallAsync.
    /// </summary>
    public void Display() { _ = LoadAlbumsAsync(); }

    /// <summary>Albums last listed.</summary>
    public IReadOnlyList<Album> Albums => _albums;

    /// <summary>The status line's text.</summary>
    public string StatusText => status.Text;

    /// <summary>
    /// While an album is open, the open album is the selection, because the list then holds Photo
    /// tags; rename, share and upload all act on it.
    /// </summary>
    private Album? SelectedAlbum => _openAlbum ?? (list.SelectedItems.Count > 0 ? list.SelectedItems[0].Tag as Album : null);

    /// <summary>A client for the signed-in user, or null (with the sign-in hint shown) when there is no valid session.</summary>
    private BelmeTraPhotoClient? NewClient()
    {
        var settings = BelmeTraSettings.Load();
        if (!settings.HasValidToken) return null;
        return new BelmeTraPhotoClient(settings.ApiBaseUrl, settings.AccessToken!);
    }

    /// <summary>Runs one API call; shows the sign-in hint without a session or on 401, and errors in the status line.</summary>
    private async Task<T?> CallAsync<T>(Func<BelmeTraPhotoClient, Task<T>> call, string errorFormat) where T : class
    {
        // The client is disposed when this method returns, so call must finish its work within the
        // awaited task.
        using var client = NewClient();
        if (client == null) { status.Text = Strings.BelmeTra_LoginRequired; return null; }
        // Every failure returns null: no session, 401 (session-expired text) or any other
        // exception (errorFormat). Callers only check for null, and the status line already holds
        // the reason.
        try { return await call(client); }
        catch (BelmeTraApiException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized) { status.Text = Strings.BelmeTra_Login_SessionExpired; }
        catch (Exception ex) { status.Text = string.Format(errorFormat, ex.Message); }
        return null;
    }

    public async Task LoadAlbumsAsync()
    {
        var albums = await CallAsync(c => c.GetAlbumsAsync(), Strings.BelmeTra_Albums_LoadError_Format);
        // On failure the previous list and view stay as they were.
        if (albums == null) return;
        _albums = albums;
        // Clearing _openAlbum switches back to the album view, so SelectedAlbum reads the list
        // again.
        _openAlbum = null;
        butBack.Enabled = false;
        list.Columns.Clear();
        list.Columns.Add(Strings.BelmeTra_TargetAlbum, 240);
        list.Columns.Add(Strings.BelmeTra_ColumnSize, 80);
        list.Items.Clear();
        foreach (Album a in albums)
            list.Items.Add(new ListViewItem(new[] { a.Title, a.PhotoCount.ToString() }) { Tag = a });
        status.Text = string.Format(Strings.BelmeTra_BrowseAlbums_Header_Format, albums.Count);
        DocumentLoaded = true;
    }

    public async Task OpenAlbumAsync(Album album)
    {
        status.Text = string.Format(Strings.BelmeTra_LoadingPhotos_Format, album.Title);
        var page = await CallAsync(c => c.GetPhotosAsync(album.AlbumId!), Strings.BelmeTra_LoadPhotos_Failed_Format);
        if (page == null) return;
        _openAlbum = album;
        butBack.Enabled = true;
        list.Columns.Clear();
        list.Columns.Add(Strings.BelmeTra_ColumnFile, 240);
        list.Columns.Add(Strings.BelmeTra_ColumnSize, 80);
        list.Items.Clear();
        foreach (Photo p in page.Photos)
            list.Items.Add(new ListViewItem(new[] { p.Title ?? p.PhotoId ?? "", p.FileSize.ToString() }) { Tag = p });
        status.Text = string.Format(Strings.BelmeTra_AlbumPhotos_Header_Format, album.Title, page.Total);
    }

    public async Task CreateAlbumAsync()
    {
        using var f = new AlbumPickerForm();
        if (f.ShowDialog(this) != DialogResult.OK) return;
        var album = await CallAsync(c => c.CreateAlbumAsync(f.AlbumTitle, f.AlbumDescription), Strings.BelmeTra_NewAlbum_CreateFailed_Format);
        // LoadAlbumsAsync also closes any open album and returns to the album list.
        if (album != null) await LoadAlbumsAsync();
    }

    private async Task RenameAlbumAsync()
    {
        Album? album = SelectedAlbum;
        if (album == null) { status.Text = Strings.BelmeTra_NoAlbumSelected; return; }
        using var f = new AlbumEditDialog(album);
        if (f.ShowDialog(this) != DialogResult.OK) return;
        var renamed = await CallAsync(c => c.RenameAlbumAsync(album.AlbumId!, f.AlbumTitle, f.AlbumDescription), Strings.BelmeTra_Album_Rename_Failed_Format);
        if (renamed != null) await LoadAlbumsAsync();
    }

    private async Task ShareAlbumAsync()
    {
        Album? album = SelectedAlbum;
        if (album == null) { status.Text = Strings.BelmeTra_NoAlbumSelected; return; }
        // Trimming '/' from ServerUrl leaves exactly one slash before "albums"; a null AlbumId
        // gives a link that ends in "/albums/".
        string url = BelmeTraSettings.Load().ServerUrl.TrimEnd('/') + "/albums/" + Uri.EscapeDataString(album.AlbumId ?? "");
        using var f = new AlbumShareDialog(album, new SharingSettings { IsPublic = album.IsShared }, url);
        if (f.ShowDialog(this) != DialogResult.OK || f.Result == null) return;
        var result = await CallAsync(c => c.SetSharingAsync(album.AlbumId!, f.Result), Strings.BelmeTra_AlbumShare_Failed_Format);
        // Only the local IsShared flag is updated from the server result; the list is not
        // reloaded.
        if (result != null) album.IsShared = result.IsPublic;
    }

    /// <summary>Asks for image files and queues them for the selected album.</summary>
    private void QueueUploads()
    {
        Album? album = SelectedAlbum;
        if (album == null) { status.Text = Strings.BelmeTra_NoAlbumSelected; return; }
        using var dlg = new OpenFileDialog { Multiselect = true, Filter = "Images|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.webp" };
        if (dlg.ShowDialog(this) == DialogResult.OK) QueueUploads(album, dlg.FileNames);
    }

    /// <summary>Queues the files for the album in the local catalog and starts the upload worker.</summary>
    public void QueueUploads(Album album, IEnumerable<string> paths)
    {
        _catalog ??= new LocalPhotoCatalog();
        foreach (string path in paths)
        {
            LocalPhoto row = _catalog.Upsert(path);
            _catalog.SetTargetAlbum(row.RowId, album.AlbumId);
            // A Failed row is reset so the worker takes it up again.
            if (row.State == UploadState.Failed) _catalog.ResetForRetry(row.RowId);
        }
        if (_worker == null)
        {
            // The worker and its handlers are created once and reused across calls. Passing
            // NewClient lets each upload read the current settings and token.
            _worker = new UploadWorker(_catalog, NewClient);
            // The handlers touch controls, so they go through BeginInvokeIfAlive.
            _worker.StateChanged += (s, e) => BeginInvokeIfAlive(() => OnUploadStateChanged(e));
            _worker.AuthExpired += (s, e) => BeginInvokeIfAlive(() => status.Text = Strings.BelmeTra_Login_SessionExpired);
        }
        _worker.Start();
    }

    /// <summary>Raised on the UI thread after the upload worker changes a photo's state.</summary>
    public event EventHandler<UploadWorkerEvent>? UploadStateChanged;

    private void OnUploadStateChanged(UploadWorkerEvent e)
    {
        status.Text = string.Format(Strings.BelmeTra_StatusFormat, Path.GetFileName(e.Photo.FilePath), e.NewState, e.Message);
        UploadStateChanged?.Invoke(this, e);
        // Reloads the open album only when the finished photo was aimed at it.
        if (e.NewState == UploadState.Succeeded && _openAlbum != null && _openAlbum.AlbumId == e.Photo.TargetAlbumId)
            _ = OpenAlbumAsync(_openAlbum);
    }

    private void BeginInvokeIfAlive(Action a)
    {
        // BeginInvoke needs a created handle; without one, the action runs on the calling thread.
        if (IsHandleCreated && !IsDisposed) BeginInvoke(a);
        else a();
    }

    /// <summary>Downloads the selected photo and opens the save-as dialog on it.</summary>
    private async Task SavePhotoAsAsync()
    {
        // Returns without a message when nothing is selected, when the album list is showing (tags
        // are Album), or when the photo has no FullSizePath.
        if (list.SelectedItems.Count == 0 || !(list.SelectedItems[0].Tag is Photo photo) || string.IsNullOrEmpty(photo.FullSizePath)) return;
        var settings = BelmeTraSettings.Load();
        // GetFileName strips any directory part of the title, so the file lands directly in the
        // temp folder; a file of the same name there is overwritten.
        string temp = Path.Combine(Path.GetTempPath(), Path.GetFileName(photo.Title ?? photo.PhotoId ?? "photo.jpg"));
        try
        {
            // The trailing '/' on BaseAddress makes a relative FullSizePath resolve under the API
            // base path instead of replacing its last segment.
            using var http = new HttpClient { BaseAddress = new Uri(settings.ApiBaseUrl.TrimEnd('/') + "/") };
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", settings.AccessToken);
            File.WriteAllBytes(temp, await http.GetByteArrayAsync(photo.FullSizePath));
        }
        catch (Exception ex) { status.Text = string.Format(Strings.BelmeTra_LoadPhotos_Failed_Format, ex.Message); return; }
        using var f = new PhotoSaveAsDialog(temp);
        f.ShowDialog(this);
    }

    protected override void Dispose(bool disposing)
    {
        // The worker is disposed before the catalog it was given.
        if (disposing) { _worker?.Dispose(); _catalog?.Dispose(); }
        base.Dispose(disposing);
    }
}
