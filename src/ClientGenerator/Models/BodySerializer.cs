namespace ClientGenerator.Models;

/// <summary>
/// Decides whether a request body is a model that must be serialized before it is sent.
/// </summary>
internal interface BodySerializer
{
    bool IsModelParameter(ClientSettings options, ParameterDescriptor body, bool isUpload = false);

    bool IsModelParameter(ParameterDescriptor parameter);
}

/// <summary>
/// Handles the parameters of an operation for the method body emitter.
/// </summary>
internal class ParameterHandler
{
}
