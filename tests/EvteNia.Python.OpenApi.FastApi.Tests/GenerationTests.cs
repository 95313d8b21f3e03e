/*
 * Checks what generation writes: the module layout and a few declarations read from disk, then how
 * the generated client places each parameter and body on the wire, seen by running it against the
 * mock transport and printing the recorded requests. Two inline specs cover enum parameters and
 * parameter locations, and their runtime checks run both with and without Pydantic models.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace EvteNia.Python.OpenApi.FastApi.Tests;

public class GenerationTests
{
    [Fact]
    public void Execute_WritesOneModuleEachForSchemasAndTags()
    {
        var output = Python.Generate(Python.PetStore);

        // One module per schema under models and one per tag under services, in snake case; Order
        // makes the comparison independent of the file system's listing order.
        Assert.Equal(new[] { "new_pet.py", "owner.py", "pet.py", "status.py" }, Directory.GetFiles(Path.Combine(output, "models")).Select(Path.GetFileName).Order());
        Assert.Equal(new[] { "pets_service.py", "store_service.py" }, Directory.GetFiles(Path.Combine(output, "services")).Select(Path.GetFileName).Order());
        var pet = File.ReadAllText(Path.Combine(output, "models/pet.py"));
        Assert.Contains("from models.owner import Owner", pet);
        // owner and tags come out as Optional with a None default, and Owner is imported from its
        // own module.
        Assert.Contains("    owner: Optional[Owner] = None", pet);
        Assert.Contains("    tags: Optional[list[str]] = None", pet);
        Assert.Contains("class Status(Enum):", File.ReadAllText(Path.Combine(output, "models/status.py")));
        // Operation ids become snake_case methods with typed parameters and the response model as
        // the return annotation.
        Assert.Contains("async def get_pet_by_id(self, pet_id: int) -> Pet:", File.ReadAllText(Path.Combine(output, "services/pets_service.py")));
    }

    [Fact]
    public void GeneratedClient_SendsEachOperationAndReturnsTheParsedResponse()
    {
        var output = Python.Generate(Python.PetStore);

        // Without Pydantic the client takes and returns plain dicts and lists, and a 204 gives
        // None.
        var result = Python.Run(output, Python.MockTransport(@"{'GET /pets': (200, [{'id': 1, 'name': 'Rex', 'status': 'sold'}]),
    'POST /pets': (201, {'id': 2, 'name': 'Tom', 'status': 'sold'}), 'GET /pets/7': (200, {'id': 7}), 'DELETE /pets/7': (204, None),
    'GET /store/inventory': (200, {'sold': 3})}") + @"
from services.pets_service import PetsService
from services.store_service import StoreService
import models.new_pet, models.owner, models.status
async def main():
    pets = PetsService('http://api', client)
    print(await pets.list_pets('r1', limit=5), await pets.create_pet({'name': 'Tom'}), await pets.get_pet_by_id(7),
          await pets.delete_pet(7), await StoreService('http://api', client).get_inventory())
    for request in sent:
        print(request.method, request.url, request.headers.get('x-request-id'), request.content.decode())
asyncio.run(main())
");

        // list_pets takes the X-Request-Id value as its first positional argument, so only that
        // request shows it, and the unset status query parameter is left out of the URL. Requests
        // without a body print empty content after the last space.
        Assert.Equal(@"[{'id': 1, 'name': 'Rex', 'status': 'sold'}] {'id': 2, 'name': 'Tom', 'status': 'sold'} {'id': 7} None {'sold': 3}
GET http://api/pets?limit=5 r1 
POST http://api/pets None {""name"": ""Tom""}
GET http://api/pets/7 None 
DELETE http://api/pets/7 None 
GET http://api/store/inventory None 
", result);
    }

    [Fact]
    public void GeneratedClient_SendsEnumMembersAsTheirValues()
    {
        // One enum schema is used as a path, a query and a header parameter.
        var spec = Python.Spec(@"
openapi: 3.0.3
info: {title: Shelves, version: '1'}
paths:
  /shelves/{genre}:
    get:
      tags: [shelves]
      operationId: shelfOf
      parameters:
        - {name: genre, in: path, required: true, schema: {$ref: '#/components/schemas/Genre'}}
        - {name: order, in: query, schema: {$ref: '#/components/schemas/Order'}}
        - {name: X-Genre, in: header, schema: {$ref: '#/components/schemas/Genre'}}
      responses:
        '200': {description: ok}
components:
  schemas:
    Genre: {type: string, enum: [fiction, science]}
    Order: {type: string, enum: [asc, desc]}
");
        const string check = @"
from services.shelves_service import ShelvesService
from models.genre import Genre
from models.order import Order
asyncio.run(ShelvesService('http://api', client).shelf_of(Genre.science, order=Order.desc, x_genre=Genre.fiction))
print(sent[0].url, sent[0].headers['x-genre'])
";

        // Enum members are sent as their string values in path, query and header, with or without
        // Pydantic models.
        foreach (var output in new[] { Python.Generate(spec), Python.Generate(spec, options => options.WithFastApiOptions(fastApi => fastApi.WithPydanticModels())) })
        {
            Assert.Equal("http://api/shelves/science?order=desc fiction\n", Python.Run(output, Python.MockTransport("{'GET /shelves/science': (200, None)}") + check));
        }
    }

    [Fact]
    public void GeneratedClient_SendsEachParameterAndBodyWhereTheSpecPutsIt()
    {
        // Path and query both use the name id, the search path has a quoted '@term' segment, one
        // body is form encoded and one uses a vendor +json media type.
        var spec = Python.Spec(@"
openapi: 3.0.3
info: {title: Items, version: '1'}
paths:
  /items/{id}:
    get:
      tags: [items]
      operationId: getItem
      parameters:
        - {name: id, in: path, required: true, schema: {type: integer}}
        - {name: id, in: query, schema: {type: string}}
      responses:
        '200': {description: ok, content: {application/octet-stream: {schema: {type: string, format: binary}}}}
  /search/'@term':
    get:
      tags: [items]
      operationId: find
      parameters:
        - {name: term, in: query, required: true, schema: {type: string}}
      responses:
        '204': {description: found}
  /login:
    post:
      tags: [items]
      operationId: login
      requestBody:
        required: true
        content:
          application/x-www-form-urlencoded:
            schema: {$ref: '#/components/schemas/Login'}
      responses:
        '204': {description: in}
  /notes:
    post:
      tags: [items]
      operationId: addNote
      requestBody:
        required: true
        content:
          application/vnd.notes+json:
            schema: {$ref: '#/components/schemas/Login'}
      responses:
        '204': {description: added}
components:
  schemas:
    Login: {type: object, properties: {user: {type: string}}}
");
        // The query id is exposed as id_query because the path parameter already holds the name
        // id.
        const string check = @"
from services.items_service import ItemsService
from models.login import Login
items = ItemsService('http://api', client)
login = Login()
login.user = 'ann'
print(asyncio.run(items.get_item(7, id_query='x')), asyncio.run(items.find('cats')), asyncio.run(items.login(login)))
";
        const string sentLines = "\nfor request in sent:\n    print(request.method, request.url, request.content.decode())\n";
        const string replies = "{'GET /items/7': (200, 'abc'), 'GET /search/cats': (204, None), 'POST /login': (204, None), 'POST /notes': (204, None)}";
        // get_item's binary response comes back unparsed as bytes, hence the bytes literal; the
        // '@term' segment is filled with the term, which is also sent as a query parameter, and
        // the form body is urlencoded.
        const string expected = "b'\"abc\"' None None\nGET http://api/items/7?id=x \nGET http://api/search/cats?term=cats \nPOST http://api/login user=ann\n";

        Assert.Equal(expected, Python.Run(Python.Generate(spec), Python.MockTransport(replies) + check + sentLines));
        var pydantic = Python.Generate(spec, options => options.WithFastApiOptions(fastApi => fastApi.WithPydanticModels()));
        // Only the Pydantic run calls add_note; its vendor JSON body is sent as JSON after the
        // shared expected lines.
        Assert.Equal(expected + "POST http://api/notes {\"user\": \"ann\"}\n",
            Python.Run(pydantic, Python.MockTransport(replies) + check + "asyncio.run(items.add_note(login))" + sentLines));
    }
}
