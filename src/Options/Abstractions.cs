using System;
using System.Collections.Generic;

namespace Abstractions
{
    internal interface IBuiltinTypeRules
    {
        bool IsBuiltinTypeName(string baseName);

        Type? GetBuiltinClrType(string baseName);
    }

    internal interface ITypeAliasFormatter
    {
        string BuildUnionTypeAlias(string typeName, List<string> memberExpressions);

        string BuildTypeAlias(string typeName, string baseType);
    }

    /// <summary>
    /// A source of type declarations for an alias formatter.
    /// </summary>
    internal interface ITypeDeclarationSource
    {
    }
}
