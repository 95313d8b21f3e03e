/*
 * Builds a PydanticModel with empty field and document lists and a null name, returned as
 * IGeneratorHost.
 */
namespace CodeGen.Support
{
    using CodeGen.Python;
    
    internal static class PydanticModelCreator
    {
        public static IGeneratorHost CreateEmptyModel()
        {
            return new CodeGen.Models.PydanticModel(
                new System.Collections.Generic.List<FieldSpec>(),
                new System.Collections.Generic.List<DocumentSpec>(),
                null);
        }
    }
}
