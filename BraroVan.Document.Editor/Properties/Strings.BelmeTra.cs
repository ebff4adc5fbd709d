/*
 * Exposes read-only static string properties that each pass a literal key, spelled the same as the
 * property's own name, to Get and return its result, keeping no state of their own so every read
 * calls Get again.
 */
using System.Reflection;

namespace BraroVan.Document.Editor.Properties;

internal static partial class Strings
{

    /// <summary>
    /// Each key is a separate string literal rather than nameof, so renaming a property leaves its
    /// key unchanged, and a key edited by hand no longer matches its property name; keep both
    /// spellings in step when adding or changing an entry.
    /// </summary>
    public static string BelmeTra_Title => Get("BelmeTra_Title");
    public static string BelmeTra_LoginRequired => Get("BelmeTra_LoginRequired");
    public static string BelmeTra_SignIn => Get("BelmeTra_SignIn");
    public static string BelmeTra_SignOut => Get("BelmeTra_SignOut");
    public static string BelmeTra_PickFolder => Get("BelmeTra_PickFolder");
    /// <summary>
    /// A tooltip entry is its own key with "_Tooltip" appended to the base key, fetched by a
    /// separate Get call, so the button text and its tooltip can change independently.
    /// </summary>
    public static string BelmeTra_PickFolder_Tooltip => Get("BelmeTra_PickFolder_Tooltip");
    public static string BelmeTra_RefreshAlbums => Get("BelmeTra_RefreshAlbums");
    public static string BelmeTra_TargetAlbum => Get("BelmeTra_TargetAlbum");
    public static string BelmeTra_NoAlbumSelected => Get("BelmeTra_NoAlbumSelected");
    public static string BelmeTra_Upload => Get("BelmeTra_Upload");
    public static string BelmeTra_UploadAll => Get("BelmeTra_UploadAll");
    public static string BelmeTra_Cancel => Get("BelmeTra_Cancel");
    public static string BelmeTra_RemoveFromList => Get("BelmeTra_RemoveFromList");
    public static string BelmeTra_StartUploads => Get("BelmeTra_StartUploads");
    public static string BelmeTra_StopUploads => Get("BelmeTra_StopUploads");
    public static string BelmeTra_StartUploads_Tooltip => Get("BelmeTra_StartUploads_Tooltip");
    public static string BelmeTra_Queue_Selected => Get("BelmeTra_Queue_Selected");
    public static string BelmeTra_Queue_Selected_Tooltip => Get("BelmeTra_Queue_Selected_Tooltip");
    public static string BelmeTra_RetryFailed => Get("BelmeTra_RetryFailed");
    public static string BelmeTra_View_Details => Get("BelmeTra_View_Details");
    public static string BelmeTra_View_Thumbnails => Get("BelmeTra_View_Thumbnails");
    public static string BelmeTra_HideUploaded => Get("BelmeTra_HideUploaded");
    public static string BelmeTra_HideUploaded_Tooltip => Get("BelmeTra_HideUploaded_Tooltip");
    public static string BelmeTra_Mode_Upload => Get("BelmeTra_Mode_Upload");
    public static string BelmeTra_Mode_Browse => Get("BelmeTra_Mode_Browse");
    public static string BelmeTra_Mode_Toggle_Tooltip => Get("BelmeTra_Mode_Toggle_Tooltip");
    public static string BelmeTra_Album_New => Get("BelmeTra_Album_New");
    public static string BelmeTra_Album_Rename => Get("BelmeTra_Album_Rename");
    public static string BelmeTra_Album_Delete => Get("BelmeTra_Album_Delete");
    public static string BelmeTra_Album_Save => Get("BelmeTra_Album_Save");
    /// <summary>
    /// The "_Format" ending is only part of the key text; these getters fill no placeholders and
    /// return exactly what Get yields for the key, so any arguments must be supplied by whoever
    /// reads the property.
    /// </summary>
    public static string BelmeTra_Album_Delete_Confirm_Format => Get("BelmeTra_Album_Delete_Confirm_Format");
    public static string BelmeTra_Album_Delete_Failed_Format => Get("BelmeTra_Album_Delete_Failed_Format");
    public static string BelmeTra_Album_Rename_Failed_Format => Get("BelmeTra_Album_Rename_Failed_Format");
    public static string BelmeTra_Album_OpenHint => Get("BelmeTra_Album_OpenHint");
    public static string BelmeTra_BrowseAlbums_Header_Format => Get("BelmeTra_BrowseAlbums_Header_Format");
    public static string BelmeTra_BackToAlbums => Get("BelmeTra_BackToAlbums");
    public static string BelmeTra_LoadingPhotos_Format => Get("BelmeTra_LoadingPhotos_Format");
    public static string BelmeTra_LoadPhotos_Failed_Format => Get("BelmeTra_LoadPhotos_Failed_Format");
    public static string BelmeTra_AlbumPhotos_Header_Format => Get("BelmeTra_AlbumPhotos_Header_Format");
    public static string BelmeTra_Photo_Open => Get("BelmeTra_Photo_Open");
    public static string BelmeTra_Photo_SaveAs => Get("BelmeTra_Photo_SaveAs");
    public static string BelmeTra_Photo_MoveTo => Get("BelmeTra_Photo_MoveTo");
    public static string BelmeTra_Photo_MoveTo_Prompt => Get("BelmeTra_Photo_MoveTo_Prompt");
    public static string BelmeTra_Photo_Delete => Get("BelmeTra_Photo_Delete");
    public static string BelmeTra_Photo_Delete_Confirm_Format => Get("BelmeTra_Photo_Delete_Confirm_Format");
    public static string BelmeTra_Photo_Delete_PartialFail_Format => Get("BelmeTra_Photo_Delete_PartialFail_Format");
    public static string BelmeTra_Photo_Move_PartialFail_Format => Get("BelmeTra_Photo_Move_PartialFail_Format");
    public static string BelmeTra_Slideshow_Start => Get("BelmeTra_Slideshow_Start");
    public static string BelmeTra_Slideshow_Tooltip => Get("BelmeTra_Slideshow_Tooltip");
    public static string BelmeTra_Photo_StartSlideshow => Get("BelmeTra_Photo_StartSlideshow");
    public static string BelmeTra_Slideshow_Loading => Get("BelmeTra_Slideshow_Loading");
    /// <summary>
    /// Like the other getters, this one runs Get on every access because an expression-bodied
    /// property has no backing field; a caller that reads it in a loop repeats the lookup each
    /// time.
    /// </summary>
    public static string BelmeTra_Slideshow_Position_Format => Get("BelmeTra_Slideshow_Position_Format");
    public static string BelmeTra_Slideshow_Auto_Format => Get("BelmeTra_Slideshow_Auto_Format");
    public static string BelmeTra_Slideshow_Paused => Get("BelmeTra_Slideshow_Paused");
    public static string BelmeTra_AlbumShare_Button => Get("BelmeTra_AlbumShare_Button");
    public static string BelmeTra_AlbumShare_Tooltip => Get("BelmeTra_AlbumShare_Tooltip");
    public static string BelmeTra_AlbumShare_Title => Get("BelmeTra_AlbumShare_Title");
    public static string BelmeTra_AlbumShare_Header_Format => Get("BelmeTra_AlbumShare_Header_Format");
    public static string BelmeTra_AlbumShare_Private => Get("BelmeTra_AlbumShare_Private");
    public static string BelmeTra_AlbumShare_Public => Get("BelmeTra_AlbumShare_Public");
    public static string BelmeTra_AlbumShare_UrlLabel => Get("BelmeTra_AlbumShare_UrlLabel");
    public static string BelmeTra_AlbumShare_Copy => Get("BelmeTra_AlbumShare_Copy");
    public static string BelmeTra_AlbumShare_Failed_Format => Get("BelmeTra_AlbumShare_Failed_Format");
    public static string BelmeTra_Photo_Share => Get("BelmeTra_Photo_Share");
    public static string BelmeTra_PhotoShare_Title => Get("BelmeTra_PhotoShare_Title");
    public static string BelmeTra_PhotoShare_Header_Format => Get("BelmeTra_PhotoShare_Header_Format");
    public static string BelmeTra_PhotoShare_WayLabel => Get("BelmeTra_PhotoShare_WayLabel");
    public static string BelmeTra_PhotoShare_Way_Private => Get("BelmeTra_PhotoShare_Way_Private");
    public static string BelmeTra_PhotoShare_Way_Contacts => Get("BelmeTra_PhotoShare_Way_Contacts");
    public static string BelmeTra_PhotoShare_Way_Public => Get("BelmeTra_PhotoShare_Way_Public");
    public static string BelmeTra_PhotoShare_PickLabel => Get("BelmeTra_PhotoShare_PickLabel");
    public static string BelmeTra_PhotoShare_Loading => Get("BelmeTra_PhotoShare_Loading");
    public static string BelmeTra_PhotoShare_LoadedSummary_Format => Get("BelmeTra_PhotoShare_LoadedSummary_Format");
    public static string BelmeTra_PhotoShare_LoadFailed_Format => Get("BelmeTra_PhotoShare_LoadFailed_Format");
    public static string BelmeTra_PhotoShare_NoContactsSelected => Get("BelmeTra_PhotoShare_NoContactsSelected");
    public static string BelmeTra_PhotoShare_Failed_Format => Get("BelmeTra_PhotoShare_Failed_Format");
    public static string BelmeTra_PhotoShare_NoContactsYet => Get("BelmeTra_PhotoShare_NoContactsYet");
    public static string BelmeTra_PhotoShare_NoContactsYet_TreeHint => Get("BelmeTra_PhotoShare_NoContactsYet_TreeHint");
    public static string BelmeTra_SaveAs_Title => Get("BelmeTra_SaveAs_Title");
    public static string BelmeTra_SaveAs_FileLabel => Get("BelmeTra_SaveAs_FileLabel");
    public static string BelmeTra_SaveAs_FormatLabel => Get("BelmeTra_SaveAs_FormatLabel");
    public static string BelmeTra_SaveAs_SizeLabel => Get("BelmeTra_SaveAs_SizeLabel");
    public static string BelmeTra_SaveAs_Size_Original => Get("BelmeTra_SaveAs_Size_Original");
    public static string BelmeTra_SaveAs_LongEdgeSuffix => Get("BelmeTra_SaveAs_LongEdgeSuffix");
    public static string BelmeTra_SaveAs_QualityLabel => Get("BelmeTra_SaveAs_QualityLabel");
    public static string BelmeTra_SaveAs_RotationLabel => Get("BelmeTra_SaveAs_RotationLabel");
    public static string BelmeTra_SaveAs_OutputSize_Format => Get("BelmeTra_SaveAs_OutputSize_Format");
    public static string BelmeTra_SaveAs_EmptyDownload => Get("BelmeTra_SaveAs_EmptyDownload");
    public static string BelmeTra_Photo_EditBeforeUpload => Get("BelmeTra_Photo_EditBeforeUpload");
    public static string BelmeTra_EditBeforeUpload_Failed_Format => Get("BelmeTra_EditBeforeUpload_Failed_Format");
    public static string BelmeTra_EditBeforeUpload_Suffix => Get("BelmeTra_EditBeforeUpload_Suffix");
    public static string BelmeTra_ColumnFile => Get("BelmeTra_ColumnFile");
    public static string BelmeTra_ColumnSize => Get("BelmeTra_ColumnSize");
    public static string BelmeTra_ColumnStatus => Get("BelmeTra_ColumnStatus");
    public static string BelmeTra_ColumnError => Get("BelmeTra_ColumnError");
    /// <summary>
    /// The five state keys share the "BelmeTra_State_" prefix followed by the state word, so a new
    /// state needs its own property and key added here.
    /// </summary>
    public static string BelmeTra_State_Pending => Get("BelmeTra_State_Pending");
    public static string BelmeTra_State_Queued => Get("BelmeTra_State_Queued");
    public static string BelmeTra_State_Uploading => Get("BelmeTra_State_Uploading");
    public static string BelmeTra_State_Succeeded => Get("BelmeTra_State_Succeeded");
    public static string BelmeTra_State_Failed => Get("BelmeTra_State_Failed");
    /// <summary>
    /// The key ends in "StatusFormat" with no underscore before "Format", unlike the other
    /// "_Format" keys; code that builds keys from a suffix would not match this one.
    /// </summary>
    public static string BelmeTra_StatusFormat => Get("BelmeTra_StatusFormat");
    public static string BelmeTra_NoFolder => Get("BelmeTra_NoFolder");
    public static string BelmeTra_NoAlbumPicked => Get("BelmeTra_NoAlbumPicked");
    public static string BelmeTra_LoginTitle => Get("BelmeTra_LoginTitle");
    public static string BelmeTra_LoginInstructions => Get("BelmeTra_LoginInstructions");
    public static string BelmeTra_LoginAborted => Get("BelmeTra_LoginAborted");
    public static string BelmeTra_Server_Unreachable_Format => Get("BelmeTra_Server_Unreachable_Format");
    public static string BelmeTra_Albums_LoadError_Format => Get("BelmeTra_Albums_LoadError_Format");
    public static string BelmeTra_Albums_NewAlbum => Get("BelmeTra_Albums_NewAlbum");
    public static string BelmeTra_NewAlbum_Title => Get("BelmeTra_NewAlbum_Title");
    public static string BelmeTra_NewAlbum_Prompt => Get("BelmeTra_NewAlbum_Prompt");
    public static string BelmeTra_NewAlbum_CreateFailed_Format => Get("BelmeTra_NewAlbum_CreateFailed_Format");
    public static string BelmeTra_Settings => Get("BelmeTra_Settings");
    public static string BelmeTra_NewNode_Title => Get("BelmeTra_NewNode_Title");
    public static string BelmeTra_NewNode_TitlePrompt => Get("BelmeTra_NewNode_TitlePrompt");
    public static string BelmeTra_NewNode_DescriptionPrompt => Get("BelmeTra_NewNode_DescriptionPrompt");
    public static string BelmeTra_NewNode_Hint => Get("BelmeTra_NewNode_Hint");
    public static string BelmeTra_NewNode_OK => Get("BelmeTra_NewNode_OK");
    public static string BelmeTra_NewNode_TitleRequired => Get("BelmeTra_NewNode_TitleRequired");
    public static string BelmeTra_NewNode_DefaultName => Get("BelmeTra_NewNode_DefaultName");
    public static string BelmeTra_Login_UserLabel => Get("BelmeTra_Login_UserLabel");
    public static string BelmeTra_Login_PasswordLabel => Get("BelmeTra_Login_PasswordLabel");
    public static string BelmeTra_Login_ServerLabel => Get("BelmeTra_Login_ServerLabel");
    public static string BelmeTra_Login_UserRequired => Get("BelmeTra_Login_UserRequired");
    public static string BelmeTra_Login_PasswordRequired => Get("BelmeTra_Login_PasswordRequired");
    public static string BelmeTra_Login_InProgress => Get("BelmeTra_Login_InProgress");
    public static string BelmeTra_Login_InvalidCredentials => Get("BelmeTra_Login_InvalidCredentials");
    public static string BelmeTra_Login_NetworkError_Format => Get("BelmeTra_Login_NetworkError_Format");
    public static string BelmeTra_Login_UnknownError_Format => Get("BelmeTra_Login_UnknownError_Format");
    public static string BelmeTra_Login_SignedInAs_Format => Get("BelmeTra_Login_SignedInAs_Format");
    public static string BelmeTra_Login_SessionExpired => Get("BelmeTra_Login_SessionExpired");
    /// <summary>
    /// These last three keys start with "App_Menu_" instead of "BelmeTra_", which shows that the
    /// key is whatever literal each getter passes, not a prefix added for this group.
    /// </summary>
    public static string App_Menu_Account => Get("App_Menu_Account");
    public static string App_Menu_SignIn => Get("App_Menu_SignIn");
    public static string App_Menu_SignOut => Get("App_Menu_SignOut");
}
