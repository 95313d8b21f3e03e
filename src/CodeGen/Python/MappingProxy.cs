/*
 * Presents a mapping field spec as IMappingModel with simple-type, scalar, format, comment, root
 * and service-source options from OptionsProxyBase.
 */
using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

internal class MappingProxy : OptionsProxyBase<IMappingModel>, IMappingModel,
    ISimpleTypeOptions<IMappingModel>, IScalarOptions<IMappingModel>, IOptionsRoot<IMappingModel>,
    IServiceSource<IMappingModel>, IFormatOptions<IMappingModel>, ICommentOptions<IMappingModel>
{
    public MappingProxy(FieldSpec spec) : base(spec)
    {
    }
}
