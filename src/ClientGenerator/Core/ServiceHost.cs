/*
 * Fills the service provider for the client generator: RegisterServices runs first, then each
 * writer is bound to the interface it serves, or to itself when it has no interface.
 */
using ClientGenerator.Models;

namespace ClientGenerator.Core;

/// <summary>
/// Registers the client generator: the emitter and every writer it hands the work to.
/// </summary>
internal static class ServiceHost
{
    public static void Register(SimpleServiceProvider.ServiceProvider serviceProvider)
    {
        serviceProvider.RegisterServices();
        serviceProvider.Add<ISnakeCaseConverter, SnakeCaseConverter>();
        serviceProvider.Add<IMethodNamingService, MethodNameResolver>();
        serviceProvider.Add<IMethodNamingResolver, OperationNameAssigner>();
        // ParameterSorter, ParameterHandler and ReturnTypeResolver have no interface, so each is
        // registered as its own type and asked for by class.
        serviceProvider.Add<ParameterSorter, ParameterSorter>();
        serviceProvider.Add<ParameterHandler, ParameterHandler>();
        serviceProvider.Add<ReturnTypeResolver, ReturnTypeResolver>();
        serviceProvider.Add<IMethodSignatureGenerator, MethodSignatureWriter>();
        serviceProvider.Add<IPathRenderer, UrlPathRenderer>();
        serviceProvider.Add<ErrorRenderer, ExceptionHandlerWriter>();
        // The body check goes through BodySerializer, and ModelParameterFilter is its
        // implementation here.
        serviceProvider.Add<BodySerializer, ModelParameterFilter>();
        serviceProvider.Add<IHttpCallGenerator, MethodBodyEmitter>();
        serviceProvider.Add<IImportManager, ImportResolver>();
        serviceProvider.Add<IHelperMethodGenerator, RetryWriter>();
        serviceProvider.Add<IClientCodeGenerator, PythonClientGenerator>();
        serviceProvider.Add<ClientCodeEmitter, ClientCodeEmitter>();
    }
}
