/*
 * Presents an entity field spec as IEntityModel with root and entity options from
 * OptionsProxyBase.
 */
using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

internal class EntityProxy : OptionsProxyBase<IEntityModel>, IEntityModel, IOptionsRoot<IEntityModel>,
    IEntityOptions<IEntityModel>
{
    public EntityProxy(FieldSpec spec) : base(spec)
    {
    }
}
