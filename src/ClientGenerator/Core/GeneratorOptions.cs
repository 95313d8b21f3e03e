/*
 * Holds the mutable settings that one generator run reads, each through a getter and setter pair
 * or an auto-property. Setters store values as given with no checks, so a null name or a negative
 * threshold is kept unchanged.
 */
using System;
using EvteNia.Http.Shared;

namespace ClientGenerator.Core;

/// <summary>
/// Base settings shared by the client generators.
/// </summary>
internal class GeneratorOptions
{
    /// <summary>
    /// Defaults apply until a setter runs: base URL name "BASE_URL", documentation off, threshold
    /// 4, sync methods off, service name "service".
    /// </summary>
    private string _baseUrl = "BASE_URL";
    private bool _documentationEnabled;
    private int _optionsObjectThreshold = 4;
    private bool _syncMethodsEnabled;
    private string _defaultServiceName = "service";

    public string GetBaseUrl()
    {
        return _baseUrl;
    }

    public void SetBaseUrl(string baseUrl)
    {
        _baseUrl = baseUrl;
    }

    /// <summary>
    /// Custom naming rule. It receives a context carrying the operation, the service class, all of
    /// the service's operations and the default method name, and returns the name to use.
    /// </summary>
    public Func<IMethodNameContext, string>? MethodNameRule { get; set; }

    public bool GetDocumentationEnabled()
    {
        return _documentationEnabled;
    }

    public void SetDocumentationEnabled(bool enabled)
    {
        _documentationEnabled = enabled;
    }

    public int GetOptionsObjectThreshold()
    {
        return _optionsObjectThreshold;
    }

    public void SetOptionsObjectThreshold(int threshold)
    {
        _optionsObjectThreshold = threshold;
    }

    /// <summary>
    /// Generic wrapper name for documented return types, so "Promise" renders "Promise&lt;Pet&gt;".
    /// A blank value counts as no wrapper.
    /// </summary>
    public string? ResponseWrapper { get; set; }

    public bool GetSyncMethodsEnabled()
    {
        return _syncMethodsEnabled;
    }

    public void SetSyncMethodsEnabled(bool enabled)
    {
        _syncMethodsEnabled = enabled;
    }

    public string? ClientClassName { get; set; }

    public string GetDefaultServiceName()
    {
        return _defaultServiceName;
    }

    public void SetDefaultServiceName(string serviceName)
    {
        _defaultServiceName = serviceName;
    }
}
