/*
 * Departments list reply: the shared base response fields plus the departments array.
 */
#nullable enable
using Clients.SailPlay.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.Models.Department;

public class DepartmentResponse : BaseSailPlayResponceContent
{
    [JsonProperty("departments")]
    public List<Department>? Departments { get; set; }
}
