/*
 * Renders a ClassModel's constructor as a Python __init__: signature first, then a base call, then
 * self assignments for parameters with a modifier, then converted body statements, with pass as a
 * fallback. Names pass through the injected naming service in both signature and assignments, so
 * they line up.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Attributes;

namespace CodeGen.Python;

internal class PythonConstructorWriter : IConstructorWriter
{
    private readonly INamingService namingService;

    public PythonConstructorWriter(INamingService namingService)
    {
        this.namingService = namingService;
    }

    public string WriteConstructor(ClassModel model)
    {
        var sb = new StringBuilder();
        sb.Append(Indent(1));
        sb.Append("def __init__(self");

        // OrderBy is stable and sorts false first, so optional parameters move to the end while
        // each group keeps its order; Python rejects a required parameter after a defaulted one.
        foreach (var parameter in model.Parameters.OrderBy(parameter => parameter.IsOptional))
        {
            var name = namingService.ToParameterName(parameter.Name);
            var type = parameter.TypeName;
            // Required parameters come first. An optional parameter gets Optional[...] and a None
            // default. Example: an optional int renders as ": Optional[int] = None" after the
            // converted name.
            if (parameter.IsOptional)
            {
                type = "Optional[" + type + "]";
            }

            sb.Append(", " + name + ": " + type);
            if (parameter.IsOptional)
            {
                sb.Append(" = None");
            }
        }

        sb.Append("):");

        var hasBody = false;
        // Explicit base-constructor arguments take precedence; SuperCall is consulted only when
        // there are none.
        if (model.BaseConstructor != null && model.BaseConstructor.Arguments.Any())
        {
            sb.Append("\n");
            sb.Append(Indent(2));
            sb.Append("super().__init__(");
            sb.Append(string.Join(", ", model.BaseConstructor.Arguments.Select(FormatArgument)));
            sb.Append(")");
            hasBody = true;
        }
        else if (!string.IsNullOrEmpty(model.SuperCall))
        {
            // A SuperCall with no super(...) match or with empty arguments writes nothing and
            // leaves hasBody false.
            var superCall = ParseSuperCall(model.SuperCall);
            if (!string.IsNullOrEmpty(superCall))
            {
                sb.Append("\n");
                sb.Append(Indent(2));
                sb.Append(superCall);
                hasBody = true;
            }
        }

        foreach (var parameter in model.Parameters)
        {
            // Only parameters with a modifier are stored on self, and this loop uses declaration
            // order, not the signature's required-first order.
            if (!string.IsNullOrEmpty(parameter.Modifier))
            {
                var name = namingService.ToParameterName(parameter.Name);
                sb.Append("\n");
                sb.Append(Indent(2));
                sb.Append("self." + name + " = " + name);
                hasBody = true;
            }
        }

        if (model.Body != null && model.Body.Any())
        {
            foreach (var statement in model.Body)
            {
                sb.Append("\n");
                sb.Append(Indent(2));
                var line = ConvertStatement(statement.Text);
                sb.Append(line);
                hasBody = true;
            }
        }

        // A Python block needs at least one statement, so an otherwise empty __init__ gets pass.
        if (!hasBody)
        {
            sb.Append("\n");
            sb.Append(Indent(2));
            sb.Append("pass");
        }

        return sb.ToString();
    }

    private string ParseSuperCall(string superCall)
    {
        // Example: "base super(a, b);" captures "a, b" and returns "super().__init__(a, b)"; the
        // lazy group stops at the first closing parenthesis.
        var match = Regex.Match(superCall, "super\\((.*?)\\)");
        if (!match.Success)
        {
            return string.Empty;
        }

        var arguments = match.Groups[1].Value.Trim();
        if (string.IsNullOrEmpty(arguments))
        {
            return string.Empty;
        }

        return "super().__init__(" + arguments + ")";
    }

    private string ConvertStatement(string statement)
    {
        // Example: "this.x = y;" becomes "self.x = y".
        return statement.Replace("this.", "self.").TrimEnd(';').Trim();
    }

    public string GetEmptyBody(ClassModel model)
    {
        return string.Empty;
    }

    /// <summary>
    /// Four spaces per level: level 1 is the def line, level 2 its body.
    /// </summary>
    private string Indent(int level)
    {
        return new string(' ', level * 4);
    }

    private string FormatArgument(TypeReference argument)
    {
        return namingService.ToParameterName(argument.Name);
    }
}
