using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Attributes;
using ClientGenerator.Core;
using ClientGenerator.Models;

namespace ClientGenerator
{
    /// <summary>
    /// Renders an operation's URL path as a Python f-string body with Python parameter names.
    /// </summary>
    internal class UrlPathRenderer : IPathRenderer
    {
        private readonly INamingService _namingService;

        public UrlPathRenderer(INamingService namingService)
        {
            _namingService = namingService ?? throw new ArgumentNullException(nameof(namingService));
        }

        public string RenderPath(OperationModel operation, ClientSettings model, CodeContext context)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            var path = operation.Path ?? "";

            if (operation.Parameters != null)
            {
                foreach (var parameter in operation.Parameters.Where(p => p.Location == ParameterLocation.Path))
                {
                    // Names must be assigned before SanitizedName is read; the assignment is repeated
                    // for every parameter in the second loop.
                    ParameterNameAssigner.SanitizeParameterName(parameter, _namingService);
                    var parameterName = parameter.Name;
                    // Typed "{id:int}", optional "{id?}" and plain "{id}" forms are matched,
                    // ignoring case. The name is not regex-escaped, so special characters in it
                    // change the match.
                    var patterns = new[] { "{" + parameterName + ":.*?}", "{" + parameterName + "\\?}", "{" + parameterName + "}" };
                    foreach (var pattern in patterns)
                    {
                        var pythonName = parameter.SanitizedName;
                        path = Regex.Replace(path, pattern, "{" + pythonName + "}", RegexOptions.IgnoreCase);
                    }
                }

                foreach (var parameter in operation.Parameters)
                {
                    ParameterNameAssigner.SanitizeParameterName(parameter, _namingService);
                    // Also rewrites quoted '@name' placeholders, for any parameter location, into
                    // f-string fields.
                    var placeholder = "'@" + parameter.Name + "'";
                    if (path.Contains(placeholder))
                    {
                        var pythonName = parameter.SanitizedName;
                        path = path.Replace(placeholder, "{" + pythonName + "}");
                    }
                }
            }

            // Escaping runs last so only fields not produced above are doubled. Example:
            // "{version}" with no such path parameter becomes "{{version}}".
            path = EscapeUnknownPlaceholders(path, operation);
            return path;
        }

        /// <summary>
        /// Doubles the braces of placeholders that are not parameters of the path so they stay literal in an f-string.
        /// </summary>
        private string EscapeUnknownPlaceholders(string path, OperationModel operation)
        {
            // A path parameter, or one whose quoted '@name' placeholder the path holds, is known;
            // one whose SanitizedName is null is matched by its Name instead.
            var knownNames = operation.Parameters?
                .Where(p => p.Location == ParameterLocation.Path || (operation.Path ?? "").Contains("'@" + p.Name + "'"))
                .Select(p => p.SanitizedName ?? p.Name)
                ?? Enumerable.Empty<string>();
            var known = new HashSet<string>(knownNames);

            var pattern = @"\{([^{}]+)\}";
            return Regex.Replace(path, pattern, match =>
            {
                var name = match.Groups[1].Value;
                if (known.Contains(name))
                {
                    return match.Value;
                }

                return "{{" + name + "}}";
            });
        }
    }
}
