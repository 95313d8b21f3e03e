/*
 * Joins the Python, OpenApi, diagnostics, file management and naming contexts, each typed with
 * this interface, so chained calls keep returning FastApi options.
 */
using System;
using EvteNia.Core.Options.Fluent.Contexts;
using EvteNia.OpenApi.Options.Fluent;
using EvteNia.Python.Http.Shared.Options.Fluent;
using EvteNia.Python.Http.Shared.Options.Fluent.Contexts;

namespace EvteNia.Python.OpenApi.FastApi.Options.Fluent;

/// <summary>
/// Every option of OpenAPI Python FastApi generation; each call returns the options so calls can be
/// chained.
/// </summary>
public interface IOpenApiFastApiFluentOptions : IPythonFluentOptions, IPythonContext<IOpenApiFastApiFluentOptions>,
    IOpenApiContext<IOpenApiFastApiFluentOptions>, IDiagnosticsContext<IOpenApiFastApiFluentOptions>,
    IFileManagementContext<IOpenApiFastApiFluentOptions>, INamingContext<IOpenApiFastApiFluentOptions>
{
    /// <summary>
    /// The new modifier hides the inherited WithPythonOptions, so that a chain stays on this
    /// interface.
    /// </summary>
    new IOpenApiFastApiFluentOptions WithPythonOptions(Action<IPythonOptionsBuilder> configure);

    IOpenApiFastApiFluentOptions WithFastApiOptions(Action<IFastApiOptionsBuilder> configure);
}

/// <summary>
/// Each builder method returns the builder, so settings chain inside the WithFastApiOptions
/// callback.
/// </summary>
public interface IFastApiOptionsBuilder
{
    IFastApiOptionsBuilder WithPydanticModels();
    IFastApiOptionsBuilder WithFastApiValidation();
}
