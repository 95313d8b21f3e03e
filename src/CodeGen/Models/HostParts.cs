using System;
using System.Collections.Generic;
using Attributes;
using CodeGen.Support;
using Contracts;

namespace CodeGen.Models
{
    /// <summary>
    /// What a generation pipeline reads of a host: its files, type configurations and name.
    /// </summary>
    internal interface HostContext
    {
        List<DocumentSpec> Documents { get; }

        List<FieldSpec> Fields { get; }

        string Name { get; }
    }

    /// <summary>
    /// Adds a model file; its entry is filled by the caller through the returned reference.
    /// </summary>
    internal interface IModelPart<T>
    {
        T AddModel(string typeName, out ServiceReference reference);
    }

    /// <summary>
    /// Adds a class whose header the host writes, optionally with a base class.
    /// </summary>
    internal interface IClientRegistrar<T>
    {
        T AddClass(string name, Action<ISyncServiceHandle> configure);

        T AddClass(string name, Action<ISyncServiceHandle> configure, out ServiceReference reference);
    }

    /// <summary>
    /// Adds a module whose writer writes the whole class, header included.
    /// </summary>
    internal interface IAsyncClientRegistrar<T>
    {
        T AddAsyncClass(string name, Action<IAsyncServiceHandle> configure);
    }

    internal interface ISchemaPart<T>
    {
    }

    internal interface IConfigPart<T>
    {
    }

    internal interface IUnionPart<T>
    {
    }

    internal interface IRefPart<T>
    {
    }

    internal interface IDefaultPart<T>
    {
    }

    internal interface IAliasPart<T>
    {
    }

    /// <summary>
    /// Configuration of one .NET type: custom enum values, JSON transport and the comment data
    /// that extensions add.
    /// </summary>
    internal class FieldSpec
    {
        private string? customized;
        private string? versionAdded;
        private string? versionChanged;
        private string? versionDeprecated;
        private string? versionRemoved;
        private readonly List<string> usings = new();
        private readonly List<string> tags = new();
        private readonly Dictionary<string, int?> customValues = new();
        private readonly Dictionary<string, string> customValueStrings = new();

        public FieldSpec(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public bool IsTransportDataForJsonSerializer { get; set; }

        public List<SummaryVersion> Versions { get; } = new();

        public List<ITypeCommentGeneratorExtension> TypeCommentGeneratorExtensions { get; } = new();

        public void Customized(string? value) => customized = value ?? customized;

        public void VersionAdded(string? value) => versionAdded = value ?? versionAdded;

        public void VersionChanged(string? value) => versionChanged = value ?? versionChanged;

        public void VersionDeprecated(string? value) => versionDeprecated = value ?? versionDeprecated;

        public void VersionRemoved(string? value) => versionRemoved = value ?? versionRemoved;

        public List<string> GetUsings() => usings;

        public List<string> GetTags() => tags;

        public Dictionary<string, int?> GetCustomValues() => customValues;

        public Dictionary<string, string> GetCustomValueStrings() => customValueStrings;

        public bool GetIsCustomValue() => customValues.Count > 0;
    }

    internal interface ITypeCommentGeneratorExtension
    {
        Func<Type, string?>? CustomizedCallback { get; }

        Func<Type, IEnumerable<string>>? UsingsCallback { get; }

        Func<Type, IEnumerable<string>>? TagsCallback { get; }

        Func<Type, string?>? VersionAddedCallback { get; }

        Func<Type, string?>? VersionChangedCallback { get; }

        Func<Type, string?>? VersionDeprecatedCallback { get; }

        Func<Type, string?>? VersionRemovedCallback { get; }

        Func<Type, IEnumerable<SummaryVersion>>? VersionCollectionCallback { get; }
    }

    internal interface ITypeConfigurationApplier
    {
        void ApplyAll(Type type, FieldSpec typeConfiguration, List<ITypeCommentGeneratorExtension> alternativeComments);
    }
}
