/*
 * Presents a collection field spec as ICollectionModel with generic-type, element, comment, root
 * and service-source options, all inherited from OptionsProxyBase.
 */
using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

internal class CollectionProxy : OptionsProxyBase<ICollectionModel>, ICollectionModel,
    IGenericTypeOptions<ICollectionModel>, IGenericOptions<ICollectionModel>, IElementOptions<ICollectionModel>,
    ICommentOptions<ICollectionModel>, IOptionsRoot<ICollectionModel>, IServiceSource<ICollectionModel>
{
    public CollectionProxy(FieldSpec spec) : base(spec)
    {
    }
}
