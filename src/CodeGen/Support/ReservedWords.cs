/*
 * Holds one case-sensitive list of names a generated Python identifier must not take: keywords,
 * builtins, datetime and typing names, pydantic model members and client member names.
 * IsReservedName tests membership, and SanitizeName cleans a raw name and appends an underscore,
 * reporting whether it did.
 */
using System;
using System.Collections.Generic;
using Attributes;

namespace CodeGen.Support;

/// <summary>
/// Python 保留名称
/// </summary>
internal static class ReservedWords
{
    public static bool IsReservedName(string name)
    {
        // Blank or null names are never reserved; case matters, so "Optional" is reserved but
        // "optional" is not.
        return !string.IsNullOrWhiteSpace(name) && ReservedNames.Contains(name);
    }

    public static (string, bool) SanitizeName(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            // Null becomes an empty string; whitespace is returned as given, with the flag false.
            return (name ?? string.Empty, false);
        }

        var cleanName = name;
        var changed = false;

        if (cleanName.StartsWith("$"))
        {
            cleanName = cleanName.Substring(1);
            changed = true;
        }

        if (cleanName.StartsWith("@"))
        {
            cleanName = TextUtils.NormalizeSymbols(cleanName);
            changed = true;
        }

        cleanName = TextUtils.ReplaceInvalidChars(cleanName);
        cleanName = TextUtils.CleanIdentifier(cleanName);
        cleanName = TextUtils.CleanIdentifier(cleanName, '_');
        cleanName = TextUtils.CleanIdentifier(cleanName, "_");

        if (IsReservedName(cleanName))
        {
            // Checked before the $/@ flag, so at most one underscore is added: a "$" name that
            // cleans to "ref" gives ("ref_", true), and one that cleans to "json" gives ("json_",
            // true).
            return (cleanName + "_", true);
        }

        // The flag reflects only the $/@ handling and the reserved check; changes made by the
        // TextUtils calls alone leave it false.
        if (changed)
        {
            return (cleanName + "_", true);
        }

        return (cleanName, false);
    }

    /// <summary>
    /// "dict" appears in two groups; the initializer's Add simply ignores the repeat.
    /// </summary>
    private static readonly HashSet<string> ReservedNames = new HashSet<string>(StringComparer.Ordinal)
    {
        // Python 关键字
        "False", "None", "True", "and", "as", "assert", "async", "await",
        "break", "class", "continue", "def", "del", "elif", "else", "except", "finally", "for", "from", "global",
        "if", "import", "in", "is", "lambda", "nonlocal", "not", "or", "pass", "raise", "return", "try",
        "while", "with", "yield",

        // 内置类型
        "int", "str", "float", "bool", "list", "dict", "tuple", "set", "type", "object", "bytes", "bytearray",
        "complex", "frozenset",

        // 日期时间
        "datetime", "date", "time", "timedelta", "timezone",

        // typing 模块
        "Optional", "Union", "Any", "List", "Dict", "Set", "Tuple", "Type", "Callable", "Generic", "TypeVar",
        "Protocol", "Literal", "Final", "ClassVar", "Sequence", "Mapping", "Iterable", "Iterator", "Awaitable",
        "Coroutine", "AsyncIterator", "AsyncIterable", "Generator", "AsyncGenerator", "ContextManager",
        "AsyncContextManager", "Pattern", "Match", "IO", "TextIO", "BinaryIO", "NamedTuple", "TypedDict",
        "Annotated", "TypeAlias", "TypeGuard", "Concatenate", "ParamSpec", "Self", "Unpack", "Never", "NoReturn",

        // pydantic 成员
        "validate", "model_validate", "model_dump", "model_json_schema", "model_fields", "model_config",
        "model_copy", "model_construct", "model_computed_fields", "model_extra", "model_fields_set",
        "schema", "dict", "json", "copy",

        // 客户端成员
        "client", "sync_client", "base_url", "auth_token", "username", "password"
    };
}
