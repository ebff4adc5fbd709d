/*
 * Exposes the viewer strings for the editor as static properties, grouped by Flash, tab and Office
 * features. Each property is expression-bodied, so every read calls Get again with a key string
 * that matches the property name. Nothing is cached in this part of the class.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace BraroVan.Document.Editor.Properties;

/// <summary>
/// 编辑器插件字符串访问器
/// </summary>
internal static partial class Strings
{

    // Flash
    public static string Flash_FileNotFound_Message => Get("Flash_FileNotFound_Message");
    /// <summary>
    /// Key strings are plain literals rather than nameof, so the compiler does not check that a key
    /// matches its property name after a rename.
    /// </summary>
    public static string Flash_FileNotFound_Title => Get("Flash_FileNotFound_Title");

    // 标签页
    public static string Tab_CloseCurrent => Get("Tab_CloseCurrent");
    /// <summary>
    /// The tab entries follow the same pattern: Get is called on each read, and no value is stored
    /// in a field.
    /// </summary>
    public static string Tab_CloseAll => Get("Tab_CloseAll");
    public static string Tab_Loading => Get("Tab_Loading");

    // Office
    public static string Office_OpenInApp => Get("Office_OpenInApp");
    public static string Office_OpenInApp_Tooltip => Get("Office_OpenInApp_Tooltip");
    public static string Office_NotInstalled_Message => Get("Office_NotInstalled_Message");
    public static string Office_ReadOnlyPreview => Get("Office_ReadOnlyPreview");
    public static string Office_LegacyFormat_Message => Get("Office_LegacyFormat_Message");
    public static string Office_LegacyFormat_Status => Get("Office_LegacyFormat_Status");
    public static string Office_UnsupportedFormat_Message => Get("Office_UnsupportedFormat_Message");
    public static string Office_UnsupportedFormat_Status => Get("Office_UnsupportedFormat_Status");
    public static string Office_PreviewError_Format => Get("Office_PreviewError_Format");
    public static string Office_PreviewError_Status => Get("Office_PreviewError_Status");
    public static string Office_FileNotFound => Get("Office_FileNotFound");
    public static string Office_EmptyDocument => Get("Office_EmptyDocument");
    public static string Office_PreviewTitle => Get("Office_PreviewTitle");
    /// <summary>
    /// A new entry needs a property here whose key string matches its own name, like the others.
    /// </summary>
    public static string Office_Slide_Format => Get("Office_Slide_Format");
}
