#nullable enable
using Clients.General.Enums;
using Clients.General.Extensions;
using Clients.General.Settings;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using LazyCache;
using RestSharp;
using Serilog;
using Serilog.Events;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.SailPlay.Base;

/// <summary>
/// Base of the SailPlay clients: signs each request with the token of <see cref="ILoginClient"/>
/// and runs it on the login client's <see cref="RestClient"/>.
/// </summary>
public abstract class BaseClient
{
    private readonly ILoginClient _loginClient;
    private readonly IAppCache _appCache;

    protected BaseClient(
        ILoginClient loginClient,
        SailPlayConfig sailPlayConfig,
        ILogger logger,
        IAppCache appCache,
        IRequestItemProcessingService processingService)
    {
        _loginClient = loginClient;
        _appCache = appCache;
        SailPlayConfig = sailPlayConfig;
        Logger = logger;
    }

    /// <summary>
    /// Client Configuration
    /// </summary>
    public SailPlayConfig SailPlayConfig { get; }

    /// <summary>
    /// Logger
    /// </summary>
    public ILogger Logger { get; }

    protected RestResponse<T> Execute<T>(RestRequest request) where T : BaseSailPlayResponceContent
    {
        return Execute<T>(request, null, false);
    }

    protected RestResponse Execute(RestRequest request)
    {
        return Execute<BaseSailPlayResponceContent>(request);
    }

    /// <summary>
    /// Executes the request signed with the token.
    /// </summary>
    /// <param name="cacheDuration">How long the answer is kept in the cache; null sends every time</param>
    /// <param name="onlyWarning">A failure is logged as a warning, not as an error</param>
    protected RestResponse<T> Execute<T>(RestRequest request, TimeSpan? cacheDuration, bool onlyWarning)
        where T : BaseSailPlayResponceContent
    {
        var login = _loginClient.Login();
        if (!login.IsSuccessful || login.Data?.Status == ResponceStatus.Error)
        {
            var failedLogin = new RestResponse<T>
            {
                StatusCode = login.StatusCode,
                ResponseStatus = login.ResponseStatus,
                ErrorException = login.ErrorException,
                ErrorMessage = login.ErrorMessage
            };

            return login.Data?.Status == ResponceStatus.Error ? ToFailure(failedLogin, login.Data.Message) : failedLogin;
        }

        request.AddOrUpdateParameter("store_department_id", SailPlayConfig.StoreDepartmentId);
        var key = string.Join("&", request.Parameters.Select(parameter => $"{parameter.Name}={parameter.Value}")
            .Prepend(request.Resource));
        request.AddOrUpdateParameter("token", login.Data?.Token);

        var settings = new LoggingSettings
        {
            SentryHandling = onlyWarning ? HandlingType.OnlyWarning : HandlingType.Default
        };
        var response = _loginClient.RestClient.CachedExecute<T>(request, Logger, _appCache, cacheDuration, key, settings);

        if (response.Data?.Status == ResponceStatus.Error)
        {
            Logger.Write(onlyWarning ? LogEventLevel.Warning : LogEventLevel.Error,
                "SailPlay refused {Resource}: {ErrorMessage}", request.Resource, response.Data.Message);
            ToFailure(response, response.Data.Message);
        }

        if (!response.IsSuccessful)
        {
            _appCache.Remove(key);
        }

        return response;
    }

    protected RestResponse SafeExecute(RestRequest request)
    {
        return SafeExecute<BaseSailPlayResponceContent>(request, 3, TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// Executes the request again while no answer comes back from the server,
    /// at most <paramref name="attempts"/> times and not past <paramref name="period"/> in all.
    /// </summary>
    protected RestResponse<T> SafeExecute<T>(RestRequest request, int attempts, TimeSpan period)
        where T : BaseSailPlayResponceContent
    {
        var watch = Stopwatch.StartNew();
        var pause = TimeSpan.FromTicks(period.Ticks / Math.Max(attempts, 1));

        for (var attempt = 1; ; attempt++)
        {
            var response = Execute<T>(request);
            var noAnswer = response.StatusCode == 0 && response.ResponseStatus is ResponseStatus.Error or ResponseStatus.TimedOut ||
                           (int)response.StatusCode >= 500;
            if (!noAnswer || attempt >= attempts || watch.Elapsed + pause > period)
            {
                return response;
            }

            Thread.Sleep(pause);
        }
    }

    private static RestResponse<T> ToFailure<T>(RestResponse<T> response, string? message)
    {
        response.ResponseStatus = ResponseStatus.Error;
        response.ErrorMessage = message;
        response.ErrorException = new SailPlayResponseException(message);
        return response;
    }
}
