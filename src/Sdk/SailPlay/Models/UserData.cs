/*
 * Holds a user's profile: identifiers, names, birth date, sex, confirmed points, custom variables
 * and, when requested, the history of point changes.
 */
#nullable enable
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Clients.SailPlay.Models;

/// <summary>
/// Данные пользователя
/// </summary>
public class UserData : BaseSailPlayResponceContent
{
    /// <summary>
    /// The id is kept as a string, like the phone, email and origin id beside it.
    /// </summary>
    [JsonProperty("id")]
    public string? Id { get; set; }

    [JsonProperty("phone")]
    public string? Phone { get; set; }

    [JsonProperty("email")]
    public string? Email { get; set; }

    [JsonProperty("origin_user_id")]
    public string? OriginUserId { get; set; }

    [JsonProperty("first_name")]
    public string? FirstName { get; set; }

    [JsonProperty("last_name")]
    public string? LastName { get; set; }

    [JsonProperty("middle_name")]
    public string? MiddleName { get; set; }

    /// <summary>
    /// Nullable, so an absent birth date deserializes to null rather than DateTime.MinValue.
    /// </summary>
    [JsonProperty("birth_date")]
    public DateTime? BirthDate { get; set; }

    /// <summary>
    /// Not nullable: when the field is absent, Newtonsoft leaves the default 0, which is
    /// Gender.NotSelected.
    /// </summary>
    [JsonProperty("sex")]
    public Gender Sex { get; set; }

    /// <summary>
    /// Null when the answer has no points object, which is why the example reads Confirmed through
    /// ?. .
    /// </summary>
    [JsonProperty("points")]
    public UserPoints? Points { get; set; }

    /// <summary>
    /// Пользовательские переменные
    /// </summary>
    [JsonProperty("vars")]
    public Dictionary<string, string>? Vars { get; set; }

    /// <summary>
    /// История начислений и списаний, если её запросили
    /// </summary>
    [JsonProperty("history")]
    public List<UserHistoryItem>? History { get; set; }
}

public class UserPoints
{
    [JsonProperty("confirmed")]
    public int Confirmed { get; set; }
}

public class UserHistoryItem
{
    [JsonProperty("action")]
    public string? Action { get; set; }

    [JsonProperty("points_delta")]
    public int PointsDelta { get; set; }

    /// <summary>
    /// Order number carried by a history entry, as a string.
    /// </summary>
    [JsonProperty("order_num")]
    public string? OrderNum { get; set; }
}
