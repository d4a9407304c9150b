/*
 * Deserializes a list of promocodes, each with just a number and a name, next to the common status
 * and message.
 */
#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.ResponceContent;

/// <summary>
/// Промокоды
/// </summary>
public class PromocodesResponceContent : BaseSailPlayResponceContent
{
    /// <summary>
    /// Each of the three IPromocodeClient lookups returns this list.
    /// </summary>
    [JsonProperty("promocodes")]
    public List<Promocode>? Promocodes { get; set; }
}

public class Promocode
{
    [JsonProperty("number")]
    public string? Number { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }
}
