/*
 * Collects Python import statements and renders them as one block of text. Plain imports go into a
 * set, and "from" imports go into a map from module to a set of symbols, so repeated additions
 * collapse into one entry. BuildImportBlock writes the sorted plain imports, then a blank line
 * only when both kinds exist, then one sorted "from" line per module. Reset empties both
 * collections so the same instance can be reused.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClientGenerator.Core;

namespace ClientGenerator;

internal class ImportCollector : IImportCollector
{
    private readonly HashSet<string> imports = new();
    private readonly Dictionary<string, HashSet<string>> fromImports = new();

    public void AddImport(string import, string? symbol = null)
    {
        // An empty or null module is dropped even when a symbol is given.
        if (string.IsNullOrEmpty(import)) return;

        if (symbol == null)
        {
            imports.Add(import);
        }
        else
        {
            if (!fromImports.ContainsKey(import))
            {
                fromImports[import] = new HashSet<string>();
            }
            fromImports[import].Add(symbol);
        }
    }

    public string BuildImportBlock()
    {
        var builder = new StringBuilder();

        // Add regular imports (sorted)
        foreach (var import in imports.OrderBy(i => i))
        {
            builder.AppendLine($"import {import}");
        }

        // Add from imports (sorted by module name)
        if (imports.Any() && fromImports.Any())
        {
            builder.AppendLine();
        }

        foreach (var fromImport in fromImports.OrderBy(kvp => kvp.Key))
        {
            var symbols = fromImport.Value.OrderBy(i => i);
            // For example, adding "Optional" and then "Any" from module typing yields "from typing
            // import Any, Optional".
            builder.AppendLine($"from {fromImport.Key} import {string.Join(", ", symbols)}");
        }

        return builder.ToString();
    }

    public void Reset()
    {
        fromImports.Clear();
        imports.Clear();
    }
}
