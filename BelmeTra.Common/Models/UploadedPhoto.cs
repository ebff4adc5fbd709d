/*
 * Holds the outcome of one photo upload, with Success and Error describing the result.
 */
namespace BelmeTra.Common.Models;

public sealed class UploadedPhoto
{
    public string? PhotoId { get; set; }
    public string? FileName { get; set; }
    public long FileSize { get; set; }
    public string? Title { get; set; }
    public string? Url { get; set; }
    public bool Success { get; set; }
    public string? Error { get; set; }
}
