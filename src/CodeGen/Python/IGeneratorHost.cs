namespace CodeGen.Python;

/// <summary>
/// What the readers and emitters add generated files through.
/// </summary>
internal interface IGeneratorHost : IModelPart<IGeneratorHost>, IClientRegistrar<IGeneratorHost>, IAsyncClientRegistrar<IGeneratorHost>
{
}
