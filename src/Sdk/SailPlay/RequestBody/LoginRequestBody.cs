/*
 * Builds the form body of the login request from the department id, its key and the pin.
 */
#nullable enable
using System;

namespace Clients.SailPlay.RequestBody;

/// <summary>
/// Form body of the login request
/// </summary>
public class LoginRequestBody
{
    private readonly string? _storeDepartmentId;
    private readonly string? _storeDepartmentKey;
    private readonly string? _pinCode;

    public LoginRequestBody(string? storeDepartmentId, string? storeDepartmentKey, string? pinCode)
    {
        _storeDepartmentId = storeDepartmentId;
        _storeDepartmentKey = storeDepartmentKey;
        _pinCode = pinCode;
    }

    /// <summary>
    /// Each value is escaped, so "a&amp;b" becomes "a%26b" and cannot split the body; a null
    /// becomes an empty value, so all three keys are always present.
    /// </summary>
    public override string ToString()
    {
        return $"store_department_id={Uri.EscapeDataString(_storeDepartmentId ?? "")}" +
               $"&store_department_key={Uri.EscapeDataString(_storeDepartmentKey ?? "")}" +
               $"&pin_code={Uri.EscapeDataString(_pinCode ?? "")}";
    }
}
