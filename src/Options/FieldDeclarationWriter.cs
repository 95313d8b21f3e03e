/*
 * Writes a field declaration whose default is a Field(...) call carrying the field's constraints,
 * alias, example and deprecation. EmitFieldDeclaration first decides whether such a call is
 * needed. It hands back to the context's Fallback when the settings turn field constraints off, or
 * when there is neither a constraint nor a distinct alias. It also falls back when the field type
 * is neither a BaseServiceDeclaration nor a runtime Type. Otherwise BuildFieldCall assembles the
 * keyword arguments in a fixed order, using EscapeString for double-quoted text and FormatExample
 * for the example, and the emitter replaces the $type placeholder with the real type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Adapters;
using CodeGen.Emission;
using CodeGen.Support;

namespace Options;

internal class FieldDeclarationWriter : IFieldWriter
{
    private readonly FastApiSettings _settings;

    public FieldDeclarationWriter(FastApiSettings settings)
    {
        // A null settings argument is replaced by a default FastApiSettings, so _settings is never
        // null afterwards.
        _settings = settings ?? new FastApiSettings();
    }

    public void EmitFieldDeclaration(IFieldContext context, IFieldEmitter emitter)
    {
        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        if (!_settings.UseFieldConstraints())
        {
            context.Fallback?.Invoke();
            return;
        }

        // An alias counts only when it differs from the field name; an alias equal to the name
        // adds nothing and won't force a Field call on its own.
        var hasAlias = !string.IsNullOrEmpty(context.Alias) && context.Alias != context.GetFieldName();
        // HasConstraints ignores Example, so a field whose only extra is an example still takes
        // the fallback.
        if (!HasConstraints(context.GetConstraints()) && !hasAlias)
        {
            context.Fallback?.Invoke();
            return;
        }

        var fieldCall = BuildFieldCall(context);
        // Optional fields wrap the placeholder in Optional[...] and get default=None from
        // BuildFieldCall. For example, a required field with MaxLength 10 and nothing else yields
        // "$type = Field(default=..., max_length=10)".
        var declaration = (!context.IsRequired() ? "Optional[$type]" : "$type") + " = " + fieldCall;

        if (context.FieldType is BaseServiceDeclaration modelType)
        {
            // The callback binds the $type placeholder to the model declaration, so the emitter
            // renders that model's name in its place.
            emitter.WriteField(context.GetFieldName(), declaration, writer => writer.AddTypeReference("$type", modelType), false, false, null, null);
            return;
        }

        // Same as above, but binding $type to a CLR type.
        if (context.FieldType is Type runtimeType)
        {
            emitter.WriteField(context.GetFieldName(), declaration, writer => writer.AddTypeReference("$type", runtimeType), false, false, null, null);
            return;
        }

        // No other FieldType kind can fill $type, so the fallback writes the field instead.
        context.Fallback?.Invoke();
    }

    private bool HasConstraints(FieldConstraints constraints)
    {
        // ExclusiveMinimum, ExclusiveMaximum and Example aren't counted here; they only take
        // effect once a Field call is emitted for another reason.
        return !string.IsNullOrEmpty(constraints.Description)
            || constraints.MinLength.HasValue
            || constraints.MaxLength.HasValue
            || !string.IsNullOrEmpty(constraints.Pattern)
            || constraints.Minimum.HasValue
            || constraints.Maximum.HasValue
            || constraints.MinItems.HasValue
            || constraints.MaxItems.HasValue
            || constraints.Deprecated;
    }

    private string BuildFieldCall(IFieldContext context)
    {
        var arguments = new List<string>();
        var constraints = context.GetConstraints();

        // Default always comes first; "..." is Python's Ellipsis and marks the field as required.
        arguments.Add(context.IsRequired() ? "default=..." : "default=None");

        // This alias test matches the one in EmitFieldDeclaration; the two must agree or a Field
        // call could be built without the alias that triggered it.
        if (!string.IsNullOrEmpty(context.Alias) && context.Alias != context.GetFieldName())
        {
            // Backslashes and quotes in the alias are escaped, so they stay inside the literal.
            arguments.Add($"alias='{context.Alias.Replace("\\", "\\\\").Replace("'", "\\'")}'");
        }

        if (!string.IsNullOrEmpty(constraints.Description))
        {
            // The description is placed in a double-quoted literal, so EscapeString keeps quotes,
            // backslashes and line breaks from ending or splitting it.
            var description = EscapeString(constraints.Description);
            arguments.Add($"description=\"{description}\"");
        }

        if (constraints.MinLength.HasValue)
        {
            arguments.Add(string.Format("min_length={0}", constraints.MinLength.Value));
        }

        if (constraints.MaxLength.HasValue)
        {
            arguments.Add(string.Format("max_length={0}", constraints.MaxLength.Value));
        }

        var pattern = constraints.Pattern;
        if (!string.IsNullOrEmpty(pattern))
        {
            // A raw r'...' literal can't hold an unescaped single quote or end in a backslash, so
            // such patterns become ordinary literals with backslashes doubled and quotes escaped.
            // For example, ^a\d$ stays r'^a\d$', while it's\ becomes 'it\'s\\'.
            if (pattern.Contains("'") || pattern.EndsWith("\\"))
            {
                var escapedPattern = pattern.Replace("\\", "\\\\").Replace("'", "\\'");
                arguments.Add($"pattern='{escapedPattern}'");
            }
            else
            {
                arguments.Add($"pattern=r'{pattern}'");
            }
        }

        if (constraints.Minimum.HasValue)
        {
            // A null ExclusiveMinimum counts as false, so the bound is inclusive (ge) unless the
            // flag is set (gt). Invariant culture keeps a point as decimal separator, so 2.5 is
            // written as ge=2.5 whatever the machine's culture.
            if (constraints.ExclusiveMinimum.GetValueOrDefault())
            {
                arguments.Add(string.Format(CultureInfo.InvariantCulture, "gt={0}", constraints.Minimum.Value));
            }
            else
            {
                arguments.Add(string.Format(CultureInfo.InvariantCulture, "ge={0}", constraints.Minimum.Value));
            }
        }

        if (constraints.Maximum.HasValue)
        {
            // Mirrors the minimum: lt when ExclusiveMaximum is true, le when it is false or null.
            if (constraints.ExclusiveMaximum.GetValueOrDefault())
            {
                arguments.Add(string.Format(CultureInfo.InvariantCulture, "lt={0}", constraints.Maximum.Value));
            }
            else
            {
                arguments.Add(string.Format(CultureInfo.InvariantCulture, "le={0}", constraints.Maximum.Value));
            }
        }

        if (constraints.MinItems.HasValue)
        {
            arguments.Add(string.Format("min_items={0}", constraints.MinItems.Value));
        }

        if (constraints.MaxItems.HasValue)
        {
            arguments.Add(string.Format("max_items={0}", constraints.MaxItems.Value));
        }

        if (constraints.Example != null)
        {
            // FormatExample returns null for values it can't render, and then no example argument
            // is added.
            var example = FormatExample(constraints.Example);
            if (example != null)
            {
                arguments.Add("example=" + example);
            }
        }

        if (constraints.Deprecated)
        {
            arguments.Add("deprecated=True");
        }

        // Arguments are comma-joined; default is always present, so the parentheses are never
        // empty.
        return "Field(" + string.Join(", ", arguments) + ")";
    }

    private string EscapeString(string value)
    {
        // Null or empty input comes back unchanged.
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        // Backslashes are doubled first so the backslashes added for quotes and control characters
        // aren't doubled again. For example, a"b becomes a\"b, and a tab becomes \t.
        return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
    }

    private string? FormatExample(object value)
    {
        switch (value)
        {
            case null:
                return null;
            case string text:
                // A string starting with this prefix yields no example argument at all.
                if (text.StartsWith("Microsoft.OpenApi."))
                {
                    return null;
                }

                return "\"" + EscapeString(text) + "\"";
            case int intValue:
                return intValue.ToString(CultureInfo.InvariantCulture);
            case long longValue:
                return longValue.ToString(CultureInfo.InvariantCulture);
            case double doubleValue:
                return doubleValue.ToString(CultureInfo.InvariantCulture);
            case decimal decimalValue:
                return decimalValue.ToString(CultureInfo.InvariantCulture);
            // Booleans are written as Python's capitalised True and False.
            case bool flag:
                return flag ? "True" : "False";
            // float, DateTime, collections and any other type yield null, so no example is emitted
            // for them.
            default:
                return null;
        }
    }
}
