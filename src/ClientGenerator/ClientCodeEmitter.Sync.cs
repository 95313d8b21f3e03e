using CodeGen.Support;

namespace ClientGenerator
{
    internal partial class ClientCodeEmitter
    {
        /// <summary>
        /// Renders the sync twin of a method: the same request sent through self.sync_client, in a
        /// method whose name ends in "_sync".
        /// </summary>
        private void RenderSyncVariant<T>(T template, OperationModel operation, ClientSettings model, RenderContext context, bool isSync, string methodName) where T : ICodeWriter<T>
        {
            // The signature and body writers read IsAsync, so it is off while they write the twin.
            var wasAsync = model.IsAsync;
            model.IsAsync = false;
            try
            {
                var signature = _methodSignatureGenerator.BuildMethodSignature(operation, model, methodName);
                var httpCall = _httpCallGenerator.RenderMethodBodyWithResult(operation, model, isSync).TrimEnd();
                RenderDecoratedMethod(template, operation, ConvertAsyncToSync("    " + signature + "\n" + httpCall));
            }
            finally
            {
                model.IsAsync = wasAsync;
            }
        }
    }
}
