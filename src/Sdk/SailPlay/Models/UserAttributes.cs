/*
 * Deserializes a user's attributes as code and value pairs next to the common status and message.
 */
#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.Models;

/// <summary>
/// Значения атрибутов пользователя
/// </summary>
public class UserAttributes : BaseSailPlayResponceContent
{
    [JsonProperty("attributes")]
    public List<UserAttribute>? Attributes { get; set; }
}

public class UserAttribute
{
    /// <summary>
    /// Code and value are both strings, so any conversion is up to the caller.
    /// </summary>
    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("value")]
    public string? Value { get; set; }
}
