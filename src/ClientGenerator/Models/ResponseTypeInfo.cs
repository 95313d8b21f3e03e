using System;
using System.Collections.Generic;
using System.Linq;
using Attributes;
using CodeGen.Python;
using CodeGen.Support;

namespace ClientGenerator.Models;

/// <summary>
/// A type used by an operation: a CLR type, a generated model, or a type expression in TypeName
/// where "$modelType" stands for Model and "$returnUnionN" for the Nth union member.
/// </summary>
internal class ResponseTypeInfo
{
    public Type? ClrType { get; set; }

    public BaseServiceDeclaration? Model { get; set; }

    public string? TypeName { get; set; }

    public List<ResponseTypeInfo>? UnionMembers { get; set; }

    /// <summary>
    /// The schema this type was read from, when it came from a specification.
    /// </summary>
    public object? Schema { get; set; }

    public bool IsStreaming => ClrType == typeof(byte[]);

    /// <summary>
    /// True for arrays, whose model results are validated item by item.
    /// </summary>
    public bool IsList { get; set; }

    /// <summary>
    /// The Python type this stands for, with model and union names filled in.
    /// </summary>
    public TypeReference GetTypeReference()
    {
        return new TypeReference { Name = Describe() };
    }

    private string Describe()
    {
        if (TypeName == null)
        {
            return Model?.Name ?? (ClrType != null ? new PythonTypeMapper().GetAnnotation(ClrType) : "Any");
        }

        var text = TypeName.Replace("$modelType", Model?.Name ?? "Any");
        for (var index = (UnionMembers?.Count ?? 0) - 1; index >= 0; index--)
        {
            text = text.Replace("$returnUnion" + index, UnionMembers![index].Describe());
        }

        return text;
    }
}
