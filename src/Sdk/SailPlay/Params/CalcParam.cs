using System.Runtime.Serialization;

namespace Clients.SailPlay.Params;

/// <summary>
/// Параметры расчёта корзины
/// </summary>
public enum CalcParam
{
    [EnumMember(Value = "cart")]
    Cart
}
