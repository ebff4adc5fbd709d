/*
 * Album and AlbumCategory are plain data holders with settable properties, no behavior, and no
 * code here links their OlTypeId values.
 */
namespace BelmeTra.Common.Models;

public sealed class Album
{
    public string? AlbumId { get; set; }
    /// <summary>
    /// Title starts as null despite its non-nullable type until a caller or deserializer sets it.
    /// </summary>
    public string Title { get; set; } = default!;
    public string? Description { get; set; }
    public int PhotoCount { get; set; }
    public int? OlTypeId { get; set; }
    public string? CoverPhotoUrl { get; set; }
    public DateTime? CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public bool IsShared { get; set; }
}

public sealed class AlbumCategory
{
    public int OlTypeId { get; set; }
    public string Name { get; set; } = default!;
    public string? Description { get; set; }
}
