/*
 * Declares the contracts between the rendering stages, from writing a whole file and its imports
 * down to naming, filtering and describing single types, together with the small records passed
 * between them. Two helpers come with these contracts: an assignability check that understands
 * open generic types, and a comparer that matches types by name and assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Attributes;

namespace Adapters
{
    internal interface ITemplateRenderer
    {
        string Render(DocumentSpec sourceFileMeta);
    }

    internal interface IImportStatementGenerator
    {
        string Generate(DocumentSpec sourceFileMeta);
    }

    internal interface IEntryRenderer
    {
        /// <summary>
        /// In EntryRenderer, resolveTypes decides whether a template's placeholders are filled, and
        /// addImports decides whether named generated types are recorded for import.
        /// </summary>
        string Render(SummaryVersion entry, bool resolveTypes, bool addImports);
    }

    internal interface IAmbiguousTypeResolver
    {
        bool TryResolve(Type microServiceType);
    }

    internal interface ISourceFileAdditionalContentRetriever
    {
        List<Type> GetAdditionalTypes();
    }

    internal interface IImportResolver
    {
        List<string> GetImports(List<Type> types);

        List<string> GetImports(string code);
    }

    internal interface IContentPostProcessor
    {
        string Process(string content, string contextName, List<Type> knownTypes);
    }

    internal interface IOutputSettings
    {
        bool IncludeFileHeader();

        bool AddBlankLineAfterHeader();

        bool AddBlankLineAfterImports();

        bool IsJsonConverterEnabled();
    }

    internal interface IFileHeaderGenerator
    {
        string Generate(string contextName);
    }

    internal interface IKnownTypeRegistry
    {
        List<Type> GetKnownTypes();
    }

    internal enum IRenderOptions
    {
        KnownTypes,
        Everything
    }

    internal interface ICodeGenerationSettings
    {
        IRenderOptions GetRenderOptions();

        Func<Type, bool>? IsTransportDataForJsonSerializerCallback { get; }
    }

    internal interface ITypeExclusionFilter
    {
        bool IsExcluded(Type type);
    }

    internal interface ISourceReferenceCreator
    {
        string Create(Type type);
    }

    internal interface ITypeReferenceBuilder
    {
        /// <summary>
        /// EntryRenderer starts the numbering at 0 for each property type.
        /// </summary>
        string Build(Type type, int nextTypeParameterNumber);
    }

    internal interface ITypeNameProvider
    {
        string GetName(Type type);

        void Disambiguate(List<Type> types);
    }

    internal interface IJsonConverterGenerator
    {
        string Generate(JsonConverterMetaCreatorCommand command);
    }

    internal interface IConstructorParameterResolver
    {
        ParameterInfo[] Resolve(Type type);
    }

    internal interface ITypeCollector
    {
        List<Type> GetTypes();

        void Reset();
    }

    internal interface ITypeNamespaceHelper
    {
        List<string> GetNamespaces();

        List<Type> GetAcceptedTypes();
    }

    internal interface ITypeSummaryProvider
    {
        string GetSummary(Type type);
    }

    internal interface ISummaryEntryCollector
    {
        List<SummaryEntry> GetEntries();
    }

    internal interface ISourceFileTypeNamespaceHelper
    {
        string GetNamespace(Type type);
    }

    internal interface ITypeDeclarationBuilder
    {
        string BuildDeclaration(Type type);
    }

    internal interface IEnumDescriptorBuilder
    {
        /// <summary>
        /// EntryRenderer passes null for the configuration when rendering a .NET enum.
        /// </summary>
        EnumInfo Build(Type type, FieldSpec? typeConfiguration);
    }

    internal class SummaryEntry
    {
        public Type SubjectType { get; set; }

        public string Key { get; set; }

        public string Category { get; set; }

        public string Group { get; set; }
    }

    internal class JsonConverterMetaCreatorCommand
    {
        public string TypeName { get; set; }

        public List<JsonConverterMetaData> Parameters { get; set; }
    }

    internal class JsonConverterMetaData
    {
        public string Name { get; set; }

        public string TypeName { get; set; }

        public string DefaultValue { get; set; }

        public bool HasCustomDefaultValue { get; set; }
    }

    /// <summary>
    /// A constructor parameter whose default value is configured rather than declared.
    /// </summary>
    internal abstract class InjectionParameterInfo : ParameterInfo
    {
        public abstract bool HasCustomDefaultValue();
    }

    internal static class CoreExtensions
    {
        /// <summary>
        /// True when a value of type source can be assigned to target; an open generic target
        /// accepts its constructed types and the types that derive from them.
        /// </summary>
        public static bool IsAssignableTo(Type target, Type source)
        {
            // The target comes first in the argument order. Plain assignability covers non-generic
            // and closed generic targets.
            if (target.IsAssignableFrom(source))
            {
                return true;
            }

            // A closed target that is not directly assignable fails here.
            if (!target.IsGenericTypeDefinition)
            {
                return false;
            }

            // Walks the base chain: with target List<> and a class deriving from List<int>, the
            // base List<int> matches.
            for (var type = source; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == target)
                {
                    return true;
                }
            }

            // GetInterfaces includes inherited interfaces, so the target IEnumerable<> matches a
            // List<int> source.
            foreach (var implemented in source.GetInterfaces())
            {
                if (implemented.IsGenericType && implemented.GetGenericTypeDefinition() == target)
                {
                    return true;
                }
            }

            return false;
        }
    }

    internal class TypeEqualityComparer : IEqualityComparer<Type>
    {
        /// <summary>
        /// Types compare by full name and defining assembly rather than by reference.
        /// </summary>
        public bool Equals(Type? x, Type? y) => x?.FullName == y?.FullName && x?.Assembly == y?.Assembly;

        /// <summary>
        /// The hash falls back to the short name when a type has no full name.
        /// </summary>
        public int GetHashCode(Type obj) => (obj.FullName ?? obj.Name).GetHashCode();
    }
}
