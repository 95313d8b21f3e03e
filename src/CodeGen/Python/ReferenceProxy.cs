using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

/// <summary>
/// Exposes generic-type, element and collection options, plus nullable, converter and default-value
/// options. It has no format options.
/// </summary>
internal class ReferenceProxy : OptionsProxyBase<IReferenceModel>, IReferenceModel,
    IGenericTypeOptions<IReferenceModel>, IGenericOptions<IReferenceModel>, IElementOptions<IReferenceModel>,
    INullableOptions<IReferenceModel>, IConverterOptions<IReferenceModel>, ICollectionOptions<IReferenceModel>,
    IDefaultValueOptions<IReferenceModel>, ICommentOptions<IReferenceModel>, IOptionsRoot<IReferenceModel>,
    IServiceSource<IReferenceModel>
{
    public ReferenceProxy(FieldSpec spec) : base(spec)
    {
    }
}
