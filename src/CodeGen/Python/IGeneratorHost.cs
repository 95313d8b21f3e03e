namespace CodeGen.Python;

/// <summary>
/// What the readers and emitters add generated files through.
/// </summary>
internal interface IGeneratorHost : e.IModelPart<IGeneratorHost>, e.IClientRegistrar<IGeneratorHost>, e.IAsyncClientRegistrar<IGeneratorHost>
{
}
