/*
 * Builds the Python text for httpx-style error handling as indented source lines. Two entry points
 * produce the code: WriteExecuteRequest emits a whole _execute_request method, and WriteTryBlock
 * emits a bare try/except for embedding in another method. Both delegate the body of the except
 * clause to WriteStatusBranches, which turns the policy's status-to-action map into an
 * if/elif/else chain.
 */
using System;
using System.Text;


using System.Linq;

using ClientGenerator.Core;
using ClientGenerator.Models;

namespace ClientGenerator;
/// <summary>
/// Writes the error handling code of the generated client.
/// </summary>
internal class ExceptionHandlerWriter : ErrorRenderer
{
    /// <summary>
    /// Generates the request execution method with configured error handling.
    /// </summary>
    public string WriteExecuteRequest(ClientSettings options)
    {
        // Returning empty rather than a stub lets the caller append the result unconditionally.
        if (options.ErrorHandlers == null)
            return string.Empty;

        var asyncModifier = options.IsAsync ? "async " : "";

        var sb = new StringBuilder();
        _ = sb.AppendLine();
        _ = sb.AppendLine($"    {asyncModifier}def _execute_request(self, response: Response) -> Any:");
        _ = sb.AppendLine("        \"\"\"Execute request with configured error handling.\"\"\"");
        _ = sb.AppendLine("        try:");
        _ = sb.AppendLine("            response.raise_for_status()");
        _ = sb.AppendLine("        except HTTPStatusError as e:");
        // The twelve-space indent places the branches inside the except clause, which sits at
        // eight spaces under a four-space method.
        _ = sb.Append(this.WriteStatusBranches(options.ErrorHandlers, "            "));
        // Trim trailing whitespace
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Generates a try block around raise_for_status with configured error handling.
    /// </summary>
    public string WriteTryBlock(ErrorHandlingPolicy policy, bool skipSuccessLine, string successLine)
    {
        var sb = new StringBuilder();
        _ = sb.AppendLine();
        _ = sb.AppendLine("        try:");
        _ = sb.AppendLine("            response.raise_for_status()");
        // The success line goes inside the try, after raise_for_status, so it runs only for
        // non-error responses. The caller must supply its indentation, because it is appended as
        // is.
        if (!skipSuccessLine && !string.IsNullOrEmpty(successLine))
        {
            _ = sb.AppendLine(successLine);
        }
        _ = sb.AppendLine("        except HTTPStatusError as e:");
        _ = sb.Append(this.WriteStatusBranches(policy, "            "));
        // Unlike WriteExecuteRequest, the result is not trimmed, so it keeps its trailing newline
        // for the caller to continue after.
        return sb.ToString();
    }

    /// <summary>
    /// Branches always come in a fixed order, Ignore then Json then Raise, whatever order the map
    /// lists them in. For example, {404: Ignore, 422: Json} yields "if ... in [404]: return None",
    /// then "elif ... in [422]: return e.response.json()", then "else: raise".
    /// </summary>
    public string WriteStatusBranches(ErrorHandlingPolicy policy, string indent)
    {
        var statusActions = policy.StatusActions;
        // Each list keeps the map's enumeration order. Entries whose action is none of these three
        // values produce no branch and fall through to the final raise.
        var noRaiseCodes = statusActions.Where(kvp => kvp.Value == StatusAction.Ignore).Select(kvp => kvp.Key).ToList();
        var jsonCodes = statusActions.Where(kvp => kvp.Value == StatusAction.Json).Select(kvp => kvp.Key).ToList();
        var raiseErrorCodes = statusActions.Where(kvp => kvp.Value == StatusAction.Raise).Select(kvp => kvp.Key).ToList();

        var sb = new StringBuilder();
        bool hasIfBlock = false;
        if (noRaiseCodes.Any())
        {
            var noRaiseCodesStr = string.Join(", ", noRaiseCodes);
            _ = sb.AppendLine($"{indent}if e.response.status_code in [{noRaiseCodesStr}]:");
            _ = sb.AppendLine($"{indent}    return None");
            hasIfBlock = true;
        }
        if (jsonCodes.Any())
        {
            var jsonCodesStr = string.Join(", ", jsonCodes);
            // The first emitted branch must be "if", and later ones "elif", for the chain to be
            // valid Python.
            var condition = hasIfBlock ? "elif" : "if";
            _ = sb.AppendLine($"{indent}{condition} e.response.status_code in [{jsonCodesStr}]:");
            _ = sb.AppendLine($"{indent}    return e.response.json()");
            hasIfBlock = true;
        }
        if (raiseErrorCodes.Any())
        {
            var raiseErrorCodesStr = string.Join(", ", raiseErrorCodes);
            var condition = hasIfBlock ? "elif" : "if";

            _ = sb.AppendLine($"{indent}{condition} e.response.status_code in [{raiseErrorCodesStr}]:");
            _ = sb.AppendLine($"{indent}    raise");
            hasIfBlock = true;
        }

        // With no branches, the except body is a bare raise, so every HTTP error propagates
        // unchanged.
        if (hasIfBlock)
        {
            _ = sb.AppendLine($"{indent}else:");
            _ = sb.AppendLine($"{indent}    raise");
        }
        else
        {
            _ = sb.AppendLine($"{indent}raise");
        }


        return sb.ToString();
    }
}
