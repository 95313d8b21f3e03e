using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

/// <summary>
/// Like CollectionProxy, but it also exposes nullable options.
/// </summary>
internal class TupleProxy : OptionsProxyBase<ITupleModel>, ITupleModel, IGenericTypeOptions<ITupleModel>,
    IGenericOptions<ITupleModel>, IElementOptions<ITupleModel>, INullableOptions<ITupleModel>,
    ICommentOptions<ITupleModel>, IOptionsRoot<ITupleModel>, IServiceSource<ITupleModel>
{
    public TupleProxy(FieldSpec spec) : base(spec)
    {
    }
}
