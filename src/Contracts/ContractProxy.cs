/*
 * Presents a field spec as a contract model typed by T, adding typed, generic, element,
 * collection, default-value, comment and contract options plus service source and sink, all from
 * TypedProxyBase.
 */
using CodeGen.Support;

namespace Contracts;

internal class ContractProxy<T> : TypedProxyBase<IContractModel<T>, T>, IContractModel<T>,
    ITypedOptions<IContractModel<T>, T>, IGenericOptions<IContractModel<T>>,
    ITypedElementOptions<IContractModel<T>, T>, ICollectionOptions<IContractModel<T>>,
    IDefaultValueOptions<IContractModel<T>>, ICommentOptions<IContractModel<T>>,
    IOptionsRoot<IContractModel<T>>, IServiceSource<IContractModel<T>>, IServiceSink<IContractModel<T>>,
    IContractSettings<IContractModel<T>>, IContractOptions<IContractModel<T>>
{
    public ContractProxy(FieldSpec spec) : base(spec)
    {
    }
}
