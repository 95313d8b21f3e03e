using Generation;
using EvteNia.Python.OpenApi.FastApi;

namespace Adapters
{
    /// <summary>
    /// Instruction for executing the generation of OpenApi Python FastApi code files, based on the supplied OpenApi file.
    /// </summary>
    internal class GenerationTaskWrapper : IOpenApiPythonFastApiGenerator
    {
        private readonly IGenerationTask generator;
        /// <summary>
        /// Stored, but Execute does not use it.
        /// </summary>
        private readonly string destinationPath;

        public GenerationTaskWrapper(IGenerationTask generator, string destinationPath)
        {
            this.generator = generator;
            this.destinationPath = destinationPath;
        }

        /// <inheritdoc />
        public void Execute()
        {
            generator.Generate();
        }
    }
}
