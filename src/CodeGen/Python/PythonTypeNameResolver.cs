using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Attributes;

namespace CodeGen.Python;

internal class PythonTypeNameResolver : ITypeNameResolver
{
    /// <summary>
    /// Ordinal comparison, so only exact-case matches such as "List" get the suffix.
    /// </summary>
    private static readonly HashSet<string> ReservedNames = new HashSet<string>(StringComparer.Ordinal)
    {
        "List", "Dict", "Set", "Tuple", "Type", "Optional", "Union", "Callable", "Awaitable", "Iterable",
        "Iterator", "Generator", "Sequence", "Mapping", "MutableMapping", "MutableSequence", "MutableSet",
        "FrozenSet", "DefaultDict", "OrderedDict", "Counter", "Deque", "ChainMap", "Enum", "Protocol"
    };

    private readonly INameRules nameRules;

    public PythonTypeNameResolver(INameRules nameRules)
    {
        this.nameRules = nameRules;
    }

    public string ResolveName(Type type)
    {
        return ResolveName(type, type.Name);
    }

    public string ResolveName(PropertyInfo property)
    {
        return ResolveName(property.PropertyType, property.Name);
    }

    private string ResolveName(Type type, string name)
    {
        // For interfaces "IUser" becomes "User", while "Item" stays because its second letter is
        // lowercase.
        if (type.IsInterface && name.StartsWith("I", StringComparison.InvariantCulture) && char.IsUpper(name[1]))
        {
            name = name.Substring(1);
        }

        // Arity is cut at the backtick, so "List`1" becomes "List".
        var genericIndex = name.IndexOf('`');
        name = genericIndex > -1 ? name.Substring(0, genericIndex) : name;

        if (nameRules.Rules.Any())
        {
            name = nameRules.Rules.Aggregate(name,
                (current, rule) => Regex.Replace(current, rule.Pattern, rule.Replacement));
        }

        // Conditional sets apply after the unconditional rules and in order; a set with a null
        // condition applies to every type.
        if (nameRules.ConditionalRules.Any())
        {
            name = nameRules.ConditionalRules
                .Where(ruleSet => ruleSet.Condition == null || ruleSet.Condition.Invoke(type))
                .SelectMany(ruleSet => ruleSet.Rules)
                .Aggregate(name, (current, rule) => Regex.Replace(current, rule.Pattern, rule.Replacement));
        }

        // The check runs on the final name, so "List`1" ends as "ListModel" unless a rule renamed
        // it.
        if (ReservedNames.Contains(name))
        {
            name += "Model";
        }

        return name;
    }
}
