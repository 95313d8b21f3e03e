/*
 * Presents a field spec as a result model typed by T, with typed, generic, element, nullable,
 * comment, root and service-source options from TypedProxyBase.
 */
using CodeGen.Support;

namespace Contracts;

internal class ResultWrapper<T> : TypedProxyBase<IResultModel<T>, T>, IResultModel<T>,
    ITypedOptions<IResultModel<T>, T>, IGenericOptions<IResultModel<T>>,
    ITypedElementOptions<IResultModel<T>, T>, INullableOptions<IResultModel<T>>,
    ICommentOptions<IResultModel<T>>, IOptionsRoot<IResultModel<T>>, IServiceSource<IResultModel<T>>
{
    public ResultWrapper(FieldSpec spec) : base(spec)
    {
    }
}
