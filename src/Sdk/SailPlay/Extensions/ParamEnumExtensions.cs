/*
 * Reads the EnumMemberAttribute value of an enum member, which RestRequestExtensions uses as a
 * request parameter name.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Clients.SailPlay.Extensions;

public static class ParamEnumExtensions
{
    /// <summary>
    /// Получить имя перечисления
    /// </summary>
    /// <param name="value">параметр перечисления</param>
    /// <returns></returns>
    public static string? GetParamName(this System.Enum value)
    {
        var type = value.GetType();
        // Null comes back when the value names no single member, such as an undefined cast number
        // or combined flags, or when the member has no EnumMember attribute.
        var name = System.Enum.GetName(type, value);
        if (name == null)
        {
            return null;
        }

        var fieldInfo = type.GetField(name);
        if (fieldInfo == null)
        {
            return null;
        }

        if (Attribute.GetCustomAttribute(fieldInfo, typeof(EnumMemberAttribute)) is not EnumMemberAttribute attribute)
        {
            return null;
        }

        return attribute.Value;
    }
}
