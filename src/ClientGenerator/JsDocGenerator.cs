using System;
using System.Linq;
using System.Text;
using ClientGenerator.Core;
using ClientGenerator.Models;

namespace ClientGenerator;

/// <summary>
/// Writes documentation comments for generated services and operations.
/// </summary>
internal class JsDocGenerator : IDocumentationGenerator
{
    private readonly IMetadataProvider _metadataProvider;

    /// <summary>
    /// The metadata provider is required, and a null argument throws at construction.
    /// </summary>
    public JsDocGenerator(IMetadataProvider metadataProvider)
    {
        _metadataProvider = metadataProvider ?? throw new ArgumentNullException(nameof(metadataProvider));
    }

    public virtual string BuildOperationDoc(OperationModel operation, GeneratorOptions options, CodeContext context)
    {
        // Returns an empty string for a null operation or when documentation is off. The context
        // is read only when the operation has parameters.
        if (operation == null || !options.GetDocumentationEnabled())
        {
            return "";
        }

        var doc = new StringBuilder();
        doc.AppendLine("/**");

        var summary = BuildSummaryDoc(operation);
        doc.AppendLine(" * " + summary);

        if (operation.Parameters != null && operation.Parameters.Any())
        {
            doc.AppendLine(" *");
            // With an options object, the lines come from the context's query parameters written
            // as "options.name", not from operation.Parameters.
            if (context.UsesOptionsObject)
            {
                AppendQueryParameterDocs(doc, context);
            }
            else
            {
                foreach (var parameter in operation.Parameters)
                {
                    var parameterDoc = BuildParameterDoc(parameter);
                    doc.AppendLine(" * " + parameterDoc);
                }
            }
        }

        // The returns line is written whether or not there are parameters.
        doc.AppendLine(" *");
        var returnsDoc = BuildReturnsDoc(operation, options);
        doc.AppendLine(" * " + returnsDoc);

        // Deprecated operations get a blank line, then a bare @deprecated tag just before the
        // closing line.
        if (operation.IsDeprecated)
        {
            doc.AppendLine(" *");
            doc.AppendLine(" * @deprecated");
        }

        doc.Append(" */");
        return doc.ToString();
    }

    public virtual string BuildServiceDoc(ServiceInfo service, GeneratorOptions options, string? frameworkSpecificInfo = null)
    {
        if (service == null)
        {
            return "";
        }

        var doc = new StringBuilder();
        doc.AppendLine("/**");

        // Without a description, a service named "Pets" gets "Service for Pets operations".
        var description = !string.IsNullOrWhiteSpace(service.Description)
            ? EscapeComment(service.Description)
            : "Service for " + service.Name + " operations";
        doc.AppendLine(" * " + description);
        doc.AppendLine(" *");
        doc.AppendLine($" * This service provides {service.MethodCount} method(s) for interacting with {service.Name} endpoints.");

        // Each feature flag adds one fixed sentence. HTTP methods are listed comma-separated in
        // the collection's order.
        if (service.UsesUnionTypes)
        {
            doc.AppendLine(" * Uses union types for enhanced type safety.");
        }

        if (service.RequiresAuthentication)
        {
            doc.AppendLine(" * Requires authentication for API access.");
        }

        if (service.HttpMethods != null && service.HttpMethods.Any())
        {
            var methods = string.Join(", ", service.HttpMethods);
            doc.AppendLine(" * Supports HTTP methods: " + methods);
        }

        if (service.ExtendsBaseService)
        {
            doc.AppendLine(" *");
            doc.AppendLine(" * Extends BaseApiService for common functionality including:");
            doc.AppendLine(" * - Error handling and retry logic");
            doc.AppendLine(" * - URL building utilities");
            doc.AppendLine(" * - Parameter and header management");
        }

        if (!string.IsNullOrWhiteSpace(frameworkSpecificInfo))
        {
            doc.AppendLine(" *");
            // Splitting on both newline and carriage return with empty entries dropped keeps CRLF
            // text from producing blank " * " lines.
            foreach (var line in frameworkSpecificInfo!.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                doc.AppendLine(" * " + line);
            }
        }

        doc.Append(" */");
        return doc.ToString();
    }

    public virtual string BuildParameterDoc(ParameterModel parameter)
    {
        if (parameter == null)
        {
            return "";
        }

        // Example: Name "user_id", no sanitized name, no type, not required and Path location give
        // "@param {any} userId (optional) Path parameter for user_id".
        var name = !string.IsNullOrEmpty(parameter.SanitizedName) ? parameter.SanitizedName : ToCamelCase(parameter.Name);
        var typeName = ParameterTypeName(parameter);
        var description = DescribeParameter(parameter);
        var optional = parameter.IsRequired ? "" : " (optional)";
        return "@param {" + typeName + "} " + name + optional + " " + description;
    }

    public virtual string BuildReturnsDoc(OperationModel operation, GeneratorOptions options)
    {
        var wrapper = options.ResponseWrapper;

        // An empty or all-space wrapper counts as none, here as further down.
        if (operation?.Response == null)
        {
            // A missing response, or a null operation, still yields a returns line: either
            // "@returns {any} The API response" or the wrapper form.
            if (string.IsNullOrWhiteSpace(wrapper))
            {
                return "@returns {any} The API response";
            }
            return "@returns {" + wrapper + "<any>} " + wrapper + " with the API response";
        }

        // Example: wrapper "Promise" and a GET on "/pets/{petId}" whose response has TypeName
        // "Pet" and no schema, model or CLR type give "@returns {Promise<Pet>} Promise containing
        // the retrieved petId data".
        var typeName = ResponseTypeName(operation.Response);
        var description = BuildReturnsDescription(operation, wrapper);

        if (!string.IsNullOrWhiteSpace(wrapper))
        {
            return "@returns {" + wrapper + "<" + typeName + ">} " + description;
        }

        return "@returns {" + typeName + "} " + description;
    }

    protected virtual void AppendQueryParameterDocs(StringBuilder doc, CodeContext context)
    {
        // The header line is fixed text. Each query parameter then gets its own line under the
        // "options." prefix.
        doc.AppendLine(" * @param {object} options (optional) Query parameters");

        foreach (var parameter in context.QueryParameters)
        {
            var typeName = ParameterTypeName(parameter);
            var description = DescribeParameter(parameter);
            var optional = parameter.IsRequired ? "" : " (optional)";
            var name = !string.IsNullOrEmpty(parameter.SanitizedName) ? parameter.SanitizedName : ToCamelCase(parameter.Name);
            doc.AppendLine(" * @param {" + typeName + "} options." + name + optional + " " + description);
        }
    }

    protected virtual string BuildSummaryDoc(OperationModel operation)
    {
        var summary = new StringBuilder();

        // Summary wins, then description, then text built from the HTTP method and the last path
        // segment.
        if (!string.IsNullOrWhiteSpace(operation.Summary))
        {
            summary.Append(EscapeComment(operation.Summary));
            // A differing description becomes a second paragraph. The caller prefixes only the
            // first line, so the extra lines carry their own " * ".
            if (!string.IsNullOrWhiteSpace(operation.Description) && operation.Description != operation.Summary)
            {
                summary.AppendLine();
                summary.Append(" *");
                summary.AppendLine();
                summary.Append(" * " + EscapeComment(operation.Description));
            }
            return summary.ToString();
        }

        if (!string.IsNullOrWhiteSpace(operation.Description))
        {
            return EscapeComment(operation.Description);
        }

        // Example: HttpMethod "get" on "/pets" gives "Retrieves pets data from the API", and a
        // null method gives "Performs REQUEST operation on pets via the API".
        var method = operation.HttpMethod?.ToUpperInvariant() ?? "REQUEST";
        var resource = ResourceNameFromPath(operation.Path);

        var text = method switch
        {
            "GET" => "Retrieves " + resource + " data from the API",
            "POST" => "Creates a new " + resource + " via the API",
            "PUT" => "Updates an existing " + resource + " via the API",
            "PATCH" => "Partially updates an existing " + resource + " via the API",
            "DELETE" => "Deletes an existing " + resource + " via the API",
            _ => "Performs " + method + " operation on " + resource + " via the API"
        };

        return EscapeComment(text);
    }

    protected virtual string DescribeParameter(ParameterModel parameter)
    {
        // A blank description is replaced by one that names the location and the raw parameter
        // name, and both kinds of description are escaped.
        var description = !string.IsNullOrWhiteSpace(parameter.Description)
            ? parameter.Description
            : parameter.Location switch
            {
                ParameterLocation.Path => "Path parameter for " + parameter.Name,
                ParameterLocation.Query => "Query parameter for " + parameter.Name,
                ParameterLocation.Header => "Header parameter for " + parameter.Name,
                ParameterLocation.Body => "Request body parameter for " + parameter.Name,
                _ => "Parameter for " + parameter.Name
            };

        return EscapeComment(description);
    }

    protected virtual string BuildReturnsDescription(OperationModel operation, string? returnTypeWrapper)
    {
        var method = operation.HttpMethod?.ToUpperInvariant() ?? "REQUEST";
        var resource = ResourceNameFromPath(operation.Path);
        // Without a wrapper the prose still says "Result", though BuildReturnsDoc then writes the
        // bare type. PUT and PATCH share one wording.
        var wrapper = !string.IsNullOrWhiteSpace(returnTypeWrapper) ? returnTypeWrapper : "Result";

        return method switch
        {
            "GET" => wrapper + " containing the retrieved " + resource + " data",
            "POST" => wrapper + " containing the created " + resource + " data",
            "PUT" => wrapper + " containing the updated " + resource + " data",
            "PATCH" => wrapper + " containing the updated " + resource + " data",
            "DELETE" => wrapper + " confirming " + resource + " deletion",
            _ => wrapper + " containing the " + method + " operation result"
        };
    }

    protected virtual string ParameterTypeName(ParameterModel parameter)
    {
        if (parameter.Type == null)
        {
            return "any";
        }

        // A rendered type containing '$' is swapped for a name-based token, so parameter "userId"
        // gives "$paramuserIdType".
        var typeName = parameter.Type.GetTypeReference().Render();
        if (!typeName.Contains("$"))
        {
            return typeName;
        }

        var name = !string.IsNullOrEmpty(parameter.SanitizedName) ? parameter.SanitizedName : ToCamelCase(parameter.Name);
        return "$param" + name + "Type";
    }

    protected virtual string ResponseTypeName(ResponseTypeInfo responseType)
    {
        // Any schema, model or CLR type yields the "$returnType" token. Otherwise a non-blank
        // TypeName other than "void" is used as is.
        if (responseType.Schema != null || responseType.Model != null || responseType.ClrType != null)
        {
            return "$returnType";
        }

        if (!string.IsNullOrWhiteSpace(responseType.TypeName) && responseType.TypeName != "void")
        {
            return responseType.TypeName;
        }

        return "void";
    }

    protected virtual string ResourceNameFromPath(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return "resource";
        }

        // Braces are stripped from the last non-empty segment, so "/users/{id}" gives "id". A path
        // of only slashes gives "resource".
        var segments = path!.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (segments.Length != 0)
        {
            return segments.Last().Replace("{", "").Replace("}", "");
        }

        return "resource";
    }

    protected virtual string ToCamelCase(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        // A single part is returned with its case kept, so "UserId" stays "UserId". Several parts
        // lowercase the first and capitalize the rest, so "user_ID" gives "userId". "--" has no
        // parts and comes back unchanged.
        var parts = value.Split(new[] { '-', '_', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return value;
        }

        if (parts.Length == 1)
        {
            return parts[0];
        }

        var result = parts[0].ToLowerInvariant();
        for (var i = 1; i < parts.Length; i++)
        {
            result = string.Concat(
                result,
                char.ToUpperInvariant(parts[i][0]).ToString(),
                parts[i].Length > 1 ? parts[i].Substring(1).ToLowerInvariant() : "");
        }

        return result;
    }

    protected virtual string EscapeComment(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return text ?? "";
        }

        return text!.Replace("/*", "/\\*").Replace("*/", "*\\/");
    }
}
