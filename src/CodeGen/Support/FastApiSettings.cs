namespace CodeGen.Support;

/// <summary>
/// Register adds one default instance only when the container has none yet.
/// </summary>
internal class FastApiSettings
{
    public bool IsEnabled { get; set; }

    public bool IsStrict { get; set; }
}
