/*
 * Collects the Python import lines a generated file needs, either from a set of .NET types or by
 * scanning finished code through ImportResolver. Typing names are never returned as lines by
 * either method; they are handed to the injected TypingImportTracker, and CollectImportLines asks
 * that same tracker for one typing line, which it places first. Lines for the pydantic, abc and
 * dataclasses modules are dropped from the scan result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.OpenApi.Models;
using Attributes;
using CodeGen.Support;

namespace CodeGen.Python;

/// <summary>
/// Python 依赖管理器实现
/// </summary>
internal class TypeImportProvider : ITypeImportProvider
{
    /// <summary>
    /// Only object maps to a typing import; the nullable keys are not reached by
    /// CollectTypeImports, which looks nullable types up by their underlying type.
    /// </summary>
    private readonly Dictionary<Type, string> _dependencyImports;
    private readonly TypingImportTracker _typingTracker;

    public TypeImportProvider(TypingImportTracker typingTracker)
    {
        _dependencyImports = InitializeDependencyImports();
        _typingTracker = typingTracker;
    }

    private Dictionary<Type, string> InitializeDependencyImports()
    {
        return new Dictionary<Type, string>
        {
            { typeof(DateTime), "from datetime import datetime" },
            { typeof(DateTime?), "from datetime import datetime" },
            { typeof(DateTimeOffset), "from datetime import datetime" },
            { typeof(DateTimeOffset?), "from datetime import datetime" },
            { typeof(decimal), "from decimal import Decimal" },
            { typeof(decimal?), "from decimal import Decimal" },
            { typeof(object), "from typing import Any" }
        };
    }

    public List<string> CollectTypeImports(IEnumerable<Type> types)
    {
        // A set removes repeats, so DateTime and DateTime? together yield one datetime line; the
        // order of the returned list is not defined.
        var imports = new HashSet<string>();
        var hasNullableTypes = false;

        foreach (var type in types)
        {
            // 检查可空类型
            var nullableUnderlyingType = Nullable.GetUnderlyingType(type);
            if (nullableUnderlyingType != null)
            {
                // Any nullable type marks Optional, even one such as int? that has no import of
                // its own.
                hasNullableTypes = true;
                if (_dependencyImports.TryGetValue(nullableUnderlyingType, out var nullableImport))
                {
                    if (nullableImport.StartsWith("from typing import "))
                    {
                        // For "from typing import Any" this leaves just "Any".
                        var typingImport = nullableImport.Substring("from typing import ".Length);
                        // 将typing导入添加到标准typing类型中，而不是添加完整的import语句
                        _typingTracker.AddTypingName(typingImport);
                    }
                    else
                    {
                        imports.Add(nullableImport);
                    }
                }
            }
            else if (_dependencyImports.TryGetValue(type, out var import))
            {
                if (import.StartsWith("from typing import "))
                {
                    var typingImport = import.Substring("from typing import ".Length);
                    // 将typing导入添加到标准typing类型中，而不是添加完整的import语句
                    _typingTracker.AddTypingName(typingImport);
                }
                else
                {
                    imports.Add(import);
                }
            }
        }

        // 如果有可空类型，确保标记需要 Optional
        if (hasNullableTypes)
        {
            _typingTracker.AddTypingName("Optional");
        }

        return imports.ToList();
    }

    public List<string> CollectImportLines(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            // Returns before touching the tracker, so empty code gets no typing line either.
            return new List<string>();
        }

        var requiredImports = ImportResolver.FindRequiredImports(code);
        var result = new List<string>();
        var skippedModules = new HashSet<string> { "pydantic", "abc", "dataclasses" };

        foreach (var import in requiredImports)
        {
            if (import.StartsWith("from typing import "))
            {
                // typing 导入统一交给跟踪器合并
                foreach (var typingName in import.Substring("from typing import ".Length).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Splitting on commas and spaces lets one line carry several names, so
                    // "Optional, Any" adds both.
                    _typingTracker.AddTypingName(typingName);
                }
            }
            else if (import.StartsWith("from "))
            {
                var rest = import.Substring("from ".Length);
                var spaceIndex = rest.IndexOf(' ');
                // The module is the text between "from " and the next space, so "from pydantic
                // import Field" yields "pydantic"; a dotted module such as "pydantic.fields" would
                // not match the skip set.
                var moduleName = spaceIndex > 0 ? rest.Substring(0, spaceIndex) : rest;
                if (!skippedModules.Contains(moduleName))
                {
                    result.Add(import);
                }
            }
            else
            {
                result.Add(import);
            }
        }

        var typingLine = _typingTracker.BuildTypingImport();
        if (typingLine != null)
        {
            // Inserting at index 0 keeps the typing line ahead of every other import.
            result.Insert(0, typingLine);
        }

        return result;
    }
}
