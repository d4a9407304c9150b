#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;

namespace Clients.SailPlay.ResponceContent;

/// <summary>
/// Созданная покупка
/// </summary>
public class PurchaseResponceContent : BaseSailPlayResponceContent
{
    [JsonProperty("purchase")]
    public Purchase? Purchase { get; set; }
}

public class Purchase
{
    [JsonProperty("id")]
    public string? Id { get; set; }

    [JsonProperty("order_num")]
    public string? OrderNum { get; set; }

    /// <summary>
    /// Сумма к оплате после акций и списания баллов
    /// </summary>
    [JsonProperty("price")]
    public decimal Price { get; set; }

    /// <summary>
    /// Начислено баллов за вычетом списанных
    /// </summary>
    [JsonProperty("points_delta")]
    public int PointsDelta { get; set; }
}
