using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Services.App;
using Odyssey.WPF.Common.Services.System;

namespace Odyssey.WPF.Common.Services.Security;

/// <summary>
/// content DB 가 있고 SQLite 로 열리는지 확인한다.
/// </summary>
public class ContentDbRecoveryService
{
    private readonly string _contentPath;
    private readonly LogService _log;

    public ContentDbRecoveryService(AppPaths paths, LogService log)
    {
        _contentPath = Path.Combine(paths.LocalFolder, "content.db");
        _log = log;
    }

    /// <summary>
    /// Reads the schema read-only and unpooled, so the file is closed again and stays replaceable.
    /// </summary>
    public async Task<bool> EnsureContentDbOpensAsync(string appType)
    {
        // A missing file is logged as info, not as an error.
        if (!File.Exists(_contentPath))
        {
            _log.Info($"content DB 없음 — {appType}: {_contentPath}");
            return false;
        }

        try
        {
            // Read-only mode never creates a file. The default mode would create an empty database
            // and report success.
            var connectionString = new SqliteConnectionStringBuilder
            {
                DataSource = _contentPath,
                Mode = SqliteOpenMode.ReadOnly,
                Pooling = false,
            }.ToString();
            await using var connection = new SqliteConnection(connectionString);
            await connection.OpenAsync();
            await using var command = connection.CreateCommand();
            // Opening alone reads nothing; this query makes SQLite read the header, so a damaged
            // file fails here.
            command.CommandText = "SELECT count(*) FROM sqlite_master";
            await command.ExecuteScalarAsync();
            return true;
        }
        catch (SqliteException ex)
        {
            // Only SqliteException becomes false; other exceptions propagate to the caller.
            _log.Error($"content DB 열기 실패 — {appType}", ex);
            return false;
        }
    }
}
