/*
 * Gives each operation a unique snake_case Python method name and renames a name that would clash
 * with a schema type. AssignMethodNames walks the operations in list order, and the first
 * operation to produce a name keeps it. Later operations with the same name get a numeric suffix.
 * AvoidReturnTypeClash gathers response type names and request body model names from the
 * operations and appends "Api" to a name that matches one of them.
 */
using System;
using System.Collections.Generic;
using ClientGenerator.Core;
using ClientGenerator.Models;

namespace ClientGenerator;

internal class OperationNameAssigner : IMethodNamingResolver
{
    private readonly ISnakeCaseConverter snakeCaseConverter;
    private readonly IMethodNamingService methodNamingService;

    public OperationNameAssigner(
        ISnakeCaseConverter snakeCaseConverter,
        IMethodNamingService methodNamingService)
    {
        this.snakeCaseConverter = snakeCaseConverter ?? throw new ArgumentNullException(nameof(snakeCaseConverter));
        this.methodNamingService = methodNamingService ?? throw new ArgumentNullException(nameof(methodNamingService));
    }

    public Dictionary<OperationModel, string> AssignMethodNames(List<OperationModel> operations, ClientSettings options)
    {
        var result = new Dictionary<OperationModel, string>();
        var generatedNames = new HashSet<string>();
        // A fresh empty set is created on each call and passed to GetEffectiveName for every
        // operation in this run.
        var existingOperationNames = new HashSet<string>();

        foreach (var operation in operations)
        {
            var groupName = operation.Tag ?? "Default";
            var originalName = methodNamingService.GetEffectiveName(operation, existingOperationNames, groupName, operations, options);

            var methodName = snakeCaseConverter.ToSnakeCase(originalName);

            // Ensure unique names by adding suffix if needed
            if (generatedNames.Contains(methodName))
            {
                var counter = 2;
                // For example, if "get_user" and "get_user_2" are both taken, this loop settles on
                // "get_user_3".
                while (generatedNames.Contains($"{methodName}_{counter}"))
                {
                    counter++;
                }
                methodName = $"{methodName}_{counter}";
            }

            // Suffixed names are recorded too, so a later operation whose base name is
            // "get_user_2" becomes "get_user_2_2".
            generatedNames.Add(methodName);
            // Assigning through the indexer means an operation equal to an earlier key replaces
            // that entry instead of throwing.
            result[operation] = methodName;
        }

        return result;
    }

    public string AvoidReturnTypeClash(string name, IEnumerable<OperationModel> operations)
    {
        var existingSchemaNames = new HashSet<string>();
        foreach (var op in operations)
        {
            var schemaType = op.Response?.TypeName;
            // Response types void, None, bytes and Blob are skipped, so an operation name that
            // equals one of them is never renamed for a response.
            if (!string.IsNullOrEmpty(schemaType) && schemaType != "void" && schemaType != "None" && schemaType != "bytes" && schemaType != "Blob")
            {
                existingSchemaNames.Add(schemaType!);
            }

            var bodyType = op.Body?.ModelName;
            if (!string.IsNullOrEmpty(bodyType))
            {
                existingSchemaNames.Add(bodyType!);
            }
        }

        if (existingSchemaNames.Contains(name))
        {
            // The match is case-sensitive: "User" becomes "UserApi" only when a response or body
            // type named exactly "User" exists.
            return name + "Api";
        }

        return name;
    }
}
