using System.Linq;
using System.Text;
using ClientGenerator.Core;
using CodeGen.Support;

namespace ClientGenerator
{
    internal partial class ClientCodeEmitter
    {
        private readonly IDocumentationGenerator _documentationGenerator;

        /// <summary>
        /// The operation's documentation as the method's docstring, or nothing when documentation
        /// is off. Operations with more query parameters than the options object threshold are
        /// documented as taking an options object.
        /// </summary>
        private string RenderDocstring(OperationModel operation, ClientSettings model)
        {
            var queryParameters = operation.Parameters.Where(parameter => parameter.Location == ParameterLocation.Query).ToList();
            var context = new CodeContext
            {
                QueryParameters = queryParameters,
                RequiredOptionsCount = queryParameters.Count(parameter => parameter.IsRequired),
                UsesOptionsObject = queryParameters.Count > model.GetOptionsObjectThreshold()
            };
            var documentation = _documentationGenerator.BuildOperationDoc(operation, model, context);
            if (documentation.Length == 0)
            {
                return documentation;
            }

            // The comment's "/**", " * " and " */" markers go; backslashes and triple quotes are
            // escaped so the docstring stays one string.
            var docstring = new StringBuilder("        \"\"\"");
            foreach (var line in documentation.Replace("\r\n", "\n").Split('\n').Skip(1).SkipLast(1))
            {
                var text = line.TrimStart(' ', '*').Replace("\\", "\\\\").Replace("\"\"\"", "\\\"\\\"\\\"");
                docstring.Append(text.Length == 0 ? "\n" : "        " + text + "\n");
            }

            return docstring.ToString().Replace("\"\"\"        ", "\"\"\"") + "        \"\"\"\n";
        }

        /// <summary>
        /// Renders the sync twin of a method: the same request sent through self.sync_client, in a
        /// method whose name ends in "_sync". Its error handling is written in the method, since
        /// the shared _execute_request is async, and its retries go through the sync retry helper.
        /// </summary>
        private void RenderSyncVariant<T>(T template, OperationModel operation, ClientSettings model, RenderContext context, bool inheritsBaseService, string methodName) where T : ICodeWriter<T>
        {
            if (model.ErrorHandlers != null)
            {
                template.AddImport("from httpx import HTTPStatusError");
            }

            WithoutAsync(model, () =>
            {
                var signature = _methodSignatureGenerator.BuildMethodSignature(operation, model, methodName);
                var httpCall = _httpCallGenerator.RenderMethodBodyWithResult(operation, model, false).TrimEnd()
                    .Replace("self._execute_with_retry(", "self._execute_with_retry_sync(");
                RenderDecoratedMethod(template, operation, ConvertAsyncToSync("    " + signature + "\n" + httpCall));
            });
        }

        /// <summary>
        /// The retry helper; with sync methods also its sync twin, "_execute_with_retry_sync".
        /// </summary>
        private string WriteRetryHelpers<T>(T template, ClientSettings model) where T : ICodeWriter<T>
        {
            var helper = _helperMethodGenerator.WriteExecuteWithRetry(model);
            if (string.IsNullOrEmpty(helper) || !model.SyncMethods || !model.IsAsync)
            {
                return helper;
            }

            template.AddImport("import time");
            WithoutAsync(model, () => helper += "\n" + ConvertAsyncToSync(_helperMethodGenerator.WriteExecuteWithRetry(model)));
            return helper;
        }

        /// <summary>
        /// The signature, body and helper writers read IsAsync, so it is off while they write sync
        /// code.
        /// </summary>
        private static void WithoutAsync(ClientSettings model, System.Action write)
        {
            var wasAsync = model.IsAsync;
            model.IsAsync = false;
            try
            {
                write();
            }
            finally
            {
                model.IsAsync = wasAsync;
            }
        }
    }
}
