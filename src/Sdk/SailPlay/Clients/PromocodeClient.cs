/*
 * Wraps three promo code endpoints: details by code number, search, and the list for one user.
 * Each method builds a GET request, attaches parameters and runs it through the Execute it
 * inherits from BaseClient, deserializing into PromocodesResponceContent. A user is identified by
 * a pair whose UserIdParam key becomes the parameter name through its EnumMember attribute and
 * whose value is formatted by its runtime type. Exceptions are logged with a method-specific text
 * and returned inside the response instead of thrown.
 */
using Clients.General.Extensions;
using Clients.SailPlay.Base;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using LazyCache;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.SailPlay.Clients;

/// <summary>
/// API для работы с промокодами
/// </summary>
public class PromocodeClient : BaseClient, IPromocodeClient
{
    private const string UriPathForGetPromocodeInfo = "api/v2/promocodes/info";
    private const string UriPathForSearchPromocode = "api/v2/promocodes/search";
    private const string UriPathForGetPromocodesForUser = "api/v2/promocodes/list-for-user";

    /// <inheritdoc />
    public PromocodeClient(
        ILoginClient loginClient,
        SailPlayConfig sailPlayConfig,
        ILogger logger,
        IAppCache appCache,
        IRequestItemProcessingService processingService) : base(
        loginClient, sailPlayConfig, logger, appCache, processingService)
    {
    }

    /// <summary>
    /// Получить информацию о промокоде. Не нужно использовать эту ссылку для регистрации
    /// использования кода. Для этого есть метод API /apply
    /// Обратите внимание: чтобы получить информацию о промокоде
    /// пользователь должен быть авторизован.
    /// </summary>
    /// <param name="number">Цифровой код</param>
    /// <returns></returns>
    public RestResponse<PromocodesResponceContent> GetPromocodeInfo(string number)
    {
        try
        {
            // Unlike the other methods, number is added with plain AddParameter, not the
            // null-skipping extension.
            var request = new RestRequest
            {
                Resource = UriPathForGetPromocodeInfo,
                Method = Method.Get
            }.AddParameter("number", number);

            // Only this call passes a ten-second TimeSpan and a true flag to Execute; the other
            // two use the single-argument form.
            return Execute<PromocodesResponceContent>(request, TimeSpan.FromSeconds(10), true);
        }
        catch (Exception exception)
        {
            // This text is used only for non-authentication errors; an AuthenticationException is
            // logged with WriteExceptionToLog's fixed template instead.
            Logger.WriteExceptionToLog(exception, $"The request for information on the promo code ended with an error: {exception.Message}");

            return new RestResponse<PromocodesResponceContent>
            {
                ErrorException = exception,
                ErrorMessage = exception.Message
            };
        }
    }

    /// <summary>
    /// Поиск промокода по номеру.
    /// </summary>
    /// <param name="number">Цифровой код</param>
    /// <param name="userIdParam">Id пользователя</param>
    /// <returns></returns>
    public RestResponse<PromocodesResponceContent> SearchPromocode(string? number, KeyValuePair<UserIdParam, object?>? userIdParam = null)
    {
        try
        {
            var request = new RestRequest
            {
                Resource = UriPathForSearchPromocode,
                Method = Method.Get
            }.AddParameterIfNotNull("number", number);

            // The pattern unwraps the nullable pair only when it has a value, so a null
            // userIdParam adds nothing. A null Value inside is skipped too, and a Value of 42
            // would be sent as the JSON text "42".
            if (userIdParam is { } pair)
            {
                request = request.AddParameterIfNotNull(pair);
            }

            return Execute<PromocodesResponceContent>(request);
        }
        catch (Exception exception)
        {
            Logger.WriteExceptionToLog(exception, $"Promo code search failed: {exception.Message}");

            return new RestResponse<PromocodesResponceContent>
            {
                ErrorException = exception,
                ErrorMessage = exception.Message
            };
        }
    }

    /// <summary>
    /// Получение информации о гостевом промокоде
    /// </summary>
    /// <param name="userIdParam">Id пользователя</param>
    /// <param name="number">Цифровой код</param>
    /// <returns></returns>
    public RestResponse<PromocodesResponceContent> GetPromocodesForUser(KeyValuePair<UserIdParam, object?> userIdParam, string? number)
    {
        try
        {
            // Number is added first, then the user pair; a null number is dropped, and a pair
            // whose Value is null adds no user parameter.
            var request = new RestRequest
                {
                    Resource = UriPathForGetPromocodesForUser,
                    Method = Method.Get
                }
                .AddParameterIfNotNull("number", number)
                .AddParameterIfNotNull(userIdParam);

            return Execute<PromocodesResponceContent>(request);
        }
        catch (Exception exception)
        {
            Logger.WriteExceptionToLog(exception,  $"Request for guest promo code information: {exception.Message}");

            return new RestResponse<PromocodesResponceContent>
            {
                ErrorException = exception,
                ErrorMessage = exception.Message
            };
        }
    }
}
