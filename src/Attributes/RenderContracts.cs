/*
 * Declares the contracts and plain data classes behind writing Python source: a renderer for model
 * parts, a mapper from CLR types to annotations, comment, naming, indent and import formatters,
 * and a constructor writer. The data classes carry no logic beyond TypeReference.Render.
 * ImportStatement and its ImportItem entries are what IImportFormatter turns into an import line.
 * ClassModel gathers parameters, an optional base constructor call, a super call and body
 * statements for IConstructorWriter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Attributes
{
    /// <summary>
    /// Renders the parts of a model: class header, base list, fields, enum members and the model
    /// configuration, collecting the imports they need until ResetState.
    /// </summary>
    internal interface RendererBase
    {
        string RenderClassHeader(ClassInfo context);

        string RenderBaseList(TypeDescriptor context);

        string RenderFieldLine(FieldInfo context);

        string RenderEnumMembers(EnumInfo context);

        string RenderModelConfig();

        string RenderPassStatement();

        string[] GetImportLines();

        string[] GetTypeVarLines();

        void ResetState();
    }

    internal interface TypeMapper
    {
        /// <summary>
        /// TypeServices.Build cuts this text at its first '[' and appends its own argument names,
        /// so a generic annotation must open its argument list at its first bracket, e.g.
        /// "dict[str, int]" becomes "dict[" plus the rebuilt arguments.
        /// </summary>
        string GetAnnotation(Type type);

        /// <summary>
        /// When this is true, TypeServices.Build writes the type from GetAnnotation alone and skips
        /// the run's placeholders, even for a type that is also among the run's known types.
        /// </summary>
        bool IsKnownType(Type type);
    }

    internal interface CommentRenderer : CodeGen.Support.IDocstringFormatter
    {
        string FormatComment(string comment, string indent);

        string ToDocstring(string comment);
    }

    internal interface INamingService
    {
        string ToParameterName(string name);
    }

    internal interface INamingConvention
    {
        string ToIdentifier(string name);
    }

    internal interface IIndenter
    {
        string IndentString(int level);
    }

    internal interface ITypeAliasParser
    {
        string WordBoundaryPattern();

        List<TypeDeclaration> FindTypeDeclarations(string source);
    }

    internal enum DeclarationKind
    {
        Function,
        Class,
        Type
    }

    internal class TypeDeclaration
    {
        public string Name { get; set; }

        public DeclarationKind Kind { get; set; }

        public Dictionary<string, object> Metadata { get; set; }
    }

    internal interface ITypeImportProvider
    {
        List<string> CollectTypeImports(IEnumerable<Type> types);

        List<string> CollectImportLines(string code);
    }

    internal interface ITypeNameResolver
    {
        /// <summary>
        /// TypeRegistry.GetName calls this only for a type with no disambiguated name yet, and
        /// Disambiguate then puts the namespace prefix in front of what it returns.
        /// </summary>
        string ResolveName(Type type);

        string ResolveName(PropertyInfo property);
    }

    /// <summary>
    /// Regex renaming rules for type names; conditional sets apply only to the types their
    /// condition accepts.
    /// </summary>
    internal interface INameRules
    {
        /// <summary>
        /// TypeServices keeps both of these lists empty.
        /// </summary>
        List<(string Pattern, string Replacement)> Rules { get; }

        List<(Func<Type, bool>? Condition, List<(string Pattern, string Replacement)> Rules)> ConditionalRules { get; }
    }

    internal interface IImportFormatter
    {
        string FormatImport(ImportStatement import);

        string FormatModulePath(string basePath, string directory, string fileName);
    }

    internal class ImportStatement
    {
        public string Path { get; set; }

        public List<ImportItem>? Items { get; set; }

        public List<string>? Names { get; set; }
    }

    internal class ImportItem
    {
        public string Name { get; set; }

        public string? Alias { get; set; }
    }

    /// <summary>
    /// A named reference: a constructor argument, or the Python type a parameter has.
    /// </summary>
    internal class TypeReference
    {
        public string Name { get; set; }

        /// <summary>
        /// Name is returned unchanged, so it must already hold the final text.
        /// </summary>
        public string Render() => Name;
    }

    internal interface IConstructorWriter
    {
        string WriteConstructor(ClassModel model);
    }

    internal class ClassModel
    {
        public List<ConstructorParameter> Parameters { get; set; } = new();

        public ConstructorCall? BaseConstructor { get; set; }

        public string? SuperCall { get; set; }

        public List<ConstructorStatement>? Body { get; set; }
    }

    internal class ConstructorParameter
    {
        public string Name { get; set; }

        public string TypeName { get; set; }

        public bool IsOptional { get; set; }

        /// <summary>
        /// Set for parameters that are stored on the instance.
        /// </summary>
        public string? Modifier { get; set; }
    }

    internal class ConstructorCall
    {
        public List<TypeReference> Arguments { get; set; } = new();
    }

    internal class ConstructorStatement
    {
        public string Text { get; set; }
    }
}
