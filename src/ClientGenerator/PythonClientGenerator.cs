/*
 * Produces fragments of Python source text for a generated HTTP client, chosen by the
 * environment-variable names and flags in ClientSettings. The fragments depend on each other by
 * name. BuildInitParameters declares base_url, auth_token, username, password, client and
 * sync_client, which BuildInitBody or BuildSuperInitBody then read. BuildInitBody calls
 * _get_base_url_from_env, which BuildBaseUrlFromEnvFunction emits under the same BaseUrlEnvVar
 * check. BuildAuthHeadersMethod reads the self attributes those bodies set, and BuildInitBody uses
 * FormatTimeout for the timeout expression.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ClientGenerator.Core;

namespace ClientGenerator;

/// <summary>
/// Helper methods for the Python client generator
/// </summary>
internal class PythonClientGenerator : IClientCodeGenerator {
    /// <summary>
    /// Used only to derive Python local variable names from custom header names in
    /// BuildAuthHeadersMethod.
    /// </summary>
    private readonly ISnakeCaseConverter snakeCaseConverter;

    public PythonClientGenerator(ISnakeCaseConverter snakeCaseConverter) {
        this.snakeCaseConverter = snakeCaseConverter ?? throw new ArgumentNullException(nameof(snakeCaseConverter));
    }

    /// <summary>
    /// Gets additional constructor parameters for env var support
    /// </summary>
    public List<string> BuildInitParameters(ClientSettings options, bool includeSyncClient = false) {
        // The async flag picks the Python class for the client annotation, so client:
        // Optional[AsyncClient] or client: Optional[Client].
        string clientType = options.IsAsync ? "AsyncClient" : "Client";
        // Returned unjoined, with self first, so the caller decides how to join and indent the
        // signature.
        List<string> parameters = ["self"];
        // base_url - made optional if env var is configured
        if (!string.IsNullOrEmpty(options.BaseUrlEnvVar)) {
            // Optional because the generated body falls back to the environment when base_url is
            // None or empty.
            parameters.Add("base_url: Optional[str] = None");
        } else {
            parameters.Add("base_url: str");
        }
        // auth_token support
        if (!string.IsNullOrEmpty(options.BearerTokenEnvVar)) {
            parameters.Add("auth_token: Optional[str] = None");
        }
        // username/password support
        if (!string.IsNullOrEmpty(options.UsernameEnvVar)) {
            // Both credentials are declared when only UsernameEnvVar is set, matching the paired
            // assignments in the body methods.
            parameters.Add("username: Optional[str] = None");
            parameters.Add("password: Optional[str] = None");
        }
        // Always present and defaulting to None, so the body can build its own client when none is
        // passed.
        parameters.Add($"client: Optional[{clientType}] = None");
        // sync_client for async clients that need sync support
        if (includeSyncClient && options.SyncMethods && options.IsAsync) {
            // Needs all three conditions, so with the default includeSyncClient of false the
            // parameter is left out even for async clients with SyncMethods.
            parameters.Add("sync_client: Optional[Client] = None");
        }
        return parameters;
    }

    /// <summary>
    /// Gets code lines for constructor body
    /// </summary>
    public string BuildInitBody(ClientSettings options) {
        string clientType = options.IsAsync ? "AsyncClient" : "Client";
        StringBuilder lines = new StringBuilder();
        // Base URL
        if (!string.IsNullOrEmpty(options.BaseUrlEnvVar)) {
            // Python's or means an empty-string argument also falls back to the helper, which
            // raises ValueError when the variable is unset.
            lines.AppendLine("        self.base_url = base_url or _get_base_url_from_env()");
        } else {
            lines.AppendLine("        self.base_url = base_url");
        }
        // Auth token
        if (!string.IsNullOrEmpty(options.BearerTokenEnvVar)) {
            // An argument that is None or empty falls back to the environment, and the attribute
            // ends up None if that variable is unset too.
            lines.AppendLine($"        self.auth_token = auth_token or os.getenv(\"{options.BearerTokenEnvVar}\")");
        }
        // Username/password
        if (!string.IsNullOrEmpty(options.UsernameEnvVar)) {
            lines.AppendLine($"        self.username = username or os.getenv(\"{options.UsernameEnvVar}\")");
            // The password variable comes from PasswordEnvVar, although UsernameEnvVar alone decides whether
            // these lines are emitted.
            lines.AppendLine($"        self.password = password or os.getenv(\"{options.PasswordEnvVar}\")");
        }
        // Client/timeout
        if (options.Timeouts?.IsConfigured() ?? false) {
            // The null-forgiving operator holds because the condition above has already checked
            // Timeouts; FormatTimeout checks again anyway.
            string timeoutCode = FormatTimeout(options.Timeouts!);
            lines.AppendLine($"        timeout = {timeoutCode}");
            // The single timeout local is shared by the async client and the sync client below, so
            // both get the same limits.
            lines.AppendLine($"        self.client: {clientType} = client or {clientType}(timeout=timeout)");
            if (options.SyncMethods && options.IsAsync) {
                lines.AppendLine("        self.sync_client: Client = sync_client or Client(timeout=timeout)");
            }
        } else {
            lines.AppendLine($"        self.client: {clientType} = client or {clientType}()");
            if (options.SyncMethods && options.IsAsync) {
                lines.AppendLine("        self.sync_client: Client = sync_client or Client()");
            }
        }
        // Lines carry eight spaces for a method body inside a class, and TrimEnd drops the final
        // newline so the caller can append without a blank line.
        return lines.ToString().TrimEnd();
    }

    /// <summary>
    /// Gets code lines for super().__init__ call
    /// </summary>
    public string BuildSuperInitBody(ClientSettings options) {
        // Unlike BuildInitBody, this body resolves base_url inline and hands base_url and client
        // to a parent constructor rather than storing them itself.
        StringBuilder lines = new StringBuilder();
        // Base URL
        if (!string.IsNullOrEmpty(options.BaseUrlEnvVar)) {
            lines.AppendLine("        # Resolve base URL from env var if not provided");
            // Only None triggers the lookup here, so an explicit empty string reaches super()
            // unchanged.
            lines.AppendLine("        if base_url is None:");
            lines.AppendLine($"            env_base_url = os.getenv(\"{options.BaseUrlEnvVar}\")");
            lines.AppendLine("            if not env_base_url:");
            lines.AppendLine($"                raise ValueError(\"Environment variable '{options.BaseUrlEnvVar}' is not set and base_url not provided\")");
            lines.AppendLine("            base_url = env_base_url");
        }
        // Auth token
        if (!string.IsNullOrEmpty(options.BearerTokenEnvVar)) {
            lines.AppendLine($"        self.auth_token = auth_token or os.getenv(\"{options.BearerTokenEnvVar}\")");
        }
        // Username/password
        if (!string.IsNullOrEmpty(options.UsernameEnvVar)) {
            lines.AppendLine($"        self.username = username or os.getenv(\"{options.UsernameEnvVar}\")");
            lines.AppendLine($"        self.password = password or os.getenv(\"{options.PasswordEnvVar}\")");
        }
        // Call super
        lines.AppendLine("        super().__init__(base_url, client)");
        // sync_client for async clients
        if (options.SyncMethods && options.IsAsync) {
            // This sync client gets no timeout, even when Timeouts is configured.
            lines.AppendLine("        self.sync_client: Client = sync_client or Client()");
        }
        return lines.ToString().TrimEnd();
    }

    /// <summary>
    /// Generates a module-level helper function for getting base URL from env var
    /// </summary>
    public string BuildBaseUrlFromEnvFunction(string baseUrlEnvVar) {
        if (string.IsNullOrEmpty(baseUrlEnvVar)) {
            // An empty string lets callers emit nothing when no base URL variable is configured.
            return string.Empty;
        }
        StringBuilder lines = new StringBuilder();
        // Module-level, so its body uses four-space indentation instead of the eight used for
        // method bodies.
        lines.AppendLine("def _get_base_url_from_env() -> str:");
        lines.AppendLine($"    \"\"\"Get base URL from {baseUrlEnvVar} environment variable.\"\"\"");
        lines.AppendLine($"    base_url = os.getenv(\"{baseUrlEnvVar}\")");
        lines.AppendLine("    if not base_url:");
        lines.AppendLine($"        raise ValueError(\"Environment variable '{baseUrlEnvVar}' is not set\")");
        lines.AppendLine("    return base_url");
        return lines.ToString().TrimEnd();
    }

    /// <summary>
    /// Generates the timeout code from timeout config
    /// </summary>
    public string FormatTimeout(TimeoutSettings? timeout) {
        if (timeout == null || !timeout.IsConfigured()) {
            // An empty result lets callers skip the timeout entirely.
            return string.Empty;
        }
        // Use default timeout if specified
        if (timeout.Timeout.HasValue) {
            // A general Timeout wins outright, so any per-phase values are ignored. For example,
            // 10 gives Timeout(10). The invariant culture keeps 2.5 from being written as 2,5.
            return $"Timeout({timeout.Timeout.Value.ToString(CultureInfo.InvariantCulture)})";
        }
        // Build custom Timeout with connect/read/write; httpx takes per-phase values only after a
        // default, so the phases left out have none.
        List<string> timeoutParts = new List<string> { "None" };
        if (timeout.ConnectTimeout.HasValue) timeoutParts.Add($"connect={timeout.ConnectTimeout.Value.ToString(CultureInfo.InvariantCulture)}");
        if (timeout.ReadTimeout.HasValue) timeoutParts.Add($"read={timeout.ReadTimeout.Value.ToString(CultureInfo.InvariantCulture)}");
        if (timeout.WriteTimeout.HasValue) timeoutParts.Add($"write={timeout.WriteTimeout.Value.ToString(CultureInfo.InvariantCulture)}");
        if (timeout.PoolTimeout.HasValue) timeoutParts.Add($"pool={timeout.PoolTimeout.Value.ToString(CultureInfo.InvariantCulture)}");
        // The parts keep a fixed order, e.g. connect 5 and read 30 give Timeout(None, connect=5,
        // read=30).
        return $"Timeout({string.Join(", ", timeoutParts)})";
    }

    /// <summary>
    /// Generates header generation logic in _get_auth_headers method
    /// </summary>
    public string BuildAuthHeadersMethod(ClientSettings options) {
        // Check if we have any auth or headers to include
        bool hasAuth = !string.IsNullOrEmpty(options.BearerTokenEnvVar) || !string.IsNullOrEmpty(options.UsernameEnvVar);
        // A present but empty dictionary counts as having no headers.
        bool hasHeaders = options.HeaderOverrides != null && options.HeaderOverrides.Count > 0;
        if (!hasAuth && !hasHeaders) {
            // With no auth and no headers, no _get_auth_headers method is emitted at all.
            return string.Empty;
        }
        StringBuilder lines = new StringBuilder();
        lines.AppendLine("    def _get_auth_headers(self) -> dict[str, str]:");
        lines.AppendLine("        \"\"\"Get authentication and custom headers.\"\"\"");
        lines.AppendLine("        headers: dict[str, str] = {}");
        // Auth token
        if (!string.IsNullOrEmpty(options.BearerTokenEnvVar)) {
            lines.AppendLine("        if self.auth_token:");
            // Only the exact, case-sensitive name Authorization gets the Bearer prefix; any other
            // header name receives the raw token.
            if (options.AuthHeaderName == "Authorization") {
                lines.AppendLine("            headers[\"Authorization\"] = f\"Bearer {self.auth_token}\"");
            } else {
                lines.AppendLine($"            headers[\"{options.AuthHeaderName}\"] = self.auth_token");
            }
        }
        // Username/password
        else if (!string.IsNullOrEmpty(options.UsernameEnvVar)) {
            // This is an else branch, so Basic auth is emitted only when no bearer variable is
            // configured, and it needs both values to be truthy at runtime.
            lines.AppendLine("        if self.username and self.password:");
            lines.AppendLine("            credentials = f\"{self.username}:{self.password}\"");
            lines.AppendLine("            encoded = base64.b64encode(credentials.encode()).decode()");
            lines.AppendLine("            headers[\"Authorization\"] = f\"Basic {encoded}\"");
        }
        // Custom headers from env vars
        if (hasHeaders) {
            foreach (KeyValuePair<string, string> header in options.HeaderOverrides!) {
                string headerName = header.Key;
                string envVar = header.Value;
                // Dashes become underscores before conversion, so X-Api-Key is passed as
                // X_Api_Key; the final name depends on the converter. Each variable is read right
                // after it is assigned, so two headers mapping to one name still work.
                string pythonVarName = this.snakeCaseConverter.ToSnakeCase(headerName.Replace("-", "_"));
                lines.AppendLine($"        # Custom header from {envVar} environment variable");
                lines.AppendLine($"        {pythonVarName}_value: str | None = os.getenv(\"{envVar}\")");
                lines.AppendLine($"        if {pythonVarName}_value:");
                lines.AppendLine($"            headers[\"{headerName}\"] = {pythonVarName}_value");
            }
        }
        // The returned dict may be empty at runtime when no token, credentials or header variables
        // are set.
        lines.AppendLine("        return headers");
        return lines.ToString().TrimEnd();
    }
}
