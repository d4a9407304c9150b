/*
 * Deserializes a user's tag list next to the common status and message.
 */
#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.Models;

/// <summary>
/// Теги пользователя
/// </summary>
public class UserTags : BaseSailPlayResponceContent
{
    [JsonProperty("tags")]
    public List<UserTag>? Tags { get; set; }
}
