namespace Odyssey.WPF.Common.Services.System;

/// <summary>
/// Nothing installs an update here, so a newer version is reported as failed.
/// </summary>
public enum AppUpdateStatus
{
    UpToDate,
    OptionalFailed,
    RequiredFailed,
    CheckFailed,
}
