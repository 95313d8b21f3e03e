using System.Collections.Generic;

namespace ClientGenerator.Models;

/// <summary>
/// Answers what an operation returns: nothing, a model, a list of models or another type.
/// </summary>
internal class ReturnTypeResolver
{
    public bool IsVoidResponse(OperationModel operation)
    {
        return operation.Response == null;
    }

    public bool IsListResponse(OperationModel operation)
    {
        return operation.Response?.IsList ?? false;
    }

    /// <summary>
    /// "None" for no response, otherwise the "$returnType" placeholder.
    /// </summary>
    public string GetReturnTypeName(OperationModel operation)
    {
        return IsVoidResponse(operation) ? "None" : "$returnType";
    }

    /// <summary>
    /// The model name for a model or a list of models; null for every other response and for
    /// models whose name is skipped.
    /// </summary>
    public string? GetTypeName(OperationModel operation, HashSet<string>? skippedTypes)
    {
        var response = operation.Response;
        if (response?.Model == null || (response.TypeName != null && !response.IsList))
        {
            return null;
        }

        return skippedTypes != null && skippedTypes.Contains(response.Model.Name) ? null : response.Model.Name;
    }
}
