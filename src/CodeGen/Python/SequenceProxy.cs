using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

/// <summary>
/// Generic proxy with converter options, unlike CollectionProxy. It has no nullable or
/// default-value options.
/// </summary>
internal class SequenceProxy : OptionsProxyBase<ISequenceModel>, ISequenceModel,
    IGenericTypeOptions<ISequenceModel>, IGenericOptions<ISequenceModel>, IElementOptions<ISequenceModel>,
    IConverterOptions<ISequenceModel>, ICommentOptions<ISequenceModel>, IOptionsRoot<ISequenceModel>,
    IServiceSource<ISequenceModel>
{
    public SequenceProxy(FieldSpec spec) : base(spec)
    {
    }
}
