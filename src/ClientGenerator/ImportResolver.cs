/*
 * Answers the import questions for a generated client. GetClientImports lists the names to pull
 * from httpx. The Needs methods and GetAsyncImports decide whether json, os, base64, asyncio and
 * random are required, judging from the settings or the operations' request bodies. Each call
 * recomputes its answer from its arguments.
 */
using System;
using System.Collections.Generic;
using ClientGenerator.Core;
using ClientGenerator.Models;

namespace ClientGenerator
{
    /// <summary>
    /// Determines which Python imports a generated client module needs.
    /// </summary>
    internal class ImportResolver : IImportManager
    {
        public IReadOnlyList<string> GetClientImports(ClientSettings model, bool hasErrorHandling = false, bool forSync = false)
        {
            var imports = new List<string>();
            // The primary client type comes first. Client is added again only when both sync and
            // async methods are wanted, so IsAsync false with SyncMethods true still yields a
            // single Client.
            var httpClientType = model.IsAsync ? "AsyncClient" : "Client";
            imports.Add(httpClientType);

            if (model.SyncMethods && model.IsAsync)
            {
                imports.Add("Client");
            }
            // Retries need HTTPStatusError but not Response, while error handling needs both. For
            // example, IsAsync and SyncMethods true with ErrorHandlers set give AsyncClient,
            // Client, HTTPStatusError, Response.
            if (hasErrorHandling || model.ErrorHandlers != null || (model.RetryPolicy?.IsEnabled ?? false))
            {
                imports.Add("HTTPStatusError");
            }
            if (hasErrorHandling || model.ErrorHandlers != null)
            {
                imports.Add("Response");
            }
            if (model.Timeouts?.IsConfigured() ?? false)
            {
                imports.Add("Timeout");
            }

            return imports;
        }

        public bool NeedsCustomModelImport(IEnumerable<OperationModel> operations, ClientSettings model)
        {
            foreach (var operation in operations)
            {
                var body = operation.Body;
                // Only a JSON body with a model name that is not an array, file or primitive
                // qualifies.
                if (body != null && body.IsJson && !body.IsArray && !body.IsFile && !body.IsPrimitive && !string.IsNullOrEmpty(body.ModelName))
                {
                    // The name is compared case-insensitively against primitive aliases and list[
                    // or dict[ generics. Pet returns true, while List[Pet] lowers to list[pet] and
                    // is skipped.
                    var typeName = body.ModelName.ToLowerInvariant();
                    if (typeName != "str" && typeName != "string" && typeName != "int" && typeName != "integer"
                        && typeName != "float" && typeName != "number" && typeName != "bool" && typeName != "boolean"
                        && typeName != "bytes" && !typeName.StartsWith("list[") && !typeName.StartsWith("dict["))
                    {
                        // The first qualifying operation decides the result; an empty sequence
                        // gives false.
                        return true;
                    }
                }
            }

            return false;
        }

        public bool NeedsDataclassImport(IEnumerable<OperationModel> operations, ClientSettings model)
        {
            return false;
        }

        public bool NeedsOsImport(ClientSettings model)
        {
            // && binds tighter than ||, so header overrides count only when the collection is
            // non-null and non-empty.
            return !string.IsNullOrEmpty(model.BaseUrlEnvVar) || !string.IsNullOrEmpty(model.BearerTokenEnvVar) || !string.IsNullOrEmpty(model.UsernameEnvVar) || model.HeaderOverrides != null && model.HeaderOverrides.Count > 0;
        }

        public bool NeedsBase64Import(ClientSettings model)
        {
            return !string.IsNullOrEmpty(model.UsernameEnvVar);
        }

        public IReadOnlyList<string> GetAsyncImports(ClientSettings model)
        {
            // A null policy compares unequal to true and so counts as disabled, which returns an
            // empty list.
            if (model.RetryPolicy?.IsEnabled != true)
            {
                return Array.Empty<string>();
            }

            return new[] { "import asyncio", "import random" };
        }
    }
}
