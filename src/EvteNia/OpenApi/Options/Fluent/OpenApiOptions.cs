/*
 * Lets an options type configure OpenAPI handling through a callback on IOpenApiOptionsBuilder,
 * whose operation and header filters return a bool per context.
 */
using System;
using EvteNia.OpenApi.Models;

namespace EvteNia.OpenApi.Options.Fluent;

public interface IOpenApiContext<out TSelf>
{
    TSelf WithOpenApiOptions(Action<IOpenApiOptionsBuilder> configure);
}

public interface IOpenApiOptionsBuilder
{
    IOpenApiOptionsBuilder WithStrictValidation();
    IOpenApiOptionsBuilder WithOperationFilter(Func<IOperationContext, bool> filter);
    IOpenApiOptionsBuilder WithHeaderFilter(Func<IHeaderFilterContext, bool> filter);
}
