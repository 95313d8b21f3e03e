/*
 * Copies an operation model's identifier, HTTP method, summary and description into a read-only
 * object for naming rules. Null text becomes an empty string, so a rule never sees null here.
 */
using System;
using ClientGenerator.Models;
using EvteNia.Http.Shared;

namespace ClientGenerator;

/// <summary>
/// Operation details exposed to custom method naming rules.
/// </summary>
internal class OperationInfo : IOperationInfo
{
    public OperationInfo(OperationModel operation)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        OperationId = operation.OperationId ?? string.Empty;
        HttpMethod = NormalizeHttpMethod(operation.HttpMethod);
        Summary = operation.Summary ?? string.Empty;
        Description = operation.Description ?? string.Empty;
    }

    public string OperationId { get; }

    public string HttpMethod { get; }

    public string Summary { get; }

    public string Description { get; }

    private static string NormalizeHttpMethod(string? method)
    {
        // Matching is case-insensitive and returns the uppercase verb. A null or unlisted method,
        // such as "connect", falls back to "GET".
        return method?.ToUpperInvariant() switch
        {
            "GET" => "GET",
            "POST" => "POST",
            "PUT" => "PUT",
            "DELETE" => "DELETE",
            "PATCH" => "PATCH",
            "HEAD" => "HEAD",
            "OPTIONS" => "OPTIONS",
            "TRACE" => "TRACE",
            _ => "GET"
        };
    }
}
