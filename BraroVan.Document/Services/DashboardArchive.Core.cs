/*
 * Snapshots the home dashboard into a local SQLite table, keyed by local calendar day, and reads
 * the snapshots back. CaptureToday passes one connection from DashboardArchiveDb through the four
 * capture steps and then prunes old days. Weather, document and event rows are replaced per day
 * and section, while news rows accumulate through the day with a duplicate check. Readers open
 * their own connection and go through Query, which fixes the display order. Errors are swallowed,
 * giving partial data or an empty list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace BraroVan.Document.Services
{
    public static class DashboardArchive
    {
        /// <summary>
        /// Query and NewsExists repeat these values as SQL literals, so the two must change
        /// together.
        /// </summary>
        public const string SectionNews = "news", SectionWeather = "weather", SectionDoc = "doc", SectionEvent = "event";

        public static void CaptureToday()
        {
            try
            {
                // The yyyy-MM-dd text sorts in calendar order, which the ORDER BY in Days and
                // Query and the cutoff test in PurgeOld rely on.
                var today = DateTime.Now.ToString("yyyy-MM-dd");
                using var conn = DashboardArchiveDb.Open();
                CaptureWeather(conn, today);
                CaptureDocs(conn, today);
                CaptureEvents(conn, today);
                CaptureNews(conn, today);
                PurgeOld(conn, DashboardSettings.Load().ArchiveRetentionDays);
            }
            catch { }
        }

        static void CaptureWeather(SqliteConnection conn, string today)
        {
            var txt = HomeDashboard.WeatherSummaryText();
            // An empty summary returns before the delete, so a failed weather lookup keeps
            // whatever was captured earlier the same day.
            if (string.IsNullOrWhiteSpace(txt)) return;
            ReplaceSection(conn, today, SectionWeather);
            Insert(conn, today, SectionWeather, HomeDashboard.WeatherLocationText() ?? "", txt, "", "");
        }

        static void CaptureDocs(SqliteConnection conn, string today)
        {
            var docs = HomeDashboard.RecentDocuments(12);
            // The delete runs even when the list is empty, so the day mirrors the latest capture.
            ReplaceSection(conn, today, SectionDoc);
            foreach (var d in docs)
                Insert(conn, today, SectionDoc, d.Name, d.Desc, "file:" + d.FileId.ToString(), d.Folder);
        }

        static void CaptureEvents(SqliteConnection conn, string today)
        {
            var evs = HomeDashboard.UpcomingEvents(12);
            ReplaceSection(conn, today, SectionEvent);
            // The event date goes into Summary, and a FolderId of 0 or less leaves Link empty.
            foreach (var e in evs)
                Insert(conn, today, SectionEvent, e.Title, e.Date.ToString("yyyy-MM-dd"),
                    e.FolderId > 0 ? "folder:" + e.FolderId.ToString() : "", e.Type);
        }

        static void CaptureNews(SqliteConnection conn, string today)
        {
            var nd = NewsService.Cached;
            // News rows are never cleared, so repeated captures in one day add only headlines not
            // yet stored.
            if (nd?.Groups == null) return;
            foreach (var g in nd.Groups)
            {
                if (g.Items == null) continue;
                foreach (var n in g.Items)
                {
                    if (string.IsNullOrWhiteSpace(n.Headline)) continue;
                    // An item is matched by Link when it has one, otherwise by headline.
                    if (NewsExists(conn, today, n.Link, n.Headline)) continue;
                    Insert(conn, today, SectionNews, n.Headline, n.Summary, n.Link ?? "", n.Source ?? g.Title ?? "");
                }
            }
        }

        public static List<string> Days()
        {
            var list = new List<string>();
            try
            {
                using var conn = DashboardArchiveDb.Open();
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT DISTINCT ArchiveDate FROM T_DashboardArchive ORDER BY ArchiveDate DESC";
                using var rd = cmd.ExecuteReader();
                // Null or empty dates are dropped, so the list holds only non-empty day keys,
                // newest first.
                while (rd.Read()) { var d = rd.IsDBNull(0) ? "" : rd.GetString(0); if (!string.IsNullOrEmpty(d)) list.Add(d); }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Holds one archived row as read by Query; null columns arrive as empty strings.
        /// </summary>
        public sealed class ArchiveItem { public string Date, Section, Title, Summary, Link, Source; }

        public static List<ArchiveItem> ItemsForDay(string date) =>
            Query("WHERE ArchiveDate = @date", ("@date", date ?? ""));

        public static List<ArchiveItem> Search(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return new List<ArchiveItem>();
            // Wrapping the text in % gives a contains match; any % or _ in the text keeps its LIKE
            // meaning.
            var like = "%" + text.Trim() + "%";
            return Query("WHERE (Title LIKE @q OR Summary LIKE @q OR Source LIKE @q)", ("@q", like));
        }

        static List<ArchiveItem> Query(string where, params (string, string)[] args)
        {
            var list = new List<ArchiveItem>();
            try
            {
                using var conn = DashboardArchiveDb.Open();
                using var cmd = conn.CreateCommand();
                // The where text is spliced into the SQL, so values go in only through args. Rows
                // are ordered by newest day, then weather, news, doc and any other section such as
                // event, then ArchiveId.
                cmd.CommandText = "SELECT ArchiveDate, Section, Title, Summary, Link, Source FROM T_DashboardArchive "
                    + where + " ORDER BY ArchiveDate DESC, "
                    + "  CASE Section WHEN 'weather' THEN 0 WHEN 'news' THEN 1 "
                    + "               WHEN 'doc' THEN 2 ELSE 3 END, ArchiveId";
                foreach (var (k, v) in args) cmd.Parameters.AddWithValue(k, v);
                using var rd = cmd.ExecuteReader();
                while (rd.Read())
                    list.Add(new ArchiveItem
                    {
                        Date = Str(rd, 0), Section = Str(rd, 1), Title = Str(rd, 2),
                        Summary = Str(rd, 3), Link = Str(rd, 4), Source = Str(rd, 5)
                    });
            }
            catch { }
            return list;
        }

        static void PurgeOld(SqliteConnection conn, int retentionDays)
        {
            // Zero or negative retention disables pruning. Example: with 30 days the cutoff is
            // today minus 30, and only rows dated before that day are deleted, so the cutoff day
            // itself stays.
            if (retentionDays <= 0) return;
            try
            {
                var cutoff = DateTime.Today.AddDays(-retentionDays).ToString("yyyy-MM-dd");
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM T_DashboardArchive WHERE ArchiveDate < @cut";
                cmd.Parameters.AddWithValue("@cut", cutoff);
                cmd.ExecuteNonQuery();
            }
            catch { }
        }

        /// <summary>
        /// Clears one section of one day before it is written again, which gives that section
        /// replace semantics.
        /// </summary>
        static void ReplaceSection(SqliteConnection conn, string date, string section)
        {
            try
            {
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM T_DashboardArchive WHERE ArchiveDate = @d AND Section = @s";
                cmd.Parameters.AddWithValue("@d", date ?? "");
                cmd.Parameters.AddWithValue("@s", section ?? "");
                cmd.ExecuteNonQuery();
            }
            catch { }
        }

        static bool NewsExists(SqliteConnection conn, string date, string link, string title)
        {
            try
            {
                using var cmd = conn.CreateCommand();
                if (!string.IsNullOrWhiteSpace(link))
                { cmd.CommandText = "SELECT 1 FROM T_DashboardArchive WHERE ArchiveDate=@d AND Section='news' AND Link=@l LIMIT 1"; cmd.Parameters.AddWithValue("@l", link); }
                else
                { cmd.CommandText = "SELECT 1 FROM T_DashboardArchive WHERE ArchiveDate=@d AND Section='news' AND Title=@t LIMIT 1"; cmd.Parameters.AddWithValue("@t", title ?? ""); }
                cmd.Parameters.AddWithValue("@d", date ?? "");
                // ExecuteScalar yields null when no row matched; any error reports false, so the
                // item gets inserted.
                return cmd.ExecuteScalar() != null;
            }
            catch { return false; }
        }

        static void Insert(SqliteConnection conn, string date, string section, string title, string summary, string link, string source)
        {
            try
            {
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO T_DashboardArchive (ArchiveDate, Section, Title, Summary, Link, Source, Captured) VALUES (@d,@s,@t,@m,@l,@o,@c)";
                cmd.Parameters.AddWithValue("@d", date ?? "");
                cmd.Parameters.AddWithValue("@s", section ?? "");
                cmd.Parameters.AddWithValue("@t", title ?? "");
                cmd.Parameters.AddWithValue("@m", summary ?? "");
                cmd.Parameters.AddWithValue("@l", link ?? "");
                cmd.Parameters.AddWithValue("@o", source ?? "");
                // Captured is a UTC round-trip timestamp while ArchiveDate is the local day, so
                // the two can differ near midnight.
                cmd.Parameters.AddWithValue("@c", DateTime.UtcNow.ToString("o"));
                cmd.ExecuteNonQuery();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Maps NULL columns to empty strings so ArchiveItem fields are never null.
        /// </summary>
        static string Str(SqliteDataReader rd, int i) => rd.IsDBNull(i) ? "" : rd.GetString(i);
    }
}
