using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Services.App;

namespace Odyssey.WPF.Common.Services.Database;

/// <summary>
/// 학생 데이터 DB — 로컬 폴더의 data.db (SQLite).
/// </summary>
public class DataDatabaseService
{
    private readonly string _folder;
    private readonly string _connectionString;

    public DataDatabaseService(AppPaths paths)
    {
        _folder = paths.LocalFolder;
        // Each call opens its own connection from this string; no connection is held between
        // calls.
        _connectionString = new SqliteConnectionStringBuilder { DataSource = Path.Combine(_folder, "data.db") }.ToString();
    }

    public async Task InitializeAsync()
    {
        // SQLite creates the file but not its folder, so the folder must exist before the first
        // open.
        Directory.CreateDirectory(_folder);
        // IF NOT EXISTS makes a repeat call harmless. The other methods need the table, so this
        // must run first.
        await ExecuteAsync("CREATE TABLE IF NOT EXISTS students (code TEXT PRIMARY KEY, name TEXT NOT NULL)");
    }

    public async Task<StudentInfo?> GetStudentByCodeAsync(string code)
    {
        await using var connection = new SqliteConnection(_connectionString);
        await connection.OpenAsync();
        await using var command = connection.CreateCommand();
        // Parameterized and compared as stored, so case and spaces in code count; nothing is
        // trimmed here.
        command.CommandText = "SELECT code, name FROM students WHERE code = $code";
        command.Parameters.AddWithValue("$code", code);
        await using var reader = await command.ExecuteReaderAsync();
        // code is the primary key, so at most one row matches; no row gives null.
        return await reader.ReadAsync() ? new StudentInfo(reader.GetString(0), reader.GetString(1)) : null;
    }

    /// <summary>
    /// A duplicate code overwrites the stored name instead of failing.
    /// </summary>
    public Task InsertTestStudentAsync(string code, string name) =>
        ExecuteAsync("INSERT OR REPLACE INTO students (code, name) VALUES ($code, $name)", ("$code", code), ("$name", name));

    private async Task ExecuteAsync(string sql, params (string Name, string Value)[] parameters)
    {
        await using var connection = new SqliteConnection(_connectionString);
        await connection.OpenAsync();
        await using var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        await command.ExecuteNonQueryAsync();
    }
}
