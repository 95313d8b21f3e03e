using System.Collections.Generic;
using ClientGenerator.Models;
using CodeGen.Support;

namespace ClientGenerator;

/// <summary>
/// One operation of the specification, as the client generators read it.
/// </summary>
internal class OperationModel
{
    /// <summary>
    /// The first tag, or null for an operation without tags.
    /// </summary>
    public string? Tag { get; set; }

    public string? OperationId { get; set; }

    public string Path { get; set; }

    public string HttpMethod { get; set; }

    public string? Summary { get; set; }

    public string? Description { get; set; }

    public bool IsDeprecated { get; set; }

    public List<ParameterModel> Parameters { get; set; } = new();

    public ParameterDescriptor? Body { get; set; }

    /// <summary>
    /// The success response, or null when the operation returns no content.
    /// </summary>
    public ResponseTypeInfo? Response { get; set; }

    /// <summary>
    /// Every generated model the operation's parameters, body and response use.
    /// </summary>
    public List<BaseServiceDeclaration> ReferencedModels { get; set; } = new();
}
