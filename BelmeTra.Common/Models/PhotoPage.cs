/*
 * Photo describes one item and PhotoPage carries a list of them with a Total count, and no code
 * here keeps the two in step.
 */
namespace BelmeTra.Common.Models;

public sealed class Photo
{
    public string? PhotoId { get; set; }
    public string? AlbumId { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? ThumbnailPath { get; set; }
    public string? FullSizePath { get; set; }
    public long FileSize { get; set; }
    public DateTime? PhotoDate { get; set; }
    public DateTime? UploadedAt { get; set; }
    public string? ShareWay { get; set; }
}

public sealed class PhotoPage
{
    public List<Photo> Photos { get; set; } = new();
    /// <summary>
    /// Total is set separately and is not derived from Photos.Count, so it can exceed the number of
    /// photos in the list.
    /// </summary>
    public int Total { get; set; }
}
