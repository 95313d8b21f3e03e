using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClientGenerator.Core;

namespace ClientGenerator;

/// <summary>
/// Names client classes after their tag and methods after their operationId, or after verb and
/// path when there is none; a configured method naming rule then has the last word.
/// </summary>
internal class MethodNameResolver : IMethodNameResolver, IMethodNamingService
{
    private readonly ISnakeCaseConverter snakeCaseConverter;

    public MethodNameResolver(ISnakeCaseConverter snakeCaseConverter)
    {
        this.snakeCaseConverter = snakeCaseConverter;
    }

    /// <summary>
    /// Example: the tag "pet store" gives "PetStoreService".
    /// </summary>
    public string ResolveClassName(string path, ClientSettings options)
    {
        return ToPascalCase(path) + ToPascalCase(options.GetDefaultServiceName());
    }

    /// <summary>
    /// Example: GET "/pets/{petId}" without an operationId gives "get_pets_petId".
    /// </summary>
    public string GetOperationName(OperationModel operation, string groupName, ClientSettings options)
    {
        if (!string.IsNullOrWhiteSpace(operation.OperationId))
        {
            return operation.OperationId!;
        }

        var segments = operation.Path.Split('/', '{', '}', '-', '.').Where(segment => segment.Length > 0);
        return string.Join("_", new[] { operation.HttpMethod.ToLowerInvariant() }.Concat(segments));
    }

    public string GetEffectiveName(OperationModel operation, HashSet<string> existingNames, string groupName, List<OperationModel> operations, ClientSettings options)
    {
        var name = snakeCaseConverter.ToSnakeCase(GetOperationName(operation, groupName, options));
        if (options.MethodNameRule != null)
        {
            var context = new MethodNameContext(new OperationInfo(operation), new ClientClassInfo(ResolveClassName(groupName, options)),
                operations.Select(other => new OperationInfo(other)).ToList(), name);
            var ruleName = options.MethodNameRule(context);
            // A rule that gives no name keeps the default one.
            if (!string.IsNullOrWhiteSpace(ruleName))
            {
                name = ruleName;
            }
        }

        existingNames.Add(name);
        return name;
    }

    private static string ToPascalCase(string value)
    {
        var result = new StringBuilder();
        foreach (var part in value.Split(' ', '_', '-', '.', '/').Where(part => part.Length > 0))
        {
            result.Append(char.ToUpperInvariant(part[0])).Append(part.Substring(1));
        }

        return result.ToString();
    }
}
