/*
 * Holds the in-memory bookmark tree that the importer builds: folders own lists of subfolders and
 * items, and items carry a title, a URL and an optional date. The two totals walk the whole
 * subtree on every read, with nothing cached.
 */
using System;
using System.Collections.Generic;

namespace BraroVan.Document.Editor.BookmarkImport;

public sealed class BookmarkItem
{
    public string Title { get; set; } = string.Empty;

    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// Null when the source gave no date, as with HTML imports or Chromium entries without a
    /// parsable date_added.
    /// </summary>
    public DateTime? AddedUtc { get; set; }
}

public sealed class BookmarkFolder
{
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The list references cannot be replaced, but their contents can change; the importer fills
    /// them as it parses.
    /// </summary>
    public List<BookmarkFolder> Folders { get; } = new List<BookmarkFolder>();

    public List<BookmarkItem> Items { get; } = new List<BookmarkItem>();

    /// <summary>
    /// A folder with 2 items and one subfolder holding 3 items reports 5.
    /// </summary>
    public int TotalItemCount
    {
        get
        {
            int n = Items.Count;
            foreach (BookmarkFolder f in Folders)
            {
                n += f.TotalItemCount;
            }

            return n;
        }
    }

    /// <summary>
    /// Counts descendants only, not the folder itself. A root with one subfolder that itself has
    /// two subfolders reports 3.
    /// </summary>
    public int TotalFolderCount
    {
        get
        {
            int n = Folders.Count;
            foreach (BookmarkFolder f in Folders)
            {
                n += f.TotalFolderCount;
            }

            return n;
        }
    }
}

/// <summary>
/// DetectAvailableSources only ever produces Chrome, Edge, Brave and IEFavorites.
/// </summary>
public enum BookmarkSource
{
    Unknown,
    Chrome,
    Edge,
    Brave,
    IEFavorites,
    FirefoxHtml,
    NetscapeHtml
}
