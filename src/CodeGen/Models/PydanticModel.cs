namespace CodeGen.Models
{
    using System.Collections.Generic;
    using CodeGen.Python;
    
    /// <summary>
    /// A single class implements the host and every part interface, so each part resolves to the
    /// same instance.
    /// </summary>
    internal class PydanticModel : ModelBase<IGeneratorHost>, IGeneratorHost, e.HostContext, e.IModelPart<IGeneratorHost>, e.IClientRegistrar<IGeneratorHost>, e.ISchemaPart<IGeneratorHost>, e.IConfigPart<IGeneratorHost>, e.IAsyncClientRegistrar<IGeneratorHost>, e.IUnionPart<IGeneratorHost>, e.IRefPart<IGeneratorHost>, e.IDefaultPart<IGeneratorHost>, e.IAliasPart<IGeneratorHost>
    {
        public PydanticModel(List<e.FieldSpec> fields, List<d.DocumentSpec> documents, string name)
            : base(fields, documents, name)
        {
        }
        
        /// <summary>
        /// Factory used by the base class so that derived models keep the PydanticModel type.
        /// </summary>
        protected override IGeneratorHost CreateModel(List<e.FieldSpec> fields, List<d.DocumentSpec> documents, string name)
        {
            return new PydanticModel(fields, documents, name);
        }
    }
}
