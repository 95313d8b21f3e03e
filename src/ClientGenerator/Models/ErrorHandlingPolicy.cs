using System.Collections.Generic;

namespace ClientGenerator.Models;

internal enum ErrorHandlingMode
{
    Throw
}

/// <summary>
/// What the generated client does with a failed response of a listed status code.
/// </summary>
internal enum StatusAction
{
    Ignore,
    Json,
    Raise
}

internal class ErrorHandlingPolicy
{
    public ErrorHandlingMode FailedResponseHandling { get; set; }

    public Dictionary<int, StatusAction> StatusActions { get; } = new();
}
