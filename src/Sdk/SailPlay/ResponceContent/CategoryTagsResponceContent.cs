/*
 * Deserializes the tags of one category as UserTag items, the same model used for a user's tags.
 */
#nullable enable
using Clients.SailPlay.Base;
using Clients.SailPlay.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.ResponceContent;

/// <summary>
/// Теги одной категории
/// </summary>
public class CategoryTagsResponceContent : BaseSailPlayResponceContent
{
    [JsonProperty("tags")]
    public List<UserTag>? Tags { get; set; }
}
