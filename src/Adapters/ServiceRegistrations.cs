/*
 * Binds each code-generation service interface to the class that supplies it, filling the given
 * provider in one pass. Python-specific classes supply type-name formatting, builtin type rules
 * and field writing.
 */
using Abstractions;
using CodeGen.Emission;
using Options;
using SimpleServiceProvider;

namespace Adapters;

internal static class ServiceRegistrations
{
    public static void RegisterServices(ServiceProvider provider)
    {
        provider.Add<ITypeNameFormatter, PythonTypeNameFormatter>();
        provider.Add<INameResolver, DefaultNameResolver>();
        provider.Add<ITypeAliasFormatter, TypeAliasFormatter>();
        provider.Add<IBuiltinTypeRules, PythonTypeNameRules>();
        provider.Add<IFieldWriter, FieldDeclarationWriter>();
        provider.Add<ITypeDeclarationBuilder, TypeDeclarationBuilder>();
        provider.Add<IEnumDescriptorBuilder, EnumDescriptorBuilder>();
        // The seven registrations from here through INameRules all name TypeServices, so one class
        // backs settings, exclusion filtering, source and type references, JSON converters,
        // constructor parameters and name rules.
        provider.Add<ICodeGenerationSettings, TypeServices>();
        provider.Add<ITypeExclusionFilter, TypeServices>();
        provider.Add<ISourceReferenceCreator, TypeServices>();
        provider.Add<ITypeReferenceBuilder, TypeServices>();
        provider.Add<IJsonConverterGenerator, TypeServices>();
        provider.Add<IConstructorParameterResolver, TypeServices>();
        provider.Add<Attributes.INameRules, TypeServices>();
    }
}
