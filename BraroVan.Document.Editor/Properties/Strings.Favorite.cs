/*
 * Exposes the localized UI text for favorites handling and bookmark import as static properties.
 * Each property passes its own name to Get as the resource key.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace BraroVan.Document.Editor.Properties;

/// <summary>
/// 读取 Document.Editor.Favorite/Properties/Strings.resx 的本地化字符串。本插件仍走旧式资源 API。
/// 字符串使用时放到方法区(body)里调用,不要用 static readonly 字段值。
/// </summary>
internal static partial class Strings
{

    /// <summary>
    /// These expression-bodied properties call Get on every read, so nothing is cached here.
    /// Because nameof supplies the key, renaming a property also changes the key it reads, and the
    /// resource entry has to be renamed with it.
    /// </summary>
    public static string Delete_Favorite_FromList_Format => Get(nameof(Delete_Favorite_FromList_Format));
    public static string Delete_Favorite_FromSystem_Format => Get(nameof(Delete_Favorite_FromSystem_Format));
    public static string Empty_DocTitle_Message => Get(nameof(Empty_DocTitle_Message));
    public static string Empty_FileName_Message => Get(nameof(Empty_FileName_Message));
    public static string Empty_Url_Message => Get(nameof(Empty_Url_Message));
    public static string Bookmark_ImportTitle => Get(nameof(Bookmark_ImportTitle));
    public static string Bookmark_SourceLabel => Get(nameof(Bookmark_SourceLabel));
    public static string Bookmark_BrowseButton => Get(nameof(Bookmark_BrowseButton));
    public static string Bookmark_LoadButton => Get(nameof(Bookmark_LoadButton));
    public static string Bookmark_PreviewLabel => Get(nameof(Bookmark_PreviewLabel));
    public static string Bookmark_ImportButton => Get(nameof(Bookmark_ImportButton));
    public static string Bookmark_CancelButton => Get(nameof(Bookmark_CancelButton));
    public static string Bookmark_FileFilter => Get(nameof(Bookmark_FileFilter));
    public static string Bookmark_LoadFailed => Get(nameof(Bookmark_LoadFailed));
    public static string Bookmark_LoadError_Format => Get(nameof(Bookmark_LoadError_Format));
    public static string Bookmark_LoadedSummary_Format => Get(nameof(Bookmark_LoadedSummary_Format));
    public static string Bookmark_NothingSelected => Get(nameof(Bookmark_NothingSelected));
    public static string Bookmark_ImportMenu => Get(nameof(Bookmark_ImportMenu));
    public static string Bookmark_ImportDone_Format => Get(nameof(Bookmark_ImportDone_Format));
    public static string ViewerMenu_OpenInDefaultBrowser => Get(nameof(ViewerMenu_OpenInDefaultBrowser));

    /// <summary>
    /// Passes any key given by the caller straight to Get, for text that has no property here. A
    /// mistyped key is not caught at compile time, unlike the nameof-based properties.
    /// </summary>
    public static string GetExternal(string key) => Get(key);
}
