// Stand-in for the TerminalMonitoring.Sdk package, which no package registry serves: a processing service
// that keeps the accepted items in memory, for callers that have no monitoring server.
using System.Collections.Concurrent;
using TerminalMonitoring.Sdk.Interfaces;
using TerminalMonitoring.Sdk.Models;

namespace TerminalMonitoring.Sdk.Services;

public class InMemoryRequestItemProcessingService : IRequestItemProcessingService
{
    /// <summary>
    /// The accepted items, oldest first
    /// </summary>
    public ConcurrentQueue<RequestItem> Items { get; } = new();

    public void AcceptModel(RequestItem item)
    {
        Items.Enqueue(item);
    }
}
