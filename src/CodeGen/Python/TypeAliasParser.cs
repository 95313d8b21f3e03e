/*
 * Scans Python source with regular expressions: FindTypeDeclarations lists def, class and type
 * alias declarations that start at a line's beginning, StripStringsAndComments removes comments
 * and string literals, and WordBoundaryPattern gives a format string for whole-identifier matches.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Attributes;

namespace CodeGen.Python;

internal class TypeAliasParser : ITypeAliasParser
{
    /// <summary>
    /// Multiline makes ^ match each line start, so indented methods and nested classes are skipped.
    /// Groups 1 and 2 capture def or class and the name, group 3 a name annotated TypeAlias, group
    /// 4 a capitalized name assigned with =.
    /// </summary>
    private static readonly Regex DeclarationPattern = new Regex(
        "^(?:async\\s+)?(def|class)\\s+([a-zA-Z_][a-zA-Z0-9_]*)|^([a-zA-Z_][a-zA-Z0-9_]*)\\s*:\\s*TypeAlias|^([A-Z][a-zA-Z0-9_]*)\\s*=\\s*",
        RegexOptions.Compiled | RegexOptions.Multiline);

    public string WordBoundaryPattern()
    {
        // {0} is a string.Format slot for the name; the lookarounds stop "User" matching inside
        // "UserId".
        return "(?<![a-zA-Z0-9_]){0}(?![a-zA-Z0-9_])";
    }

    public List<TypeDeclaration> FindTypeDeclarations(string source)
    {
        var declarations = new List<TypeDeclaration>();

        foreach (Match match in DeclarationPattern.Matches(source))
        {
            if (match.Groups[1].Success)
            {
                var keyword = match.Groups[1].Value;
                var name = match.Groups[2].Value;
                // A class counts as a protocol when some header for that name lists Protocol in
                // its bases, e.g. "class Repo(Protocol):".
                var isProtocol = Regex.IsMatch(source,
                    "class\\s+" + Regex.Escape(name) + "\\s*\\([^)]*Protocol[^)]*\\)",
                    RegexOptions.Multiline);

                DeclarationKind kind;
                if (keyword == "def")
                {
                    kind = DeclarationKind.Function;
                }
                else if (keyword == "class" && isProtocol)
                {
                    // Protocol classes are reported as Type, other classes as Class.
                    kind = DeclarationKind.Type;
                }
                else if (keyword == "class")
                {
                    kind = DeclarationKind.Class;
                }
                else
                {
                    kind = DeclarationKind.Function;
                }

                declarations.Add(new TypeDeclaration
                {
                    Name = name,
                    Kind = kind,
                    Metadata = new Dictionary<string, object>
                    {
                        ["Keyword"] = keyword,
                        ["IsProtocol"] = isProtocol
                    }
                });
            }
            else if (match.Groups[3].Success)
            {
                var name = match.Groups[3].Value;
                declarations.Add(new TypeDeclaration
                {
                    Name = name,
                    Kind = DeclarationKind.Type,
                    Metadata = new Dictionary<string, object>
                    {
                        ["IsTypeAlias"] = true
                    }
                });
            }
            else if (match.Groups[4].Success)
            {
                // Example: "Vector = list[float]" is recorded here, while "x = 1" is not, because
                // of the leading capital.
                var name = match.Groups[4].Value;
                declarations.Add(new TypeDeclaration
                {
                    Name = name,
                    Kind = DeclarationKind.Type,
                    Metadata = new Dictionary<string, object>
                    {
                        ["IsTypeAliasAssignment"] = true
                    }
                });
            }
        }

        return declarations;
    }

    public string StripStringsAndComments(string source)
    {
        // A hash inside a quoted string on the line does not start a comment.
        var result = Regex.Replace(source, "^((?:[^'\"#\\n]|'(?:[^'\\\\\\n]|\\\\.)*'|\"(?:[^\"\\\\\\n]|\\\\.)*\")*)#.*$", "$1", RegexOptions.Multiline);
        // Triple-quoted blocks go before single-string handling so their quotes are not read as
        // ordinary delimiters; Singleline lets them span lines.
        result = Regex.Replace(result, "'''.*?'''", "", RegexOptions.Singleline);
        result = Regex.Replace(result, "\"\"\".*?\"\"\"", "", RegexOptions.Singleline);
        // A quoted alias value such as X: TypeAlias = "Dict[str, int]" is unquoted first, so the
        // later string removal keeps its type text.
        result = Regex.Replace(result, "(:\\s*TypeAlias\\s*=\\s*)\"([^\"]+)\"", "$1$2", RegexOptions.Multiline);
        // An optional f, r or b prefix is allowed. Backslash escapes are consumed, so an escaped
        // quote does not end the string. Double-quoted strings are kept whole here, so an
        // apostrophe inside one starts no single-quoted string.
        result = Regex.Replace(result, "(\"(?:[^\"\\\\]|\\\\.)*\")|[frb]?'(?:[^'\\\\]|\\\\.)*'", "$1", RegexOptions.Singleline);
        // Double-quoted strings kept by the previous step are removed here, with the same optional
        // prefix.
        result = Regex.Replace(result, "[frb]?\"(?:[^\"\\\\]|\\\\.)*\"", "", RegexOptions.Singleline);
        return result;
    }
}
