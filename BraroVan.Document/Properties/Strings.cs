/*
 * Supplies localized interface text by looking up keys in the resources embedded under the base
 * name BraroVan.Document.Properties.Strings, using one ResourceManager built in the static
 * constructor and shared by every lookup. Get resolves a key for the calling thread's current UI
 * culture and falls back to the key text itself when the entry is absent or the lookup throws, so
 * a non-null key never comes back as null. TryGet runs the same lookup but reports absence as
 * null. The named properties are thin wrappers that call Get with a literal equal to their own
 * name on every read, so the text follows whatever UI culture is current at that moment rather
 * than the one active when the program started.
 */
namespace BraroVan.Document.Properties
{
    using System.Reflection;
    using System.Resources;
    /// <summary>
    /// Read-only strings from Strings.resx
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// Assigned once in the static constructor and shared by Get and TryGet. Being readonly, it
        /// cannot be replaced later, so every lookup in the process goes through this one manager
        /// and reuses whatever resources it has already loaded.
        /// </summary>
        private static readonly ResourceManager _rm;

        /// <summary>
        /// Runs exactly once, before the first access to any member of the class, so Get, TryGet
        /// and every property can rely on _rm already being set.
        /// </summary>
        static Strings()
        {
            // The base name must match the name under which the neutral resources are embedded in
            // the assembly returned here, and culture-specific text comes from satellite
            // assemblies resolved against that same assembly. If the name does not match, lookups
            // raise MissingManifestResourceException, which Get turns into the raw key and TryGet
            // turns into null.
            _rm = new ResourceManager("BraroVan.Document.Properties.Strings", typeof(Strings).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Resolves the key for the thread's CurrentUICulture. ResourceManager walks from that
        /// culture through its parent cultures to the neutral resources before giving up. Example:
        /// with the UI culture set to zh-CN and an entry present only in the neutral resources, the
        /// neutral text is returned. With no entry anywhere, GetString yields null and the key
        /// itself is returned. Get(null) makes GetString throw ArgumentNullException, which the
        /// catch turns into the key, which is null, so null is the result only for a null key.
        /// </summary>
        public static string Get(string key)
        {
            // The try covers resource loading as well as the lookup itself, because the manager
            // reads a culture's resources only when GetString first needs them.
            try
            {
                // Only a null result triggers the fallback. A missing entry therefore shows up as
                // the key text rather than as null in a caller, while an entry whose value is an
                // empty string is returned as empty, not replaced by the key.
                return _rm.GetString(key, System.Globalization.CultureInfo.CurrentUICulture) ?? key;
            }
            catch
            {
                // The bare catch absorbs every exception type, so a missing or unreadable resource
                // never reaches the interface. The caller sees the same result here as for a key
                // that simply has no entry.
                return key;
            }
        }

        /// <summary>Lookup a string; returns null when the key isn't in the
        /// catalog (rather than the raw key). The diagnostic surfaces need
        /// to tell "no mapping" apart from a key that's also a real value.</summary>
        public static string TryGet(string key)
        {
            // Null and empty keys are answered with null before the manager is consulted, so a
            // blank key always reads as having no mapping. Get, by contrast, hands such keys
            // straight to GetString.
            if (string.IsNullOrEmpty(key)) return null;
            try
            {
                // There is no fallback here. A missing entry gives null, while an entry whose
                // value is empty gives an empty string. Callers that need to tell the two apart
                // must compare against null rather than use IsNullOrEmpty.
                return _rm.GetString(key, System.Globalization.CultureInfo.CurrentUICulture);
            }
            catch
            {
                // A failure while loading or reading the resources collapses into the same null as
                // a missing key, so a null from TryGet means only that no text could be obtained,
                // not specifically that the catalog lacks the key.
                return null;
            }
        }

        /// <summary>
        /// Like every wrapper below, this calls Get with a literal equal to its own name. It
        /// therefore never returns null: the result is either the resource text or the literal
        /// 'LanguageChange_Title' when no resources hold that entry.
        /// </summary>
        public static string LanguageChange_Title
        {
            get
            {
                return Get("LanguageChange_Title");
            }
        }

        /// <summary>
        /// Looked up afresh on each read under the current UI culture. If the UI culture of the
        /// calling thread changes before this is read, the text comes back in the new language
        /// rather than the one active when the change began.
        /// </summary>
        public static string LanguageChange_RestartPrompt
        {
            get
            {
                return Get("LanguageChange_RestartPrompt");
            }
        }

        /// <summary>
        /// If a caller uses this as a string.Format pattern, a missing entry degrades to
        /// 'Update_Ready_Format' alone, because the key contains no braces and the supplied
        /// arguments are silently ignored.
        /// </summary>
        public static string Update_Ready_Format
        {
            get
            {
                return Get("Update_Ready_Format");
            }
        }

        /// <summary>
        /// Resolved independently of Update_Ready_Format even though the two keys look alike. When
        /// a culture translates one but not the other, one result is localized and the other is the
        /// raw key.
        /// </summary>
        public static string Plugin_Update_Ready_Format
        {
            get
            {
                return Get("Plugin_Update_Ready_Format");
            }
        }

        /// <summary>
        /// Get absorbs any exception from the lookup, so reading this even when the resources
        /// cannot be found yields 'Plugin_Install_Restart_Confirm' instead of throwing.
        /// </summary>
        public static string Plugin_Install_Restart_Confirm
        {
            get
            {
                return Get("Plugin_Install_Restart_Confirm");
            }
        }

        /// <summary>
        /// Read separately from Update_Restart_Confirm. A culture that translates one of these keys
        /// but not the other produces a pair where one half is localized and the other half is the
        /// raw key.
        /// </summary>
        public static string Update_Restart_Title
        {
            get
            {
                return Get("Update_Restart_Title");
            }
        }

        public static string Update_Restart_Confirm
        {
            get
            {
                return Get("Update_Restart_Confirm");
            }
        }

        /// <summary>
        /// Any caption built from this value keeps the text read at that moment. Changing the UI
        /// culture afterwards has no effect on it until the property is read again.
        /// </summary>
        public static string Menu_CheckUpdates
        {
            get
            {
                return Get("Menu_CheckUpdates");
            }
        }

        /// <summary>
        /// Worked case: with no entry, string.Format(Update_None_Format, v) returns the text
        /// 'Update_None_Format' unchanged, and v does not appear anywhere in the output.
        /// </summary>
        public static string Update_None_Format
        {
            get
            {
                return Get("Update_None_Format");
            }
        }

        /// <summary>
        /// Get only guards the lookup, not any later formatting of its result. A translated pattern
        /// that refers to more placeholders than a caller supplies makes string.Format throw
        /// FormatException.
        /// </summary>
        public static string Update_Available_Confirm_Format
        {
            get
            {
                return Get("Update_Available_Confirm_Format");
            }
        }

        /// <summary>
        /// The lookup uses the calling thread's CurrentUICulture, so a read on a worker thread
        /// whose UI culture differs from the main thread's returns text in that thread's language.
        /// </summary>
        public static string Update_Downloaded_Confirm_Format
        {
            get
            {
                return Get("Update_Downloaded_Confirm_Format");
            }
        }

        /// <summary>
        /// The key literal matches the property name but is not tied to it. Renaming the property
        /// leaves the lookup on 'Update_NotInstalledBuild', while changing the literal needs a
        /// matching resource entry under the new name.
        /// </summary>
        public static string Update_NotInstalledBuild
        {
            get
            {
                return Get("Update_NotInstalledBuild");
            }
        }

        /// <summary>
        /// For a UI culture such as fr-FR with no entry of its own, the lookup tries fr and then
        /// the neutral resources. The key text appears only when none of these hold
        /// 'Update_ManagedByStore'.
        /// </summary>
        public static string Update_ManagedByStore
        {
            get
            {
                return Get("Update_ManagedByStore");
            }
        }

        /// <summary>
        /// A culture without its own translation sees the neutral wording, not the key. The literal
        /// 'Plugin_Update_Apply_Confirm_Format' appears only when no resources at all contain that
        /// entry.
        /// </summary>
        public static string Plugin_Update_Apply_Confirm_Format
        {
            get
            {
                return Get("Plugin_Update_Apply_Confirm_Format");
            }
        }

        /// <summary>
        /// HubNetSetup_Title, HubNetSetup_Prompt and HubNetSetup_Failed are three separate lookups.
        /// Nothing keeps them in one language when the resources for a culture are incomplete.
        /// </summary>
        public static string HubNetSetup_Title
        {
            get
            {
                return Get("HubNetSetup_Title");
            }
        }

        public static string HubNetSetup_Prompt
        {
            get
            {
                return Get("HubNetSetup_Prompt");
            }
        }

        public static string HubNetSetup_Failed
        {
            get
            {
                return Get("HubNetSetup_Failed");
            }
        }

        /// <summary>
        /// Never null: Get receives the non-null literal 'Share_SelectFileFirst', so the result is
        /// either the resource text or that literal.
        /// </summary>
        public static string Share_SelectFileFirst
        {
            get
            {
                return Get("Share_SelectFileFirst");
            }
        }

        public static string Share_NoSharedFiles
        {
            get
            {
                return Get("Share_NoSharedFiles");
            }
        }

        /// <summary>
        /// Each read costs a resource lookup rather than a field read. Code that reads this
        /// repeatedly, for example inside a loop, repeats the culture resolution every time.
        /// </summary>
        public static string Share_PickFileTitle
        {
            get
            {
                return Get("Share_PickFileTitle");
            }
        }

        public static string Share_SendToPerson
        {
            get
            {
                return Get("Share_SendToPerson");
            }
        }

        /// <summary>
        /// The lookup uses CurrentUICulture, not CurrentCulture, so regional number and date
        /// settings have no influence on which language this text comes from.
        /// </summary>
        public static string Share_PickPersonTitle
        {
            get
            {
                return Get("Share_PickPersonTitle");
            }
        }

        /// <summary>
        /// If the resource entry exists but holds an empty string, this returns empty rather than
        /// 'Share_NoPeers', because Get only substitutes the key for a null result.
        /// </summary>
        public static string Share_NoPeers
        {
            get
            {
                return Get("Share_NoPeers");
            }
        }

        public static string Share_OpenAirChat
        {
            get
            {
                return Get("Share_OpenAirChat");
            }
        }

        /// <summary>
        /// If this is used as a format pattern and the entry is absent, the output is just
        /// 'Share_SentToPerson_Format', with none of the supplied arguments inserted.
        /// </summary>
        public static string Share_SentToPerson_Format
        {
            get
            {
                return Get("Share_SentToPerson_Format");
            }
        }

        /// <summary>
        /// Worked case: with the entry missing, formatting this with a count of 3 still produces
        /// 'Share_SharedWithCount_Format', and the 3 is dropped from the output.
        /// </summary>
        public static string Share_SharedWithCount_Format
        {
            get
            {
                return Get("Share_SharedWithCount_Format");
            }
        }

        public static string Share_EveryoneOnline
        {
            get
            {
                return Get("Share_EveryoneOnline");
            }
        }

        /// <summary>
        /// This key is distinct from HubNetSetup_Title, so a translation added for one of them does
        /// not cover the other.
        /// </summary>
        public static string ShareNetSetup_Title
        {
            get
            {
                return Get("ShareNetSetup_Title");
            }
        }

        public static string ShareNetSetup_Prompt
        {
            get
            {
                return Get("ShareNetSetup_Prompt");
            }
        }

        public static string ShareNetSetup_Failed
        {
            get
            {
                return Get("ShareNetSetup_Failed");
            }
        }

        /// <summary>
        /// Resolved at the moment of the read. A label created from this under one culture keeps
        /// that language even after the UI culture of the thread is switched.
        /// </summary>
        public static string SharedWithMe_Node
        {
            get
            {
                return Get("SharedWithMe_Node");
            }
        }

        public static string SharedWithMe_Open
        {
            get
            {
                return Get("SharedWithMe_Open");
            }
        }

        public static string SharedWithMe_Remove
        {
            get
            {
                return Get("SharedWithMe_Remove");
            }
        }

        public static string SharedWithMe_Refresh
        {
            get
            {
                return Get("SharedWithMe_Refresh");
            }
        }

        /// <summary>
        /// This goes through Get, so an unmapped key shows as 'ShareDiag_NoAddress'. Callers that
        /// must detect a missing mapping need TryGet with the same key instead.
        /// </summary>
        public static string ShareDiag_NoAddress
        {
            get
            {
                return Get("ShareDiag_NoAddress");
            }
        }

        /// <summary>
        /// If a caller formats this and the translated text names a placeholder index beyond the
        /// arguments passed, string.Format throws FormatException after Get has already returned
        /// successfully.
        /// </summary>
        public static string ShareDiag_Unreachable_Format
        {
            get
            {
                return Get("ShareDiag_Unreachable_Format");
            }
        }

        public static string ShareDiag_NotFound
        {
            get
            {
                return Get("ShareDiag_NotFound");
            }
        }

        /// <summary>
        /// Because of the fallback in Get, an unmapped entry shows the literal
        /// 'ShareDiag_ReachableRetry' rather than an empty message.
        /// </summary>
        public static string ShareDiag_ReachableRetry
        {
            get
            {
                return Get("ShareDiag_ReachableRetry");
            }
        }

        /// <summary>
        /// If the entry is absent and this is used as a pattern, string.Format returns
        /// 'ShareDiag_Unknown_Format' and discards the details passed to it.
        /// </summary>
        public static string ShareDiag_Unknown_Format
        {
            get
            {
                return Get("ShareDiag_Unknown_Format");
            }
        }

        /// <summary>
        /// The resource key lookup is case-sensitive as ResourceManager uses it here, so the
        /// resources must spell 'Share_ReviewOnlyTitle' exactly this way for the entry to be found.
        /// </summary>
        public static string Share_ReviewOnlyTitle
        {
            get
            {
                return Get("Share_ReviewOnlyTitle");
            }
        }

        public static string Share_ReviewOnly_NoSave
        {
            get
            {
                return Get("Share_ReviewOnly_NoSave");
            }
        }

        /// <summary>
        /// Looked up in the current UI culture, with a walk to parent cultures and then the neutral
        /// resources before Get falls back to the key.
        /// </summary>
        public static string Share_EditableHint
        {
            get
            {
                return Get("Share_EditableHint");
            }
        }

        /// <summary>
        /// A menu caption taken from this keeps its text from the moment it was read; switching
        /// language later needs a fresh read.
        /// </summary>
        public static string DisplayName_MenuItem
        {
            get
            {
                return Get("DisplayName_MenuItem");
            }
        }

        public static string DisplayName_Prompt
        {
            get
            {
                return Get("DisplayName_Prompt");
            }
        }

        /// <summary>
        /// An empty-string entry is returned as empty here, since only a null lookup result makes
        /// Get substitute 'DisplayName_Saved'.
        /// </summary>
        public static string DisplayName_Saved
        {
            get
            {
                return Get("DisplayName_Saved");
            }
        }

        /// <summary>
        /// History_MenuItem and History_Title are separate keys, so the entry point and the title
        /// can end up in different languages when a culture lacks one of them.
        /// </summary>
        public static string History_MenuItem
        {
            get
            {
                return Get("History_MenuItem");
            }
        }

        public static string History_Title
        {
            get
            {
                return Get("History_Title");
            }
        }

        /// <summary>
        /// History_Col_When, History_Col_Editor and History_Col_Size are separate keys. A culture
        /// missing one shows that single header as its key while the others translate.
        /// </summary>
        public static string History_Col_When
        {
            get
            {
                return Get("History_Col_When");
            }
        }

        public static string History_Col_Editor
        {
            get
            {
                return Get("History_Col_Editor");
            }
        }

        public static string History_Col_Size
        {
            get
            {
                return Get("History_Col_Size");
            }
        }

        /// <summary>
        /// Because the lookup runs on every read, code comparing a stored copy of this text against
        /// a fresh read can see a mismatch after the UI culture changes.
        /// </summary>
        public static string History_Current
        {
            get
            {
                return Get("History_Current");
            }
        }

        public static string History_Compare
        {
            get
            {
                return Get("History_Compare");
            }
        }

        public static string History_Restore
        {
            get
            {
                return Get("History_Restore");
            }
        }

        public static string History_Close
        {
            get
            {
                return Get("History_Close");
            }
        }

        /// <summary>
        /// If loading the resources throws for any reason, Get catches it and this property yields
        /// 'History_BinaryNote' instead of raising an error.
        /// </summary>
        public static string History_BinaryNote
        {
            get
            {
                return Get("History_BinaryNote");
            }
        }

        /// <summary>
        /// Kept apart from History_RestoreDone and History_RestoreFailed. Each of the three
        /// resolves separately, with its own fallback to its own key.
        /// </summary>
        public static string History_RestoreConfirm
        {
            get
            {
                return Get("History_RestoreConfirm");
            }
        }

        public static string History_RestoreDone
        {
            get
            {
                return Get("History_RestoreDone");
            }
        }

        /// <summary>
        /// Resolved through Get, so even when the resources cannot be read at all the result is the
        /// non-null text 'History_RestoreFailed'.
        /// </summary>
        public static string History_RestoreFailed
        {
            get
            {
                return Get("History_RestoreFailed");
            }
        }

        /// <summary>
        /// When the entry is missing, callers receive 'History_None', a non-empty string, so a
        /// check such as IsNullOrEmpty on the result cannot detect the absence.
        /// </summary>
        public static string History_None
        {
            get
            {
                return Get("History_None");
            }
        }

        /// <summary>
        /// The key must exist in the neutral resources for cultures without their own satellite
        /// entry. Otherwise every such culture sees 'Backup_FileNow'.
        /// </summary>
        public static string Backup_FileNow
        {
            get
            {
                return Get("Backup_FileNow");
            }
        }

        public static string Restore_FileNow
        {
            get
            {
                return Get("Restore_FileNow");
            }
        }

        public static string Rename_MenuItem
        {
            get
            {
                return Get("Rename_MenuItem");
            }
        }

        public static string Rename_Title
        {
            get
            {
                return Get("Rename_Title");
            }
        }

        /// <summary>
        /// Uses the thread's UI culture at the moment of the read, not the culture in effect when
        /// the class was first touched.
        /// </summary>
        public static string Rename_Exists
        {
            get
            {
                return Get("Rename_Exists");
            }
        }

        /// <summary>
        /// If used as a pattern with the entry absent, the output is only 'Rename_Failed_Format',
        /// so any error detail passed as an argument is lost from the text shown.
        /// </summary>
        public static string Rename_Failed_Format
        {
            get
            {
                return Get("Rename_Failed_Format");
            }
        }

        public static string Backup_Status_MenuItem
        {
            get
            {
                return Get("Backup_Status_MenuItem");
            }
        }

        /// <summary>
        /// Backup_Status_Title is looked up independently of the column keys that follow it, so a
        /// partly translated culture can mix languages across them.
        /// </summary>
        public static string Backup_Status_Title
        {
            get
            {
                return Get("Backup_Status_Title");
            }
        }

        public static string Backup_Col_File
        {
            get
            {
                return Get("Backup_Col_File");
            }
        }

        public static string Backup_Col_State
        {
            get
            {
                return Get("Backup_Col_State");
            }
        }

        public static string Backup_Col_When
        {
            get
            {
                return Get("Backup_Col_When");
            }
        }

        public static string Backup_Col_Detail
        {
            get
            {
                return Get("Backup_Col_Detail");
            }
        }

        public static string Backup_BackUpAll
        {
            get
            {
                return Get("Backup_BackUpAll");
            }
        }

        public static string Backup_Refresh
        {
            get
            {
                return Get("Backup_Refresh");
            }
        }

        /// <summary>
        /// Backup_State_Pending and Backup_State_Error are two independent lookups. If a caller
        /// compares displayed state text against either value, both sides must be read under the
        /// same UI culture for the comparison to hold.
        /// </summary>
        public static string Backup_State_Pending
        {
            get
            {
                return Get("Backup_State_Pending");
            }
        }

        public static string Backup_State_Error
        {
            get
            {
                return Get("Backup_State_Error");
            }
        }

        /// <summary>
        /// If this is formatted with several counts while the entry is missing, the result is
        /// 'Backup_Summary_Format' and none of the counts appear.
        /// </summary>
        public static string Backup_Summary_Format
        {
            get
            {
                return Get("Backup_Summary_Format");
            }
        }

        /// <summary>
        /// A translated pattern whose placeholders outnumber the arguments a caller passes makes
        /// string.Format throw FormatException; Get itself never throws.
        /// </summary>
        public static string Backup_Last_Format
        {
            get
            {
                return Get("Backup_Last_Format");
            }
        }

        public static string Backup_NotSignedIn
        {
            get
            {
                return Get("Backup_NotSignedIn");
            }
        }

        /// <summary>
        /// Backup_NotSignedIn and Backup_NeedSignIn resolve from different keys, so a translation
        /// for one leaves the other on its own fallback.
        /// </summary>
        public static string Backup_NeedSignIn
        {
            get
            {
                return Get("Backup_NeedSignIn");
            }
        }

        /// <summary>
        /// Goes through Get like every property here, so the result can be the literal
        /// 'Backup_Kicked' but never null.
        /// </summary>
        public static string Backup_Kicked
        {
            get
            {
                return Get("Backup_Kicked");
            }
        }

        public static string Share_AllowEditingCheck
        {
            get
            {
                return Get("Share_AllowEditingCheck");
            }
        }

        /// <summary>
        /// A missing entry used as a pattern yields 'Share_SavedBack_Format' with the arguments
        /// ignored, because the key contains no braces.
        /// </summary>
        public static string Share_SavedBack_Format
        {
            get
            {
                return Get("Share_SavedBack_Format");
            }
        }

        public static string Share_SaveBackFailed
        {
            get
            {
                return Get("Share_SaveBackFailed");
            }
        }

        public static string PluginManager_Col_Available
        {
            get
            {
                return Get("PluginManager_Col_Available");
            }
        }

        public static string PluginManager_UpgradeBtn
        {
            get
            {
                return Get("PluginManager_UpgradeBtn");
            }
        }

        public static string PluginManager_StartTrial
        {
            get
            {
                return Get("PluginManager_StartTrial");
            }
        }

        /// <summary>
        /// If this serves as a format pattern, the placeholders in each culture's translation must
        /// match the arguments supplied, or string.Format throws FormatException.
        /// </summary>
        public static string PluginManager_UpgradeConfirm_Format
        {
            get
            {
                return Get("PluginManager_UpgradeConfirm_Format");
            }
        }

        /// <summary>
        /// The lookup is plain text retrieval. This property reads a resource string and makes no
        /// decision about whether anything is actually disabled.
        /// </summary>
        public static string PluginManager_Status_DisabledByServer
        {
            get
            {
                return Get("PluginManager_Status_DisabledByServer");
            }
        }

        /// <summary>
        /// Resolved in the current UI culture, so the label for English is written in whatever
        /// language is active now, not necessarily in English.
        /// </summary>
        public static string Language_English_Display
        {
            get
            {
                return Get("Language_English_Display");
            }
        }

        /// <summary>
        /// Like Language_English_Display, the name of this language comes out in the current UI
        /// culture. After a switch, a fresh read is needed for the label to change.
        /// </summary>
        public static string Language_Chinese_Display
        {
            get
            {
                return Get("Language_Chinese_Display");
            }
        }

        /// <summary>
        /// DataLocation_Title and DataLocation_Prompt resolve separately, each with its own
        /// fallback to its own key.
        /// </summary>
        public static string DataLocation_Title
        {
            get
            {
                return Get("DataLocation_Title");
            }
        }

        public static string DataLocation_Prompt
        {
            get
            {
                return Get("DataLocation_Prompt");
            }
        }

        /// <summary>
        /// With the entry missing and a path supplied as an argument, string.Format returns
        /// 'DataLocation_Recommended_Format', so the path does not appear in the output.
        /// </summary>
        public static string DataLocation_Recommended_Format
        {
            get
            {
                return Get("DataLocation_Recommended_Format");
            }
        }

        public static string DataLocation_Custom
        {
            get
            {
                return Get("DataLocation_Custom");
            }
        }

        public static string DataLocation_BrowseBtn
        {
            get
            {
                return Get("DataLocation_BrowseBtn");
            }
        }

        /// <summary>
        /// A button caption read once keeps its language. Reading the property again after a
        /// culture switch is what picks up the new text.
        /// </summary>
        public static string DataLocation_ContinueBtn
        {
            get
            {
                return Get("DataLocation_ContinueBtn");
            }
        }

        public static string DataLocation_CancelBtn
        {
            get
            {
                return Get("DataLocation_CancelBtn");
            }
        }

        public static string DataLocation_Note
        {
            get
            {
                return Get("DataLocation_Note");
            }
        }

        public static string DataLocation_BrowseDescription
        {
            get
            {
                return Get("DataLocation_BrowseDescription");
            }
        }

        /// <summary>
        /// The result is non-null in every case: either the translated text or
        /// 'DataLocation_PathInvalid'.
        /// </summary>
        public static string DataLocation_PathInvalid
        {
            get
            {
                return Get("DataLocation_PathInvalid");
            }
        }

        /// <summary>
        /// Only the lookup is protected. If a caller formats this with an error message and the
        /// translation expects more placeholders than that, FormatException escapes from the
        /// formatting call.
        /// </summary>
        public static string DataLocation_CannotCreate_Format
        {
            get
            {
                return Get("DataLocation_CannotCreate_Format");
            }
        }

        /// <summary>
        /// DataLocation_RequiredOnExit_Title and its message counterpart are looked up separately
        /// and can fall back independently of each other.
        /// </summary>
        public static string DataLocation_RequiredOnExit_Title
        {
            get
            {
                return Get("DataLocation_RequiredOnExit_Title");
            }
        }

        public static string DataLocation_RequiredOnExit_Message
        {
            get
            {
                return Get("DataLocation_RequiredOnExit_Message");
            }
        }

        /// <summary>
        /// A menu caption built from this keeps the text read at build time; a later language
        /// change shows only after the caption is read again.
        /// </summary>
        public static string AiBootstrap_MenuItem
        {
            get
            {
                return Get("AiBootstrap_MenuItem");
            }
        }

        public static string AiBootstrap_Title
        {
            get
            {
                return Get("AiBootstrap_Title");
            }
        }

        public static string AiBootstrap_FolderTypeLabel
        {
            get
            {
                return Get("AiBootstrap_FolderTypeLabel");
            }
        }

        public static string AiBootstrap_NameLabel
        {
            get
            {
                return Get("AiBootstrap_NameLabel");
            }
        }

        public static string AiBootstrap_DescLabel
        {
            get
            {
                return Get("AiBootstrap_DescLabel");
            }
        }

        public static string AiBootstrap_PromptLabel
        {
            get
            {
                return Get("AiBootstrap_PromptLabel");
            }
        }

        public static string AiBootstrap_ExamplesLabel
        {
            get
            {
                return Get("AiBootstrap_ExamplesLabel");
            }
        }

        /// <summary>
        /// The lookup is case-sensitive here, so 'AiBootstrap_GenerateBtn' must match the resource
        /// name exactly, including capitalization.
        /// </summary>
        public static string AiBootstrap_GenerateBtn
        {
            get
            {
                return Get("AiBootstrap_GenerateBtn");
            }
        }

        public static string AiBootstrap_PreviewLabel
        {
            get
            {
                return Get("AiBootstrap_PreviewLabel");
            }
        }

        public static string AiBootstrap_ConfirmBtn
        {
            get
            {
                return Get("AiBootstrap_ConfirmBtn");
            }
        }

        public static string AiBootstrap_CancelBtn
        {
            get
            {
                return Get("AiBootstrap_CancelBtn");
            }
        }

        /// <summary>
        /// Read under the calling thread's UI culture. If set from a worker thread whose UI culture
        /// differs from the main thread's, the text can come out in another language.
        /// </summary>
        public static string AiBootstrap_Generating
        {
            get
            {
                return Get("AiBootstrap_Generating");
            }
        }

        public static string AiBootstrap_NoPlugins_Message
        {
            get
            {
                return Get("AiBootstrap_NoPlugins_Message");
            }
        }

        /// <summary>
        /// Even with the resources missing, callers get 'AiBootstrap_NameEmpty_Message' back, so
        /// they never need a null check on this property.
        /// </summary>
        public static string AiBootstrap_NameEmpty_Message
        {
            get
            {
                return Get("AiBootstrap_NameEmpty_Message");
            }
        }

        public static string AiBootstrap_PromptEmpty_Message
        {
            get
            {
                return Get("AiBootstrap_PromptEmpty_Message");
            }
        }

        public static string AiBootstrap_NoResult_Message
        {
            get
            {
                return Get("AiBootstrap_NoResult_Message");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, this yields 'AiBootstrap_ApplyFailed_Format' and
        /// drops the failure detail passed as an argument.
        /// </summary>
        public static string AiBootstrap_ApplyFailed_Format
        {
            get
            {
                return Get("AiBootstrap_ApplyFailed_Format");
            }
        }

        /// <summary>
        /// AiBootstrap_Success_Format and AiBootstrap_ApplyFailed_Format are separate keys, so a
        /// culture may translate one outcome and not the other.
        /// </summary>
        public static string AiBootstrap_Success_Format
        {
            get
            {
                return Get("AiBootstrap_Success_Format");
            }
        }

        /// <summary>
        /// If a caller joins this value with other text, a missing entry places
        /// 'AiBootstrap_ErrorPrefix' literally at the front. Nothing here adds a separator or trims
        /// whitespace.
        /// </summary>
        public static string AiBootstrap_ErrorPrefix
        {
            get
            {
                return Get("AiBootstrap_ErrorPrefix");
            }
        }

        /// <summary>
        /// The result is fetched on every read, so a folder prompt shows the language active at
        /// that read.
        /// </summary>
        public static string Folder_SelectRootDescription
        {
            get
            {
                return Get("Folder_SelectRootDescription");
            }
        }

        public static string Folder_InvalidName_Title
        {
            get
            {
                return Get("Folder_InvalidName_Title");
            }
        }

        /// <summary>
        /// An entry present but empty gives an empty message, not the key, because Get replaces
        /// only a null lookup result.
        /// </summary>
        public static string Folder_InvalidName_Message
        {
            get
            {
                return Get("Folder_InvalidName_Message");
            }
        }

        /// <summary>
        /// SaveSuccess_Title and SaveSuccess_HardDisk_Title are different keys, so translating one
        /// does not cover the other.
        /// </summary>
        public static string SaveSuccess_Title
        {
            get
            {
                return Get("SaveSuccess_Title");
            }
        }

        public static string SaveSuccess_Message
        {
            get
            {
                return Get("SaveSuccess_Message");
            }
        }

        /// <summary>
        /// If this text is stored as a name, the stored value depends on the UI culture at that
        /// moment. A later read under another culture returns different text, so comparisons
        /// between the two will not match.
        /// </summary>
        public static string Notes_RootFolder
        {
            get
            {
                return Get("Notes_RootFolder");
            }
        }

        /// <summary>
        /// Resolved like every other wrapper, through the parent-culture chain to the neutral
        /// resources before Get falls back to 'AfterTitle'.
        /// </summary>
        public static string AfterTitle
        {
            get
            {
                return Get("AfterTitle");
            }
        }

        /// <summary>
        /// Connect_Failed_Title and Connect_Failed_Message are independent lookups, each falling
        /// back to its own key.
        /// </summary>
        public static string Connect_Failed_Title
        {
            get
            {
                return Get("Connect_Failed_Title");
            }
        }

        public static string Connect_Failed_Message
        {
            get
            {
                return Get("Connect_Failed_Message");
            }
        }

        /// <summary>
        /// The message and its paired title are read separately, so a half-translated culture can
        /// show one localized and one raw key.
        /// </summary>
        public static string SaveFile_PromptModified_Message
        {
            get
            {
                return Get("SaveFile_PromptModified_Message");
            }
        }

        public static string SaveFile_PromptModified_Title
        {
            get
            {
                return Get("SaveFile_PromptModified_Title");
            }
        }

        /// <summary>
        /// If the resources cannot be loaded at all, this yields 'Hint_Title' rather than throwing,
        /// because Get catches every exception.
        /// </summary>
        public static string Hint_Title
        {
            get
            {
                return Get("Hint_Title");
            }
        }

        /// <summary>
        /// Player_Mp4, Player_Windows and the other player labels resolve from separate keys and
        /// never share a fallback.
        /// </summary>
        public static string Player_Mp4
        {
            get
            {
                return Get("Player_Mp4");
            }
        }

        public static string Player_QQ
        {
            get
            {
                return Get("Player_QQ");
            }
        }

        public static string Player_Windows
        {
            get
            {
                return Get("Player_Windows");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, this produces 'Player_NotInstalled_Format' and
        /// discards the player name supplied as an argument.
        /// </summary>
        public static string Player_NotInstalled_Format
        {
            get
            {
                return Get("Player_NotInstalled_Format");
            }
        }

        /// <summary>
        /// Resolved under CurrentUICulture at the time of reading, independent of any culture used
        /// when a save happened.
        /// </summary>
        public static string SaveSuccess_HardDisk_Title
        {
            get
            {
                return Get("SaveSuccess_HardDisk_Title");
            }
        }

        public static string SaveSuccess_HardDisk_Message
        {
            get
            {
                return Get("SaveSuccess_HardDisk_Message");
            }
        }

        /// <summary>
        /// A generic title read through Get. Code that stores it keeps that language until it reads
        /// the property again.
        /// </summary>
        public static string Confirm_Title
        {
            get
            {
                return Get("Confirm_Title");
            }
        }

        /// <summary>
        /// When the entry is absent, callers receive the text 'SaveFile_Overwrite_Message' verbatim
        /// in place of the question.
        /// </summary>
        public static string SaveFile_Overwrite_Message
        {
            get
            {
                return Get("SaveFile_Overwrite_Message");
            }
        }

        public static string SaveFile_Error_Title
        {
            get
            {
                return Get("SaveFile_Error_Title");
            }
        }

        /// <summary>
        /// SaveFile_Error_Message resolves separately from SaveFile_Error_Title, with separate
        /// fallbacks.
        /// </summary>
        public static string SaveFile_Error_Message
        {
            get
            {
                return Get("SaveFile_Error_Message");
            }
        }

        /// <summary>
        /// Each read repeats the lookup, so a loading text refreshed repeatedly follows a culture
        /// change without extra code.
        /// </summary>
        public static string Import_Loading_Message
        {
            get
            {
                return Get("Import_Loading_Message");
            }
        }

        public static string Import_ChooseFolder_Description
        {
            get
            {
                return Get("Import_ChooseFolder_Description");
            }
        }

        /// <summary>
        /// If the translated pattern references an index past the supplied arguments, string.Format
        /// throws FormatException; Get cannot prevent that.
        /// </summary>
        public static string Import_Confirm_Format
        {
            get
            {
                return Get("Import_Confirm_Format");
            }
        }

        /// <summary>
        /// Import_FolderProgress_Label, Prog_FolderProgress and ImportMessage_FolderProgress are
        /// three different keys, so a translation for one leaves the others untouched.
        /// </summary>
        public static string Import_FolderProgress_Label
        {
            get
            {
                return Get("Import_FolderProgress_Label");
            }
        }

        public static string Import_FileCount_Label
        {
            get
            {
                return Get("Import_FileCount_Label");
            }
        }

        public static string Import_FolderCount_Label
        {
            get
            {
                return Get("Import_FolderCount_Label");
            }
        }

        /// <summary>
        /// Never null, whatever the state of the resources, because Get returns the literal
        /// 'Import_InProgress_Message' on any failure.
        /// </summary>
        public static string Import_InProgress_Message
        {
            get
            {
                return Get("Import_InProgress_Message");
            }
        }

        public static string Import_Counting_Message
        {
            get
            {
                return Get("Import_Counting_Message");
            }
        }

        /// <summary>
        /// Read under the thread's UI culture, which on a first start is whatever culture the
        /// thread began with unless code changes it before this read.
        /// </summary>
        public static string FirstRun_Title
        {
            get
            {
                return Get("FirstRun_Title");
            }
        }

        public static string FirstRun_Welcome
        {
            get
            {
                return Get("FirstRun_Welcome");
            }
        }

        public static string FirstRun_Intro
        {
            get
            {
                return Get("FirstRun_Intro");
            }
        }

        public static string FirstRun_ProjectNameLabel
        {
            get
            {
                return Get("FirstRun_ProjectNameLabel");
            }
        }

        /// <summary>
        /// If this is used as the initial value of a name, that value is fixed in the language
        /// active at the read; a later language change leaves the already-chosen name as it was.
        /// </summary>
        public static string FirstRun_DefaultProjectName
        {
            get
            {
                return Get("FirstRun_DefaultProjectName");
            }
        }

        public static string FirstRun_FoldersHeader
        {
            get
            {
                return Get("FirstRun_FoldersHeader");
            }
        }

        /// <summary>
        /// An empty resource value gives an empty string here, not 'FirstRun_LinkReassurance'.
        /// </summary>
        public static string FirstRun_LinkReassurance
        {
            get
            {
                return Get("FirstRun_LinkReassurance");
            }
        }

        public static string FirstRun_MyDocuments
        {
            get
            {
                return Get("FirstRun_MyDocuments");
            }
        }

        public static string FirstRun_MyPictures
        {
            get
            {
                return Get("FirstRun_MyPictures");
            }
        }

        public static string FirstRun_BookmarksFolder
        {
            get
            {
                return Get("FirstRun_BookmarksFolder");
            }
        }

        public static string FirstRun_Chrome
        {
            get
            {
                return Get("FirstRun_Chrome");
            }
        }

        public static string FirstRun_Edge
        {
            get
            {
                return Get("FirstRun_Edge");
            }
        }

        /// <summary>
        /// The same text is returned for every item that reads it, since the key is fixed and
        /// nothing item-specific enters the lookup.
        /// </summary>
        public static string FirstRun_NotFound
        {
            get
            {
                return Get("FirstRun_NotFound");
            }
        }

        public static string FirstRun_Import
        {
            get
            {
                return Get("FirstRun_Import");
            }
        }

        public static string FirstRun_Skip
        {
            get
            {
                return Get("FirstRun_Skip");
            }
        }

        /// <summary>
        /// Looked up independently of FirstRun_Import and FirstRun_Skip, which sit beside it in the
        /// resources, so each has its own fallback.
        /// </summary>
        public static string FirstRun_RestoreOnline
        {
            get
            {
                return Get("FirstRun_RestoreOnline");
            }
        }

        /// <summary>
        /// If the resources are missing, callers receive 'FirstRun_ProjectName_Required' and a user
        /// would see that literal key.
        /// </summary>
        public static string FirstRun_ProjectName_Required
        {
            get
            {
                return Get("FirstRun_ProjectName_Required");
            }
        }

        /// <summary>
        /// With the entry absent, formatting yields 'FirstRun_Project_CreateFailed_Format' and the
        /// error detail passed as an argument is not shown.
        /// </summary>
        public static string FirstRun_Project_CreateFailed_Format
        {
            get
            {
                return Get("FirstRun_Project_CreateFailed_Format");
            }
        }

        /// <summary>
        /// If a language choice made nearby changes CurrentUICulture, this label changes only when
        /// the property is read again.
        /// </summary>
        public static string FirstRun_LanguageLabel
        {
            get
            {
                return Get("FirstRun_LanguageLabel");
            }
        }

        /// <summary>
        /// ImportFolders_Title is a different key from FirstRun_Title, so their translations are
        /// maintained separately.
        /// </summary>
        public static string ImportFolders_Title
        {
            get
            {
                return Get("ImportFolders_Title");
            }
        }

        public static string ImportFolders_Welcome
        {
            get
            {
                return Get("ImportFolders_Welcome");
            }
        }

        public static string ImportFolders_Intro
        {
            get
            {
                return Get("ImportFolders_Intro");
            }
        }

        public static string ImportFolders_AddFolder
        {
            get
            {
                return Get("ImportFolders_AddFolder");
            }
        }

        /// <summary>
        /// Fetched at each read, so a folder prompt opened after a language switch uses the new
        /// language.
        /// </summary>
        public static string ImportFolders_PickFolder_Description
        {
            get
            {
                return Get("ImportFolders_PickFolder_Description");
            }
        }

        public static string ImportFolders_MenuItem
        {
            get
            {
                return Get("ImportFolders_MenuItem");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, this yields 'ImportFolders_Done_Format' and any
        /// counts passed to it are dropped.
        /// </summary>
        public static string ImportFolders_Done_Format
        {
            get
            {
                return Get("ImportFolders_Done_Format");
            }
        }

        /// <summary>
        /// This getter has no extra fallback of its own. A missing entry yields the key
        /// 'BelmeTra_Cancel_Fallback', exactly as with the other wrappers.
        /// </summary>
        public static string BelmeTra_Cancel_Fallback
        {
            get
            {
                return Get("BelmeTra_Cancel_Fallback");
            }
        }

        /// <summary>
        /// A menu caption made from this keeps the text of the read that built it.
        /// </summary>
        public static string AiSettings_MenuItem
        {
            get
            {
                return Get("AiSettings_MenuItem");
            }
        }

        public static string AiSettings_Title
        {
            get
            {
                return Get("AiSettings_Title");
            }
        }

        public static string AiSettings_Header
        {
            get
            {
                return Get("AiSettings_Header");
            }
        }

        /// <summary>
        /// AiSettings_WorkerEnabled and AiSettings_AiEnabled are separate keys, so each can be
        /// translated or fall back independently.
        /// </summary>
        public static string AiSettings_WorkerEnabled
        {
            get
            {
                return Get("AiSettings_WorkerEnabled");
            }
        }

        public static string AiSettings_AiEnabled
        {
            get
            {
                return Get("AiSettings_AiEnabled");
            }
        }

        /// <summary>
        /// Only a caption lookup. The getter reads resource text and touches no stored settings.
        /// </summary>
        public static string AiSettings_ApiKeyLabel
        {
            get
            {
                return Get("AiSettings_ApiKeyLabel");
            }
        }

        public static string AiSettings_ApiUrlLabel
        {
            get
            {
                return Get("AiSettings_ApiUrlLabel");
            }
        }

        public static string AiSettings_ModelLabel
        {
            get
            {
                return Get("AiSettings_ModelLabel");
            }
        }

        public static string AiSettings_VisionModelLabel
        {
            get
            {
                return Get("AiSettings_VisionModelLabel");
            }
        }

        /// <summary>
        /// The label and AiSettings_ShortThresholdHint below resolve from separate entries and can
        /// fall back independently.
        /// </summary>
        public static string AiSettings_ShortThresholdLabel
        {
            get
            {
                return Get("AiSettings_ShortThresholdLabel");
            }
        }

        public static string AiSettings_ShortThresholdHint
        {
            get
            {
                return Get("AiSettings_ShortThresholdHint");
            }
        }

        public static string AiSettings_Ok
        {
            get
            {
                return Get("AiSettings_Ok");
            }
        }

        public static string AiSettings_Cancel
        {
            get
            {
                return Get("AiSettings_Cancel");
            }
        }

        public static string AiSettings_ProfileLabel
        {
            get
            {
                return Get("AiSettings_ProfileLabel");
            }
        }

        public static string AiSettings_DetectBtn
        {
            get
            {
                return Get("AiSettings_DetectBtn");
            }
        }

        /// <summary>
        /// Read on each access under the calling thread's UI culture, which matters if a status
        /// text is set from a background thread.
        /// </summary>
        public static string AiSettings_Detecting
        {
            get
            {
                return Get("AiSettings_Detecting");
            }
        }

        /// <summary>
        /// Unlike most format-style keys, this one has no '_Format' suffix. The getter does not
        /// care: it passes 'AiSettings_VramFormat' as written, so the resource name must match that
        /// exact spelling.
        /// </summary>
        public static string AiSettings_VramFormat
        {
            get
            {
                return Get("AiSettings_VramFormat");
            }
        }

        public static string AiSettings_VramUnknown
        {
            get
            {
                return Get("AiSettings_VramUnknown");
            }
        }

        public static string AiSettings_OllamaRunning_Format
        {
            get
            {
                return Get("AiSettings_OllamaRunning_Format");
            }
        }

        public static string AiSettings_OllamaNotRunning
        {
            get
            {
                return Get("AiSettings_OllamaNotRunning");
            }
        }

        /// <summary>
        /// AiSettings_LocalRecommended, AiSettings_LocalViable and AiSettings_LocalNotRecommended
        /// are three independent lookups, so a partial translation can mix languages among them.
        /// </summary>
        public static string AiSettings_LocalRecommended
        {
            get
            {
                return Get("AiSettings_LocalRecommended");
            }
        }

        public static string AiSettings_LocalViable
        {
            get
            {
                return Get("AiSettings_LocalViable");
            }
        }

        public static string AiSettings_LocalNotRecommended
        {
            get
            {
                return Get("AiSettings_LocalNotRecommended");
            }
        }

        /// <summary>
        /// If formatted with a model name while the entry is missing, the result is
        /// 'AiSettings_PullBtn_Format' and the name is lost.
        /// </summary>
        public static string AiSettings_PullBtn_Format
        {
            get
            {
                return Get("AiSettings_PullBtn_Format");
            }
        }

        /// <summary>
        /// A translated pattern that uses more placeholders than the caller supplies throws
        /// FormatException during formatting, after Get has returned normally.
        /// </summary>
        public static string AiSettings_Pulling_Format
        {
            get
            {
                return Get("AiSettings_Pulling_Format");
            }
        }

        public static string AiSettings_PullDone
        {
            get
            {
                return Get("AiSettings_PullDone");
            }
        }

        public static string AiSettings_PullFailed
        {
            get
            {
                return Get("AiSettings_PullFailed");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, this returns 'AiSettings_Usage_Format', so any
        /// usage figures passed as arguments never appear.
        /// </summary>
        public static string AiSettings_Usage_Format
        {
            get
            {
                return Get("AiSettings_Usage_Format");
            }
        }

        public static string AiSettings_UsageNone
        {
            get
            {
                return Get("AiSettings_UsageNone");
            }
        }

        public static string AiSettings_UsageDetailsBtn
        {
            get
            {
                return Get("AiSettings_UsageDetailsBtn");
            }
        }

        /// <summary>
        /// Resolved through the culture chain, so a culture with no entry of its own inherits the
        /// neutral wording instead of showing the key.
        /// </summary>
        public static string AiSettings_PreferLocal
        {
            get
            {
                return Get("AiSettings_PreferLocal");
            }
        }

        public static string AiSettings_CostLabel
        {
            get
            {
                return Get("AiSettings_CostLabel");
            }
        }

        public static string AiSettings_CostHint
        {
            get
            {
                return Get("AiSettings_CostHint");
            }
        }

        /// <summary>
        /// An entry present with an empty value yields an empty note, since only null makes Get use
        /// the key.
        /// </summary>
        public static string AiSettings_GateNote
        {
            get
            {
                return Get("AiSettings_GateNote");
            }
        }

        public static string AiSettings_NewProviderPrompt
        {
            get
            {
                return Get("AiSettings_NewProviderPrompt");
            }
        }

        /// <summary>
        /// If the resources are unreadable, this returns 'AiSettings_RemoveProviderConfirm', which
        /// a user would then see as the confirmation text.
        /// </summary>
        public static string AiSettings_RemoveProviderConfirm
        {
            get
            {
                return Get("AiSettings_RemoveProviderConfirm");
            }
        }

        /// <summary>
        /// AiUsage_Title is looked up apart from the AiUsage column and period keys, each with its
        /// own fallback.
        /// </summary>
        public static string AiUsage_Title
        {
            get
            {
                return Get("AiUsage_Title");
            }
        }

        /// <summary>
        /// AiUsage_Period_All, AiUsage_Period_Month and AiUsage_Period_Week are separate keys. If a
        /// caller matches a selected option's text against these, both sides must come from the
        /// same culture.
        /// </summary>
        public static string AiUsage_Period_All
        {
            get
            {
                return Get("AiUsage_Period_All");
            }
        }

        public static string AiUsage_Period_Month
        {
            get
            {
                return Get("AiUsage_Period_Month");
            }
        }

        public static string AiUsage_Period_Week
        {
            get
            {
                return Get("AiUsage_Period_Week");
            }
        }

        /// <summary>
        /// The column keys from AiUsage_Col_Provider through AiUsage_Col_Cost each resolve on their
        /// own, so one header can fall back while the rest translate.
        /// </summary>
        public static string AiUsage_Col_Provider
        {
            get
            {
                return Get("AiUsage_Col_Provider");
            }
        }

        public static string AiUsage_Col_Model
        {
            get
            {
                return Get("AiUsage_Col_Model");
            }
        }

        public static string AiUsage_Col_Calls
        {
            get
            {
                return Get("AiUsage_Col_Calls");
            }
        }

        public static string AiUsage_Col_TokensIn
        {
            get
            {
                return Get("AiUsage_Col_TokensIn");
            }
        }

        public static string AiUsage_Col_TokensOut
        {
            get
            {
                return Get("AiUsage_Col_TokensOut");
            }
        }

        public static string AiUsage_Col_Cost
        {
            get
            {
                return Get("AiUsage_Col_Cost");
            }
        }

        /// <summary>
        /// Never null, since Get is called with the non-null literal 'AiUsage_Export'.
        /// </summary>
        public static string AiUsage_Export
        {
            get
            {
                return Get("AiUsage_Export");
            }
        }

        /// <summary>
        /// AiUsage_Provider_Server, AiUsage_Provider_Local and AiUsage_Provider_ThirdParty are
        /// independent lookups. Text compared against them must be read under the same UI culture
        /// to match.
        /// </summary>
        public static string AiUsage_Provider_Server
        {
            get
            {
                return Get("AiUsage_Provider_Server");
            }
        }

        public static string AiUsage_Provider_Local
        {
            get
            {
                return Get("AiUsage_Provider_Local");
            }
        }

        public static string AiUsage_Provider_ThirdParty
        {
            get
            {
                return Get("AiUsage_Provider_ThirdParty");
            }
        }

        /// <summary>
        /// With the entry missing, formatting gives 'AiUsage_ServerTotal_Format' and drops the
        /// total passed to it.
        /// </summary>
        public static string AiUsage_ServerTotal_Format
        {
            get
            {
                return Get("AiUsage_ServerTotal_Format");
            }
        }

        public static string AiUsage_LocalTotal_Format
        {
            get
            {
                return Get("AiUsage_LocalTotal_Format");
            }
        }

        /// <summary>
        /// When absent, the result is the non-empty text 'AiUsage_Empty', so emptiness checks on
        /// the returned string cannot tell that the entry was missing.
        /// </summary>
        public static string AiUsage_Empty
        {
            get
            {
                return Get("AiUsage_Empty");
            }
        }

        public static string AiUsage_Refresh
        {
            get
            {
                return Get("AiUsage_Refresh");
            }
        }

        public static string AiUsage_Close
        {
            get
            {
                return Get("AiUsage_Close");
            }
        }

        /// <summary>
        /// AiSummary_Status_Format and AiSummary_Status_FormatRemaining are separate keys whose
        /// patterns may need different argument counts; each must match what the caller passes.
        /// </summary>
        public static string AiSummary_Status_Format
        {
            get
            {
                return Get("AiSummary_Status_Format");
            }
        }

        /// <summary>
        /// Spelled FormatRemaining with no underscore. Because the lookup is case- and
        /// spelling-sensitive, the resource entry must use this exact name.
        /// </summary>
        public static string AiSummary_Status_FormatRemaining
        {
            get
            {
                return Get("AiSummary_Status_FormatRemaining");
            }
        }

        public static string AiSummary_Mode_Ai
        {
            get
            {
                return Get("AiSummary_Mode_Ai");
            }
        }

        public static string AiSummary_Mode_Local
        {
            get
            {
                return Get("AiSummary_Mode_Local");
            }
        }

        /// <summary>
        /// A missing entry yields 'FileDesc_None', which callers would display literally in place
        /// of the intended text.
        /// </summary>
        public static string FileDesc_None
        {
            get
            {
                return Get("FileDesc_None");
            }
        }

        /// <summary>
        /// As a pattern with the entry absent, this returns 'AiSummary_FailedCount_Format' and the
        /// failure count passed as an argument is not shown.
        /// </summary>
        public static string AiSummary_FailedCount_Format
        {
            get
            {
                return Get("AiSummary_FailedCount_Format");
            }
        }

        public static string AiSummary_Retry
        {
            get
            {
                return Get("AiSummary_Retry");
            }
        }

        public static string AiSummary_Preparing_Format
        {
            get
            {
                return Get("AiSummary_Preparing_Format");
            }
        }

        /// <summary>
        /// Worked case: with the entry missing, formatting this with 2048 returns
        /// 'Status_FileSize_BytesFormat', and the 2048 does not appear.
        /// </summary>
        public static string Status_FileSize_BytesFormat
        {
            get
            {
                return Get("Status_FileSize_BytesFormat");
            }
        }

        public static string Status_FileCount_Format
        {
            get
            {
                return Get("Status_FileCount_Format");
            }
        }

        public static string Status_NotSupported_FileType
        {
            get
            {
                return Get("Status_NotSupported_FileType");
            }
        }

        public static string Status_NewFile_Empty
        {
            get
            {
                return Get("Status_NewFile_Empty");
            }
        }

        /// <summary>
        /// If a caller appends a page number to this prefix, a missing entry makes the output begin
        /// with 'Status_Loading_PagePrefix' directly, with nothing added in between.
        /// </summary>
        public static string Status_Loading_PagePrefix
        {
            get
            {
                return Get("Status_Loading_PagePrefix");
            }
        }

        /// <summary>
        /// Looked up afresh each time, so status text set after a language change uses the new
        /// language.
        /// </summary>
        public static string Status_DragHint
        {
            get
            {
                return Get("Status_DragHint");
            }
        }

        /// <summary>
        /// OpenFile_NotFound_Title and OpenFile_NotFound_Message resolve independently, each with
        /// its own fallback key.
        /// </summary>
        public static string OpenFile_NotFound_Title
        {
            get
            {
                return Get("OpenFile_NotFound_Title");
            }
        }

        public static string OpenFile_NotFound_Message
        {
            get
            {
                return Get("OpenFile_NotFound_Message");
            }
        }

        public static string OpenFile_NoViewer_Title
        {
            get
            {
                return Get("OpenFile_NoViewer_Title");
            }
        }

        public static string OpenFile_NoViewer_Message
        {
            get
            {
                return Get("OpenFile_NoViewer_Message");
            }
        }

        /// <summary>
        /// Menu_RemoveFromDb and Menu_DeleteFromDisk are separate keys. Their captions only stay
        /// distinct if both entries exist; otherwise the two raw keys are shown.
        /// </summary>
        public static string Menu_RemoveFromDb
        {
            get
            {
                return Get("Menu_RemoveFromDb");
            }
        }

        public static string Menu_DeleteFromDisk
        {
            get
            {
                return Get("Menu_DeleteFromDisk");
            }
        }

        /// <summary>
        /// Resolved under the current UI culture with parent-culture fallback, then the key.
        /// </summary>
        public static string OpenDialog_MultipleFiles
        {
            get
            {
                return Get("OpenDialog_MultipleFiles");
            }
        }

        public static string Status_SmartAssistant
        {
            get
            {
                return Get("Status_SmartAssistant");
            }
        }

        /// <summary>
        /// If the resources fail to load, Get catches the exception and this returns
        /// 'Status_Welcome' instead of throwing.
        /// </summary>
        public static string Status_Welcome
        {
            get
            {
                return Get("Status_Welcome");
            }
        }

        public static string Status_UnknownType
        {
            get
            {
                return Get("Status_UnknownType");
            }
        }

        public static string Status_Folder
        {
            get
            {
                return Get("Status_Folder");
            }
        }

        public static string Status_Library
        {
            get
            {
                return Get("Status_Library");
            }
        }

        /// <summary>
        /// Reads in whatever UI culture the thread has when it is accessed, so reading it before
        /// any language setting is applied gives the thread's starting language.
        /// </summary>
        public static string Splash_Title
        {
            get
            {
                return Get("Splash_Title");
            }
        }

        /// <summary>
        /// Common_OK and Common_Close are shared keys. An entry missing from a culture shows the
        /// raw key everywhere these properties are used.
        /// </summary>
        public static string Common_OK
        {
            get
            {
                return Get("Common_OK");
            }
        }

        public static string Common_Close
        {
            get
            {
                return Get("Common_Close");
            }
        }

        public static string Common_Stop_Title
        {
            get
            {
                return Get("Common_Stop_Title");
            }
        }

        /// <summary>
        /// Login_WindowTitle and Login_Title are separate entries, each looked up and falling back
        /// on its own.
        /// </summary>
        public static string Login_WindowTitle
        {
            get
            {
                return Get("Login_WindowTitle");
            }
        }

        public static string Login_Title
        {
            get
            {
                return Get("Login_Title");
            }
        }

        public static string Login_Account
        {
            get
            {
                return Get("Login_Account");
            }
        }

        public static string Login_Password
        {
            get
            {
                return Get("Login_Password");
            }
        }

        public static string Login_Exit
        {
            get
            {
                return Get("Login_Exit");
            }
        }

        /// <summary>
        /// An empty resource value gives an empty label, because only a null result makes Get
        /// substitute the key.
        /// </summary>
        public static string Login_IdOrEmail
        {
            get
            {
                return Get("Login_IdOrEmail");
            }
        }

        public static string Login_RegisterFree
        {
            get
            {
                return Get("Login_RegisterFree");
            }
        }

        public static string Login_NoAccount
        {
            get
            {
                return Get("Login_NoAccount");
            }
        }

        public static string Login_Verifying
        {
            get
            {
                return Get("Login_Verifying");
            }
        }

        public static string Login_Loading
        {
            get
            {
                return Get("Login_Loading");
            }
        }

        /// <summary>
        /// Login_Err_InputTitle and Login_Err_Title resolve separately, so two error captions can
        /// end up in different languages when resources are incomplete.
        /// </summary>
        public static string Login_Err_InputTitle
        {
            get
            {
                return Get("Login_Err_InputTitle");
            }
        }

        public static string Login_Err_Title
        {
            get
            {
                return Get("Login_Err_Title");
            }
        }

        public static string Login_Err_IdEmpty
        {
            get
            {
                return Get("Login_Err_IdEmpty");
            }
        }

        /// <summary>
        /// If the resources are missing, the result is 'Login_Err_BadEmail' verbatim, never null.
        /// </summary>
        public static string Login_Err_BadEmail
        {
            get
            {
                return Get("Login_Err_BadEmail");
            }
        }

        public static string Login_Err_PwdEmpty
        {
            get
            {
                return Get("Login_Err_PwdEmpty");
            }
        }

        /// <summary>
        /// Looked up on every read, so an error shown after a language change appears in the new
        /// language.
        /// </summary>
        public static string Login_Err_BadCreds
        {
            get
            {
                return Get("Login_Err_BadCreds");
            }
        }

        public static string Login_Err_System
        {
            get
            {
                return Get("Login_Err_System");
            }
        }

        /// <summary>
        /// Login_Err_SaveSystem is a different key from Login_Err_System, so translating one leaves
        /// the other on its own fallback.
        /// </summary>
        public static string Login_Err_SaveSystem
        {
            get
            {
                return Get("Login_Err_SaveSystem");
            }
        }

        /// <summary>
        /// Login_Expired_Msg and Login_Expired_Title are paired only by name. Each is looked up
        /// independently.
        /// </summary>
        public static string Login_Expired_Msg
        {
            get
            {
                return Get("Login_Expired_Msg");
            }
        }

        public static string Login_Expired_Title
        {
            get
            {
                return Get("Login_Expired_Title");
            }
        }

        /// <summary>
        /// Resolved like the rest, with the literal 'Login_PwdReset_Msg' as the result when no
        /// culture provides the entry.
        /// </summary>
        public static string Login_PwdReset_Msg
        {
            get
            {
                return Get("Login_PwdReset_Msg");
            }
        }

        public static string Login_PwdReset_Title
        {
            get
            {
                return Get("Login_PwdReset_Title");
            }
        }

        /// <summary>
        /// Auth_WindowTitle is independent of Login_WindowTitle, although both are read through the
        /// same Get path.
        /// </summary>
        public static string Auth_WindowTitle
        {
            get
            {
                return Get("Auth_WindowTitle");
            }
        }

        public static string Auth_Authorized
        {
            get
            {
                return Get("Auth_Authorized");
            }
        }

        public static string Auth_Unauthorized
        {
            get
            {
                return Get("Auth_Unauthorized");
            }
        }

        public static string Auth_Buy
        {
            get
            {
                return Get("Auth_Buy");
            }
        }

        /// <summary>
        /// If the entry is missing, callers get the text 'Auth_TrialLabel', which is non-empty and
        /// so indistinguishable from real text by length alone.
        /// </summary>
        public static string Auth_TrialLabel
        {
            get
            {
                return Get("Auth_TrialLabel");
            }
        }

        /// <summary>
        /// If callers build a sentence from word-level entries such as this and Auth_Word_Trial,
        /// each piece resolves on its own, and the word order comes from the caller, not from the
        /// resources.
        /// </summary>
        public static string Auth_Word_Use
        {
            get
            {
                return Get("Auth_Word_Use");
            }
        }

        public static string Auth_Word_Trial
        {
            get
            {
                return Get("Auth_Word_Trial");
            }
        }

        /// <summary>
        /// With the entry absent, formatting returns 'Auth_Expired_Format' and discards the date or
        /// period passed in.
        /// </summary>
        public static string Auth_Expired_Format
        {
            get
            {
                return Get("Auth_Expired_Format");
            }
        }

        /// <summary>
        /// A translated pattern expecting more arguments than a caller supplies throws
        /// FormatException during formatting; this getter only returns the text.
        /// </summary>
        public static string Auth_Remaining_Format
        {
            get
            {
                return Get("Auth_Remaining_Format");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, the output is 'Auth_Period_Format' alone.
        /// </summary>
        public static string Auth_Period_Format
        {
            get
            {
                return Get("Auth_Period_Format");
            }
        }

        /// <summary>
        /// Eula_Title, Eula_ReadPrompt, Eula_Accept and Eula_Decline are four independent lookups
        /// with separate fallbacks.
        /// </summary>
        public static string Eula_Title
        {
            get
            {
                return Get("Eula_Title");
            }
        }

        public static string Eula_ReadPrompt
        {
            get
            {
                return Get("Eula_ReadPrompt");
            }
        }

        /// <summary>
        /// If a caller compares a button's text with this value, both must be read under the same
        /// UI culture, since this returns the current culture's text on each read.
        /// </summary>
        public static string Eula_Accept
        {
            get
            {
                return Get("Eula_Accept");
            }
        }

        public static string Eula_Decline
        {
            get
            {
                return Get("Eula_Decline");
            }
        }

        /// <summary>
        /// Err_Title and Err_Details resolve separately, each from its own entry.
        /// </summary>
        public static string Err_Title
        {
            get
            {
                return Get("Err_Title");
            }
        }

        public static string Err_Details
        {
            get
            {
                return Get("Err_Details");
            }
        }

        /// <summary>
        /// ErrDetail_Title is a different key from Err_Title; a translation for one does not cover
        /// the other.
        /// </summary>
        public static string ErrDetail_Title
        {
            get
            {
                return Get("ErrDetail_Title");
            }
        }

        /// <summary>
        /// Resolved exactly like the other wrappers, giving 'Disp_Title' itself when the entry is
        /// missing.
        /// </summary>
        public static string Disp_Title
        {
            get
            {
                return Get("Disp_Title");
            }
        }

        /// <summary>
        /// The NewsPage keys that follow are each fetched on their own, so a partial translation
        /// can mix languages among them.
        /// </summary>
        public static string NewsPage_Title
        {
            get
            {
                return Get("NewsPage_Title");
            }
        }

        public static string NewsPage_NewFolder
        {
            get
            {
                return Get("NewsPage_NewFolder");
            }
        }

        public static string NewsPage_Save
        {
            get
            {
                return Get("NewsPage_Save");
            }
        }

        public static string NewsPage_Back
        {
            get
            {
                return Get("NewsPage_Back");
            }
        }

        public static string NewsPage_Note
        {
            get
            {
                return Get("NewsPage_Note");
            }
        }

        /// <summary>
        /// If the resource entry holds an empty string, this returns an empty string rather than
        /// 'NewsPage_Separator', because Get substitutes the key only for null. A missing entry, by
        /// contrast, inserts the literal key wherever the separator is used.
        /// </summary>
        public static string NewsPage_Separator
        {
            get
            {
                return Get("NewsPage_Separator");
            }
        }

        /// <summary>
        /// If a caller fills placeholders in this template and the entry is missing, the result is
        /// just 'NewsPage_TrailTemplate', with nothing substituted.
        /// </summary>
        public static string NewsPage_TrailTemplate
        {
            get
            {
                return Get("NewsPage_TrailTemplate");
            }
        }

        public static string NewsPage_PageTitle
        {
            get
            {
                return Get("NewsPage_PageTitle");
            }
        }

        public static string NewsPage_ConvGroup
        {
            get
            {
                return Get("NewsPage_ConvGroup");
            }
        }

        public static string NewsPage_TrailGroup
        {
            get
            {
                return Get("NewsPage_TrailGroup");
            }
        }

        public static string NewsPage_NewPageGroup
        {
            get
            {
                return Get("NewsPage_NewPageGroup");
            }
        }

        /// <summary>
        /// The Rte editing captions from Rte_Undo onward are separate keys, so each one falls back
        /// on its own.
        /// </summary>
        public static string Rte_Undo
        {
            get
            {
                return Get("Rte_Undo");
            }
        }

        public static string Rte_Redo
        {
            get
            {
                return Get("Rte_Redo");
            }
        }

        public static string Rte_Cut
        {
            get
            {
                return Get("Rte_Cut");
            }
        }

        public static string Rte_Copy
        {
            get
            {
                return Get("Rte_Copy");
            }
        }

        public static string Rte_Paste
        {
            get
            {
                return Get("Rte_Paste");
            }
        }

        public static string Rte_Delete
        {
            get
            {
                return Get("Rte_Delete");
            }
        }

        public static string Rte_SelectAll
        {
            get
            {
                return Get("Rte_SelectAll");
            }
        }

        /// <summary>
        /// Read on every access under CurrentUICulture; a tooltip set once keeps the language of
        /// that read.
        /// </summary>
        public static string Rte_ChooseFont
        {
            get
            {
                return Get("Rte_ChooseFont");
            }
        }

        public static string Rte_ChooseSize
        {
            get
            {
                return Get("Rte_ChooseSize");
            }
        }

        public static string Rte_Bold
        {
            get
            {
                return Get("Rte_Bold");
            }
        }

        public static string Rte_Italic
        {
            get
            {
                return Get("Rte_Italic");
            }
        }

        public static string Rte_Underline
        {
            get
            {
                return Get("Rte_Underline");
            }
        }

        /// <summary>
        /// Rte_FontColor and Rte_BackColor resolve from different entries and can fall back
        /// independently.
        /// </summary>
        public static string Rte_FontColor
        {
            get
            {
                return Get("Rte_FontColor");
            }
        }

        public static string Rte_BackColor
        {
            get
            {
                return Get("Rte_BackColor");
            }
        }

        public static string Rte_InsertImage
        {
            get
            {
                return Get("Rte_InsertImage");
            }
        }

        public static string Rte_AlignLeft
        {
            get
            {
                return Get("Rte_AlignLeft");
            }
        }

        public static string Rte_AlignCenter
        {
            get
            {
                return Get("Rte_AlignCenter");
            }
        }

        public static string Rte_AlignRight
        {
            get
            {
                return Get("Rte_AlignRight");
            }
        }

        public static string Rte_List
        {
            get
            {
                return Get("Rte_List");
            }
        }

        public static string Rte_Outdent
        {
            get
            {
                return Get("Rte_Outdent");
            }
        }

        public static string Rte_Indent
        {
            get
            {
                return Get("Rte_Indent");
            }
        }

        /// <summary>
        /// Rte_SaveDb and Rte_SaveFile are distinct keys, so their captions stay distinct only
        /// while both entries exist.
        /// </summary>
        public static string Rte_SaveDb
        {
            get
            {
                return Get("Rte_SaveDb");
            }
        }

        public static string Rte_SaveFile
        {
            get
            {
                return Get("Rte_SaveFile");
            }
        }

        /// <summary>
        /// Uses no '_Format' suffix, but if a caller formats it with a row and a column while the
        /// entry is missing, the result is 'Rte_RowColFormat' with both numbers dropped.
        /// </summary>
        public static string Rte_RowColFormat
        {
            get
            {
                return Get("Rte_RowColFormat");
            }
        }

        /// <summary>
        /// If assigned to a WinForms FileDialog.Filter, a missing entry supplies 'Rte_Filter_Text',
        /// which lacks the '|' separating description from pattern, and the dialog rejects it with
        /// ArgumentException.
        /// </summary>
        public static string Rte_Filter_Text
        {
            get
            {
                return Get("Rte_Filter_Text");
            }
        }

        public static string Rte_Filter_Image
        {
            get
            {
                return Get("Rte_Filter_Image");
            }
        }

        /// <summary>
        /// Prog_FolderProgress differs from Import_FolderProgress_Label and
        /// ImportMessage_FolderProgress; each of the three is resolved separately.
        /// </summary>
        public static string Prog_FolderProgress
        {
            get
            {
                return Get("Prog_FolderProgress");
            }
        }

        public static string Prog_FileCount
        {
            get
            {
                return Get("Prog_FileCount");
            }
        }

        public static string Prog_FolderCount
        {
            get
            {
                return Get("Prog_FolderCount");
            }
        }

        public static string Prog_Importing
        {
            get
            {
                return Get("Prog_Importing");
            }
        }

        public static string Prog_CountingLocal
        {
            get
            {
                return Get("Prog_CountingLocal");
            }
        }

        public static string Prog_CopyingProject
        {
            get
            {
                return Get("Prog_CopyingProject");
            }
        }

        /// <summary>
        /// An empty entry yields an empty string; a missing one yields the literal 'Prog_FileName'.
        /// </summary>
        public static string Prog_FileName
        {
            get
            {
                return Get("Prog_FileName");
            }
        }

        public static string Prog_CopyAlbum
        {
            get
            {
                return Get("Prog_CopyAlbum");
            }
        }

        /// <summary>
        /// With the entry absent, formatting a byte count through this returns 'Prog_BytesFormat'
        /// and the count is not shown.
        /// </summary>
        public static string Prog_BytesFormat
        {
            get
            {
                return Get("Prog_BytesFormat");
            }
        }

        public static string Prog_AlbumProgress
        {
            get
            {
                return Get("Prog_AlbumProgress");
            }
        }

        public static string Prog_PhotoCount
        {
            get
            {
                return Get("Prog_PhotoCount");
            }
        }

        public static string Prog_AlbumCount
        {
            get
            {
                return Get("Prog_AlbumCount");
            }
        }

        /// <summary>
        /// Looked up afresh on each read, so progress text refreshed repeatedly follows a culture
        /// change without extra code.
        /// </summary>
        public static string Prog_DownloadingAlbums
        {
            get
            {
                return Get("Prog_DownloadingAlbums");
            }
        }

        public static string Prog_CountingAlbums
        {
            get
            {
                return Get("Prog_CountingAlbums");
            }
        }

        public static string Prog_DownloadingThumbs
        {
            get
            {
                return Get("Prog_DownloadingThumbs");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, this gives 'Err_CreateDirFailed_Format' and the
        /// directory passed as an argument is not shown.
        /// </summary>
        public static string Err_CreateDirFailed_Format
        {
            get
            {
                return Get("Err_CreateDirFailed_Format");
            }
        }

        /// <summary>
        /// A translation whose placeholder indexes exceed the arguments a caller passes throws
        /// FormatException when formatted; Get does not check the pattern.
        /// </summary>
        public static string Err_CopyFileFailed_Format
        {
            get
            {
                return Get("Err_CopyFileFailed_Format");
            }
        }

        /// <summary>
        /// Resolved per culture like any other entry, so the product name shown can differ between
        /// cultures if their resources differ.
        /// </summary>
        public static string About_ProductName
        {
            get
            {
                return Get("About_ProductName");
            }
        }

        public static string About_Version_Label
        {
            get
            {
                return Get("About_Version_Label");
            }
        }

        public static string About_Slogan
        {
            get
            {
                return Get("About_Slogan");
            }
        }

        public static string About_Company
        {
            get
            {
                return Get("About_Company");
            }
        }

        /// <summary>
        /// With the entry missing, formatting a year or a name through this yields
        /// 'About_Copyright_Format' unchanged.
        /// </summary>
        public static string About_Copyright_Format
        {
            get
            {
                return Get("About_Copyright_Format");
            }
        }

        public static string About_Description
        {
            get
            {
                return Get("About_Description");
            }
        }

        /// <summary>
        /// FolderList_Col_Name through FolderList_Col_Size are independent header lookups, each
        /// with its own fallback.
        /// </summary>
        public static string FolderList_Col_Name
        {
            get
            {
                return Get("FolderList_Col_Name");
            }
        }

        public static string FolderList_Col_Type
        {
            get
            {
                return Get("FolderList_Col_Type");
            }
        }

        public static string FolderList_Col_Path
        {
            get
            {
                return Get("FolderList_Col_Path");
            }
        }

        public static string FolderList_Col_Date
        {
            get
            {
                return Get("FolderList_Col_Date");
            }
        }

        public static string FolderList_Col_Size
        {
            get
            {
                return Get("FolderList_Col_Size");
            }
        }

        /// <summary>
        /// Delete_RemoveFromDb_Message and Delete_RemoveFromDisk_Format resolve separately, and
        /// only the second has the format-style name.
        /// </summary>
        public static string Delete_RemoveFromDb_Message
        {
            get
            {
                return Get("Delete_RemoveFromDb_Message");
            }
        }

        /// <summary>
        /// If formatted while the entry is missing, this returns 'Delete_RemoveFromDisk_Format' and
        /// the item passed in never reaches the confirmation text.
        /// </summary>
        public static string Delete_RemoveFromDisk_Format
        {
            get
            {
                return Get("Delete_RemoveFromDisk_Format");
            }
        }

        public static string Status_DeletedSuccessfully
        {
            get
            {
                return Get("Status_DeletedSuccessfully");
            }
        }

        /// <summary>
        /// Never null: either the resource text or 'Status_DeletingHint'.
        /// </summary>
        public static string Status_DeletingHint
        {
            get
            {
                return Get("Status_DeletingHint");
            }
        }

        /// <summary>
        /// CannotEditBasedOn_Message and CannotEditBasedOn_Title are read separately and can fall
        /// back independently.
        /// </summary>
        public static string CannotEditBasedOn_Message
        {
            get
            {
                return Get("CannotEditBasedOn_Message");
            }
        }

        public static string CannotEditBasedOn_Title
        {
            get
            {
                return Get("CannotEditBasedOn_Title");
            }
        }

        public static string ModifyFolderInfo_Title
        {
            get
            {
                return Get("ModifyFolderInfo_Title");
            }
        }

        /// <summary>
        /// An empty entry is returned as empty; only an absent entry produces
        /// 'Delete_Folder_Message'.
        /// </summary>
        public static string Delete_Folder_Message
        {
            get
            {
                return Get("Delete_Folder_Message");
            }
        }

        public static string Status_DeletedComplete
        {
            get
            {
                return Get("Status_DeletedComplete");
            }
        }

        /// <summary>
        /// Fetched on every read under the current UI culture.
        /// </summary>
        public static string NewFile_NamePrompt
        {
            get
            {
                return Get("NewFile_NamePrompt");
            }
        }

        public static string SaveAs_NewProject_Title
        {
            get
            {
                return Get("SaveAs_NewProject_Title");
            }
        }

        public static string Modify_DocumentInfo_Title
        {
            get
            {
                return Get("Modify_DocumentInfo_Title");
            }
        }

        /// <summary>
        /// Import_Counting_Favorites_Message is a separate key from Import_Counting_Message, so
        /// each needs its own translation.
        /// </summary>
        public static string Import_Counting_Favorites_Message
        {
            get
            {
                return Get("Import_Counting_Favorites_Message");
            }
        }

        public static string Status_ImportedSuccessfully
        {
            get
            {
                return Get("Status_ImportedSuccessfully");
            }
        }

        /// <summary>
        /// Sync_TooManyFiles_Message and Sync_TooManyFiles_Title are looked up independently of
        /// each other.
        /// </summary>
        public static string Sync_TooManyFiles_Message
        {
            get
            {
                return Get("Sync_TooManyFiles_Message");
            }
        }

        public static string Sync_TooManyFiles_Title
        {
            get
            {
                return Get("Sync_TooManyFiles_Title");
            }
        }

        public static string Sync_SelectFile_Message
        {
            get
            {
                return Get("Sync_SelectFile_Message");
            }
        }

        public static string Sync_SelectFile_Title
        {
            get
            {
                return Get("Sync_SelectFile_Title");
            }
        }

        public static string Status_NotSupportedTypeShort
        {
            get
            {
                return Get("Status_NotSupportedTypeShort");
            }
        }

        /// <summary>
        /// If formatted with a name while the entry is missing, the greeting reads
        /// 'Greeting_HelloFormat' and the name is dropped.
        /// </summary>
        public static string Greeting_HelloFormat
        {
            get
            {
                return Get("Greeting_HelloFormat");
            }
        }

        /// <summary>
        /// Permission_Denied_Title and Permission_Denied_Message resolve from separate entries,
        /// each with its own key fallback.
        /// </summary>
        public static string Permission_Denied_Title
        {
            get
            {
                return Get("Permission_Denied_Title");
            }
        }

        public static string Permission_Denied_Message
        {
            get
            {
                return Get("Permission_Denied_Message");
            }
        }

        /// <summary>
        /// User_Unauthorized and Auth_Unauthorized are different keys, so translating one does not
        /// fill in the other.
        /// </summary>
        public static string User_Unauthorized
        {
            get
            {
                return Get("User_Unauthorized");
            }
        }

        public static string User_Authorized
        {
            get
            {
                return Get("User_Authorized");
            }
        }

        /// <summary>
        /// If the resources cannot be read, the confirmation text becomes 'Logout_Confirm_Message',
        /// because Get catches the exception.
        /// </summary>
        public static string Logout_Confirm_Message
        {
            get
            {
                return Get("Logout_Confirm_Message");
            }
        }

        public static string Album_OnlineSync_Title
        {
            get
            {
                return Get("Album_OnlineSync_Title");
            }
        }

        public static string Album_OnlineSync_Description
        {
            get
            {
                return Get("Album_OnlineSync_Description");
            }
        }

        /// <summary>
        /// The title and message for this warning are separate lookups with separate fallbacks.
        /// </summary>
        public static string AddNewsPage_LimitWarning_Title
        {
            get
            {
                return Get("AddNewsPage_LimitWarning_Title");
            }
        }

        public static string AddNewsPage_LimitWarning_Message
        {
            get
            {
                return Get("AddNewsPage_LimitWarning_Message");
            }
        }

        public static string Album_Category
        {
            get
            {
                return Get("Album_Category");
            }
        }

        /// <summary>
        /// ImportMessage_FolderProgress is one of three similarly named progress keys; each is
        /// resolved on its own.
        /// </summary>
        public static string ImportMessage_FolderProgress
        {
            get
            {
                return Get("ImportMessage_FolderProgress");
            }
        }

        public static string ImportMessage_FilesCount
        {
            get
            {
                return Get("ImportMessage_FilesCount");
            }
        }

        public static string ImportMessage_Importing
        {
            get
            {
                return Get("ImportMessage_Importing");
            }
        }

        public static string ImportMessage_Calculating
        {
            get
            {
                return Get("ImportMessage_Calculating");
            }
        }

        public static string ImportMessage_FolderCount
        {
            get
            {
                return Get("ImportMessage_FolderCount");
            }
        }

        public static string ImportMessage_FilesCountDetail
        {
            get
            {
                return Get("ImportMessage_FilesCountDetail");
            }
        }

        /// <summary>
        /// Looked up afresh on each read, under the thread's UI culture at that moment.
        /// </summary>
        public static string ImportMessage_RunningTitle
        {
            get
            {
                return Get("ImportMessage_RunningTitle");
            }
        }

        /// <summary>
        /// EmptyFolderName_Message, EmptyDocTitle_Message and EmptyFileName_Message are separate
        /// keys, each falling back to its own name.
        /// </summary>
        public static string EmptyFolderName_Message
        {
            get
            {
                return Get("EmptyFolderName_Message");
            }
        }

        public static string EmptyDocTitle_Message
        {
            get
            {
                return Get("EmptyDocTitle_Message");
            }
        }

        public static string EmptyFileName_Message
        {
            get
            {
                return Get("EmptyFileName_Message");
            }
        }

        /// <summary>
        /// An empty entry yields an empty label, not 'NewWindow_UrlLabel'.
        /// </summary>
        public static string NewWindow_UrlLabel
        {
            get
            {
                return Get("NewWindow_UrlLabel");
            }
        }

        /// <summary>
        /// NewProject_EmptyBackupDir_Message and its title resolve independently of each other.
        /// </summary>
        public static string NewProject_EmptyBackupDir_Message
        {
            get
            {
                return Get("NewProject_EmptyBackupDir_Message");
            }
        }

        public static string NewProject_EmptyBackupDir_Title
        {
            get
            {
                return Get("NewProject_EmptyBackupDir_Title");
            }
        }

        /// <summary>
        /// If the entry is missing, the duplicate-name message reads
        /// 'NewProject_DuplicateName_Message' verbatim.
        /// </summary>
        public static string NewProject_DuplicateName_Message
        {
            get
            {
                return Get("NewProject_DuplicateName_Message");
            }
        }

        public static string NewProject_DuplicateName_Title
        {
            get
            {
                return Get("NewProject_DuplicateName_Title");
            }
        }

        /// <summary>
        /// If a caller appends this to a name, the suffix depends on the UI culture at that read; a
        /// missing entry appends the literal 'NewProject_BackupSuffix'.
        /// </summary>
        public static string NewProject_BackupSuffix
        {
            get
            {
                return Get("NewProject_BackupSuffix");
            }
        }

        public static string NewProject_BackupDescription
        {
            get
            {
                return Get("NewProject_BackupDescription");
            }
        }

        public static string NewProject_ChooseBackupDir
        {
            get
            {
                return Get("NewProject_ChooseBackupDir");
            }
        }

        /// <summary>
        /// Resolved through Get, so it is never null even when no resources can be loaded.
        /// </summary>
        public static string OpenProject_CannotDeleteCurrent_Message
        {
            get
            {
                return Get("OpenProject_CannotDeleteCurrent_Message");
            }
        }

        public static string OpenProject_DeleteConfirm_Message
        {
            get
            {
                return Get("OpenProject_DeleteConfirm_Message");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, this yields 'Search_FoundFormat' and drops the
        /// count passed in.
        /// </summary>
        public static string Search_FoundFormat
        {
            get
            {
                return Get("Search_FoundFormat");
            }
        }

        public static string QuickSearch_Label
        {
            get
            {
                return Get("QuickSearch_Label");
            }
        }

        /// <summary>
        /// A tooltip assigned once keeps the text of that read; a language change needs the
        /// property to be read again.
        /// </summary>
        public static string QuickSearch_Tooltip
        {
            get
            {
                return Get("QuickSearch_Tooltip");
            }
        }

        /// <summary>
        /// Menu caption keys such as FindSimilar_MenuItem, Duplicates_MenuItem and Trash_MenuItem
        /// resolve independently of each other.
        /// </summary>
        public static string FindSimilar_MenuItem
        {
            get
            {
                return Get("FindSimilar_MenuItem");
            }
        }

        public static string Duplicates_MenuItem
        {
            get
            {
                return Get("Duplicates_MenuItem");
            }
        }

        /// <summary>
        /// An empty resource value is returned as an empty caption, since only null triggers the
        /// fallback.
        /// </summary>
        public static string Trash_MenuItem
        {
            get
            {
                return Get("Trash_MenuItem");
            }
        }

        public static string Ignore_MenuItem
        {
            get
            {
                return Get("Ignore_MenuItem");
            }
        }

        public static string Sync_MenuItem
        {
            get
            {
                return Get("Sync_MenuItem");
            }
        }

        public static string SyncConflicts_MenuItem
        {
            get
            {
                return Get("SyncConflicts_MenuItem");
            }
        }

        /// <summary>
        /// The Editor_Disk menu keys form a set of four separate lookups, so a partial translation
        /// can mix languages within that set.
        /// </summary>
        public static string Editor_Disk_NewMenu
        {
            get
            {
                return Get("Editor_Disk_NewMenu");
            }
        }

        public static string Editor_Disk_EditMenu
        {
            get
            {
                return Get("Editor_Disk_EditMenu");
            }
        }

        public static string Editor_Disk_DeleteMenu
        {
            get
            {
                return Get("Editor_Disk_DeleteMenu");
            }
        }

        public static string Editor_Disk_SortMenu
        {
            get
            {
                return Get("Editor_Disk_SortMenu");
            }
        }

        /// <summary>
        /// DocType_Chart is looked up apart from the Editor_Chart menu keys that follow it.
        /// </summary>
        public static string DocType_Chart
        {
            get
            {
                return Get("DocType_Chart");
            }
        }

        public static string Editor_Chart_NewMenu
        {
            get
            {
                return Get("Editor_Chart_NewMenu");
            }
        }

        public static string Editor_Chart_EditMenu
        {
            get
            {
                return Get("Editor_Chart_EditMenu");
            }
        }

        public static string Editor_Chart_DeleteMenu
        {
            get
            {
                return Get("Editor_Chart_DeleteMenu");
            }
        }

        public static string Editor_Chart_SortMenu
        {
            get
            {
                return Get("Editor_Chart_SortMenu");
            }
        }

        /// <summary>
        /// DocType_Event and the Editor_Event menu keys are independent entries with independent
        /// fallbacks.
        /// </summary>
        public static string DocType_Event
        {
            get
            {
                return Get("DocType_Event");
            }
        }

        public static string Editor_Event_NewMenu
        {
            get
            {
                return Get("Editor_Event_NewMenu");
            }
        }

        public static string Editor_Event_EditMenu
        {
            get
            {
                return Get("Editor_Event_EditMenu");
            }
        }

        public static string Editor_Event_DeleteMenu
        {
            get
            {
                return Get("Editor_Event_DeleteMenu");
            }
        }

        public static string Editor_Event_SortMenu
        {
            get
            {
                return Get("Editor_Event_SortMenu");
            }
        }

        /// <summary>
        /// If used as a FileDialog filter string, the returned text must contain the '|'-separated
        /// pairs that the dialog expects; a missing entry gives 'Filter_Text', which does not.
        /// </summary>
        public static string Filter_Text
        {
            get
            {
                return Get("Filter_Text");
            }
        }

        public static string Filter_Xml
        {
            get
            {
                return Get("Filter_Xml");
            }
        }

        /// <summary>
        /// Each filter key from Filter_Text onward is fetched separately, so one missing entry
        /// affects only the filter built from it.
        /// </summary>
        public static string Filter_Batch
        {
            get
            {
                return Get("Filter_Batch");
            }
        }

        public static string Filter_JavaScript
        {
            get
            {
                return Get("Filter_JavaScript");
            }
        }

        public static string Filter_Css
        {
            get
            {
                return Get("Filter_Css");
            }
        }

        /// <summary>
        /// Resolved under the current UI culture, so the description part of a filter follows the
        /// interface language.
        /// </summary>
        public static string Filter_CSharp
        {
            get
            {
                return Get("Filter_CSharp");
            }
        }

        public static string Filter_Vb
        {
            get
            {
                return Get("Filter_Vb");
            }
        }

        public static string ViewerMenu_OpenInIE
        {
            get
            {
                return Get("ViewerMenu_OpenInIE");
            }
        }

        public static string ViewerMenu_OpenInNotepad_Read
        {
            get
            {
                return Get("ViewerMenu_OpenInNotepad_Read");
            }
        }

        public static string Editor_Text_NewMenu
        {
            get
            {
                return Get("Editor_Text_NewMenu");
            }
        }

        public static string Editor_Text_NewWithNotepad
        {
            get
            {
                return Get("Editor_Text_NewWithNotepad");
            }
        }

        /// <summary>
        /// Filter_TagPage is looked up like the other filter keys, with 'Filter_TagPage' as the
        /// result when absent.
        /// </summary>
        public static string Filter_TagPage
        {
            get
            {
                return Get("Filter_TagPage");
            }
        }

        public static string Editor_Tag_EditMenu
        {
            get
            {
                return Get("Editor_Tag_EditMenu");
            }
        }

        public static string Editor_Tag_NewMenu
        {
            get
            {
                return Get("Editor_Tag_NewMenu");
            }
        }

        public static string DocType_AirWeb
        {
            get
            {
                return Get("DocType_AirWeb");
            }
        }

        public static string Editor_AirWeb_NewMenu
        {
            get
            {
                return Get("Editor_AirWeb_NewMenu");
            }
        }

        public static string Editor_AirWeb_EditMenu
        {
            get
            {
                return Get("Editor_AirWeb_EditMenu");
            }
        }

        public static string Editor_AirWeb_DeleteMenu
        {
            get
            {
                return Get("Editor_AirWeb_DeleteMenu");
            }
        }

        public static string Filter_AirWeb
        {
            get
            {
                return Get("Filter_AirWeb");
            }
        }

        /// <summary>
        /// Filter_Html, Filter_Htm and Filter_Mht are three separate entries; each must exist for
        /// its own filter text to be usable.
        /// </summary>
        public static string Filter_Html
        {
            get
            {
                return Get("Filter_Html");
            }
        }

        public static string Filter_Htm
        {
            get
            {
                return Get("Filter_Htm");
            }
        }

        public static string Filter_Mht
        {
            get
            {
                return Get("Filter_Mht");
            }
        }

        public static string ViewerMenu_OpenInNotepad
        {
            get
            {
                return Get("ViewerMenu_OpenInNotepad");
            }
        }

        public static string ViewerMenu_OpenInBrowser
        {
            get
            {
                return Get("ViewerMenu_OpenInBrowser");
            }
        }

        /// <summary>
        /// Editor_Html_VisualEdit and Editor_Html_EditSource are distinct keys, so the two captions
        /// stay distinct only while both entries exist.
        /// </summary>
        public static string Editor_Html_VisualEdit
        {
            get
            {
                return Get("Editor_Html_VisualEdit");
            }
        }

        public static string Editor_Html_NewMenu
        {
            get
            {
                return Get("Editor_Html_NewMenu");
            }
        }

        public static string Editor_Html_EditSource
        {
            get
            {
                return Get("Editor_Html_EditSource");
            }
        }

        public static string Editor_Html_NewSource
        {
            get
            {
                return Get("Editor_Html_NewSource");
            }
        }

        /// <summary>
        /// Never null, because Get is called with the non-null literal 'Filter_WebFavorite'.
        /// </summary>
        public static string Filter_WebFavorite
        {
            get
            {
                return Get("Filter_WebFavorite");
            }
        }

        public static string Editor_Web_EditMenu
        {
            get
            {
                return Get("Editor_Web_EditMenu");
            }
        }

        public static string Editor_Web_NewMenu
        {
            get
            {
                return Get("Editor_Web_NewMenu");
            }
        }

        public static string Editor_Web_DeleteMenu
        {
            get
            {
                return Get("Editor_Web_DeleteMenu");
            }
        }

        /// <summary>
        /// Editor_Web_DeleteMenu and Editor_Web_DeleteDiskMenu resolve independently; if both are
        /// missing, the interface shows two raw keys.
        /// </summary>
        public static string Editor_Web_DeleteDiskMenu
        {
            get
            {
                return Get("Editor_Web_DeleteDiskMenu");
            }
        }

        /// <summary>
        /// Filter_AlbumManager, Filter_AlbumCategory and Filter_Album are separate lookups with
        /// separate fallbacks.
        /// </summary>
        public static string Filter_AlbumManager
        {
            get
            {
                return Get("Filter_AlbumManager");
            }
        }

        public static string Filter_AlbumCategory
        {
            get
            {
                return Get("Filter_AlbumCategory");
            }
        }

        public static string Filter_Album
        {
            get
            {
                return Get("Filter_Album");
            }
        }

        /// <summary>
        /// An empty entry would produce an empty filter string; a missing one produces
        /// 'Filter_RichText'.
        /// </summary>
        public static string Filter_RichText
        {
            get
            {
                return Get("Filter_RichText");
            }
        }

        public static string Editor_RichText_NewMenu
        {
            get
            {
                return Get("Editor_RichText_NewMenu");
            }
        }

        /// <summary>
        /// Resolved like every other wrapper, giving 'Editor_BelmeTra_NewMenu' when the entry is
        /// missing.
        /// </summary>
        public static string Editor_BelmeTra_NewMenu
        {
            get
            {
                return Get("Editor_BelmeTra_NewMenu");
            }
        }

        /// <summary>
        /// The image filter keys from Filter_Jpg to Filter_Gif each resolve on their own; a missing
        /// one affects only its own filter.
        /// </summary>
        public static string Filter_Jpg
        {
            get
            {
                return Get("Filter_Jpg");
            }
        }

        public static string Filter_Png
        {
            get
            {
                return Get("Filter_Png");
            }
        }

        public static string Filter_Bmp
        {
            get
            {
                return Get("Filter_Bmp");
            }
        }

        public static string Filter_Gif
        {
            get
            {
                return Get("Filter_Gif");
            }
        }

        public static string Filter_Zip
        {
            get
            {
                return Get("Filter_Zip");
            }
        }

        public static string Filter_Rar
        {
            get
            {
                return Get("Filter_Rar");
            }
        }

        public static string Filter_Word
        {
            get
            {
                return Get("Filter_Word");
            }
        }

        public static string Filter_Powerpoint
        {
            get
            {
                return Get("Filter_Powerpoint");
            }
        }

        public static string Filter_Excel
        {
            get
            {
                return Get("Filter_Excel");
            }
        }

        /// <summary>
        /// Despite lacking a group prefix, this resolves through the same Get path, and the value
        /// is a string from the resources, not an image object.
        /// </summary>
        public static string MediaIcon
        {
            get
            {
                return Get("MediaIcon");
            }
        }

        public static string Filter_WindowsMedia
        {
            get
            {
                return Get("Filter_WindowsMedia");
            }
        }

        /// <summary>
        /// The audio and video filter keys that follow are independent lookups, each falling back
        /// to its own name.
        /// </summary>
        public static string Filter_Mp3
        {
            get
            {
                return Get("Filter_Mp3");
            }
        }

        public static string Filter_Mp4
        {
            get
            {
                return Get("Filter_Mp4");
            }
        }

        public static string Filter_Avi
        {
            get
            {
                return Get("Filter_Avi");
            }
        }

        public static string Filter_Asf
        {
            get
            {
                return Get("Filter_Asf");
            }
        }

        public static string Filter_Wvx
        {
            get
            {
                return Get("Filter_Wvx");
            }
        }

        /// <summary>
        /// If the entry is missing, a dialog filter built from this gets the literal 'Filter_Dat',
        /// without the '|' that FileDialog.Filter needs.
        /// </summary>
        public static string Filter_Dat
        {
            get
            {
                return Get("Filter_Dat");
            }
        }

        public static string Filter_Wav
        {
            get
            {
                return Get("Filter_Wav");
            }
        }

        public static string Filter_RealMedia
        {
            get
            {
                return Get("Filter_RealMedia");
            }
        }

        public static string Filter_RealStream
        {
            get
            {
                return Get("Filter_RealStream");
            }
        }

        public static string Filter_Mov
        {
            get
            {
                return Get("Filter_Mov");
            }
        }

        public static string Filter_Divx
        {
            get
            {
                return Get("Filter_Divx");
            }
        }

        /// <summary>
        /// Looked up on each read in the current UI culture, like every filter key here.
        /// </summary>
        public static string Filter_Midi
        {
            get
            {
                return Get("Filter_Midi");
            }
        }

        public static string Filter_Flv
        {
            get
            {
                return Get("Filter_Flv");
            }
        }

        public static string Filter_Mkv
        {
            get
            {
                return Get("Filter_Mkv");
            }
        }

        public static string Filter_Webm
        {
            get
            {
                return Get("Filter_Webm");
            }
        }

        /// <summary>
        /// Filter_Flac, Filter_Aac, Filter_M4a and Filter_Ogg are four independent entries.
        /// </summary>
        public static string Filter_Flac
        {
            get
            {
                return Get("Filter_Flac");
            }
        }

        public static string Filter_Aac
        {
            get
            {
                return Get("Filter_Aac");
            }
        }

        public static string Filter_M4a
        {
            get
            {
                return Get("Filter_M4a");
            }
        }

        public static string Filter_Ogg
        {
            get
            {
                return Get("Filter_Ogg");
            }
        }

        /// <summary>
        /// Never null: either the text stored under 'Filter_Pdf' or that literal.
        /// </summary>
        public static string Filter_Pdf
        {
            get
            {
                return Get("Filter_Pdf");
            }
        }

        public static string Filter_Sql
        {
            get
            {
                return Get("Filter_Sql");
            }
        }

        public static string Filter_Python
        {
            get
            {
                return Get("Filter_Python");
            }
        }

        public static string Filter_TypeScript
        {
            get
            {
                return Get("Filter_TypeScript");
            }
        }

        /// <summary>
        /// Filter_Json, Filter_Yaml and Filter_Markdown resolve separately, so each needs its own
        /// entry in every culture that translates filters.
        /// </summary>
        public static string Filter_Json
        {
            get
            {
                return Get("Filter_Json");
            }
        }

        public static string Filter_Yaml
        {
            get
            {
                return Get("Filter_Yaml");
            }
        }

        public static string Filter_Markdown
        {
            get
            {
                return Get("Filter_Markdown");
            }
        }

        /// <summary>
        /// Resolved through the culture chain; a culture with no entry of its own uses the neutral
        /// text for 'Filter_Go'.
        /// </summary>
        public static string Filter_Go
        {
            get
            {
                return Get("Filter_Go");
            }
        }

        public static string Filter_Java
        {
            get
            {
                return Get("Filter_Java");
            }
        }

        public static string Filter_Ruby
        {
            get
            {
                return Get("Filter_Ruby");
            }
        }

        public static string Filter_Php
        {
            get
            {
                return Get("Filter_Php");
            }
        }

        public static string Filter_Kotlin
        {
            get
            {
                return Get("Filter_Kotlin");
            }
        }

        public static string Filter_Rust
        {
            get
            {
                return Get("Filter_Rust");
            }
        }

        public static string Filter_Swift
        {
            get
            {
                return Get("Filter_Swift");
            }
        }

        /// <summary>
        /// Filter_C, Filter_Cpp and Filter_CHeader are separate keys, so one can be translated
        /// while another falls back.
        /// </summary>
        public static string Filter_C
        {
            get
            {
                return Get("Filter_C");
            }
        }

        public static string Filter_Cpp
        {
            get
            {
                return Get("Filter_Cpp");
            }
        }

        /// <summary>
        /// An empty entry yields an empty string rather than 'Filter_CHeader'.
        /// </summary>
        public static string Filter_CHeader
        {
            get
            {
                return Get("Filter_CHeader");
            }
        }

        public static string Filter_Shell
        {
            get
            {
                return Get("Filter_Shell");
            }
        }

        public static string Filter_PowerShell
        {
            get
            {
                return Get("Filter_PowerShell");
            }
        }

        public static string Filter_Toml
        {
            get
            {
                return Get("Filter_Toml");
            }
        }

        /// <summary>
        /// The last of the filter keys; like the others it resolves anew on every read.
        /// </summary>
        public static string Filter_Ini
        {
            get
            {
                return Get("Filter_Ini");
            }
        }

        /// <summary>
        /// ViewerMenu_OpenInPlainEditor and Editor_Text_NewWithPlain are independent entries with
        /// independent fallbacks.
        /// </summary>
        public static string ViewerMenu_OpenInPlainEditor
        {
            get
            {
                return Get("ViewerMenu_OpenInPlainEditor");
            }
        }

        public static string Editor_Text_NewWithPlain
        {
            get
            {
                return Get("Editor_Text_NewWithPlain");
            }
        }

        /// <summary>
        /// App_Menu_Account, App_Menu_SignIn and App_Menu_SignOut are separate lookups. A caption
        /// built from one keeps the text of the read that created it.
        /// </summary>
        public static string App_Menu_Account
        {
            get
            {
                return Get("App_Menu_Account");
            }
        }

        public static string App_Menu_SignIn
        {
            get
            {
                return Get("App_Menu_SignIn");
            }
        }

        public static string App_Menu_SignOut
        {
            get
            {
                return Get("App_Menu_SignOut");
            }
        }

        /// <summary>
        /// Menu_Plugins and Menu_ManagePlugins resolve from different entries.
        /// </summary>
        public static string Menu_Plugins
        {
            get
            {
                return Get("Menu_Plugins");
            }
        }

        public static string Menu_ManagePlugins
        {
            get
            {
                return Get("Menu_ManagePlugins");
            }
        }

        /// <summary>
        /// If assigned to FileDialog.Filter, the translated text must keep the '|'-separated
        /// description and pattern pairs; a missing entry supplies 'PluginInstall_FileFilter',
        /// which the dialog rejects with ArgumentException.
        /// </summary>
        public static string PluginInstall_FileFilter
        {
            get
            {
                return Get("PluginInstall_FileFilter");
            }
        }

        public static string PluginInstall_RestartTitle
        {
            get
            {
                return Get("PluginInstall_RestartTitle");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, this returns 'PluginInstall_Failed_Format' and
        /// discards the failure detail.
        /// </summary>
        public static string PluginInstall_Failed_Format
        {
            get
            {
                return Get("PluginInstall_Failed_Format");
            }
        }

        public static string PluginInstall_WarningTitle
        {
            get
            {
                return Get("PluginInstall_WarningTitle");
            }
        }

        /// <summary>
        /// The PluginManager keys that follow are each looked up on their own, so the window title
        /// and the columns can differ in language when resources are incomplete.
        /// </summary>
        public static string PluginManager_Title
        {
            get
            {
                return Get("PluginManager_Title");
            }
        }

        public static string PluginManager_Col_Name
        {
            get
            {
                return Get("PluginManager_Col_Name");
            }
        }

        public static string PluginManager_Col_Version
        {
            get
            {
                return Get("PluginManager_Col_Version");
            }
        }

        public static string PluginManager_Col_Source
        {
            get
            {
                return Get("PluginManager_Col_Source");
            }
        }

        public static string PluginManager_Col_Status
        {
            get
            {
                return Get("PluginManager_Col_Status");
            }
        }

        /// <summary>
        /// PluginManager_Source_Builtin and PluginManager_Source_ThirdParty are separate entries.
        /// Text compared against either must be read under the same UI culture.
        /// </summary>
        public static string PluginManager_Source_Builtin
        {
            get
            {
                return Get("PluginManager_Source_Builtin");
            }
        }

        public static string PluginManager_Source_ThirdParty
        {
            get
            {
                return Get("PluginManager_Source_ThirdParty");
            }
        }

        public static string PluginManager_Status_Enabled
        {
            get
            {
                return Get("PluginManager_Status_Enabled");
            }
        }

        public static string PluginManager_Status_Disabled
        {
            get
            {
                return Get("PluginManager_Status_Disabled");
            }
        }

        /// <summary>
        /// The status keys Enabled, Disabled and Required are independent lookups with separate
        /// fallbacks.
        /// </summary>
        public static string PluginManager_Status_Required
        {
            get
            {
                return Get("PluginManager_Status_Required");
            }
        }

        public static string PluginManager_EnableBtn
        {
            get
            {
                return Get("PluginManager_EnableBtn");
            }
        }

        public static string PluginManager_DisableBtn
        {
            get
            {
                return Get("PluginManager_DisableBtn");
            }
        }

        public static string PluginManager_CloseBtn
        {
            get
            {
                return Get("PluginManager_CloseBtn");
            }
        }

        public static string PluginManager_RestartPrompt
        {
            get
            {
                return Get("PluginManager_RestartPrompt");
            }
        }

        public static string PluginManager_NoSelection
        {
            get
            {
                return Get("PluginManager_NoSelection");
            }
        }

        /// <summary>
        /// This property returns message text only and makes no decision itself about what can be
        /// disabled.
        /// </summary>
        public static string PluginManager_CoreCantDisable
        {
            get
            {
                return Get("PluginManager_CoreCantDisable");
            }
        }

        public static string PluginManager_InstallBtn
        {
            get
            {
                return Get("PluginManager_InstallBtn");
            }
        }

        public static string PluginManager_UninstallBtn
        {
            get
            {
                return Get("PluginManager_UninstallBtn");
            }
        }

        /// <summary>
        /// PluginManager_Install_Installed_Format and PluginManager_Install_Upgraded_Format are
        /// separate patterns, and each must match the arguments its caller supplies.
        /// </summary>
        public static string PluginManager_Install_Installed_Format
        {
            get
            {
                return Get("PluginManager_Install_Installed_Format");
            }
        }

        public static string PluginManager_Install_Upgraded_Format
        {
            get
            {
                return Get("PluginManager_Install_Upgraded_Format");
            }
        }

        public static string PluginManager_Install_MissingId
        {
            get
            {
                return Get("PluginManager_Install_MissingId");
            }
        }

        public static string PluginManager_Install_InvalidId
        {
            get
            {
                return Get("PluginManager_Install_InvalidId");
            }
        }

        /// <summary>
        /// With the entry missing, formatting yields 'PluginManager_Install_AppTooOld_Format', so
        /// any version numbers passed in are not shown.
        /// </summary>
        public static string PluginManager_Install_AppTooOld_Format
        {
            get
            {
                return Get("PluginManager_Install_AppTooOld_Format");
            }
        }

        /// <summary>
        /// If a translated pattern uses more placeholders than the arguments a caller passes,
        /// string.Format throws FormatException after Get has returned.
        /// </summary>
        public static string PluginManager_Install_AssemblyConflict_Format
        {
            get
            {
                return Get("PluginManager_Install_AssemblyConflict_Format");
            }
        }

        /// <summary>
        /// PluginManager_UninstallConfirm_Format and PluginManager_UninstallConfirmTitle resolve
        /// independently of each other.
        /// </summary>
        public static string PluginManager_UninstallConfirm_Format
        {
            get
            {
                return Get("PluginManager_UninstallConfirm_Format");
            }
        }

        /// <summary>
        /// Spelled without an underscore before Title, so the resource entry must use
        /// 'PluginManager_UninstallConfirmTitle' exactly.
        /// </summary>
        public static string PluginManager_UninstallConfirmTitle
        {
            get
            {
                return Get("PluginManager_UninstallConfirmTitle");
            }
        }

        public static string PluginManager_Status_PendingRemoval
        {
            get
            {
                return Get("PluginManager_Status_PendingRemoval");
            }
        }

        public static string PluginManager_Status_Blocked
        {
            get
            {
                return Get("PluginManager_Status_Blocked");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, this yields 'PluginManager_Blocked_Tooltip_Format'
        /// and the reason passed in is dropped.
        /// </summary>
        public static string PluginManager_Blocked_Tooltip_Format
        {
            get
            {
                return Get("PluginManager_Blocked_Tooltip_Format");
            }
        }

        /// <summary>
        /// A separate key from the tooltip pattern above, so one can be translated while the other
        /// falls back.
        /// </summary>
        public static string PluginManager_Blocked_NoReason
        {
            get
            {
                return Get("PluginManager_Blocked_NoReason");
            }
        }

        public static string PluginManager_Status_Licensed
        {
            get
            {
                return Get("PluginManager_Status_Licensed");
            }
        }

        public static string PluginManager_Status_Unlicensed
        {
            get
            {
                return Get("PluginManager_Status_Unlicensed");
            }
        }

        public static string PluginManager_Status_Expired
        {
            get
            {
                return Get("PluginManager_Status_Expired");
            }
        }

        /// <summary>
        /// If formatted with license details while the entry is missing, the tooltip reads
        /// 'PluginManager_License_Tooltip_Format' alone.
        /// </summary>
        public static string PluginManager_License_Tooltip_Format
        {
            get
            {
                return Get("PluginManager_License_Tooltip_Format");
            }
        }

        public static string PluginManager_ManageLicenseBtn
        {
            get
            {
                return Get("PluginManager_ManageLicenseBtn");
            }
        }

        /// <summary>
        /// The License keys that follow are independent lookups, each falling back to its own name.
        /// </summary>
        public static string License_Title
        {
            get
            {
                return Get("License_Title");
            }
        }

        public static string License_ApiKeyLabel
        {
            get
            {
                return Get("License_ApiKeyLabel");
            }
        }

        public static string License_EntitlementsLabel
        {
            get
            {
                return Get("License_EntitlementsLabel");
            }
        }

        public static string License_ExpiresAtLabel
        {
            get
            {
                return Get("License_ExpiresAtLabel");
            }
        }

        public static string License_SaveBtn
        {
            get
            {
                return Get("License_SaveBtn");
            }
        }

        public static string License_RefreshBtn
        {
            get
            {
                return Get("License_RefreshBtn");
            }
        }

        public static string License_CloseBtn
        {
            get
            {
                return Get("License_CloseBtn");
            }
        }

        /// <summary>
        /// If the entry is missing, callers get the text 'License_NoExpiry' wherever an expiry
        /// would otherwise be described.
        /// </summary>
        public static string License_NoExpiry
        {
            get
            {
                return Get("License_NoExpiry");
            }
        }

        public static string License_NoEntitlements
        {
            get
            {
                return Get("License_NoEntitlements");
            }
        }

        public static string License_Saved
        {
            get
            {
                return Get("License_Saved");
            }
        }

        public static string License_RefreshOk
        {
            get
            {
                return Get("License_RefreshOk");
            }
        }

        /// <summary>
        /// License_RefreshOk and License_RefreshFailed are separate entries; a culture may
        /// translate one outcome and not the other.
        /// </summary>
        public static string License_RefreshFailed
        {
            get
            {
                return Get("License_RefreshFailed");
            }
        }

        /// <summary>
        /// Read under the current UI culture each time; distinct from the other restart prompts,
        /// which use their own keys.
        /// </summary>
        public static string License_RestartPrompt
        {
            get
            {
                return Get("License_RestartPrompt");
            }
        }

        public static string FileType_Docx_Display
        {
            get
            {
                return Get("FileType_Docx_Display");
            }
        }

        /// <summary>
        /// If used as the initial name of a new file, the name follows the UI culture at that read,
        /// and a missing entry gives 'FileType_Docx_DefaultName' as the name.
        /// </summary>
        public static string FileType_Docx_DefaultName
        {
            get
            {
                return Get("FileType_Docx_DefaultName");
            }
        }

        public static string FileType_Xlsx_Display
        {
            get
            {
                return Get("FileType_Xlsx_Display");
            }
        }

        public static string FileType_Xlsx_DefaultName
        {
            get
            {
                return Get("FileType_Xlsx_DefaultName");
            }
        }

        public static string FileType_Pptx_Display
        {
            get
            {
                return Get("FileType_Pptx_Display");
            }
        }

        public static string FileType_Pptx_DefaultName
        {
            get
            {
                return Get("FileType_Pptx_DefaultName");
            }
        }

        public static string FileType_Txt_Display
        {
            get
            {
                return Get("FileType_Txt_Display");
            }
        }

        /// <summary>
        /// FileType_Txt_DefaultName and FileType_Txt_Display are separate entries with separate
        /// fallbacks.
        /// </summary>
        public static string FileType_Txt_DefaultName
        {
            get
            {
                return Get("FileType_Txt_DefaultName");
            }
        }

        public static string FileType_Md_Display
        {
            get
            {
                return Get("FileType_Md_Display");
            }
        }

        public static string FileType_Md_DefaultName
        {
            get
            {
                return Get("FileType_Md_DefaultName");
            }
        }

        /// <summary>
        /// NewFile_Menu and NewFile_OtherMenu resolve independently; a caption built from either
        /// keeps the language of its read.
        /// </summary>
        public static string NewFile_Menu
        {
            get
            {
                return Get("NewFile_Menu");
            }
        }

        public static string NewFile_OtherMenu
        {
            get
            {
                return Get("NewFile_OtherMenu");
            }
        }

        public static string NewFile_PromptTitle
        {
            get
            {
                return Get("NewFile_PromptTitle");
            }
        }

        public static string NewFile_NameLabel
        {
            get
            {
                return Get("NewFile_NameLabel");
            }
        }

        public static string NewFile_OkBtn
        {
            get
            {
                return Get("NewFile_OkBtn");
            }
        }

        public static string NewFile_CancelBtn
        {
            get
            {
                return Get("NewFile_CancelBtn");
            }
        }

        /// <summary>
        /// Never null, because Get receives the non-null literal 'NewFile_FolderNotOnDisk'.
        /// </summary>
        public static string NewFile_FolderNotOnDisk
        {
            get
            {
                return Get("NewFile_FolderNotOnDisk");
            }
        }

        /// <summary>
        /// As a pattern with the entry absent, this returns 'NewFile_CreateFailed_Format' and the
        /// error detail passed in is lost.
        /// </summary>
        public static string NewFile_CreateFailed_Format
        {
            get
            {
                return Get("NewFile_CreateFailed_Format");
            }
        }

        public static string NewFile_OpenFailed_Format
        {
            get
            {
                return Get("NewFile_OpenFailed_Format");
            }
        }

        public static string FileTypes_MenuItem
        {
            get
            {
                return Get("FileTypes_MenuItem");
            }
        }

        /// <summary>
        /// The FileTypes column keys that follow are independent header lookups.
        /// </summary>
        public static string FileTypes_Title
        {
            get
            {
                return Get("FileTypes_Title");
            }
        }

        public static string FileTypes_Col_Extension
        {
            get
            {
                return Get("FileTypes_Col_Extension");
            }
        }

        public static string FileTypes_Col_DisplayName
        {
            get
            {
                return Get("FileTypes_Col_DisplayName");
            }
        }

        public static string FileTypes_Col_DefaultName
        {
            get
            {
                return Get("FileTypes_Col_DefaultName");
            }
        }

        /// <summary>
        /// An empty entry gives an empty header, not 'FileTypes_Col_TemplateKind'.
        /// </summary>
        public static string FileTypes_Col_TemplateKind
        {
            get
            {
                return Get("FileTypes_Col_TemplateKind");
            }
        }

        public static string FileTypes_Col_TemplateText
        {
            get
            {
                return Get("FileTypes_Col_TemplateText");
            }
        }

        public static string FileTypes_Col_SortOrder
        {
            get
            {
                return Get("FileTypes_Col_SortOrder");
            }
        }

        public static string FileTypes_Col_Enabled
        {
            get
            {
                return Get("FileTypes_Col_Enabled");
            }
        }

        public static string FileTypes_SaveBtn
        {
            get
            {
                return Get("FileTypes_SaveBtn");
            }
        }

        public static string FileTypes_CancelBtn
        {
            get
            {
                return Get("FileTypes_CancelBtn");
            }
        }

        /// <summary>
        /// If the translated pattern needs more arguments than a caller supplies, formatting throws
        /// FormatException; Get only covers the lookup.
        /// </summary>
        public static string FileTypes_SaveFailed_Format
        {
            get
            {
                return Get("FileTypes_SaveFailed_Format");
            }
        }

        /// <summary>
        /// Reindex_MenuItem and Reconcile_MenuItem are separate keys, each resolved on its own.
        /// </summary>
        public static string Reindex_MenuItem
        {
            get
            {
                return Get("Reindex_MenuItem");
            }
        }

        public static string Reconcile_MenuItem
        {
            get
            {
                return Get("Reconcile_MenuItem");
            }
        }

        public static string Reconcile_Title
        {
            get
            {
                return Get("Reconcile_Title");
            }
        }

        public static string Reconcile_Scanning
        {
            get
            {
                return Get("Reconcile_Scanning");
            }
        }

        /// <summary>
        /// Reconcile_GroupUntracked_Format and Reconcile_GroupMissing_Format are separate patterns,
        /// and each must match the count its caller passes.
        /// </summary>
        public static string Reconcile_GroupUntracked_Format
        {
            get
            {
                return Get("Reconcile_GroupUntracked_Format");
            }
        }

        public static string Reconcile_GroupMissing_Format
        {
            get
            {
                return Get("Reconcile_GroupMissing_Format");
            }
        }

        /// <summary>
        /// Looked up on every read, so status text set after a language change picks up the new
        /// language.
        /// </summary>
        public static string Reconcile_InSync
        {
            get
            {
                return Get("Reconcile_InSync");
            }
        }

        public static string Reconcile_ApplyBtn
        {
            get
            {
                return Get("Reconcile_ApplyBtn");
            }
        }

        public static string Reconcile_CancelBtn
        {
            get
            {
                return Get("Reconcile_CancelBtn");
            }
        }

        /// <summary>
        /// With the entry missing, formatting the summary returns 'Reconcile_Summary_Format' and
        /// none of the counts appear.
        /// </summary>
        public static string Reconcile_Summary_Format
        {
            get
            {
                return Get("Reconcile_Summary_Format");
            }
        }

        /// <summary>
        /// As a pattern with the entry absent, this yields 'Reconcile_ScanFailed_Format' and drops
        /// the error passed in.
        /// </summary>
        public static string Reconcile_ScanFailed_Format
        {
            get
            {
                return Get("Reconcile_ScanFailed_Format");
            }
        }

        public static string FileType_Rtf_Display
        {
            get
            {
                return Get("FileType_Rtf_Display");
            }
        }

        /// <summary>
        /// If used to name a new file, the name depends on the UI culture of that read; a missing
        /// entry makes the name the literal key.
        /// </summary>
        public static string FileType_Rtf_DefaultName
        {
            get
            {
                return Get("FileType_Rtf_DefaultName");
            }
        }

        /// <summary>
        /// NoteTemplate_Title, NoteTemplate_Tasks and NoteTemplate_Notes resolve separately. If
        /// joined into a template, each part can fall back on its own.
        /// </summary>
        public static string NoteTemplate_Title
        {
            get
            {
                return Get("NoteTemplate_Title");
            }
        }

        public static string NoteTemplate_Tasks
        {
            get
            {
                return Get("NoteTemplate_Tasks");
            }
        }

        public static string NoteTemplate_Notes
        {
            get
            {
                return Get("NoteTemplate_Notes");
            }
        }

        /// <summary>
        /// A separate header key from the other FileTypes columns, with its own fallback.
        /// </summary>
        public static string FileTypes_Col_OpenExternal
        {
            get
            {
                return Get("FileTypes_Col_OpenExternal");
            }
        }

        public static string NotesCalendar_MenuItem
        {
            get
            {
                return Get("NotesCalendar_MenuItem");
            }
        }

        /// <summary>
        /// The NotesCalendar keys are independent lookups, read anew on each access.
        /// </summary>
        public static string NotesCalendar_Title
        {
            get
            {
                return Get("NotesCalendar_Title");
            }
        }

        public static string NotesCalendar_SearchLabel
        {
            get
            {
                return Get("NotesCalendar_SearchLabel");
            }
        }

        public static string NotesCalendar_NotesOnly
        {
            get
            {
                return Get("NotesCalendar_NotesOnly");
            }
        }

        public static string NotesCalendar_Col_Name
        {
            get
            {
                return Get("NotesCalendar_Col_Name");
            }
        }

        public static string NotesCalendar_Col_Folder
        {
            get
            {
                return Get("NotesCalendar_Col_Folder");
            }
        }

        public static string NotesCalendar_Col_Date
        {
            get
            {
                return Get("NotesCalendar_Col_Date");
            }
        }

        /// <summary>
        /// An empty entry gives an empty string; a missing entry gives the literal
        /// 'NotesCalendar_DayEmpty'.
        /// </summary>
        public static string NotesCalendar_DayEmpty
        {
            get
            {
                return Get("NotesCalendar_DayEmpty");
            }
        }

        /// <summary>
        /// If used as the name of a root node, that name follows the UI culture of the read and can
        /// differ between sessions run in different languages.
        /// </summary>
        public static string GroupShared_RootName
        {
            get
            {
                return Get("GroupShared_RootName");
            }
        }

        public static string Share_ShareFile
        {
            get
            {
                return Get("Share_ShareFile");
            }
        }

        public static string Share_StopSharingFile
        {
            get
            {
                return Get("Share_StopSharingFile");
            }
        }

        public static string Share_ShareFolder
        {
            get
            {
                return Get("Share_ShareFolder");
            }
        }

        public static string Share_StopSharingFolder
        {
            get
            {
                return Get("Share_StopSharingFolder");
            }
        }

        /// <summary>
        /// Share_FolderShared_Format and Share_FolderUnshared_Format are separate patterns with
        /// separate fallbacks.
        /// </summary>
        public static string Share_FolderShared_Format
        {
            get
            {
                return Get("Share_FolderShared_Format");
            }
        }

        public static string Share_FolderUnshared_Format
        {
            get
            {
                return Get("Share_FolderUnshared_Format");
            }
        }

        public static string Share_Title
        {
            get
            {
                return Get("Share_Title");
            }
        }

        /// <summary>
        /// With the entry missing, formatting a sharer's name through this returns
        /// 'Share_SharedByTooltip_Format' and the name is not shown.
        /// </summary>
        public static string Share_SharedByTooltip_Format
        {
            get
            {
                return Get("Share_SharedByTooltip_Format");
            }
        }

        public static string Home_MenuItem
        {
            get
            {
                return Get("Home_MenuItem");
            }
        }

        /// <summary>
        /// If used as a default name, the value is fixed in the language active at the read; a
        /// missing entry yields 'Home_DefaultCenterName'.
        /// </summary>
        public static string Home_DefaultCenterName
        {
            get
            {
                return Get("Home_DefaultCenterName");
            }
        }

        public static string Home_RecentDocs
        {
            get
            {
                return Get("Home_RecentDocs");
            }
        }

        public static string Home_NoRecentDocs
        {
            get
            {
                return Get("Home_NoRecentDocs");
            }
        }

        public static string Home_UpcomingEvents
        {
            get
            {
                return Get("Home_UpcomingEvents");
            }
        }

        public static string Home_NoEvents
        {
            get
            {
                return Get("Home_NoEvents");
            }
        }

        /// <summary>
        /// Never null, so a caller can use it directly as a placeholder name.
        /// </summary>
        public static string Home_UntitledEvent
        {
            get
            {
                return Get("Home_UntitledEvent");
            }
        }

        public static string Home_GetStarted_Title
        {
            get
            {
                return Get("Home_GetStarted_Title");
            }
        }

        /// <summary>
        /// Home_GetStarted_Title, Home_GetStarted_Body and the related hint keys resolve
        /// independently of each other.
        /// </summary>
        public static string Home_GetStarted_Body
        {
            get
            {
                return Get("Home_GetStarted_Body");
            }
        }

        public static string Home_GetStarted_AddFolders
        {
            get
            {
                return Get("Home_GetStarted_AddFolders");
            }
        }

        public static string Home_GetStarted_LeftHint
        {
            get
            {
                return Get("Home_GetStarted_LeftHint");
            }
        }

        public static string Home_Tiles_Header
        {
            get
            {
                return Get("Home_Tiles_Header");
            }
        }

        /// <summary>
        /// Read on each access under the current UI culture, like every tile label.
        /// </summary>
        public static string Home_Tile_TrialBadge
        {
            get
            {
                return Get("Home_Tile_TrialBadge");
            }
        }

        public static string Home_Tile_Bookmarks
        {
            get
            {
                return Get("Home_Tile_Bookmarks");
            }
        }

        public static string Home_Tile_Photos
        {
            get
            {
                return Get("Home_Tile_Photos");
            }
        }

        public static string Home_Tile_Ai
        {
            get
            {
                return Get("Home_Tile_Ai");
            }
        }

        public static string Home_Tile_Notes
        {
            get
            {
                return Get("Home_Tile_Notes");
            }
        }

        public static string Home_Tile_Calendar
        {
            get
            {
                return Get("Home_Tile_Calendar");
            }
        }

        public static string Home_Tile_Records
        {
            get
            {
                return Get("Home_Tile_Records");
            }
        }

        /// <summary>
        /// The Promo keys are four separate lookups with separate fallbacks.
        /// </summary>
        public static string Promo_Title
        {
            get
            {
                return Get("Promo_Title");
            }
        }

        public static string Promo_Text
        {
            get
            {
                return Get("Promo_Text");
            }
        }

        public static string Promo_Help
        {
            get
            {
                return Get("Promo_Help");
            }
        }

        public static string Promo_Listen
        {
            get
            {
                return Get("Promo_Listen");
            }
        }

        /// <summary>
        /// Ribbon_Header and Ribbon_Intro resolve from different entries and can end up in
        /// different languages.
        /// </summary>
        public static string Ribbon_Header
        {
            get
            {
                return Get("Ribbon_Header");
            }
        }

        public static string Ribbon_Intro
        {
            get
            {
                return Get("Ribbon_Intro");
            }
        }

        public static string Ribbon_StartImport
        {
            get
            {
                return Get("Ribbon_StartImport");
            }
        }

        public static string Ribbon_Collapse
        {
            get
            {
                return Get("Ribbon_Collapse");
            }
        }

        public static string Ribbon_Expand
        {
            get
            {
                return Get("Ribbon_Expand");
            }
        }

        public static string Ribbon_Counting
        {
            get
            {
                return Get("Ribbon_Counting");
            }
        }

        public static string Ribbon_Scanning
        {
            get
            {
                return Get("Ribbon_Scanning");
            }
        }

        /// <summary>
        /// As a pattern with the entry missing, this returns 'Ribbon_NewCount_Format' and the count
        /// passed in is dropped.
        /// </summary>
        public static string Ribbon_NewCount_Format
        {
            get
            {
                return Get("Ribbon_NewCount_Format");
            }
        }

        public static string Ribbon_AllLinked
        {
            get
            {
                return Get("Ribbon_AllLinked");
            }
        }

        public static string Ribbon_Info_Bookmarks
        {
            get
            {
                return Get("Ribbon_Info_Bookmarks");
            }
        }

        public static string Ribbon_Info_Folder
        {
            get
            {
                return Get("Ribbon_Info_Folder");
            }
        }

        /// <summary>
        /// The Premium keys that follow are independent lookups, each falling back to its own name.
        /// </summary>
        public static string Premium_Title
        {
            get
            {
                return Get("Premium_Title");
            }
        }

        public static string Premium_Intro
        {
            get
            {
                return Get("Premium_Intro");
            }
        }

        public static string Premium_SignIn
        {
            get
            {
                return Get("Premium_SignIn");
            }
        }

        public static string Premium_LockedHint
        {
            get
            {
                return Get("Premium_LockedHint");
            }
        }

        public static string Premium_Buy
        {
            get
            {
                return Get("Premium_Buy");
            }
        }

        public static string Premium_Info_AirChat
        {
            get
            {
                return Get("Premium_Info_AirChat");
            }
        }

        public static string Premium_Info_AirWeb
        {
            get
            {
                return Get("Premium_Info_AirWeb");
            }
        }

        public static string Premium_Info_PhotoSync
        {
            get
            {
                return Get("Premium_Info_PhotoSync");
            }
        }

        public static string Premium_Info_AI
        {
            get
            {
                return Get("Premium_Info_AI");
            }
        }

        /// <summary>
        /// Home_Folder_Notes, Home_Folder_Calendar, Home_Folder_Records and Home_Folder_Features
        /// are separate entries. If used as folder names, each follows the UI culture of its read.
        /// </summary>
        public static string Home_Folder_Notes
        {
            get
            {
                return Get("Home_Folder_Notes");
            }
        }

        public static string Home_Folder_Calendar
        {
            get
            {
                return Get("Home_Folder_Calendar");
            }
        }

        public static string Home_Folder_Records
        {
            get
            {
                return Get("Home_Folder_Records");
            }
        }

        public static string Home_Folder_Features
        {
            get
            {
                return Get("Home_Folder_Features");
            }
        }

        /// <summary>
        /// The Feature keys resolve one by one, so a partial translation can leave some feature
        /// names as raw keys.
        /// </summary>
        public static string Feature_PhotoSync
        {
            get
            {
                return Get("Feature_PhotoSync");
            }
        }

        public static string Feature_Calendar
        {
            get
            {
                return Get("Feature_Calendar");
            }
        }

        public static string Feature_Activity
        {
            get
            {
                return Get("Feature_Activity");
            }
        }

        public static string Feature_AirWeb
        {
            get
            {
                return Get("Feature_AirWeb");
            }
        }

        public static string Feature_AirChat
        {
            get
            {
                return Get("Feature_AirChat");
            }
        }

        public static string Feature_NoteWord
        {
            get
            {
                return Get("Feature_NoteWord");
            }
        }

        public static string Feature_ReleaseNote
        {
            get
            {
                return Get("Feature_ReleaseNote");
            }
        }

        public static string Home_Weather
        {
            get
            {
                return Get("Home_Weather");
            }
        }

        public static string Home_WeatherSetLocation
        {
            get
            {
                return Get("Home_WeatherSetLocation");
            }
        }

        /// <summary>
        /// If the resources cannot be read, Get catches the exception and this returns
        /// 'Home_WeatherUnavailable'.
        /// </summary>
        public static string Home_WeatherUnavailable
        {
            get
            {
                return Get("Home_WeatherUnavailable");
            }
        }

        /// <summary>
        /// The Weather condition keys from Weather_Clear to Weather_Thunder are independent
        /// lookups. Text compared against them must be read under one UI culture.
        /// </summary>
        public static string Weather_Clear
        {
            get
            {
                return Get("Weather_Clear");
            }
        }

        public static string Weather_Partly
        {
            get
            {
                return Get("Weather_Partly");
            }
        }

        public static string Weather_Cloudy
        {
            get
            {
                return Get("Weather_Cloudy");
            }
        }

        public static string Weather_Fog
        {
            get
            {
                return Get("Weather_Fog");
            }
        }

        public static string Weather_Drizzle
        {
            get
            {
                return Get("Weather_Drizzle");
            }
        }

        public static string Weather_Rain
        {
            get
            {
                return Get("Weather_Rain");
            }
        }

        public static string Weather_Snow
        {
            get
            {
                return Get("Weather_Snow");
            }
        }

        /// <summary>
        /// An empty entry gives an empty label rather than 'Weather_Thunder', since only null
        /// triggers the fallback.
        /// </summary>
        public static string Weather_Thunder
        {
            get
            {
                return Get("Weather_Thunder");
            }
        }

        public static string Home_News
        {
            get
            {
                return Get("Home_News");
            }
        }

        /// <summary>
        /// Looked up on every read, so a loading text refreshed repeatedly follows a culture
        /// change.
        /// </summary>
        public static string Home_NewsLoading
        {
            get
            {
                return Get("Home_NewsLoading");
            }
        }

        public static string Home_Settings
        {
            get
            {
                return Get("Home_Settings");
            }
        }

        public static string Home_Refresh
        {
            get
            {
                return Get("Home_Refresh");
            }
        }

        public static string Home_History
        {
            get
            {
                return Get("Home_History");
            }
        }

        public static string Home_Menu_Show
        {
            get
            {
                return Get("Home_Menu_Show");
            }
        }

        public static string Home_Menu_ImportFiles
        {
            get
            {
                return Get("Home_Menu_ImportFiles");
            }
        }

        public static string Home_Menu_ImportFolder
        {
            get
            {
                return Get("Home_Menu_ImportFolder");
            }
        }

        public static string Home_AddEvent
        {
            get
            {
                return Get("Home_AddEvent");
            }
        }

        /// <summary>
        /// Dash_SearchSources, Dash_SearchHint and Dash_KeywordOption are separate entries with
        /// separate fallbacks.
        /// </summary>
        public static string Dash_SearchSources
        {
            get
            {
                return Get("Dash_SearchSources");
            }
        }

        public static string Dash_SearchHint
        {
            get
            {
                return Get("Dash_SearchHint");
            }
        }

        public static string Dash_KeywordOption
        {
            get
            {
                return Get("Dash_KeywordOption");
            }
        }

        /// <summary>
        /// The QuickEvent keys are each fetched on their own, so a partial translation can mix
        /// languages in one form.
        /// </summary>
        public static string QuickEvent_Title
        {
            get
            {
                return Get("QuickEvent_Title");
            }
        }

        public static string QuickEvent_Prompt
        {
            get
            {
                return Get("QuickEvent_Prompt");
            }
        }

        public static string QuickEvent_Hint
        {
            get
            {
                return Get("QuickEvent_Hint");
            }
        }

        public static string QuickEvent_Add
        {
            get
            {
                return Get("QuickEvent_Add");
            }
        }

        public static string QuickEvent_Cancel
        {
            get
            {
                return Get("QuickEvent_Cancel");
            }
        }

        public static string QuickEvent_NoCalendar
        {
            get
            {
                return Get("QuickEvent_NoCalendar");
            }
        }

        public static string QuickEvent_AiFailed
        {
            get
            {
                return Get("QuickEvent_AiFailed");
            }
        }

        /// <summary>
        /// Never null; when the entry is missing, callers get 'QuickEvent_NoDate' verbatim.
        /// </summary>
        public static string QuickEvent_NoDate
        {
            get
            {
                return Get("QuickEvent_NoDate");
            }
        }

        public static string QuickEvent_Added
        {
            get
            {
                return Get("QuickEvent_Added");
            }
        }

        /// <summary>
        /// DashHist_Title and DashHist_MenuItem are different keys, each resolved independently.
        /// </summary>
        public static string DashHist_Title
        {
            get
            {
                return Get("DashHist_Title");
            }
        }

        public static string DashHist_MenuItem
        {
            get
            {
                return Get("DashHist_MenuItem");
            }
        }

        public static string DashHist_Search
        {
            get
            {
                return Get("DashHist_Search");
            }
        }

        public static string DashHist_SearchBtn
        {
            get
            {
                return Get("DashHist_SearchBtn");
            }
        }

        public static string DashHist_Col_Date
        {
            get
            {
                return Get("DashHist_Col_Date");
            }
        }

        public static string DashHist_Col_Section
        {
            get
            {
                return Get("DashHist_Col_Section");
            }
        }

        public static string DashHist_Col_Title
        {
            get
            {
                return Get("DashHist_Col_Title");
            }
        }

        public static string DashHist_Col_Detail
        {
            get
            {
                return Get("DashHist_Col_Detail");
            }
        }

        public static string DashHist_Col_Source
        {
            get
            {
                return Get("DashHist_Col_Source");
            }
        }

        /// <summary>
        /// The DashHist section keys News, Weather, Doc and Event are separate lookups. If a caller
        /// matches stored section text against them, both must come from the same culture.
        /// </summary>
        public static string DashHist_Sec_News
        {
            get
            {
                return Get("DashHist_Sec_News");
            }
        }

        public static string DashHist_Sec_Weather
        {
            get
            {
                return Get("DashHist_Sec_Weather");
            }
        }

        public static string DashHist_Sec_Doc
        {
            get
            {
                return Get("DashHist_Sec_Doc");
            }
        }

        public static string DashHist_Sec_Event
        {
            get
            {
                return Get("DashHist_Sec_Event");
            }
        }

        public static string Dash_Title
        {
            get
            {
                return Get("Dash_Title");
            }
        }

        public static string Dash_SettingsMenuItem
        {
            get
            {
                return Get("Dash_SettingsMenuItem");
            }
        }

        public static string Dash_WeatherSection
        {
            get
            {
                return Get("Dash_WeatherSection");
            }
        }

        /// <summary>
        /// Dash_Location and Dash_LocationMulti resolve from different entries, so the single and
        /// multiple variants can fall back independently.
        /// </summary>
        public static string Dash_Location
        {
            get
            {
                return Get("Dash_Location");
            }
        }

        public static string Dash_LocationMulti
        {
            get
            {
                return Get("Dash_LocationMulti");
            }
        }

        public static string Dash_CitiesLabel
        {
            get
            {
                return Get("Dash_CitiesLabel");
            }
        }

        public static string Dash_CitiesEditBtn
        {
            get
            {
                return Get("Dash_CitiesEditBtn");
            }
        }

        /// <summary>
        /// The Cities keys are independent lookups, read anew each time.
        /// </summary>
        public static string Cities_Title
        {
            get
            {
                return Get("Cities_Title");
            }
        }

        public static string Cities_Hint
        {
            get
            {
                return Get("Cities_Hint");
            }
        }

        public static string Cities_AddBtn
        {
            get
            {
                return Get("Cities_AddBtn");
            }
        }

        public static string Cities_None
        {
            get
            {
                return Get("Cities_None");
            }
        }

        public static string Dash_RetentionLabel
        {
            get
            {
                return Get("Dash_RetentionLabel");
            }
        }

        /// <summary>
        /// The retention option keys from Dash_Retention_1m to Dash_Retention_Forever are separate
        /// entries. An option list built from them keeps the language of the read that filled it.
        /// </summary>
        public static string Dash_Retention_1m
        {
            get
            {
                return Get("Dash_Retention_1m");
            }
        }

        public static string Dash_Retention_3m
        {
            get
            {
                return Get("Dash_Retention_3m");
            }
        }

        public static string Dash_Retention_6m
        {
            get
            {
                return Get("Dash_Retention_6m");
            }
        }

        public static string Dash_Retention_1y
        {
            get
            {
                return Get("Dash_Retention_1y");
            }
        }

        /// <summary>
        /// An empty entry gives an empty option text, not 'Dash_Retention_Forever'.
        /// </summary>
        public static string Dash_Retention_Forever
        {
            get
            {
                return Get("Dash_Retention_Forever");
            }
        }

        public static string Dash_ClocksBtn
        {
            get
            {
                return Get("Dash_ClocksBtn");
            }
        }

        /// <summary>
        /// Clocks_Title and the Clocks column keys resolve independently of each other.
        /// </summary>
        public static string Clocks_Title
        {
            get
            {
                return Get("Clocks_Title");
            }
        }

        public static string Clocks_Hint
        {
            get
            {
                return Get("Clocks_Hint");
            }
        }

        public static string Clocks_LabelCol
        {
            get
            {
                return Get("Clocks_LabelCol");
            }
        }

        public static string Clocks_ZoneCol
        {
            get
            {
                return Get("Clocks_ZoneCol");
            }
        }

        /// <summary>
        /// If the entry is missing, the label reads 'Clocks_LocalTime' verbatim.
        /// </summary>
        public static string Clocks_LocalTime
        {
            get
            {
                return Get("Clocks_LocalTime");
            }
        }

        public static string Dash_Units
        {
            get
            {
                return Get("Dash_Units");
            }
        }

        /// <summary>
        /// Dash_Units_Metric and Dash_Units_Imperial are separate entries. If a caller compares a
        /// selection's text against either, both sides must be read under the same UI culture.
        /// </summary>
        public static string Dash_Units_Metric
        {
            get
            {
                return Get("Dash_Units_Metric");
            }
        }

        public static string Dash_Units_Imperial
        {
            get
            {
                return Get("Dash_Units_Imperial");
            }
        }

        public static string Dash_Language
        {
            get
            {
                return Get("Dash_Language");
            }
        }

        /// <summary>
        /// Resolved under the current UI culture like any other entry, so this option's wording
        /// follows the language that is active now.
        /// </summary>
        public static string Dash_Lang_Auto
        {
            get
            {
                return Get("Dash_Lang_Auto");
            }
        }

        public static string Dash_NewsSection
        {
            get
            {
                return Get("Dash_NewsSection");
            }
        }

        public static string Dash_Sources
        {
            get
            {
                return Get("Dash_Sources");
            }
        }

        public static string Dash_Col_Name
        {
            get
            {
                return Get("Dash_Col_Name");
            }
        }

        /// <summary>
        /// Dash_Col_Name and Dash_Col_Url are independent header lookups.
        /// </summary>
        public static string Dash_Col_Url
        {
            get
            {
                return Get("Dash_Col_Url");
            }
        }

        public static string Dash_AddBtn
        {
            get
            {
                return Get("Dash_AddBtn");
            }
        }

        public static string Dash_EditBtn
        {
            get
            {
                return Get("Dash_EditBtn");
            }
        }

        public static string Dash_RemoveBtn
        {
            get
            {
                return Get("Dash_RemoveBtn");
            }
        }

        /// <summary>
        /// Dash_AiCurate, Dash_AiTranslate and Dash_AiSummary resolve separately, each with its own
        /// fallback.
        /// </summary>
        public static string Dash_AiCurate
        {
            get
            {
                return Get("Dash_AiCurate");
            }
        }

        public static string Dash_AiTranslate
        {
            get
            {
                return Get("Dash_AiTranslate");
            }
        }

        public static string Dash_AiSummary
        {
            get
            {
                return Get("Dash_AiSummary");
            }
        }

        public static string Dash_SourceLabel
        {
            get
            {
                return Get("Dash_SourceLabel");
            }
        }

        public static string Dash_SourceUrl
        {
            get
            {
                return Get("Dash_SourceUrl");
            }
        }

        public static string Dash_Save
        {
            get
            {
                return Get("Dash_Save");
            }
        }

        public static string Dash_Cancel
        {
            get
            {
                return Get("Dash_Cancel");
            }
        }

        /// <summary>
        /// The Hub keys that follow are separate lookups, fetched on every read.
        /// </summary>
        public static string Hub_ActAsHub
        {
            get
            {
                return Get("Hub_ActAsHub");
            }
        }

        public static string Hub_PairBtn
        {
            get
            {
                return Get("Hub_PairBtn");
            }
        }

        /// <summary>
        /// Named RunningFormat with no underscore. If a caller formats it while the entry is
        /// missing, the result is 'Hub_RunningFormat' with the arguments ignored.
        /// </summary>
        public static string Hub_RunningFormat
        {
            get
            {
                return Get("Hub_RunningFormat");
            }
        }

        public static string Hub_Stopped
        {
            get
            {
                return Get("Hub_Stopped");
            }
        }

        public static string Hub_StoreProviderName
        {
            get
            {
                return Get("Hub_StoreProviderName");
            }
        }

        public static string Hub_EnterCode
        {
            get
            {
                return Get("Hub_EnterCode");
            }
        }

        public static string Hub_EnterAddress
        {
            get
            {
                return Get("Hub_EnterAddress");
            }
        }

        public static string Hub_PairOk
        {
            get
            {
                return Get("Hub_PairOk");
            }
        }

        /// <summary>
        /// As a pattern with the entry absent, this returns 'Hub_PairFail_Format' and the failure
        /// reason passed in is dropped.
        /// </summary>
        public static string Hub_PairFail_Format
        {
            get
            {
                return Get("Hub_PairFail_Format");
            }
        }

        public static string Hub_FindBtn
        {
            get
            {
                return Get("Hub_FindBtn");
            }
        }

        /// <summary>
        /// Never null, because Get is called with the non-null literal 'Hub_NoneFound'.
        /// </summary>
        public static string Hub_NoneFound
        {
            get
            {
                return Get("Hub_NoneFound");
            }
        }

        public static string Hub_PickedHint
        {
            get
            {
                return Get("Hub_PickedHint");
            }
        }

        /// <summary>
        /// Share_ReviewOnly is a different key from Share_ReviewOnlyTitle and
        /// Share_ReviewOnly_NoSave, so each needs its own entry.
        /// </summary>
        public static string Share_ReviewOnly
        {
            get
            {
                return Get("Share_ReviewOnly");
            }
        }

        public static string Share_AllowEditing
        {
            get
            {
                return Get("Share_AllowEditing");
            }
        }

        /// <summary>
        /// If the resources are unreadable, this yields 'Share_ReadOnlyBlocked_Message' rather than
        /// throwing.
        /// </summary>
        public static string Share_ReadOnlyBlocked_Message
        {
            get
            {
                return Get("Share_ReadOnlyBlocked_Message");
            }
        }

        public static string SharedFiles_MenuItem
        {
            get
            {
                return Get("SharedFiles_MenuItem");
            }
        }

        public static string SharedFiles_Title
        {
            get
            {
                return Get("SharedFiles_Title");
            }
        }

        /// <summary>
        /// SharedFiles_GroupSharedOut_Format and SharedFiles_GroupReceived_Format are separate
        /// patterns, and each must match the arguments its caller passes.
        /// </summary>
        public static string SharedFiles_GroupSharedOut_Format
        {
            get
            {
                return Get("SharedFiles_GroupSharedOut_Format");
            }
        }

        public static string SharedFiles_GroupReceived_Format
        {
            get
            {
                return Get("SharedFiles_GroupReceived_Format");
            }
        }

        public static string SharedFiles_Col_Name
        {
            get
            {
                return Get("SharedFiles_Col_Name");
            }
        }

        public static string SharedFiles_Col_Folder
        {
            get
            {
                return Get("SharedFiles_Col_Folder");
            }
        }

        public static string SharedFiles_Col_Permission
        {
            get
            {
                return Get("SharedFiles_Col_Permission");
            }
        }

        /// <summary>
        /// The SharedFiles column keys resolve independently, so a header can fall back while the
        /// others translate.
        /// </summary>
        public static string SharedFiles_Col_Sharer
        {
            get
            {
                return Get("SharedFiles_Col_Sharer");
            }
        }

        public static string SharedFiles_Empty
        {
            get
            {
                return Get("SharedFiles_Empty");
            }
        }

        public static string SharedFiles_UnknownSharer
        {
            get
            {
                return Get("SharedFiles_UnknownSharer");
            }
        }

        public static string SharedFiles_Online
        {
            get
            {
                return Get("SharedFiles_Online");
            }
        }

        public static string SharedFiles_Offline
        {
            get
            {
                return Get("SharedFiles_Offline");
            }
        }

        /// <summary>
        /// SharedFiles_Online, SharedFiles_Offline and SharedFiles_OwnerOffline are three
        /// independent lookups. Text compared against them must come from the same culture.
        /// </summary>
        public static string SharedFiles_OwnerOffline
        {
            get
            {
                return Get("SharedFiles_OwnerOffline");
            }
        }

        /// <summary>
        /// The last wrapper. Like all the others it passes its own name to Get, so it returns the
        /// translated text or 'SharedFiles_FetchFailed', never null.
        /// </summary>
        public static string SharedFiles_FetchFailed
        {
            get
            {
                return Get("SharedFiles_FetchFailed");
            }
        }
    }
}
