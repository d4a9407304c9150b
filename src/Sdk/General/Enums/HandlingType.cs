namespace Clients.General.Enums;

/// <summary>
/// How a failed request is reported
/// </summary>
public enum HandlingType
{
    /// <summary>
    /// Logged as an error
    /// </summary>
    Default,

    /// <summary>
    /// Logged as a warning only
    /// </summary>
    OnlyWarning
}
