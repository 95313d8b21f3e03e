using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Attributes;
using ClientGenerator.Core;
using ClientGenerator.Models;

namespace ClientGenerator;

internal class MethodBodyEmitter : IHttpCallGenerator
{
    private readonly IPathRenderer urlGenerator;
    private readonly ParameterHandler parameterHandlingService;
    private readonly INamingService namingService;
    private readonly ReturnTypeResolver returnTypeGenerator;
    private readonly ErrorRenderer errorHandlingRenderer;
    private readonly BodySerializer bodySerializationService;

    public MethodBodyEmitter(
        IPathRenderer urlGenerator,
        ParameterHandler parameterHandlingService,
        INamingService namingService,
        ReturnTypeResolver returnTypeGenerator,
        ErrorRenderer errorHandlingRenderer,
        BodySerializer bodySerializationService)
    {
        this.urlGenerator = urlGenerator ?? throw new ArgumentNullException(nameof(urlGenerator));
        this.parameterHandlingService = parameterHandlingService ?? throw new ArgumentNullException(nameof(parameterHandlingService));
        this.namingService = namingService ?? throw new ArgumentNullException(nameof(namingService));
        this.returnTypeGenerator = returnTypeGenerator ?? throw new ArgumentNullException(nameof(returnTypeGenerator));
        this.errorHandlingRenderer = errorHandlingRenderer ?? throw new ArgumentNullException(nameof(errorHandlingRenderer));
        this.bodySerializationService = bodySerializationService ?? throw new ArgumentNullException(nameof(bodySerializationService));
    }

    public string RenderMethodBody(OperationModel operation, ClientSettings options)
        => RenderMethodBodyWithResult(operation, options, false);

    public string RenderMethodBodyWithResult(OperationModel operation, ClientSettings options, bool inheritsBaseService)
    {
        if (operation == null) throw new ArgumentNullException(nameof(operation));

        var builder = new StringBuilder();
        var urlOptions = new CodeContext { BaseUrl = false };

        // Pre-check: collect reserved parameter names that conflict with local variables
        var localVariableNames = new[] { "url", "params", "headers", "data", "json_data", "response" };
        var reservedNames = new HashSet<string>(StringComparer.Ordinal);
        if (operation.Parameters != null)
        {
            foreach (var param in operation.Parameters)
            {
                var paramVariableName = param.SanitizedName ?? param.Name;
                if (localVariableNames.Contains(paramVariableName))
                {
                    reservedNames.Add(paramVariableName);
                }
            }
        }

        // Generate URL construction (keep as base_url + url for unified client handling)
        var urlPath = urlGenerator.RenderPath(operation, options, urlOptions);
        foreach (var param in operation.Parameters?.Where(p => p.Location == ParameterLocation.Path) ?? Enumerable.Empty<ParameterModel>())
        {
            urlPath = urlPath.Replace("{" + param.SanitizedName + "}", "{" + ValueOf(param.SanitizedName) + "}");
        }
        var urlVarName = reservedNames.Contains("url") ? "_url" : "url";
        builder.AppendLine($"        {urlVarName} = f\"{{self.base_url}}{urlPath}\"");

        // Generate parameters
        var queryParams = operation.Parameters?
            .Where(p => p.Location == ParameterLocation.Query)
            .ToList();

        var paramsVarName = reservedNames.Contains("params") ? "_params" : "params";
        if (queryParams != null && queryParams.Any())
        {
            if (queryParams.Any(p => p.IsList))
            {
                // Use list values for query params that need multiple values
                builder.AppendLine($"        {paramsVarName}: dict[str, Any] = {{");
                builder.AppendLine($"            k: ([{ValueOf("i")} for i in v] if isinstance(v, list) else str({ValueOf("v")}))");
                builder.AppendLine("            for k, v in {");
                foreach (var param in queryParams)
                {
                    var paramName = param.SanitizedName ?? param.Name;
                    builder.AppendLine($"                \"{param.Name}\": {paramName},");
                }
                builder.AppendLine("            }.items() if v is not None");
                builder.AppendLine("        }");
            }
            else
            {
                // Standard string conversion for single-value params
                builder.AppendLine($"        {paramsVarName} = {{k: str({ValueOf("v")}) for k, v in {{");
                foreach (var param in queryParams)
                {
                    var paramName = param.SanitizedName ?? param.Name;
                    builder.AppendLine($"            \"{param.Name}\": {paramName},");
                }
                builder.AppendLine("        }.items() if v is not None}");
            }
        }

        // Generate request body data
        var httpMethod = operation.HttpMethod?.ToLower() ?? "get";
        var isBodyMethod = httpMethod == "post" || httpMethod == "put" || httpMethod == "patch";
        var body = operation.Body;

        string? bodyParamName = null;
        bool isRawContent = false;
        bool isMultipartFormData = false;

        if (body != null && isBodyMethod)
        {
            // Find the actual body parameter
            var bodyParam = operation.Parameters?.FirstOrDefault(p => p.Location == ParameterLocation.Body);
            var requestBodyName = bodyParam?.SanitizedName ?? "body";
            var bodyIsOptional = bodyParam != null && !bodyParam.IsRequired;

            if (body.IsForm)
            {
                if (bodySerializationService.IsModelParameter(body))
                {
                    if (options.Mode == ClientMode.Pydantic)
                    {
                        builder.AppendLine($"        json_data = {requestBodyName}.model_dump(mode='json', by_alias=True, exclude_none=True) if {requestBodyName} is not None else None");
                    }
                    else
                    {
                        builder.AppendLine($"        json_data = vars({requestBodyName}) if {requestBodyName} is not None else None");
                    }
                    bodyParamName = "json_data";
                }
                else
                {
                    bodyParamName = requestBodyName;
                }
                isRawContent = true;
            }
            else if (body.IsUpload)
            {
                // File uploads use multipart/form-data in the Python client
                bodyParamName = requestBodyName;
                isMultipartFormData = true;
            }
            else if (body.IsVendorSpecific() && !bodySerializationService.IsModelParameter(options, body, false) || body.IsArray && !body.IsPrimitive && options.Mode == ClientMode.Pydantic)
            {
                // For vendor-specific content types and arrays of models, pass the body directly as JSON content;
                // a single Pydantic model of a vendor JSON type is dumped below
                if (body.IsArray && options.Mode == ClientMode.Pydantic)
                {
                    if (bodyIsOptional)
                    {
                        builder.AppendLine($"        json_data = [item.model_dump(mode='json', by_alias=True, exclude_none=True) for item in {requestBodyName}] if {requestBodyName} is not None else None");
                    }
                    else
                    {
                        builder.AppendLine($"        json_data = [item.model_dump(mode='json', by_alias=True, exclude_none=True) for item in {requestBodyName}]");
                    }
                }
                else
                {
                    builder.AppendLine($"        json_data = {requestBodyName}");
                }
                bodyParamName = "json_data";
            }
            else if (bodySerializationService.IsModelParameter(options, body, false))
            {
                // Use model_dump for serialization
                // Check if parameter is optional (nullable)
                if (bodyIsOptional)
                {
                    builder.AppendLine($"        json_data = {requestBodyName}.model_dump(mode='json', by_alias=True, exclude_none=True) if {requestBodyName} is not None else None");
                }
                else
                {
                    builder.AppendLine($"        json_data = {requestBodyName}.model_dump(mode='json', by_alias=True, exclude_none=True)");
                }
                bodyParamName = "json_data";
            }
            else
            {
                // Direct usage without serialization
                builder.AppendLine($"        json_data = {requestBodyName}");
                bodyParamName = "json_data";
            }
        }

        // Generate headers
        var parameterHeaderParams = operation.Parameters?
            .Where(p => p.Location == ParameterLocation.Header)
            .ToList();

        var hasAuthHeaders = !string.IsNullOrEmpty(options.BearerTokenEnvVar) || !string.IsNullOrEmpty(options.UsernameEnvVar) || options.HeaderOverrides != null && options.HeaderOverrides.Count > 0;

        var hasParameterHeaderParams = parameterHeaderParams != null && parameterHeaderParams.Any();

        var headersVarName = reservedNames.Contains("headers") ? "_headers" : "headers";
        if (hasAuthHeaders || hasParameterHeaderParams)
        {
            if (hasAuthHeaders && hasParameterHeaderParams)
            {
                builder.AppendLine($"        {headersVarName}: dict[str, str] = {{k: str({ValueOf("v")}) for k, v in {{**self._get_auth_headers(), ");
                foreach (var param in parameterHeaderParams!)
                {
                    var paramName = param.SanitizedName ?? param.Name;
                    builder.AppendLine($"            \"{param.Name}\": {paramName},");
                }
                builder.AppendLine("        }.items() if v is not None}");
            }
            else if (hasAuthHeaders)
            {
                builder.AppendLine($"        {headersVarName}: dict[str, str] = self._get_auth_headers()");
            }
            else
            {
                builder.AppendLine($"        {headersVarName}: dict[str, str] = {{k: str({ValueOf("v")}) for k, v in {{");
                foreach (var param in parameterHeaderParams!)
                {
                    var paramName = param.SanitizedName ?? param.Name;
                    builder.AppendLine($"            \"{param.Name}\": {paramName},");
                }
                builder.AppendLine("        }.items() if v is not None}");
            }
        }

        builder.AppendLine();

        // Make request using appropriate client (async or sync)
        var clientParams = new StringBuilder();
        clientParams.Append(urlVarName); // Unified URL for both async and sync clients

        if (queryParams != null && queryParams.Any())
        {
            clientParams.Append($", params={paramsVarName}");
        }
        if (bodyParamName != null && isBodyMethod)
        {
            if (isRawContent)
            {
                clientParams.Append($", data={bodyParamName}");
            }
            else if (isMultipartFormData)
            {
                clientParams.Append($", files={bodyParamName}");
            }
            else
            {
                clientParams.Append($", json={bodyParamName}");
            }
        }
        if (hasAuthHeaders || hasParameterHeaderParams)
        {
            clientParams.Append($", headers={headersVarName}");
        }
        var useRetry = options.RetryPolicy?.IsEnabled ?? false;
        var hasResponse = !returnTypeGenerator.IsVoidResponse(operation) || options.ErrorHandlers != null;

        if (useRetry && options.IsAsync)
        {
            builder.AppendLine("        async def request_func() -> Response:");
            builder.AppendLine($"            response = await self.client.{httpMethod}({clientParams})");
            builder.AppendLine("            response.raise_for_status()");
            builder.AppendLine("            return response");
            if (hasResponse)
            {
                AppendRetryResponse(builder, "await ", options);
            }
            else
            {
                builder.AppendLine("        await self._execute_with_retry(request_func)");
            }
        }
        else if (useRetry)
        {
            builder.AppendLine("        def request_func() -> Response:");
            builder.AppendLine($"            response = self.sync_client.{httpMethod}({clientParams})");
            builder.AppendLine("            response.raise_for_status()");
            builder.AppendLine("            return response");
            if (hasResponse)
            {
                AppendRetryResponse(builder, "", options);
            }
            else
            {
                builder.AppendLine("        self._execute_with_retry(request_func)");
            }
        }
        else if (options.IsAsync)
        {
            builder.AppendLine($"        response = await self.client.{httpMethod}({clientParams})");
        }
        else
        {
            builder.AppendLine($"        response = self.sync_client.{httpMethod}({clientParams})");
        }

        // Process response
        if (inheritsBaseService && options.ErrorHandlers != null)
        {
            var awaitPrefix = options.IsAsync ? "await " : "";
            if (returnTypeGenerator.IsVoidResponse(operation))
            {
                builder.AppendLine($"        {awaitPrefix}self._execute_request(response)");
            }
            else
            {
                // A failed response returns what the error handling gave for its status.
                builder.AppendLine($"        error_result = {awaitPrefix}self._execute_request(response)");
                builder.AppendLine("        if response.is_error:");
                builder.AppendLine("            return error_result");
                GenerateExecuteRequestReturn(builder, operation, options, "response.json()", "        ");
            }
        }
        else if (options.ErrorHandlers != null)
        {
            GenerateErrorHandling(builder, operation, options.ErrorHandlers, options);
        }
        else
        {
            if (!useRetry)
            {
                builder.AppendLine("        response.raise_for_status()");
            }

            if (!returnTypeGenerator.IsVoidResponse(operation))
            {
                GenerateReturn(builder, operation, options, "response.json()", "        ");
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// With error handling, a failed response that the retries give up on goes to the error
    /// handling instead of being raised here.
    /// </summary>
    private static void AppendRetryResponse(StringBuilder builder, string awaitPrefix, ClientSettings options)
    {
        if (options.ErrorHandlers == null)
        {
            builder.AppendLine($"        response = {awaitPrefix}self._execute_with_retry(request_func)");
            return;
        }

        builder.AppendLine("        try:");
        builder.AppendLine($"            response = {awaitPrefix}self._execute_with_retry(request_func)");
        builder.AppendLine("        except HTTPStatusError as e:");
        builder.AppendLine("            response = e.response");
    }

    /// <summary>
    /// The Python expression that sends an enum member as its value and any other value as it is.
    /// </summary>
    private static string ValueOf(string? name) => $"getattr({name}, 'value', {name})";

    private void GenerateErrorHandling(StringBuilder builder, OperationModel operation, ErrorHandlingPolicy errorHandling, ClientSettings? options = null)
    {
        builder.AppendLine();
        builder.AppendLine("        try:");
        builder.AppendLine("            response.raise_for_status()");

        if (!returnTypeGenerator.IsVoidResponse(operation))
        {
            GenerateReturn(builder, operation, options, "response.json()", "            ");
        }

        builder.AppendLine("        except HTTPStatusError as e:");
        builder.Append(errorHandlingRenderer.WriteStatusBranches(errorHandling, "            "));
    }

    private static readonly HashSet<string> PrimitiveTypes = new(StringComparer.OrdinalIgnoreCase) { "int", "str", "bool", "float" };

    private static readonly Dictionary<Type, string> CSharpPrimitiveToPython = new()
    {
        { typeof(int), "int" },
        { typeof(long), "int" },
        { typeof(short), "int" },
        { typeof(string), "str" },
        { typeof(bool), "bool" },
        { typeof(float), "float" },
        { typeof(double), "float" },
        { typeof(decimal), "float" },
    };

    private static bool IsSimpleType(string? type)
    {
        if (string.IsNullOrEmpty(type))
            return false;
        return PrimitiveTypes.Contains(type!);
    }

    private static string? MapCSharpPrimitiveToPython(ResponseTypeInfo? apiType)
    {
        if (apiType?.ClrType == null)
            return null;
        if (!CSharpPrimitiveToPython.TryGetValue(apiType.ClrType, out var pyType))
            return null;
        return pyType;
    }

    private static bool IsSimpleListType(string? type)
    {
        if (string.IsNullOrEmpty(type))
            return false;
        if (!type!.StartsWith("list[") || !type.EndsWith("]"))
            return false;
        var inner = type.Substring(5, type.Length - 6);
        return PrimitiveTypes.Contains(inner);
    }

    private static bool IsStreamResponse(string? responseTypeName)
    {
        return string.Equals(responseTypeName, "bytes", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsDictType(string? type)
    {
        if (string.IsNullOrEmpty(type))
            return false;
        if (!type!.StartsWith("dict["))
            return false;
        return !type.Contains("Any");
    }

    private void GenerateReturn(StringBuilder builder, OperationModel operation, ClientSettings? options, string returnValue, string indent)
    {
        var response = operation.Response;
        var responseTypeName = response?.TypeName;
        var hasCompositeType = response?.UnionMembers != null;
        var hasSchemas = response?.UnionMembers != null && response.UnionMembers.Any();
        if (response?.IsStreaming == true || IsStreamResponse(responseTypeName))
        {
            builder.AppendLine($"{indent}return response.content");
            return;
        }

        if (options == null || options.Mode != ClientMode.Pydantic)
        {
            if (response != null && (response.Model != null || response.ClrType != null || response.UnionMembers != null))
            {
                builder.AppendLine($"{indent}return cast($returnType, {returnValue})");
                return;
            }
            builder.AppendLine($"{indent}return {returnValue}");
            return;
        }

        if (!hasCompositeType)
        {
            if (response?.Model == null)
            {
                if (response?.ClrType == null)
                {
                    if (IsSimpleType(responseTypeName))
                    {
                        builder.AppendLine($"{indent}return cast({responseTypeName}, {returnValue})");
                        return;
                    }

                    if (IsSimpleListType(responseTypeName))
                    {
                        builder.AppendLine($"{indent}return cast({responseTypeName}, {returnValue})");
                        return;
                    }

                    if (IsDictType(responseTypeName))
                    {
                        builder.AppendLine($"{indent}return cast({responseTypeName}, {returnValue})");
                        return;
                    }
                }
            }
        }

        if (!(response != null && (response.Model != null || response.ClrType != null || response.UnionMembers != null)))
        {
            builder.AppendLine($"{indent}return {returnValue}");
            return;
        }

        var model = returnTypeGenerator.GetTypeName(operation, options.SkippedParameters);
        var isListModel = returnTypeGenerator.IsListResponse(operation);

        if (string.IsNullOrEmpty(model))
        {
            if (response.UnionMembers != null)
            {
                builder.AppendLine($"{indent}return cast($returnType, {returnValue})");
                return;
            }

            if (hasSchemas)
            {
                builder.AppendLine($"{indent}return cast($returnType, {returnValue})");
                return;
            }

            var simpleType = MapCSharpPrimitiveToPython(response);
            if (simpleType != null)
            {
                if (isListModel)
                {
                    builder.AppendLine($"{indent}return cast(list[{simpleType}], {returnValue})");
                }
                else
                {
                    builder.AppendLine($"{indent}return cast({simpleType}, {returnValue})");
                }
                return;
            }

            if (response.Model != null)
            {
                builder.AppendLine($"{indent}return cast($returnType, {returnValue})");
                return;
            }
            builder.AppendLine($"{indent}return {returnValue}");
            return;
        }

        var validateTarget = response.Model != null ? "$modelType" : model;
        if (isListModel)
        {
            builder.AppendLine($"{indent}return [{validateTarget}.model_validate(item) for item in {returnValue}]");
        }
        else
        {
            builder.AppendLine($"{indent}return {validateTarget}.model_validate({returnValue})");
        }
    }

    private void GenerateExecuteRequestReturn(StringBuilder builder, OperationModel operation, ClientSettings? options, string returnValue, string indent)
    {
        var response = operation.Response;
        if (response?.UnionMembers != null && response.UnionMembers.Any())
        {
            builder.AppendLine($"{indent}return cast($returnType, {returnValue})");
            return;
        }

        var model = returnTypeGenerator.GetTypeName(operation, options?.SkippedParameters);

        if (!string.IsNullOrEmpty(model))
        {
            if (options != null && options.Mode == ClientMode.Pydantic)
            {
                var isListModel = returnTypeGenerator.IsListResponse(operation);
                var wrapperModelName = response?.Model != null ? "$modelType" : model;
                if (isListModel)
                {
                    builder.AppendLine($"{indent}return [{wrapperModelName}.model_validate(item) for item in {returnValue}]");
                }
                else
                {
                    builder.AppendLine($"{indent}return {wrapperModelName}.model_validate({returnValue})");
                }
                return;
            }
            else
            {
                builder.AppendLine($"{indent}return cast($returnType, {returnValue})");
                return;
            }
        }

        var returnTypeName = response?.TypeName;
        if (response?.IsStreaming == true || IsStreamResponse(returnTypeName))
        {
            builder.AppendLine($"{indent}return response.content");
            return;
        }

        if (IsSimpleType(returnTypeName))
        {
            builder.AppendLine($"{indent}return cast({returnTypeName}, {returnValue})");
            return;
        }

        if (IsSimpleListType(returnTypeName))
        {
            builder.AppendLine($"{indent}return cast({returnTypeName}, {returnValue})");
            return;
        }

        if (response?.UnionMembers != null)
        {
            builder.AppendLine($"{indent}return cast($returnType, {returnValue})");
            return;
        }

        if (IsDictType(returnTypeName))
        {
            builder.AppendLine($"{indent}return cast({returnTypeName}, {returnValue})");
            return;
        }

        builder.AppendLine($"{indent}return {returnValue}");
    }
}
