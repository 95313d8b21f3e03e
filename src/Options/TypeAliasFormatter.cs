using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;

namespace Options;

/// <summary>
/// Builds Python type alias lines, with the whole right-hand side written as a quoted string so
/// forward references to types defined later still parse.
/// </summary>
internal class TypeAliasFormatter : ITypeAliasFormatter
{
    /// <summary>
    /// This set is larger than the one in PythonTypeNameRules; an alias named with any of these
    /// gets the "Model" suffix.
    /// </summary>
    private static readonly HashSet<string> TypingNames = new(StringComparer.Ordinal)
    {
        "List", "Dict", "Set", "Tuple", "Type", "Optional", "Union", "Callable",
        "Awaitable", "Iterable", "Iterator", "Generator", "Sequence", "Mapping",
        "MutableMapping", "MutableSequence", "MutableSet", "FrozenSet", "DefaultDict",
        "OrderedDict", "Counter", "Deque", "ChainMap", "Enum", "Protocol"
    };

    /// <summary>
    /// Appends "Model" only when the name is in TypingNames, e.g. "Dict" becomes "DictModel" and
    /// "Pet" stays "Pet"; null or empty is returned as is.
    /// </summary>
    private static string GetModelClassName(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return typeName;
        }

        if (!TypingNames.Contains(typeName))
        {
            return typeName;
        }

        return typeName + "Model";
    }

    /// <summary>
    /// Emit a Python union type alias
    /// </summary>
    /// <param name="typeName">The name of the union type</param>
    /// <param name="memberExpressions">The list of type expressions to include in the union</param>
    /// <returns>Python code for the union type</returns>
    public string BuildUnionTypeAlias(string typeName, List<string> memberExpressions)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            // An empty name also throws ArgumentNullException, not only null.
            throw new ArgumentNullException(nameof(typeName));
        }

        if (memberExpressions == null || !memberExpressions.Any())
        {
            throw new ArgumentException("Union must have at least one member", nameof(memberExpressions));
        }

        // Add "Model" suffix to the union type name to avoid conflicts
        var modelTypeName = GetModelClassName(typeName);

        // Example: typeName "Pet", members ["Cat", "Dog"] gives: Pet: TypeAlias = "Cat | Dog".
        return $"{modelTypeName}: TypeAlias = \"{string.Join(" | ", memberExpressions)}\"";
    }

    /// <summary>
    /// Emit a Python alias type definition
    /// </summary>
    public string BuildTypeAlias(string typeName, string baseType)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            throw new ArgumentNullException(nameof(typeName));
        }

        if (string.IsNullOrEmpty(baseType))
        {
            throw new ArgumentNullException(nameof(baseType));
        }

        // Add "Model" suffix to the alias type name to avoid conflicts
        var modelTypeName = GetModelClassName(typeName);

        return $"{modelTypeName}: TypeAlias = \"{baseType}\"";
    }

    /// <summary>
    /// Emit a Python dictionary type definition
    /// </summary>
    public string BuildDictionaryTypeAlias(string typeName, string keyType, string valueType)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            throw new ArgumentNullException(nameof(typeName));
        }

        if (string.IsNullOrEmpty(keyType))
        {
            throw new ArgumentNullException(nameof(keyType));
        }

        if (string.IsNullOrEmpty(valueType))
        {
            throw new ArgumentNullException(nameof(valueType));
        }

        // Add "Model" suffix to the dictionary type name to avoid conflicts
        var modelTypeName = GetModelClassName(typeName);

        // Example: "Scores", "str", "int" gives: Scores: TypeAlias = "dict[str, int]".
        return $"{modelTypeName}: TypeAlias = \"dict[{keyType}, {valueType}]\"";
    }

    /// <summary>
    /// Format a type reference for usage in other definitions
    /// </summary>
    /// <param name="typeExpression">The base type expression</param>
    /// <param name="nullable">Whether the type is nullable</param>
    /// <param name="isOptional">Whether the type is optional</param>
    /// <returns>A formatted type reference expression</returns>
    public string AppendNoneIfNullable(string typeExpression, bool nullable, bool isOptional = false)
    {
        // Empty input is returned unchanged even when nullable, so it never becomes " | None".
        // isOptional is not read.
        if (string.IsNullOrEmpty(typeExpression))
        {
            return typeExpression;
        }

        if (!nullable)
        {
            return typeExpression;
        }

        // Avoid duplicating None in the expression
        if (typeExpression.Contains(" | None") || typeExpression.StartsWith("Optional["))
        {
            return typeExpression; // Already optional/nullable
        }

        return $"{typeExpression} | None";
    }

    /// <summary>
    /// Format an inline union type expression from member placeholders
    /// </summary>
    public string JoinInlineUnion(List<string> memberPlaceholders)
    {
        // Unlike the alias builders, the result is not quoted; the caller places it inline.
        if (memberPlaceholders == null || !memberPlaceholders.Any())
        {
            throw new ArgumentException("Inline union must have at least one member", nameof(memberPlaceholders));
        }

        return string.Join(" | ", memberPlaceholders);
    }

    public string FileExtension() => ".py";
    public string UnionTypesFileName() => "union_types";
    public string AliasTypesFileName() => "alias_types";
    public string DictionaryTypesFileName() => "dictionary_types";

    public IEnumerable<string> EnumerateDeclarations(ITypeDeclarationSource source)
    {
        // Yields nothing, so callers get an empty sequence.
        yield break;
    }

    public string NoneTypeName() => "None";

    /// <summary>
    /// Format a line comment
    /// </summary>
    /// <param name="comment">The comment text</param>
    /// <returns>A formatted comment line</returns>
    public string FormatComment(string comment)
    {
        if (string.IsNullOrEmpty(comment))
        {
            // Empty text still gives a valid Python comment marker.
            return "#";
        }

        return $"# {comment}";
    }

    #region Discriminator Methods

    /// <summary>
    /// Checks whether the member expression equals the Python type mapped from the given base type name and format
    /// </summary>
    public bool MatchesMappedType(string memberExpr, Type referencedBase, string discriminatorField, string discriminatorValue)
    {
        // The referenced base type's name is mapped, with the discriminator value as its format.
        if (string.IsNullOrEmpty(memberExpr) || referencedBase == null)
        {
            return false;
        }

        var expectedTypeName = MapBaseTypeToPythonType(referencedBase.Name, discriminatorValue);
        // Comparison ignores case. When the mapping is empty, only an empty member expression
        // could match, and empty is already rejected above.
        return memberExpr.Equals(expectedTypeName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Maps OpenAPI base type names to Python type names
    /// </summary>
    private string MapBaseTypeToPythonType(string? baseTypeName, string? format)
    {
        if (string.IsNullOrEmpty(baseTypeName))
        {
            return string.Empty;
        }

        // Base type and format are lowercased first, so "String" with "Date-Time" maps like
        // "string" with "date-time".
        var lowerBaseTypeName = baseTypeName!.ToLowerInvariant();

        // Handle format-specific types
        if (lowerBaseTypeName == "string" && !string.IsNullOrEmpty(format))
        {
            var formatLower = format!.ToLowerInvariant();
            // Any other string format, such as uuid, falls back to "str".
            return formatLower switch
            {
                "date" => "datetime",
                "date-time" => "datetime",
                "datetime" => "datetime",
                _ => "str"
            };
        }

        return lowerBaseTypeName switch
        {
            "string" => "str",
            "number" => "float",
            "integer" => "int",
            "boolean" => "bool",
            "object" => "Any",
            "any" => "Any",
            "date" => "datetime",
            "datetime" => "datetime",
            _ => string.Empty
        };
    }

    #endregion
}
