namespace ClientGenerator.Models;

/// <summary>
/// The request body of an operation: its content type and what kind of value it carries.
/// </summary>
internal class ParameterDescriptor
{
    public string? ContentType { get; set; }

    /// <summary>
    /// The model name of the body, or a Python type name for other bodies.
    /// </summary>
    public string? ModelName { get; set; }

    public bool IsArray { get; set; }

    public bool IsDict { get; set; }

    public bool IsBytes { get; set; }

    /// <summary>
    /// True for a body that holds no generated model.
    /// </summary>
    public bool IsPrimitive { get; set; }

    public bool IsJson => ContentType == null || ContentType.Contains("json");

    public bool IsForm => ContentType == "application/x-www-form-urlencoded";

    public bool IsUpload => ContentType != null && ContentType.StartsWith("multipart/");

    public bool IsFile => IsUpload || ContentType == "application/octet-stream";

    public bool IsVendorSpecific() => ContentType != null && ContentType.StartsWith("application/vnd.");
}
