/*
 * Collects the brace-wrapped placeholder tokens that template text may contain, as compile-time
 * constants. The struct has no instance fields, so its members are used only through the type
 * name.
 */
using BraroVan.Common;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    /// <summary>
    /// TempMenu structure for template variable substitution constants.
    /// </summary>
    struct TempMenuTag
    {
        /// <summary>
        /// These are const, so callers compile the literal values into their own code; changing one
        /// requires rebuilding every user.
        /// </summary>
        public const string FIRST = "{FIRST}";
        public const string LAST = "{LAST}";
        public const string MIDDLE = "{MIDDLE}";
        public const string LOOP = "{LOOP}";
        public const string CURRENT = "{CURRENT}";
        public const string END = "{END}";
        public const string URL = "{URL}";
        public const string NAME = "{NAME}";
        public const string LINK = "{LINK}";
    }
}
