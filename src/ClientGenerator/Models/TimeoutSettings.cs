namespace ClientGenerator.Models;

/// <summary>
/// Client timeouts in seconds; Timeout is the single overall value, the others one phase each.
/// </summary>
internal class TimeoutSettings
{
    public double? Timeout { get; set; }

    public double? ConnectTimeout { get; set; }

    public double? ReadTimeout { get; set; }

    public double? WriteTimeout { get; set; }

    public double? PoolTimeout { get; set; }

    public bool IsConfigured() => Timeout.HasValue || ConnectTimeout.HasValue || ReadTimeout.HasValue || WriteTimeout.HasValue || PoolTimeout.HasValue;
}
