/*
 * Configures Python options through a callback and returns TOptions for further chaining.
 */
using System;

namespace EvteNia.Python.Http.Shared.Options.Fluent.Contexts;

public interface IPythonContext<out TOptions>
{
    TOptions WithPythonOptions(Action<IPythonOptionsBuilder> configure);
}
