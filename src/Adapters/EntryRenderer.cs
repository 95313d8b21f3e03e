/*
 * Turns one entry of a generated file into Python text, choosing by what the entry holds: template
 * text, an alias or union, a .NET type read by reflection, or a model built from a schema. Render
 * stores the entry and the import flag in fields before anything else runs. The model and type
 * paths build their output in a shared buffer that WriteLines and WriteField append to, so one
 * instance renders one entry at a time. Resolve swaps each placeholder for a name from NameOf.
 * NameOf records each generated type it names from another file in the current file's References,
 * which the import writer later turns into import lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Abstractions;
using Attributes;
using ClientGenerator.Models;
using CodeGen.Emission;
using CodeGen.Support;
using Contracts;
using Implementations;

namespace Adapters
{
    /// <summary>
    /// Renders one entry of a file: template text as written, or a .NET type, model, enum or alias
    /// through the model renderer; then fills each placeholder with the Python name of its type,
    /// importing the generated types it names into the entry's file.
    /// </summary>
    internal class EntryRenderer : IEntryRenderer, IFieldEmitter
    {
        private readonly RendererBase renderer;
        private readonly TypeMapper typeMapper;
        private readonly CommentRenderer commentRenderer;
        private readonly IFieldWriter fieldWriter;
        private readonly ITypeAliasFormatter aliasFormatter;
        private readonly IIndenter indenter;
        private readonly ITypeAliasParser aliasParser;
        private readonly ITypeDeclarationBuilder declarationBuilder;
        private readonly IEnumDescriptorBuilder enumBuilder;
        private readonly ITypeReferenceBuilder referenceBuilder;
        private readonly ITypeExclusionFilter exclusionFilter;
        /// <summary>
        /// The entry being rendered; RenameDeclaredType and NameOf read it, so they only work after
        /// Render has set it.
        /// </summary>
        private SummaryVersion? current;
        /// <summary>
        /// When false, NameOf still returns the names of generated types but records no references
        /// for imports.
        /// </summary>
        private bool addImports;
        /// <summary>
        /// Output of the model and type paths; RenderModel and RenderType each start a new one, and
        /// WriteLines appends to whichever is current.
        /// </summary>
        private StringBuilder body = new();

        public EntryRenderer(RendererBase renderer, TypeMapper typeMapper, CommentRenderer commentRenderer, IFieldWriter fieldWriter,
            ITypeAliasFormatter aliasFormatter, IIndenter indenter, ITypeAliasParser aliasParser, ITypeDeclarationBuilder declarationBuilder,
            IEnumDescriptorBuilder enumBuilder, ITypeReferenceBuilder referenceBuilder, ITypeExclusionFilter exclusionFilter)
        {
            this.renderer = renderer;
            this.typeMapper = typeMapper;
            this.commentRenderer = commentRenderer;
            this.fieldWriter = fieldWriter;
            this.aliasFormatter = aliasFormatter;
            this.indenter = indenter;
            this.aliasParser = aliasParser;
            this.declarationBuilder = declarationBuilder;
            this.enumBuilder = enumBuilder;
            this.referenceBuilder = referenceBuilder;
            this.exclusionFilter = exclusionFilter;
        }

        /// <summary>
        /// Checks in a fixed order: template, then alias, then .NET type, then model, so an entry
        /// that sets several of these is rendered by the first one that applies.
        /// </summary>
        public string Render(SummaryVersion entry, bool resolveTypes, bool addImports)
        {
            current = entry;
            this.addImports = addImports;
            if (entry.Template != null)
            {
                // Without resolveTypes the placeholders stay in the template text, but a renamed
                // type is still renamed.
                var text = resolveTypes ? Resolve(entry.Template.Text, entry.Template.Requirements) : entry.Template.Text;
                return RenameDeclaredType(text);
            }

            if (entry.AliasOf != null)
            {
                return RenderAlias(entry);
            }

            if (entry.ClrType != null)
            {
                return RenderType(entry);
            }

            return RenderModel(entry);
        }

        /// <summary>
        /// Called back by the field writer during RenderMembers. It gathers the type references the
        /// writer reports, fills the placeholders in the declared type with their names, and
        /// appends one indented field line to the current buffer. A default counts as a value only
        /// when defaultValue is not null, and a comment becomes a single Python comment line.
        /// </summary>
        public void WriteField(string name, string declaration, Action<IAnnotationWriter> typeReferences, bool isOptional, bool hasDefault, string? comment, string? defaultValue)
        {
            var references = new AnnotationCollector();
            typeReferences(references);
            var field = new FieldInfo
            {
                Name = name,
                TypeName = Resolve(declaration, references.GetRequirements().ToList()),
                IsOptional = isOptional,
                HasDefault = hasDefault,
                DefaultKind = defaultValue != null ? DefaultKind.Value : DefaultKind.None,
                DefaultValue = defaultValue,
                Comments = comment != null ? new List<string> { "# " + comment } : null
            };
            WriteLines(renderer.RenderFieldLine(field));
        }

        /// <summary>
        /// A file whose type the naming options renamed has the old name replaced in its text.
        /// </summary>
        private string RenameDeclaredType(string text)
        {
            var document = current!.Document;
            var declaration = document?.Declaration;
            // Text is left as it is when the file declares no type, has no output path, or the
            // type kept its name.
            if (declaration == null || string.IsNullOrEmpty(document!.OutputPath) || declaration.Name == document.OutputPath)
            {
                return text;
            }

            var pattern = string.Format(aliasParser.WordBoundaryPattern(), Regex.Escape(document.OutputPath));
            // The replacement is returned from a function so that the new name is inserted
            // literally, with no substitution syntax read from it.
            return Regex.Replace(text, pattern, _ => declaration.Name);
        }

        private string RenderAlias(SummaryVersion entry)
        {
            var name = entry.Document!.Declaration!.Name;
            var members = entry.AliasOf!.Select(NameOf).ToList();
            // A plain alias uses only its first member; a union of Cat and Dog passes both names
            // to the union formatter.
            return entry.IsUnion ? aliasFormatter.BuildUnionTypeAlias(name, members) : aliasFormatter.BuildTypeAlias(name, members[0]);
        }

        private string RenderModel(SummaryVersion entry)
        {
            var classInfo = entry.Class!;
            // A declaration on the file overrides the class name, so a renamed model is declared
            // under its new name.
            if (entry.Document?.Declaration != null)
            {
                classInfo.Name = entry.Document.Declaration.Name;
                classInfo.DeclaredName = entry.Document.Declaration.Name;
            }

            body = new StringBuilder();
            body.Append(renderer.RenderClassHeader(classInfo));
            if (!classInfo.IsEnum)
            {
                body.Append(Resolve(renderer.RenderBaseList(entry.Descriptor!), entry.Requirements));
            }

            if (entry.HeaderOnly)
            {
                return body.ToString();
            }

            return RenderMembers(entry, classInfo.IsEnum);
        }

        /// <summary>
        /// A .NET type: the declaration builder's header and base list, after the type variables
        /// it declares, then its enum members or one field per public instance property, leaving
        /// those of a generated base type to the base.
        /// </summary>
        private string RenderType(SummaryVersion entry)
        {
            var type = entry.ClrType!;
            var declaration = Resolve(declarationBuilder.BuildDeclaration(type), entry.Requirements);
            body = new StringBuilder();
            foreach (var line in renderer.GetTypeVarLines())
            {
                body.AppendLine(line);
            }

            if (body.Length > 0)
            {
                body.AppendLine();
            }

            body.Append(declaration);
            // The enum descriptor and the field list are rebuilt on each render, so rendering the
            // same entry twice does not duplicate fields.
            entry.Enum = type.IsEnum ? enumBuilder.Build(type, null) : null;
            entry.Fields.Clear();
            // When the base type is not excluded, DeclaredOnly leaves out the base's properties.
            // Otherwise Default adds no flag, so inherited public properties are written here too.
            var inherited = type.BaseType != null && !exclusionFilter.IsExcluded(type.BaseType) ? System.Reflection.BindingFlags.DeclaredOnly : System.Reflection.BindingFlags.Default;
            foreach (var property in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | inherited))
            {
                // A property is optional only when its nullability read state is Nullable.
                entry.Fields.Add(new FieldInfo
                {
                    Name = property.Name,
                    Type = Resolve(referenceBuilder.Build(property.PropertyType, 0), entry.Requirements),
                    IsOptional = new System.Reflection.NullabilityInfoContext().Create(property).ReadState == System.Reflection.NullabilityState.Nullable
                });
            }

            return RenderMembers(entry, type.IsEnum);
        }

        /// <summary>
        /// The body of a model after its declaration: docstring, then enum members or fields.
        /// </summary>
        private string RenderMembers(SummaryVersion entry, bool isEnum)
        {
            body.AppendLine();
            if (!string.IsNullOrWhiteSpace(entry.Description))
            {
                WriteLines(commentRenderer.ToDocstring(entry.Description!));
            }

            if (isEnum)
            {
                // Leading line breaks are trimmed because the buffer already ends with one. Enums
                // return here, without a pass statement or model config.
                body.Append(renderer.RenderEnumMembers(entry.Enum!).TrimStart('\r', '\n'));
                return body.ToString().TrimEnd();
            }

            foreach (var field in entry.Fields)
            {
                // The field's Python type comes from NameOf, which may add an import for a
                // generated type.
                field.TypeName = NameOf(field.Type);
                field.Fallback = () => WriteLines(renderer.RenderFieldLine(field));
                // The renderer is passed as the emitter, so the field writer can call WriteField,
                // or the fallback, to write into the same buffer.
                fieldWriter.EmitFieldDeclaration(field, this);
            }

            // A model with neither fields nor a docstring gets a pass statement so the class body
            // is not empty; a docstring alone is enough.
            if (entry.Fields.Count == 0 && string.IsNullOrWhiteSpace(entry.Description))
            {
                body.AppendLine(renderer.RenderPassStatement());
            }

            body.Append(renderer.RenderModelConfig());
            return body.ToString().TrimEnd();
        }

        private void WriteLines(string text)
        {
            // Line endings are normalized first; empty lines get no indent, so they carry no
            // trailing spaces.
            foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
            {
                body.AppendLine(line.Length > 0 ? indenter.IndentString(1) + line : line);
            }
        }

        /// <summary>
        /// Replaces each placeholder, longest first so that "$id" never eats into "$idType", until
        /// no placeholder is left that a requirement names.
        /// </summary>
        private string Resolve(string text, IReadOnlyList<TypeRequirement> requirements)
        {
            var ordered = requirements.OrderByDescending(requirement => requirement.Placeholder.Length).ToList();
            // A replaced name may itself contain a placeholder, so passes repeat until one changes
            // nothing, up to eight passes.
            for (var pass = 0; pass < 8; pass++)
            {
                var previous = text;
                foreach (var requirement in ordered)
                {
                    // The lookahead rejects a match followed by a letter, digit or underscore, so
                    // "$id" inside "$idType" is skipped.
                    var pattern = Regex.Escape(requirement.Placeholder) + "(?![A-Za-z0-9_])";
                    // NameOf runs once per match, so an import is recorded only for a placeholder
                    // that actually occurs, and its result is inserted literally.
                    text = Regex.Replace(text, pattern, _ => NameOf(requirement.Type));
                }

                if (text == previous)
                {
                    break;
                }
            }

            return text;
        }

        /// <summary>
        /// The Python name of a type: a type name as written, a CLR type through the type mapper, a
        /// generated type by its name, and a type info with its model and union members filled in.
        /// </summary>
        private string NameOf(object? type)
        {
            switch (type)
            {
                case string text:
                    return text;
                case Type clrType:
                    return typeMapper.GetAnnotation(clrType);
                case BaseServiceDeclaration declaration:
                    var references = current!.Document!.References;
                    // A type declared in the same file, or one already listed, is not added again.
                    if (addImports && declaration.Document != current.Document && !references.Contains(declaration))
                    {
                        references.Add(declaration);
                    }

                    return declaration.Name;
                case ResponseTypeInfo info when info.TypeName != null:
                    var requirements = new List<TypeRequirement>();
                    if (info.Model != null)
                    {
                        requirements.Add(new TypeRequirement("$modelType", info.Model));
                    }

                    // Example: TypeName "$returnUnion0 | $returnUnion1" with members Cat and Dog
                    // becomes "Cat | Dog"; a "$modelType" in the same text becomes the model's
                    // name.
                    for (var index = 0; index < (info.UnionMembers?.Count ?? 0); index++)
                    {
                        requirements.Add(new TypeRequirement("$returnUnion" + index, info.UnionMembers![index]));
                    }

                    return Resolve(info.TypeName, requirements);
                case ResponseTypeInfo info:
                    // The model wins over the .NET type; with neither set, NameOf(null) falls to
                    // the default case and gives "Any".
                    return NameOf((object?)info.Model ?? info.ClrType);
                default:
                    return "Any";
            }
        }
    }
}
