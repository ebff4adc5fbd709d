using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    public class BusinessDbClass
    {
    #region vars & methods

        /// <summary>
        /// Every tree load writes to this form, so it must be assigned before FillParentNode is
        /// called.
        /// </summary>
        public static FormImportMessage MsgForm;

        /// <summary>
        /// When true, the MsgForm progress window is neither shown nor hidden
        /// while the tree is loaded from the database. Used by the background
        /// loader so the user never sees the progress window open and close.
        /// </summary>
        public static bool SuppressLoadUi;

        private static BraroVan.Common.BusinessClass dbInstance = BraroVan.Common.BusinessClass.Instance;
        private static BraroVan.Document.Editor.EditorControlClass m_class;
        /// <summary>
        /// These are 1-based running counters for the progress form, reset at the start of each
        /// FillParentNode.
        /// </summary>
        private static int FolderNum;
        private static int FileNum;

        private static EditorList editor = EditorList.Instance;

        /// <summary>
        /// The form is recreated in FilesBackup if a previous backup closed and disposed it.
        /// </summary>
        private static FormSavePrompt _backupForm = new FormSavePrompt();
        private static BraroVan.Document.Editor.DocNodeData _FolderTag;
        private static BraroVan.Document.Editor.FileDocNodeData _FileTag;
        private static string _curAppPath;

        // Process-lifetime "schema reconciled" flag. Reset on app restart so a new
        // installation against an older DB file gets its column adds applied once.
        // TryRunDdl swallows duplicate-column errors either way, so this is just a
        // cache to save a no-op ALTER per project open.
        private static bool _schemaMigrated;

        // Idempotent schema migration. Databases created before some columns
        // and tables existed are reconciled non-destructively here at the
        // first FillParentNode call.
        public static void EnsureSchemaMigrations()
        {
            // Only the first call per process does any work. Later calls return at once.
            if (_schemaMigrated) return;
            // The flag is set before any DDL runs. A failure part-way through is therefore not
            // retried on later opens in this process, because the catch below swallows it.
            _schemaMigrated = true;

            try
            {
                // Sqlite gets TEXT and any other provider gets MEMO. Every free-text column added
                // in this migration chain is typed through this choice.
                string memo = BraroVan.Common.AdoNet.Db.DataProvider == "Microsoft.Data.Sqlite"
                    ? "TEXT"
                    : "MEMO";
                // Each ALTER fails harmlessly once the column exists, so this block runs again
                // without changing anything.
                TryRunDdl("ALTER TABLE T_File ADD COLUMN LocalSummary " + memo);
                TryRunDdl("ALTER TABLE T_Folder ADD COLUMN PartnerFolderId INTEGER");

                // Search & indexing columns.
                TryRunDdl("ALTER TABLE T_File ADD COLUMN ContentHash " + memo);
                TryRunDdl("ALTER TABLE T_File ADD COLUMN LastIndexedAt " + memo);
                TryRunDdl("ALTER TABLE T_File ADD COLUMN IndexedMtime " + memo);

                // Delete marker columns; the tree load skips rows with DeletedAt set.
                TryRunDdl("ALTER TABLE T_File ADD COLUMN DeletedAt "    + memo);
                TryRunDdl("ALTER TABLE T_File ADD COLUMN DeletedReason " + memo);
                TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tfile_deleted "
                    + "ON T_File (DeletedAt)");

                // Event location column.
                TryRunDdl("ALTER TABLE T_Event ADD COLUMN Location " + memo);

                EnsureSearchAndSavedSearch();
                EnsureDuplicateTables();
                EnsureIgnorePatterns();
                EnsureSyncTables();
                EnsureAiUsageTable();
                EnsureSchemaInfo();

                // File types run last because they read and write T_SchemaInfo, which
                // EnsureSchemaInfo creates just above.
                EnsureFileTypes();
            }
            catch
            {
                // Any failure here is non-critical; the migration is best effort.
            }
        }

        // ---------------------------------------------------------------
        // Indexes + saved searches + (SQLite-only) FTS5 mirror
        // ---------------------------------------------------------------
        // Indexes on columns the search UI filters/sorts by. The FTS5 virtual
        // table is created only under the SQLite provider since MS Access has
        // no FTS equivalent.
        private static void EnsureSearchAndSavedSearch()
        {
            // Indexes — IF NOT EXISTS keeps this idempotent on every boot.
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tfile_filename ON T_File (FileName)");
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tfile_date     ON T_File (FileDate)");
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tfile_ext      ON T_File (FileExt)");
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tfile_hash     ON T_File (ContentHash)");

            string memo = BraroVan.Common.AdoNet.Db.DataProvider == "Microsoft.Data.Sqlite"
                ? "TEXT"
                : "MEMO";

            // Saved searches.
            TryRunDdl(
                "CREATE TABLE IF NOT EXISTS T_SavedSearch ("
                + "  SavedSearchId INTEGER PRIMARY KEY,"
                + "  Name " + memo + ","
                + "  Query " + memo + ","
                + "  Filters " + memo + ","
                + "  CreatedAt " + memo + ","
                + "  LastUsedAt " + memo
                + ")");

            // Only the FTS5 mirror and its triggers below need SQLite. The indexes and
            // T_SavedSearch above are attempted on every provider.
            if (BraroVan.Common.AdoNet.Db.DataProvider != "Microsoft.Data.Sqlite")
                return;

            // FTS5 + sync triggers. Triggers rebuild the row whenever T_File
            // or T_FileContent change so the mirror stays in step with the
            // source. The mirror table holds its own copy of ContentText so
            // the triggers can populate it without a secondary join.
            TryRunDdl(
                "CREATE VIRTUAL TABLE IF NOT EXISTS T_File_fts USING fts5("
                + "  FileName, FileDesc, LocalSummary, ContentText, "
                + "  FileId UNINDEXED)");

            // Triggers on T_File.
            TryRunDdl(
                "CREATE TRIGGER IF NOT EXISTS trg_tfile_fts_ai AFTER INSERT ON T_File BEGIN "
                + "  DELETE FROM T_File_fts WHERE FileId = new.FileId; "
                + "  INSERT INTO T_File_fts (FileId, FileName, FileDesc, LocalSummary, ContentText) "
                + "    SELECT new.FileId, new.FileName, new.FileDesc, new.LocalSummary, "
                + "           coalesce((SELECT ContentText FROM T_FileContent WHERE FileId = new.FileId), ''); "
                + "END");
            // Update re-inserts the whole row, delete-then-insert, so a FileId never has two
            // mirror rows.
            TryRunDdl(
                "CREATE TRIGGER IF NOT EXISTS trg_tfile_fts_au AFTER UPDATE ON T_File BEGIN "
                + "  DELETE FROM T_File_fts WHERE FileId = new.FileId; "
                + "  INSERT INTO T_File_fts (FileId, FileName, FileDesc, LocalSummary, ContentText) "
                + "    SELECT new.FileId, new.FileName, new.FileDesc, new.LocalSummary, "
                + "           coalesce((SELECT ContentText FROM T_FileContent WHERE FileId = new.FileId), ''); "
                + "END");
            TryRunDdl(
                "CREATE TRIGGER IF NOT EXISTS trg_tfile_fts_ad AFTER DELETE ON T_File BEGIN "
                + "  DELETE FROM T_File_fts WHERE FileId = old.FileId; "
                + "END");

            // Triggers on T_FileContent — body text changes re-pull the
            // file row into the mirror.
            TryRunDdl(
                "CREATE TRIGGER IF NOT EXISTS trg_tfc_fts_ai AFTER INSERT ON T_FileContent BEGIN "
                + "  DELETE FROM T_File_fts WHERE FileId = new.FileId; "
                + "  INSERT INTO T_File_fts (FileId, FileName, FileDesc, LocalSummary, ContentText) "
                + "    SELECT FileId, FileName, FileDesc, LocalSummary, new.ContentText "
                + "    FROM T_File WHERE FileId = new.FileId; "
                + "END");
            TryRunDdl(
                "CREATE TRIGGER IF NOT EXISTS trg_tfc_fts_au AFTER UPDATE ON T_FileContent BEGIN "
                + "  DELETE FROM T_File_fts WHERE FileId = new.FileId; "
                + "  INSERT INTO T_File_fts (FileId, FileName, FileDesc, LocalSummary, ContentText) "
                + "    SELECT FileId, FileName, FileDesc, LocalSummary, new.ContentText "
                + "    FROM T_File WHERE FileId = new.FileId; "
                + "END");
            // When content is deleted, the file stays searchable by name, description and summary,
            // with empty body text.
            TryRunDdl(
                "CREATE TRIGGER IF NOT EXISTS trg_tfc_fts_ad AFTER DELETE ON T_FileContent BEGIN "
                + "  DELETE FROM T_File_fts WHERE FileId = old.FileId; "
                + "  INSERT INTO T_File_fts (FileId, FileName, FileDesc, LocalSummary, ContentText) "
                + "    SELECT FileId, FileName, FileDesc, LocalSummary, '' "
                + "    FROM T_File WHERE FileId = old.FileId; "
                + "END");
        }

        // Detected duplicate-file groups and their members. Created
        // regardless of provider.
        private static void EnsureDuplicateTables()
        {
            string memo = BraroVan.Common.AdoNet.Db.DataProvider == "Microsoft.Data.Sqlite"
                ? "TEXT"
                : "MEMO";

            TryRunDdl(
                "CREATE TABLE IF NOT EXISTS T_DuplicateGroup ("
                + "  GroupId       INTEGER PRIMARY KEY,"
                + "  DetectedAt    " + memo + ","
                + "  DetectionType " + memo + ","
                + "  ResolvedAt    " + memo + ","
                + "  Notes         " + memo
                + ")");

            TryRunDdl(
                "CREATE TABLE IF NOT EXISTS T_DuplicateMember ("
                + "  MemberId  INTEGER PRIMARY KEY,"
                + "  GroupId   INTEGER,"
                + "  FileId    INTEGER,"
                + "  Decision  " + memo + ","
                + "  DecidedAt " + memo
                + ")");

            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tdupmember_group "
                + "ON T_DuplicateMember (GroupId)");
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tdupmember_file "
                + "ON T_DuplicateMember (FileId)");
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tdupgroup_open "
                + "ON T_DuplicateGroup (ResolvedAt)");
        }

        // Ignore patterns, plus the starter set seeded on first run.
        // Plain wildcard patterns with * and ?.
        private static void EnsureIgnorePatterns()
        {
            string memo = Common.AdoNet.Db.DataProvider == "Microsoft.Data.Sqlite"
                ? "TEXT"
                : "MEMO";

            TryRunDdl(
                "CREATE TABLE IF NOT EXISTS T_IgnorePattern ("
                + "  Id        INTEGER PRIMARY KEY,"
                + "  Pattern   " + memo + ","
                + "  Enabled   INTEGER,"
                + "  CreatedAt " + memo
                + ")");

            // First-run seeding: only insert the starter set when the table
            // is genuinely empty. Once the user has any patterns or has
            // intentionally deleted them all, stay put.
            int existing;
            try
            {
                DataTable c = Common.AdoNet.Db.GetDataTable("SELECT COUNT(*) AS n FROM T_IgnorePattern");
                // existing is 0 only when the count query returns a row whose value is 0. A
                // non-empty table or a missing result gives -1, and either one skips seeding.
                existing = c != null && c.Rows.Count > 0 ? Convert.ToInt64(c.Rows[0]["n"]) > 0 ? -1 : 0 : -1;
                if (existing != 0) return;
            }
            catch
            {
                return;
            }

            string now = DateTime.UtcNow.ToString("o");
            foreach (string p in new[]
            {
                "~$*",          "~*.tmp",   ".~*",      "obj/",         "bin/",
                ".vs/",         "node_modules/", ".git/",  "Thumbs.db",   ".DS_Store",
                "desktop.ini"
            })
            {
                // Pattern values are quote-doubled before being placed in SQL. CreatedAt is an ISO
                // round-trip UTC string.
                TryRunDdl("INSERT INTO T_IgnorePattern (Pattern, Enabled, CreatedAt) "
                    + "VALUES ('" + p.Replace("'", "''") + "', 1, '" + now + "')");
            }
        }

        // User-managed file-type catalogue (extension + display name + an
        // optional template). Seeds the classic types the first time the
        // table is empty, and backfills .rtf afterwards so a database that
        // already has rows keeps working.
        private static void EnsureFileTypes()
        {
            string memo = Common.AdoNet.Db.DataProvider == "Microsoft.Data.Sqlite"
                ? "TEXT"
                : "MEMO";

            TryRunDdl(
                "CREATE TABLE IF NOT EXISTS T_FileType ("
                + "  FileTypeId   INTEGER PRIMARY KEY,"
                + "  Extension    " + memo + ","
                + "  DisplayName  " + memo + ","
                + "  DefaultName  " + memo + ","
                + "  TemplateKind " + memo + ","
                + "  TemplateText " + memo + ","
                + "  TemplateBlob " + memo + ","
                + "  SortOrder    INTEGER,"
                + "  Enabled      INTEGER,"
                + "  OpenExternal INTEGER"
                + ")");

            // Additive migration for tables created without the column.
            TryRunDdl("ALTER TABLE T_FileType ADD COLUMN OpenExternal INTEGER");

            // Gate the .rtf backfill on a schema-version stamp (below), not on
            // the user currently having .rtf — otherwise deleting every seeded
            // type would bring it back on the next boot.
            if (GetSchemaInfoInt("FileTypeSeedVersion") >= 2) return;

            // Fresh DB → seed the classic set, one row per type.
            long rowCount;
            try
            {
                DataTable c0 = Common.AdoNet.Db.GetDataTable("SELECT COUNT(*) AS n FROM T_FileType");
                // A missing count result gives -1 and bails out without writing the seed stamp, so
                // seeding is tried again on the next boot.
                rowCount = c0 != null && c0.Rows.Count > 0 ? Convert.ToInt64(c0.Rows[0]["n"]) : -1;
                if (rowCount < 0) return;          // count failed unexpectedly — try again next boot
            }
            catch
            {
                return;
            }

            // The .rtf note skeleton, stored verbatim as the row's template text.
            string classicRtf = Services.FileTemplateFactory.BuildNoteRtfTemplate(
                Strings.NoteTemplate_Title, Strings.NoteTemplate_Tasks, Strings.NoteTemplate_Notes);

            // A count of 0 seeds the full set with SortOrder 1..6. Any other count takes the
            // backfill path, which only re-adds .rtf with SortOrder 0.
            if (rowCount == 0)
            {
                // SortOrder follows the seed order; External sets OpenExternal.
                var seeds = new[]
                {
                    new { Ext = ".rtf",  Disp = Strings.FileType_Rtf_Display,   Name = Strings.FileType_Rtf_DefaultName,   Kind = "text",    Text = classicRtf, External = 0 },
                    new { Ext = ".docx", Disp = Strings.FileType_Docx_Display,  Name = Strings.FileType_Docx_DefaultName,  Kind = "openxml-doc",           Text = (string)null, External = 1 },
                    new { Ext = ".xlsx", Disp = Strings.FileType_Xlsx_Display,  Name = Strings.FileType_Xlsx_DefaultName,  Kind = "openxml-sheet",         Text = (string)null, External = 1 },
                    new { Ext = ".pptx", Disp = Strings.FileType_Pptx_Display,  Name = Strings.FileType_Pptx_DefaultName,  Kind = "openxml-presentation",  Text = (string)null, External = 1 },
                    new { Ext = ".txt",  Disp = Strings.FileType_Txt_Display,   Name = Strings.FileType_Txt_DefaultName,   Kind = "empty",   Text = (string)null, External = 1 },
                    new { Ext = ".md",   Disp = Strings.FileType_Md_Display,    Name = Strings.FileType_Md_DefaultName,    Kind = "text",    Text = "# New Document\n", External = 1 },
                };

                // ord++ gives the seed order 1..6 as SortOrder.
                int ord = 1;
                foreach (var s in seeds)
                    InsertFileTypeRow(s.Ext, s.Disp, s.Name, s.Kind, s.Text, ord++, s.External);
            }
            else
            {
                // Upgrade path: databases that already have rows get .rtf
                // re-added if it is missing. It can still be deleted again
                // afterwards; the version stamp below keeps that stable.
                bool hasRtf = false;
                try
                {
                    DataTable chk = Common.AdoNet.Db.GetDataTable("SELECT COUNT(*) AS n FROM T_FileType WHERE LOWER(Extension) = '.rtf'");
                    hasRtf = chk != null && chk.Rows.Count > 0 && Convert.ToInt64(chk.Rows[0]["n"]) > 0;
                }
                catch { }

                // The backfilled .rtf row gets SortOrder 0 and OpenExternal 0, so it sorts ahead
                // of the existing rows and is edited in place.
                if (!hasRtf)
                    InsertFileTypeRow(".rtf", Strings.FileType_Rtf_Display, Strings.FileType_Rtf_DefaultName,
                                      "text", classicRtf, 0, 0);
            }

            // Mark the one-time seed/backfill done. Written after the seeding above
            // so a crash mid-seed retries next boot instead of looking done. Bump
            // this number if a future change adds new backfill-class rows.
            SetSchemaInfo("FileTypeSeedVersion", FileTypeSeedVersion.ToString());
        }

        // Current backfill generation.
        private const int FileTypeSeedVersion = 2;

        // Insert one T_FileType row. Used by EnsureFileTypes for both the
        // fresh-install seed and the upgrade backfill.
        private static void InsertFileTypeRow(string ext, string disp, string name, string kind, string text, int sortOrder, int openExternal)
        {
            // Null maps to an empty string here. TemplateText is handled separately below, so a
            // null template is stored as SQL NULL rather than ''.
            string esc(string v) { return (v ?? "").Replace("'", "''"); }
            TryRunDdl(
                "INSERT INTO T_FileType (Extension, DisplayName, DefaultName, TemplateKind, TemplateText, SortOrder, Enabled, OpenExternal) "
                + "VALUES ('" + esc(ext) + "', '" + esc(disp) + "', '" + esc(name) + "', '"
                + esc(kind) + "', " + (text == null ? "NULL" : "'" + esc(text) + "'") + ", "
                + sortOrder.ToString() + ", 1, " + openExternal.ToString() + ")");
        }

        // Key/value schema settings, e.g. the file-type seed version.
        private static void EnsureSchemaInfo()
        {
            string memo = BraroVan.Common.AdoNet.Db.DataProvider == "Microsoft.Data.Sqlite" ? "TEXT" : "MEMO";
            TryRunDdl(
                "CREATE TABLE IF NOT EXISTS T_SchemaInfo ("
                + "  SettingKey   " + memo + ","
                + "  SettingValue " + memo
                + ")");
        }

        // Reads an int setting from T_SchemaInfo, 0 if absent or unreadable.
        private static int GetSchemaInfoInt(string key)
        {
            try
            {
                DataTable t = BraroVan.Common.AdoNet.Db.GetDataTable(
                    "SELECT SettingValue FROM T_SchemaInfo WHERE SettingKey = '" + key.Replace("'", "''") + "'");
                if (t == null || t.Rows.Count == 0) return 0;
                int v;
                // A stored value that does not parse as an int reads as 0. For FileTypeSeedVersion
                // that means the seed or backfill runs again.
                return int.TryParse(Convert.ToString(t.Rows[0]["SettingValue"]), out v) ? v : 0;
            }
            catch { return 0; }
        }

        private static void SetSchemaInfo(string key, string value)
        {
            string k = key.Replace("'", "''");
            try
            {
                // T_SchemaInfo has no unique key. Delete-then-insert keeps a single row per
                // SettingKey, and GetSchemaInfoInt reads only the first row.
                BraroVan.Common.AdoNet.Db.Update("DELETE FROM T_SchemaInfo WHERE SettingKey = '" + k + "'");
                BraroVan.Common.AdoNet.Db.Update(
                    "INSERT INTO T_SchemaInfo (SettingKey, SettingValue) VALUES ('" + k + "', '" + (value ?? "").Replace("'", "''") + "')");
            }
            catch (Exception) { }
        }

        // Sync providers and the per-file sync and share columns. Lives in
        // the same migration chain so older installs get them on first open.
        private static void EnsureSyncTables()
        {
            string memo = BraroVan.Common.AdoNet.Db.DataProvider == "Microsoft.Data.Sqlite" ? "TEXT" : "MEMO";

            // T_SyncProvider: one row per sync provider. Enabled gates the
            // background worker for that row.
            TryRunDdl(
                "CREATE TABLE IF NOT EXISTS T_SyncProvider ("
                + "  ProviderId   INTEGER PRIMARY KEY,"
                + "  Kind         " + memo + ","
                + "  DisplayName  " + memo + ","
                + "  Endpoint     " + memo + ","
                + "  Credentials  " + memo + ","
                + "  RootPath     " + memo + ","
                + "  Enabled      INTEGER,"
                + "  LastSyncedAt " + memo + ""
                + ")");
            // Later provider columns.
            TryRunDdl("ALTER TABLE T_SyncProvider ADD COLUMN Bucket   " + memo);
            TryRunDdl("ALTER TABLE T_SyncProvider ADD COLUMN Region   " + memo);
            TryRunDdl("ALTER TABLE T_SyncProvider ADD COLUMN Flavor   " + memo);
            TryRunDdl("ALTER TABLE T_SyncProvider ADD COLUMN Mode     " + memo);
            TryRunDdl("ALTER TABLE T_SyncProvider ADD COLUMN CredMode " + memo);
            TryRunDdl("ALTER TABLE T_SyncProvider ADD COLUMN BackupExtras " + memo);
            // Seed the managed backup provider, disabled, only on a brand-new
            // empty table.
            try
            {
                DataTable pc = BraroVan.Common.AdoNet.Db.GetDataTable("SELECT COUNT(*) AS c FROM T_SyncProvider");
                // Here a missing count result is read as 0, so the managed provider row is
                // inserted. That differs from the ignore-pattern and file-type counts, which skip
                // in that case.
                long pn = pc != null && pc.Rows.Count > 0 ? Convert.ToInt64(pc.Rows[0]["c"]) : 0;
                if (pn == 0)
                {
                    BraroVan.Common.AdoNet.Db.Update(
                        "INSERT INTO T_SyncProvider (Kind, DisplayName, CredMode, Flavor, Mode, Enabled) "
                        + "VALUES ('s3', 'NexiUni Backup', 'managed', 'b2', 'backup', 0)");
                }
            }
            catch { }

            // T_File sync columns.
            TryRunDdl("ALTER TABLE T_File ADD COLUMN RemotePath   " + memo);
            TryRunDdl("ALTER TABLE T_File ADD COLUMN RemoteHash   " + memo);
            TryRunDdl("ALTER TABLE T_File ADD COLUMN LastSyncedAt " + memo);
            TryRunDdl("ALTER TABLE T_File ADD COLUMN SyncStatus   " + memo);
            TryRunDdl("ALTER TABLE T_File ADD COLUMN SyncErrorMsg " + memo);
            TryRunDdl("ALTER TABLE T_File ADD COLUMN RemoteEtag   " + memo);

            // Share-with-group: a file carries a ShareGroup token.
            TryRunDdl("ALTER TABLE T_File ADD COLUMN ShareGroup   " + memo);
            // Share columns are queried by ShareGroup and ShareToken, hence these indexes.
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tfile_sharegroup ON T_File (ShareGroup)");
            // Who shared the file, with which permission and when.
            TryRunDdl("ALTER TABLE T_File ADD COLUMN SharedBy        " + memo);  // sharer user name
            TryRunDdl("ALTER TABLE T_File ADD COLUMN SharedByName    " + memo);  // sharer display name
            TryRunDdl("ALTER TABLE T_File ADD COLUMN SharePermission " + memo);  // 'read' | 'readwrite'
            TryRunDdl("ALTER TABLE T_File ADD COLUMN SharedAt        " + memo);  // UTC ISO timestamp of first share
            // ShareToken — a random id minted when the file is shared.
            TryRunDdl("ALTER TABLE T_File ADD COLUMN ShareToken " + memo);
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tfile_sharetoken ON T_File (ShareToken)");
            // Receive side: every received share lands a row here, unique
            // on (SenderDevice, Token).
            TryRunDdl(
                "CREATE TABLE IF NOT EXISTS T_IncomingShare ("
                + "  Id INTEGER PRIMARY KEY AUTOINCREMENT,"
                + "  SenderDevice " + memo + ","
                + "  SenderName   " + memo + ","
                + "  Token        " + memo + ","
                + "  FileName     " + memo + ","
                + "  Size         INTEGER,"
                + "  Permission   " + memo + ","
                + "  SharedAt     " + memo
                + ")");
            // The unique index makes a second arrival of the same (SenderDevice, Token) fail to
            // insert rather than duplicate.
            TryRunDdl("CREATE UNIQUE INDEX IF NOT EXISTS idx_incomingshare_key "
                + "ON T_IncomingShare (SenderDevice, Token)");
            // The sender's client endpoint.
            TryRunDdl("ALTER TABLE T_IncomingShare ADD COLUMN SenderEndpoint " + memo);
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_tfile_syncstatus ON T_File (SyncStatus)");
        }

        // AI usage log, one row per AI interaction.
        private static void EnsureAiUsageTable()
        {
            string memo = BraroVan.Common.AdoNet.Db.DataProvider == "Microsoft.Data.Sqlite"
                ? "TEXT"
                : "MEMO";

            TryRunDdl(
                "CREATE TABLE IF NOT EXISTS T_AiUsage ("
                + "  UsageId    INTEGER PRIMARY KEY,"
                + "  UserName   " + memo + ","
                + "  Provider   " + memo + ","
                + "  Model      " + memo + ","
                + "  JobType    " + memo + ","
                + "  TokensIn   INTEGER,"
                + "  TokensOut  INTEGER,"
                + "  DurationMs INTEGER,"
                + "  CreatedAt  " + memo
                + ")");
            TryRunDdl("CREATE INDEX IF NOT EXISTS idx_taiusage_created ON T_AiUsage (CreatedAt)");
        }

        private static void TryRunDdl(string sql)
        {
            try { Common.AdoNet.Db.Update(sql); }
            catch { /* duplicate-column / already-exists is the expected no-op */ }
        }

        /// <summary>
        /// Create Folder and Files nodes based on database data.
        /// </summary>
        public static void FillParentNode(TreeNodeCollection nodes)
        {
            EnsureSchemaMigrations();

            try
            {
                // get current project folders and files except the wasted.
                var m_table = dbInstance.TableProject.GetDataTable("select * from T_Project where ProjectStatus='current'");

                // Recovery: mark the known project as current when none is.
                if (m_table == null || m_table.Rows.Count < 1)
                {
                    // The recovery only applies when a project id was already set in this process.
                    // With id 0 nothing is marked current and the load returns.
                    if (BraroVan.Document.Editor.DocNodeData.ProjectId > 0)
                    {
                        dbInstance.TableProject.Update(
                            "UPDATE T_Project SET ProjectStatus='current' WHERE ProjectId="
                            + BraroVan.Document.Editor.DocNodeData.ProjectId.ToString());
                        m_table = dbInstance.TableProject.GetDataTable(
                            "select * from T_Project where ProjectStatus='current'");
                    }

                    if (m_table == null || m_table.Rows.Count < 1) return;
                }
                // Variables:
                FolderNum = 1;
                FileNum = 1;

                // 1. Generate Main Folder Node
                TreeNode treeNode = new TreeNode();
                // Only the root node's Tag is a plain int ProjectId. Every other node carries a
                // DocNodeData, and GetParentId and OneDepthFilesCopy rely on that difference to
                // spot the root.
                treeNode.Text = m_table.Rows[0]["ProjectName"].ToString();
                Object desc = m_table.Rows[0]["Description"] ?? "";
                treeNode.ToolTipText = desc.ToString();
                treeNode.Tag = (int)m_table.Rows[0]["ProjectId"];
                treeNode.ContextMenuStrip = BraroVan.Document.Editor.DocNodeData.MenuList["Main"];
                // ProjectId is taken from the current row, so later queries and
                // InsertFolderToDatabase use this project.
                BraroVan.Document.Editor.DocNodeData.ProjectId = (int)treeNode.Tag;

                // 2. Add to parent
                nodes.Add(treeNode);

                // MsgForm must be assigned before the first load. Its message array is replaced on
                // every load.
                MsgForm.DisplayMessages = new string[] {
                    Strings.Prog_FolderProgress,
                    Strings.Prog_FileCount,
                    Strings.Prog_Importing,
                    Strings.Prog_CountingLocal,
                    Strings.Prog_FolderCount,
                    Strings.Prog_FileCount
                };

                // Move note files under the home-features folder before the
                // tree is built so the reshaped rows load as proper nodes.
                ReconcileReleaseNoteParent((int)treeNode.Tag);

                // 3. Recursive: create sub folder nodes.
                GetFolderFromDatabase(treeNode);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recursi generate folder nodes for the main folder.
        /// </summary>
        /// <param name="node">main folder node</param>
        private static void GetFolderFromDatabase(TreeNode node, int m_prjid)
        {
            if (node == null || node.Tag == null) return;

            // Ensure progress form correct
            MsgForm.FolderNum = (long)dbInstance.TableFolder.GetScalar("select count(folderid) from T_Folder where projectid=" + m_prjid.ToString());
            // The scalar is unboxed straight to long, so the provider must return the count as
            // Int64.
            MsgForm.FilesNum = (long)dbInstance.TableFile.GetScalar("select count(fileid) from T_File where folderid in (select folderid from T_Folder where projectid=" + m_prjid.ToString() + ")");

            // Add Folders node
            DataTable folder_tables = dbInstance.TableProject.GetDataTable("select * from T_Folder where ParentFolder=0 and ProjectId=" + m_prjid.ToString() + " and (FolderType is null or LOWER(FolderType)<>'union') order by FolderOrder");
            MsgForm.ResetProgressMax();
            // A positive ExistingProjectId means the tree is read from that project while rows are
            // copied into the current one.
            if (BraroVan.Document.Editor.DocNodeData.ExistingProjectId > 0)
            {
                MsgForm.SetMessageInfoWindow(true, Strings.Prog_CopyingProject);
            }

            // Background loader mode: skip Show()/Hide() so the MsgForm
            // never appears. The tree construction still runs in full.
            if (!SuppressLoadUi) MsgForm.Show();
            // Top-level folders are inserted with ParentFolder 0 when copying.
            AddSonFolderNodesBaseOnDatabaseTable(folder_tables, node, 0);
            if (!SuppressLoadUi) MsgForm.Hide();
        }

        /// <summary>
        /// Recursi generate folder nodes based on database data.
        /// </summary>
        /// <param name="node">generated node</param>
        private static void GetFolderFromDatabase(TreeNode node)
        {
            if (BraroVan.Document.Editor.DocNodeData.ExistingProjectId > 0)
            {
                GetFolderFromDatabase(node, BraroVan.Document.Editor.DocNodeData.ExistingProjectId);
            }
            else
            {
                GetFolderFromDatabase(node, BraroVan.Document.Editor.DocNodeData.ProjectId);
            }
        }

        /// <summary>
        /// Add sub folder nodes based on database table(T_Folder).
        /// </summary>
        /// <param name="m_table"></param>
        /// <param name="node"></param>
        private static void AddSonFolderNodesBaseOnDatabaseTable(DataTable m_table, TreeNode node, int m_parentid)
        {
            if (m_table == null || m_table.Rows.Count < 1) return;
            // add sub folders 
            foreach (DataRow rs in m_table.Rows)
            {
                TreeNode tn = GengerateFolderTreeNode(rs);
                var fdd = tn.Tag as BraroVan.Document.Editor.DocNodeData;

                // Record last modfied date in DB
                fdd.ModifiedDate = DateTime.Parse(TreeNodesSortedClass.GetString(rs, "FolderDate"));
                
                // Progress form
                MsgForm.SetFolderNum = FolderNum++;
                node.Nodes.Add(tn);

                // Handle database.
                int m_id = fdd.Id;
                // When copying a project, InsertFolderToDatabase replaces fdd.Id with the new
                // row's id. m_id keeps the source id, so child rows are still read from the source
                // folder while they are inserted under the new one.
                if (BraroVan.Document.Editor.DocNodeData.ExistingProjectId > 0)
                {
                    InsertFolderToDatabase(fdd, m_parentid);
                }

                // Add sub folders & files recursively
                GetFileInfoFromDatabase(tn, m_id, fdd.Id);
            }
        }

        /// <summary>
        /// Recursively add sub folders & files nodes based on database.
        /// </summary>
        /// <param name="node">generated node</param>
        /// <param name="m_folderid">folder Id in the database</param>
        internal static void GetFileInfoFromDatabase(TreeNode node, int m_folderid, int m_newfolderid)
        {
            if (node == null || node.Tag == null) return;

            // Add sub Folders
            DataTable folder_tables = dbInstance.TableProject.GetDataTable("select * from T_Folder where ParentFolder=" + m_folderid.ToString() + " and (FolderType is null or LOWER(FolderType)<>'union') order by FolderOrder");
            AddSonFolderNodesBaseOnDatabaseTable(folder_tables, node, m_newfolderid);

            // Add Files
            // Skip deleted rows (DeletedAt set).
            DataTable file_tables = dbInstance.TableProject.GetDataTable("select * from T_File where FolderId=" + m_folderid.ToString() + " and (DeletedAt is null or DeletedAt = '') order by FileOrder");
            AddFileNodesBaseOnDatabaseTable(file_tables, node, m_newfolderid);

            // sorted based on Order field
            ReOrderBasedOnOrderField(node);
        }

        private static void ReOrderBasedOnOrderField(TreeNode node)
        {
            if (node.Nodes.Count > 1)
            {
                // SortedDictionary rejects duplicate keys. Two siblings with the same Order throw,
                // the catch returns, and the node keeps its database load order.
                SortedDictionary<int, TreeNode> odlist = new SortedDictionary<int, TreeNode>();

                try
                {
                    foreach (TreeNode trNode in node.Nodes)
                    {
                        BraroVan.Document.Editor.DocNodeData tag = trNode.Tag as BraroVan.Document.Editor.DocNodeData;
                        if (tag != null)
                            odlist.Add(tag.Order, trNode);
                    }
                }
                catch
                {
                    return;
                }

                // Children are re-added in ascending Order. Every child with a DocNodeData tag
                // keeps its place only through the dictionary above.
                node.Nodes.Clear();

                foreach (KeyValuePair<int, TreeNode> kv in odlist)
                {
                    node.Nodes.Add(kv.Value);
                }
                odlist = null;
            }
        }

        private static void AddFileNodesBaseOnDatabaseTable(DataTable m_table, TreeNode node, int m_newfolderid)
        {
            if (m_table == null || m_table.Rows.Count < 1) return;
            //添加文件结点
            foreach (DataRow rs in m_table.Rows)
            {
                TreeNode tn = GengerateFileTreeNode(rs);
                var fdd = tn.Tag as BraroVan.Document.Editor.FileDocNodeData;

                // Record last modfied date in DB
                fdd.ModifiedDate = DateTime.Parse(rs["FileDate"].ToString());

                // Display progress form
                MsgForm.SetFileNum = FileNum++;

                // Handle database.
                if (BraroVan.Document.Editor.DocNodeData.ExistingProjectId > 0)
                {
                    InsertFileInfoToDatabase(fdd, m_newfolderid, fdd.ImageKey);
                }

                node.Nodes.Add(tn);
            }
        }
        public static void InsertFolderToDatabase(BraroVan.Document.Editor.DocNodeData m_tag, int m_parentid)
        {
            if (m_tag == null || String.IsNullOrEmpty(m_tag.FileName)) return;
            int n = m_tag.Id;
            Dictionary<string, Object> m_dict = new Dictionary<string, object>();
            m_dict.Add("FolderName", m_tag.FileName);
            m_dict.Add("FolderPath", m_tag.FilePath);
            m_dict.Add("FolderType", m_tag.SaveType);
            m_dict.Add("FolderOrder", m_tag.Order);
            m_dict.Add("ParentFolder", m_parentid);
            m_dict.Add("FolderDesc", m_tag.Description);
            m_dict.Add("ProjectId", BraroVan.Document.Editor.DocNodeData.ProjectId);
            m_dict.Add("FolderDate", m_tag.ModifiedDate);

            // After this line m_tag.Id holds the new T_Folder id. n still holds the source id, and
            // the T_Member copy below uses it to find the rows to duplicate.
            m_tag.Id = dbInstance.TableFolder.Insert(m_dict, true);

            //
            // As copy an existing project, attention the family table (T_Member)
            //
            if (m_tag.SaveType == "chart")
            {
                foreach (DataRow rs in dbInstance.TableMember.GetDataTable("select MemberId from T_Member where FolderId=" + n.ToString()).Rows)
                {
                    // CopyDataRow returns the id of the duplicated member row. That copy is then
                    // repointed at the new folder, and the source row stays with the old folder.
                    int p = dbInstance.TableMember.CopyDataRow((int)rs["MemberId"]);
                    dbInstance.TableMember.Update("UPDATE T_Member SET FolderId=" + m_tag.Id.ToString() + " WHERE MemberId=" + p.ToString());
                }
            }
        }

        public static void InsertFileContentInfoToDatabase(int m_fileid, string m_content)
        {
            if (String.IsNullOrEmpty(m_content) || m_fileid < 1) return;
            try
            {
                Dictionary<string, Object> m_dict = new Dictionary<string, object>();
                m_dict.Add("FileId", m_fileid);
                m_dict.Add("ContentText", m_content);

                dbInstance.TableFileContent.Insert(m_dict, false);
            }
            catch { }
        }

        public static void InsertFileInfoToDatabase(BraroVan.Document.Editor.FileDocNodeData m_tag, int m_folderid, string m_player)
        {
            if (m_tag == null || String.IsNullOrEmpty(m_tag.FileName)) return;
            try
            {
                int n = m_tag.Id;
                Dictionary<string, Object> m_dict = new Dictionary<string, object>();
                m_dict.Add("FileName", m_tag.FileName);
                m_dict.Add("FilePath", m_tag.FilePath);
                m_dict.Add("ImageKey", m_tag.ImageKey);
                m_dict.Add("FileOrder", m_tag.Order);
                m_dict.Add("FolderId", m_folderid);
                m_dict.Add("FileExt", m_tag.FileExt);
                m_dict.Add("FileSize", m_tag.FileSize);
                m_dict.Add("FileDesc", m_tag.Description);
                m_dict.Add("FileDate", m_tag.ModifiedDate);

                // m_tag.Id now names the new T_File row. n keeps the source id, so the page tags
                // below are read from the source file and attached to the copy.
                m_tag.Id = dbInstance.TableFile.Insert(m_dict, true);

                // Handle HKNet pages tags data (picture tags)
                if (m_tag.FileExt == ".xtag")
                {
                    foreach (DataRow rs in dbInstance.TablePageTag.GetDataTable("select PageTagId from T_PageTag where FileId=" + n.ToString()).Rows)
                    {
                        int pagetagid = dbInstance.TablePageTag.CopyDataRow((int)rs["PageTagId"]);
                        dbInstance.TableMember.Update("UPDATE T_PageTag SET FileId=" + m_tag.Id.ToString() + " WHERE PageTagId=" + pagetagid.ToString());
                    }
                }
            }
            catch (Exception)
            { }
        }

        // ---------------------------------------------------------------
        // Per-file ShareGroup helpers.
        // ---------------------------------------------------------------

        // Quote escaping for the share values concatenated into SQL.
        private static string ShareEsc(string s)
            => (s ?? "").Replace("'", "''");

        /// <summary>
        /// Resolve the current sharer's identity for the SharedBy /
        /// SharedByName columns. Prefers BelmeTra settings (which carry
        /// the user-chosen display name); falls back to the Windows user
        /// name so the columns are at least populated.
        /// </summary>
        private static (string UserName, string DisplayName) CurrentSharerIdentity()
        {
            string envUser = Environment.UserName ?? "";
            try
            {
                var s = BelmeTra.Common.Settings.BelmeTraSettings.Load(null);
                // The settings user name wins over the Windows user. The display name falls back
                // to that user name, then to the Windows user.
                string u = !string.IsNullOrWhiteSpace(s?.UserName) ? s.UserName : envUser;
                string d = !string.IsNullOrWhiteSpace(s?.DisplayName) ? s.DisplayName
                         : (!string.IsNullOrWhiteSpace(s?.UserName) ? s.UserName : envUser);
                return (u ?? "", d ?? "");
            }
            catch
            {
                // If loading the settings throws, the Windows user name fills both columns.
                return (envUser, envUser);
            }
        }

        public const string PermissionRead      = "read";
        public const string PermissionReadWrite = "readwrite";
        public const string DefaultShareGroup   = "default";

        /// <summary>
        /// Set or clear the ShareGroup token on a file. Pass NULL/empty to
        /// clear; on share, the permission param picks read vs readwrite.
        /// Stamps SharedBy/SharedByName, mints a ShareToken if there is none
        /// and clears RemoteHash so the sync engine re-pushes the file on
        /// its next pass.
        /// </summary>
        public static void SetFileShareGroup(int fileId, string group, string permission = PermissionReadWrite)
        {
            // Ids of 0 or below are ignored without touching the database or kicking sync.
            if (fileId <= 0) return;
            try
            {
                // A null or empty group clears the share. A non-empty group shares the file.
                if (string.IsNullOrEmpty(group))
                {
                    // Share removed: the share metadata and the token go too;
                    // a later re-share mints a fresh token.
                    Common.AdoNet.Db.Update(
                        "UPDATE T_File "
                        + "SET ShareGroup = NULL, SharePermission = NULL,"
                        + "   SharedBy = NULL, SharedByName = NULL, SharedAt = NULL,"
                        + "   ShareToken = NULL "
                        + "WHERE FileId = " + fileId.ToString());
                }
                else
                {
                    var (u, d) = CurrentSharerIdentity();
                    // Any permission other than exactly "read" is stored as "readwrite".
                    string perm = permission == PermissionRead ? PermissionRead : PermissionReadWrite;
                    Common.AdoNet.Db.Update(
                        "UPDATE T_File "
                        + "SET ShareGroup      = '" + ShareEsc(group) + "',"
                        + "   SharePermission = '" + ShareEsc(perm)  + "',"
                        + "   SharedBy        = '" + ShareEsc(u)     + "',"
                        + "   SharedByName    = '" + ShareEsc(d)     + "',"
                        + "   SharedAt        = COALESCE(NULLIF(SharedAt, ''), '" + ShareEsc(DateTime.UtcNow.ToString("o")) + "'),"
                        // Mint the share token here when the file has none:
                        // 32 lowercase hex characters.
                        + "   ShareToken      = COALESCE(NULLIF(ShareToken, ''), lower(hex(randomblob(16)))),"
                        // Clearing RemoteHash forces a re-push.
                        + "   RemoteHash      = '' "
                        + "WHERE FileId = " + fileId.ToString());
                }

                // Kick the sync worker so the change goes out promptly.
                try { Document.Services.SyncWorker.Instance?.Kick(); } catch { }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Set or clear ShareGroup on every file in a project folder and all
        /// its sub-folders, in a single bulk statement. Sharing also clears
        /// RemoteHash on every row so the files are re-pushed. Returns the
        /// affected row count so the caller can confirm something happened.
        /// </summary>
        public static int SetFolderFilesShareGroup(int folderId, string group, string permission = PermissionReadWrite)
        {
            // Returns 0 without touching anything for a non-positive id.
            if (folderId <= 0) return 0;

            // Recurse: collect the folder + every descendant.
            var folderIds = new List<int>();
            var queue = new Queue<int>();
            queue.Enqueue(folderId);
            // The cap of 100000 dequeues bounds the walk if ParentFolder links form a cycle. The
            // sub != cur check only stops a folder from listing itself as its own child.
            int safety = 100000;
            while (queue.Count > 0 && safety-- > 0)
            {
                int cur = queue.Dequeue();
                folderIds.Add(cur);
                try
                {
                    var rows = dbInstance.TableFolder.GetDataTable(
                        "SELECT FolderId FROM T_Folder WHERE ParentFolder = " + cur.ToString());
                    if (rows != null)
                        foreach (System.Data.DataRow r in rows.Rows)
                        {
                            int sub = TreeNodesSortedClass.GetInt(r, "FolderId");
                            // Ids of 0 or below are skipped, so rows with no usable FolderId never
                            // widen the IN list.
                            if (sub > 0 && sub != cur) queue.Enqueue(sub);
                        }
                }
                catch { }
            }
            if (folderIds.Count == 0) return 0;

            // Every id goes into one IN list, so a subtree of N folders gives one statement with N
            // ids.
            string folderList = string.Join(",", folderIds);

            // Same columns as the single-file setter, but applied as
            // an UPDATE ... WHERE FolderId IN (...) over the whole subtree.
            string setClause;
            if (string.IsNullOrEmpty(group))
            {
                setClause = "ShareGroup = NULL, SharePermission = NULL, SharedBy = NULL, "
                          + "SharedByName = NULL, SharedAt = NULL, ShareToken = NULL";
            }
            else
            {
                var (u, d) = CurrentSharerIdentity();
                string perm = permission == PermissionRead ? PermissionRead : PermissionReadWrite;
                setClause = "ShareGroup = '" + ShareEsc(group) + "', "
                          + "SharePermission = '" + ShareEsc(perm) + "', "
                          + "SharedBy = '" + ShareEsc(u) + "', "
                          + "SharedByName = '" + ShareEsc(d) + "', "
                          + "SharedAt = COALESCE(NULLIF(SharedAt, ''), '"
                          + ShareEsc(DateTime.UtcNow.ToString("o")) + "'), "
                          + "ShareToken = COALESCE(NULLIF(ShareToken, ''), lower(hex(randomblob(16)))), "
                          + "RemoteHash = ''";
            }

            int affected = 0;
            try
            {
                affected = Common.AdoNet.Db.Update(
                    "UPDATE T_File SET " + setClause
                    + " WHERE FolderId IN (" + folderList + ")"
                    + "    AND (DeletedAt IS NULL OR DeletedAt = '')");
                try { Document.Services.SyncWorker.Instance?.Kick(); } catch { }
            }
            catch (Exception)
            {
            }
            // Stays 0 when the update throws.
            return affected;
        }

        public static void DeleteOneFileInfoFromDatabase(int m_fileid)
        {
            // Dependent content and page-tag rows are deleted before the T_File row they
            // reference.
            dbInstance.TableFileContent.Delete("FileId=" + m_fileid.ToString());
            dbInstance.TablePageTag.Delete("FileId=" + m_fileid.ToString());
            dbInstance.TableFile.Delete("FileId=" + m_fileid.ToString());
        }
        private static void DeleteFilesInfoFromDatabase(int m_folderid)
        {
            // Sub-selects on T_File and T_Event run before those rows are deleted, so content and
            // time rows are removed first.
            dbInstance.TableFileContent.Delete("FileId in (select FileId from T_File where FolderId=" + m_folderid.ToString() + ")");
            dbInstance.TableTime.Delete("EventID in (select EventId from T_Event where FolderId=" + m_folderid.ToString() + ")");
            dbInstance.TableEvent.Delete("FolderId=" + m_folderid.ToString());
            dbInstance.TableMember.Delete("FolderId=" + m_folderid.ToString());
            // File rows go last because the content sub-select above needs them.
            dbInstance.TableFile.Delete("FolderId=" + m_folderid.ToString());
        }

        public static void DeleteFolderInfoFromDatabase(int m_folderid)
        {
            // Descendants are removed first, and the folder row itself only afterwards.
            DeleteSubFolderAndFilesInfoFromDatabase(dbInstance.TableFolder.GetDataTable("select FolderId,ParentFolder from T_Folder where FolderId=" + m_folderid.ToString()));
            dbInstance.TableFolder.Delete("folderid=" + m_folderid.ToString());
        }

        // Makes every file whose name looks like a dated Release Note / note
        // ("<yyyy-mm-dd> ... <suffix>") live under a top-level folder named
        // after Strings.Home_Folder_Features, creating that folder if needed,
        // and prunes folders the move leaves empty. Idempotent — on a second
        // run every matching row already lives under the same parent.
        public static void ReconcileReleaseNoteParent(int projectId)
        {
            try
            {
                if (projectId <= 0) return;

                // First move the files of records/airchat folders up into
                // their parent folder. Idempotent.
                try
                {
                    System.Data.DataTable oldKinds = dbInstance.TableFolder.GetDataTable(
                        "select FolderId, ParentFolder from T_Folder " +
                        "where ProjectId=" + projectId.ToString() +
                        " and LOWER(FolderType) IN ('records','airchat')");
                    if (oldKinds != null)
                    {
                        foreach (System.Data.DataRow orow in oldKinds.Rows)
                        {
                            int oldId = System.Convert.ToInt32(orow["FolderId"]);
                            // A null ParentFolder is read as 0, and top-level records/airchat
                            // folders keep their files.
                            int oldParent = orow["ParentFolder"] == null || orow["ParentFolder"] == System.DBNull.Value
                                ? 0 : System.Convert.ToInt32(orow["ParentFolder"]);
                            if (oldParent > 0)
                            {
                                // Files only are moved up. The emptied records/airchat folder rows
                                // stay, and IsKnownFeatureFolderType keeps the later sweep away
                                // from them.
                                dbInstance.TableFile.Update(
                                    "update T_File set FolderId=" + oldParent.ToString() +
                                    " where FolderId=" + oldId.ToString());
                            }
                        }
                    }
                }
                catch { }

                string folderName   = Strings.Home_Folder_Features ?? "";
                // Without a resource name for the features folder there is nothing to resolve or
                // create, so the whole reshaping beyond the records/airchat step is skipped.
                if (string.IsNullOrEmpty(folderName)) return;
                string folderEsc    = folderName.Replace("'", "''");
                string featureSfx   = Strings.Feature_ReleaseNote ?? "";
                string noteSfx      = Strings.Feature_NoteWord ?? "";

                DataTable files = dbInstance.TableFile.GetDataTable(
                    "select f.FileId, f.FolderId, f.FileName, f.FileExt "
                    + "from T_File f inner join T_Folder d on f.FolderId=d.FolderId "
                    + "where d.ProjectId=" + projectId.ToString());
                if (files == null || files.Rows.Count == 0) return;

                var orphans = new List<(int FileId, int FolderId)>();
                foreach (DataRow r in files.Rows)
                {
                    string fname = System.Convert.ToString(r["FileName"]) ?? "";
                    string fext  = System.Convert.ToString(r["FileExt"])  ?? "";
                    // The extension is stripped before the suffix test only when FileName really
                    // ends with FileExt (case-insensitive). Otherwise the full name is tested.
                    string stem  = fext.Length > 0 && fname.EndsWith(fext, System.StringComparison.OrdinalIgnoreCase)
                                 ? fname.Substring(0, fname.Length - fext.Length)
                                 : fname;
                    stem = stem.TrimEnd();

                    // Only the separator positions are checked: '-' at index 4 and 7 and a space
                    // at index 10, on a stem of at least 11 characters. The characters in between
                    // are not checked to be digits.
                    bool hasDate = stem.Length >= 11 && stem[4] == '-' && stem[7] == '-' && stem[10] == ' ';
                    // An empty resource string disables its suffix, so it cannot match every name.
                    bool hasSuffix = (!string.IsNullOrEmpty(featureSfx) && stem.EndsWith(featureSfx, System.StringComparison.OrdinalIgnoreCase))
                                  || (!string.IsNullOrEmpty(noteSfx)    && stem.EndsWith(noteSfx,    System.StringComparison.OrdinalIgnoreCase));
                    if (hasDate && hasSuffix)
                    {
                        orphans.Add((System.Convert.ToInt32(r["FileId"]),
                                     System.Convert.ToInt32(r["FolderId"])));
                    }
                }

                if (orphans.Count == 0) return;

                // Resolve-or-create the home-features folder.
                DataTable home = dbInstance.TableFolder.GetDataTable(
                    "select FolderId from T_Folder where ProjectId=" + projectId.ToString()
                    + " and FolderName='" + folderEsc + "'");
                int homeId;
                // The folder is matched by name only within the project. If several folders share
                // the name, the first returned row is used.
                if (home != null && home.Rows.Count > 0)
                {
                    homeId = System.Convert.ToInt32(home.Rows[0]["FolderId"]);
                }
                else
                {
                    var dict = new Dictionary<string, object>{
                        { "FolderName", folderName }, { "FolderPath", "" },
                        { "FolderType", "db" }, { "FolderOrder", 0 }, { "ParentFolder", 0 },
                        { "FolderDesc", folderName }, { "ProjectId", projectId },
                        { "FolderDate", DateTime.Now }
                    };
                    homeId = dbInstance.TableFolder.Insert(dict, true);
                }

                // A failed insert (id 0 or below) stops the move, so no file is pointed at a
                // folder that does not exist.
                if (homeId <= 0) return;

                // Move orphans.
                foreach (var kv in orphans)
                {
                    int fileId   = kv.FileId;
                    int oldFolder = kv.FolderId;
                    // Correct the kind fields first.
                    dbInstance.TableFile.Update(
                        "update T_File set ImageKey='rtf', FileExt='.rtf' where FileId=" + fileId.ToString()
                        + " and (ImageKey<>'rtf' or FileExt<>'.rtf')");
                    // A folder is pruned only after it has lost a file to the move, and only when
                    // it has no files and no sub-folders left.
                    if (oldFolder != homeId)
                    {
                        dbInstance.TableFile.Update("update T_File set FolderId=" + homeId.ToString()
                            + " where FileId=" + fileId.ToString());

                        // Prune the old folder when its rows are gone and it has no
                        // sub-folders.
                        object remainsFile   = dbInstance.TableFile.GetScalar(
                            "select count(*) from T_File where FolderId=" + oldFolder.ToString());
                        object remainsSub    = dbInstance.TableFolder.GetScalar(
                            "select count(*) from T_Folder where ParentFolder=" + oldFolder.ToString());
                        if (System.Convert.ToInt32(remainsFile) == 0 && System.Convert.ToInt32(remainsSub) == 0)
                        {
                            dbInstance.TableFolder.Delete("FolderId=" + oldFolder.ToString());
                        }
                    }
                }

                // Retire empty folders of unknown kinds whose editor belongs to
                // the movie group. Same empty + no-subfolder rule as the prune above.
                try
                {
                    DataTable folders = dbInstance.TableFolder.GetDataTable(
                        "select FolderId, FolderType from T_Folder where ProjectId=" + projectId.ToString()
                        + " and FolderId<>" + homeId.ToString());
                    if (folders != null)
                    {
                        foreach (DataRow fr in folders.Rows)
                        {
                            string ftype = (System.Convert.ToString(fr["FolderType"]) ?? "").Trim();
                            // Known kinds are never pruned here, whatever their editor group is.
                            if (IsKnownFeatureFolderType(ftype)) continue;
                            string grp = null;
                            // The editor indexer may throw or return null for an unregistered
                            // kind. grp then stays null and the folder is skipped.
                            try { grp = editor[ftype]?.GroupId; } catch { }
                            if (!string.Equals(grp, "movie",
                                System.StringComparison.OrdinalIgnoreCase)) continue;
                            int oldFolder = System.Convert.ToInt32(fr["FolderId"]);
                            object remainsFile   = dbInstance.TableFile.GetScalar(
                                "select count(*) from T_File where FolderId=" + oldFolder.ToString());
                            object remainsSub    = dbInstance.TableFolder.GetScalar(
                                "select count(*) from T_Folder where ParentFolder=" + oldFolder.ToString());
                            if (System.Convert.ToInt32(remainsFile) == 0 && System.Convert.ToInt32(remainsSub) == 0)
                            {
                                dbInstance.TableFolder.Delete("FolderId=" + oldFolder.ToString());
                            }
                        }
                    }
                }
                catch { }
            }
            catch { }
        }

        // True for folder kinds the reconcile sweep must leave alone.
        private static bool IsKnownFeatureFolderType(string ftype)
        {
            if (string.IsNullOrEmpty(ftype)) return false;
            switch (ftype.Trim().ToLowerInvariant())
            {
                case "records":
                case "airchat":
                case "airweb":
                case "family":
                case "folder":
                case "event":
                case "chart":
                case "ol":
                case "db":
                    return true;
                default:
                    return false;
            }
        }

        private static void DeleteSubFolderAndFilesInfoFromDatabase(DataTable m_table)
        {
            if (m_table == null || m_table.Rows.Count < 1) return;
            foreach (DataRow rs in m_table.Rows)
            {
                var m_folderid = (int)rs["FolderId"];
                // Files of this folder are removed before recursing into its children.
                DeleteFilesInfoFromDatabase(m_folderid);

                DataTable m_children = dbInstance.TableFolder.GetDataTable("select FolderId,ParentFolder from T_Folder where ParentFolder=" + m_folderid.ToString());
                DeleteSubFolderAndFilesInfoFromDatabase(m_children);
                if (m_children != null)
                {
                    // Runs again after the children are gone, then the folder row is deleted.
                    DeleteFilesInfoFromDatabase(m_folderid);
                    dbInstance.TableFolder.Delete("folderid=" + m_folderid.ToString());
                }
            }
        }

        public static void CopyExistingFolders(int m_newprojectid)
        {
            // get Project's folders
            DataTable m_table = dbInstance.TableFolder.GetDataTable("select * from t_folder where projectid=" + BraroVan.Document.Editor.DocNodeData.ProjectId.ToString());
            foreach (DataRow rs in m_table.Rows)
            {
            }
        }
        private static int CopyFolder(DataRow rs, int m_id, int m_p)
        {
            // Insert Database
            Dictionary<string, Object> m_dict = new Dictionary<string, object>();
            m_dict.Add("FolderName", TreeNodesSortedClass.GetString(rs, "FolderName"));
            m_dict.Add("FolderPath", TreeNodesSortedClass.GetString(rs, "FolderPath"));
            m_dict.Add("FolderType", TreeNodesSortedClass.GetString(rs, "FolderType"));
            m_dict.Add("FolderDesc", TreeNodesSortedClass.GetString(rs, "FolderDesc"));
            m_dict.Add("FolderOrder", TreeNodesSortedClass.GetInt(rs, "FolderOrder"));
            m_dict.Add("ParentFolder", m_p);
            m_dict.Add("ProjectId", m_id);
            // Returns the new folder id, and the original row is left unchanged.
            return dbInstance.TableFolder.Insert(m_dict, true);
        }

        public static TreeNode GengerateOneTreeNode(int m_id, string m_name, int m_order, string m_path, string m_desc, string m_type)
        {
            // Create one Folder Node
            BraroVan.Document.Editor.DocNodeData dd = new BraroVan.Document.Editor.DocNodeData(m_id, m_name, m_order, "folder", m_type, m_path, m_desc);
            TreeNode tn = new TreeNode();
            // An unknown type may throw or return null. Either way the "folder" editor supplies
            // the icons. m_class is shared static state, overwritten on every call.
            try { m_class = editor[m_type]; } catch { }
            if (m_class == null) m_class = editor["folder"];
            tn.Text = m_name;
            tn.ToolTipText = m_desc;
            tn.ImageKey = m_class.Icon;

            // A null or empty OpenIcon falls back to Icon for the selected image.
            if (m_class.OpenIcon != null && !String.IsNullOrEmpty(m_class.OpenIcon))
            {
                tn.SelectedImageKey = m_class.OpenIcon;
            }
            else
            {
                tn.SelectedImageKey = m_class.Icon;
            }

            tn.ContextMenuStrip = BraroVan.Document.Editor.DocNodeData.MenuList["Folder"];
            tn.Tag = dd;

            return tn;
        }

        public static TreeNode GengerateFolderTreeNode(DataRow row)
        {
            int m_id           = TreeNodesSortedClass.GetInt(row, "FolderId");
            string m_name      = TreeNodesSortedClass.GetString(row, "FolderName");
            string m_type      = TreeNodesSortedClass.GetString(row, "FolderType");

            // A 'family' node keeps the person's name (read from its
            // T_Member row) as part of its label.
            if (string.Equals(m_type, "family", System.StringComparison.OrdinalIgnoreCase))
            {
                string memberName = null;
                try
                {
                    object mn = dbInstance.TableMember.GetScalar(
                        "select MemberName from T_Member where FolderId=" + m_id.ToString());
                    // A DBNull or missing member row leaves the label unchanged.
                    if (mn != null && mn != System.DBNull.Value) memberName = Convert.ToString(mn);
                }
                catch { }
                if (!string.IsNullOrEmpty(memberName))
                    m_name = string.IsNullOrEmpty(m_name) ? memberName : m_name + " " + memberName;
            }

            return GengerateOneTreeNode(m_id, m_name, TreeNodesSortedClass.GetInt(row, "FolderOrder"),
                TreeNodesSortedClass.GetString(row, "FolderPath"),
                TreeNodesSortedClass.GetString(row, "FolderDesc"),
                m_type);
        }

        public static TreeNode GengerateFileTreeNode(DataRow row)
        {
            TreeNode tn = GengerateOneTreeNode(TreeNodesSortedClass.GetInt(row, "FileId"),
                TreeNodesSortedClass.GetString(row, "FileName"),
                TreeNodesSortedClass.GetInt(row, "FileOrder"),
                TreeNodesSortedClass.GetString(row, "FilePath"),
                TreeNodesSortedClass.GetString(row, "FileDesc"),
                TreeNodesSortedClass.GetString(row, "ImageKey"),
                TreeNodesSortedClass.GetString(row, "FileExt"),
                TreeNodesSortedClass.GetLong(row, "FileSize"));

            // Tint files that have a non-empty ShareGroup so users can tell
            // at a glance which items are shared.
            try
            {
                if (!string.IsNullOrEmpty(TreeNodesSortedClass.GetString(row, "ShareGroup")))
                {
                    // Own shares are tinted and get no sharer tooltip.
                    tn.ForeColor = Color.FromArgb(0, 120, 120);  // deep teal
                }
                else
                {
                    // Files shared by someone else get a tooltip naming the
                    // sharer and the permission.
                    string sb = TreeNodesSortedClass.GetString(row, "SharedByName");
                    // SharedByName is preferred, and SharedBy is used when it is empty.
                    if (string.IsNullOrEmpty(sb))
                        sb = TreeNodesSortedClass.GetString(row, "SharedBy");
                    if (!string.IsNullOrEmpty(sb))
                    {
                        // Only "readwrite" (any case) shows the editing text. Everything else
                        // shows review-only.
                        string perm = string.Equals(TreeNodesSortedClass.GetString(row, "SharePermission"),
                            PermissionReadWrite, StringComparison.OrdinalIgnoreCase)
                            ? Strings.Share_AllowEditing
                            : Strings.Share_ReviewOnly;
                        tn.ToolTipText = string.Format(Strings.Share_SharedByTooltip_Format, sb, perm);
                    }
                }
            }
            catch { /* share columns may not exist on legacy schema until migration runs */ }

            return tn;
        }

        public static TreeNode GengerateOneTreeNode(int m_id, string m_name, int m_order, string m_path, string m_desc, string m_imagekey,
            string m_ext, Int64 m_filesize)
        {
            // File nodes carry FileDocNodeData. OneDepthFilesCopy tells files from folders by this
            // type.
            BraroVan.Document.Editor.FileDocNodeData dd = new BraroVan.Document.Editor.FileDocNodeData(m_id, m_name, m_order, m_path, m_desc);
            
            dd.FileSize = m_filesize;
            dd.FileExt = m_ext;
            dd.ImageKey = m_imagekey;

            TreeNode tn = new TreeNode();
            tn.Text = m_name; 
            tn.ToolTipText = m_desc;
            tn.SelectedImageKey = m_imagekey;
            tn.ImageKey = m_imagekey;
            tn.ContextMenuStrip = BraroVan.Document.Editor.DocNodeData.MenuList["File"];
            tn.Tag = dd;

            return tn;
        }

        /// <summary>
        /// Back up the current project (files, local photos and database)
        /// to a new folder.
        /// </summary>
        /// <param name="m_root">project root node</param>
        /// <param name="m_rootfolder">target folder</param>
        public static void FilesBackup(TreeNode m_root, string m_rootfolder)
        {
            // The progress maximum is the project's file count, matching one step per copied file
            // in OneDepthFilesCopy.
            int num = Convert.ToInt32(dbInstance.TableFile.GetScalar("select count(a.FileID) as fnum from T_File a inner join T_Folder b on a.FolderId=b.Folderid where b.ProjectId=" + BraroVan.Document.Editor.DocNodeData.ProjectId.ToString()));

            if (_backupForm.IsDisposed) _backupForm = new FormSavePrompt();

            _curAppPath = m_rootfolder;
            _backupForm.progressBar.Maximum = num;
            _backupForm.progressBar.Value = 0;
            _backupForm.Show();

            // copy all files
            string prjname = (string)dbInstance.TableProject.GetScalar("select ProjectName from T_Project where projectId=" + BraroVan.Document.Editor.DocNodeData.ProjectId.ToString());

            // Photos go under <backup folder>\<project name>, beside the copied files.
            string photopath = System.IO.Path.Combine(_curAppPath, prjname);
            // Files are copied first, then photos, then the database, which is copied after the
            // file paths have been rewritten.
            OneDepthFilesCopy(m_root, prjname);
            
            // Backup Local Photos
            CopyPhotoLocalFiles(m_root, photopath);

            // Backup Database
            CopyDatabaseFile(m_rootfolder);

            _backupForm.Close();
        }

        public static void CopyDatabaseFile(string m_rootfolder)
        {
            try
            {
                string m_sourcefolder = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                // Prefer the document root folder over the executable folder.
                if (!string.IsNullOrWhiteSpace(Editor.DocNodeData.DocRootFolder)) m_sourcefolder = Editor.DocNodeData.DocRootFolder;
                string m_aboutdbname = BraroVan.Common.AdoNet.Db.SqliteFileName;
                // The database sits in SystemData under the root; the backup gets the same layout,
                // so its folder opens as a document root.
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(m_rootfolder, "SystemData"));
                System.IO.File.Copy(System.IO.Path.Combine(m_sourcefolder, "SystemData", m_aboutdbname), System.IO.Path.Combine(m_rootfolder, "SystemData", m_aboutdbname), true);
                // After a successful copy, DocRootFolder points at the backup folder, so later
                // GetFullPath calls resolve there.
                BraroVan.Document.Editor.DocNodeData.DocRootFolder = m_rootfolder;
            }
            catch { }
        }

        public static string GetParentId(TreeNode _parent)
        {
            if (_parent.Tag is BraroVan.Document.Editor.DocNodeData dd)
            {
                // The root's int Tag ends the recursion with "", so the result is the chain of
                // folder paths below the root, for example "a\b".
                return System.IO.Path.Combine(GetParentId(_parent.Parent), dd.FilePath);
            }
            else return "";
        }

        public static void CopyPhotoLocalFiles(TreeNode _node, string m_rootpath)
        {
            // Find the photo-album folder (type 'ol').
            string m_photopath = "";
            foreach (TreeNode tn in _node.Nodes)
            {
                var dd = tn.Tag as BraroVan.Document.Editor.DocNodeData;
                // Only the first 'ol' child of the root is used.
                if (dd != null && dd.SaveType == "ol")
                {
                    m_photopath = dd.FilePath;
                    break;
                }
            }

            string path = System.IO.Path.Combine("belmetra", m_photopath);
            // Without a document root, the album path is resolved under the application startup
            // folder.
            if (string.IsNullOrEmpty(BraroVan.Document.Editor.DocNodeData.DocRootFolder))
                path = System.IO.Path.Combine(Application.StartupPath, path);
            else
                path = BraroVan.Document.Editor.DocNodeData.GetFullPath(path);

            // counting files num
            int filenum = GetFileNumbers(path);
            // With no photos counted, including an unreadable folder, no target directory is
            // created.
            if (filenum > 0)
            {
                _backupForm.progressBar.Maximum = filenum;
                _backupForm.progressBar.Value = 0;
                _backupForm.progressBar.Visible = true;
                _backupForm.labFiles.Text = Strings.Prog_FileName;
                _backupForm.label1.Text = Strings.Prog_CopyAlbum;
                Application.DoEvents();

                string str = System.IO.Path.Combine(m_rootpath, "belmetra", m_photopath);
                CreateDirectory(str);

                CopyLocalPhotos(path, str);
            }
        }

        public static void CopyLocalPhotos(string m_dirPath, string m_targetPath)
        {
            string[] files = System.IO.Directory.GetFiles(m_dirPath);
            for (int i = 0; i < files.Length; i++)
            {
                string strExt = System.IO.Path.GetExtension(files[i]).ToLower();
                if (strExt == ".jpg" || strExt == ".gif" || strExt == ".png")
                {
                    // Only .jpg/.gif/.png advance the bar. GetFileNumbers must filter the same
                    // extensions, or the value runs past Maximum.
                    _backupForm.progressBar.Value++;
                    // Long paths show as the first 30 characters plus "...\" and the file name.
                    // For example, a 50-character path becomes 30 + 4 + name.
                    if (files[i].Length > 35)
                    {
                        _backupForm.labSize.Text = files[i].Substring(0, 30) + "...\\" + System.IO.Path.GetFileName(files[i]);
                    }
                    else
                        _backupForm.labSize.Text = files[i];
                    _backupForm.progressBar.Visible = true;
                    Application.DoEvents();
                    // Existing files in the target are overwritten.
                    System.IO.File.Copy(files[i], System.IO.Path.Combine(m_targetPath, System.IO.Path.GetFileName(files[i])), true);
                }
            }

            string[] _folder = System.IO.Directory.GetDirectories(m_dirPath);
            for (int i = 0; i < _folder.Length; i++)
            {
                string foldername = System.IO.Path.GetFileName(_folder[i]);
                CreateDirectory(System.IO.Path.Combine(m_targetPath, foldername));

                CopyLocalPhotos(_folder[i], System.IO.Path.Combine(m_targetPath, foldername));
            }
        }

        public static int GetFileNumbers(string m_dirPath)
        {
            int num = 0;
            try
            {
                string[] files = System.IO.Directory.GetFiles(m_dirPath);
                num = 0;
                for (int i = 0; i < files.Length; i++)
                {
                    string strExt = System.IO.Path.GetExtension(files[i]).ToLower();
                    if (strExt == ".jpg" || strExt == ".gif" || strExt == ".png")
                    {
                        num++;
                    }
                }

                string[] _folder = System.IO.Directory.GetDirectories(m_dirPath);
                for (int i = 0; i < _folder.Length; i++)
                {
                    num += GetFileNumbers(_folder[i]);
                }
            }
            catch { }

            return num;
        }

        public static void OneDepthFilesCopy(TreeNode m_node, string m_parentpath)
        {
            // Create folder
            if (!(m_node.Tag is BraroVan.Document.Editor.DocNodeData) || ((BraroVan.Document.Editor.DocNodeData)m_node.Tag).SaveType == "disk")  // if disk folder, has created
            {
                if (!CreateDirectory(System.IO.Path.Combine(_curAppPath, m_parentpath))) return;
            }

            _backupForm.progressBar.Visible = true;

            foreach (TreeNode tn in m_node.Nodes)
            {
                _FolderTag = tn.Tag as BraroVan.Document.Editor.DocNodeData;
                if (_FolderTag == null) continue;

                // The target is relative, made of the parent path plus the source file name. It is
                // stored as the file's new FilePath.
                string tovariable = System.IO.Path.Combine(m_parentpath, System.IO.Path.GetFileName(_FolderTag.FilePath));

                if (_FolderTag as BraroVan.Document.Editor.FileDocNodeData != null)
                {
                    _FileTag = _FolderTag as BraroVan.Document.Editor.FileDocNodeData;
                    // copy file
                    if (!String.IsNullOrEmpty(_FileTag.FilePath))
                    {
                        _backupForm.progressBar.Value++;
                        _backupForm.labSize.Text = String.Format(Strings.Prog_BytesFormat, _FileTag.FileSize);
                        Application.DoEvents();

                        // A failed copy stops the remaining siblings of this folder. Folders
                        // already processed keep their rewritten paths.
                        if (!CreateFile(BraroVan.Document.Editor.DocNodeData.GetFullPath(_FileTag.FilePath), System.IO.Path.Combine(_curAppPath, tovariable))) return;

                        // Update file path in database when files have copied congruently.
                        _FileTag.FilePath = tovariable;
                        // The database path is rewritten only after the copy succeeds.
                        dbInstance.TableFile.Update("update T_File set FilePath='" + tovariable.Replace("'", "''") + "' where FileID=" + _FileTag.Id.ToString());
                    }
                }
                else
                {
                    // if it is the folder change its path and
                    OneDepthFilesCopy(tn, System.IO.Path.Combine(m_parentpath, _FolderTag.FileName));
                    dbInstance.TableFile.Update("update T_Folder set FolderPath='" + tovariable.Replace("'", "''") + "' where FolderID=" + ((BraroVan.Document.Editor.DocNodeData)tn.Tag).Id.ToString());
                }
            }
        }

        private static bool CreateDirectory(string m_dir)
        {
            try
            {
                if (!System.IO.Directory.Exists(m_dir))
                {
                    string _parent = System.IO.Path.GetDirectoryName(m_dir);
                    if (!System.IO.Directory.Exists(_parent))
                    {
                        // Missing parents are created first. Any failure shows an error box and
                        // returns false.
                        if (!CreateDirectory(_parent)) return false;
                    }
                    System.IO.Directory.CreateDirectory(m_dir);
                }

                return true;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(String.Format(Strings.Err_CreateDirFailed_Format, m_dir),
                    Strings.Common_Stop_Title,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
        }
        private static bool CreateFile(string m_source, string m_target)
        {
            try
            {
                // The result is not checked. A directory that could not be created makes the copy
                // below throw and report a copy failure.
                CreateDirectory(System.IO.Path.GetDirectoryName(m_target));
                System.IO.File.Copy(m_source, m_target, true);

                return true;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(String.Format(Strings.Err_CopyFileFailed_Format, m_source),
                    Strings.Common_Stop_Title,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
        }
    #endregion
    }
}
