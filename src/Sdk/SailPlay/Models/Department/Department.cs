/*
 * Models one department from the departments list as Newtonsoft.Json reads it, with its id, key,
 * name and a list of name/value attributes; every property is nullable, so fields missing from the
 * JSON stay null.
 */
#nullable enable
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.SailPlay.Models.Department;

public class Department
{
    [JsonProperty("id")]
    public string? Id { get; set; }

    /// <summary>
    /// Техническое имя
    /// </summary>
    [JsonProperty("key")]
    public string? Key { get; set; }
    
    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("attributes")]
    public List<DepartmentAttribute>? Attributes { get; set; }
}

public class DepartmentAttribute
{
    [JsonProperty("id")]
    public string? Id { get; set; }

    [JsonProperty("attribute_name")]
    public string? AttributeName { get; set; }
    
    [JsonProperty("attribute_value")]
    public string? AttributeValue { get; set; }
}
