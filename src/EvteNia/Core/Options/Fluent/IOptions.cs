using EvteNia.Core.Options.Fluent.Contexts;

namespace EvteNia.Core.Options.Fluent;

/// <summary>
/// The generic options of a generation pipeline: naming, file management and diagnostics.
/// </summary>
public interface IOptions : INamingContext<IOptions>, IFileManagementContext<IOptions>, IDiagnosticsContext<IOptions>
{
}
