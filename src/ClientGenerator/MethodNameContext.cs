/*
 * Bundles, read-only, what a method naming rule is given: the current operation, its service
 * class, every operation of that service and the name that would be used without a rule. The
 * constructor rejects null for each argument, so a rule can read all four without checks.
 */
using System;
using System.Collections.Generic;
using EvteNia.Http.Shared;

namespace ClientGenerator;

/// <summary>
/// Context handed to a custom method naming rule.
/// </summary>
internal class MethodNameContext : IMethodNameContext
{
    public MethodNameContext(IOperationInfo currentOperation, IHttpClientClass serviceClass, IReadOnlyList<IOperationInfo> allServiceOperations, string defaultMethodName)
    {
        CurrentOperation = currentOperation ?? throw new ArgumentNullException(nameof(currentOperation));
        ServiceClass = serviceClass ?? throw new ArgumentNullException(nameof(serviceClass));
        AllServiceOperations = allServiceOperations ?? throw new ArgumentNullException(nameof(allServiceOperations));
        DefaultMethodName = defaultMethodName ?? throw new ArgumentNullException(nameof(defaultMethodName));
    }

    public IOperationInfo CurrentOperation { get; }

    public IHttpClientClass ServiceClass { get; }

    public IReadOnlyList<IOperationInfo> AllServiceOperations { get; }

    public string DefaultMethodName { get; }
}
