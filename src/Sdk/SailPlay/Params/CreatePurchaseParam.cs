/*
 * Purchase-creation keys, each carrying its snake_case name in an EnumMember attribute.
 */
using System.Runtime.Serialization;

namespace Clients.SailPlay.Params;

/// <summary>
/// Параметры создания покупки
/// </summary>
public enum CreatePurchaseParam
{
    [EnumMember(Value = "cart")]
    Cart,

    [EnumMember(Value = "order_num")]
    OrderNum,

    [EnumMember(Value = "discount_points_writeoff")]
    DiscountPointsWriteoff
}
