#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;

namespace Clients.SailPlay.ResponceContent;

public class LoginResponceContent : BaseSailPlayResponceContent
{
    /// <summary>
    /// Токен, которым подписываются все следующие запросы
    /// </summary>
    [JsonProperty("token")]
    public string? Token { get; set; }
}
