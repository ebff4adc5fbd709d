/*
 * Finds duplicate files in T_File and stores them as groups in T_DuplicateGroup, with their files
 * in T_DuplicateMember, then lets a caller settle a group, move files to a trash, restore them or
 * purge the trash. Scan deletes every unresolved group with its members, then rebuilds groups from
 * shared content hashes and from file names that carry several distinct hashes. Resolved groups
 * survive a scan, and their keys block new groups of the same type. BulkResolveGroup reads members
 * through GetMembers, keeps one file chosen by PickBy, soft-deletes the rest and closes the group
 * through ResolveGroup. Database errors are swallowed throughout, so methods return zero or
 * nothing instead of throwing.
 */
using System;
using System.Data;
using BraroVan.Common;
using BraroVan.Common.AdoNet;

namespace BraroVan.Document.Services
{
    public static class DuplicateScanner
    {
        /// <summary>
        /// Counts only groups that received at least one member row; a group whose member insert
        /// added nothing is left out of both totals.
        /// </summary>
        public sealed class ScanResult
        {
            public int GroupsFound { get; set; }
            public int FilesFlagged { get; set; }
        }

        /// <summary>
        /// Values written to T_DuplicateGroup.DetectionType; SkipBecauseDismissed compares against
        /// the same strings, so changing one stops earlier dismissals of that type from matching.
        /// </summary>
        public const string TypeHash  = "hash";
        public const string TypeName  = "name";
        public const string TypeDismissed = "dismissed";

        public static ScanResult Scan()
        {
            var result = new ScanResult();
            try
            {
                // Wiping first lets a rescan rebuild every open group from current data without
                // duplicating groups from an earlier pass. Hash groups are built before name
                // groups, but the two passes do not depend on each other.
                WipeOpenGroups();
                MaterializeHashGroups(result);
                MaterializeNameGroups(result);
            }
            catch (Exception)
            {
                // best-effort detection
            }
            // If any step throws, the counts gathered up to that point are returned.
            return result;
        }

        private static void WipeOpenGroups()
        {
            // Members are deleted before their groups because the member subquery finds them
            // through the group rows that the next statement removes.
            Db.Update("DELETE FROM T_DuplicateMember WHERE GroupId IN " +
                      "(SELECT GroupId FROM T_DuplicateGroup WHERE ResolvedAt IS NULL)");
            Db.Update("DELETE FROM T_DuplicateGroup WHERE ResolvedAt IS NULL");
        }

        private static void MaterializeHashGroups(ScanResult result)
        {
            DataTable dt = null;
            try
            {
                // Only live files with a non-empty hash and a positive size count toward a group,
                // so empty files never pair up through a shared hash.
                dt = Db.GetDataTable(
                    "SELECT ContentHash, COUNT(*) AS variants " +
                    "FROM T_File " +
                    "WHERE ContentHash IS NOT NULL AND ContentHash <> '' " +
                        "AND FileSize > 0 " +
                        "AND (DeletedAt IS NULL OR DeletedAt = '') " +
                    "GROUP BY ContentHash " +
                    "HAVING COUNT(*) > 1");
            }
            catch (Exception) { return; }
            if (dt == null || dt.Rows.Count == 0) return;

            // One timestamp is shared by every group created in this pass.
            string nowIso = DateTime.UtcNow.ToString("o");
            foreach (DataRow r in dt.Rows)
            {
                string hash = r["ContentHash"]?.ToString() ?? "";
                if (string.IsNullOrEmpty(hash)) continue;
                // Skips a key once a resolved group of the same type carries it in Notes.
                // ResolveGroup keeps the key as the first line of Notes.
                if (SkipBecauseDismissed(TypeHash, hash)) continue;

                int groupId = InsertGroup(TypeHash, nowIso, hash);
                if (groupId <= 0) continue;

                // The member select matches on hash and DeletedAt only, without the FileSize
                // filter used to find the group.
                int added = InsertMembers(groupId,
                    "SELECT FileId FROM T_File WHERE ContentHash = '" + Esc(hash) + "' " +
                    "  AND (DeletedAt IS NULL OR DeletedAt = '')");
                if (added > 0)
                {
                    result.GroupsFound++;
                    result.FilesFlagged += added;
                }
            }
        }

        private static void MaterializeNameGroups(ScanResult result)
        {
            DataTable dt = null;
            try
            {
                // Picks names shared by files with at least two distinct non-empty hashes. Two
                // "report.pdf" rows with hashes A and B form a name group; two with hash A only do
                // not, since the hash pass already covers them.
                dt = Db.GetDataTable(
                    "SELECT FileName, COUNT(DISTINCT ContentHash) AS variants " +
                    "FROM T_File " +
                    "WHERE ContentHash IS NOT NULL AND ContentHash <> '' " +
                        "AND FileName IS NOT NULL AND FileName <> '' " +
                        "AND (DeletedAt IS NULL OR DeletedAt = '') " +
                    "GROUP BY FileName " +
                    "HAVING COUNT(DISTINCT ContentHash) > 1");
            }
            catch (Exception) { return; }
            if (dt == null || dt.Rows.Count == 0) return;

            string nowIso = DateTime.UtcNow.ToString("o");
            foreach (DataRow r in dt.Rows)
            {
                string name = r["FileName"]?.ToString() ?? "";
                if (string.IsNullOrEmpty(name)) continue;
                if (SkipBecauseDismissed(TypeName, name)) continue;

                int groupId = InsertGroup(TypeName, nowIso, name);
                if (groupId <= 0) continue;

                // Members are every live file with that name, including rows that have no hash.
                int added = InsertMembers(groupId,
                    "SELECT FileId FROM T_File WHERE FileName = '" + Esc(name) + "' " +
                    "  AND (DeletedAt IS NULL OR DeletedAt = '')");
                if (added > 0)
                {
                    result.GroupsFound++;
                    result.FilesFlagged += added;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the insert throws; callers skip the key for any id of 0 or below. The key
        /// goes into Notes, where SkipBecauseDismissed looks for it later.
        /// </summary>
        private static int InsertGroup(string detectionType, string nowIso, string notes)
        {
            try
            {
                return Db.Insert(
                    "INSERT INTO T_DuplicateGroup (DetectedAt, DetectionType, Notes) " +
                    "VALUES ('" + Esc(nowIso) + "', '" + Esc(detectionType) + "', '" + Esc(notes) + "')", true);
            }
            catch (Exception) { return 0; }
        }

        private static int InsertMembers(int groupId, string fileIdSelect)
        {
            try
            {
                // Wraps the caller's select as a subquery so all members go in with one statement;
                // the value Db.Update returns is used as the member count.
                string sql =
                    "INSERT INTO T_DuplicateMember (GroupId, FileId) " +
                    "SELECT " + groupId + ", FileId FROM (" + fileIdSelect + ") src";
                return Db.Update(sql);
            }
            catch
            {
                // Fall back to inserting the members one row at a time.
                try
                {
                    // The select is run again and each FileId is inserted separately; rows whose
                    // FileId reads as 0 or below are skipped and not counted.
                    var probe = Db.GetDataTable(fileIdSelect);
                    if (probe == null) return 0;
                    int n = 0;
                    foreach (DataRow r in probe.Rows)
                    {
                        int fid = SafeInt(r["FileId"]);
                        if (fid <= 0) continue;
                        Db.Update(
                            "INSERT INTO T_DuplicateMember (GroupId, FileId) " +
                            "VALUES (" + groupId + ", " + fid + ")");
                        n++;
                    }
                    return n;
                }
                catch (Exception) { return 0; }
            }
        }

        private static bool SkipBecauseDismissed(string detectionType, string notes)
        {
            try
            {
                // Matches a Notes value equal to the key, or one that starts with the key followed
                // by a newline. For key "abc" and Notes "abc\nkept_largest", the first four
                // characters are "abc\n", so the key counts as dismissed.
                var dt = Db.GetDataTable(
                    "SELECT GroupId FROM T_DuplicateGroup " +
                    "WHERE ResolvedAt IS NOT NULL " +
                    "  AND DetectionType = '" + Esc(detectionType) + "' " +
                    "  AND (Notes = '" + Esc(notes) + "' OR substr(Notes, 1, length('" + Esc(notes) + "') + 1) = '" + Esc(notes) + "' || char(10))");
                // A failed lookup returns false, so the group is created again rather than
                // skipped.
                return dt != null && dt.Rows.Count > 0;
            }
            catch { return false; }
        }

        /// <summary>
        /// Sets the resolution time and adds the outcome text to Notes as a second line, after the
        /// grouping key that SkipBecauseDismissed matches. A null outcome adds an empty line.
        /// </summary>
        public static void ResolveGroup(int groupId, string outcome)
        {
            if (groupId <= 0) return;
            try
            {
                Db.Update(
                    "UPDATE T_DuplicateGroup SET " +
                    "  ResolvedAt = '" + Esc(DateTime.UtcNow.ToString("o")) + "', " +
                    "  Notes      = coalesce(Notes, '') || char(10) || '" + Esc(outcome ?? "") + "' " +
                    "WHERE GroupId = " + groupId);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// One-click bulk decision for a group. Picks a keeper per policy and
        /// routes the rest to T_File.DeletedAt (NOT a hard delete — the trash
        /// grace period still applies). Returns the count of files queued for delete.
        /// policy: "largest" | "oldest" | "newest".
        /// </summary>
        public static int BulkResolveGroup(int groupId, string policy)
        {
            if (groupId <= 0) return 0;
            DataTable members;
            try { members = GetMembers(groupId); }
            catch { return 0; }
            // With fewer than two members there is nothing to choose between, so no decisions are
            // written.
            if (members == null || members.Rows.Count < 2) return 0;

            int keepId = 0;
            // Any policy other than "largest" or "oldest" keeps the newest file, but the policy
            // text is still written into the resolution note as given.
            switch (policy)
            {
                case "largest":
                    keepId = PickBy(members, byMaxSize: true);
                    break;
                case "oldest":
                    keepId = PickBy(members, byMaxDate: false);
                    break;
                default:
                    keepId = PickBy(members, byMaxDate: true);
                    break;
            }
            if (keepId <= 0) return 0;

            string now = DateTime.UtcNow.ToString("o");
            int deleted = 0;
            foreach (DataRow r in members.Rows)
            {
                int mid = SafeInt(r["MemberId"]);
                int fid = SafeInt(r["FileId"]);
                // The keeper is matched by FileId, so every member row with that FileId is marked
                // keep.
                bool isKeep = (fid == keepId);
                // A failure on one member leaves it uncounted and moves on. The decision is
                // written before the soft delete, so a failed soft delete can leave a row marked
                // delete whose file is still live.
                try
                {
                    Db.Update(
                        "UPDATE T_DuplicateMember SET " +
                        "  Decision = '" + (isKeep ? "keep" : "delete") + "', " +
                        "  DecidedAt = '" + Esc(now) + "' " +
                        "WHERE MemberId = " + mid);
                    if (!isKeep)
                    {
                        SoftDeleteFile(fid, "duplicate group " + groupId + " (kept " + policy + ")");
                        deleted++;
                    }
                }
                catch (Exception) { }
            }
            // The group is closed even when some member updates failed, which records its key as
            // dismissed for later scans.
            ResolveGroup(groupId, "kept_" + policy);
            return deleted;
        }

        /// <summary>
        /// The first row always sets the starting value, and later rows replace it only when
        /// strictly better. With sizes 10, 30, 30 the second row is kept. Unparseable dates read as
        /// DateTime.MinValue, so they never win "newest" against a parsed date and always win
        /// "oldest".
        /// </summary>
        private static int PickBy(DataTable members, bool byMaxSize = false, bool byMaxDate = false)
        {
            int bestId = 0;
            long bestSize = long.MinValue;
            DateTime bestDate = byMaxDate ? DateTime.MinValue : DateTime.MaxValue;
            foreach (DataRow r in members.Rows)
            {
                int    fid  = SafeInt(r["FileId"]);
                long   sz   = SafeLong(r["FileSize"]);
                DateTime fd = ParseDate(r["FileDate"]);
                if (byMaxSize)
                {
                    if (sz > bestSize || bestId == 0) { bestSize = sz; bestId = fid; }
                    continue;
                }
                if (byMaxDate)
                {
                    if (fd > bestDate || bestId == 0) { bestDate = fd; bestId = fid; }
                    continue;
                }
                // oldest
                if (fd < bestDate || bestId == 0) { bestDate = fd; bestId = fid; }
            }
            return bestId;
        }

        /// <summary>
        /// A non-empty DeletedAt removes the row from the scan and member queries above, and from
        /// EmptyTrash once it is older than the grace window.
        /// </summary>
        public static void SoftDeleteFile(int fileId, string reason)
        {
            if (fileId <= 0) return;
            try
            {
                Db.Update(
                    "UPDATE T_File SET " +
                    "  DeletedAt     = '" + Esc(DateTime.UtcNow.ToString("o")) + "', " +
                    "  DeletedReason = '" + Esc(reason ?? "") + "' " +
                    "WHERE FileId = " + fileId);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Clearing DeletedAt returns the file to the next Scan; any member rows it kept in
        /// resolved groups are left untouched.
        /// </summary>
        public static void RestoreFile(int fileId)
        {
            if (fileId <= 0) return;
            try
            {
                Db.Update(
                    "UPDATE T_File SET DeletedAt = NULL, DeletedReason = NULL " +
                    "WHERE FileId = " + fileId);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sweeps files whose DeletedAt is older than the grace window and
        /// hard-deletes them (T_File + T_File_Content rows). Returns count.
        /// Default grace = 30 days.
        /// </summary>
        public static int EmptyTrash(int graceDays = 30)
        {
            // DeletedAt is compared to the cutoff as text, which matches time order because both
            // come from UTC "o" strings. A graceDays of 30 trashes files deleted more than 30 days
            // ago; 0 takes every trashed row.
            var cutoff = DateTime.UtcNow.AddDays(-graceDays);
            string nowIso = cutoff.ToString("o");
            int deleted = 0;
            try
            {
                DataTable dt = Db.GetDataTable(
                    "SELECT FileId FROM T_File " +
                    "WHERE DeletedAt IS NOT NULL AND DeletedAt <> '' " +
                    "  AND DeletedAt < '" + Esc(nowIso) + "'");
                if (dt == null || dt.Rows.Count == 0) return 0;
                foreach (DataRow r in dt.Rows)
                {
                    int fid = SafeInt(r["FileId"]);
                    if (fid <= 0) continue;
                    HardDeleteFile(fid);
                    // Counted after the call returns, even if HardDeleteFile swallowed an error.
                    deleted++;
                }
            }
            catch (Exception) { }
            return deleted;
        }

        public static void HardDeleteFile(int fileId)
        {
            if (fileId <= 0) return;
            try
            {
                var wh = "FileId=" + fileId;
                // Drop content and group membership before the T_File row itself.
                BusinessClass.Instance.TableFileContent.Delete(wh);
                Db.Update("DELETE FROM T_DuplicateMember WHERE FileId = " + fileId);
                BusinessClass.Instance.TableFile.Delete(wh);
            }
            catch (Exception) { }
        }

        private static DateTime ParseDate(object v)
        {
            // Null and DBNull become an empty string, which fails to parse and yields
            // DateTime.MinValue.
            return DateTime.TryParse(v == null || v == DBNull.Value ? "" : v.ToString(),
                                     out var d) ? d : DateTime.MinValue;
        }

        /// <summary>
        /// Long and int values pass through directly; anything else is parsed from its text, and 0
        /// is returned when parsing fails.
        /// </summary>
        private static long SafeLong(object v)
        {
            if (v == null || v == DBNull.Value) return 0L;
            if (v is long l) return l;
            if (v is int i) return i;
            return long.TryParse(v.ToString(), out var n) ? n : 0L;
        }

        public static DataTable GetOpenGroups()
        {
            // Exposes both Wasted and Total Size:
            // Wasted  = SUM(size) - MAX(size)   (what reclamation could free)
            // Total   = SUM(size)               (every byte involved)
            return Db.GetDataTable(
                "SELECT g.GroupId, g.DetectionType, g.DetectedAt, g.Notes, " +
                "       COUNT(m.FileId)  AS variants, " +
                "       SUM(t.FileSize)  AS total_size, " +
                "       MAX(t.FileSize)  AS biggest " +
                "FROM T_DuplicateGroup g " +
                "LEFT JOIN T_DuplicateMember m ON m.GroupId  = g.GroupId " +
                "LEFT JOIN T_File           t ON t.FileId   = m.FileId " +
                "WHERE g.ResolvedAt IS NULL " +
                "GROUP BY g.GroupId " +
                "ORDER BY (SUM(t.FileSize) - MAX(t.FileSize)) DESC, g.GroupId DESC");
        }

        public static DataTable GetMembers(int groupId)
        {
            // The inner join drops members whose T_File row is gone; soft-deleted files still
            // appear. BulkResolveGroup relies on MemberId, FileId, FileSize and FileDate from this
            // select.
            return Db.GetDataTable(
                "SELECT m.MemberId, m.FileId, m.Decision, " +
                "       t.FileName, t.FilePath, t.FileSize, t.FileDate, " +
                "       coalesce(fol.FolderName, '') AS FolderName " +
                "FROM T_DuplicateMember m " +
                "JOIN T_File   t   ON t.FileId   = m.FileId " +
                "LEFT JOIN T_Folder fol ON fol.FolderId = t.FolderId " +
                "WHERE m.GroupId = " + groupId + " " +
                "ORDER BY t.FileDate DESC, t.FileId");
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' literal in the built SQL, so
        /// O'Brien becomes O''Brien. Null becomes an empty string.
        /// </summary>
        private static string Esc(string s) => (s ?? string.Empty).Replace("'", "''");
        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int i) return i;
            // A long outside the int range falls through to the text parse, which also fails, so
            // 3000000000 returns 0.
            if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            return int.TryParse(v.ToString(), out var n) ? n : 0;
        }
    }
}
