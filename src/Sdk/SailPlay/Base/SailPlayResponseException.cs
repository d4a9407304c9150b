#nullable enable
using System;

namespace Clients.SailPlay.Base;

/// <summary>
/// SailPlay answered with "status": "error"
/// </summary>
public class SailPlayResponseException : Exception
{
    public SailPlayResponseException(string? message) : base(message)
    {
    }
}
