// Stand-in for the TerminalMonitoring.Sdk package, which no package registry serves: only what this library calls.
using TerminalMonitoring.Sdk.Models;

namespace TerminalMonitoring.Sdk.Interfaces;

/// <summary>
/// Takes the monitoring record of each HTTP request
/// </summary>
public interface IRequestItemProcessingService
{
    void AcceptModel(RequestItem item);
}
