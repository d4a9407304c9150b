/*
 * Deserializes tag-tree categories, reusing the UserTag model for each category, next to the
 * common status and message.
 */
#nullable enable
using Clients.SailPlay.Base;
using Clients.SailPlay.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.ResponceContent;

/// <summary>
/// Категории дерева тегов
/// </summary>
public class CategoriesResponceContent : BaseSailPlayResponceContent
{
    [JsonProperty("categories")]
    public List<UserTag>? Categories { get; set; }
}
