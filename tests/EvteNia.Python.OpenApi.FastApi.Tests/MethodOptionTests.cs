/*
 * Runs the generated PetsService to check the method naming rule, the generated docstrings and the
 * threshold above which query parameters are documented as one options object.
 */
using Xunit;

namespace EvteNia.Python.OpenApi.FastApi.Tests;

public class MethodOptionTests
{
    /// <summary>
    /// Lists public coroutine methods; inspect.getmembers returns them sorted by name.
    /// </summary>
    private const string MethodNames = @"
import inspect
from services.pets_service import PetsService
print(*[name for name, _ in inspect.getmembers(PetsService, inspect.iscoroutinefunction) if not name.startswith('_')])
";

    [Fact]
    public void MethodNames_RuleNamesEveryMethodAndNamesStayUnique()
    {
        var prefixed = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python
            .WithMethodNames(context => context.CurrentOperation.HttpMethod.ToLower() + "_" + context.DefaultMethodName)));
        var same = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python
            .WithMethodNames(context => context.ServiceClass.Name + context.AllServiceOperations.Count)));

        Assert.Equal("delete_delete_pet get_get_pet_by_id get_list_pets post_create_pet\n", Python.Run(prefixed, MethodNames));
        // The second rule gives all four operations the same name, which comes out as
        // pets_service4; later ones get _2, _3 and _4 so names stay unique.
        Assert.Equal("pets_service4 pets_service4_2 pets_service4_3 pets_service4_4\n", Python.Run(same, MethodNames));
    }

    [Fact]
    public void Documentation_GivesEachMethodItsSummaryAndParameters()
    {
        var documented = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithDocumentation()));
        var plain = Python.Generate(Python.PetStore);

        const string check = "from services.pets_service import PetsService\nprint(PetsService.list_pets.__doc__)";
        // Each parameter line carries its Python type and description; the header parameter lacks
        // the (optional) mark, and the docstring ends with an indented blank line.
        Assert.Equal(@"List the pets

        @param {int} limit (optional) Query parameter for limit
        @param {str} status (optional) Query parameter for status
        @param {str} x_request_id Header parameter for X-Request-Id

        @returns {list[Pet]} Result containing the retrieved pets data
        
", Python.Run(documented, check));
        Assert.Equal("None\n", Python.Run(plain, check));
    }

    [Fact]
    public void OptionsObjectThreshold_DocumentsQueryParametersAboveItAsOptions()
    {
        // list_pets has two optional query parameters, more than the threshold of 1, so they go
        // under options; the slice [2:5] skips the summary and the blank line.
        var output = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithDocumentation().WithOptionsObjectThreshold(1)));

        var result = Python.Run(output, "from services.pets_service import PetsService\nprint(PetsService.list_pets.__doc__.split('\\n')[2:5])");

        Assert.Equal("['        @param {object} options (optional) Query parameters', '        @param {int} options.limit (optional) Query parameter for limit', '        @param {str} options.status (optional) Query parameter for status']\n", result);
    }
}
