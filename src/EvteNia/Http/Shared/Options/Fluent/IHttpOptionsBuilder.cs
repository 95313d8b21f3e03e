/*
 * Options shared by HTTP builders, each returning TSelf for chaining; method names come from a
 * rule given an IMethodNameContext.
 */
using System;

namespace EvteNia.Http.Shared.Options.Fluent;

public interface IHttpOptionsBuilder<out TSelf> where TSelf : IHttpOptionsBuilder<TSelf>
{
    TSelf WithMethodNames(Func<IMethodNameContext, string> methodNamesRule);
    TSelf WithDocumentation();
    TSelf WithOptionsObjectThreshold(int threshold);
}
