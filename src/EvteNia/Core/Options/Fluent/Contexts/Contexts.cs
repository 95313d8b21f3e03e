/*
 * Each context takes an Action that configures one builder and returns TOptions, so option objects
 * chain these calls; out lets a more derived options type be returned.
 */
using System;

namespace EvteNia.Core.Options.Fluent.Contexts;

public interface IDiagnosticsContext<out TOptions>
{
    TOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure);
}

public interface IFileManagementContext<out TOptions>
{
    TOptions WithFileManagement(Action<IFileManagementBuilder> configure);
}

public interface INamingContext<out TOptions>
{
    TOptions WithNaming(Action<INamingBuilder> configure);
}
