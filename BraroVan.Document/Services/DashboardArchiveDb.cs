/*
 * Locates, opens and prepares the SQLite file that holds the dashboard archive. Open creates the
 * connection and makes sure the archive table, its date index and a _meta key-value table exist.
 * On first use it also copies rows from the same-named table read through Db into this file. A
 * migrated flag in _meta makes that copy a one-time step for each archive file. Callers own the
 * returned connection and must dispose it.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Data.Sqlite;
using BraroVan.Common.AdoNet;

namespace BraroVan.Document.Services
{
    internal static class DashboardArchiveDb
    {
        const string DbFileName = "dashboard.sqlite";

        public static string GetDbPath()
        {
            var root = BraroVan.Document.Editor.DocNodeData.DocRootFolder;
            // Without a usable document root, the file sits beside the executing assembly.
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                root = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(root, DbFileName);
        }

        public static SqliteConnection Open()
        {
            var conn = new SqliteConnection("Data Source=" + GetDbPath());
            conn.Open();
            // Runs on every Open. The CREATE statements are idempotent, and after the first run
            // migration costs one _meta lookup.
            EnsureReady(conn);
            return conn;
        }

        static void EnsureReady(SqliteConnection conn)
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText =
                    @"CREATE TABLE IF NOT EXISTS T_DashboardArchive (
                         ArchiveId   INTEGER PRIMARY KEY,
                         ArchiveDate TEXT, Section TEXT,
                         Title TEXT, Summary TEXT, Link TEXT, Source TEXT, Captured TEXT);
                      CREATE INDEX IF NOT EXISTS idx_tdasharchive_date ON T_DashboardArchive (ArchiveDate);
                      CREATE TABLE IF NOT EXISTS _meta (k TEXT PRIMARY KEY, v TEXT);";
                cmd.ExecuteNonQuery();
            }
            MigrateFromMainDb(conn);
        }

        static void MigrateFromMainDb(SqliteConnection conn)
        {
            if (IsMigrated(conn)) return;
            try
            {
                System.Data.DataTable t = null;
                // A failed read leaves t null, which skips both the copy and the DROP.
                try { t = Db.GetDataTable(
                    "SELECT ArchiveDate, Section, Title, Summary, Link, Source, Captured FROM T_DashboardArchive"); }
                catch { t = null; }

                if (t != null)
                {
                    if (t.Rows.Count > 0)
                    {
                        // All rows go in one transaction. If an insert throws, disposing the
                        // uncommitted transaction rolls it back and the DROP is skipped. ArchiveId
                        // is not copied, so rows get new ids here.
                        using var tx = conn.BeginTransaction();
                        foreach (System.Data.DataRow r in t.Rows)
                        {
                            using var cmd = conn.CreateCommand();
                            cmd.Transaction = tx;
                            cmd.CommandText =
                                "INSERT INTO T_DashboardArchive (ArchiveDate,Section,Title,Summary,Link,Source,Captured) " +
                                "VALUES (@d,@s,@t,@m,@l,@o,@c)";
                            cmd.Parameters.AddWithValue("@d", S(r["ArchiveDate"]));
                            cmd.Parameters.AddWithValue("@s", S(r["Section"]));
                            cmd.Parameters.AddWithValue("@t", S(r["Title"]));
                            cmd.Parameters.AddWithValue("@m", S(r["Summary"]));
                            cmd.Parameters.AddWithValue("@l", S(r["Link"]));
                            cmd.Parameters.AddWithValue("@o", S(r["Source"]));
                            cmd.Parameters.AddWithValue("@c", S(r["Captured"]));
                            cmd.ExecuteNonQuery();
                        }
                        tx.Commit();
                    }
                    // The source table is dropped once its rows are committed, or straight away
                    // when it was empty.
                    try { Db.Update("DROP TABLE T_DashboardArchive"); } catch { }
                }
            }
            catch (Exception) { }
            // The flag is set even after a failed copy, so migration is tried only once per file.
            SetMigrated(conn);
        }

        static bool IsMigrated(SqliteConnection conn)
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT v FROM _meta WHERE k='migrated'";
            object o = cmd.ExecuteScalar();
            // No row gives null and a NULL value gives DBNull; either one counts as not migrated.
            return o != null && o != DBNull.Value;
        }

        static void SetMigrated(SqliteConnection conn)
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "INSERT OR REPLACE INTO _meta (k,v) VALUES ('migrated','1')";
            cmd.ExecuteNonQuery();
        }

        static string S(object o) => o == null || o == DBNull.Value ? "" : o.ToString();
    }
}
