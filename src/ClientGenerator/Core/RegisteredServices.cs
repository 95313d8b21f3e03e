/*
 * Declares interfaces without members and the empty classes that implement them, so each can be
 * registered and resolved while adding no behaviour.
 */
namespace ClientGenerator.Core;

// Services that ServiceRegistration names and no generator calls.

internal interface IOptionsBuilderProvider
{
}

internal class OptionsBuilderProvider : IOptionsBuilderProvider
{
}

internal interface IOperationInfoProvider
{
}

internal class OperationInfoProvider : IOperationInfoProvider
{
}

internal interface IContextProvider
{
}

internal class ContextProvider : IContextProvider
{
}

internal interface IParameterProvider
{
}

internal class ParameterProvider : IParameterProvider
{
}

/// <summary>
/// Implements IMetadataProvider from the contracts file, which also declares no members.
/// </summary>
internal class MetadataProvider : IMetadataProvider
{
}

internal interface IPlatformInfoProvider
{
}

internal class PlatformInfoProvider : IPlatformInfoProvider
{
}

internal interface IMethodNameResolver
{
}
