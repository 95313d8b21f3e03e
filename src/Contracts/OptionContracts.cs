/*
 * Declares marker interfaces for model kinds and option groups, most of the option interfaces
 * generic over TSelf, and the proxy base classes that each hold one FieldSpec.
 */
using CodeGen.Models;

namespace Contracts;

// The option interfaces of the per-type configuration proxies; each proxy names the options it
// offers over a type configuration.

internal interface ICollectionModel
{
}

internal interface IDelegateModel
{
}

internal interface IEntityModel
{
}

internal interface IMappingModel
{
}

internal interface IModel
{
}

internal interface IOptionModel
{
}

internal interface IReferenceModel
{
}

internal interface ISequenceModel
{
}

internal interface ITupleModel
{
}

internal interface IValueModel
{
}

internal interface ICollectionOptions<TSelf>
{
}

internal interface ICommentOptions<TSelf>
{
}

internal interface IContractModel<TSelf>
{
}

internal interface IContractOptions<TSelf>
{
}

internal interface IContractSettings<TSelf>
{
}

internal interface IConverterOptions<TSelf>
{
}

internal interface IDefaultValueOptions<TSelf>
{
}

internal interface IElementOptions<TSelf>
{
}

internal interface IEntityOptions<TSelf>
{
}

internal interface IFormatOptions<TSelf>
{
}

internal interface IGenericOptions<TSelf>
{
}

internal interface IGenericTypeOptions<TSelf>
{
}

internal interface INullableOptions<TSelf>
{
}

internal interface IOptionalOptions<TSelf>
{
}

internal interface IOptionsRoot<TSelf>
{
}

internal interface IResultModel<TSelf>
{
}

internal interface IScalarOptions<TSelf>
{
}

internal interface IServiceSink<TSelf>
{
}

internal interface IServiceSource<TSelf>
{
}

internal interface ISimpleTypeOptions<TSelf>
{
}

/// <summary>
/// IWrapperModel passes itself as the first type argument of ITypedOptions and its own TSelf as the
/// second.
/// </summary>
internal interface IWrapperModel<TSelf> : ITypedOptions<IWrapperModel<TSelf>, TSelf>
{
}

internal interface ITypedElementOptions<TSelf, TValue>
{
}

internal interface ITypedOptions<TSelf, TValue>
{
}

/// <summary>
/// Base of the configuration proxies: each wraps the configuration of one type.
/// </summary>
internal class OptionsProxyBase<TSelf>
{
    /// <summary>
    /// The constructor is protected, so a spec reaches this class only through a derived proxy's
    /// constructor. The spec is stored as given, with no null check.
    /// </summary>
    protected OptionsProxyBase(FieldSpec spec)
    {
        Spec = spec;
    }

    /// <summary>
    /// The property is get-only, so a proxy stays bound to the spec it was built with.
    /// </summary>
    protected FieldSpec Spec { get; }
}

internal class ScalarProxyBase<TSelf> : OptionsProxyBase<TSelf>
{
    /// <summary>
    /// Passes the spec straight through; the scalar and typed proxies differ only in their type
    /// parameters.
    /// </summary>
    protected ScalarProxyBase(FieldSpec spec) : base(spec)
    {
    }
}

internal class TypedProxyBase<TSelf, TValue> : OptionsProxyBase<TSelf>
{
    /// <summary>
    /// Same as the scalar base, with a second type parameter, TValue.
    /// </summary>
    protected TypedProxyBase(FieldSpec spec) : base(spec)
    {
    }
}
