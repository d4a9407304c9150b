/*
 * Contract for creating and deleting SailPlay purchases and for calculating a cart. Each call
 * returns the RestSharp response with its parsed body. Leaving a user pair at its default gives a
 * pair whose Value is null.
 */
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using System.Collections.Generic;

namespace Clients.SailPlay.Interfaces;

public interface IPurchaseClient
{
    RestResponse<PurchaseResponceContent> CreatePurchase(
        Dictionary<CreatePurchaseParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default);

    RestResponse<DeletedPurchaseResponceContent> DeletePurchase(string orderNum);

    RestResponse<CalcData> Calc(
        Dictionary<CalcParam, object> requestParams,
        KeyValuePair<UserIdParam, object> userIdParam = default,
        int? timeout = null);
}
