using System;
using System.IO;
using Xunit;

namespace EvteNia.Python.OpenApi.FastApi.Tests;

public class OptionTests
{
    [Fact]
    public void OpenApiFilters_LeaveOutRefusedOperationsAndHeaders()
    {
        var output = Python.Generate(Python.PetStore, o => o.WithOpenApiOptions(a => a
            .WithOperationFilter(operation => operation.OperationId != "deletePet")
            .WithHeaderFilter(header => header.HeaderName != "X-Request-Id")));

        var result = Python.Run(output, "from services.pets_service import PetsService\nprint(sorted(m for m in vars(PetsService) if not m.startswith('_')))");

        Assert.Equal("['create_pet', 'get_pet_by_id', 'list_pets']\n", result);
        Assert.Contains("async def list_pets(self, limit: Optional[int] = None, status: Optional[str] = None)", File.ReadAllText(Path.Combine(output, "services/pets_service.py")));
    }

    [Fact]
    public void StrictValidation_FailsWithTheDocumentErrorsInsteadOfGenerating()
    {
        var spec = Python.Spec(File.ReadAllText(Python.PetStore).Replace("  version: 1.0.0\n", ""));
        Assert.True(File.Exists(Path.Combine(Python.Generate(spec), "models/pet.py")));

        var error = Assert.Throws<InvalidOperationException>(() => Python.Generate(spec, o => o.WithOpenApiOptions(a => a.WithStrictValidation())));

        Assert.Contains("The field 'version' in 'info' object is REQUIRED", error.Message);
    }
}
