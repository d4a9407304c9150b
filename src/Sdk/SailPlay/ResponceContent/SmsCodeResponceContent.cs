/*
 * Deserializes an answer that carries the sent SMS code next to the common status and message.
 */
#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;

namespace Clients.SailPlay.ResponceContent;

public class SmsCodeResponceContent : BaseSailPlayResponceContent
{
    /// <summary>
    /// Отправленный код
    /// </summary>
    [JsonProperty("sms_code")]
    public string? SmsCode { get; set; }
}
