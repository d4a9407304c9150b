#nullable enable
using Clients.General.Enums;
using Clients.General.Settings;
using LazyCache;
using RestSharp;
using Serilog;
using Serilog.Events;
using System;

namespace Clients.General.Extensions;

public static class RestClientExtensions
{
    /// <summary>
    /// Executes the request, or takes its answer from the cache when a duration is given,
    /// and logs a failure as the settings say
    /// </summary>
    public static RestResponse<T> CachedExecute<T>(this RestClient client, RestRequest request, ILogger logger,
        IAppCache appCache, TimeSpan? duration, string key, LoggingSettings settings)
    {
        var response = duration == null
            ? client.Execute<T>(request)
            : appCache.GetOrAdd(key, () => client.Execute<T>(request), DateTimeOffset.Now.Add(duration.Value));

        if (!response.IsSuccessful)
        {
            var level = settings.SentryHandling == HandlingType.OnlyWarning ? LogEventLevel.Warning : LogEventLevel.Error;
            logger.Write(level, response.ErrorException, "Request {Resource} failed: {ErrorMessage}",
                request.Resource, response.ErrorMessage);
        }

        return response;
    }
}
