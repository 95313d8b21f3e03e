/*
 * Entry points for a Python generation run: each Generate overload passes a host or a type list,
 * with an optional target and options callback, to GenerationPipeline along with ConfigureTargets,
 * which fills the service container. Register adds the Python-specific services, and three further
 * registrars run after it.
 */
using System;
using System.Collections.Generic;
using Attributes;
using CodeGen.Python;
using Contracts;
using Generation;
using EvteNia.Core.Options.Fluent;

namespace CodeGen.Support;

internal static class FastApiServices
{
    public static IGenerationTask Generate(IGeneratorHost host, string target,
        Action<IOptions> optionsAction = null)
    {
        // The direct cast throws InvalidCastException for a host that is not a HostContext.
        return GenerationPipeline.Create((HostContext)host, target, optionsAction, ConfigureTargets);
    }

    /// <summary>
    /// Overloads without a target return an IGenerationStep instead of an IGenerationTask.
    /// </summary>
    public static IGenerationStep Generate(IGeneratorHost host, Action<IOptions> optionsAction = null)
    {
        return GenerationPipeline.Create((HostContext)host, optionsAction, ConfigureTargets);
    }

    public static IGenerationTask Generate(IEnumerable<Type> types, string target,
        Action<IOptions> optionsAction = null)
    {
        return GenerationPipeline.Create(types, target, optionsAction, ConfigureTargets);
    }

    public static IGenerationStep Generate(IEnumerable<Type> types, Action<IOptions> optionsAction = null)
    {
        return GenerationPipeline.Create(types, optionsAction, ConfigureTargets);
    }

    /// <summary>
    /// Registers everything a Python generation run uses: the model services, the Python
    /// implementations of the generic abstractions, and the client generator.
    /// </summary>
    public static void ConfigureTargets(SimpleServiceProvider.ServiceProvider services)
    {
        // Register runs first, so its settings check sees only what was in the container before
        // this call.
        Register(services);
        Adapters.ServiceRegistrations.RegisterServices(services);
        ServiceRegistration.RegisterServices(services);
        ServiceRegistrar.RegisterServices(services);
    }

    public static void Register(SimpleServiceProvider.ServiceProvider services)
    {
        services.Add<TypingImportTracker, TypingImportTracker>();
        // Get serves as a presence probe: any exception it throws is read as no settings
        // registered, and a default instance is added; settings registered earlier are kept.
        try
        {
            services.Get<FastApiSettings>();
        }
        catch
        {
            // The default instance has both PydanticModels and IsStrict set to false.
            services.Add<FastApiSettings>(new FastApiSettings());
        }

        // Each Add maps an abstraction to its Python implementation in this container.
        services.Add<TypeMapper, PythonTypeMapper>();
        services.Add<RendererBase, PythonModelRenderer>();
        services.Add<IConstructorWriter, PythonConstructorWriter>();
        services.Add<IImportFormatter, PythonImportWriter>();
        services.Add<INamingConvention, PythonNameConverter>();
        services.Add<IIndenter, TextIndenter>();
        services.Add<ITypeAliasParser, TypeAliasParser>();
        services.Add<ITypeImportProvider, TypeImportProvider>();
        services.Add<CommentRenderer, DocstringFormatter>();
        services.Add<ITypeNameResolver, PythonTypeNameResolver>();
        services.Add<INamingService, PythonParameterNamer>();
    }
}
