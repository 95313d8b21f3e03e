/*
 * Presents a delegate field spec as IDelegateModel with simple-type, scalar, format, converter,
 * root and service-source options inherited from OptionsProxyBase.
 */
using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

internal class DelegateProxy : OptionsProxyBase<IDelegateModel>, IDelegateModel,
    ISimpleTypeOptions<IDelegateModel>, IScalarOptions<IDelegateModel>, IOptionsRoot<IDelegateModel>,
    IServiceSource<IDelegateModel>, IFormatOptions<IDelegateModel>, IConverterOptions<IDelegateModel>
{
    public DelegateProxy(FieldSpec spec) : base(spec)
    {
    }
}
