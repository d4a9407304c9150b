/*
 * Declares promocode lookups: by number, by an optional number and optional user, or for one user.
 */
#nullable enable
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using System.Collections.Generic;

namespace Clients.SailPlay.Interfaces;

public interface IPromocodeClient
{
    RestResponse<PromocodesResponceContent> GetPromocodeInfo(string number);

    RestResponse<PromocodesResponceContent> SearchPromocode(string? number, KeyValuePair<UserIdParam, object?>? userIdParam = null);

    /// <summary>
    /// Here the user, given as a UserIdParam key and value, is required, and the number may be
    /// null.
    /// </summary>
    RestResponse<PromocodesResponceContent> GetPromocodesForUser(KeyValuePair<UserIdParam, object?> userIdParam, string? number);
}
