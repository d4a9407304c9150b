/*
 * The four ways to identify a user. The example program uses UserPhone with a phone string.
 */
using System.Runtime.Serialization;

namespace Clients.SailPlay.Params;

/// <summary>
/// Идентификатор пользователя
/// </summary>
public enum UserIdParam
{
    [EnumMember(Value = "user_phone")]
    UserPhone,

    [EnumMember(Value = "email")]
    Email,

    [EnumMember(Value = "origin_user_id")]
    OriginUserId,

    [EnumMember(Value = "user_id")]
    UserId
}
