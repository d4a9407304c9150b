/*
 * Sits in the HTTP pipeline as a DelegatingHandler and reports each request it forwards as one
 * RequestItem to IRequestItemProcessingService, with host, method, path, start and end times and
 * elapsed seconds. After a reply arrives it reads the body and, if non-blank, parses it as
 * BaseSailPlayResponceContent, so an API-level error status is reported with its message even when
 * the HTTP status is a success. If sending or parsing throws, the item records that exception
 * instead and the exception is rethrown.
 */
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.SailPlay.DelegatingHandler;

/// <summary>
/// Обработчик сообщений для мониторинга
/// </summary>
public class MonitoringMessageHandler : System.Net.Http.DelegatingHandler
{
    private readonly ILogger _logger;
    private readonly IRequestItemProcessingService _processingService;

    public MonitoringMessageHandler(ILogger logger, IRequestItemProcessingService processingService)
    {
        _logger = logger;
        _processingService = processingService;
        // A default inner handler; LoginClient's object initializer replaces it with the handler
        // RestSharp supplies, since the initializer runs after this constructor.
        InnerHandler = new HttpClientHandler();
    }

    /// <inheritdoc cref="HttpMessageInvoker.SendAsync"/>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        var watch = Stopwatch.StartNew();
        DateTimeOffset requestDate = DateTimeOffset.UtcNow;
        BaseSailPlayResponceContent? result = null;
        HttpResponseMessage httpResponseMessage;

        try
        {
            httpResponseMessage = await base.SendAsync(request, cancellationToken); //Отправка SendAsync 
            var content = httpResponseMessage.Content?.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();

            if (!string.IsNullOrWhiteSpace(content))
            {
                // A non-blank body that is not valid JSON makes this throw, so the request is
                // reported through the catch below and the exception reaches the caller even
                // though a response was received.
                result = JsonConvert.DeserializeObject<BaseSailPlayResponceContent>(content);
            }
        }
        catch (Exception exception)
        {
            _processingService.AcceptModel(new TerminalMonitoring.Sdk.Models.RequestItem
            {
                Id = Guid.NewGuid(),
                Host = request.RequestUri.Host,
                RequestDate = requestDate,
                RequestMethod = request.Method.Method,
                RequestPath = request.RequestUri.AbsolutePath,
                TerminalId = Guid.Empty,
                ResponseDate = DateTimeOffset.UtcNow,
                TotalSeconds = watch.Elapsed.TotalSeconds,
                ResponseExceptionMessage = exception.Message,
                ResponseExceptionType = exception.GetType().FullName
            });
            // Rethrowing skips the success report below, so a failed request produces exactly one
            // item.
            throw;
        }

        _processingService.AcceptModel(new TerminalMonitoring.Sdk.Models.RequestItem
        {
            Id = Guid.NewGuid(),
            Host = request.RequestUri.Host,
            RequestDate = requestDate,
            RequestMethod = request.Method.Method,
            RequestPath = request.RequestUri.AbsolutePath,
            TerminalId = Guid.Empty,
            ResponseDate = DateTimeOffset.UtcNow,
            TotalSeconds = watch.Elapsed.TotalSeconds,
            ResponseStatusCode = httpResponseMessage.StatusCode.ToString(),
            ResponseExceptionMessage = result?.Status == ResponceStatus.Error ? result?.Message : null,
            ResponseExceptionType =
                result?.Status == ResponceStatus.Error ? nameof(SailPlayResponseException) : null
        });

        return httpResponseMessage;
    }
}
