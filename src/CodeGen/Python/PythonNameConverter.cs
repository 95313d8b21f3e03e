/*
 * Turns schema names into Python identifiers: ToIdentifier and UnquoteName both run the private
 * ToSnakeCase, which lowers the first character and inserts underscores at case boundaries.
 * Keyword clashes are handled per method: ToIdentifier prefixes an underscore for names in its own
 * PythonKeywords set, while NormalizeName skips snake-casing and appends an underscore for names
 * in the shared ReservedWords list.
 */
using System;
using Attributes;
using CodeGen.Support;

namespace CodeGen.Python;

/// <summary>
/// Python 命名约定实现
/// </summary>
internal class PythonNameConverter : INamingConvention
{
    public string ToIdentifier(string name)
    {
        // The keyword check runs on the converted name, so "Class" becomes "class" and then
        // "_class".
        var converted = ToSnakeCase(name);
        if (PythonKeywords.Contains(converted))
        {
            return "_" + converted;
        }
        return converted;
    }

    public string UnquoteName(string name)
    {
        var cleanName = name;
        // Only a name wrapped in single quotes at both ends is unquoted; a lone "'" is not.
        if (cleanName.Length >= 2 && cleanName.StartsWith("'") && cleanName.EndsWith("'"))
        {
            cleanName = cleanName.Substring(1, cleanName.Length - 2);
        }
        // For example "'FooBar'" loses its quotes and becomes "foo_bar"; an unquoted name is
        // snake-cased as is.
        return ToSnakeCase(cleanName);
    }

    public string NormalizeName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;

        var cleanName = name;
        cleanName = TextUtils.CleanIdentifier(cleanName, "_");
        cleanName = TextUtils.CleanIdentifier(cleanName, '_');
        // A reserved result gets a trailing underscore here, rather than the leading one
        // ToIdentifier uses.
        if (ReservedWords.IsReservedName(cleanName))
        {
            return cleanName + "_";
        }
        return cleanName;
    }

    private string ToSnakeCase(string name)
    {
        if (string.IsNullOrEmpty(name))
           return name;

        // Only hyphens are replaced; digits, underscores and lowercase letters pass through
        // unchanged in the else branch below.
        var cleanName = name.Replace("-", "_");

        // 使用StringBuilder优化字符串拼接
        var builder = new System.Text.StringBuilder();
        var chars = cleanName.ToCharArray();

        for (int i = 0; i < chars.Length; i++)
        {
            var current = chars[i];
            var isUpper = char.IsUpper(current);

            if (i == 0)
            {
                // 首字母小写
                builder.Append(char.ToLowerInvariant(current));
            }
            else if (isUpper)
            {
                // Traces: "userName" gives "user_name"; "HTTPServer" splits only before S, whose
                // next character is lowercase, giving "http_server"; "v2Name" stays "v2name"
                // because a digit is not a letter; a final capital, as in "valueX", still gets an
                // underscore because there is no next character to test.
                var prevIsUpper = i > 0 && char.IsUpper(chars[i - 1]);
                var nextIsLower = i < chars.Length - 1 && !char.IsUpper(chars[i + 1]);
                var prevIsLetter = i > 0 && char.IsLetter(chars[i -1]);
                // The test below adds an underscore only when the next character is a letter or
                // digit.
                var nextIsNotLetterOrDigit = i < chars.Length - 1 && !char.IsLetterOrDigit(chars[i+1]);

                // 只在词边界添加下划线
                if (prevIsLetter && !nextIsNotLetterOrDigit && (!prevIsUpper || nextIsLower))
                {
                    builder.Append('_');
                }
                builder.Append(char.ToLowerInvariant(current));
            }
            else
            {
                builder.Append(current);
            }
        }

        return builder.ToString();

    }

    public string ToIdentifierWithType(string originalName, Type schemaType, bool isOriginalName)
    {
       // Returns the name unchanged; the type and flag arguments are not used.
       return originalName;
   }

    public string GetPlaceholderName()
    {
        return "_";
    }

    private static readonly System.Collections.Generic.HashSet<string> PythonKeywords = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal)
    {
        // Python 核心关键字
        "import", "class", "def", "from", "as", "global", "lambda", "return", "yield",
        "pass", "break", "continue", "if", "elif", "else", "for", "while", "try", "except",
        "finally", "with", "assert", "raise", "del", "in", "is", "not", "and", "or", "async", "await",
        "nonlocal"
    };
}
