/*
 * Builds the Python "def" line for one operation: an async prefix for asynchronous clients, a
 * snake_case method name or the given override, self, the parameters and a return annotation. The
 * order of calls matters. OrganizeParameters runs first, then each parameter name is sanitized,
 * then the names are made unique within the signature. Each final name is written back into the
 * parameter's SanitizedName, so the operation model is changed, and code that reads SanitizedName
 * later uses the same names as the signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Attributes;
using ClientGenerator.Core;
using ClientGenerator.Models;
using CodeGen.Support;

namespace ClientGenerator;

internal class MethodSignatureWriter : IMethodSignatureGenerator
{
    private readonly ParameterSorter parameterOrganizer;
    private readonly IMethodNamingService methodNamingService;
    private readonly ReturnTypeResolver returnTypeGenerator;
    private readonly INamingService parameterNamingService;
    private readonly ISnakeCaseConverter snakeCaseConverter;

    public MethodSignatureWriter(
        ParameterSorter parameterOrganizer,
        IMethodNamingService methodNamingService,
        ReturnTypeResolver returnTypeGenerator,
        INamingService parameterNamingService,
        ISnakeCaseConverter snakeCaseConverter)
    {
        this.parameterOrganizer = parameterOrganizer ?? throw new ArgumentNullException(nameof(parameterOrganizer));
        this.methodNamingService = methodNamingService ?? throw new ArgumentNullException(nameof(methodNamingService));
        this.returnTypeGenerator = returnTypeGenerator ?? throw new ArgumentNullException(nameof(returnTypeGenerator));
        this.parameterNamingService = parameterNamingService ?? throw new ArgumentNullException(nameof(parameterNamingService));
        this.snakeCaseConverter = snakeCaseConverter ?? throw new ArgumentNullException(nameof(snakeCaseConverter));
    }

    public string BuildMethodSignature(
        OperationModel operation,
        ClientSettings options,
        string? methodNameOverride = null)
    {
        if (operation == null) throw new ArgumentNullException(nameof(operation));

        var signature = new StringBuilder();

        // Start with def, prefixed by async for asynchronous clients
        if (options.IsAsync)
        {
            signature.Append("async ");
        }
        signature.Append("def ");

        // Generate method name using snake_case (use override if provided)
        string methodName;
        if (!string.IsNullOrEmpty(methodNameOverride))
        {
            methodName = methodNameOverride!;
        }
        else
        {
            // A null tag falls back to the group name "Default" before the naming service is
            // asked.
            var originalName = methodNamingService.GetOperationName(operation, operation.Tag ?? "Default", options);
            methodName = snakeCaseConverter.ToSnakeCase(originalName);
        }

        // Handle Python reserved keywords
        if (ReservedWords.IsReservedName(methodName))
        {
            // A name such as "import" becomes "import_" when ReservedWords reports it as reserved.
            methodName += "_";
        }
        signature.Append(methodName);

        signature.Append("(self");
        // This runs before operation.Parameters is read below, so the sanitizing and ordering that
        // follow work on whatever it leaves.
        parameterOrganizer.OrganizeParameters(operation, options);

        // Check if operation has parameters and add them
        if (operation.Parameters?.Any() == true)
        {
            foreach (var param in operation.Parameters)
            {
                ParameterNameAssigner.SanitizeParameterName(param, parameterNamingService);
            }

            // Separate required and optional parameters in Python
            // Required parameters come first, then optional parameters
            var orderedParams = operation.Parameters
                .OrderByDescending(param => param.IsRequired)
                .ToList();

            // Track all variable names used in the method signature
            var allParameterNames = new HashSet<string>(StringComparer.Ordinal);

            // Add parameters to signature
            foreach (var param in orderedParams)
            {
                // Self is always written first, so every parameter starts with ", " and the list
                // never opens with a stray comma.
                signature.Append(", ");

                // The fallbacks run in order: the sanitized name, then the raw name, then the
                // literal "param".
                var baseName = param.SanitizedName ?? param.Name ?? "param";
                var desiredName = baseName;

                // Ensure unique parameter name in method signature
                if (allParameterNames.Contains(desiredName))
                {
                    // Add location-specific suffix to disambiguate (including already-used placeholders)
                    var suffix = param.Location switch
                    {
                        ParameterLocation.Path => "_path",
                        ParameterLocation.Query => "_query",
                        ParameterLocation.Header => "_header",
                        ParameterLocation.Body => "_body",
                        _ => "_" + (allParameterNames.Count(p => p.StartsWith(baseName)) + 1)
                    };
                    // For example, with a path parameter "id" already present, a query parameter
                    // "id" becomes "id_query". An unlisted location counts the used names that
                    // start with the base name, so one earlier "id" gives "id_2".
                    desiredName = baseName + suffix;

                    // Still not unique? Add index
                    var index = 2;
                    while (allParameterNames.Contains(desiredName))
                    {
                        // If "id_query" is also taken, this tries "id_query_2", then "id_query_3",
                        // until a free name is found.
                        desiredName = $"{baseName}{suffix}_{index++}";
                    }
                }

                allParameterNames.Add(desiredName);
                // The unique name replaces the sanitized name on the model itself, not only in the
                // returned text.
                param.SanitizedName = desiredName;

                // Simple type annotations for direct usage
                signature.Append(desiredName);
                signature.Append(": ");

                if (param.Type != null)
                {
                    // Generate optional types for optional parameters (not required)
                    if (!param.IsRequired)
                    {
                        // The annotation is a dollar sign followed by the parameter's original
                        // Name, not the unique name chosen above.
                        signature.Append($"Optional[${param.Name}]");
                    }
                    else
                    {
                        signature.Append($"${param.Name}");
                    }
                }
                else
                {
                    // A parameter with no type is annotated Any. If it is optional it still gets
                    // "= None" below, but it is not wrapped in Optional.
                    signature.Append("Any");
                }

                // Add default value for optional parameters
                if (!param.IsRequired)
                {
                    // Python rejects a parameter without a default after one with a default. The
                    // descending IsRequired ordering keeps every defaulted parameter after every
                    // required one.
                    signature.Append(" = None");
                }
            }
        }

        signature.Append(")");

        // Generate return type annotation
        var returnType = returnTypeGenerator.GetReturnTypeName(operation);
        signature.Append(" -> ");
        signature.Append(returnType);
        signature.Append(":");

        return signature.ToString();
    }
}
