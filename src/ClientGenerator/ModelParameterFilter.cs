using System;
using System.Linq;
using ClientGenerator.Core;
using ClientGenerator.Models;

namespace ClientGenerator;

/// <summary>
/// Decides whether a request body or parameter refers to an API model.
/// </summary>
internal class ModelParameterFilter : BodySerializer
{
    /// <summary>
    /// Only Pydantic mode ever reports a model, since only Pydantic models need serializing. With isUpload set, upload, file and form flags and the
    /// content type are not checked, so upload bodies can still count as models.
    /// </summary>
    public bool IsModelParameter(ClientSettings options, ParameterDescriptor body, bool isUpload = false)
    {
        if (options.Mode != ClientMode.Pydantic)
        {
            return false;
        }

        if (!isUpload)
        {
            if (body.IsUpload || body.IsFile || body.IsForm)
            {
                return false;
            }
        }

        if (body.IsBytes || body.IsBytes || body.IsDict)
        {
            return false;
        }

        // A missing content type passes; any other type must contain "json", so "application/json"
        // passes and "text/plain" does not.
        if (!isUpload && !string.IsNullOrEmpty(body.ContentType) && !body.ContentType.Contains("json"))
        {
            return false;
        }

        // Python builtin types are never models
        if (!string.IsNullOrEmpty(body.ModelName))
        {
            var normalized = body.ModelName.ToLowerInvariant();
            // Comparison is case-insensitive, so "String" and "List[int]" are treated as builtins
            // too. Unlike the overload below, "bytes" is not in this list.
            if (normalized == "str" || normalized == "string" || normalized == "int" ||
                normalized == "integer" || normalized == "float" || normalized == "number" ||
                normalized == "bool" || normalized == "boolean" ||
                normalized.StartsWith("list[") || normalized.StartsWith("dict["))
            {
                return false;
            }
            return true; // Non-primitive ModelName = likely a BaseModel from API
        }
        return false;
    }

    /// <summary>
    /// Applies no mode, upload or content-type checks; only the kind flags and the model name
    /// decide.
    /// </summary>
    public bool IsModelParameter(ParameterDescriptor parameter)
    {
        if (parameter.IsBytes || parameter.IsBytes || parameter.IsDict)
        {
            return false;
        }

        // Python builtin types are never models
        if (!string.IsNullOrEmpty(parameter.ModelName))
        {
            var normalized = parameter.ModelName.ToLowerInvariant();
            if (normalized == "str" || normalized == "string" || normalized == "int" ||
                normalized == "integer" || normalized == "float" || normalized == "number" ||
                normalized == "bool" || normalized == "boolean" || normalized == "bytes" ||
                normalized.StartsWith("list[") || normalized.StartsWith("dict["))
            {
                return false;
            }
            return true;
        }
        return false;
    }
}
