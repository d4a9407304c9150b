#nullable enable
namespace Clients.SailPlay.Models;

/// <summary>
/// Настройки подключения к SailPlay
/// </summary>
public class SailPlayConfig
{
    /// <summary>
    /// Адрес сервера SailPlay
    /// </summary>
    public string? Server { get; set; }

    public string? StoreDepartmentId { get; set; }

    public string? StoreDepartmentKey { get; set; }

    public string? PinCode { get; set; }
}
