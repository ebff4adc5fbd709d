/*
 * Tracks local files and their upload progress in a SQLite table with one row per path, using a
 * single connection opened in the constructor. Upsert registers a file, or resets its row to
 * pending when the file's size or write time has changed. A caller sets a target album, then takes
 * rows one at a time with TryClaimNextPending. That method picks the oldest eligible row and marks
 * it in progress inside one transaction. The outcome is then recorded through MarkSucceeded,
 * ScheduleRetry or MarkPermanentlyFailed. RescueOrphanedActive and ResetForRetry put rows back
 * into the pending pool.
 */
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.Sqlite;
using BelmeTra.Common.Models;

namespace BelmeTra.Common.Storage;

/// <summary>
/// SQLite catalog of local photos waiting to upload. State values used here: 0 pending, 2
/// uploading, 3 succeeded, 4 permanently failed. Claims read 0 and 1.
/// </summary>
public sealed class LocalPhotoCatalog : IDisposable
{
    /// <summary>
    /// Shared by every query and closed only by Dispose.
    /// </summary>
    private readonly SqliteConnection _conn;

    /// <summary>
    /// A null path means DefaultPath. The folder is created first so opening can create the
    /// database file, and the schema is ensured before any other method runs.
    /// </summary>
    public LocalPhotoCatalog(string? dbPath = null)
    {
        dbPath ??= DefaultPath;
        var dir = Path.GetDirectoryName(dbPath);
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
        _conn = new SqliteConnection($"Data Source={dbPath}");
        _conn.Open();
        EnsureSchema();
    }

    public static string DefaultPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                     "GarriRex", "belmeTraCatalog.sqlite");

    private void EnsureSchema()
    {
        using var cmd = _conn.CreateCommand();
        // Every statement uses IF NOT EXISTS, so this runs harmlessly on each open. The UNIQUE
        // constraint compares exact path text, so two spellings of one file become two rows.
        cmd.CommandText = """
            CREATE TABLE IF NOT EXISTS Photos (
                RowId           INTEGER PRIMARY KEY AUTOINCREMENT,
                FilePath        TEXT NOT NULL UNIQUE,
                FileSize        INTEGER NOT NULL,
                ModifiedUtc     TEXT NOT NULL,
                Sha256          TEXT NULL,
                TargetAlbumId   TEXT NULL,
                ServerPhotoId   TEXT NULL,
                State           INTEGER NOT NULL DEFAULT 0,
                LastError       TEXT NULL,
                UploadedAtUtc   TEXT NULL,
                AttemptCount    INTEGER NOT NULL DEFAULT 0,
                NextAttemptUtc  TEXT NULL
            );
            CREATE INDEX IF NOT EXISTS IX_Photos_State ON Photos(State);
            CREATE INDEX IF NOT EXISTS IX_Photos_Album ON Photos(TargetAlbumId);
        """;
        cmd.ExecuteNonQuery();
        // On a table that already has these columns the ALTER fails and the error is ignored, so
        // both fresh and older databases end with the same columns.
        TryAddColumn("Photos", "AttemptCount", "INTEGER NOT NULL DEFAULT 0");
        TryAddColumn("Photos", "NextAttemptUtc", "TEXT NULL");
    }

    /// <summary>
    /// Any failure is swallowed, not only a duplicate column, so a real schema error here goes
    /// unreported.
    /// </summary>
    private void TryAddColumn(string table, string col, string typeAndDefaults)
    {
        try
        {
            using var cmd = _conn.CreateCommand();
            cmd.CommandText = $"ALTER TABLE {table} ADD COLUMN {col} {typeAndDefaults};";
            cmd.ExecuteNonQuery();
        }
        catch { }
    }

    /// <summary>
    /// Throws FileNotFoundException when the file is absent. An unknown path gets a new pending
    /// row. A known path whose size and write time match is returned as stored, keeping its state,
    /// album and attempt count.
    /// </summary>
    public LocalPhoto Upsert(string filePath)
    {
        var fi = new FileInfo(filePath);
        if (!fi.Exists) throw new FileNotFoundException(filePath);

        var existing = TryGetByPath(filePath);
        if (existing == null)
        {
            using var cmd = _conn.CreateCommand();
            cmd.CommandText = """
                INSERT INTO Photos (FilePath, FileSize, ModifiedUtc, State)
                VALUES ($p, $s, $m, 0);
                SELECT last_insert_rowid();
                """;
            cmd.Parameters.AddWithValue("$p", filePath);
            cmd.Parameters.AddWithValue("$s", fi.Length);
            cmd.Parameters.AddWithValue("$m", fi.LastWriteTimeUtc.ToString("O"));
            // The INSERT yields no result set, so ExecuteScalar returns the row id from the
            // SELECT; SQLite integers come back as Int64, hence the cast.
            var rowId = (long)cmd.ExecuteScalar()!;
            return new LocalPhoto
            {
                RowId = rowId,
                FilePath = filePath,
                FileSize = fi.Length,
                ModifiedUtc = fi.LastWriteTimeUtc,
                State = UploadState.Pending
            };
        }

        // ModifiedUtc is stored with the "O" format, which keeps all seven fractional digits, and
        // is parsed back with RoundtripKind. An unchanged file therefore compares tick-for-tick
        // equal.
        if (existing.FileSize != fi.Length || existing.ModifiedUtc != fi.LastWriteTimeUtc)
        {
            using var cmd = _conn.CreateCommand();
            // TargetAlbumId, AttemptCount and NextAttemptUtc are left untouched. A row that
            // already used all its attempts therefore stays skipped by TryClaimNextPending until
            // ResetForRetry.
            cmd.CommandText = """
                UPDATE Photos
                SET FileSize = $s, ModifiedUtc = $m, State = 0, Sha256 = NULL,
                    LastError = NULL, ServerPhotoId = NULL, UploadedAtUtc = NULL
                WHERE RowId = $r;
                """;
            cmd.Parameters.AddWithValue("$s", fi.Length);
            cmd.Parameters.AddWithValue("$m", fi.LastWriteTimeUtc.ToString("O"));
            cmd.Parameters.AddWithValue("$r", existing.RowId);
            cmd.ExecuteNonQuery();
            // Mirrors the update on the returned object instead of re-reading the row.
            existing.FileSize = fi.Length;
            existing.ModifiedUtc = fi.LastWriteTimeUtc;
            existing.State = UploadState.Pending;
            existing.Sha256 = null;
            existing.LastError = null;
            existing.ServerPhotoId = null;
            existing.UploadedAtUtc = null;
        }
        return existing;
    }

    public LocalPhoto? TryGetByPath(string filePath)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = """
            SELECT RowId, FilePath, FileSize, ModifiedUtc, Sha256, TargetAlbumId,
                   ServerPhotoId, State, LastError, UploadedAtUtc,
                   AttemptCount, NextAttemptUtc
            FROM Photos WHERE FilePath = $p;
            """;
        cmd.Parameters.AddWithValue("$p", filePath);
        using var r = cmd.ExecuteReader();
        // Returns null when no row has exactly this path text.
        return r.Read() ? Hydrate(r) : null;
    }

    public IReadOnlyList<LocalPhoto> GetAll()
    {
        var list = new List<LocalPhoto>();
        using var cmd = _conn.CreateCommand();
        // Sorted by path so repeated listings come back in a stable order.
        cmd.CommandText = """
            SELECT RowId, FilePath, FileSize, ModifiedUtc, Sha256, TargetAlbumId,
                   ServerPhotoId, State, LastError, UploadedAtUtc,
                   AttemptCount, NextAttemptUtc
            FROM Photos ORDER BY FilePath;
            """;
        using var r = cmd.ExecuteReader();
        while (r.Read()) list.Add(Hydrate(r));
        return list;
    }

    public IReadOnlyList<LocalPhoto> GetByState(UploadState state)
    {
        var list = new List<LocalPhoto>();
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = """
            SELECT RowId, FilePath, FileSize, ModifiedUtc, Sha256, TargetAlbumId,
                   ServerPhotoId, State, LastError, UploadedAtUtc,
                   AttemptCount, NextAttemptUtc
            FROM Photos WHERE State = $s ORDER BY FilePath;
            """;
        // The enum is stored as its integer value, matching the numbers written by the SQL in this
        // class.
        cmd.Parameters.AddWithValue("$s", (int)state);
        using var r = cmd.ExecuteReader();
        while (r.Read()) list.Add(Hydrate(r));
        return list;
    }

    /// <summary>
    /// LastError is overwritten on every call, so omitting it clears any earlier error. Attempt
    /// count and retry time are not touched.
    /// </summary>
    public void SetState(long rowId, UploadState state, string? lastError = null)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "UPDATE Photos SET State = $s, LastError = $e WHERE RowId = $r;";
        cmd.Parameters.AddWithValue("$s", (int)state);
        cmd.Parameters.AddWithValue("$e", (object?)lastError ?? DBNull.Value);
        cmd.Parameters.AddWithValue("$r", rowId);
        cmd.ExecuteNonQuery();
    }

    public void MarkSucceeded(long rowId, string? serverPhotoId)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = """
            UPDATE Photos
            SET State = 3, ServerPhotoId = $sp, LastError = NULL, UploadedAtUtc = $u
            WHERE RowId = $r;
            """;
        cmd.Parameters.AddWithValue("$sp", (object?)serverPhotoId ?? DBNull.Value);
        // Stored in "O" form so Hydrate parses it back as a UTC time.
        cmd.Parameters.AddWithValue("$u", DateTime.UtcNow.ToString("O"));
        cmd.Parameters.AddWithValue("$r", rowId);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Rows with a null album are never claimed, so setting null takes a row out of the upload
    /// queue without changing its state.
    /// </summary>
    public void SetTargetAlbum(long rowId, string? albumId)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "UPDATE Photos SET TargetAlbumId = $a WHERE RowId = $r;";
        cmd.Parameters.AddWithValue("$a", (object?)albumId ?? DBNull.Value);
        cmd.Parameters.AddWithValue("$r", rowId);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// A later Upsert of the same path inserts a fresh pending row with zero attempts.
    /// </summary>
    public void Delete(long rowId)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "DELETE FROM Photos WHERE RowId = $r;";
        cmd.Parameters.AddWithValue("$r", rowId);
        cmd.ExecuteNonQuery();
    }

    public int CountByState(UploadState state)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "SELECT COUNT(*) FROM Photos WHERE State = $s;";
        cmd.Parameters.AddWithValue("$s", (int)state);
        // COUNT returns Int64, so Convert narrows it to int.
        return Convert.ToInt32(cmd.ExecuteScalar());
    }

    /// <summary>
    /// Reads columns by position, so every SELECT in this class must keep this exact column order.
    /// Reordering any of them misassigns fields or throws on the casts.
    /// </summary>
    private static LocalPhoto Hydrate(SqliteDataReader r) => new()
    {
        RowId = r.GetInt64(0),
        FilePath = r.GetString(1),
        FileSize = r.GetInt64(2),
        ModifiedUtc = DateTime.Parse(r.GetString(3), null, DateTimeStyles.RoundtripKind),
        Sha256 = r.IsDBNull(4) ? null : r.GetString(4),
        TargetAlbumId = r.IsDBNull(5) ? null : r.GetString(5),
        ServerPhotoId = r.IsDBNull(6) ? null : r.GetString(6),
        State = (UploadState)r.GetInt32(7),
        LastError = r.IsDBNull(8) ? null : r.GetString(8),
        UploadedAtUtc = r.IsDBNull(9) ? null : DateTime.Parse(r.GetString(9), null, DateTimeStyles.RoundtripKind),
        AttemptCount = r.IsDBNull(10) ? 0 : r.GetInt32(10),
        NextAttemptUtc = r.IsDBNull(11) ? null : DateTime.Parse(r.GetString(11), null, DateTimeStyles.RoundtripKind)
    };

    /// <summary>
    /// Returns null when nothing qualifies, including rows still waiting for their retry time. With
    /// the default of 5, a row at 4 attempts is claimed and rises to 5. If it is then rescheduled,
    /// 5 &lt; 5 fails, so it stays pending but unclaimed until ResetForRetry.
    /// </summary>
    public LocalPhoto? TryClaimNextPending(int maxAttempts = 5)
    {
        // The select and update commit together, so an exception between them rolls back and
        // leaves the row unclaimed.
        using var tx = _conn.BeginTransaction();
        try
        {
            LocalPhoto? row = null;
            using (var sel = _conn.CreateCommand())
            {
                sel.Transaction = tx;
                sel.CommandText = """
                        SELECT RowId, FilePath, FileSize, ModifiedUtc, Sha256, TargetAlbumId, ServerPhotoId, State, LastError, UploadedAtUtc, AttemptCount, NextAttemptUtc
                        FROM Photos
                        WHERE State IN (0, 1)
                          AND TargetAlbumId IS NOT NULL
                          AND AttemptCount < $max
                          AND (NextAttemptUtc IS NULL OR NextAttemptUtc <= $now)
                        ORDER BY RowId
                        LIMIT 1;
                    """;
                sel.Parameters.AddWithValue("$max", maxAttempts);
                sel.Parameters.AddWithValue("$now", DateTime.UtcNow.ToString("O"));
                using var r = sel.ExecuteReader();
                if (r.Read())
                    row = Hydrate(r);
            }

            if (row == null)
            {
                // Commits the empty read-only transaction so it is not left open on the shared
                // connection.
                tx.Commit();
                return null;
            }

            using (var up = _conn.CreateCommand())
            {
                up.Transaction = tx;
                // The attempt is counted at claim time, so a row that is never reported back has
                // still used one attempt.
                up.CommandText = """
                        UPDATE Photos
                        SET State = 2,
                            AttemptCount = AttemptCount + 1,
                            LastError = NULL,
                            NextAttemptUtc = NULL
                        WHERE RowId = $r;
                    """;
                up.Parameters.AddWithValue("$r", row.RowId);
                up.ExecuteNonQuery();
            }
            tx.Commit();

            // The row was hydrated before the update, so its in-memory state and count are
            // advanced to match.
            row.State = UploadState.Uploading;
            row.AttemptCount += 1;
            return row;
        }
        catch
        {
            // A failing rollback is ignored so the original exception is rethrown with its stack.
            try { tx.Rollback(); } catch { }
            throw;
        }
    }

    /// <summary>
    /// Returns how many rows moved from state 2 back to 0. Their attempt counts are not reduced.
    /// </summary>
    public int RescueOrphanedActive()
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = """
                UPDATE Photos SET State = 0, LastError = NULL
                WHERE State = 2;
            """;
        return cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// For example, a 30-second delay recorded at 12:00:00Z stores 12:00:30Z, and the claim query
    /// skips the row until then. AttemptCount is left as the claim set it.
    /// </summary>
    public void ScheduleRetry(long rowId, TimeSpan delay, string? lastError)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = """
                UPDATE Photos
                SET State = 0,
                    LastError = $e,
                    NextAttemptUtc = $next
                WHERE RowId = $r;
            """;
        cmd.Parameters.AddWithValue("$e", (object?)lastError ?? DBNull.Value);
        cmd.Parameters.AddWithValue("$next", DateTime.UtcNow.Add(delay).ToString("O"));
        cmd.Parameters.AddWithValue("$r", rowId);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Claims only read states 0 and 1, so this row stays out of the queue unless ResetForRetry is
    /// called.
    /// </summary>
    public void MarkPermanentlyFailed(long rowId, string? lastError)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = """
                UPDATE Photos SET State = 4, LastError = $e, NextAttemptUtc = NULL
                WHERE RowId = $r;
            """;
        cmd.Parameters.AddWithValue("$e", (object?)lastError ?? DBNull.Value);
        cmd.Parameters.AddWithValue("$r", rowId);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Applies whatever the row's current state is, and gives it the full attempt budget again with
    /// no waiting time.
    /// </summary>
    public void ResetForRetry(long rowId)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = """
                UPDATE Photos
                SET State = 0, AttemptCount = 0, LastError = NULL, NextAttemptUtc = NULL
                WHERE RowId = $r;
            """;
        cmd.Parameters.AddWithValue("$r", rowId);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Every catalog method uses this connection, so none may be called after disposal.
    /// </summary>
    public void Dispose() => _conn?.Dispose();
}
