#nullable enable
using Clients.SailPlay.Enums;
using Newtonsoft.Json;

namespace Clients.SailPlay.Base;

/// <summary>
/// Общая часть каждого ответа SailPlay
/// </summary>
public class BaseSailPlayResponceContent
{
    [JsonProperty("status")]
    public ResponceStatus Status { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }
}
