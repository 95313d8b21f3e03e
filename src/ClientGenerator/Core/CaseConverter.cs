/*
 * Turns an identifier into lowercase words joined by single hyphens. It scans the characters once
 * and decides each break from the character before and after. Separators collapse into one hyphen,
 * and an uppercase run stays one word until the letter that starts a lowercase word, so
 * "HTTPServer" becomes "http-server".
 */
using System.Text;

namespace ClientGenerator.Core;

/// <summary>
/// Converts identifiers between naming conventions.
/// </summary>
internal static class CaseConverter
{
    public static string ToKebabCase(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        var result = new StringBuilder();
        var chars = value.ToCharArray();

        for (var i = 0; i < chars.Length; i++)
        {
            var current = chars[i];

            // Leading separators add nothing because the result is still empty, while a trailing
            // separator leaves a final hyphen, so "foo_" gives "foo-".
            if (!char.IsLetterOrDigit(current))
            {
                if (i > 0 && result.Length > 0 && result[result.Length - 1] != '-')
                {
                    result.Append('-');
                }
                continue;
            }

            if (i == 0)
            {
                result.Append(char.ToLowerInvariant(current));
            }
            else if (char.IsUpper(current))
            {
                var previousIsUpper = char.IsUpper(chars[i - 1]);
                // Only a lowercase letter next splits the run; a digit or separator does not.
                var nextIsLower = i < chars.Length - 1 && char.IsLower(chars[i + 1]);

                // A break needs a letter or digit before it, so "v2Api" gives "v2-api" while
                // "_Api" gives "api".
                if (char.IsLetterOrDigit(chars[i - 1]) && (!previousIsUpper || nextIsLower))
                {
                    result.Append('-');
                }

                result.Append(char.ToLowerInvariant(current));
            }
            else
            {
                result.Append(current);
            }
        }

        return result.ToString();
    }
}
