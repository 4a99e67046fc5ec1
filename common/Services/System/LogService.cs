using System.Reflection;
using Odyssey.WPF.Common.Services.App;

namespace Odyssey.WPF.Common.Services.System;

/// <summary>
/// 로컬 폴더 logs/ 에 날짜별 파일로 한 줄씩 남긴다. 여러 스레드에서 불러도 된다.
/// </summary>
public class LogService
{
    private readonly string _folder;
    private readonly Lock _lock = new();

    public LogService(AppPaths paths)
    {
        _folder = Path.Combine(paths.LocalFolder, "logs");
    }

    public void LogAppStart() =>
        Info($"앱 시작 — 버전={Assembly.GetEntryAssembly()?.GetName().Version}, OS={Environment.OSVersion}");

    public void Info(string message) => Write("INFO", message);

    /// <summary>
    /// The exception text follows on its own lines, so one entry can span several lines.
    /// </summary>
    public void Error(string message, Exception? exception) =>
        Write("ERROR", exception is null ? message : $"{message}\n{exception}");

    private void Write(string level, string message)
    {
        // Date and time come from one reading, so a line near midnight goes to the file its
        // timestamp names.
        var now = DateTime.Now;
        lock (_lock)
        {
            // Created on every write, so a deleted logs folder returns with the next line.
            Directory.CreateDirectory(_folder);
            File.AppendAllText(Path.Combine(_folder, $"{now:yyyy-MM-dd}.log"), $"{now:HH:mm:ss.fff} [{level}] {message}\n");
        }
    }
}
