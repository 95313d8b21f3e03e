using System.Collections.Generic;

namespace ClientGenerator.Models;

/// <summary>
/// What the documentation of a service class describes.
/// </summary>
internal class ServiceInfo
{
    public string Name { get; set; }

    public string? Description { get; set; }

    public int MethodCount { get; set; }

    public List<string>? HttpMethods { get; set; }

    public bool UsesUnionTypes { get; set; }

    public bool RequiresAuthentication { get; set; }

    public bool ExtendsBaseService { get; set; }
}
