#nullable enable
using Newtonsoft.Json;

namespace Clients.SailPlay.Params;

/// <summary>
/// Параметры добавления тегов: контроль доступа по торговой точке
/// </summary>
public class AddTagsParams
{
    [JsonProperty("store_department_id")]
    public string? StoreDepartmentId { get; set; }
}
