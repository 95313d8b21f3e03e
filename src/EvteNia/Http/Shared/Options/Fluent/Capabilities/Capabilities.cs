/*
 * Capability interfaces for HTTP client builders, each adding one chainable option: base URL
 * environment variable, basic or bearer auth, custom headers, camel-case aliases, error handling,
 * retries, sync methods or timeouts. Each constrains TBuilder to itself, so a method returns the
 * concrete builder type. One builder can therefore implement several capabilities and keep
 * chaining through all of them. Status-code error handling is set inside WithErrorHandling's
 * callback through IErrorHandlingBuilder.
 */
using System;

namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

public interface IErrorHandlingBuilder
{
    IErrorHandlingBuilder ReturnNullFor(params int[] statusCodes);
    IErrorHandlingBuilder ReturnErrorFor(params int[] statusCodes);
    IErrorHandlingBuilder ThrowFor(params int[] statusCodes);
}

public interface ISupportsBaseUrlEnvVar<TBuilder> where TBuilder : ISupportsBaseUrlEnvVar<TBuilder>
{
    TBuilder WithBaseUrlEnvVar(string envVarName = "API_BASE_URL");
}

public interface ISupportsBasicAuth<TBuilder> where TBuilder : ISupportsBasicAuth<TBuilder>
{
    /// <summary>
    /// Credentials are given as environment variable names, never as the values themselves.
    /// </summary>
    TBuilder WithBasicAuth(string usernameEnvVar = "API_USERNAME", string passwordEnvVar = "API_PASSWORD");
}

public interface ISupportsBearerAuth<TBuilder> where TBuilder : ISupportsBearerAuth<TBuilder>
{
    TBuilder WithBearerAuth(string envVarName = "API_TOKEN");
    /// <summary>
    /// This overload also names the header that carries the token.
    /// </summary>
    TBuilder WithBearerAuth(string envVarName, string headerName);
}

public interface ISupportsCamelCaseAliases<TBuilder> where TBuilder : ISupportsCamelCaseAliases<TBuilder>
{
    TBuilder WithCamelCaseAliases();
}

public interface ISupportsCustomHeaders<TBuilder> where TBuilder : ISupportsCustomHeaders<TBuilder>
{
    TBuilder WithCustomHeader(string headerName, string envVarName);
}

public interface ISupportsErrorHandling<TBuilder> where TBuilder : ISupportsErrorHandling<TBuilder>
{
    TBuilder WithErrorHandling();
    TBuilder WithErrorHandling(Action<IErrorHandlingBuilder> configure);
}

public interface ISupportsRetries<TBuilder> where TBuilder : ISupportsRetries<TBuilder>
{
    TBuilder WithRetries();
    TBuilder WithRetries(int maxAttempts);
    /// <summary>
    /// Delays are in seconds; retryStatusCodes is params, so it may be left empty.
    /// </summary>
    TBuilder WithRetries(int maxAttempts, double baseDelaySeconds, double maxDelaySeconds, params int[] retryStatusCodes);
}

public interface ISupportsSyncMethods<TBuilder> where TBuilder : ISupportsSyncMethods<TBuilder>
{
    TBuilder WithSyncMethods();
}

public interface ISupportsTimeout<TBuilder> where TBuilder : ISupportsTimeout<TBuilder>
{
    TBuilder WithTimeout(double seconds);
    /// <summary>
    /// Unlike the single-value overload, this one takes separate nullable connect, read, write and
    /// pool values.
    /// </summary>
    TBuilder WithTimeout(double? connect, double? read, double? write = null, double? pool = null);
}
