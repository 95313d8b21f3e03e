/*
 * Presents an option field spec as IOptionModel on top of ScalarProxyBase, adding simple-type,
 * scalar, format, nullable, optional, comment, root and service-source option views.
 */
using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

internal class OptionProxy : ScalarProxyBase<IOptionModel>, IOptionModel, ISimpleTypeOptions<IOptionModel>,
    IScalarOptions<IOptionModel>, IOptionsRoot<IOptionModel>, IServiceSource<IOptionModel>,
    IFormatOptions<IOptionModel>, INullableOptions<IOptionModel>, IOptionalOptions<IOptionModel>,
    ICommentOptions<IOptionModel>
{
    public OptionProxy(FieldSpec spec) : base(spec)
    {
    }
}
