using System.Runtime.Serialization;

namespace Clients.SailPlay.Params;

/// <summary>
/// Идентификатор пользователя, которого объединяют с другим
/// </summary>
public enum FromUserParam
{
    [EnumMember(Value = "from_user_phone")]
    FromUserPhone,

    [EnumMember(Value = "from_email")]
    FromEmail,

    [EnumMember(Value = "from_origin_user_id")]
    FromOriginUserId,

    [EnumMember(Value = "from_user_id")]
    FromUserId
}
