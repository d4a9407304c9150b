/*
 * Maps one user tag JSON object onto properties by its snake_case field names.
 */
#nullable enable
using Newtonsoft.Json;
using System;

namespace Clients.SailPlay.Models;

/// <summary>
/// Теги пользователя
/// </summary>
public class UserTag
{
    [JsonProperty("id")]
    public string? Id { get; set; }

    /// <summary>
    /// IsCategory and UpdateDate are nullable, so a missing or null field gives null.
    /// </summary>
    [JsonProperty("is_category")]
    public bool? IsCategory { get; set; }

    [JsonProperty("update_date")]
    public DateTimeOffset? UpdateDate { get; set; }

    [JsonProperty("kind")]
    public string? Kind { get; set; }

    /// <summary>
    /// CreateDate, IsChainsEvent, IsCampaignsEvent and IsFuture are not nullable: a missing field
    /// leaves the default value, and a JSON null makes Newtonsoft.Json throw while deserializing.
    /// </summary>
    [JsonProperty("create_date")]
    public DateTimeOffset CreateDate { get; set; }

    [JsonProperty("key")]
    public string? Key { get; set; }

    [JsonProperty("is_chains_event")]
    public bool IsChainsEvent { get; set; }

    [JsonProperty("sender_name")]
    public string? SenderName { get; set; }

    [JsonProperty("is_campaigns_event")]
    public bool IsCampaignsEvent { get; set; }

    [JsonProperty("parent_id")]
    public string? ParentId { get; set; }

    [JsonProperty("sender_templates_vars_help")]
    public string? SenderTemplatesVarsHelp { get; set; }

    [JsonProperty("category_color")]
    public string? CategoryColor { get; set; }

    [JsonProperty("is_future")]
    public bool IsFuture { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }
}
