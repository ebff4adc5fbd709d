/*
 * Looks up localized UI strings by key in the assembly's embedded resources for the current UI
 * culture. Each property passes its own name as the key, and a missing entry or failed lookup
 * yields the key itself.
 */
using System.Globalization;
using System.Resources;

namespace BraroVan.Document.Editor.Properties;

internal static partial class Strings
{
    private static readonly ResourceManager _rm = new(
        "BraroVan.Document.Editor.Properties.Strings",
        typeof(Strings).Assembly);

    public static string Get(string key)
    {
        try
        {
            // GetString returns null for an absent key. The catch also covers lookups that throw,
            // such as when no resource set can be found.
            return _rm.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
        catch
        {
            return key;
        }
    }

    /// <summary>
    /// Each access looks the string up again, so a changed UI culture shows on the next read.
    /// </summary>
    public static string Column_TimeFrom => Get("Column_TimeFrom");
    public static string Column_TimeTo => Get("Column_TimeTo");
    public static string Column_Description => Get("Column_Description");
    public static string Column_Location => Get("Column_Location");
    public static string Delete_Branch_Format => Get("Delete_Branch_Format");
    public static string Confirm_Title => Get("Confirm_Title");
    public static string Delete_DateEvent_Message => Get("Delete_DateEvent_Message");
    public static string Delete_Calendar_Format => Get("Delete_Calendar_Format");
    public static string Add_Calendar_Title => Get("Add_Calendar_Title");
    public static string Update_Calendar_Title => Get("Update_Calendar_Title");
    public static string Calendar_Name_Caption => Get("Calendar_Name_Caption");
}
