using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

/// <summary>
/// The only proxy here that combines format, nullable, converter and default-value options.
/// </summary>
internal class ValueProxy : OptionsProxyBase<IValueModel>, IValueModel, ISimpleTypeOptions<IValueModel>,
    IScalarOptions<IValueModel>, IOptionsRoot<IValueModel>, IServiceSource<IValueModel>,
    IFormatOptions<IValueModel>, INullableOptions<IValueModel>, IConverterOptions<IValueModel>,
    IDefaultValueOptions<IValueModel>, ICommentOptions<IValueModel>
{
    public ValueProxy(FieldSpec spec) : base(spec)
    {
    }
}
