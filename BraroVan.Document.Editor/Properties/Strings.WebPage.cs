/*
 * Exposes localized text as static properties. Each property is expression-bodied, so it calls Get
 * with its own key on every read instead of storing a value. The properties hold no state of their
 * own, and this part of the partial class adds only lookups.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace BraroVan.Document.Editor.Properties
{
    internal static partial class Strings
    {
        /// <summary>
        /// The key passed to Get is spelled exactly like the property name. If a property is
        /// renamed, its string literal must change with it, or the lookup keeps using the old key.
        /// </summary>
        public static string ModelOrdinals => Get("ModelOrdinals");
        public static string Module_NumberFormat => Get("Module_NumberFormat");
        public static string Status_LineColumn_Format => Get("Status_LineColumn_Format");
        public static string Find_NotFound_Message => Get("Find_NotFound_Message");
        public static string Find_NotFound_Title => Get("Find_NotFound_Title");
        public static string Column_TagNo => Get("Column_TagNo");
        public static string Column_TagName => Get("Column_TagName");
        public static string Column_TagDes => Get("Column_TagDes");
        public static string SaveSuccess_Continue_Message => Get("SaveSuccess_Continue_Message");
        public static string SaveSuccess_Title => Get("SaveSuccess_Title");
        public static string No_Template => Get("No_Template");
        public static string ChooseRoot_ForGenerated => Get("ChooseRoot_ForGenerated");
        public static string HomePage_Title => Get("HomePage_Title");
        public static string ChooseRoot_ForPublishOther => Get("ChooseRoot_ForPublishOther");
        public static string Legacy_DevPath_Saved => Get("Legacy_DevPath_Saved");
        public static string Legacy_DevPath_Actual => Get("Legacy_DevPath_Actual");
    }
}
