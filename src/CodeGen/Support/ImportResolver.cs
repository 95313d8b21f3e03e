/*
 * Decides which Python imports a piece of source text needs by testing it with regular expressions
 * against a fixed table of identifiers and their import statements. Most names count when they
 * appear in an annotation, return type, generic argument or class base list, and some also when
 * called; Protocol and Enum count only as base classes. MergeImportLines then folds the resulting
 * one-name lines into one line per module.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CodeGen.Support;

/// <summary>
/// Python 导入解析类
/// </summary>
internal class ImportResolver
{
    /// <summary>
    /// Each name maps to its own statement, so several names from one module produce separate lines
    /// until MergeImportLines combines them.
    /// </summary>
    private static readonly Dictionary<string, string> ImportMappings = new Dictionary<string, string>
    {
        { "Optional", "from typing import Optional" },
        { "Any", "from typing import Any" },
        { "Protocol", "from typing import Protocol" },
        { "Union", "from typing import Union" },
        { "List", "from typing import List" },
        { "Dict", "from typing import Dict" },
        { "Set", "from typing import Set" },
        { "Tuple", "from typing import Tuple" },
        { "TypeAlias", "from typing import TypeAlias" },
        { "Awaitable", "from typing import Awaitable" },
        { "Callable", "from typing import Callable" },
        { "Iterable", "from typing import Iterable" },
        { "Iterator", "from typing import Iterator" },
        { "Generic", "from typing import Generic" },
        { "TypeVar", "from typing import TypeVar" },
        { "Final", "from typing import Final" },
        { "ClassVar", "from typing import ClassVar" },
        { "cast", "from typing import cast" },

        { "BaseModel", "from pydantic import BaseModel" },
        { "Field", "from pydantic import Field" },
        { "validator", "from pydantic import validator" },

        { "datetime", "from datetime import datetime" },
        { "date", "from datetime import date" },
        { "time", "from datetime import time" },
        { "timedelta", "from datetime import timedelta" },

        { "Decimal", "from decimal import Decimal" },

        { "Enum", "from enum import Enum" },
        { "ABC", "from abc import ABC" },
        { "abstractmethod", "from abc import abstractmethod" },
        { "dataclass", "from dataclasses import dataclass" }
    };

    private static readonly HashSet<string> BaseClassOnlyTypes = new HashSet<string>(StringComparer.Ordinal)
    {
        "Protocol", "Enum"
    };

    public static List<string> FindRequiredImports(string expression)
    {
        var imports = new HashSet<string>();

        foreach (var kvp in ImportMappings)
        {
            var identifier = kvp.Key;
            var importStatement = kvp.Value;

            // Matches the identifier as the first base, or after a comma, in a class header,
            // followed by one of [ whitespace | , ) :; "class Color(Enum):" and "class P(Base,
            // Protocol):" match, while "class A(MyEnum):" does not.
            var baseClassPattern = $@"class\s+\w+\s*\((\s*{System.Text.RegularExpressions.Regex.Escape(identifier)}|[^)]*,\s*{System.Text.RegularExpressions.Regex.Escape(identifier)})[\[\s\|,\):]";

            // 只作为基类出现时才需要导入
            if (BaseClassOnlyTypes.Contains(identifier))
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(expression, baseClassPattern, System.Text.RegularExpressions.RegexOptions.Multiline))
                {
                    imports.Add(importStatement);
                }
            }
            else
            {
                // Annotation form: a colon, then the name followed by a delimiter or the end of a
                // line under Multiline, e.g. "x: Optional[int]" or "created: datetime".
                var pattern = $@":\s*{System.Text.RegularExpressions.Regex.Escape(identifier)}\b[\[\s\|,\):]|:\s*{System.Text.RegularExpressions.Regex.Escape(identifier)}$";
                var arrowPattern = $@"->\s*{System.Text.RegularExpressions.Regex.Escape(identifier)}\b[\[\s\|,\):]|->\s*{System.Text.RegularExpressions.Regex.Escape(identifier)}$";
                // Catches names used inside a subscript or union, e.g. Decimal in "dict[str,
                // Decimal]" or datetime in "list[datetime]", through the lookahead for a closing
                // bracket, comma, bar, opening bracket or line end.
                var genericPattern = $@"[\[,\|]\s*{System.Text.RegularExpressions.Regex.Escape(identifier)}(?=\s*[\],\|\[]|\s*$)";

                if (System.Text.RegularExpressions.Regex.IsMatch(expression, pattern, System.Text.RegularExpressions.RegexOptions.Multiline) ||
                    System.Text.RegularExpressions.Regex.IsMatch(expression, arrowPattern, System.Text.RegularExpressions.RegexOptions.Multiline) ||
                    System.Text.RegularExpressions.Regex.IsMatch(expression, genericPattern, System.Text.RegularExpressions.RegexOptions.Multiline) ||
                    System.Text.RegularExpressions.Regex.IsMatch(expression, baseClassPattern, System.Text.RegularExpressions.RegexOptions.Multiline))
                {
                    imports.Add(importStatement);
                }
                else if (!AlwaysImportTypes.Contains(identifier))
                {
                    // Call form for the remaining names such as Field, TypeVar, cast or Decimal,
                    // e.g. "Field(default=None)" or "T = TypeVar('T')"; the lookbehind skips a
                    // name directly after "class ".
                    var callPattern = $@"(?<!class )\b{System.Text.RegularExpressions.Regex.Escape(identifier)}\s*\(";

                    if (System.Text.RegularExpressions.Regex.IsMatch(expression, callPattern, System.Text.RegularExpressions.RegexOptions.Multiline))
                    {
                        imports.Add(importStatement);
                    }
                }
            }
        }

        // The result holds each statement once; its order is that of the set and not guaranteed.
        return new List<string>(imports);
    }

    public static string? GetImportForName(string typeName)
    {
        // Exact, case-sensitive lookup; unknown names yield null.
        return ImportMappings.TryGetValue(typeName, out var importStatement) ? importStatement : null;
    }

    /// <summary>
    /// Names here skip only the call check; they are still imported when they appear in annotation,
    /// generic or base-class positions, so datetime(...) used only as a call adds nothing.
    /// </summary>
    private static readonly HashSet<string> AlwaysImportTypes = new HashSet<string>(StringComparer.Ordinal)
    {
        "Any", "Optional", "Union", "List", "Dict", "Set", "Tuple", "TypeAlias",
        "Awaitable", "Callable", "Iterable", "Iterator", "Generic", "Final", "ClassVar",
        "datetime", "date", "time", "timedelta"
    };

    public static IEnumerable<string> MergeImportLines(IEnumerable<string> imports)
    {
        var categories = new Dictionary<string, HashSet<string>>();
        var otherImports = new List<string>();

        foreach (var import in imports)
        {
            // Only "from M import ..." lines are grouped; plain "import" lines and anything else
            // are kept whole.
            if (import.StartsWith("from ") && import.Contains(" import "))
            {
                var fromIndex = "from ".Length;
                var importIndex = import.IndexOf(" import ");
                var moduleName = import.Substring(fromIndex, importIndex - fromIndex);
                var typeNames = import.Substring(importIndex + " import ".Length)
                                      .Split(',')
                                      .Select(t => t.Trim())
                                      .Where(t => !string.IsNullOrEmpty(t));

                if (!categories.ContainsKey(moduleName))
                {
                    categories[moduleName] = new HashSet<string>();
                }

                foreach (var type in typeNames)
                {
                    categories[moduleName].Add(type);
                }
            }
            else
            {
                otherImports.Add(import);
            }
        }

        var groupedImports = new List<string>();

        if (categories.TryGetValue("typing", out var typingImports))
        {
            // typing goes first: "from typing import Optional", "from datetime import date", "from
            // typing import Any" and "import os" merge to "from typing import Any, Optional",
            // "from datetime import date", "import os".
            groupedImports.Add($"from typing import {string.Join(", ", typingImports.OrderBy(x => x))}");
            categories.Remove("typing");
        }

        foreach (var moduleGroup in categories.OrderBy(kvp => kvp.Key))
        {
            groupedImports.Add($"from {moduleGroup.Key} import {string.Join(", ", moduleGroup.Value.OrderBy(x => x))}");
        }

        // Ungrouped lines come last, repeats removed, in first-seen order.
        groupedImports.AddRange(otherImports.Distinct());

        return groupedImports;
    }
}
