/*
 * Turns a set of API operations into Python httpx client classes, one class per operation tag.
 * GenerateOperationGroups groups the operations by tag. When error handlers are configured, it
 * first registers a single BaseHttpService class that every tag class then inherits. Otherwise
 * each tag becomes a standalone class registered under a snake_case module name. The render
 * methods fill each class through the writer: they add imports chosen from the settings, write the
 * constructor and any auth, retry or error-handling code, then emit one method per operation,
 * followed by sync variants when SyncMethods is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClientGenerator.Core;
using CodeGen.Python;
using CodeGen.Support;
using CodeGen.Models;
using ClientGenerator.Models;

namespace ClientGenerator
{
    internal partial class ClientCodeEmitter : ClientGeneratorBase
    {
        private readonly IMethodSignatureGenerator _methodSignatureGenerator;
        private readonly IHttpCallGenerator _httpCallGenerator;
        private readonly ISnakeCaseConverter _snakeCaseConverter;
        /// <summary>
        /// Adjusts class names so they do not clash with return types, and assigns unique method
        /// names within one class.
        /// </summary>
        private readonly IMethodNamingResolver _methodNamingResolver;
        private readonly IMethodNamingService _methodNamingService;
        /// <summary>
        /// Decides from the operations of one class whether the json and dataclasses imports are
        /// needed.
        /// </summary>
        private readonly IImportManager _serviceImportManager;
        private readonly ErrorRenderer _errorHandlingRenderer;
        private readonly IHelperMethodGenerator _helperMethodGenerator;
        /// <summary>
        /// Supplies more than the constructor: also the timeout expression, the
        /// base-URL-from-environment function and the auth headers method.
        /// </summary>
        private readonly IClientCodeGenerator _constructorGenerator;

        public ClientCodeEmitter(
            IMethodSignatureGenerator methodSignatureGenerator,
            IHttpCallGenerator httpCallGenerator,
            ISnakeCaseConverter snakeCaseConverter,
            IMethodNamingResolver methodNamingResolver,
            IMethodNamingService methodNamingService,
            IImportManager serviceImportManager,
            ErrorRenderer errorHandlingRenderer,
            IHelperMethodGenerator helperMethodGenerator,
            IClientCodeGenerator constructorGenerator,
            IDocumentationGenerator documentationGenerator)
        {
            // Every dependency is required, so a null argument fails at construction rather than
            // partway through rendering.
            _methodSignatureGenerator = methodSignatureGenerator ?? throw new ArgumentNullException(nameof(methodSignatureGenerator));
            _httpCallGenerator = httpCallGenerator ?? throw new ArgumentNullException(nameof(httpCallGenerator));
            _snakeCaseConverter = snakeCaseConverter ?? throw new ArgumentNullException(nameof(snakeCaseConverter));
            _methodNamingResolver = methodNamingResolver ?? throw new ArgumentNullException(nameof(methodNamingResolver));
            _methodNamingService = methodNamingService ?? throw new ArgumentNullException(nameof(methodNamingService));
            _serviceImportManager = serviceImportManager ?? throw new ArgumentNullException(nameof(serviceImportManager));
            _errorHandlingRenderer = errorHandlingRenderer ?? throw new ArgumentNullException(nameof(errorHandlingRenderer));
            _helperMethodGenerator = helperMethodGenerator ?? throw new ArgumentNullException(nameof(helperMethodGenerator));
            _constructorGenerator = constructorGenerator ?? throw new ArgumentNullException(nameof(constructorGenerator));
            _documentationGenerator = documentationGenerator ?? throw new ArgumentNullException(nameof(documentationGenerator));
        }

        /// <summary>
        /// Renders one client class per operation tag, sharing a base HTTP service when error handlers are configured.
        /// </summary>
        public void GenerateOperationGroups(IGeneratorHost host, IEnumerable<OperationModel> operations, ClientSettings settings, RenderContext context)
        {
            // Stays null when ErrorHandlers is null, which sends every group down the standalone
            // AddAsyncClass path in GenerateTagModule.
            BaseServiceDeclaration? baseHttpService = null;
            if (settings.ErrorHandlers != null)
            {
                // Registered once before the loop, so every tag class inherits the same base.
                baseHttpService = CreateBaseService(host, settings);
            }

            // Operations without a tag fall under "Default", and GroupBy keeps the order in which
            // tags first appear. For example, tags pets, null, pets give a pets group of two, then
            // a Default group of one.
            var groupedOperations = operations.GroupBy(op => op.Tag ?? "Default").ToList();
            foreach (var group in groupedOperations)
            {
                var serviceName = group.Key;
                var groupOperations = group.ToList();
                // The tag key is passed as the path, from which the class name and the docstring
                // text are derived.
                GenerateTagModule(host, serviceName, groupOperations, settings, context, baseHttpService);
            }
        }

        /// <summary>
        /// Registers the base HTTP service class and returns its reference.
        /// </summary>
        public BaseServiceDeclaration CreateBaseService(IGeneratorHost host, ClientSettings settings)
        {
            // The body is rendered later through the callback; the out reference is what tag
            // classes pass to Inherits.
            host.AddClass("BaseHttpService", handle => handle.WithBody(writer => RenderBaseHttpService(writer, settings)), out ServiceReference reference);
            return reference;
        }

        /// <summary>
        /// Renders the base HTTP service class with configured error handling.
        /// </summary>
        private void RenderBaseHttpService(ISyncWriter template, ClientSettings model)
        {
            // This one client type is used in the import, the constructor's parameter annotation
            // and the default construction.
            var httpClientType = model.IsAsync ? "AsyncClient" : "Client";

            var httpImports = new List<string> { httpClientType, "HTTPStatusError" };
            // Timeout is imported only when a configured timeout is passed to the client below.
            if (model.Timeouts?.IsConfigured() ?? false)
            {
                httpImports.Add("Timeout");
            }
            // Response is needed by the error-handling or retry code appended after the
            // constructor.
            if (model.ErrorHandlers != null || (model.RetryPolicy?.IsEnabled ?? false))
            {
                httpImports.Add("Response");
            }
            template.AddImport("from httpx import " + string.Join(", ", httpImports));

            // Added together with the helpers that WriteRetryHelpers emits further down when
            // retries are enabled.
            if (model.RetryPolicy?.IsEnabled ?? false)
            {
                template.AddImport("import asyncio");
                template.AddImport("import random");
            }

            // No class line is written here, so the body starts at the docstring, indented four
            // spaces. RenderAsyncService, by contrast, writes its own class header.
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("    \"\"\"Base HTTP service with configured error handling and timeout.\"\"\"");
            sb.AppendLine();
            sb.AppendLine($"    def __init__(self, base_url: str, client: Optional[{httpClientType}] = None) -> None:");
            sb.AppendLine("        self.base_url = base_url");

            if (model.Timeouts?.IsConfigured() ?? false)
            {
                var timeoutParam = _constructorGenerator.FormatTimeout(model.Timeouts!);
                sb.AppendLine($"        timeout = {timeoutParam}");
                // A client passed by the caller wins, because Python's or builds a new client with
                // the timeout only when client is None or otherwise falsy.
                sb.AppendLine($"        self.client: {httpClientType} = client or {httpClientType}(timeout=timeout)");
            }
            else
            {
                sb.AppendLine($"        self.client: {httpClientType} = client or {httpClientType}()");
            }

            // TrimEnd drops the final newline so that AppendLine does not leave a blank line
            // inside the class.
            template.AppendLine(sb.ToString().TrimEnd());

            // Render the retry helpers
            var retryHelpers = WriteRetryHelpers(template, model);
            // An empty result appends nothing, so no stray blank line is written.
            if (!string.IsNullOrEmpty(retryHelpers))
                template.AppendLine(retryHelpers);

            // Render error handling as a separate method
            var errorHandlingCode = _errorHandlingRenderer.WriteExecuteRequest(model);
            // Appended last, after the constructor and any retry helpers.
            if (!string.IsNullOrEmpty(errorHandlingCode))
                template.AppendLine(errorHandlingCode);
        }

        /// <summary>
        /// Renders the client class for one tag.
        /// </summary>
        public void GenerateTagModule(IGeneratorHost host, string path, IEnumerable<OperationModel> operations, ClientSettings model, RenderContext context)
        {
            // Without a base service, this public overload always produces a standalone class
            // through AddAsyncClass.
            GenerateTagModule(host, path, operations, model, context, null);
        }

        private void GenerateTagModule(IGeneratorHost host, string path, IEnumerable<OperationModel> operations, ClientSettings model, RenderContext context, BaseServiceDeclaration? baseHttpService)
        {
            // The name from the naming service is first adjusted to avoid clashing with a return
            // type of these operations, and only then converted to the module name, so the module
            // and class names stay consistent.
            var resolvedName = _methodNamingService.ResolveClassName(path, model);
            resolvedName = _methodNamingResolver.AvoidReturnTypeClash(resolvedName, operations);
            var moduleName = _snakeCaseConverter.ToSnakeCase(resolvedName);

            // With a base service, the class is registered under its class name and filled by
            // RenderSyncService; the module name is not used on this path.
            if (baseHttpService != null)
            {
                host.AddClass(resolvedName, handle => handle
                    .WithBody(writer => RenderSyncService(writer, path, operations, model, context))
                    .Inherits(baseHttpService));
                return;
            }

            // Standalone classes are registered by module name, given the class name through
            // Configure, and rendered by RenderAsyncService, which writes its own class line.
            host.AddAsyncClass(moduleName, handle => handle
                .Configure(resolvedName, null, null)
                .Configure(writer => RenderAsyncService(writer, path, resolvedName, operations, model, context)));
        }

        private void RenderAsyncService(IAsyncWriter template, string path, string className, IEnumerable<OperationModel> operations, ClientSettings model, RenderContext context)
        {
            // Each distinct model referenced by these operations becomes an import.
            RenderModelImports(template, operations);

            var httpImports = new List<string>();
            if (model.IsAsync)
            {
                httpImports.Add("AsyncClient");
            }
            if (model.SyncMethods)
            {
                httpImports.Add("Client");
            }
            // With neither IsAsync nor SyncMethods set the list would be empty, so AsyncClient is
            // the fallback. For example, IsAsync and SyncMethods both true with a configured
            // timeout give "from httpx import AsyncClient, Client, Timeout".
            if (httpImports.Count == 0)
            {
                httpImports.Add("AsyncClient");
            }
            // Emitting both client kinds together also pulls in asyncio.
            if (model.SyncMethods && model.IsAsync)
            {
                template.AddImport("import asyncio");
            }
            if (model.Timeouts?.IsConfigured() ?? false)
            {
                httpImports.Add("Timeout");
            }
            // Error handlers or retries both need HTTPStatusError, but only retries add Response
            // here.
            if (model.ErrorHandlers != null || (model.RetryPolicy?.IsEnabled ?? false))
            {
                httpImports.Add("HTTPStatusError");
            }
            if (model.RetryPolicy?.IsEnabled ?? false)
            {
                httpImports.Add("Response");
            }
            template.AddImport("from httpx import " + string.Join(", ", httpImports));

            if (_serviceImportManager.NeedsCustomModelImport(operations, model))
            {
                template.AddImport("import json");
            }
            if (_serviceImportManager.NeedsDataclassImport(operations, model))
            {
                template.AddImport("import dataclasses");
            }
            // && binds tighter than ||, so header overrides count only when the collection is
            // non-null and non-empty. This is the same condition as ImportResolver.NeedsOsImport.
            if (!string.IsNullOrEmpty(model.BaseUrlEnvVar) || !string.IsNullOrEmpty(model.BearerTokenEnvVar) || !string.IsNullOrEmpty(model.UsernameEnvVar) || model.HeaderOverrides != null && model.HeaderOverrides.Count > 0)
            {
                template.AddImport("import os");
            }
            // base64 is imported only when UsernameEnvVar is set.
            if (!string.IsNullOrEmpty(model.UsernameEnvVar))
            {
                template.AddImport("import base64");
            }
            if (model.RetryPolicy?.IsEnabled ?? false)
            {
                template.AddImport("import asyncio");
                template.AddImport("import random");
            }

            // The base URL function is written before the class so the constructor can refer to
            // it.
            if (!string.IsNullOrEmpty(model.BaseUrlEnvVar))
            {
                // Appended only when the generator returns text, so an empty result leaves no
                // blank function.
                var baseUrlFunction = _constructorGenerator.BuildBaseUrlFromEnvFunction(model.BaseUrlEnvVar);
                if (!string.IsNullOrEmpty(baseUrlFunction))
                    template.AppendLine(baseUrlFunction);
            }

            // Backslashes in the tag appear as slashes in the docstring, so pets\store reads
            // pets/store.
            var displayPath = path.Replace("\\", "/");
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"class {className}:");
            sb.AppendLine($"    \"\"\"HTTP client for {displayPath} operations.\"\"\"");
            sb.AppendLine();

            // The returned parameter strings are joined with commas into the def line.
            var constructorParams = _constructorGenerator.BuildInitParameters(model, true);
            sb.AppendLine($"    def __init__({string.Join(", ", constructorParams)}):");

            // Standalone classes use BuildInitBody, whereas RenderSyncService uses
            // BuildSuperInitBody.
            var assignmentsString = _constructorGenerator.BuildInitBody(model);
            sb.AppendLine(assignmentsString);

            template.AppendLine(sb.ToString().TrimEnd());

            var authHeadersMethod = _constructorGenerator.BuildAuthHeadersMethod(model);
            // Classes without configured auth get no auth headers method and no blank line.
            if (!string.IsNullOrEmpty(authHeadersMethod))
                template.AppendLine(authHeadersMethod);

            var retryHelpers = WriteRetryHelpers(template, model);
            if (!string.IsNullOrEmpty(retryHelpers))
                template.AppendLine(retryHelpers);

            // Passes false because these methods belong to a class that does not inherit the base
            // service.
            RenderMethods(template, operations, model, context, false);
        }

        /// <summary>
        /// Fills the body of a class registered with Inherits(baseHttpService). The class header
        /// comes from that registration, so the text starts at the docstring.
        /// </summary>
        private void RenderSyncService(ISyncWriter template, string path, IEnumerable<OperationModel> operations, ClientSettings model, RenderContext context)
        {
            RenderModelImports(template, operations);

            var httpImports = new List<string>();
            if (model.IsAsync)
            {
                httpImports.Add("AsyncClient");
            }
            if (model.SyncMethods)
            {
                httpImports.Add("Client");
            }
            if (httpImports.Count == 0)
            {
                httpImports.Add("AsyncClient");
            }
            if (model.SyncMethods && model.IsAsync)
            {
                template.AddImport("import asyncio");
            }
            // Unlike RenderAsyncService, no Timeout import is added here, and HTTPStatusError only
            // comes with retries; the base class already imports HTTPStatusError.
            if (model.RetryPolicy?.IsEnabled ?? false)
            {
                httpImports.Add("Response");
                httpImports.Add("HTTPStatusError");
            }
            template.AddImport("from httpx import " + string.Join(", ", httpImports));

            if (_serviceImportManager.NeedsCustomModelImport(operations, model))
            {
                template.AddImport("import json");
            }
            if (_serviceImportManager.NeedsDataclassImport(operations, model))
            {
                template.AddImport("import dataclasses");
            }
            if (!string.IsNullOrEmpty(model.BaseUrlEnvVar) || !string.IsNullOrEmpty(model.BearerTokenEnvVar) || !string.IsNullOrEmpty(model.UsernameEnvVar) || model.HeaderOverrides != null && model.HeaderOverrides.Count > 0)
            {
                template.AddImport("import os");
            }
            if (!string.IsNullOrEmpty(model.UsernameEnvVar))
            {
                template.AddImport("import base64");
            }

            var displayPath = path.Replace("\\", "/");
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"    \"\"\"HTTP client for {displayPath} operations.\"\"\"");
            sb.AppendLine();

            var constructorParams = _constructorGenerator.BuildInitParameters(model, true);
            sb.AppendLine($"    def __init__({string.Join(", ", constructorParams)}):");

            // Uses BuildSuperInitBody in place of the BuildInitBody used by standalone classes.
            var assignmentsString = _constructorGenerator.BuildSuperInitBody(model);
            sb.AppendLine(assignmentsString);

            template.AppendLine(sb.ToString().TrimEnd());

            var authHeadersMethod = _constructorGenerator.BuildAuthHeadersMethod(model);
            if (!string.IsNullOrEmpty(authHeadersMethod))
                template.AppendLine(authHeadersMethod);

            // No retry helpers are written here, because the base class rendering calls
            // WriteRetryHelpers. Passing true tells the HTTP call generator that these methods
            // inherit the base service.
            RenderMethods(template, operations, model, context, true);
        }

        private void RenderMethods(ISyncWriter template, IEnumerable<OperationModel> operations, ClientSettings model, RenderContext context, bool inheritsBaseService = false)
        {
            // Materialised once so that the name map and both loops use the same operation objects
            // as keys.
            var operationList = operations.ToList();
            // Names are assigned across the whole class at once, so clashes within a tag are
            // resolved together and the sync variants reuse the same names.
            var methodNameMap = _methodNamingResolver.AssignMethodNames(operationList, model);

            foreach (var op in operationList)
            {
                var uniqueMethodName = methodNameMap[op];
                RenderMethod(template, op, model, context, inheritsBaseService, uniqueMethodName);
            }

            // All primary methods come first, then every sync variant, in the same operation
            // order.
            if (model.SyncMethods)
            {
                foreach (var op in operationList)
                {
                    var uniqueMethodName = methodNameMap[op];
                    RenderSyncVariant(template, op, model, context, inheritsBaseService, uniqueMethodName);
                }
            }
        }

        /// <summary>
        /// Mirrors the ISyncWriter overload, for the async writer.
        /// </summary>
        private void RenderMethods(IAsyncWriter template, IEnumerable<OperationModel> operations, ClientSettings model, RenderContext context, bool inheritsBaseService = false)
        {
            var operationList = operations.ToList();
            var methodNameMap = _methodNamingResolver.AssignMethodNames(operationList, model);

            foreach (var op in operationList)
            {
                var uniqueMethodName = methodNameMap[op];
                RenderMethod(template, op, model, context, inheritsBaseService, uniqueMethodName);
            }

            if (model.SyncMethods)
            {
                foreach (var op in operationList)
                {
                    var uniqueMethodName = methodNameMap[op];
                    RenderSyncVariant(template, op, model, context, inheritsBaseService, uniqueMethodName);
                }
            }
        }

        private void RenderMethod<T>(T template, OperationModel operation, ClientSettings model, RenderContext context, bool inheritsBaseService, string methodName) where T : ICodeWriter<T>
        {
            var signature = _methodSignatureGenerator.BuildMethodSignature(operation, model, methodName);
            var httpCall = _httpCallGenerator.RenderMethodBodyWithResult(operation, model, inheritsBaseService).TrimEnd();
            // The method text is the signature, then the docstring, then the body. The four-space
            // indent places the def at class level, and the body's trailing whitespace is trimmed
            // so the next method follows directly.
            var method = "    " + signature + "\n" + RenderDocstring(operation, model) + httpCall;
            // The method text goes to the writer together with the type annotations that
            // WriteReturnAnnotations sets.
            RenderDecoratedMethod(template, operation, method);
        }

        /// <summary>
        /// Appends a "_sync" suffix to the names of methods defined in the given code.
        /// </summary>
        private string ConvertAsyncToSync(string asyncMethod)
        {
            // Only defs at method level are renamed, so nested helpers keep the names their calls
            // use. Example: "    def get_pet(" becomes "    def get_pet_sync(".
            return System.Text.RegularExpressions.Regex.Replace(asyncMethod, @"^    def (\w+)\(", "    def $1_sync(", System.Text.RegularExpressions.RegexOptions.Multiline);
        }

        private void RenderDecoratedMethod<T>(T template, OperationModel operation, string method) where T : ICodeWriter<T>
        {
            template.AppendTemplate(method, annotations => WriteReturnAnnotations(annotations, operation));
        }

        private static void WriteReturnAnnotations(IAnnotationWriter annotations, OperationModel operation)
        {
            // $returnType takes the first of TypeName, Model and ClrType that is set, while
            // $modelType is set from Model on its own.
            if (operation.Response != null)
            {
                if (operation.Response.TypeName != null)
                {
                    annotations.Set("$returnType", operation.Response.TypeName);
                }
                else if (operation.Response.Model != null)
                {
                    annotations.Set("$returnType", operation.Response.Model);
                }
                else if (operation.Response.ClrType != null)
                {
                    annotations.Set("$returnType", operation.Response.ClrType);
                }

                if (operation.Response.Model != null)
                {
                    annotations.Set("$modelType", operation.Response.Model);
                }

                if (operation.Response.UnionMembers != null)
                {
                    // The index advances only for members that supply a value, so the keys stay
                    // contiguous. For example, members with TypeName Pet, nothing set, and Model
                    // Error give $returnUnion0 = Pet and $returnUnion1 = Error.
                    var index = 0;
                    foreach (var member in operation.Response.UnionMembers)
                    {
                        if (member.TypeName != null)
                        {
                            annotations.Set($"$returnUnion{index}", member.TypeName);
                            index++;
                        }
                        else if (member.Model != null)
                        {
                            annotations.Set($"$returnUnion{index}", member.Model);
                            index++;
                        }
                        else if (member.ClrType != null)
                        {
                            annotations.Set($"$returnUnion{index}", member.ClrType);
                            index++;
                        }
                    }
                }
            }

            // Parameter annotations are written even when Response is null. Each typed parameter
            // gets a key of $ plus its name, and untyped parameters are skipped.
            if (operation.Parameters != null)
            {
                foreach (var parameter in operation.Parameters)
                {
                    if (parameter.Type != null)
                    {
                        var key = "$" + parameter.Name;
                        annotations.Set(key, parameter.Type);
                    }
                }
            }
        }

        private void RenderModelImports(IAsyncWriter template, IEnumerable<OperationModel> operations)
        {
            // Operations with null ReferencedModels are skipped, and Distinct removes repeats
            // across operations, so each model is added once per class.
            var models = operations
                .Where(op => op.ReferencedModels != null)
                .SelectMany(op => op.ReferencedModels)
                .Distinct()
                .ToList();
            foreach (var model in models)
            {
                template.AddImport(model);
            }
        }

        /// <summary>
        /// Mirrors the IAsyncWriter overload, for the sync writer.
        /// </summary>
        private void RenderModelImports(ISyncWriter template, IEnumerable<OperationModel> operations)
        {
            var models = operations
                .Where(op => op.ReferencedModels != null)
                .SelectMany(op => op.ReferencedModels)
                .Distinct()
                .ToList();
            foreach (var model in models)
            {
                template.AddImport(model);
            }
        }
    }
}
