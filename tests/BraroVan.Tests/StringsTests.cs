using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace BraroVan.Tests;

/// <summary>Both Strings classes read their Strings.resx: every property has a text, and the
/// format strings take the arguments their callers pass.</summary>
public class StringsTests
{
    // Argument counts of the callers' string.Format calls where they are not 1.
    private static readonly Dictionary<string, int> ArgCounts = new Dictionary<string, int>
    {
        ["ShareDiag_Unreachable_Format"] = 2, ["ShareDiag_Unknown_Format"] = 2, ["Backup_Summary_Format"] = 4,
        ["PluginManager_UpgradeConfirm_Format"] = 2, ["AiSettings_PullBtn_Format"] = 2, ["AiSettings_Pulling_Format"] = 2,
        ["AiSettings_Usage_Format"] = 3, ["AiSummary_Status_Format"] = 2, ["Auth_Period_Format"] = 2, ["Rte_RowColFormat"] = 2,
        ["Search_FoundFormat"] = 2, ["PluginManager_Install_Installed_Format"] = 2, ["PluginManager_Install_Upgraded_Format"] = 2,
        ["Reconcile_Summary_Format"] = 2, ["Share_SharedByTooltip_Format"] = 2, ["Bookmark_LoadedSummary_Format"] = 2,
        ["MediaPlayer_LoadError_Format"] = 0, ["BelmeTra_AlbumPhotos_Header_Format"] = 2, ["BelmeTra_Photo_Delete_PartialFail_Format"] = 2,
        ["BelmeTra_Photo_Move_PartialFail_Format"] = 2, ["BelmeTra_Slideshow_Position_Format"] = 2, ["BelmeTra_SaveAs_OutputSize_Format"] = 2,
        ["BelmeTra_StatusFormat"] = 3, ["Status_LineColumn_Format"] = 2, ["Import_Confirm_Format"] = 3,
        ["AiUsage_ServerTotal_Format"] = 4, ["AiUsage_LocalTotal_Format"] = 4,
    };

    [Theory]
    [InlineData("BraroVan.Document", "BraroVan.Document.Properties.Strings")]
    [InlineData("BraroVan.Document.Editor", "BraroVan.Document.Editor.Properties.Strings")]
    public void EveryString_HasText_FormatsTakeTheirCallersArguments(string assembly, string type)
    {
        // The second argument true makes GetType throw if the Strings class is missing.
        var props = Assembly.Load(assembly).GetType(type, true).GetProperties(BindingFlags.Public | BindingFlags.Static);
        Assert.NotEmpty(props);
        foreach (var p in props)
        {
            string value = (string)p.GetValue(null);
            // An empty value, or one equal to its own property name, counts as a missing text.
            Assert.False(string.IsNullOrEmpty(value) || value == p.Name, p.Name + " has no text");
            // OpenFileDialog.Filter throws ArgumentException on a malformed filter, so assigning
            // it is the check.
            if (p.Name.Contains("FileFilter") || p.Name.StartsWith("Rte_Filter_"))
                using (var dlg = new OpenFileDialog()) dlg.Filter = value;   // throws on a bad filter
            if (!p.Name.EndsWith("Format")) continue;
            // Formats not listed take one argument.
            int n = ArgCounts.TryGetValue(p.Name, out int c) ? c : 1;
            // The arguments are "<0>", "<1>", and so on. Each must appear in the result, so a
            // format that drops a placeholder fails. One numbered beyond n makes string.Format
            // throw.
            object[] args = Enumerable.Range(0, n).Select(i => (object)("<" + i + ">")).ToArray();
            string formatted = string.Format(value, args);
            Assert.All(args, a => Assert.Contains((string)a, formatted));
        }
    }

    [Theory]
    [InlineData("zh-CN", "保存更改", "确认")]
    [InlineData("zh-TW", "儲存更改", "確認")]
    public void ChineseTables_AnswerThroughTheStringsClasses_WithEveryEnglishKeyAndItsPlaceholders(string culture, string program, string editor)
    {
        // The culture is restored in finally so later tests on this thread keep theirs.
        var saved = Thread.CurrentThread.CurrentUICulture;
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        try
        {
            Assert.Equal(program, Assembly.Load("BraroVan.Document").GetType("BraroVan.Document.Properties.Strings", true)
                .GetProperty("SaveFile_PromptModified_Title", BindingFlags.Public | BindingFlags.Static).GetValue(null));
            Assert.Equal(editor, Assembly.Load("BraroVan.Document.Editor").GetType("BraroVan.Document.Editor.Properties.Strings", true)
                .GetProperty("Confirm_Title", BindingFlags.Public | BindingFlags.Static).GetValue(null));
        }
        finally { Thread.CurrentThread.CurrentUICulture = saved; }

        // Every table of each satellite assembly: the English texts (the forms' .Text entries) all
        // have a translation with the same placeholders.
        var placeholder = new Regex(@"\{\d+[^}]*\}");
        // Placeholders are compared as a sorted list. A translation may reorder them, but the
        // count and the format specs must match, e.g. "{1} of {0:N0}" gives "{0:N0} {1}".
        string Marks(string text) => string.Join(" ", placeholder.Matches(text).Cast<Match>().Select(m => m.Value).OrderBy(m => m));
        foreach (string name in new[] { "BraroVan.Document", "BraroVan.Document.Editor" })
        {
            Assembly main = Assembly.Load(name), satellite = main.GetSatelliteAssembly(new CultureInfo(culture));
            string[] tables = satellite.GetManifestResourceNames();
            Assert.Contains(tables, t => t.Contains(".Properties.Strings."));
            foreach (string table in tables)
            {
                // Strips ".<culture>.resources", e.g. "X.Properties.Strings.zh-CN.resources"
                // becomes "X.Properties.Strings".
                string baseName = table.Substring(0, table.Length - ("." + culture + ".resources").Length);
                // tryParents false: only the culture's own table, with no fallback to English.
                var translated = new ResourceManager(baseName, main).GetResourceSet(new CultureInfo(culture), true, false);
                // The English table is read entry by entry: its pictures are not deserialized.
                using (var english = new System.Resources.Extensions.DeserializingResourceReader(main.GetManifestResourceStream(baseName + ".resources")))
                for (var e = english.GetEnumerator(); e.MoveNext();)
                {
                    string key = (string)e.Key;
                    // Strings tables are checked key by key. Other tables, the forms', are checked
                    // only for their .Text keys.
                    if (!baseName.EndsWith(".Strings") && !key.EndsWith(".Text")) continue;
                    string text = (string)e.Value, local = translated.GetString(key);
                    // An empty English text may go untranslated.
                    Assert.False(string.IsNullOrEmpty(local) && text.Length > 0, table + ": " + key + " has no translation");
                    Assert.True(Marks(text) == Marks(local), table + ": " + key);
                }
            }
        }
    }
}
