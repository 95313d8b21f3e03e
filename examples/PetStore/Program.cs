using System;
using EvteNia.Python.OpenApi.FastApi;

// Writes a Python client package for an OpenApi file: dotnet run -- <spec> <output folder>
var spec = args.Length > 0 ? args[0] : "petstore.yaml";
var output = args.Length > 1 ? args[1] : "generated";
OpenApiPythonFastApiGeneration.Setup(spec, output).Execute();
Console.WriteLine($"Wrote the client for {spec} to {output}");
