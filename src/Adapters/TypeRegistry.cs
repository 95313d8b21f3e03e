using System;
using System.Collections.Generic;
using System.Linq;
using Attributes;

namespace Adapters
{
    /// <summary>
    /// The .NET types of a run: the known types, the types whose Python names must not clash, and
    /// the names they get; it also collects the CLR types the current file refers to.
    /// </summary>
    internal class TypeRegistry : IKnownTypeRegistry, ITypeCollector, ITypeNamespaceHelper, ITypeNameProvider, ISourceFileAdditionalContentRetriever
    {
        private readonly List<Type> types;
        private readonly Dictionary<Type, string> names = new();
        private readonly List<Type> referencedTypes = new();
        private List<Type> collectedTypes;

        public TypeRegistry(List<Type> types)
        {
            this.types = types;
            collectedTypes = types.ToList();
        }

        /// <summary>
        /// Names a type that has no disambiguated name yet.
        /// </summary>
        public ITypeNameResolver? NameResolver { get; set; }

        public List<Type> GetKnownTypes() => types;

        public List<Type> GetTypes() => collectedTypes;

        /// <summary>
        /// Starts a new collection pass over the run's types.
        /// </summary>
        public void Reset() => collectedTypes = types.ToList();

        public List<string> GetNamespaces() => types.Select(type => type.Namespace ?? string.Empty).Distinct().ToList();

        /// <summary>
        /// No type is exempt from the clash check.
        /// </summary>
        public List<Type> GetAcceptedTypes() => new();

        public string GetName(Type type)
        {
            return names.TryGetValue(type, out var name) ? name : NameResolver?.ResolveName(type) ?? type.Name;
        }

        /// <summary>
        /// Prefixes each name with the last part of its type's namespace: Shop.Pet and Zoo.Pet give
        /// ShopPet and ZooPet.
        /// </summary>
        public void Disambiguate(List<Type> clashingTypes)
        {
            foreach (var type in clashingTypes)
            {
                var prefix = (type.Namespace ?? string.Empty).Split('.').Last();
                names[type] = prefix + GetName(type);
            }
        }

        public void AddReferencedType(Type type)
        {
            if (!referencedTypes.Contains(type))
            {
                referencedTypes.Add(type);
            }
        }

        /// <summary>
        /// The CLR types referred to since the last call.
        /// </summary>
        public List<Type> GetAdditionalTypes()
        {
            var result = referencedTypes.ToList();
            referencedTypes.Clear();
            return result;
        }
    }
}
