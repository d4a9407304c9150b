using Clients.SailPlay.ResponceContent;
using RestSharp;

namespace Clients.SailPlay.Interfaces;

/// <summary>
/// Авторизация в SailPlay, общая для клиентов всех разделов
/// </summary>
public interface ILoginClient
{
    /// <summary>
    /// Client that carries the monitoring handler
    /// </summary>
    RestClient RestClient { get; }

    /// <summary>
    /// Token of the store department, cached
    /// </summary>
    RestResponse<LoginResponceContent> Login();
}
