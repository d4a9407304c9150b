/*
 * Declares catalogue operations: reading departments, adding categories and adding or editing
 * products, each identified by sku.
 */
#nullable enable
using Clients.SailPlay.Models.Department;
using RestSharp;

namespace Clients.SailPlay.Interfaces;

public interface IBasketClient
{
    RestResponse<DepartmentResponse> GetDepartments();

    /// <summary>
    /// Only GetDepartments returns typed data; the category and product calls return untyped
    /// responses.
    /// </summary>
    RestResponse AddCategory(string name, string sku, string? parentSku = null);

    RestResponse AddProduct(string name, string sku, string? categorySku = null);

    RestResponse EditProduct(string name, string sku, string? categorySku = null);
}
