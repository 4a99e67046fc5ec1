namespace Odyssey.WPF.Common.Services.App;

/// <summary>
/// The app type and the local folder that holds its data, logs and content.
/// </summary>
public record AppPaths(string AppType, string LocalFolder);
