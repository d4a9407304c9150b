#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;

namespace Clients.SailPlay.ResponceContent;

/// <summary>
/// Удалённая покупка, её баллы отменены
/// </summary>
public class DeletedPurchaseResponceContent : BaseSailPlayResponceContent
{
    [JsonProperty("purchase")]
    public Purchase? Purchase { get; set; }
}
