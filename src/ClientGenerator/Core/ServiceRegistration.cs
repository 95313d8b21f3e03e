using ClientGenerator.Models;

namespace ClientGenerator.Core;

/// <summary>
/// Registers the generator services in the SimpleServiceProvider.
/// </summary>
internal static class ServiceRegistration
{
    /// <summary>
    /// Registers all generator services in the SimpleServiceProvider.
    /// </summary>
    /// <param name="services">The SimpleServiceProvider instance.</param>
    public static void RegisterServices(this SimpleServiceProvider.ServiceProvider services)
    {
        // Each interface maps to one implementation, so a generator variant swaps behaviour by
        // changing the type registered here.
        services.Add<IOptionsBuilderProvider, OptionsBuilderProvider>();
        services.Add<IOperationInfoProvider, OperationInfoProvider>();
        services.Add<IContextProvider, ContextProvider>();
        services.Add<IMethodNameResolver, MethodNameResolver>();
        services.Add<IParameterProvider, ParameterProvider>();
        services.Add<IMetadataProvider, MetadataProvider>();
        // Documentation for every service and operation comes from this registration, and it needs
        // an IMetadataProvider to construct.
        services.Add<IDocumentationGenerator, JsDocGenerator>();
        services.Add<IPlatformInfoProvider, PlatformInfoProvider>();
    }
}
