using System.Linq;
using ClientGenerator.Core;

namespace ClientGenerator.Models;

/// <summary>
/// Puts the parameters of an operation in signature order: path, body, query, then header.
/// </summary>
internal class ParameterSorter
{
    public void OrganizeParameters(OperationModel operation, ClientSettings options)
    {
        if (operation.Parameters == null)
        {
            return;
        }

        // OrderBy is stable, so parameters of one location keep their specification order.
        var ordered = operation.Parameters
            .Where(parameter => options.SkippedParameters == null || !options.SkippedParameters.Contains(parameter.Name))
            .OrderBy(parameter => parameter.Location switch
            {
                ParameterLocation.Path => 0,
                ParameterLocation.Body => 1,
                ParameterLocation.Query => 2,
                _ => 3
            })
            .ToList();
        operation.Parameters.Clear();
        operation.Parameters.AddRange(ordered);
    }
}
