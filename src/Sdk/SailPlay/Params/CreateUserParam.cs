/*
 * Keys of optional profile fields for a new user; the example sets only FirstName.
 */
using System.Runtime.Serialization;

namespace Clients.SailPlay.Params;

/// <summary>
/// Параметры создания пользователя
/// </summary>
public enum CreateUserParam
{
    [EnumMember(Value = "first_name")]
    FirstName,

    [EnumMember(Value = "last_name")]
    LastName,

    [EnumMember(Value = "middle_name")]
    MiddleName,

    [EnumMember(Value = "birth_date")]
    BirthDate,

    /// <summary>
    /// Takes a Gender value, whose own comment ties it to this sex parameter.
    /// </summary>
    [EnumMember(Value = "sex")]
    Sex
}
