/*
 * Generates the pet store client with Python client options, runs a short script against the
 * generated code and compares its printed output. Scripts built on Python.MockTransport answer
 * each request from a table keyed by "METHOD path" and collect what was sent in sent, so
 * assertions can count attempts and read headers. Inventory is put first whenever a script needs
 * StoreService.
 */
using System.Globalization;
using Xunit;

namespace EvteNia.Python.OpenApi.FastApi.Tests;

public class ClientOptionTests
{
    /// <summary>
    /// Import line only; its trailing newline lets a script be appended to it directly.
    /// </summary>
    private const string Inventory = "from services.store_service import StoreService\n";

    [Fact]
    public void Timeout_CreatesTheClientWithTheConfiguredTimeout()
    {
        // One number sets a single overall timeout and two set the connect and read phases; the
        // expected strings are the repr of the httpx Timeout the client was built with.
        var overall = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithTimeout(2.5)));
        var phases = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithTimeout(5, 30)));

        // StoreService gets only a base URL here, so the client read back is the one the service
        // creates for itself.
        const string check = Inventory + "print(StoreService('http://api').client.timeout)";
        Assert.Equal("Timeout(timeout=2.5)\n", Python.Run(overall, check));
        Assert.Equal("Timeout(connect=5, read=30, write=None, pool=None)\n", Python.Run(phases, check));
    }

    [Fact]
    public void ErrorHandling_ReturnsNullOrTheErrorBodyOrRaisesPerStatus()
    {
        // 404 gives None, 422 returns the error body and 500 raises; 409 is not listed.
        var output = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python
            .WithErrorHandling(errors => errors.ReturnNullFor(404).ReturnErrorFor(422).ThrowFor(500))));
        // With no rules, each error status in this test raises.
        var defaults = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithErrorHandling()));

        var check = Python.MockTransport(@"{'GET /pets/1': (404, {}), 'GET /pets/2': (422, {'detail': 'bad'}), 'GET /pets/3': (500, {}),
    'GET /pets/4': (409, {}), 'GET /pets/5': (200, {'id': 5})}") + @"
from services.pets_service import PetsService
async def main():
    pets = PetsService('http://api', client)
    for pet_id in [1, 2, 3, 4, 5]:
        try:
            print(await pets.get_pet_by_id(pet_id), end=' ')
        except httpx.HTTPStatusError as error:
            print(error.response.status_code, end=' ')
asyncio.run(main())
";
        // Trace: pets 1 to 5 give None, the 422 body, a raised 500, a raised 409 because an
        // unlisted status still raises, then the 200 body.
        Assert.Equal("None {'detail': 'bad'} 500 409 {'id': 5} ", Python.Run(output, check));
        Assert.Equal("404 422 500 409 {'id': 5} ", Python.Run(defaults, check));
    }

    [Fact]
    public void BaseUrlEnvVar_FallsBackToTheVariableAndFailsWithoutBoth()
    {
        var output = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithBaseUrlEnvVar("PET_URL")));

        var result = Python.Run(output, Inventory + @"
import os
os.environ['PET_URL'] = 'http://from-env'
print(StoreService().base_url, StoreService('http://given').base_url)
del os.environ['PET_URL']
try:
    StoreService()
except ValueError as error:
    print(error)
");

        // An explicit base URL wins over the variable; with neither, construction raises
        // ValueError naming the variable.
        Assert.Equal("http://from-env http://given\nEnvironment variable 'PET_URL' is not set\n", result);
    }

    [Fact]
    public void AuthenticationOptions_SendTheirHeaderOnEveryRequest()
    {
        // Bearer auth reads its token from PET_TOKEN; given a header name, as on the next line,
        // the raw token goes into that header without the Bearer prefix.
        var bearer = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithBearerAuth("PET_TOKEN")));
        var tokenHeader = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithBearerAuth("PET_TOKEN", "X-Token")));
        var basic = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithBasicAuth("PET_USER", "PET_PASS")));
        var custom = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithCustomHeader("X-Api-Key", "PET_KEY")));

        // The environment is set after StoreService was already imported through Inventory, so the
        // variables are read when the services are built or called, not at import. Header names
        // print in lower case, as httpx stores them.
        var check = Python.MockTransport("{'GET /pets': (200, []), 'GET /store/inventory': (200, {})}") + @"
import os
os.environ.update({'PET_TOKEN': 'env-token', 'PET_USER': 'ann', 'PET_PASS': 'secret', 'PET_KEY': 'key-1'})
from services.pets_service import PetsService
async def main():
    await PetsService('http://api', client=client).list_pets('r1')
    await StoreService('http://api', client=client).get_inventory()
    for request in sent:
        print({name: value for name, value in request.headers.items() if name in ['authorization', 'x-token', 'x-api-key']}, end=' ')
asyncio.run(main())
";
        // Both services send the header, so each of the two requests shows it.
        Assert.Equal("{'authorization': 'Bearer env-token'} {'authorization': 'Bearer env-token'} ", Python.Run(bearer, Inventory + check));
        Assert.Equal("{'x-token': 'env-token'} {'x-token': 'env-token'} ", Python.Run(tokenHeader, Inventory + check));
        Assert.Equal("{'authorization': 'Basic YW5uOnNlY3JldA=='} {'authorization': 'Basic YW5uOnNlY3JldA=='} ", Python.Run(basic, Inventory + check));
        Assert.Equal("{'x-api-key': 'key-1'} {'x-api-key': 'key-1'} ", Python.Run(custom, Inventory + check));
        // An auth_token passed to the constructor overrides PET_TOKEN; this script has its own
        // mock table with only the inventory route.
        Assert.Equal("{'authorization': 'Bearer given'} ", Python.Run(bearer, Inventory + Python.MockTransport("{'GET /store/inventory': (200, {})}") + @"
asyncio.run(StoreService('http://api', auth_token='given', client=client).get_inventory())
print(*[{'authorization': request.headers['authorization']} for request in sent], end=' ')
"));
    }

    [Fact]
    public void Retries_SendAgainOnListedStatusesUpToTheAttemptCount()
    {
        // A comma-decimal culture must not reach the delays written into the Python.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // 3 is the total number of attempts, not extra retries, and only 503 is retried; the two
        // decimals are the delays the culture setting above protects.
        var output = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithRetries(3, 0.01, 0.02, 503)));

        var result = Python.Run(output, Inventory + Python.MockTransport("{'GET /store/inventory': [(503, {}), (503, {}), (200, {'sold': 1}), (503, {}), (503, {}), (503, {}), (400, {})]}") + @"
async def main():
    store = StoreService('http://api', client)
    print(await store.get_inventory(), len(sent))
    for _ in range(2):
        try:
            await store.get_inventory()
        except httpx.HTTPStatusError as error:
            print(error.response.status_code, len(sent))
asyncio.run(main())
");

        // Trace: the first call meets 503, 503, 200 and returns after 3 sends; the second meets
        // three 503s, gives up and raises at 6; the third gets 400, which is not retried, and
        // raises at 7.
        Assert.Equal("{'sold': 1} 3\n503 6\n400 7\n", result);
    }

    [Fact]
    public void SyncMethods_AddSyncTwinsThatUseTheSyncClient()
    {
        var output = Python.Generate(Python.PetStore, options => options.WithPythonOptions(python => python.WithSyncMethods()));

        var result = Python.Run(output, Python.MockTransport("{'GET /pets/7': (200, {'id': 7}), 'DELETE /pets/7': (204, None)}") + @"
from services.pets_service import PetsService
pets = PetsService('http://api', client, sync_client)
print(pets.get_pet_by_id_sync(7), pets.delete_pet_sync(7), asyncio.run(pets.get_pet_by_id(7)), [request.method for request in sent])
");

        // The sync twins and the async method share one sent list, so the requests appear in call
        // order; the DELETE's 204 yields None.
        Assert.Equal("{'id': 7} None {'id': 7} ['GET', 'DELETE', 'GET']\n", result);
    }

    [Fact]
    public void AllClientOptionsTogether_GiveAClientThatRuns()
    {
        // Adds Pydantic models, so responses are objects with attributes such as name.
        var output = Python.Generate(Python.PetStore, options => options
            .WithFastApiOptions(fastApi => fastApi.WithPydanticModels())
            .WithPythonOptions(python => python.WithTimeout(5).WithErrorHandling(errors => errors.ReturnNullFor(404)).WithBaseUrlEnvVar("PET_URL")
                .WithBearerAuth("PET_TOKEN").WithCustomHeader("X-Api-Key", "PET_KEY").WithRetries(2, 0.01, 0.01, 503).WithSyncMethods()));

        // With bearer auth the token is the second positional constructor argument. Trace: async 7
        // retries once after 503 (2 sends), async 7 gets 404 and returns None (3), sync 7 retries
        // after 503 (5), sync 8 gets 404 (6); the explicit token is sent though PET_TOKEN is never
        // set.
        var result = Python.Run(output, Python.MockTransport("{'GET /pets/7': [(503, {}), (200, {'id': 7, 'name': 'Rex', 'status': 'sold'}), (404, {}), (503, {}), (200, {'id': 7, 'name': 'Rex', 'status': 'sold'})], 'GET /pets/8': (404, {})}") + @"
from services.pets_service import PetsService
pets = PetsService('http://api', 'token', client, sync_client)
print(asyncio.run(pets.get_pet_by_id(7)).name, asyncio.run(pets.get_pet_by_id(7)), pets.get_pet_by_id_sync(7).name, pets.get_pet_by_id_sync(8))
print(len(sent), sent[0].headers['authorization'])
");

        Assert.Equal("Rex None Rex None\n6 Bearer token\n", result);
    }
}
