/*
 * Read-only data given to OpenAPI filters: a header's name, whether it is required, and its
 * operation; or an operation's method, id, path and tag.
 */
namespace EvteNia.OpenApi.Models;

public interface IHeaderFilterContext
{
    string HeaderName { get; }
    bool IsRequired { get; }
    string? ServiceName { get; }
    string HttpMethod { get; }
    string OperationId { get; }
}

public interface IOperationContext
{
    string HttpMethod { get; }
    string OperationId { get; }
    string Path { get; }
    string ServiceTag { get; }
}
