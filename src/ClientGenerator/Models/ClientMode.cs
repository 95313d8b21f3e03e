namespace ClientGenerator.Models;

/// <summary>
/// How models are generated: plain annotated classes or Pydantic models.
/// </summary>
internal enum ClientMode
{
    Plain,
    Pydantic,
    Thin
}
