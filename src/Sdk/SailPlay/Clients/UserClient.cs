/*
 * Wraps the SailPlay user endpoints: creating, reading, updating and merging users, reading and
 * changing their tags and custom variables, and reading categories, attributes, ActionsBalance and
 * marketing actions. Each public method builds a GET RestRequest for one fixed resource path, adds
 * the user identifier and other arguments as parameters, and passes it to Execute or SafeExecute
 * from BaseClient. The methods share no state of their own beyond the configuration and base-class
 * services. Failures thrown while building or running a request are caught, logged and returned as
 * a response with ErrorException and ErrorMessage set, not rethrown.
 */
namespace Clients.SailPlay.Clients
{
    using Base;
    using Extensions;
    using General.Extensions;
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
    using System.Threading.Tasks;
    using TerminalMonitoring.Sdk.Interfaces;

    /// <summary>
    ///     SailPlay user client.
    /// </summary>
    public class UserClient : BaseClient, IUserClient
    {
        /// <summary>
        /// Every request in this class uses GET, so RestSharp sends the parameters in the query
        /// string, even for the add, update, merge and delete operations.
        /// </summary>
        private const string UriPathForAdd =
            "api/v2/users/add";

        private const string UriPathForGetInfo =
            "api/v2/users/info";

        private const string UriPathForUpdate =
            "api/v2/users/update";

        private const string UriPathForMerge =
            "api/v2/users/merge";

        private const string UriPathForGetCategoriesList =
            "api/v2/tags/tree/flat-categories-list";

        private const string UriPathForGetCategoryTagList =
            "api/v2/tags/tree/flat-list";

        private const string UriPathForGetTagList =
            "api/v2/users/tags/list";

        /// <summary>
        /// The two tag paths and the custom-vars delete path end with a slash, unlike the others;
        /// resources are used exactly as written here.
        /// </summary>
        private const string UriPathForAddTagList =
            "api/v2/users/tags/add/";

        private const string UriPathForRemoveTagList =
            "api/v2/users/tags/delete/";

        private const string UriPathForGetActionsBalance =
            "api/v2/marketing-actions/balance";

        private const string UriPathForGetUserAttributes =
           "api/v2/users/attributes/get-values-by-user";
        
        private const string UriPathForAddCustomVars = 
           "api/v2/users/custom-vars/add";
        
        private const string UriPathForDeleteCustomVars = 
           "api/v2/users/custom-vars/delete/";
        
        private const string UriPathForMarketingActions = 
           "api/v2/marketing-actions/list";

        /// <summary>
        /// The default for GetUserInfo's history argument; it is sent as the history parameter
        /// unless the caller passes another value.
        /// </summary>
        private const int HistoryDefaultValue = 1;

        /// <summary>
        ///     Creates a new instance of the <see cref="UserClient" /> type.
        /// </summary>
        /// <param name="sailPlayConfig">SailPlay configuration</param>
        /// <param name="logger">Logger.</param>
        public UserClient(
            ILoginClient loginClient,
            SailPlayConfig sailPlayConfig,
            ILogger logger,
            IAppCache appCache,
            IRequestItemProcessingService processingService)
            : base(loginClient, sailPlayConfig, logger, appCache, processingService)
        {
        }

        /// <summary>
        /// The user creation method in SailPlay.
        /// </summary>
        /// <param name="userIdParams">User identifier e.g. Phone, QR, Barcode or UserId. You must specify one</param>
        /// <returns>
        /// Response (type <see cref="UserData" />)
        /// to the method call.
        /// </returns>
        public RestResponse<UserData> CreateUser(
            Dictionary<UserIdParam, object> userIdParams, Dictionary<CreateUserParam, object> requestParams = default)
        {
            try
            {
                // The 10-second timeout becomes 10000 milliseconds after the cast.
                var request = new RestRequest
                    {
                        Resource = UriPathForAdd,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds,
                    };

                // userIdParams is not null-checked: a null dictionary makes Where throw
                // ArgumentNullException, which the catch below turns into an error response.
                // Entries whose value is null are dropped before being added.
                userIdParams
                    .Where(param => param.Value != null)
                    .ToList()
                    .ForEach(param => request.AddParameterIfNotNull(param));
                
                // requestParams defaults to null, so unlike userIdParams it is checked before
                // being enumerated; identifier parameters are always added first, then the
                // optional ones.
                if (requestParams != null)
                {
                    requestParams
                        .Where(param => param.Value != null)
                        .ToList()
                        .ForEach(param => request.AddParameterIfNotNull(param));
                }

                // Execute gets only the request here, without the time span and flag passed by the
                // category, attribute, balance and marketing-action lookups further down.
                return Execute<UserData>(request);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while creating the user: {exception.Message}");
                return new RestResponse<UserData>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        /// <summary>
        /// User information request method.
        /// </summary>
        /// <param name="userIdParam">Required parameter. 
        /// User identifier e.g. Phone, QR, Barcode or UserId</param>
        /// <param name="history">Optional parameter. 
        /// 0,1 - response with points withdrawal history</param>
        /// <returns>
        /// Response (type <see cref="UserData" />)
        /// to the method call.
        /// </returns>
        public RestResponse<UserData> GetUserInfo(
            KeyValuePair<UserIdParam, object> userIdParam, int history = HistoryDefaultValue)
        {
            try 
            { 
                // history is always added, with HistoryDefaultValue (1) when the caller omits it.
                var request = new RestRequest
                    {
                        Resource = UriPathForGetInfo,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds,
                    }
                    .AddParameterIfNotNull(userIdParam)
                    .AddParameterIfNotNull("history", history);

                return Execute<UserData>(request);
            }
            catch(TaskCanceledException exception)
            {
                // Cancellation is logged at Information level through Serilog instead of
                // WriteExceptionToLog, but the response has the same shape as for other errors.
                // This catch must stay above the general one, because C# rejects a catch clause
                // placed after one for a base exception type.
                Logger.Information(exception, "Sending request was aborted: {ErrorMessage}", exception.Message);
                return new RestResponse<UserData>()
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while requesting user information: {exception.Message}");
                return new RestResponse<UserData>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }

        /// <summary>
        /// The user information update method.
        /// </summary>
        /// <param name="userIdParam">Required parameter.
        /// User identifier e.g. Phone, QR, Barcode or UserId</param>
        /// <param name="requestParams">Request parameters</param>
        /// <returns>
        /// Response (type <see cref="UserData"/>)
        /// to the method call
        /// </returns>
        public RestResponse<UserData> UpdateUser(
            KeyValuePair<UserIdParam, object> userIdParam, Dictionary<UpdateUserParam, object> requestParams)
        {
            try
            {
                // Unlike CreateUser and GetUserInfo, no Timeout is set on this request.
                var request = new RestRequest
                    {
                        Resource = UriPathForUpdate,
                        Method = Method.Get,
                    }
                    .AddParameterIfNotNull(userIdParam);
                
                // requestParams is required here: a null dictionary makes Where throw
                // ArgumentNullException, which ends in the catch block. Null-valued entries are
                // skipped.
                requestParams
                    .Where(param => param.Value != null)
                    .ToList()
                    .ForEach(param => request.AddParameterIfNotNull(param));

                return Execute<UserData>(request);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while updating user data: {exception.Message}");
                return new RestResponse<UserData>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        /// <summary>
        /// User merge method.
        /// </summary>
        /// <param name="fromUserIdParam">Merged user. 
        /// Userphone or phone are accepted</param>
        /// <param name="toUserIdParam">
        /// Recipient of the merge. 
        /// Userphone or phone are accepted</param>
        public RestResponse<UserData> MergeUsers(
            KeyValuePair<FromUserParam, object> fromUserIdParam,
            KeyValuePair<ToUserParam, object> toUserIdParam)
        {
            try
            {
                // The source and target users use separate key types, FromUserParam and
                // ToUserParam, so both identifiers go out as distinct parameters in one request.
                var request = new RestRequest
                    {
                        Resource = UriPathForMerge,
                        Method = Method.Get,
                    }
                    .AddParameterIfNotNull(fromUserIdParam)
                    .AddParameterIfNotNull(toUserIdParam);

                return Execute<UserData>(request);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while merging users: {exception.Message}");
                return new RestResponse<UserData>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        /// <summary>
        /// Adding tags to the user method
        /// </summary>
        /// <param name="userId">Required. 
        /// Userphone or phone are accepted</param>
        /// <param name="requestParams">Optional parameter. 
        /// Контроль доступа по торговой точке</param>
        /// <param name="tags">Optional parameter. 
        /// Comma separated tags</param>
        /// <returns>
        /// Response (type <see cref="UserTags"/>)
        /// to the method call
        /// </returns>
        public RestResponse AddUserTags(
            KeyValuePair<UserIdParam, object> userId, AddTagsParams requestParams, List<string> tags)
        {
            try
            {
                var request = new RestRequest
                    {
                        Resource = UriPathForAddTagList,
                        Method = Method.Get,
                    };
                
                // Overwrites StoreDepartmentId on the caller's AddTagsParams object with the
                // configured value before serializing, so any value the caller set is not sent and
                // the caller's object keeps the configured one afterwards. A null requestParams
                // throws NullReferenceException here, which is caught below.
                requestParams.StoreDepartmentId = SailPlayConfig.StoreDepartmentId;
                
                // Tags are joined with commas, e.g. ["vip", "new"] becomes "vip,new"; a null list
                // makes string.Join throw ArgumentNullException. The whole AddTagsParams object
                // goes as one JSON string in the params parameter.
                request
                    .AddParameterIfNotNull(userId)
                    .AddParameterIfNotNull("tags", string.Join(",", tags))
                    .AddParameterIfNotNull("params", JsonConvert.SerializeObject(requestParams));

                // The typed response is returned as the non-generic RestResponse, its base class
                // in RestSharp, so callers must cast to RestResponse<UserTags> to read the data.
                return Execute<UserTags>(request);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while adding user tags: {exception.Message}");
                return new RestResponse<UserTags>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        /// <summary>
        /// Removing tags from the user method
        /// </summary>
        /// <param name="userId">Required. 
        /// Userphone or phone are accepted</param>
        /// <param name="tags">Optional parameter. 
        /// Comma separated tags</param>
        /// <returns>
        /// Response (type <see cref="UserTags"/>)
        /// to the method call
        /// </returns>
        public RestResponse RemoveUserTags(KeyValuePair<UserIdParam, object> userId, List<string> tags)
        {
            try
            {
                // Tags are joined with commas as in AddUserTags, but no params JSON and no store
                // department are sent.
                var request = new RestRequest
                {
                    Resource = UriPathForRemoveTagList,
                    Method = Method.Get,
                }.
                AddParameterIfNotNull(userId)
                .AddParameterIfNotNull("tags", string.Join(",", tags));

                return Execute<UserTags>(request);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while removing user tags: {exception.Message}");
                return new RestResponse<UserTags>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }

        /// <summary>
        /// Reads the flat list of tag categories; no user identifier is sent.
        /// </summary>
        public RestResponse<CategoriesResponceContent> GetCategoriesList()
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForGetCategoriesList,
                    Method = Method.Get,
                };
            
                // Execute gets a 15-minute time span and true, the longest span passed in this
                // class; GetUserAttributes passes 20 seconds, and the balance, category-tag and
                // marketing-action lookups pass null with true.
                return Execute<CategoriesResponceContent>(request, TimeSpan.FromMinutes(15), true);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while getting categories list: {exception.Message}");
                return new RestResponse<CategoriesResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }

        public RestResponse<CategoryTagsResponceContent> GetCategoryTags(string parent_id)
        {
            try
            {
                // A single request asks for page 1 with 1000 entries per page, so any tags past
                // the first 1000 under this parent are not fetched by this method.
                const string per_page = "1000";
                const string page = "1";

                var request = new RestRequest
                {
                    Resource = UriPathForGetCategoryTagList,
                    Method = Method.Get,
                };

                // These three are added with RestSharp's AddParameter, whose third argument is the
                // encode flag, rather than through AddParameterIfNotNull as the other methods do.
                request.AddParameter("per_page", per_page, true);
                request.AddParameter("page", page, true);
                request.AddParameter("parent_id", parent_id, true);

                return Execute<CategoryTagsResponceContent>(request, null, true);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while getting category tags: {exception.Message}");
                return new RestResponse<CategoryTagsResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        public RestResponse<UserTags> GetUserTags(string userPhone, List<string> tags = null)
        {
            // Wraps the phone string as a UserIdParam.UserPhone identifier and delegates, so error
            // handling comes from the overload below.
            return GetUserTags(new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, userPhone), tags);
        }

        public RestResponse<UserTags> GetUserTags(KeyValuePair<UserIdParam, object> userIdParam, List<string> tags = null)
        {
            try
            {
                // Unlike AddUserTags and RemoveUserTags, the tags argument is passed as the list
                // object itself, not joined into a comma-separated string; it defaults to null.
                var request = new RestRequest
                {
                    Resource = UriPathForGetTagList,
                    Method = Method.Get,
                }
                .AddParameterIfNotNull(userIdParam)
                .AddParameterIfNotNull("tags", tags);

                return Execute<UserTags>(request);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while getting user tags: {exception.Message}");
                return new RestResponse<UserTags>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        public RestResponse<ActionsBalance> GetUserActionsBalance(KeyValuePair<UserIdParam, object> userIdParam)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForGetActionsBalance,
                    Method = Method.Get,
                }
                .AddParameterIfNotNull(userIdParam);
                
                // Passes a null time span with true, the same arguments as GetCategoryTags and
                // GetMarketingActions.
                return Execute<ActionsBalance>(request, null, true);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while getting the user's share balance: {exception.Message}");
                return new RestResponse<ActionsBalance>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }

        public RestResponse<UserAttributes> GetUserAttributes(KeyValuePair<UserIdParam, object> userIdParam)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForGetUserAttributes,
                    Method = Method.Get,
                }
                .AddParameterIfNotNull(userIdParam);

                // The 20-second time span here sits between the null used by the balance lookup
                // and the 15 minutes used for the categories list.
                return Execute<UserAttributes>(request, TimeSpan.FromSeconds(20), true);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while getting user attributes: {exception.Message}");
                return new RestResponse<UserAttributes>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        public RestResponse AddCustomVar(KeyValuePair<UserIdParam, object> userIdParam, string key, string value)
        {
            try
            {
                // Builds a one-entry JSON object from the key and value, e.g. key "color" and
                // value "red" give {"color":"red"}, sent as the vars parameter. A null key makes
                // the dictionary initializer throw ArgumentNullException, which is caught below.
                var customVarsJson = JsonConvert.SerializeObject(new Dictionary<string, string>() { { key, value } });
                
                var request = new RestRequest
                {
                    Resource = UriPathForAddCustomVars,
                    Method = Method.Get,
                }
                .AddParameterIfNotNull(userIdParam);

                request.AddParameter("vars", customVarsJson, true);

                // Uses the non-generic SafeExecute, so no response content type is given, unlike
                // the Execute<T> calls elsewhere in this class; no timeout is set on the request.
                return SafeExecute(request);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while set user's custom var: {exception.Message}");
                return new RestResponse
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        public RestResponse DeleteCustomVar(KeyValuePair<UserIdParam, object> userIdParam, string name)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForDeleteCustomVars,
                    Method = Method.Get,
                }
                .AddParameterIfNotNull(userIdParam);

                // Only the variable name is needed to delete it, added directly with the encode
                // flag set rather than through AddParameterIfNotNull.
                request.AddParameter("name", name, true);

                return SafeExecute(request);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while delete user's custom var: {exception.Message}");
                return new RestResponse
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
        
        public RestResponse<MarketingActions> GetMarketingActions(KeyValuePair<UserIdParam, object> userIdParam)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForMarketingActions,
                    Method = Method.Get,
                }
                .AddParameterIfNotNull(userIdParam);

                // Same Execute arguments as GetUserActionsBalance: a null time span with true.
                return Execute<MarketingActions>(request, null, true);
            }
            catch (Exception exception)
            {
                Logger.WriteExceptionToLog(exception, $"An error occurred while getting user shares: {exception.Message}");
                return new RestResponse<MarketingActions>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message,
                };
            }
        }
    }
}
