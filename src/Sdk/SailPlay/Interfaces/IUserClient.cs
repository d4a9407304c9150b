/*
 * Contract for SailPlay user operations: creating, reading, updating and merging users, their
 * tags, custom variables, attributes and marketing actions, and reading the tag category tree.
 * Most methods pick the user by one pair of a UserIdParam and its value. Methods that return a
 * plain RestResponse give no typed body.
 */
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using System.Collections.Generic;

namespace Clients.SailPlay.Interfaces;

public interface IUserClient
{
    /// <summary>
    /// Several identifiers can be given at once; requestParams defaults to null.
    /// </summary>
    RestResponse<UserData> CreateUser(
        Dictionary<UserIdParam, object> userIdParams, Dictionary<CreateUserParam, object> requestParams = default);

    RestResponse<UserData> GetUserInfo(KeyValuePair<UserIdParam, object> userIdParam, int history = 1);

    RestResponse<UserData> UpdateUser(
        KeyValuePair<UserIdParam, object> userIdParam, Dictionary<UpdateUserParam, object> requestParams);

    /// <summary>
    /// The source and target users are named by separate pairs, with FromUserParam values carrying
    /// a from_ prefix.
    /// </summary>
    RestResponse<UserData> MergeUsers(
        KeyValuePair<FromUserParam, object> fromUserIdParam,
        KeyValuePair<ToUserParam, object> toUserIdParam);

    RestResponse AddUserTags(KeyValuePair<UserIdParam, object> userId, AddTagsParams requestParams, List<string> tags);

    RestResponse RemoveUserTags(KeyValuePair<UserIdParam, object> userId, List<string> tags);

    RestResponse<CategoriesResponceContent> GetCategoriesList();

    RestResponse<CategoryTagsResponceContent> GetCategoryTags(string parent_id);

    /// <summary>
    /// Finds the user by phone alone, while the next overload takes any identifier pair; in both,
    /// tags defaults to null.
    /// </summary>
    RestResponse<UserTags> GetUserTags(string userPhone, List<string> tags = null);

    RestResponse<UserTags> GetUserTags(KeyValuePair<UserIdParam, object> userIdParam, List<string> tags = null);

    RestResponse<ActionsBalance> GetUserActionsBalance(KeyValuePair<UserIdParam, object> userIdParam);

    RestResponse<UserAttributes> GetUserAttributes(KeyValuePair<UserIdParam, object> userIdParam);

    RestResponse AddCustomVar(KeyValuePair<UserIdParam, object> userIdParam, string key, string value);

    RestResponse DeleteCustomVar(KeyValuePair<UserIdParam, object> userIdParam, string name);

    RestResponse<MarketingActions> GetMarketingActions(KeyValuePair<UserIdParam, object> userIdParam);
}
