/*
 * Read-only views handed to method-naming rules: the current operation, its client class, every
 * operation of that class and the name it would get by default.
 */
using System.Collections.Generic;

namespace EvteNia.Http.Shared;

public interface IHttpClientClass
{
    string Name { get; }
}

public interface IMethodNameContext
{
    IOperationInfo CurrentOperation { get; }
    IHttpClientClass ServiceClass { get; }
    IReadOnlyList<IOperationInfo> AllServiceOperations { get; }
    string DefaultMethodName { get; }
}

public interface IOperationInfo
{
    string OperationId { get; }
    string HttpMethod { get; }
    string Summary { get; }
    string Description { get; }
}
