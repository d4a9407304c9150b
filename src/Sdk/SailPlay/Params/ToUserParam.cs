/*
 * Identifies the target user of a merge by phone, email, origin id or user id; FromUserParam
 * mirrors these names with from_.
 */
using System.Runtime.Serialization;

namespace Clients.SailPlay.Params;

/// <summary>
/// Идентификатор пользователя, с которым объединяют
/// </summary>
public enum ToUserParam
{
    [EnumMember(Value = "to_user_phone")]
    ToUserPhone,

    [EnumMember(Value = "to_email")]
    ToEmail,

    [EnumMember(Value = "to_origin_user_id")]
    ToOriginUserId,

    [EnumMember(Value = "to_user_id")]
    ToUserId
}
