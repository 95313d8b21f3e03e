using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Attributes;

namespace Adapters
{
    /// <summary>
    /// The services a .NET type's declaration is built with: a type of the run is named by its
    /// placeholder, which the entry renderer turns into the name of the type's declaration, imported
    /// from its file; other types are named by the type mapper. Types outside the run are left out
    /// of base lists.
    /// </summary>
    internal class TypeServices : ICodeGenerationSettings, ITypeExclusionFilter, ISourceReferenceCreator, ITypeReferenceBuilder,
        IJsonConverterGenerator, IConstructorParameterResolver, INameRules
    {
        private readonly TypeRegistry registry;
        private readonly TypeMapper typeMapper;

        public TypeServices(TypeRegistry registry, TypeMapper typeMapper)
        {
            this.registry = registry;
            this.typeMapper = typeMapper;
        }

        /// <summary>
        /// Enum members keep their integer values.
        /// </summary>
        public Func<Type, bool>? IsTransportDataForJsonSerializerCallback => null;

        /// <summary>
        /// The naming options rename the declarations; no rule renames a type here.
        /// </summary>
        public List<(string Pattern, string Replacement)> Rules { get; } = new();

        public List<(Func<Type, bool>? Condition, List<(string Pattern, string Replacement)> Rules)> ConditionalRules { get; } = new();

        /// <summary>
        /// The placeholder for the run's type at this index, e.g. "$clr2".
        /// </summary>
        public static string Placeholder(int index) => "$clr" + index;

        public IRenderOptions GetRenderOptions() => IRenderOptions.KnownTypes;

        public bool IsExcluded(Type type) => !registry.GetKnownTypes().Contains(type.IsGenericType ? type.GetGenericTypeDefinition() : type);

        public string Create(Type type) => Build(type, 0);

        /// <summary>
        /// "$clr3[T]" for a generic type of the run, "list[$clr0]" for a list of one, the type
        /// parameter's own name for a type parameter, so no numbering is needed.
        /// </summary>
        public string Build(Type type, int nextTypeParameterNumber)
        {
            registry.AddReferencedType(type);
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsGenericParameter || typeMapper.IsKnownType(type))
            {
                return type.IsGenericParameter ? type.Name : typeMapper.GetAnnotation(type);
            }

            var index = registry.GetKnownTypes().IndexOf(type.IsGenericType ? type.GetGenericTypeDefinition() : type);
            var arguments = type.IsArray ? new[] { type.GetElementType()! } : type.GetGenericArguments();
            string Arguments() => string.Join(", ", arguments.Select(argument => Build(argument, nextTypeParameterNumber))) + "]";
            if (index >= 0)
            {
                return Placeholder(index) + (arguments.Length > 0 ? "[" + Arguments() : string.Empty);
            }

            // A list or dict annotation takes the names of its item types.
            var name = typeMapper.GetAnnotation(type);
            var bracket = name.IndexOf('[');
            return bracket < 0 ? name : name.Substring(0, bracket + 1) + Arguments();
        }

        /// <summary>
        /// Python models are read from JSON by their field names, so no converter is written.
        /// </summary>
        public string Generate(JsonConverterMetaCreatorCommand command) => string.Empty;

        public ParameterInfo[] Resolve(Type type)
        {
            return type.GetConstructors().OrderByDescending(constructor => constructor.GetParameters().Length).FirstOrDefault()?.GetParameters() ?? Array.Empty<ParameterInfo>();
        }
    }
}
