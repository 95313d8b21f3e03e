using System.Collections.Generic;

namespace ClientGenerator.Models;

/// <summary>
/// Retry settings; a new instance is enabled with 3 attempts, delays of 1 to 10 seconds and the
/// status codes 429 and 503.
/// </summary>
internal class RetryConfig
{
    public bool IsEnabled { get; set; } = true;

    public int MaxAttempts { get; set; } = 3;

    public double BaseDelaySeconds { get; set; } = 1.0;

    public double MaxDelaySeconds { get; set; } = 10.0;

    public List<int> RetryStatusCodes { get; set; } = new() { 429, 503 };
}
