namespace Rendering;

/// <summary>
/// Naming rules handed to a generation builder.
/// </summary>
public interface INamingRules
{
}

/// <summary>
/// The template model a dynamic template configures.
/// </summary>
public interface ITemplateModel
{
}
