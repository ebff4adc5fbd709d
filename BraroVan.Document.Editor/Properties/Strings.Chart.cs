/*
 * Exposes each localized text as a read-only static property of the partial Strings class, and
 * each property here only passes a fixed key to Get and returns the result. Because the properties
 * are expression-bodied, Get runs again on every read, and nothing is cached in this file. The key
 * literal in every property equals the property's own name. Renaming either one therefore means
 * changing both together. The class is internal, so only this assembly can read these values.
 */
using System.Reflection;

namespace BraroVan.Document.Editor.Properties;

/// <summary>
/// 自研多语言字符串访问器：
/// 直接通过 ResourceManager 在 CurrentUICulture 下读取 Strings.{culture}.resx。
/// </summary>
internal static partial class Strings
{

    /// <summary>
    /// Each key is a plain string literal, so a mismatch between the literal and the resource entry
    /// name is not caught when compiling; it surfaces only when the property is read.
    /// </summary>
    public static string Add_Branch_Title => Get("Add_Branch_Title");
    public static string Update_Branch_Title => Get("Update_Branch_Title");
    public static string Insert_BranchEmpty_Message => Get("Insert_BranchEmpty_Message");
    public static string Warning_Title => Get("Warning_Title");
    public static string Empty_Chart_Hint => Get("Empty_Chart_Hint");
    /// <summary>
    /// The LinkPartner keys after Title give one group separate entries for a hint, two button
    /// captions and a marker, each looked up on its own.
    /// </summary>
    public static string LinkPartner_Title => Get("LinkPartner_Title");
    public static string LinkPartner_Hint => Get("LinkPartner_Hint");
    public static string LinkPartner_OkButton => Get("LinkPartner_OkButton");
    public static string LinkPartner_CancelButton => Get("LinkPartner_CancelButton");
    public static string LinkPartner_PrimaryMarker => Get("LinkPartner_PrimaryMarker");

    // ---- FamilyBootstrapForm ----
    public static string FamilyBootstrap_DisplayName => Get("FamilyBootstrap_DisplayName");
    /// <summary>
    /// Every key in this section starts with FamilyBootstrap_, and that prefix is written into each
    /// literal itself rather than added by Get.
    /// </summary>
    public static string FamilyBootstrap_DescriptionHint => Get("FamilyBootstrap_DescriptionHint");
    public static string FamilyBootstrap_NoFamily => Get("FamilyBootstrap_NoFamily");
    public static string FamilyBootstrap_PreviewHeader => Get("FamilyBootstrap_PreviewHeader");
    /// <summary>
    /// Both parents, father only and mother only are three distinct keys, one per combination,
    /// rather than one text assembled from parts.
    /// </summary>
    public static string FamilyBootstrap_ParentsBoth => Get("FamilyBootstrap_ParentsBoth");
    public static string FamilyBootstrap_FatherOnly => Get("FamilyBootstrap_FatherOnly");
    public static string FamilyBootstrap_MotherOnly => Get("FamilyBootstrap_MotherOnly");
    public static string FamilyBootstrap_Sisters => Get("FamilyBootstrap_Sisters");
    public static string FamilyBootstrap_Brothers => Get("FamilyBootstrap_Brothers");
    public static string FamilyBootstrap_MeNode => Get("FamilyBootstrap_MeNode");
    public static string FamilyBootstrap_Spouse => Get("FamilyBootstrap_Spouse");
    public static string FamilyBootstrap_Sons => Get("FamilyBootstrap_Sons");
    public static string FamilyBootstrap_Daughters => Get("FamilyBootstrap_Daughters");
    public static string FamilyBootstrap_GenerateButton => Get("FamilyBootstrap_GenerateButton");
    /// <summary>
    /// MeMarker is a key separate from MeNode, so the two texts can differ from each other in any
    /// culture.
    /// </summary>
    public static string FamilyBootstrap_MeMarker => Get("FamilyBootstrap_MeMarker");
    public static string FamilyBootstrap_Nephews => Get("FamilyBootstrap_Nephews");
    public static string FamilyBootstrap_Nieces => Get("FamilyBootstrap_Nieces");
    /// <summary>
    /// Tag_ keys pair with the plural or combined keys above, for example Sisters with Tag_Sister,
    /// Sons with Tag_Son and FatherOnly with Tag_Father; Nephews and Nieces have no Tag_ key in
    /// this list.
    /// </summary>
    public static string FamilyBootstrap_Tag_Father => Get("FamilyBootstrap_Tag_Father");
    public static string FamilyBootstrap_Tag_Mother => Get("FamilyBootstrap_Tag_Mother");
    public static string FamilyBootstrap_Tag_Sister => Get("FamilyBootstrap_Tag_Sister");
    public static string FamilyBootstrap_Tag_Brother => Get("FamilyBootstrap_Tag_Brother");
    public static string FamilyBootstrap_Tag_Son => Get("FamilyBootstrap_Tag_Son");
    public static string FamilyBootstrap_Tag_Daughter => Get("FamilyBootstrap_Tag_Daughter");
    public static string FamilyBootstrap_Tag_Spouse => Get("FamilyBootstrap_Tag_Spouse");
    /// <summary>
    /// The Manual variants sit beside Nephews and Nieces as distinct keys, so the plain and manual
    /// forms are looked up independently.
    /// </summary>
    public static string FamilyBootstrap_NephewsManual => Get("FamilyBootstrap_NephewsManual");
    public static string FamilyBootstrap_NiecesManual => Get("FamilyBootstrap_NiecesManual");
    public static string FamilyBootstrap_ManualHint => Get("FamilyBootstrap_ManualHint");
    // 更远代 + 父母配偶兄弟姐妹
    public static string FamilyBootstrap_PaternalGrandparentsBoth => Get("FamilyBootstrap_PaternalGrandparentsBoth");
    /// <summary>
    /// The grandparent keys repeat the Both, FatherOnly and MotherOnly pattern once for the
    /// paternal side and once for the maternal side, six keys in all.
    /// </summary>
    public static string FamilyBootstrap_PaternalGrandfatherOnly => Get("FamilyBootstrap_PaternalGrandfatherOnly");
    public static string FamilyBootstrap_PaternalGrandmotherOnly => Get("FamilyBootstrap_PaternalGrandmotherOnly");
    public static string FamilyBootstrap_MaternalGrandparentsBoth => Get("FamilyBootstrap_MaternalGrandparentsBoth");
    public static string FamilyBootstrap_MaternalGrandfatherOnly => Get("FamilyBootstrap_MaternalGrandfatherOnly");
    public static string FamilyBootstrap_MaternalGrandmotherOnly => Get("FamilyBootstrap_MaternalGrandmotherOnly");
    public static string FamilyBootstrap_PaternalUncles => Get("FamilyBootstrap_PaternalUncles");
    public static string FamilyBootstrap_PaternalAunts => Get("FamilyBootstrap_PaternalAunts");
    public static string FamilyBootstrap_MaternalUncles => Get("FamilyBootstrap_MaternalUncles");
    public static string FamilyBootstrap_MaternalAunts => Get("FamilyBootstrap_MaternalAunts");
    /// <summary>
    /// InLawsBoth, FatherInLawOnly and MotherInLawOnly apply the same three-way split once more.
    /// </summary>
    public static string FamilyBootstrap_InLawsBoth => Get("FamilyBootstrap_InLawsBoth");
    public static string FamilyBootstrap_FatherInLawOnly => Get("FamilyBootstrap_FatherInLawOnly");
    public static string FamilyBootstrap_MotherInLawOnly => Get("FamilyBootstrap_MotherInLawOnly");
    /// <summary>
    /// CousinsManual and StepManual have no matching Tag_ key anywhere in this list.
    /// </summary>
    public static string FamilyBootstrap_CousinsManual => Get("FamilyBootstrap_CousinsManual");
    public static string FamilyBootstrap_StepManual => Get("FamilyBootstrap_StepManual");
    /// <summary>
    /// Ten Tag_ keys follow: four grandparents, four uncles and aunts, and two in-laws, each
    /// matching a person kind named in the keys just above.
    /// </summary>
    public static string FamilyBootstrap_Tag_PaternalGrandfather => Get("FamilyBootstrap_Tag_PaternalGrandfather");
    public static string FamilyBootstrap_Tag_PaternalGrandmother => Get("FamilyBootstrap_Tag_PaternalGrandmother");
    public static string FamilyBootstrap_Tag_MaternalGrandfather => Get("FamilyBootstrap_Tag_MaternalGrandfather");
    public static string FamilyBootstrap_Tag_MaternalGrandmother => Get("FamilyBootstrap_Tag_MaternalGrandmother");
    public static string FamilyBootstrap_Tag_PaternalUncle => Get("FamilyBootstrap_Tag_PaternalUncle");
    public static string FamilyBootstrap_Tag_PaternalAunt => Get("FamilyBootstrap_Tag_PaternalAunt");
    public static string FamilyBootstrap_Tag_MaternalUncle => Get("FamilyBootstrap_Tag_MaternalUncle");
    public static string FamilyBootstrap_Tag_MaternalAunt => Get("FamilyBootstrap_Tag_MaternalAunt");
    public static string FamilyBootstrap_Tag_FatherInLaw => Get("FamilyBootstrap_Tag_FatherInLaw");
    public static string FamilyBootstrap_Tag_MotherInLaw => Get("FamilyBootstrap_Tag_MotherInLaw");
    /// <summary>
    /// SpouseSiblings is followed directly by its singular Tag_ key, unlike the earlier groups
    /// where the tags are listed together.
    /// </summary>
    public static string FamilyBootstrap_SpouseSiblings => Get("FamilyBootstrap_SpouseSiblings");
    public static string FamilyBootstrap_Tag_SpouseSibling => Get("FamilyBootstrap_Tag_SpouseSibling");
    /// <summary>
    /// A new entry follows the same one-line form, passing its own name as the key to Get.
    /// </summary>
    public static string FamilyBootstrap_InputHint => Get("FamilyBootstrap_InputHint");
}
