/*
 * Sends a request to SailPlay for an SMS code to a phone number, as a GET request built on the
 * shared BaseClient plumbing. The configuration is checked before anything is built. Any exception
 * from building or executing the request is logged and returned inside a RestResponse instead of
 * being thrown.
 */
using System;
using Clients.SailPlay.Base;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Interfaces;
using Serilog;
using Clients.SailPlay.Models;
using Clients.SailPlay.ResponceContent;
using LazyCache;
using RestSharp;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.SailPlay.Clients
{
    /// <summary>
    /// SailPlay client for sending messages.
    /// If config is not valid - no request.
    /// </summary>
    public class SenderClient : BaseClient, ISenderClient
    {
        private const string UriPathForSendSmsCode = "api/v2/sender/messages/send/sms-code";

        private const string NameParamText = "text";

        private const string NameParamPhone = "phone";

        /// <summary>
        /// The text parameter is this placeholder token, sent exactly as written; nothing in this
        /// class puts a real code into it.
        /// </summary>
        private const string SmsText = "$[sms_code]";

        /// <summary>
        /// Creates a new instance of the <see cref="SenderClient"/> type.
        /// </summary>
        /// <param name="sailPlayConfig">SailPlay configuration</param>
        /// <param name="logger">Logger.</param>
        public SenderClient(
            ILoginClient loginClient,
            SailPlayConfig sailPlayConfig,
            ILogger logger,
            IAppCache appCache,
            IRequestItemProcessingService processingService)
            : base(loginClient, sailPlayConfig, logger, appCache, processingService)
        {
        }

        /// <summary>
        /// Method to send SMS code using SailPlay.
        /// </summary>
        /// <param name="phone">'79XXXXXXXXX' type phone.</param>
        public RestResponse<SmsCodeResponceContent> SendSmsCode(string phone)
        {
            try
            {
                if (!SailPlayConfig.IsValid())
                {
                    // When the configuration is not valid, no request is made and an empty
                    // response is returned with ErrorException and ErrorMessage left unset, unlike
                    // the catch path below.
                    return new RestResponse<SmsCodeResponceContent>();
                }

                // The timeout is 10 seconds, which the cast turns into 10000 milliseconds; the
                // phone is sent as given, with no formatting applied here.
                var request = new RestRequest
                    {
                        Resource = UriPathForSendSmsCode,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                    }
                    .AddParameterIfNotNull(NameParamText, SmsText)
                    .AddParameterIfNotNull(NameParamPhone, phone);

                return Execute<SmsCodeResponceContent>(request);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while sending SMS: {exception.Message}");
                return new RestResponse<SmsCodeResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
    }
}
