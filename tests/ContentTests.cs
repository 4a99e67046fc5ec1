using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Services.Security;
using Odyssey.WPF.Common.Services.System;
using Odyssey.WPF.Home.ViewModels.Startup;
using static Odyssey.WPF.Home.Tests.TestServices;

namespace Odyssey.WPF.Home.Tests;

public class ContentTests
{
    [Fact]
    public async Task Content_is_downloaded_opened_and_replaced_when_damaged()
    {
        // One folder serves both providers, so the second part starts where the first left off:
        // with no content.db.
        var folder = Directory.CreateTempSubdirectory().FullName;
        await using (var nothingServed = await StartServerAsync())
        {
            var services = await BuildAsync(UrlOf(nothingServed), folder);
            await services.GetRequiredService<UpdateService>().CheckContentUpdateAsync();
            // The version request gets a 404, so nothing is downloaded and there is no file to
            // open.
            Assert.False(await services.GetRequiredService<ContentDbRecoveryService>().EnsureContentDbOpensAsync("home"));
        }

        var served = Path.Combine(Directory.CreateTempSubdirectory().FullName, "served.db");
        await using (var connection = new SqliteConnection($"Data Source={served};Pooling=False"))
        {
            await connection.OpenAsync();
            await using var command = connection.CreateCommand();
            command.CommandText = "CREATE TABLE words (id INTEGER PRIMARY KEY, text TEXT)";
            await command.ExecuteNonQueryAsync();
        }
        await using var server = await StartServerAsync("--content", served);
        var provider = await BuildAsync(UrlOf(server), folder);
        var update = provider.GetRequiredService<UpdateService>();
        var recovery = provider.GetRequiredService<ContentDbRecoveryService>();
        var local = Path.Combine(folder, "content.db");

        await update.CheckContentUpdateAsync();
        // A byte-equal copy shows the download was moved into place whole.
        Assert.Equal(File.ReadAllBytes(served), File.ReadAllBytes(local));
        Assert.True(await recovery.EnsureContentDbOpensAsync("home"));

        // Text in place of a database fails to open, and its hash no longer matches, so the next
        // check downloads again.
        File.WriteAllText(local, "damaged");
        Assert.False(await recovery.EnsureContentDbOpensAsync("home"));
        await update.CheckContentUpdateAsync();
        Assert.True(await recovery.EnsureContentDbOpensAsync("home"));
    }

    [Fact]
    public async Task Notice_retry_ends_the_wait_once()
    {
        var notice = (await BuildAsync(await StoppedServerUrlAsync())).GetRequiredService<ContentDbNoticeViewModel>();

        var wait = notice.WaitForRetryAsync();
        // Two clicks on one wait must not throw.
        notice.RequestRetry();
        notice.RequestRetry();
        Assert.True(wait.IsCompleted);
        // CanRetry stays false until a new wait begins.
        Assert.False(notice.CanRetry);

        // The second click completed nothing: the next wait stays open until its own click.
        var next = notice.WaitForRetryAsync();
        Assert.True(notice.CanRetry);
        Assert.False(next.IsCompleted);
    }
}
