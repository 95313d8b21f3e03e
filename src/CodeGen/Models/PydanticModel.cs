/*
 * Defines a concrete model class over IGeneratorHost that implements the host, context, part and
 * registrar interfaces it lists. It forwards fields, documents and name to ModelBase, and gives
 * ModelBase a factory that builds more instances of this same class.
 */
namespace CodeGen.Models
{
    using System.Collections.Generic;
    using CodeGen.Python;
    
    internal class PydanticModel : ModelBase<IGeneratorHost>, IGeneratorHost, HostContext, IModelPart<IGeneratorHost>, IClientRegistrar<IGeneratorHost>, ISchemaPart<IGeneratorHost>, IConfigPart<IGeneratorHost>, IAsyncClientRegistrar<IGeneratorHost>, IUnionPart<IGeneratorHost>, IRefPart<IGeneratorHost>, IDefaultPart<IGeneratorHost>, IAliasPart<IGeneratorHost>
    {
        public PydanticModel(List<FieldSpec> fields, List<DocumentSpec> documents, string name)
            : base(fields, documents, name)
        {
        }
        
        protected override IGeneratorHost CreateModel(List<FieldSpec> fields, List<DocumentSpec> documents, string name)
        {
            return new PydanticModel(fields, documents, name);
        }
    }
}
