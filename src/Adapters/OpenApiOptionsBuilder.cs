/*
 * Fluent setters that write straight into the options bag handed in and return the builder so
 * calls can chain; calling a filter setter again replaces the earlier filter.
 */
using System;
using CodeGen.Support;
using EvteNia.OpenApi.Models;
using EvteNia.OpenApi.Options.Fluent;

namespace Adapters
{
    /// <summary>
    /// Class for configuring OpenApi options; it writes into the bag it is given.
    /// </summary>
    internal class OpenApiOptionsBuilder : IOpenApiOptionsBuilder
    {
        private readonly OptionsBag options;

        public OpenApiOptionsBuilder(OptionsBag options)
        {
            // A null bag is rejected at construction, so the setters can always write.
            this.options = options ?? throw new ArgumentNullException(nameof(options));
        }

        public IOpenApiOptionsBuilder WithStrictValidation()
        {
            // Under strict validation the specification loader throws on parse errors.
            options.StrictValidation = true;
            return this;
        }

        public IOpenApiOptionsBuilder WithOperationFilter(Func<IOperationContext, bool> filter)
        {
            options.OperationFilter = filter;
            return this;
        }

        public IOpenApiOptionsBuilder WithHeaderFilter(Func<IHeaderFilterContext, bool> filter)
        {
            options.HeaderFilter = filter;
            return this;
        }
    }

    internal interface ITypeNameFormatter
    {
        string Format(Type type);
    }
}
