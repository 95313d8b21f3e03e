/*
 * Fluent option surface handed to callers. FastApi and Python settings are written through
 * builders into one shared FastApiOptions, OpenApi settings go into a shared OpenApiOptions, and
 * diagnostics, file management and naming are forwarded to the wrapped IOptions. Every method
 * returns the same instance, so calls can be chained.
 */
using Adapters;
using ClientGenerator;
using ClientGenerator.Core;
using CodeGen.Python;
using CodeGen.Support;
using EvteNia.Core.Options.Fluent;
using EvteNia.OpenApi.Options.Fluent;
using EvteNia.Python.Http.Shared.Options.Fluent;
using EvteNia.Python.Http.Shared.Options.Fluent.Contexts;
using EvteNia.Python.OpenApi.FastApi.Options.Fluent;
using System;

namespace Options;

/// <summary>
/// Class for optional configuration used when generating code using Python FastApi.
/// </summary>
internal class FastApiFluentOptions : IOpenApiFastApiFluentOptions
{
    private readonly IOptions baseOptions;
    private readonly FastApiOptions fastApiOptions;
    private readonly OpenApiOptions openApiOptions;

    /// <summary>
    /// Uses a new OpenApiOptions that no caller holds, so changes made through WithOpenApiOptions
    /// stay inside this instance.
    /// </summary>
    public FastApiFluentOptions(IOptions baseOptions, FastApiOptions fastApiOptions) : this(baseOptions, fastApiOptions, new OpenApiOptions())
    {
    }

    public FastApiFluentOptions(IOptions baseOptions, FastApiOptions fastApiOptions, OpenApiOptions openApiOptions)
    {
        // Each reference is required; a null argument throws ArgumentNullException.
        this.baseOptions = baseOptions ?? throw new ArgumentNullException(nameof(baseOptions));
        this.fastApiOptions = fastApiOptions ?? throw new ArgumentNullException(nameof(fastApiOptions));
        this.openApiOptions = openApiOptions ?? throw new ArgumentNullException(nameof(openApiOptions));
    }

    public FastApiOptions FastApiOptions => fastApiOptions;

    public IOptions BaseOptions => baseOptions;

    public OpenApiOptions OpenApiOptions => openApiOptions;

    /// <inheritdoc />
    public IOpenApiFastApiFluentOptions WithPythonOptions(Action<IPythonOptionsBuilder> configure)
    {
        if (configure == null)
        {
            throw new ArgumentNullException(nameof(configure));
        }
        // The builder is given the shared fastApiOptions instance rather than a copy.
        PythonOptionsBuilder options = new(fastApiOptions);
        configure(options);
        return this;
    }

    /// <inheritdoc />
    IPythonFluentOptions IPythonContext<IPythonFluentOptions>.WithPythonOptions(Action<IPythonOptionsBuilder> configure)
    {
        // The explicit interface form routes through the public overload and returns this same
        // instance, typed as IPythonFluentOptions.
        return WithPythonOptions(configure);
    }

    /// <inheritdoc />
    public IOpenApiFastApiFluentOptions WithFastApiOptions(Action<IFastApiOptionsBuilder> configure)
    {
        if (configure == null)
        {
            throw new ArgumentNullException(nameof(configure));
        }
        // FastApiOptionsBuilder sets PydanticModels and FastApiValidation on the shared
        // fastApiOptions; for example, WithPydanticModels also switches Mode to Pydantic.
        FastApiOptionsBuilder options = new(fastApiOptions);
        configure(options);
        return this;
    }

    /// <inheritdoc />
    public IOpenApiFastApiFluentOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure)
    {
        // Forwarded unchanged, so the effect lands on whichever IOptions was passed in: the
        // throwaway one from the first option run or the pipeline's.
        baseOptions.WithDiagnostics(configure);
        return this;
    }

    /// <inheritdoc />
    public IOpenApiFastApiFluentOptions WithFileManagement(Action<IFileManagementBuilder> configure)
    {
        baseOptions.WithFileManagement(configure);
        return this;
    }

    /// <inheritdoc />
    public IOpenApiFastApiFluentOptions WithNaming(Action<INamingBuilder> configure)
    {
        baseOptions.WithNaming(configure);
        return this;
    }

    /// <inheritdoc />
    public IOpenApiFastApiFluentOptions WithOpenApiOptions(Action<IOpenApiOptionsBuilder> configure)
    {
        if (configure == null)
        {
            throw new ArgumentNullException(nameof(configure));
        }
        // Copies the six current OpenApi settings into a bag for the builder to edit;
        // AllowAdditionalProperties is not among them and keeps its value.
        OptionsBag optionsData = new()
                                 {
                                     StrictValidation = openApiOptions.StrictValidation,
                                     OperationFilter = openApiOptions.OperationFilter,
                                     HeaderFilter = openApiOptions.HeaderFilter,
                                     ResolveDuplicatesEnabled = openApiOptions.ResolveDuplicatesEnabled,
                                     StandardizeInvalidIdentifiers = openApiOptions.StandardizeInvalidIdentifiers,
                                     StandardizeInvalidPropertyNames = openApiOptions.StandardizeInvalidPropertyNames
                                 };
        OpenApiOptionsBuilder options = new(optionsData);
        configure(options);
        // Copies the bag back only after configure returns, so an exception from configure leaves
        // openApiOptions unchanged.
        openApiOptions.ResolveDuplicatesEnabled = optionsData.ResolveDuplicatesEnabled;
        openApiOptions.StandardizeInvalidIdentifiers = optionsData.StandardizeInvalidIdentifiers;
        openApiOptions.StandardizeInvalidPropertyNames = optionsData.StandardizeInvalidPropertyNames;
        openApiOptions.StrictValidation = optionsData.StrictValidation;
        openApiOptions.OperationFilter = optionsData.OperationFilter;
        openApiOptions.HeaderFilter = optionsData.HeaderFilter;
        return this;
    }
}
