/*
 * Thin TypedProxyBase subclass requiring TSelf to be a class implementing ITypedOptions<TSelf,
 * TValue>.
 */
using CodeGen.Support;

namespace Contracts;

internal class ProxyBase<TSelf, TValue> : TypedProxyBase<TSelf, TValue>
    where TSelf : class, ITypedOptions<TSelf, TValue>
{
    protected ProxyBase(FieldSpec spec) : base(spec)
    {
    }
}
