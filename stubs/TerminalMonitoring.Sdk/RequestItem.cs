// Stand-in for the TerminalMonitoring.Sdk package, which no package registry serves: only what this library sets.
using System;

namespace TerminalMonitoring.Sdk.Models;

/// <summary>
/// Monitoring record of one HTTP request
/// </summary>
public class RequestItem
{
    public Guid Id { get; set; }
    public Guid TerminalId { get; set; }
    public string Host { get; set; }
    public string RequestMethod { get; set; }
    public string RequestPath { get; set; }
    public DateTimeOffset RequestDate { get; set; }
    public DateTimeOffset ResponseDate { get; set; }
    public double TotalSeconds { get; set; }
    public string ResponseStatusCode { get; set; }
    public string ResponseExceptionMessage { get; set; }
    public string ResponseExceptionType { get; set; }
}
