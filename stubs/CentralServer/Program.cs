// Stand-in for the central server, which cannot be had here. It refuses every activation code
// (invalid_code), serves the content database given with --content and the app versions given
// with --latest and --minimum. Listens on http://127.0.0.1:5080 unless --urls says otherwise.
using System.Security.Cryptography;

CentralServerStub.Build(args).Run();

public static class CentralServerStub
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] is null)
            builder.WebHost.UseUrls("http://127.0.0.1:5080");

        var app = builder.Build();
        var content = app.Configuration["content"];
        var latest = app.Configuration["latest"] ?? "1.0.0";
        var minimum = app.Configuration["minimum"] ?? "1.0.0";

        // A licence server's stand-in: no code is ever activated.
        app.MapPost("/api/activation", () => new { status = "invalid_code" });
        app.MapGet("/api/content/version", () => content is null
            ? Results.NotFound()
            : Results.Ok(new { version = Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(content))) }));
        app.MapGet("/api/content", () => content is null
            ? Results.NotFound()
            : Results.Bytes(File.ReadAllBytes(content), "application/octet-stream"));
        app.MapGet("/api/app/{appType}/version", (string appType) => new { latestVersion = latest, minimumVersion = minimum });
        return app;
    }
}
