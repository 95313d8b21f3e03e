using System.Text.RegularExpressions;
using ClientGenerator.Core;

namespace ClientGenerator
{
    /// <summary>
    /// Converts identifiers to Python snake_case.
    /// </summary>
    internal class SnakeCaseConverter : ISnakeCaseConverter
    {
        public string ToSnakeCase(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // Hyphens become underscores first so kebab-case names take part in the case splitting
            // below.
            var result = name.Replace("-", "_");

            // Convert PascalCase and camelCase to snake_case
            result = Regex.Replace(result, @"([a-z0-9])([A-Z])", "$1_$2");
            // Separates an acronym from the next word. Example: "HTTPServer" becomes
            // "HTTP_Server", then "http_server".
            result = Regex.Replace(result, @"([A-Z]+)([A-Z][a-z])", "$1_$2");

            result = result.ToLowerInvariant();

            // Clean up multiple consecutive underscores
            result = Regex.Replace(result, @"_+", "_");

            // Remove leading and trailing underscores
            result = result.Trim('_');

            // If the name starts with a digit, prefix it with an underscore
            if (result.Length > 0 && char.IsDigit(result[0]))
            {
                // Python identifiers cannot start with a digit. Example: "2fa" becomes "_2fa".
                result = "_" + result;
            }

            return result;
        }
    }
}
