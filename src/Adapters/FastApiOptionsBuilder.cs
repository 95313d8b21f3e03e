using EvteNia.Python.OpenApi.FastApi.Options.Fluent;
using Options;
using System;

namespace Adapters
{
    /// <summary>
    /// Class for configuring FastApi options.
    /// </summary>
    internal class FastApiOptionsBuilder : IFastApiOptionsBuilder
    {
        private readonly FastApiOptions options;

        public FastApiOptionsBuilder(FastApiOptions options)
        {
            this.options = options ?? throw new ArgumentNullException(nameof(options));
        }

        /// <summary>
        /// Configure code generation to use Pydantic models.
        /// </summary>
        public IFastApiOptionsBuilder WithPydanticModels()
        {
            // This assignment also switches Mode to Pydantic.
            options.PydanticModels = true;
            return this;
        }

        /// <summary>
        /// Configure code generation to use FastApi input model validation.
        /// </summary>
        public IFastApiOptionsBuilder WithFastApiValidation()
        {
            options.FastApiValidation = true;
            return this;
        }
    }
}
