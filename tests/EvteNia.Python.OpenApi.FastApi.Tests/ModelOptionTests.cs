/*
 * Generates Pydantic models and checks, by running them, how models are serialised into request
 * bodies, parsed from responses, validated against schema constraints and mapped to camelCase JSON
 * names.
 */
using Xunit;

namespace EvteNia.Python.OpenApi.FastApi.Tests;

public class ModelOptionTests
{
    [Fact]
    public void PydanticModels_ClientSendsModelsAsJsonAndReturnsModelInstances()
    {
        var output = Python.Generate(Python.PetStore, options => options.WithFastApiOptions(fastApi => fastApi.WithPydanticModels()));

        // Fields left as None are not sent, so the body holds only name and tags; the response
        // becomes a Pet with an enum status and a nested owner model, and the listed elements are
        // Pet too.
        var result = Python.Run(output, Python.MockTransport(@"{'GET /pets': (200, [{'id': 1, 'name': 'Rex', 'status': 'sold'}]),
    'POST /pets': (201, {'id': 2, 'name': 'Tom', 'status': 'pending', 'owner': {'name': 'Ann'}})}") + @"
from services.pets_service import PetsService
from models.new_pet import NewPet
async def main():
    pets = PetsService('http://api', client)
    created = await pets.create_pet(NewPet(name='Tom', tags=['cat']))
    listed = await pets.list_pets('r1')
    print(type(created).__name__, created.status.value, created.owner.name, sent[0].content.decode())
    print([type(pet).__name__ for pet in listed])
asyncio.run(main())
");

        Assert.Equal("Pet pending Ann {\"name\": \"Tom\", \"tags\": [\"cat\"]}\n['Pet']\n", result);
    }

    [Fact]
    public void PydanticModels_BodiesWithDatesEnumsListsAndInvalidNamesAreSentAsJson()
    {
        // The untagged operation lands in DefaultService, and the hyphenated property is no Python
        // identifier.
        var spec = Python.Spec(@"
openapi: 3.0.3
info: {title: Calendar, version: '1'}
paths:
  /events:
    post:
      operationId: addEvents
      requestBody:
        content:
          application/json:
            schema: {type: array, items: {$ref: '#/components/schemas/Event'}}
      responses:
        '204': {description: added}
components:
  schemas:
    Kind: {type: string, enum: [talk, party]}
    Event:
      type: object
      properties:
        at: {type: string, format: date-time}
        kind: {$ref: '#/components/schemas/Kind'}
        room-name: {type: string}
");
        var output = Python.Generate(spec, options => options.WithFastApiOptions(fastApi => fastApi.WithPydanticModels()));

        // The model is filled through its JSON name room-name; the body keeps that name, writes
        // the date-time in ISO form and the enum as its value.
        var result = Python.Run(output, Python.MockTransport("{'POST /events': (204, None)}") + @"
from datetime import datetime
from services.default_service import DefaultService
from models.event import Event
asyncio.run(DefaultService('http://api', client).add_events([Event.model_validate({'at': datetime(2026, 1, 2), 'kind': 'talk', 'room-name': 'A'})]))
print(sent[0].content.decode())
");

        Assert.Equal("[{\"at\": \"2026-01-02T00:00:00\", \"kind\": \"talk\", \"room-name\": \"A\"}]\n", result);
    }

    [Fact]
    public void FastApiValidation_RefusesValuesThatBreakTheSchemaConstraints()
    {
        var spec = Python.Spec(@"
openapi: 3.0.3
info: {title: Shop, version: '1'}
paths: {}
components:
  schemas:
    Item:
      type: object
      required: [code, price]
      properties:
        code: {type: string, pattern: '^[a-z]+$', maxLength: 5, description: The code, example: abc}
        price: {type: number, minimum: 0, exclusiveMinimum: true, maximum: 100}
        labels: {type: array, items: {type: string}, minItems: 1}
        old: {type: string, deprecated: true}
");
        // Trace: the first value passes; then the code breaks the pattern, the code exceeds
        // maxLength 5, price 0 fails the exclusive minimum, price 101 exceeds maximum 100, and an
        // empty labels list is below minItems 1.
        var check = @"
from models.item import Item
for value in [{'code': 'abc', 'price': 1}, {'code': 'ABC', 'price': 1}, {'code': 'abcdef', 'price': 1}, {'code': 'abc', 'price': 0},
              {'code': 'abc', 'price': 101}, {'code': 'abc', 'price': 1, 'labels': []}]:
    try:
        Item.model_validate(value)
        print('ok', end=' ')
    except Exception:
        print('refused', end=' ')
";

        var validated = Python.Generate(spec, options => options.WithFastApiOptions(fastApi => fastApi.WithPydanticModels().WithFastApiValidation()));
        var plain = Python.Generate(spec, options => options.WithFastApiOptions(fastApi => fastApi.WithPydanticModels()));

        Assert.Equal("ok refused refused refused refused refused ", Python.Run(validated, check));
        // Without WithFastApiValidation the constraints are not enforced, so every value is
        // accepted.
        Assert.Equal("ok ok ok ok ok ok ", Python.Run(plain, check));
    }

    [Fact]
    public void CamelCaseAliases_ReadAndWriteCamelCaseJsonThroughSnakeCaseFields()
    {
        var output = Python.Generate(Python.PetStore, options => options
            .WithFastApiOptions(fastApi => fastApi.WithPydanticModels())
            .WithPythonOptions(python => python.WithCamelCaseAliases()));

        var result = Python.Run(output, @"
from models.new_pet import NewPet
pet = NewPet.model_validate({'name': 'Rex', 'ownerName': 'Ann'})
print(pet.owner_name, NewPet(name='Tom', owner_name='Bo').model_dump(by_alias=True, exclude_none=True))
");

        // owner_name reads from ownerName on input; dumping by alias writes ownerName back, and
        // exclude_none drops the unset fields.
        Assert.Equal("Ann {'name': 'Tom', 'ownerName': 'Bo'}\n", result);
    }
}
