using System;
using EvteNia.OpenApi.Models;

namespace Options
{
    /// <summary>
    /// Options used when reading the OpenApi document.
    /// </summary>
    internal class OpenApiOptions
    {
        /// <summary>
        /// Schemas with additionalProperties become dictionaries of that value type.
        /// </summary>
        public bool AllowAdditionalProperties { get; set; }

        /// <summary>
        /// Two schemas whose names become the same Python name get distinct names.
        /// </summary>
        public bool ResolveDuplicatesEnabled { get; set; } = true;

        /// <summary>
        /// Schema names that are no Python identifiers are made into one, e.g. "pet-list" into
        /// "PetList".
        /// </summary>
        public bool StandardizeInvalidIdentifiers { get; set; } = true;

        /// <summary>
        /// Property names that are no Python identifiers are made into one.
        /// </summary>
        public bool StandardizeInvalidPropertyNames { get; set; } = true;

        public bool StrictValidation { get; set; }

        public Func<IOperationContext, bool>? OperationFilter { get; set; }

        public Func<IHeaderFilterContext, bool>? HeaderFilter { get; set; }
    }

    internal interface INameResolver
    {
        string ToPythonIdentifier(string name);

        bool IsReservedName(string name);
    }

    /// <summary>
    /// Formats a .NET type as its Python type name.
    /// </summary>
    internal class PythonTypeNameFormatter : Adapters.ITypeNameFormatter
    {
        private readonly Attributes.ITypeNameResolver typeNameResolver;

        public PythonTypeNameFormatter(Attributes.ITypeNameResolver typeNameResolver)
        {
            this.typeNameResolver = typeNameResolver;
        }

        public string Format(Type type) => typeNameResolver.ResolveName(type);
    }
}
