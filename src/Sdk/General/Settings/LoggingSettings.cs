using Clients.General.Enums;

namespace Clients.General.Settings;

/// <summary>
/// Logging of a request's failure
/// </summary>
public class LoggingSettings
{
    public HandlingType SentryHandling { get; set; }
}
