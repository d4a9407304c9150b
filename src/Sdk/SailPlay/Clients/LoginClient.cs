using Clients.General.Enums;
using Clients.General.Settings;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using Clients.SailPlay.RequestBody;
using Clients.SailPlay.ResponceContent;
using LazyCache;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Net;
using System.Security.Authentication;
using Clients.General.Extensions;
using TerminalMonitoring.Sdk.Interfaces;
using Clients.SailPlay.DelegatingHandler;

namespace Clients.SailPlay.Clients;

/// <summary>
/// The api has authorization with the issuance of a token. The token expires on Sat, 29 Dec 2018 18:23:18 GMT
/// and must be updated in a timely manner. The value of the access token is available 
/// in the SailPlay cookie (the value of the access_token field).
/// We will add an authorization token to the session cookies with each request.
/// </summary>
public class LoginClient : ILoginClient
{
    /// <summary>
    /// Path for Login
    /// </summary>
    private const string UriPathForLogin = "api/v2/login/";

    #region Properties

    /// <summary>
    /// Client for calling user interface
    /// </summary>
    public RestClient RestClient { get; private set; }

    /// <summary>
    /// Client Configuration
    /// </summary>
    public SailPlayConfig SailPlayConfig { get; private set; }

    /// <summary>
    /// Logger
    /// </summary>
    public ILogger Logger { get; }

    /// <summary>
    /// Cache
    /// </summary>
    public IAppCache AppCache { get; }
    #endregion Properties

    /// <summary>
    /// Client Constructor
    /// </summary>
    public LoginClient(SailPlayConfig sailPlayConfig,
        ILogger logger,
        IAppCache appCache,
        IRequestItemProcessingService processingService)
    {
        SailPlayConfig = sailPlayConfig;
        Logger = logger;
        AppCache = appCache;

        /// Отключаем тайминги для http запросов на предмет slow start
        /// https://support.microsoft.com/en-us/help/823764/slow-performance-occurs-when-you-copy-data-to-a-tcp-server-by-using-a-nonblocking-socket-on-a-com
        ServicePointManager.UseNagleAlgorithm = false;
        // These are client-wide defaults: a 5-second MaxTimeout and at most one redirect followed.
        var clientOptions = new RestClientOptions
        {
            BaseUrl = new Uri(SailPlayConfig.Server),
            MaxTimeout = (int) TimeSpan.FromSeconds(5).TotalMilliseconds,
            FollowRedirects = true,
            MaxRedirects = 1,
            ConfigureMessageHandler = item => new MonitoringMessageHandler(logger, processingService)
            {
                InnerHandler = item
            }
        };
        RestClient = new RestClient(clientOptions);

        // Add default suport for deserialize json format.
        RestClient.UseNewtonsoftJson();
    }

    /// <summary>
    /// Authorization. Gets a token in the session header of cookies. The token must be added to the header 
    /// in all subsequent requests.
    /// </summary>
    public RestResponse<LoginResponceContent> Login()
    {
        try
        {
            // An incomplete configuration returns an AuthenticationException without any network
            // call. WriteExceptionToLog logs that type at Information level, not Error.
            if (!SailPlayConfig.IsValid())
            {
                return new RestResponse<LoginResponceContent>
                {
                    ErrorException = new AuthenticationException("Plugin is not configured"),
                    ErrorMessage = "Plugin is not configured"
                };
            }

            LoginRequestBody loginRequestBody = new LoginRequestBody(
                SailPlayConfig.StoreDepartmentId, 
                SailPlayConfig.StoreDepartmentKey, 
                SailPlayConfig.PinCode);

            RestRequest request = new RestRequest(UriPathForLogin, Method.Post)
                .AddHeader("accept", "application/json")
                .AddHeader("content-type", "application/x-www-form-urlencoded")
                .AddParameter("application/x-www-form-urlencoded", loginRequestBody.ToString(), ParameterType.RequestBody);

            // The login result is cached for 12 hours under GetLoginKey(). Changing any of the
            // three credential values therefore changes the key and forces a fresh login.
            var loginResult = RestClient.CachedExecute<LoginResponceContent>(request, Logger, AppCache,
                TimeSpan.FromHours(12), GetLoginKey(), new LoggingSettings { SentryHandling = HandlingType.OnlyWarning});

            // A failed or error-status result must not be served from cache for 12 hours, so its
            // entry is dropped and the next call logs in again. A null result is still returned as
            // null.
            if (loginResult == null || loginResult.Data?.Status == Enums.ResponceStatus.Error || !loginResult.IsSuccessStatusCode)
            {
                AppCache.Remove(GetLoginKey());
            }

            return loginResult;
        }
        catch (Exception exception)
        {
            // Unlike the other clients, this path logs every failure at Error, including
            // AuthenticationException.
            Logger.Error(exception, "Authorization request failed with error: {ErrorMessage}", exception.Message);
            return new RestResponse<LoginResponceContent>
            {
                ErrorException = exception,
                ErrorMessage = exception.Message
            };
        }
    }

    private string GetLoginKey()
    {
        // The key has the form "login-{id}-{key}-{pin}", e.g. "login-7-k-1", so each credential
        // set gets its own cache entry.
        return $"login-{SailPlayConfig.StoreDepartmentId}-{SailPlayConfig.StoreDepartmentKey}-{SailPlayConfig.PinCode}";
    }
}
