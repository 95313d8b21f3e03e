/*
 * Holds the options that shape the generated Python client. Each writer reads a different subset:
 * the exception-handler writer uses ErrorHandlers and IsAsync, and the retry writer uses
 * RetryPolicy and IsAsync.
 */
using System.Collections.Generic;
using ClientGenerator.Core;
using ClientGenerator.Models;

namespace ClientGenerator;
/// <summary>
/// Configuration options for client code generation.
/// </summary>
internal class ClientSettings : GeneratorOptions
{
    public string HttpLibrary { get; set; } = "httpx";

    /// <summary>
    /// Use async HTTP client.
    /// </summary>
    public bool IsAsync { get; set; } = true;

    public bool SyncMethods { get; set; }

    public ClientMode Mode { get; set; }

    public string? BaseUrlEnvVar { get; set; }

    public TimeoutSettings Timeouts { get; set; }

    /// <summary>
    /// When null, WriteExecuteRequest emits nothing, so the generated client gets no
    /// _execute_request method.
    /// </summary>
    public ErrorHandlingPolicy? ErrorHandlers { get; set; }

    public string? BearerTokenEnvVar { get; set; }

    public string AuthHeaderName { get; set; } = "Authorization";

    /// <summary>
    /// When null or not enabled, WriteExecuteWithRetry returns an empty string and no retry helper
    /// is generated.
    /// </summary>
    public RetryConfig? RetryPolicy { get; set; }

    public string? UsernameEnvVar { get; set; }

    public string? PasswordEnvVar { get; set; }

    public bool CamelCaseAliases { get; set; }

    public Dictionary<string, string>? HeaderOverrides { get; set; }

    public HashSet<string>? SkippedParameters { get; set; }
}
