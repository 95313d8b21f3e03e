namespace CodeGen.Support;

/// <summary>
/// Register adds one default instance only when the container has none yet. IsEnabled is the
/// Pydantic models option, IsStrict the field validation option and IsStreaming the camelCase
/// aliases option.
/// </summary>
internal class FastApiSettings
{
    public bool IsEnabled { get; set; }

    public bool IsStrict { get; set; }

    public bool PydanticModels { get => IsEnabled; set => IsEnabled = value; }

    public bool IsStreaming { get; set; }

    /// <summary>
    /// Field constraints are written for Pydantic models only.
    /// </summary>
    public bool UseFieldConstraints() => IsEnabled && IsStrict;
}
