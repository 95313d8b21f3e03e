/*
 * Fluent builder that writes each configuration choice straight into one settings object and
 * returns itself so calls chain. Each call overwrites what an earlier call set for the same
 * setting, so calling a timeout or retry method twice keeps only the last call. Custom headers are
 * the exception and accumulate.
 */
using System;
using System.Collections.Generic;
using ClientGenerator.Models;
using EvteNia.Http.Shared;
using EvteNia.Http.Shared.Options.Fluent.Capabilities;
using EvteNia.Python.Http.Shared.Options.Fluent;

namespace ClientGenerator;

/// <summary>
/// FastAPI specific options builder that implements fluent API.
/// </summary>
/// <param name="options">The client settings instance.</param>
internal class PythonOptionsBuilder(ClientSettings options) : IPythonOptionsBuilder
{
    /// <summary>
    /// A null settings object throws when the builder is constructed.
    /// </summary>
    private readonly ClientSettings _options = options ?? throw new ArgumentNullException(nameof(options));

    public IPythonOptionsBuilder WithMethodNames(Func<IMethodNameContext, string> methodNamesRule)
    {
        _options.MethodNameRule = methodNamesRule;
        return this;
    }

    public IPythonOptionsBuilder WithDocumentation()
    {
        // Only switches documentation on; the builder has no call that turns it off.
        _options.SetDocumentationEnabled(true);
        return this;
    }

    public IPythonOptionsBuilder WithOptionsObjectThreshold(int threshold)
    {
        _options.SetOptionsObjectThreshold(threshold);
        return this;
    }

    public IPythonOptionsBuilder WithTimeout(double seconds)
    {
        // Replaces the whole timeout object, so per-phase values from the other overload are
        // dropped.
        _options.Timeouts = new TimeoutSettings { Timeout = seconds };
        return this;
    }

    public IPythonOptionsBuilder WithTimeout(double? connect, double? read, double? write = null, double? pool = null)
    {
        // Write and pool default to null, and each phase passed as null is stored as null in the
        // new object.
        _options.Timeouts = new TimeoutSettings
        { 
            ConnectTimeout = connect, 
            ReadTimeout = read,
            WriteTimeout = write,
            PoolTimeout = pool
        };
        return this;
    }

    public IPythonOptionsBuilder WithErrorHandling()
    {
        // The parameterless form stores a policy that throws on failed responses.
        _options.ErrorHandlers = new ErrorHandlingPolicy { FailedResponseHandling = ErrorHandlingMode.Throw };
        return this;
    }

    public IPythonOptionsBuilder WithErrorHandling(Action<IErrorHandlingBuilder> configure)
    {
        // The callback configures a fresh builder, and the built policy replaces any earlier one.
        var builder = new ErrorHandlingBuilder();
        configure(builder);
        _options.ErrorHandlers = builder.Build();
        return this;
    }

    public IPythonOptionsBuilder WithBaseUrlEnvVar(string envVarName = "API_BASE_URL")
    {
        _options.BaseUrlEnvVar = envVarName;
        return this;
    }

    public IPythonOptionsBuilder WithBearerAuth(string envVarName = "API_TOKEN")
    {
        // Leaves any header name set earlier unchanged; the two-argument overload also sets it.
        _options.BearerTokenEnvVar = envVarName;
        return this;
    }

    public IPythonOptionsBuilder WithBearerAuth(string envVarName, string headerName)
    {
        _options.BearerTokenEnvVar = envVarName;
        _options.AuthHeaderName = headerName;
        return this;
    }

    public IPythonOptionsBuilder WithBasicAuth(string usernameEnvVar = "API_USERNAME", string passwordEnvVar = "API_PASSWORD")
    {
        _options.UsernameEnvVar = usernameEnvVar;
        _options.PasswordEnvVar = passwordEnvVar;
        return this;
    }

    public IPythonOptionsBuilder WithRetries() // Defaults handled in model
    {
        _options.RetryPolicy = new RetryConfig();
        return this;
    }

    public IPythonOptionsBuilder WithRetries(int maxAttempts)
    {
        _options.RetryPolicy = new RetryConfig { MaxAttempts = maxAttempts };
        return this;
    }

    public IPythonOptionsBuilder WithRetries(int maxAttempts, double baseDelaySeconds, double maxDelaySeconds, params int[] retryStatusCodes)
    {
        // With no status codes given, 429 and 503 are used, so WithRetries(5, 0.5, 10) retries on
        // those two codes. Codes that are given are copied into a new list.
        _options.RetryPolicy = new RetryConfig
        {
            MaxAttempts = maxAttempts,
            BaseDelaySeconds = baseDelaySeconds,
            MaxDelaySeconds = maxDelaySeconds,
            RetryStatusCodes = retryStatusCodes.Length == 0 ? new List<int> { 429, 503 } : new List<int>(retryStatusCodes)
        };
        return this;
    }

    public IPythonOptionsBuilder WithSyncMethods()
    {
        _options.SyncMethods = true;
        return this;
    }

    public IPythonOptionsBuilder WithCamelCaseAliases()
    {
        _options.CamelCaseAliases = true;
        return this;
    }

    public IPythonOptionsBuilder WithCustomHeader(string headerName, string envVarName)
    {
        // The header map is created on first use. Repeating a header name replaces its environment
        // variable name, and keys match case-sensitively under the dictionary's default comparer.
        if (_options.HeaderOverrides == null)
            _options.HeaderOverrides = new Dictionary<string, string>();

        _options.HeaderOverrides[headerName] = envVarName;
        return this;
    }
}
