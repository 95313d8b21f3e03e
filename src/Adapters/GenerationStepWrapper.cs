using Attributes;
using Generation;

namespace Adapters
{
    /// <summary>
    /// Instruction for executing the generation of OpenApi Python FastApi code files, based on the supplied OpenApi file.
    /// </summary>
    internal class GenerationStepWrapper : IGenerationStep
    {
        private readonly IGenerationStep generator;

        public GenerationStepWrapper(IGenerationStep generator)
        {
            this.generator = generator;
        }

        /// <inheritdoc />
        public void ExecuteWithResult(out GenerationResult result)
        {
            generator.ExecuteWithResult(out result);
        }
    }
}
