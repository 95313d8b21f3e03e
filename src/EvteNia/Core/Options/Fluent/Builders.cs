/*
 * Declares the fluent builder interfaces that configure generation: diagnostics, dynamic
 * templates, file management, type filtering, generation switches and naming. Each method returns
 * its own builder interface, so calls chain. The context interfaces hand these builders to an
 * Action callback through WithDiagnostics, WithFileManagement and WithNaming. Naming transformers
 * receive an INamingContext holding the current type name, file name and path, and return the
 * string to use in their place.
 */
using System;
using System.Reflection;
using Rendering;

namespace EvteNia.Core.Options.Fluent;

public interface IDiagnosticsBuilder
{
    IDiagnosticsBuilder Verbose();
    IDiagnosticsBuilder WithLogger(Action<string> logger);
}

internal interface IDynamicTemplateBuilder
{
    /// <summary>
    /// The predicate picks the types whose template model the configure callback receives.
    /// </summary>
    IDynamicTemplateBuilder WithDynamicTemplate(Func<Type, bool> predicate, Action<ITemplateModel> configure);
}

public interface IFileManagementBuilder
{
    IFileManagementBuilder CleanDestination();
    IFileManagementBuilder CleanDirectories(params string[] directories);
    IFileManagementBuilder AlwaysOverwrite();
    /// <summary>
    /// AlwaysOverwrite, OnlyWhenModelChanged and OnlyWhenNew are separate chainable calls; the
    /// interface itself doesn't say how they combine.
    /// </summary>
    IFileManagementBuilder OnlyWhenModelChanged();
    IFileManagementBuilder OnlyWhenNew();
}

public interface IFilterRulesBuilder
{
    IFilterRulesBuilder ExcludeTypes<T>();
    IFilterRulesBuilder ExcludeTypes(params Type[] types);
    IFilterRulesBuilder ExcludeTypesByName(params string[] typeNames);
    IFilterRulesBuilder MatchTypes(string pattern);
    IFilterRulesBuilder MatchTypes(Func<Type, bool> predicate);
    IFilterRulesBuilder MatchNamespaces(string pattern);
}

internal interface IGenerationBuilder
{
    IGenerationBuilder WithRenderOptions(IRenderOptions renderOptions);
    IGenerationBuilder WithDefaults();
    IGenerationBuilder WithSyncMethods();
    IGenerationBuilder WithAsyncMethods();
    IGenerationBuilder WithStrictTypes();
    /// <summary>
    /// MatchTypes, FilterTypes and IncludeTypes all take the same Type predicate shape; their
    /// differences aren't expressed in this interface.
    /// </summary>
    IGenerationBuilder MatchTypes(Func<Type, bool> predicate);
    IGenerationBuilder FilterTypes(Func<Type, bool> predicate);
    IGenerationBuilder WithNamingRules(INamingRules namingRules);
    IGenerationBuilder IncludeTypes(Func<Type, bool> predicate);
    /// <summary>
    /// The selector is called per type and returns the ConstructorInfo to use for it.
    /// </summary>
    IGenerationBuilder WithConstructorSelector(Func<Type, ConstructorInfo> selector);
}

public interface INamingBuilder
{
    INamingBuilder Types(Func<INamingContext, string> transformer);
    INamingBuilder Paths(Func<INamingContext, string> transformer);
    INamingBuilder FileNames(Func<INamingContext, string> transformer);
}

public interface INamingContext
{
    string TypeName { get; }
    string FileName { get; }
    string Path { get; }
}
