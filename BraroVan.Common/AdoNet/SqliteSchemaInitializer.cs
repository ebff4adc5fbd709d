/*
 * Holds the CREATE TABLE statements for the application's SQLite schema and applies them, through
 * EnsureDatabase, to a given file path; Db.SetDatabasePath calls it when the file is missing. Each
 * statement uses IF NOT EXISTS, so running it against an existing database leaves present tables
 * untouched and adds only missing ones. Most keys are INTEGER PRIMARY KEY AUTOINCREMENT columns,
 * and date-like values are stored as TEXT.
 */
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace BraroVan.Common.AdoNet
{
    /// <summary>
    /// Creates the empty NexiUni.sqlite schema on demand.
    /// Idempotent — CREATE TABLE IF NOT EXISTS.
    /// </summary>
    public static class SqliteSchemaInitializer
    {
        /// <summary>
        /// Sixteen statements, one per table. Identifiers are double-quoted, SQLite's identifier
        /// quoting, so names keep their exact case. Cross-table ids such as ProjectId in T_Folder
        /// are plain INTEGER columns with no FOREIGN KEY clause, so SQLite enforces no
        /// relationships. An INTEGER PRIMARY KEY aliases the rowid, which is why last_insert_rowid
        /// in Db returns these keys. T_Space has no primary key; its TEXT SpaceId is what
        /// T_Candidate and T_SpaceMsg store.
        /// </summary>
        private static readonly string[] CreateTableStatements =
        {
            @"CREATE TABLE IF NOT EXISTS ""T_Project"" (
                ""ProjectId""     INTEGER PRIMARY KEY AUTOINCREMENT,
                ""UserId""        TEXT,
                ""ProjectName""   TEXT,
                ""ProjectStatus"" TEXT,
                ""SavedXmlFile""  TEXT,
                ""Description""   TEXT,
                ""RootFolder""    TEXT,
                ""CreatedDate""   TEXT,
                ""UpdatedDate""   TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_Folder"" (
                ""FolderId""     INTEGER PRIMARY KEY AUTOINCREMENT,
                ""ProjectId""    INTEGER,
                ""FolderName""   TEXT,
                ""ParentFolder"" INTEGER,
                ""FolderType""   TEXT,
                ""FolderPath""   TEXT,
                ""FolderOrder""  INTEGER,
                ""FolderDesc""   TEXT,
                ""FolderDate""   TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_File"" (
                ""FileId""    INTEGER PRIMARY KEY AUTOINCREMENT,
                ""FileName""  TEXT,
                ""FolderId""  INTEGER,
                ""FilePath""  TEXT,
                ""ImageKey""  TEXT,
                ""FileExt""   TEXT,
                ""FileOrder"" INTEGER,
                ""FileSize""  INTEGER,
                ""FileDesc""  TEXT,
                ""FileDate""  TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_FileContent"" (
                ""ContentId""   INTEGER PRIMARY KEY AUTOINCREMENT,
                ""FileId""      INTEGER,
                ""ContentText"" TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_PageTag"" (
                ""PageTagId""  INTEGER PRIMARY KEY AUTOINCREMENT,
                ""FileId""     INTEGER,
                ""TagId""      INTEGER,
                ""WebContent"" TEXT,
                ""Description"" TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_WebPage"" (
                ""PageId""     INTEGER PRIMARY KEY AUTOINCREMENT,
                ""FileId""     INTEGER,
                ""PageName""   TEXT,
                ""TempName""   TEXT,
                ""Description"" TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_WebTag"" (
                ""TagId""   INTEGER PRIMARY KEY AUTOINCREMENT,
                ""TagNo""   INTEGER,
                ""TagName"" TEXT,
                ""TagDes""  TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_Player"" (
                ""PlayerId""    INTEGER PRIMARY KEY AUTOINCREMENT,
                ""PlayerName""  TEXT,
                ""PlayerPath""  TEXT,
                ""DefaultExt""  TEXT,
                ""Description"" TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_Event"" (
                ""EventId""     INTEGER PRIMARY KEY AUTOINCREMENT,
                ""FolderId""    INTEGER,
                ""EventDate""   TEXT,
                ""EventType""   TEXT,
                ""Description"" TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_Time"" (
                ""TimeId""      INTEGER PRIMARY KEY AUTOINCREMENT,
                ""EventId""     INTEGER,
                ""TimeFrom""    TEXT,
                ""TimeTo""      TEXT,
                ""Description"" TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_Member"" (
                ""MemberId""     INTEGER PRIMARY KEY AUTOINCREMENT,
                ""CandidateId""  INTEGER,
                ""ReferenceId""  INTEGER,
                ""MemberName""   TEXT,
                ""Location""     TEXT,
                ""QQ""           TEXT,
                ""MSN""          TEXT,
                ""Skype""        TEXT,
                ""UC""           TEXT,
                ""Email""        TEXT,
                ""Phone""        TEXT,
                ""Address""      TEXT,
                ""Career""       TEXT,
                ""Status""       TEXT,
                ""Others""       TEXT,
                ""UnitNumber""   TEXT,
                ""FolderId""     INTEGER,
                ""RegisterDate"" TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_Candidate"" (
                ""CandidateId""   INTEGER PRIMARY KEY AUTOINCREMENT,
                ""SpaceId""       TEXT,
                ""CandidateName"" TEXT,
                ""QQ""            TEXT,
                ""MSN""           TEXT,
                ""Skype""         TEXT,
                ""Email""         TEXT,
                ""SpaceUrl""      TEXT,
                ""AccessDate""    TEXT,
                ""MessageId""     INTEGER);",

            @"CREATE TABLE IF NOT EXISTS ""T_FollowUp"" (
                ""FollowUpId""   INTEGER PRIMARY KEY AUTOINCREMENT,
                ""CandidateId""  INTEGER,
                ""ResonseDate""  TEXT,
                ""ResponseMsg""  TEXT,
                ""IsFriend""     INTEGER,
                ""IsFriendDate"" TEXT,
                ""SendMsg""      TEXT,
                ""Status""       TEXT,
                ""SendDate""     TEXT,
                ""Description""  TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_Message"" (
                ""MessageId""  INTEGER PRIMARY KEY AUTOINCREMENT,
                ""MsgType""    TEXT,
                ""MsgTitle""   TEXT,
                ""msgBody""    TEXT,
                ""MsgOrder""   INTEGER,
                ""MsgStatus""  TEXT,
                ""CreateDate"" TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_Space"" (
                ""SpaceId""       TEXT NOT NULL,
                ""SpaceName""     TEXT,
                ""SpaceUrl""      TEXT,
                ""SpaceUserName"" TEXT,
                ""SpacePassword"" TEXT);",

            @"CREATE TABLE IF NOT EXISTS ""T_SpaceMsg"" (
                ""SpaceMsgid"" INTEGER PRIMARY KEY AUTOINCREMENT,
                ""SpaceId""    TEXT,
                ""MessageId""  INTEGER,
                ""Description"" TEXT,
                ""CreateDate"" TEXT);",
        };

        /// <summary>
        /// Returns false for a blank or whitespace-only path, or when creating the directory or
        /// opening the file throws. Otherwise it runs every statement and returns true, even if
        /// some statements failed. Opening a Microsoft.Data.Sqlite connection with the default mode
        /// creates the file when it is absent.
        /// </summary>
        public static bool EnsureDatabase(string sqlitePath)
        {
            if (string.IsNullOrWhiteSpace(sqlitePath)) return false;
            try
            {
                string dir = Path.GetDirectoryName(sqlitePath);
                // A bare file name has an empty directory part, so no directory is created and the
                // file is placed in the working directory.
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                using (var conn = new SqliteConnection("Data Source=" + sqlitePath))
                {
                    conn.Open();
                    // One command object is reused for every statement by swapping its
                    // CommandText.
                    using (var cmd = conn.CreateCommand())
                    {
                        // Statements run in array order; with no foreign keys declared, that order
                        // does not affect whether a table can be created.
                        foreach (var sql in CreateTableStatements)
                        {
                            cmd.CommandText = sql;
                            try { cmd.ExecuteNonQuery(); }
                            catch { /* idempotent — continue past benign errors */ }
                        }
                    }
                }
                return true;
            }
            catch { return false; }
        }
    }
}
