using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeGen.Emission;
using Contracts;

namespace Attributes
{
    /// <summary>
    /// The class a header is rendered for.
    /// </summary>
    internal class ClassInfo
    {
        public bool IsInterface { get; set; }

        public bool IsConcreteClass { get; set; }

        public bool IsEnum { get; set; }

        public bool IsAbstract { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The name as declared, with type parameters, e.g. "Page[T]".
        /// </summary>
        public string DeclaredName { get; set; }
    }

    /// <summary>
    /// The base list of a class: its runtime type when it has one, its base and its interfaces.
    /// </summary>
    internal class TypeDescriptor
    {
        public Type? Type { get; set; }

        public bool IsClass { get; set; }

        public string? BaseTypeName { get; set; }

        public List<string>? InterfaceNames { get; set; }

        public bool IsPartial { get; set; }
    }

    /// <summary>
    /// One field of a model. Type is what the field holds (a CLR type, a generated model or a type
    /// expression) and TypeName the Python text it resolved to.
    /// </summary>
    internal class FieldInfo : IFieldContext
    {
        /// <summary>
        /// The Python name before sanitizing; Alias is the name in the JSON data.
        /// </summary>
        public string Name { get; set; }

        public string? Alias { get; set; }

        public object? Type { get; set; }

        public string? TypeName { get; set; }

        public bool IsOptional { get; set; }

        public bool HasDefault { get; set; }

        public DefaultKind DefaultKind { get; set; }

        public string? DefaultValue { get; set; }

        public Type? CollectionType { get; set; }

        public List<string>? ElementTypeNames { get; set; }

        public FieldConstraints? Constraints { get; set; }

        public List<string>? Comments { get; set; }

        public Action? Fallback { get; set; }

        /// <summary>
        /// The generated model or CLR type the field holds; a type expression stays as it is.
        /// </summary>
        public object? FieldType => Type is ClientGenerator.Models.ResponseTypeInfo { TypeName: null } info ? (object?)info.Model ?? info.ClrType : Type;

        public FieldConstraints GetConstraints() => Constraints ?? new FieldConstraints();

        public string GetFieldName() => CodeGen.Support.ReservedWords.SanitizeName(Name).Item1;

        public bool IsRequired() => !IsOptional;
    }

    internal enum DefaultKind
    {
        None,
        EmptyList,
        EmptyDict,
        Instance,
        Value
    }

    internal class EnumInfo
    {
        public Type? EnumType { get; set; }

        public List<EnumValueInfo> Values { get; set; } = new();

        public int MaxKeyLength { get; set; }

        /// <summary>
        /// True when members carry their names (or strings) as values rather than integers.
        /// </summary>
        public bool IsTransportDataForJsonSerializer { get; set; }
    }

    internal class EnumValueInfo
    {
        public string Name { get; set; }

        public object? Value { get; set; }

        public bool IsLast { get; set; }
    }

    internal class EnumMemberInfo
    {
        private readonly string name;
        private readonly object? value;
        private readonly bool isString;

        public EnumMemberInfo(string name, object? value, bool isString)
        {
            this.name = name;
            this.value = value;
            this.isString = isString;
        }

        public string GetName() => name;

        public object? GetValue() => value;

        public bool IsString() => isString;
    }

    /// <summary>
    /// A type reference: its name and, for a generic one, its type arguments.
    /// </summary>
    internal class TypeReferenceInfo
    {
        private readonly string? name;
        private readonly List<TypeArgumentInfo> arguments;

        public TypeReferenceInfo(string? name, List<TypeArgumentInfo> arguments)
        {
            this.name = name;
            this.arguments = arguments;
        }

        public string? GetName() => name;

        public List<TypeArgumentInfo> GetArguments() => arguments;

        public bool HasArguments() => arguments.Count > 0;
    }

    internal class TypeArgumentInfo
    {
        private readonly string name;
        private readonly bool isNamed;
        private readonly List<TypeReferenceInfo> references;
        private readonly bool isParameter;

        public TypeArgumentInfo(string name, bool isNamed, List<TypeReferenceInfo> references, bool isParameter)
        {
            this.name = name;
            this.isNamed = isNamed;
            this.references = references;
            this.isParameter = isParameter;
        }

        public string GetName() => name;

        public bool IsNamed() => isNamed;

        public List<TypeReferenceInfo> GetReferences() => references;

        public bool IsParameter() => isParameter;
    }

    internal class ValueListInfo
    {
        private readonly List<string> values;

        public ValueListInfo(List<string> values)
        {
            this.values = values;
        }

        public List<string> GetValues() => values;
    }

    internal static class TypeNameResolver
    {
        /// <summary>
        /// True for collection types other than string.
        /// </summary>
        public static bool IsCollectionType(Type type)
        {
            return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
        }

        /// <summary>
        /// Writes a collection type from its element type names: dictionaries with the dict brackets,
        /// sets with the set brackets when given, every other collection with the list brackets.
        /// </summary>
        public static string FormatCollectionType(Type type, List<string> elementTypeNames, (string, string) listBrackets, (string, string) dictBrackets, (string, string)? setBrackets, string separator)
        {
            var brackets = typeof(IDictionary).IsAssignableFrom(type) ? dictBrackets
                : setBrackets.HasValue && type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ISet<>)) ? setBrackets.Value
                : listBrackets;
            return brackets.Item1 + string.Join(separator, elementTypeNames) + brackets.Item2;
        }
    }

    /// <summary>
    /// One part of a generated file: either template text written by a writer, or a model, enum,
    /// alias or .NET type that the entry renderer writes when the file is rendered.
    /// </summary>
    internal class SummaryVersion
    {
        public DocumentSpec? Document { get; set; }

        public ITypeTemplate? Template { get; set; }

        public ClassInfo? Class { get; set; }

        public TypeDescriptor? Descriptor { get; set; }

        /// <summary>
        /// True for a class header whose body follows in the next entries.
        /// </summary>
        public bool HeaderOnly { get; set; }

        public List<FieldInfo> Fields { get; } = new();

        public EnumInfo? Enum { get; set; }

        /// <summary>
        /// The members of a union alias, or with one member the type of a plain alias.
        /// </summary>
        public List<object>? AliasOf { get; set; }

        public bool IsUnion { get; set; }

        public string? Description { get; set; }

        public Type? ClrType { get; set; }

        /// <summary>
        /// What the placeholders in the descriptor's base and interface names stand for.
        /// </summary>
        public List<TypeRequirement> Requirements { get; } = new();
    }
}
