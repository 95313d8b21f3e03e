/*
 * Decides whether generated code may treat the options argument as always present, and renders
 * member access to match. When an options object is in use and any option or query parameter is
 * required, "page" renders as "options.page" and "typeof options.page !== 'undefined'". Otherwise
 * the optional chaining form "options?.page" is used, so a missing options argument does not throw
 * when the generated code runs.
 */
using System.Linq;
using ClientGenerator.Models;

namespace ClientGenerator.Core;

/// <summary>
/// Builds expressions that access the generated options object.
/// </summary>
internal static class OptionsExpressions
{
    public static bool HasQueryOptions(CodeContext context)
    {
        if (context == null || !context.UsesOptionsObject)
        {
            return false;
        }

        if (context.RequiredOptionsCount > 0)
        {
            return true;
        }

        if (context.QueryParameters != null && context.QueryParameters.Any(parameter => parameter.IsRequired))
        {
            return true;
        }

        return false;
    }

    public static string OptionalMarker(CodeContext context)
    {
        return HasQueryOptions(context) ? "" : "?";
    }

    public static string BuildOptionsAccess(string propertyName, CodeContext context)
    {
        var marker = OptionalMarker(context);
        return "options" + marker + "." + propertyName;
    }

    public static string BuildTypeofCheck(string propertyName, CodeContext context)
    {
        var marker = OptionalMarker(context);
        return "typeof options" + marker + "." + propertyName + " !== 'undefined'";
    }
}
