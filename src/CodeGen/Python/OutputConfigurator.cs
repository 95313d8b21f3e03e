/*
 * Fluent handle that writes output settings into one shared DocumentSpec: the reader and writer
 * overloads hand that document to a new AsyncReader or AsyncWriter for the caller's callback, and
 * the path overload sets locations directly.
 */
using System;
using CodeGen.Support;
using Contracts;
using Generation;
using Implementations;

namespace CodeGen.Python;

internal class OutputConfigurator : IAsyncServiceHandle, IAsyncServiceOptions<IAsyncServiceHandle>,
    IAsyncServiceTarget<IAsyncServiceHandle>, IAsyncServiceSource<IAsyncServiceHandle>
{
    private readonly DocumentSpec document;

    public OutputConfigurator(DocumentSpec document)
    {
        this.document = document;
    }

    public IAsyncServiceHandle Configure(Action<IAsyncReader> configure)
    {
        var reader = new AsyncReader(document);
        configure.Invoke(reader);
        return this;
    }

    public IAsyncServiceHandle Configure(Action<IAsyncWriter> configure)
    {
        var writer = new AsyncWriter(document);
        configure.Invoke(writer);
        return this;
    }

    /// <summary>
    /// Returning this lets calls chain; each one changes the same document.
    /// </summary>
    public IAsyncServiceHandle Configure(string outputPath, string path = null, string fileName = null)
    {
        document.OutputPath = outputPath;
        // Without a separate path the target falls back to the output path, and without a file
        // name the document's default is used.
        document.TargetPath = path ?? document.OutputPath;
        document.FileName = fileName ?? document.DefaultFileName;
        return this;
    }
}
