/*
 * Builds a generator host from an OpenApi file in three steps. First every component schema is
 * declared as a model; then each model's entry is filled from its schema as an enum, a union
 * alias, a plain alias or a class with fields; finally the operations are read and handed to the
 * client code emitter. All steps share the schema and model dictionaries, and TypeOf uses them to
 * turn a reference into either a model or the inline type the referenced schema stands for. The
 * options saved by Read steer naming, field aliases, additional properties and the operation and
 * header filters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Attributes;
using ClientGenerator;
using ClientGenerator.Core;
using ClientGenerator.Models;
using CodeGen;
using CodeGen.Emission;
using CodeGen.Models;
using CodeGen.Python;
using CodeGen.Support;
using EvteNia.OpenApi.Models;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Readers;
using Options;
using ParameterLocation = ClientGenerator.Core.ParameterLocation;

namespace Adapters
{
    /// <summary>
    /// Reads an OpenApi document (JSON or YAML) into a host: one model file per component schema,
    /// and the client classes that the client code emitter writes for its operations.
    /// </summary>
    internal class SpecificationLoader
    {
        /// <summary>
        /// Model declarations by component schema key, as the host returned them; a reference id is
        /// looked up here.
        /// </summary>
        private readonly Dictionary<string, ServiceReference> models = new();
        /// <summary>
        /// The schemas under the same keys, kept so that a reference can be inlined or checked for
        /// alias shape.
        /// </summary>
        private readonly Dictionary<string, OpenApiSchema> schemas = new();
        private readonly SnakeCaseConverter snakeCaseConverter = new();
        /// <summary>
        /// Defaults until Read stores the caller's options; the helpers read these fields.
        /// </summary>
        private FastApiOptions fastApiOptions = new();
        private OpenApiOptions openApiOptions = new();

        public IGeneratorHost Read(string openApiSource, FastApiOptions fastApiOptions, OpenApiOptions openApiOptions)
        {
            this.fastApiOptions = fastApiOptions;
            this.openApiOptions = openApiOptions;
            OpenApiDocument document;
            OpenApiDiagnostic diagnostic;
            using (var stream = File.OpenRead(openApiSource))
            {
                document = new OpenApiStreamReader().Read(stream, out diagnostic);
            }

            // Parse errors only stop the run under strict validation; otherwise the document is
            // used as it was read.
            if (openApiOptions.StrictValidation && diagnostic.Errors.Count > 0)
            {
                throw new InvalidOperationException("The OpenApi document has errors: " + string.Join("; ", diagnostic.Errors.Select(error => error.ToString())));
            }

            var host = new PydanticModel(new List<FieldSpec>(), new List<DocumentSpec>(), document.Info?.Title);
            // All models are declared before any is filled, so that models can refer to each other
            // in any order.
            foreach (var schema in document.Components?.Schemas ?? new Dictionary<string, OpenApiSchema>())
            {
                // ModelName checks the models already declared, so each one is stored before the
                // next name is chosen.
                host.AddModel(ModelName(schema.Key), out var reference);
                models[schema.Key] = reference;
                schemas[schema.Key] = schema.Value;
            }

            foreach (var model in models)
            {
                // Each model's first entry is filled from its own schema.
                FillModel(model.Value.Document.Entries[0], schemas[model.Key]);
            }

            // Operations are read only after all models are filled, because TypeOf looks at a
            // filled entry to choose between the model and an inline type.
            var operations = ReadOperations(document);
            // A fresh service provider is configured with the FastApi targets, and the client code
            // emitter writes the operation groups into the host.
            var services = new SimpleServiceProvider.ServiceProvider();
            FastApiServices.ConfigureTargets(services);
            services.Get<ClientCodeEmitter>().GenerateOperationGroups(host, operations, fastApiOptions, new RenderContext());
            return host;
        }

        /// <summary>
        /// Example: "pet-list" gives "PetList" when invalid identifiers are standardized; a name
        /// taken before gets a number when duplicates are resolved.
        /// </summary>
        private string ModelName(string key)
        {
            var name = key;
            // With standardization on, the cleaned key is split at spaces, each part gets an
            // upper-case first letter, and the joined result is cleaned again. Empty parts are
            // dropped, so part[0] always exists.
            if (openApiOptions.StandardizeInvalidIdentifiers)
            {
                name = string.Concat(TextUtils.CleanIdentifier(key, " ").Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(part => char.ToUpperInvariant(part[0]) + part.Substring(1)));
                name = TextUtils.CleanIdentifier(name);
            }

            var unique = name;
            // Numbering starts at 2: with "Pet" and "Pet2" taken, the name becomes "Pet3". With
            // duplicate resolution off, the name is returned as it is, even if it is taken.
            for (var number = 2; openApiOptions.ResolveDuplicatesEnabled && models.Values.Any(model => model.Name == unique); number++)
            {
                unique = name + number;
            }

            return unique;
        }

        private void FillModel(SummaryVersion entry, OpenApiSchema schema)
        {
            entry.Description = schema.Description;
            // A schema with enum values becomes an enum even if it also has a type or members.
            // Union members are checked next, then the alias shapes, and only what is left becomes
            // a class.
            if (schema.Enum.Count > 0)
            {
                entry.Class = new ClassInfo { IsEnum = true };
                // Enum values count as transport strings only for a string schema. Values AnyValue
                // cannot read are dropped, and each name comes from the value's invariant text,
                // cleaned twice.
                entry.Enum = new EnumInfo
                {
                    IsTransportDataForJsonSerializer = schema.Type == "string",
                    Values = schema.Enum.Select(value => AnyValue(value)).Where(value => value != null).Select(value => new EnumValueInfo
                    {
                        Name = TextUtils.CleanIdentifier(TextUtils.CleanIdentifier(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!, "_")),
                        Value = value
                    }).ToList()
                };
            }
            else if (schema.OneOf.Count > 0 || schema.AnyOf.Count > 0)
            {
                // oneOf members come before anyOf members, and each is typed through TypeOf.
                entry.AliasOf = schema.OneOf.Concat(schema.AnyOf).Select(member => (object)TypeOf(member)).ToList();
                entry.IsUnion = true;
            }
            else if (IsAlias(schema))
            {
                // A plain alias has one member: the inline type of the schema itself.
                entry.AliasOf = new List<object> { TypeOfInline(schema) };
            }
            else
            {
                entry.Class = new ClassInfo { IsConcreteClass = true };
                // Without a runtime type the renderer writes a class for IsClass and a BaseModel for
                // a data interface.
                entry.Descriptor = new TypeDescriptor { IsClass = !fastApiOptions.PydanticModels };
                var required = new HashSet<string>();
                foreach (var property in Properties(schema, required))
                {
                    // Name is the Python field name and Alias keeps the JSON key. A field is
                    // optional unless its key is required by the schema or by any of its allOf
                    // parts.
                    entry.Fields.Add(new FieldInfo
                    {
                        Name = FieldName(property.Key),
                        Alias = property.Key,
                        Type = TypeOf(property.Value),
                        IsOptional = !required.Contains(property.Key),
                        Constraints = Constraints(property.Value)
                    });
                }
            }
        }

        /// <summary>
        /// The properties of a schema and of every schema in its allOf, with their required names.
        /// </summary>
        private IEnumerable<KeyValuePair<string, OpenApiSchema>> Properties(OpenApiSchema schema, HashSet<string> required)
        {
            required.UnionWith(schema.Required);
            // allOf parts come first and the schema's own properties last, and the last entry for
            // each key wins: if a part declares "id" as integer and the schema declares it as
            // string, the string one is kept. ToList runs the nested calls now, so the required
            // set is complete when the caller reads it.
            return schema.AllOf.SelectMany(part => Properties(part, required)).Concat(schema.Properties)
                .GroupBy(property => property.Key).Select(group => group.Last()).ToList();
        }

        /// <summary>
        /// With camelCase aliases the JSON names become snake_case fields; invalid names become
        /// identifiers when property names are standardized.
        /// </summary>
        private string FieldName(string jsonName)
        {
            var name = fastApiOptions.CamelCaseAliases ? snakeCaseConverter.ToSnakeCase(jsonName) : jsonName;
            return openApiOptions.StandardizeInvalidPropertyNames ? TextUtils.CleanIdentifier(TextUtils.CleanIdentifier(name, "_")) : name;
        }

        private static FieldConstraints Constraints(OpenApiSchema schema)
        {
            return new FieldConstraints
            {
                Description = schema.Description,
                MinLength = schema.MinLength,
                MaxLength = schema.MaxLength,
                Pattern = schema.Pattern,
                Minimum = schema.Minimum,
                Maximum = schema.Maximum,
                ExclusiveMinimum = schema.ExclusiveMinimum,
                ExclusiveMaximum = schema.ExclusiveMaximum,
                MinItems = schema.MinItems,
                MaxItems = schema.MaxItems,
                Example = AnyValue(schema.Example),
                Deprecated = schema.Deprecated
            };
        }

        private static object? AnyValue(IOpenApiAny? value)
        {
            // Float values are widened to double; a null value and any other kind give null.
            return value switch
            {
                OpenApiString text => text.Value,
                OpenApiInteger number => number.Value,
                OpenApiLong number => number.Value,
                OpenApiDouble number => number.Value,
                OpenApiFloat number => (double)number.Value,
                OpenApiBoolean flag => flag.Value,
                _ => null
            };
        }

        /// <summary>
        /// A reference to a model gives that model; a reference to a union or alias schema gives
        /// the type it stands for, written in place.
        /// </summary>
        private ResponseTypeInfo TypeOf(OpenApiSchema? schema)
        {
            // Only references to component schemas declared as models are handled here; any other
            // schema is typed inline.
            if (schema?.Reference != null && models.TryGetValue(schema.Reference.Id, out var model))
            {
                var entry = model.Document.Entries[0];
                // The model is kept when its entry is not an alias and is either a filled class or
                // enum, or, before filling, its schema is not alias-shaped. Otherwise the
                // referenced schema is written in place.
                return entry.AliasOf == null && (entry.Class != null || !IsAlias(schemas[schema.Reference.Id]))
                    ? new ResponseTypeInfo { Model = model, Schema = schema }
                    : TypeOfInline(schemas[schema.Reference.Id]);
            }

            return TypeOfInline(schema);
        }

        private static bool IsAlias(OpenApiSchema schema)
        {
            // The object test forms one term: a typed object with neither properties nor allOf.
            // For example, a string schema is an alias, an object with properties is not, and a
            // schema with properties but no type is not.
            return schema.Enum.Count == 0 && (schema.OneOf.Count > 0 || schema.AnyOf.Count > 0 || schema.Type == "array"
                || schema.Type == "object" && schema.Properties.Count == 0 && schema.AllOf.Count == 0 || schema.Type != null && schema.Type != "object");
        }

        private ResponseTypeInfo TypeOfInline(OpenApiSchema? schema)
        {
            // A missing schema, such as an array without items, is typed as object.
            if (schema == null)
            {
                return new ResponseTypeInfo { ClrType = typeof(object) };
            }

            var members = schema.OneOf.Concat(schema.AnyOf).ToList();
            if (members.Count > 0)
            {
                // Example: three members give "$returnUnion0 | $returnUnion1 | $returnUnion2",
                // which the entry renderer later fills with the member names.
                return new ResponseTypeInfo
                {
                    TypeName = string.Join(" | ", members.Select((_, index) => "$returnUnion" + index)),
                    UnionMembers = members.Select(TypeOf).ToList(),
                    Schema = schema
                };
            }

            // A single allOf part is taken as that part; several parts fall through to the type
            // switch.
            if (schema.AllOf.Count == 1)
            {
                return TypeOf(schema.AllOf[0]);
            }

            switch (schema.Type)
            {
                case "array":
                    return Compose(TypeOf(schema.Items), typeof(List<>), "list[{0}]", schema, true);
                // additionalProperties only gives a typed dictionary when the option allows it;
                // otherwise any object is a dictionary of string to object.
                case "object" when schema.AdditionalProperties != null && openApiOptions.AllowAdditionalProperties:
                    return Compose(TypeOf(schema.AdditionalProperties), typeof(Dictionary<,>), "dict[str, {0}]", schema, false);
                case "object":
                    return new ResponseTypeInfo { ClrType = typeof(Dictionary<string, object>), Schema = schema };
                case "integer":
                    // Only the format int64 gives long; any other integer format gives int.
                    return new ResponseTypeInfo { ClrType = schema.Format == "int64" ? typeof(long) : typeof(int), Schema = schema };
                case "number":
                    return new ResponseTypeInfo { ClrType = typeof(double), Schema = schema };
                case "boolean":
                    return new ResponseTypeInfo { ClrType = typeof(bool), Schema = schema };
                case "string":
                    // Both date and date-time map to DateTime, binary maps to a byte array, and
                    // any other format maps to string.
                    var clrType = schema.Format switch
                    {
                        "date-time" or "date" => typeof(DateTime),
                        "binary" => typeof(byte[]),
                        _ => typeof(string)
                    };
                    return new ResponseTypeInfo { ClrType = clrType, Schema = schema };
                default:
                    // A missing or unknown type gives object.
                    return new ResponseTypeInfo { ClrType = typeof(object), Schema = schema };
            }
        }

        /// <summary>
        /// A list or dictionary of the item type: a CLR type when the item is one, otherwise a type
        /// expression that keeps the item's model and union members.
        /// </summary>
        private static ResponseTypeInfo Compose(ResponseTypeInfo item, Type collection, string format, OpenApiSchema schema, bool isList)
        {
            // An item with a .NET type gives a constructed collection: an array of integers gives
            // List<int>, and a dictionary always has string keys.
            if (item.ClrType != null)
            {
                var arguments = collection == typeof(List<>) ? new[] { item.ClrType } : new[] { typeof(string), item.ClrType };
                return new ResponseTypeInfo { ClrType = collection.MakeGenericType(arguments), Schema = schema, IsList = isList };
            }

            // Otherwise the format wraps the item's type text, or "$modelType" for a bare model,
            // and keeps the model and union members for NameOf to fill. For example, an array of
            // Pet becomes "list[$modelType]" and renders as "list[Pet]".
            return new ResponseTypeInfo
            {
                TypeName = string.Format(format, item.TypeName ?? "$modelType"),
                Model = item.Model,
                UnionMembers = item.UnionMembers,
                Schema = schema,
                IsList = isList
            };
        }

        private List<OperationModel> ReadOperations(OpenApiDocument document)
        {
            var operations = new List<OperationModel>();
            foreach (var path in document.Paths)
            {
                foreach (var item in path.Value.Operations)
                {
                    // Only the first tag is kept, and the HTTP method is lowercased.
                    var operation = new OperationModel
                    {
                        Tag = item.Value.Tags.FirstOrDefault()?.Name,
                        OperationId = item.Value.OperationId,
                        Path = path.Key,
                        HttpMethod = item.Key.ToString().ToLowerInvariant(),
                        Summary = item.Value.Summary,
                        Description = item.Value.Description,
                        IsDeprecated = item.Value.Deprecated
                    };
                    // The filter sees the operation before its parameters, body and response are
                    // read, so a rejected operation is skipped without reading them.
                    if (openApiOptions.OperationFilter != null && !openApiOptions.OperationFilter(new OperationContext(operation)))
                    {
                        continue;
                    }

                    // Path-level parameters come first so that ReadParameters keeps the
                    // operation's own ones.
                    ReadParameters(operation, path.Value.Parameters.Concat(item.Value.Parameters));
                    ReadBody(operation, item.Value.RequestBody);
                    operation.Response = ReadResponse(item.Value.Responses);
                    // Referenced models come from every parameter type, including the body, and
                    // from the response, each listed once; a missing response adds none.
                    operation.ReferencedModels = operation.Parameters.Select(parameter => parameter.Type).Append(operation.Response)
                        .SelectMany(ModelsOf).Distinct().ToList();
                    operations.Add(operation);
                }
            }

            return operations;
        }

        /// <summary>
        /// Operation parameters replace path parameters of the same name and location; cookie
        /// parameters are not sent.
        /// </summary>
        private void ReadParameters(OperationModel operation, IEnumerable<OpenApiParameter> parameters)
        {
            // Grouping by name and location and keeping the last entry lets the later,
            // operation-level parameter win.
            foreach (var parameter in parameters.GroupBy(parameter => (parameter.Name, parameter.In)).Select(group => group.Last()))
            {
                if (parameter.In == null || parameter.In == Microsoft.OpenApi.Models.ParameterLocation.Cookie)
                {
                    continue;
                }

                // The header filter is asked only about header parameters.
                if (parameter.In == Microsoft.OpenApi.Models.ParameterLocation.Header && openApiOptions.HeaderFilter != null
                    && !openApiOptions.HeaderFilter(new HeaderFilterContext(operation, parameter)))
                {
                    continue;
                }

                // Path and header parameters keep their location, and any other location, which
                // here can only be query, maps to Query. Path parameters are always required,
                // whatever the document says.
                operation.Parameters.Add(new ParameterModel
                {
                    Name = parameter.Name,
                    Location = parameter.In switch
                    {
                        Microsoft.OpenApi.Models.ParameterLocation.Path => ParameterLocation.Path,
                        Microsoft.OpenApi.Models.ParameterLocation.Header => ParameterLocation.Header,
                        _ => ParameterLocation.Query
                    },
                    IsRequired = parameter.Required || parameter.In == Microsoft.OpenApi.Models.ParameterLocation.Path,
                    IsList = parameter.Schema?.Type == "array",
                    Description = parameter.Description,
                    Type = TypeOf(parameter.Schema)
                });
            }
        }

        /// <summary>
        /// The body is sent as the "body" parameter; a JSON content type is preferred.
        /// </summary>
        private void ReadBody(OperationModel operation, OpenApiRequestBody? requestBody)
        {
            if (requestBody == null || requestBody.Content.Count == 0)
            {
                return;
            }

            // When no media type contains "json", the default pair has a null value and the first
            // media type is used instead.
            var content = requestBody.Content.FirstOrDefault(media => media.Key.Contains("json"));
            if (content.Value == null)
            {
                content = requestBody.Content.First();
            }

            var type = TypeOf(content.Value.Schema);
            operation.Parameters.Add(new ParameterModel
            {
                Name = "body",
                Location = ParameterLocation.Body,
                IsRequired = requestBody.Required,
                Description = requestBody.Description,
                Type = type
            });
            // A body counts as a dictionary only for an object schema that did not resolve to a
            // model.
            operation.Body = new ParameterDescriptor
            {
                ContentType = content.Key,
                ModelName = type.GetTypeReference().Render(),
                IsArray = type.IsList,
                IsDict = content.Value.Schema?.Type == "object" && type.Model == null,
                IsBytes = type.ClrType == typeof(byte[]),
                // A body of CLR types only holds no generated model, even when it is a list.
                IsPrimitive = type.ClrType != null
            };
        }

        /// <summary>
        /// The first 2xx response; one without content, such as a 204, returns nothing.
        /// </summary>
        private ResponseTypeInfo? ReadResponse(OpenApiResponses responses)
        {
            // Takes the first key starting with "2" in the order of the responses, which also
            // matches a "2XX" range.
            var success = responses.FirstOrDefault(response => response.Key.StartsWith("2"));
            if (success.Value == null || success.Value.Content.Count == 0)
            {
                return null;
            }

            var content = success.Value.Content.FirstOrDefault(media => media.Key.Contains("json"));
            // A JSON media type is preferred; otherwise the first one is used.
            return TypeOf((content.Value ?? success.Value.Content.First().Value).Schema);
        }

        private static IEnumerable<BaseServiceDeclaration> ModelsOf(ResponseTypeInfo? type)
        {
            if (type == null)
            {
                return Enumerable.Empty<BaseServiceDeclaration>();
            }

            var own = type.Model != null ? new[] { type.Model } : Array.Empty<BaseServiceDeclaration>();
            // Union members are searched recursively, so a union of Cat and a list of Dog yields
            // both models.
            return own.Concat((type.UnionMembers ?? new List<ResponseTypeInfo>()).SelectMany(ModelsOf));
        }

        private class OperationContext : IOperationContext
        {
            public OperationContext(OperationModel operation)
            {
                // Filters see the method in upper case, an empty operation id when none is set,
                // and the tag "Default" when there is none.
                HttpMethod = operation.HttpMethod.ToUpperInvariant();
                OperationId = operation.OperationId ?? string.Empty;
                Path = operation.Path;
                ServiceTag = operation.Tag ?? "Default";
            }

            public string HttpMethod { get; }

            public string OperationId { get; }

            public string Path { get; }

            public string ServiceTag { get; }
        }

        private class HeaderFilterContext : IHeaderFilterContext
        {
            public HeaderFilterContext(OperationModel operation, OpenApiParameter parameter)
            {
                HeaderName = parameter.Name;
                IsRequired = parameter.Required;
                // Unlike the operation context, the service name stays null when the operation has
                // no tag.
                ServiceName = operation.Tag;
                HttpMethod = operation.HttpMethod.ToUpperInvariant();
                OperationId = operation.OperationId ?? string.Empty;
            }

            public string HeaderName { get; }

            public bool IsRequired { get; }

            public string? ServiceName { get; }

            public string HttpMethod { get; }

            public string OperationId { get; }
        }
    }
}
