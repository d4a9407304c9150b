/*
 * Keys for changing a user. The new_ keys replace the phone or email; the rest carry the same
 * names as in CreateUserParam.
 */
using System.Runtime.Serialization;

namespace Clients.SailPlay.Params;

/// <summary>
/// Параметры изменения пользователя
/// </summary>
public enum UpdateUserParam
{
    [EnumMember(Value = "new_phone")]
    NewPhone,

    [EnumMember(Value = "new_email")]
    NewEmail,

    [EnumMember(Value = "first_name")]
    FirstName,

    [EnumMember(Value = "last_name")]
    LastName,

    [EnumMember(Value = "middle_name")]
    MiddleName,

    [EnumMember(Value = "birth_date")]
    BirthDate,

    [EnumMember(Value = "sex")]
    Sex
}
