/*
 * Carries an operation's path and query parameters together with flags that say whether each kind
 * is present. The flags are separate fields and are not derived from the lists, so whoever fills
 * the group must keep the flags and lists in step.
 */
using System.Collections.Generic;
using ClientGenerator.Models;

namespace ClientGenerator.Core;

/// <summary>
/// Groups the path and query parameters of an operation.
/// </summary>
internal class ParameterGroup
{
    private bool _hasPathParameters;
    /// <summary>
    /// Lists start empty rather than null. Setters store the caller's list itself, so later changes
    /// made on either side are shared.
    /// </summary>
    private List<ParameterModel> _pathParameters = new List<ParameterModel>();
    private List<ParameterModel> _queryParameters = new List<ParameterModel>();
    private bool _hasQueryParameters;

    public bool GetHasPathParameters()
    {
        return _hasPathParameters;
    }

    public void SetHasPathParameters(bool value)
    {
        _hasPathParameters = value;
    }

    public List<ParameterModel> GetPathParameters()
    {
        return _pathParameters;
    }

    public void SetPathParameters(List<ParameterModel> parameters)
    {
        _pathParameters = parameters;
    }

    public List<ParameterModel> GetQueryParameters()
    {
        return _queryParameters;
    }

    public void SetQueryParameters(List<ParameterModel> parameters)
    {
        _queryParameters = parameters;
    }

    public bool GetHasQueryParameters()
    {
        return _hasQueryParameters;
    }

    public void SetHasQueryParameters(bool value)
    {
        _hasQueryParameters = value;
    }

    public ParameterModel? DefaultParameter { get; set; }
}
