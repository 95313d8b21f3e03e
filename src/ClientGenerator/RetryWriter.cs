/*
 * Emits a Python _execute_with_retry method that calls a request function repeatedly with
 * exponential backoff and jitter. The loop bounds, delays and status codes are read from
 * ClientSettings.RetryPolicy and written into the method as literals. IsAsync switches the request
 * type, await usage and sleep call together, so the async and sync variants stay consistent. The
 * generated code relies on the enclosing module importing random and either asyncio or time.
 */
using System;

using System.Globalization;

using System.Text;

using System.Linq;

using ClientGenerator.Core;
using ClientGenerator.Models;

namespace ClientGenerator;
/// <summary>
/// Writes the retry helper of the generated client.
/// </summary>
internal class RetryWriter : IHelperMethodGenerator
{
    /// <summary>
    /// Generates retry logic wrapper method for httpx clients.
    /// </summary>
    public string WriteExecuteWithRetry(ClientSettings options)
    {
        // A disabled or missing policy yields an empty string, so no helper method is written.
        if (options.RetryPolicy == null || !options.RetryPolicy.IsEnabled)
            return string.Empty;

        var retryConfig = options.RetryPolicy;
        bool isAsync = options.IsAsync;
        var asyncModifier = isAsync ? "async " : "";
        
        var requestType = isAsync ? "Callable[[], Awaitable[Response]]" : "Callable[[], Response]";
        var awaitKeyword = isAsync ? "await " : "";
        var sleepMethod = isAsync ? "asyncio.sleep" : "time.sleep";

        // The same joined list appears twice, in the docstring and as retry_status_codes.
        var statusCodes = string.Join(", ", retryConfig.RetryStatusCodes);
        var sb = new StringBuilder();
        _ = sb.AppendLine();
        _ = sb.AppendLine($"    {asyncModifier}def _execute_with_retry(self, request_func: {requestType}) -> Response:");
        _ = sb.AppendLine($"        \"\"\"Execute request with exponential backoff retry for status codes [{statusCodes}].\"\"\"");
        _ = sb.AppendLine($"        max_attempts = {retryConfig.MaxAttempts}");
        // InvariantCulture forces a '.' decimal separator, so the value is a valid Python float
        // literal under any machine locale.
        _ = sb.AppendLine($"        base_delay = {retryConfig.BaseDelaySeconds.ToString(CultureInfo.InvariantCulture)}");
        _ = sb.AppendLine($"        max_delay = {retryConfig.MaxDelaySeconds.ToString(CultureInfo.InvariantCulture)}");
        _ = sb.AppendLine($"        retry_status_codes = [{statusCodes}]");
        _ = sb.AppendLine();
        _ = sb.AppendLine("        for attempt in range(max_attempts):");
        _ = sb.AppendLine("            try:");
        // Only an HTTPStatusError raised by request_func triggers a retry. A response returned
        // without raising is passed straight back.
        _ = sb.AppendLine($"                return {awaitKeyword}request_func()");
        _ = sb.AppendLine("            except HTTPStatusError as e:");
        _ = sb.AppendLine("                if e.response.status_code not in retry_status_codes:");
        _ = sb.AppendLine("                    raise");
        // On the last attempt, the error is re-raised rather than followed by a sleep.
        _ = sb.AppendLine("                if attempt == max_attempts - 1:");
        _ = sb.AppendLine("                    raise");
        _ = sb.AppendLine("                # Calculate delay with exponential backoff and jitter");
        // With base 1 and max 10, attempts 0 to 4 give 1, 2, 4, 8 and 10 seconds. Jitter then
        // scales each delay by a factor in [0.5, 1.5).
        _ = sb.AppendLine("                delay = min(base_delay * (2 ** attempt), max_delay)");
        _ = sb.AppendLine("                delay = delay * (0.5 + random.random())  # Add jitter");
        _ = sb.AppendLine($"                {awaitKeyword}{sleepMethod}(delay)");
        // The generated loop can end without a return only when max_attempts is zero or less: the
        // range is then empty and this RuntimeError is raised.
        _ = sb.AppendLine("        # Unreachable but required for mypy strict mode");
        _ = sb.AppendLine("        raise RuntimeError(\"Retry loop exhausted\")");
    
        return sb.ToString().TrimEnd();
    }
}
