/*
 * SharingSettings, ShareTreeContact and ShareTreeCategory are plain data holders, with each
 * category owning a list of contacts.
 */
namespace BelmeTra.Common.Models;

public sealed class SharingSettings
{
    public bool IsPublic { get; set; }
    public string? ShareToken { get; set; }
}

public sealed class ShareTreeContact
{
    public int ContactId { get; set; }
    public string? UserName { get; set; }
    public string? Status { get; set; }
    public bool IsChecked { get; set; }
}

public sealed class ShareTreeCategory
{
    public int OlTypeId { get; set; }
    public string TypeName { get; set; } = default!;
    /// <summary>
    /// The list starts empty rather than null, so callers can enumerate or add without a null
    /// check.
    /// </summary>
    public List<ShareTreeContact> Contacts { get; set; } = new();
}
