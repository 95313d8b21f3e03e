namespace CodeGen.Support;

/// <summary>
/// Register adds one default instance only when the container has none yet. IsStrict is the
/// field validation option.
/// </summary>
internal class FastApiSettings
{
    public bool PydanticModels { get; set; }

    public bool IsStrict { get; set; }

    public bool CamelCaseAliases { get; set; }

    /// <summary>
    /// Field constraints are written for Pydantic models only.
    /// </summary>
    public bool UseFieldConstraints() => PydanticModels && IsStrict;
}
