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
    }
}
