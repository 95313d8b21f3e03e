using Abstractions;
using CodeGen.Emission;
using Options;
using SimpleServiceProvider;

namespace Adapters;

/// <summary>
/// Maps each code-generation abstraction to its Python implementation; each interface gets exactly
/// one implementation here.
/// </summary>
internal static class ServiceRegistrations
{
    public static void RegisterServices(ServiceProvider provider)
    {
        provider.Add<ITypeNameFormatter, PythonTypeNameFormatter>();
        provider.Add<INameResolver, DefaultNameResolver>();
        provider.Add<ITypeAliasFormatter, TypeAliasFormatter>();
        provider.Add<IBuiltinTypeRules, PythonTypeNameRules>();
        provider.Add<IFieldWriter, FieldDeclarationWriter>();
        provider.Add<d.ITypeDeclarationBuilder, TypeDeclarationBuilder>();
        provider.Add<d.IEnumDescriptorBuilder, EnumDescriptorBuilder>();
        provider.Add<d.ICodeGenerationSettings, TypeServices>();
        provider.Add<d.ITypeExclusionFilter, TypeServices>();
        provider.Add<d.ISourceReferenceCreator, TypeServices>();
        provider.Add<d.ITypeReferenceBuilder, TypeServices>();
        provider.Add<d.IJsonConverterGenerator, TypeServices>();
        provider.Add<d.IConstructorParameterResolver, TypeServices>();
        provider.Add<Attributes.INameRules, TypeServices>();
    }
}
