using System;
using EvteNia.OpenApi.Models;

namespace CodeGen.Support;

/// <summary>
/// The OpenApi settings an options builder writes, copied to and from OpenApiOptions.
/// </summary>
internal class OptionsBag
{
    public bool ResolveDuplicatesEnabled { get; set; }

    public bool StandardizeInvalidIdentifiers { get; set; }

    public bool StandardizeInvalidPropertyNames { get; set; }

    public bool StrictValidation { get; set; }

    public Func<IOperationContext, bool>? OperationFilter { get; set; }

    public Func<IHeaderFilterContext, bool>? HeaderFilter { get; set; }
}
