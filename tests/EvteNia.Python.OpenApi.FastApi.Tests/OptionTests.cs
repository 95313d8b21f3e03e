/*
 * Covers naming hooks, isolated generation, destination cleaning, overwrite modes, diagnostics,
 * OpenAPI filters and strict validation of the input document. Several tests first generate into a
 * folder, change it, then run Setup on the same folder with file management options and inspect
 * what changed on disk or in the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvteNia.Python.OpenApi.FastApi.Options.Fluent;
using Xunit;

namespace EvteNia.Python.OpenApi.FastApi.Tests;

public class OptionTests
{
    /// <summary>
    /// Renames two types and the base service class, the models folder to dto, and every module
    /// file with a _gen suffix; unmatched names pass through unchanged.
    /// </summary>
    private static readonly Action<IOpenApiFastApiFluentOptions> Renamed = o => o.WithPythonOptions(p => p.WithErrorHandling())
        .WithNaming(n => n.Types(c => c.TypeName switch { "Pet" => "Animal", "PetsService" => "Animals", "BaseHttpService" => "HttpBase", _ => c.TypeName })
            .Paths(c => c.Path == "models" ? "dto" : c.Path)
            .FileNames(c => c.FileName + "_gen"));

    [Fact]
    public void Naming_RenamesClassesFoldersAndModulesAndEveryReferenceFollows()
    {
        var output = Python.Generate(Python.PetStore, Renamed);

        var result = Python.Run(output, @"
from services.pets_service_gen import Animals
from dto.pet_gen import Animal
import services.store_service_gen as store
print(Animals.__bases__[0].__name__, store.StoreService.__bases__[0].__name__, Animals.get_pet_by_id.__annotations__['return'] is Animal)");

        // Both services now derive from HttpBase, and the return annotation is the renamed class
        // object itself.
        Assert.Equal("HttpBase HttpBase True\n", result);
        // Owner keeps its class name, but its import follows the renamed folder and file.
        Assert.Contains("from dto.owner_gen import Owner", File.ReadAllText(Path.Combine(output, "dto/pet_gen.py")));
    }

    [Fact]
    public void IsolatedGeneration_ReturnsTheFilesTheWrittenRunWrites()
    {
        var output = Python.Generate(Python.PetStore, Renamed);

        // The isolated run hands back its output in memory as result.Files.
        OpenApiPythonFastApiGeneration.SetupIsolatedGeneration(Python.PetStore, Renamed).ExecuteWithResult(out var result);

        // Keys use forward slashes, so Windows backslashes are replaced before comparing with the
        // in-memory keys.
        var written = Directory.GetFiles(output, "*", SearchOption.AllDirectories).ToDictionary(file => Path.GetRelativePath(output, file).Replace('\\', '/'), File.ReadAllText);
        Assert.Equal(written.OrderBy(file => file.Key), result.Files.OrderBy(file => file.Key));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Cleaning_EmptiesTheDestinationOrOnlyTheNamedFolders(bool cleanDestination)
    {
        var output = Python.Generate(Python.PetStore);
        File.WriteAllText(Path.Combine(output, "stray.py"), "");
        // One stray file at the root and one inside models, neither produced by generation.
        File.WriteAllText(Path.Combine(output, "models/old.py"), "");

        OpenApiPythonFastApiGeneration.Setup(Python.PetStore, output, o => o.WithFileManagement(f =>
        {
            if (cleanDestination) f.CleanDestination();
            else f.CleanDirectories("models");
        })).Execute();

        Assert.False(File.Exists(Path.Combine(output, "models/old.py")));
        // CleanDestination removes the root file too, CleanDirectories only the file inside
        // models; generated files are written back either way.
        Assert.Equal(!cleanDestination, File.Exists(Path.Combine(output, "stray.py")));
        Assert.True(File.Exists(Path.Combine(output, "models/pet.py")));
    }

    [Theory]
    [InlineData("always", true, true)]
    [InlineData("changed", true, false)]
    [InlineData("new", false, false)]
    public void OverwriteModes_DecideWhichExistingFilesAreRewritten(string mode, bool editedRewritten, bool unchangedRewritten)
    {
        var output = Python.Generate(Python.PetStore);
        var edited = Path.Combine(output, "models/pet.py");
        var unchanged = Path.Combine(output, "models/status.py");
        File.AppendAllText(edited, "# edited\n");
        // pet.py now differs in content from what generation writes, while status.py keeps its
        // content but is backdated so a rewrite shows as a newer time.
        File.SetLastWriteTimeUtc(unchanged, new DateTime(2000, 1, 1));
        File.Delete(Path.Combine(output, "models/owner.py"));

        // The switch result is discarded; each arm is called only to set the mode.
        OpenApiPythonFastApiGeneration.Setup(Python.PetStore, output, o => o.WithFileManagement(f => _ = mode switch
        {
            "always" => f.AlwaysOverwrite(),
            "changed" => f.OnlyWhenModelChanged(),
            _ => f.OnlyWhenNew()
        })).Execute();

        Assert.Equal(editedRewritten, !File.ReadAllText(edited).EndsWith("# edited\n"));
        // OnlyWhenModelChanged rewrites only the edited file and OnlyWhenNew rewrites neither; the
        // deleted owner.py is recreated in every mode.
        Assert.Equal(unchangedRewritten, File.GetLastWriteTimeUtc(unchanged).Year > 2000);
        Assert.True(File.Exists(Path.Combine(output, "models/owner.py")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Diagnostics_LogWrittenSkippedAndDeletedFilesAndVerboseAddsTheSteps(bool verbose)
    {
        var output = Python.Generate(Python.PetStore);
        var log = new List<string>();

        OpenApiPythonFastApiGeneration.Setup(Python.PetStore, output, o => o
            .WithFileManagement(f => f.CleanDirectories("models").OnlyWhenNew())
            .WithDiagnostics(d => (verbose ? d.Verbose() : d).WithLogger(log.Add))).Execute();

        // Deletions are logged with the full path, writes and skips with the forward-slash
        // relative path; the services already exist, so OnlyWhenNew skips them.
        Assert.Contains("Deleted " + Path.Combine(output, "models", "pet.py"), log);
        Assert.Contains("Written models/pet.py", log);
        Assert.Contains("Skipped services/pets_service.py", log);
        // Rendering lines appear only in verbose mode.
        Assert.Equal(verbose, log.Contains("Rendering models/pet.py"));
    }

    [Fact]
    public void OpenApiFilters_LeaveOutRefusedOperationsAndHeaders()
    {
        var output = Python.Generate(Python.PetStore, o => o.WithOpenApiOptions(a => a
            .WithOperationFilter(operation => operation.OperationId != "deletePet")
            .WithHeaderFilter(header => header.HeaderName != "X-Request-Id")));

        var result = Python.Run(output, "from services.pets_service import PetsService\nprint(sorted(m for m in vars(PetsService) if not m.startswith('_')))");

        Assert.Equal("['create_pet', 'get_pet_by_id', 'list_pets']\n", result);
        // The refused header no longer appears as a list_pets parameter, and deletePet is gone
        // from the service.
        Assert.Contains("async def list_pets(self, limit: Optional[int] = None, status: Optional[str] = None)", File.ReadAllText(Path.Combine(output, "services/pets_service.py")));
    }

    [Fact]
    public void StrictValidation_FailsWithTheDocumentErrorsInsteadOfGenerating()
    {
        // Removes the info version line; a default run still writes the models.
        var spec = Python.Spec(File.ReadAllText(Python.PetStore).Replace("  version: 1.0.0\n", ""));
        Assert.True(File.Exists(Path.Combine(Python.Generate(spec), "models/pet.py")));

        // Strict validation makes the same spec fail, with the document's errors in the exception
        // message.
        var error = Assert.Throws<InvalidOperationException>(() => Python.Generate(spec, o => o.WithOpenApiOptions(a => a.WithStrictValidation())));

        Assert.Contains("The field 'version' in 'info' object is REQUIRED", error.Message);
    }
}
