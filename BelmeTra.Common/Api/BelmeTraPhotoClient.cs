using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using BelmeTra.Common.Models;

namespace BelmeTra.Common.Api;

/// <summary>
/// Client of the photo album API at <c>BelmeTraSettings.ApiBaseUrl</c>: albums (list, create,
/// rename, share), their photos, and photo upload. Every call sends the signed-in user's bearer
/// token; a non-success answer throws <see cref="BelmeTraApiException"/> with its status
/// (401 when the session has expired).
/// </summary>
public sealed class BelmeTraPhotoClient : IDisposable
{
    private static readonly JsonSerializerOptions _json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true
    };

    private readonly HttpClient _http;

    public BelmeTraPhotoClient(string baseUrl, string accessToken)
    {
        _http = new HttpClient { BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/"), Timeout = TimeSpan.FromMinutes(5) };
        _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
    }

    public Task<List<Album>> GetAlbumsAsync(CancellationToken ct = default)
        => SendAsync<List<Album>>(HttpMethod.Get, "api/albums", null, ct);

    public Task<Album> CreateAlbumAsync(string title, string? description, CancellationToken ct = default)
        => SendAsync<Album>(HttpMethod.Post, "api/albums", new Album { Title = title, Description = description }, ct);

    public Task<Album> RenameAlbumAsync(string albumId, string title, string? description, CancellationToken ct = default)
        => SendAsync<Album>(HttpMethod.Put, "api/albums/" + Uri.EscapeDataString(albumId), new Album { AlbumId = albumId, Title = title, Description = description }, ct);

    public Task<SharingSettings> SetSharingAsync(string albumId, SharingSettings sharing, CancellationToken ct = default)
        => SendAsync<SharingSettings>(HttpMethod.Put, "api/albums/" + Uri.EscapeDataString(albumId) + "/sharing", sharing, ct);

    public Task<PhotoPage> GetPhotosAsync(string albumId, CancellationToken ct = default)
        => SendAsync<PhotoPage>(HttpMethod.Get, "api/albums/" + Uri.EscapeDataString(albumId) + "/photos", null, ct);

    /// <summary>Uploads one file as multipart form data to the album.</summary>
    public async Task<UploadedPhoto> UploadPhotoAsync(string albumId, string path, string? fileNameOverride,
        string? mimeTypeOverride, CancellationToken ct)
    {
        string fileName = fileNameOverride ?? Path.GetFileName(path);
        // The file stream stays open until the send completes, because the using scope includes
        // the awaited send.
        using var fs = File.OpenRead(path);
        using var file = new StreamContent(fs);
        // The MIME type comes from the sent file name, which may be the override, not from the
        // path on disk.
        file.Headers.ContentType = new MediaTypeHeaderValue(mimeTypeOverride ?? MimeFor(fileName));
        using var form = new MultipartFormDataContent { { file, "file", fileName } };
        var req = new HttpRequestMessage(HttpMethod.Post, "api/albums/" + Uri.EscapeDataString(albumId) + "/photos") { Content = form };
        return await ReadAsync<UploadedPhoto>(await _http.SendAsync(req, ct).ConfigureAwait(false)).ConfigureAwait(false);
    }

    private async Task<T> SendAsync<T>(HttpMethod method, string url, object? body, CancellationToken ct)
    {
        var req = new HttpRequestMessage(method, url);
        if (body != null)
            req.Content = new StringContent(JsonSerializer.Serialize(body, _json), Encoding.UTF8, "application/json");
        return await ReadAsync<T>(await _http.SendAsync(req, ct).ConfigureAwait(false)).ConfigureAwait(false);
    }

    private static async Task<T> ReadAsync<T>(HttpResponseMessage resp)
    {
        using (resp)
        {
            // The body is read before the status check so the server's error text can become the
            // exception message.
            string text = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
                throw new BelmeTraApiException(string.IsNullOrEmpty(text) ? resp.ReasonPhrase ?? resp.StatusCode.ToString() : text, resp.StatusCode);
            return JsonSerializer.Deserialize<T>(text, _json)!;
        }
    }

    /// <summary>
    /// The extension is lowercased so ".JPG" matches. Unknown or missing extensions are sent as
    /// application/octet-stream.
    /// </summary>
    private static string MimeFor(string fileName) => Path.GetExtension(fileName).ToLowerInvariant() switch
    {
        ".jpg" or ".jpeg" => "image/jpeg",
        ".png" => "image/png",
        ".gif" => "image/gif",
        ".bmp" => "image/bmp",
        ".webp" => "image/webp",
        _ => "application/octet-stream"
    };

    public void Dispose() => _http.Dispose();
}
