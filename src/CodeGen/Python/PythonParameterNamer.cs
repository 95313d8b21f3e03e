/*
 * Builds Python parameter names from raw names: ToParameterName cleans symbols, snake-cases with
 * the regex-based ToSnakeCase and suffixes keywords with an underscore, falling back to "param"
 * whenever the input or the cleaned result is blank.
 */
using System;
using System.Text.RegularExpressions;
using Attributes;

namespace CodeGen.Python;

/// <summary>
/// Python 方法参数命名约定实现
/// </summary>
internal class PythonParameterNamer : INamingService
{
    /// <summary>
    /// python方法参数命名约定
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string ToParameterName(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            return "param";

        string cleanName = name.Trim();

        // 基本替换
        cleanName = cleanName.Replace(" ", "_");
        cleanName = TextUtils.NormalizeSymbols(cleanName);

        // 处理以$开头的参数
        if (cleanName.StartsWith("$"))
        {
            // Only one leading "$" is removed here; any left inside the name is dropped after the
            // cleaning calls below.
            cleanName = cleanName.Substring(1);
        }

        cleanName = TextUtils.CleanIdentifier(cleanName);
        cleanName = TextUtils.CleanIdentifier(cleanName, '_');
        cleanName = cleanName.Replace("@","").Replace("$","");

        // 确保不为空
        if (string.IsNullOrWhiteSpace(cleanName))
        {
            return "param";
        }

        // 转换为snake_case
        cleanName = ToSnakeCase(cleanName);
        cleanName = TextUtils.CleanIdentifier(cleanName, "_");

        // 只在真正的关键字时才添加下划线后缀
        if (PythonKeywords.Contains(cleanName))
        {
            // The name is already lowercase at this point, so only the lowercase keyword entries
            // can match: "None" ends as "none_".
            cleanName = cleanName + "_";
        }

        return cleanName;
    }

    private string ToSnakeCase(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;

        var result = name.Replace("-", "_");
        // Trace for "getHTTPResponse": this step gives "get_HTTPResponse", the next splits the
        // acronym from the following word to "get_HTTP_Response" and lowercases it, then repeated
        // underscores collapse and edge underscores are trimmed, giving "get_http_response".
        result = Regex.Replace(result, "([a-z0-9])([A-Z])", "$1_$2");
        result = Regex.Replace(result, "([A-Z]+)([A-Z][a-z])", "$1_$2").ToLowerInvariant();
        result = Regex.Replace(result, "_+", "_");
        return result.Trim('_');
    }

    /// <summary>
    /// Python保留关键字
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> PythonKeywords = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal)
    {
        // Python 核心关键字
        "False", "false", "None", "none", "True", "true",
        "and", "as", "assert", "async", "await",
        "break", "class", "continue", "def", "del", "elif", "else", "except", "finally", "for", "from", "global",
        "if", "import", "in", "is", "lambda", "nonlocal", "not", "or", "pass", "raise", "return", "try",
        "while", "with", "yield"
    };
}
