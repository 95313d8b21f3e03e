/*
 * Presents a field spec as IModel with root and entity options from OptionsProxyBase.
 */
using CodeGen.Support;
using Contracts;

namespace CodeGen.Python;

internal class ModelProxy : OptionsProxyBase<IModel>, IModel, IOptionsRoot<IModel>, IEntityOptions<IModel>
{
    public ModelProxy(FieldSpec spec) : base(spec)
    {
    }
}
