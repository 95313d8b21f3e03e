/*
 * Builds the declaration text for a type. The renderer supplies a class header, and for non-enum,
 * non-interface types an optional JSON converter is added, built from the resolved constructor
 * parameters. Non-enum types also get a base list. The base list names the base type when it is
 * neither known to the type mapper nor excluded, plus the interfaces the type adds itself, after
 * exclusion and render-option filtering. Generic parameter numbers for the base type and
 * interfaces are handed out in sequence so they do not collide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Attributes;

namespace Adapters
{
    internal class TypeDeclarationBuilder : ITypeDeclarationBuilder
    {
        private readonly ICodeGenerationSettings _settings;
        private readonly ITypeExclusionFilter _typeExclusionFilter;
        private readonly ISourceReferenceCreator _sourceReferenceCreator;
        private readonly ITypeReferenceBuilder _typeReferenceBuilder;
        private readonly ITypeNameProvider _typeNameProvider;
        private readonly IKnownTypeRegistry _knownTypeRegistry;
        private readonly TypeMapper _typeMapper;
        private readonly RendererBase _renderer;
        private readonly IOutputSettings _outputSettings;
        private readonly IJsonConverterGenerator _jsonConverterGenerator;
        private readonly IConstructorParameterResolver _constructorParameterResolver;

        public TypeDeclarationBuilder(
            ICodeGenerationSettings settings,
            ITypeExclusionFilter typeExclusionFilter,
            ISourceReferenceCreator sourceReferenceCreator,
            ITypeReferenceBuilder typeReferenceBuilder,
            ITypeNameProvider typeNameProvider,
            IKnownTypeRegistry knownTypeRegistry,
            TypeMapper typeMapper,
            RendererBase renderer,
            IOutputSettings outputSettings,
            IJsonConverterGenerator jsonConverterGenerator,
            IConstructorParameterResolver constructorParameterResolver)
        {
            _settings = settings;
            _typeExclusionFilter = typeExclusionFilter;
            _sourceReferenceCreator = sourceReferenceCreator;
            _typeReferenceBuilder = typeReferenceBuilder;
            _typeNameProvider = typeNameProvider;
            _knownTypeRegistry = knownTypeRegistry;
            _typeMapper = typeMapper;
            _renderer = renderer;
            _outputSettings = outputSettings;
            _jsonConverterGenerator = jsonConverterGenerator;
            _constructorParameterResolver = constructorParameterResolver;
        }

        public string BuildDeclaration(Type type)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // IsAbstract leaves out static classes, which metadata marks as both abstract and
            // sealed. The declared name uses type parameter number 0.
            ClassInfo meta = new ClassInfo
            {
                IsInterface = type.IsInterface,
                IsConcreteClass = type.IsClass && !type.IsAbstract,
                IsEnum = type.IsEnum,
                IsAbstract = type.IsAbstract && !IsStaticClass(type),
                Name = type.Name,
                DeclaredName = _typeReferenceBuilder.Build(type, 0)
            };

            stringBuilder.Append(_renderer.RenderClassHeader(meta));

            // A converter is emitted only when the feature is enabled and the resolver returns at
            // least one constructor parameter.
            if (!type.IsEnum && !type.IsInterface && _outputSettings.IsJsonConverterEnabled())
            {
                ParameterInfo[] constructorParams = _constructorParameterResolver.Resolve(type);
                if (constructorParams != null && constructorParams.Length > 0)
                {
                    JsonConverterMetaCreatorCommand jsonConverterMetaCreatorCommand = new JsonConverterMetaCreatorCommand
                    {
                        TypeName = type.Name,
                        Parameters = constructorParams.Select(CreateJsonConverterMetaData).ToList()
                    };
                    stringBuilder.Append(_jsonConverterGenerator.Generate(jsonConverterMetaCreatorCommand));
                }
            }

            if (!type.IsEnum)
            {
                // Numbering continues after the type's own arguments. For Foo<A, B> it starts at
                // 3, so the base type gets 3 and the interfaces get 4, 5 and so on.
                // GenericTypeArguments is empty for an open generic definition, so that case
                // starts at 1.
                int nextTypeParameterNumber = type.IsGenericType ? type.GenericTypeArguments.Length + 1 : 1;
                bool fromAnotherFileSource = type.BaseType != null
                                             && !_typeMapper.IsKnownType(type.BaseType)
                                             && !_typeExclusionFilter.IsExcluded(type.BaseType);
                string baseTypeName = null;
                if (fromAnotherFileSource)
                {
                    baseTypeName = _typeReferenceBuilder.Build(type.BaseType, nextTypeParameterNumber);
                }

                // Interfaces that arrive through the base type are filtered out below, leaving
                // only those this type adds itself.
                Type[] baseInterfaces = type.BaseType != null ? type.BaseType.GetInterfaces() : Array.Empty<Type>();
                List<Type> knownInterfaces = _knownTypeRegistry.GetKnownTypes();

                List<string> implementationInterfaceNames =
                    new List<string>();
                // An interface passes if it is not excluded and either the render option is
                // Everything or it matches a known type. A match means
                // CoreExtensions.IsAssignableTo holds, or the interface's generic definition is
                // registered; for example, IList<int> passes when IList<> is registered.
                List<Type> interfaces = type.GetInterfaces()
                    .Where(IsIncluded)
                    .Where(interfaceType =>
                        _settings.GetRenderOptions() == IRenderOptions.Everything
                        || (knownInterfaces.Any(knownInterface => CoreExtensions.IsAssignableTo(knownInterface, interfaceType))
                            || (interfaceType.IsGenericType && knownInterfaces.Contains(interfaceType.GetGenericTypeDefinition()))))
                    .Where(interfaceType => !baseInterfaces.Contains(interfaceType))
                    .ToList();

                for (int i = 0; i < interfaces.Count; i++)
                {
                    // The pre-increment gives the first interface one more than the base type's
                    // number.
                    implementationInterfaceNames.Add(_typeReferenceBuilder.Build(interfaces[i], nextTypeParameterNumber += 1));
                }

                TypeDescriptor classDeclarationMeta = new TypeDescriptor
                {
                    IsClass = !type.IsInterface,
                    BaseTypeName = baseTypeName,
                    InterfaceNames = implementationInterfaceNames,
                    Type = type,
                    IsPartial = false
                };
                stringBuilder.Append(_renderer.RenderBaseList(classDeclarationMeta));
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// True for types flagged as both abstract and sealed, which is how static classes appear
        /// in metadata.
        /// </summary>
        private static bool IsStaticClass(Type type)
        {
            return type.Attributes.HasFlag(TypeAttributes.Abstract)
                   && type.Attributes.HasFlag(TypeAttributes.Sealed)
                   && type.Attributes.HasFlag(TypeAttributes.AnsiClass);
        }

        /// <summary>
        /// The default value is always empty. HasCustomDefaultValue can be true only for an
        /// InjectionParameterInfo; any other parameter gets false.
        /// </summary>
        private JsonConverterMetaData CreateJsonConverterMetaData(ParameterInfo paramInfo)
        {
            bool customDefaultValue;
            if (paramInfo is InjectionParameterInfo injectionParameterInfo)
            {
                customDefaultValue = injectionParameterInfo.HasCustomDefaultValue();
            }
            else
            {
                customDefaultValue = false;
            }
            return new JsonConverterMetaData
            {
                Name = paramInfo.Name ?? string.Empty,
                TypeName = _sourceReferenceCreator.Create(paramInfo.ParameterType),
                DefaultValue = string.Empty,
                HasCustomDefaultValue = customDefaultValue
            };
        }

        /// <summary>
        /// Used as a method group in the interface filter above.
        /// </summary>
        private bool IsIncluded(Type interfaceType)
        {
            return !_typeExclusionFilter.IsExcluded(interfaceType);
        }
    }
}
