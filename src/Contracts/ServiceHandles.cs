using System;
using System.Collections.Generic;
using CodeGen.Support;

namespace Contracts;

internal interface IAsyncServiceOptions<T>
{
    /// <summary>
    /// Names the class the file holds (outputPath), its folder and its file name.
    /// </summary>
    T Configure(string outputPath, string path = null, string fileName = null);
}

internal interface IAsyncServiceTarget<T>
{
    T Configure(Action<IAsyncWriter> configure);
}

internal interface IAsyncServiceSource<T>
{
    T Configure(Action<IAsyncReader> configure);
}

internal interface IAsyncServiceHandle : IAsyncServiceOptions<IAsyncServiceHandle>, IAsyncServiceTarget<IAsyncServiceHandle>, IAsyncServiceSource<IAsyncServiceHandle>
{
}

/// <summary>
/// Reads the file an async service handle configures.
/// </summary>
internal interface IAsyncReader
{
    string FileName { get; }
}

/// <summary>
/// Configures a class whose header the host writes.
/// </summary>
internal interface ISyncServiceHandle
{
    ISyncServiceHandle WithBody(Action<ISyncWriter> configure);

    ISyncServiceHandle Inherits(BaseServiceDeclaration baseType);
}

internal interface ITemplateBuilder
{
    void Configure(string typeTemplate, Action<IAnnotationWriter> setOptions);

    ITypeTemplate Build();
}

/// <summary>
/// Template text with placeholders, and what each placeholder stands for.
/// </summary>
internal interface ITypeTemplate
{
    string Text { get; }

    IReadOnlyList<TypeRequirement> Requirements { get; }
}

internal class TypeRequirement
{
    public TypeRequirement(string placeholder, object type)
    {
        Placeholder = placeholder;
        Type = type;
    }

    public string Placeholder { get; }

    /// <summary>
    /// A type name, a CLR type, a generated model or a type info.
    /// </summary>
    public object Type { get; }
}
