#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.Models;

/// <summary>
/// Остаток пользователя по ограниченным маркетинговым акциям
/// </summary>
public class ActionsBalance : BaseSailPlayResponceContent
{
    [JsonProperty("actions")]
    public List<MarketingAction>? Actions { get; set; }
}
