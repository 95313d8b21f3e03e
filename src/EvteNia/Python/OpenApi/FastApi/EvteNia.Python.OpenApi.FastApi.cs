/*
 * Declares a generator interface exposing one parameterless Execute method.
 */
namespace EvteNia.Python.OpenApi.FastApi;

public interface IOpenApiPythonFastApiGenerator
{
    void Execute();
}
