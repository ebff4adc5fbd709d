using System.Net;
using System.Net.Http.Headers;

namespace BelmeTra.Common.Api;

/// <summary>
/// StreamContent that fires a progress callback during SerializeToStreamAsync.
/// The callback receives the bytes sent so far and the total length, or -1
/// when the source stream cannot seek.
/// </summary>
internal sealed class ProgressStreamContent : StreamContent
{
    private readonly Stream _stream;
    private readonly Action<long, long> _onProgress;
    private const int BufferSize = 81920; // 80 KB, matches .NET's default copy buffer.

    /// <summary>
    /// The same stream goes to the base class with the same buffer size, so both see identical
    /// data.
    /// </summary>
    public ProgressStreamContent(Stream s, Action<long, long> onProgress) : base(s, BufferSize)
    {
        _stream = s;
        _onProgress = onProgress;
    }

    protected override async Task SerializeToStreamAsync(Stream target, TransportContext? context)
    {
        byte[] buffer = new byte[BufferSize];
        // Length is read once before copying, so total stays fixed for the whole upload; a
        // non-seekable source reports -1 on every callback.
        long total = _stream.CanSeek ? _stream.Length : -1;
        long sent = 0;
        int read;
        while ((read = await _stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
        {
            await target.WriteAsync(buffer, 0, read).ConfigureAwait(false);
            // The callback fires only after each chunk is written. With a 200,000-byte file, it
            // reports 81920, 163840, then 200000.
            sent += read;
            // Swallow handler exceptions — a broken UI callback shouldn't abort
            // the upload. Callers that care about the handler's own failures
            // should log them inside their handler.
            try { _onProgress?.Invoke(sent, total); } catch { }
        }
    }
}
