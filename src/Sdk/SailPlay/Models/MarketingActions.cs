#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.Models;

/// <summary>
/// Маркетинговые акции пользователя
/// </summary>
public class MarketingActions : BaseSailPlayResponceContent
{
    /// <summary>
    /// Stays null when the answer has no "actions" key, because Newtonsoft.Json leaves an absent
    /// property unset.
    /// </summary>
    [JsonProperty("actions")]
    public List<MarketingAction>? Actions { get; set; }
}

public class MarketingAction
{
    [JsonProperty("id")]
    public string? Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    /// <summary>
    /// Сколько раз пользователь ещё может получить акцию, если она ограничена
    /// </summary>
    [JsonProperty("left")]
    public int? Left { get; set; }
}
