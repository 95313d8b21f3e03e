/*
 * Declares the Python option interfaces, each of which closes its generic bases over itself. The
 * builder does so over every HTTP capability, and the fluent options over the Python context.
 */
using EvteNia.Http.Shared.Options.Fluent;
using EvteNia.Http.Shared.Options.Fluent.Capabilities;
using EvteNia.Python.Http.Shared.Options.Fluent.Contexts;

namespace EvteNia.Python.Http.Shared.Options.Fluent;

/// <summary>
/// Python client options: the shared HTTP options plus every client capability.
/// </summary>
public interface IPythonOptionsBuilder : IHttpOptionsBuilder<IPythonOptionsBuilder>, ISupportsTimeout<IPythonOptionsBuilder>,
    ISupportsErrorHandling<IPythonOptionsBuilder>, ISupportsBaseUrlEnvVar<IPythonOptionsBuilder>,
    ISupportsBearerAuth<IPythonOptionsBuilder>, ISupportsBasicAuth<IPythonOptionsBuilder>, ISupportsRetries<IPythonOptionsBuilder>,
    ISupportsSyncMethods<IPythonOptionsBuilder>, ISupportsCamelCaseAliases<IPythonOptionsBuilder>,
    ISupportsCustomHeaders<IPythonOptionsBuilder>
{
}

/// <summary>
/// Stands apart from IPythonOptionsBuilder: neither interface extends the other.
/// </summary>
public interface IPythonFluentOptions : IPythonContext<IPythonFluentOptions>
{
}
