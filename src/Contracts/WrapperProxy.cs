/*
 * Presents a field spec as a wrapper model typed by T through ProxyBase, with typed, generic,
 * element, comment, root and service-source options.
 */
using CodeGen.Support;

namespace Contracts;

internal class WrapperProxy<T> : ProxyBase<IWrapperModel<T>, T>, IWrapperModel<T>,
    ITypedOptions<IWrapperModel<T>, T>, IGenericOptions<IWrapperModel<T>>,
    ITypedElementOptions<IWrapperModel<T>, T>, ICommentOptions<IWrapperModel<T>>,
    IOptionsRoot<IWrapperModel<T>>, IServiceSource<IWrapperModel<T>>
{
    public WrapperProxy(FieldSpec spec) : base(spec)
    {
    }
}
