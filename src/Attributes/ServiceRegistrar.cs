/*
 * Forwards the supplied service provider to ServiceHost.Register as a static entry point.
 */
using ClientGenerator.Core;

namespace Attributes
{
    internal static class ServiceRegistrar
    {
        public static void RegisterServices(SimpleServiceProvider.ServiceProvider serviceProvider)
        {
            ServiceHost.Register(serviceProvider);
        }
    }
}
