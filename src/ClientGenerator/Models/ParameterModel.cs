using ClientGenerator.Core;

namespace ClientGenerator.Models;

/// <summary>
/// One parameter of an operation. Name is the name in the specification, SanitizedName the Python
/// name, and Type its type.
/// </summary>
internal class ParameterModel
{
    public string Name { get; set; }

    public string? SanitizedName { get; set; }

    public ParameterLocation Location { get; set; }

    public bool IsRequired { get; set; }

    /// <summary>
    /// True for array parameters, whose query values are sent as a list.
    /// </summary>
    public bool IsList { get; set; }

    public string? Description { get; set; }

    public ResponseTypeInfo? Type { get; set; }
}
