/*
 * Wraps four endpoints of the remote API: listing the partner's departments, adding categories,
 * and adding or editing products. Each method builds a GET request with a 20-second timeout,
 * attaches its arguments as parameters through AddParameterIfNotNull, and passes it to the Execute
 * or SafeExecute it inherits from BaseClient. Any exception raised while the request is built or
 * run is logged through WriteExceptionToLog and returned inside the response's ErrorException and
 * ErrorMessage, so callers inspect the response instead of catching.
 */
using Clients.SailPlay.Base;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using Clients.SailPlay.Models.Department;
using LazyCache;
using RestSharp;
using Serilog;
using System;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.SailPlay.Clients;

public class BasketClient : BaseClient, IBasketClient
{
    /// <summary>
    /// Relative resource paths, resolved against the client's base URL when the request is
    /// executed.
    /// </summary>
    private const string UriPathForGetDepartments = "api/v2/partners/departments/list";
    private const string UriPathForAddCategories = "api/v2/basket/categories/add";
    private const string UriPathForAddProducts = "api/v2/basket/products/add";
    private const string UriPathForEditProducts = "api/v2/basket/products/edit";

    /// <inheritdoc />
    public BasketClient(
        ILoginClient loginClient,
        SailPlayConfig sailPlayConfig,
        ILogger logger,
        IAppCache appCache,
        IRequestItemProcessingService processingService) : base(loginClient, sailPlayConfig, logger, appCache, processingService)
    {
    }

    /// <summary>
    /// Fetches the department list as DepartmentResponse; the arguments 20 and five seconds go to
    /// SafeExecute unchanged, while the other methods here call plain Execute.
    /// </summary>
    public RestResponse<DepartmentResponse> GetDepartments()
    {
        try
        {
            var request = new RestRequest
            {
                Resource = UriPathForGetDepartments,
                Method = Method.Get,
                Timeout = (int) TimeSpan.FromSeconds(20).TotalMilliseconds
            };

            return SafeExecute<DepartmentResponse>(request, 20, TimeSpan.FromSeconds(5));
        }
        catch (Exception exception)
        {
            // An AuthenticationException is logged at Information level with a fixed template;
            // anything else at Error level with its own message as the text.
            Logger.WriteExceptionToLog(exception, exception.Message);

            // The error response carries only the exception and its message, so Data is null for
            // the caller.
            return new RestResponse<DepartmentResponse>
            {
                ErrorException = exception,
                ErrorMessage = exception.Message
            };
        }
    }

    /// <summary>
    /// Добавление/редактирование категори
    /// </summary>
    /// <param name="name">Назване категории</param>
    /// <param name="sku">ID категории в POS</param>
    /// <param name="parentSku">POS id категории этого продукта</param>
    /// <returns></returns>
    public RestResponse AddCategory(string name, string sku, string? parentSku = null)
    {
        try
        {
            // Only non-null arguments become parameters: with parentSku omitted, no parent_sku is
            // sent at all. On a GET these go into the query string.
            var request = new RestRequest
                {
                    Resource = UriPathForAddCategories,
                    Method = Method.Get,
                    Timeout = (int) TimeSpan.FromSeconds(20).TotalMilliseconds
                }
                .AddParameterIfNotNull("name", name)
                .AddParameterIfNotNull("sku", sku)
                .AddParameterIfNotNull("parent_sku", parentSku);

            // The untyped response leaves the reply body for the caller to read from Content.
            return Execute(request);
        }
        catch (Exception exception)
        {
            Logger.WriteExceptionToLog(exception, exception.Message);

            return new RestResponse
            {
                ErrorException = exception,
                ErrorMessage = exception.Message
            };
        }
    }

    /// <summary>
    /// Добавление/редактирование товара
    /// </summary>
    /// <param name="name">Название товара</param>
    /// <param name="sku">ID в POS</param>
    /// <param name="categorySku">POS id категории этого продукта</param>
    /// <returns></returns>
    public RestResponse AddProduct(string name, string sku, string? categorySku = null)
    {
        try
        {
            // Sends name, sku and, when given, category_sku; EditProduct sends the same three and
            // differs only in the path.
            var request = new RestRequest
                {
                    Resource = UriPathForAddProducts,
                    Method = Method.Get,
                    Timeout = (int) TimeSpan.FromSeconds(20).TotalMilliseconds
                }
                .AddParameterIfNotNull("name", name)
                .AddParameterIfNotNull("sku", sku)
                .AddParameterIfNotNull("category_sku", categorySku);

            return Execute(request);
        }
        catch (Exception exception)
        {
            Logger.WriteExceptionToLog(exception, exception.Message);

            return new RestResponse
            {
                ErrorException = exception,
                ErrorMessage = exception.Message
            };
        }
    }

    /// <summary>
    /// Редактирование товара
    /// </summary>
    /// <param name="name">Название товара</param>
    /// <param name="sku">ID в POS</param>
    /// <param name="categorySku">POS id категории этого продукта</param>
    /// <returns></returns>
    public RestResponse EditProduct(string name, string sku, string? categorySku = null)
    {
        try
        {
            // Same parameter rules as AddProduct: a null categorySku sends no category_sku
            // parameter.
            var request = new RestRequest
                {
                    Resource = UriPathForEditProducts,
                    Method = Method.Get,
                    Timeout = (int) TimeSpan.FromSeconds(20).TotalMilliseconds
                }
                .AddParameterIfNotNull("name", name)
                .AddParameterIfNotNull("sku", sku)
                .AddParameterIfNotNull("category_sku", categorySku);

            return Execute(request);
        }
        catch (Exception exception)
        {
            Logger.WriteExceptionToLog(exception, exception.Message);

            return new RestResponse
            {
                ErrorException = exception,
                ErrorMessage = exception.Message
            };
        }
    }
}
