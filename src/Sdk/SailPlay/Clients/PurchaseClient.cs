namespace Clients.SailPlay.Clients
{
    using Base;
    using Extensions;
    using Interfaces;
    using LazyCache;
    using Models;
    using Newtonsoft.Json;
    using Params;
    using ResponceContent;
    using RestSharp;
    using Serilog;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TerminalMonitoring.Sdk.Interfaces;

    /// <summary>
    ///     SailPlay purchase client.
    /// </summary>
    public class PurchaseClient : BaseClient, IPurchaseClient
    {
        private const string UriPathForCreatePurchase =
            "api/v2/purchases/new";

        private const string UriPathForDeletePurchase =
            "api/v1/purchases/delete";

        private const string UriPathForCalc =
            "api/v2/marketing-actions/calc/light";

        private const string NameParamOrderNum =
            "order_num";

        private const string NameParamDiscountPointsWriteoff =
            "discount_points_writeoff";

        private const string EmptyDiscountPointsWriteoffValue =
            "0";

        /// <summary>
        ///     Creates a new instance of the <see cref="PurchaseClient" /> type.
        /// </summary>
        /// <param name="sailPlayConfig">SailPlay configuration</param>
        /// <param name="logger">Logger.</param>
        public PurchaseClient(
            ILoginClient loginClient,
            SailPlayConfig sailPlayConfig,
            ILogger logger,
            IAppCache appCache,
            IRequestItemProcessingService processingService)
            : base(loginClient, sailPlayConfig, logger, appCache, processingService)
        {
        }

        /// <summary>
        /// Метод создания покупки / Purchase creation method
        /// </summary>
        /// <param name="requestParams">
        /// Request parameters / Параметры запроса
        /// </param>
        /// <returns>
        /// Response (type <see cref="PurchaseResponceContent"/>)
        /// to the method call / Ответ (тип <see cref="PurchaseResponceContent"/>)
        /// на вызов метода
        /// </returns>
        public RestResponse<PurchaseResponceContent> CreatePurchase(
            Dictionary<CreatePurchaseParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default)
        {
            // Every failure here, including a null requestParams, is caught below and returned as
            // a response carrying the exception. Callers check ErrorException instead of catching.
            try
            {
                // Timeout is in milliseconds, so 20 seconds becomes 20000.
                var request = new RestRequest
                    {
                        Resource = UriPathForCreatePurchase,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds,
                    }
                    .AddParameterIfNotNull(userIdParam);

                // Entries with a null value are dropped before they reach the request. A null
                // dictionary makes Where throw, and the catch below handles it.
                requestParams
                    .Where(param => param.Value != null)
                    .ToList()
                    .ForEach(param => request.AddParameterIfNotNull(param));

                // The retry count and time span are passed through to the base client's
                // SafeExecute. Creation uses a two-minute span, while deletion uses one minute.
                return SafeExecute<PurchaseResponceContent>(request, 25, TimeSpan.FromMinutes(2));
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while creating the order: {exception.Message}");
                return new RestResponse<PurchaseResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        /// <summary>
        /// Метод удаления созданной покупки / Method of removing сreated purchase
        /// </summary>
        /// <param name="orderNum">
        /// Order number / Номер заказа
        /// </param>
        /// <returns>
        /// Response (type <see cref="DeletedPurchaseResponceContent"/>)
        /// to the method call / Ответ (тип <see cref="DeletedPurchaseResponceContent"/>)
        /// на вызов метода
        /// </returns>
        public RestResponse<DeletedPurchaseResponceContent> DeletePurchase(string orderNum)
        {
            try
            {
                // orderNum is sent as order_num exactly as given. It is not checked for format
                // here.
                var request = new RestRequest
                    {
                        Resource = UriPathForDeletePurchase,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
                    }
                    .AddParameterIfNotNull(NameParamOrderNum, orderNum);

                return SafeExecute<DeletedPurchaseResponceContent>(request, 25, TimeSpan.FromMinutes(1));
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while deleting the order: {exception.Message}");
                return new RestResponse<DeletedPurchaseResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }

        /// <summary>
        /// Метод расчета покупки в SailPlay с перспективой / Purchase calculation method in SailPlay with the prospect
        /// </summary>
        /// <param name="requestParams">Request parameters / Параметры запроса</param>
        /// <param name="timeout">Request time out / Интервал времени ожидания отчета</param>
        /// <returns>
        /// Response (type <see cref="CalcData"/>)
        /// to the method call / Ответ (тип <see cref="CalcData"/>)
        /// на вызов метода
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Invalid request parameters.
        /// </exception>
        public RestResponse<CalcData> Calc(
            Dictionary<CalcParam, object> requestParams,
            KeyValuePair<UserIdParam, object> userIdParam = default,
            int? timeout = null)
        {
            // Unlike the other methods, a null dictionary is rejected before the try. This
            // ArgumentNullException therefore reaches the caller instead of being returned inside
            // a response.
            if (requestParams == null)
            {
                throw new ArgumentNullException(nameof(requestParams));
            }

            try
            {
                // A caller timeout is in milliseconds and replaces the 10000 ms default rather
                // than adding to it. discount_points_writeoff is always sent as "0", and it is
                // added before the caller's parameters and the user id.
                var request = new RestRequest
                    {
                        Resource = UriPathForCalc,
                        Method = Method.Get,
                        Timeout = timeout ?? (int)TimeSpan.FromSeconds(10).TotalMilliseconds,
                    }
                    .AddParameterIfNotNull(NameParamDiscountPointsWriteoff, EmptyDiscountPointsWriteoffValue)
                    .AddParameterIfNotNull(userIdParam);

                requestParams
                    .Where(param => param.Value != null)
                    .ToList()
                    .ForEach(param => request.AddParameterIfNotNull(param));

                // This uses Execute rather than SafeExecute. The 10-second span and the flag are
                // interpreted by the base client.
                return Execute<CalcData>(request, TimeSpan.FromSeconds(10), true);
            }
            catch (Exception exception)
            {
                // Failures after the null check are logged and returned as an error response, not
                // rethrown.
                Logger.WriteExceptionToLog(exception, $"An error occurred while calculating preferences: {exception.Message}");
                return new RestResponse<CalcData>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
    }
}
