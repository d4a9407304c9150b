/*
 * Holds the answer to a cart calculation: per-position prices before and after marketing actions
 * with their points, cart totals, and the actions that were applied.
 */
#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.Models;

/// <summary>
/// Расчёт корзины: цены после акций и баллы
/// </summary>
public class CalcData : BaseSailPlayResponceContent
{
    [JsonProperty("cart")]
    public CalcCart? Cart { get; set; }

    [JsonProperty("marketing_actions_applied")]
    public List<MarketingAction>? MarketingActionsApplied { get; set; }
}

public class CalcCart
{
    [JsonProperty("positions")]
    public List<CalcPosition>? Positions { get; set; }

    /// <summary>
    /// The example program prints this total as the sum to pay.
    /// </summary>
    [JsonProperty("total_price")]
    public decimal TotalPrice { get; set; }

    [JsonProperty("total_points")]
    public int TotalPoints { get; set; }
}

public class CalcPosition
{
    [JsonProperty("sku")]
    public string? Sku { get; set; }

    /// <summary>
    /// Цена позиции до акций (за всё количество)
    /// </summary>
    [JsonProperty("price")]
    public decimal Price { get; set; }

    /// <summary>
    /// Price after actions; the difference from Price is the position's discount.
    /// </summary>
    [JsonProperty("new_price")]
    public decimal NewPrice { get; set; }

    [JsonProperty("points")]
    public int Points { get; set; }
}
