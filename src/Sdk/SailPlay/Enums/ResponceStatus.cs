using System.Runtime.Serialization;

namespace Clients.SailPlay.Enums;

/// <summary>
/// Статус ответа SailPlay
/// </summary>
public enum ResponceStatus
{
    [EnumMember(Value = "ok")]
    Ok,

    [EnumMember(Value = "error")]
    Error
}
