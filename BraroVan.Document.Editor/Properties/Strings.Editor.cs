namespace BraroVan.Document.Editor.Properties;

/// <summary>Texts of the editor forms added to complete the editor assembly.</summary>
internal static partial class Strings
{
    /// <summary>
    /// Keys are literal strings equal to the property names, so renaming a property does not rename
    /// the key it looks up.
    /// </summary>
    public static string Button_OK => Get("Button_OK");
    public static string Button_Cancel => Get("Button_Cancel");
    public static string Button_Close => Get("Button_Close");
    /// <summary>
    /// The Search_ texts are the captions of SearchDialog.
    /// </summary>
    public static string Search_Title => Get("Search_Title");
    public static string Search_FindWhat => Get("Search_FindWhat");
    public static string Search_FindNext => Get("Search_FindNext");
    public static string Search_FindPrevious => Get("Search_FindPrevious");
    public static string Search_MatchWholeWord => Get("Search_MatchWholeWord");
    public static string Search_MatchCase => Get("Search_MatchCase");
    public static string PlayerDownload_Title => Get("PlayerDownload_Title");
    public static string Content_TitleLabel => Get("Content_TitleLabel");
    public static string Content_InsertHtml => Get("Content_InsertHtml");
    public static string WebPage_Save => Get("WebPage_Save");
    public static string WebPage_Tags => Get("WebPage_Tags");
    /// <summary>
    /// The NewsPage_ labels are used by FormAddNewsPage in the order of its rows.
    /// </summary>
    public static string NewsPage_Title => Get("NewsPage_Title");
    public static string NewsPage_NameLabel => Get("NewsPage_NameLabel");
    public static string NewsPage_NewsTitleLabel => Get("NewsPage_NewsTitleLabel");
    public static string NewsPage_PosTagLabel => Get("NewsPage_PosTagLabel");
    public static string NewsPage_PosTempLabel => Get("NewsPage_PosTempLabel");
    public static string Chart_AddUnder => Get("Chart_AddUnder");
    public static string Chart_AddAbove => Get("Chart_AddAbove");
    public static string Chart_AddPartner => Get("Chart_AddPartner");
    public static string Chart_LinkPartner => Get("Chart_LinkPartner");
    public static string Chart_Edit => Get("Chart_Edit");
    public static string Chart_Refresh => Get("Chart_Refresh");
}
