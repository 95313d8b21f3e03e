using System;
using System.Collections.Generic;
using System.Linq;
using Attributes;

namespace CodeGen.Support;

/// <summary>
/// Finds the library imports of a rendered file: those of its CLR types, those the model renderer
/// collected, and those its text shows, merged into one block with the future import first.
/// </summary>
internal class FileImportResolver : IImportResolver
{
    private const string FutureImport = "from __future__ import annotations";
    private readonly RendererBase renderer;
    private readonly ITypeImportProvider importProvider;
    private readonly List<string> typeImports = new();

    public FileImportResolver(RendererBase renderer, ITypeImportProvider importProvider)
    {
        this.renderer = renderer;
        this.importProvider = importProvider;
    }

    /// <summary>
    /// The imports of the types are kept and returned with those of the text, so that the future
    /// import can lead the block; this returns nothing.
    /// </summary>
    public List<string> GetImports(List<Type> types)
    {
        typeImports.AddRange(importProvider.CollectTypeImports(types));
        return new List<string>();
    }

    public List<string> GetImports(string code)
    {
        var rendererImports = renderer.GetImportLines();
        var lines = rendererImports.Where(line => line != FutureImport)
            .Concat(typeImports)
            .Concat(importProvider.CollectImportLines(code));
        var result = ImportResolver.MergeImportLines(lines).ToList();
        if (rendererImports.Contains(FutureImport))
        {
            result.Insert(0, FutureImport);
        }

        typeImports.Clear();
        return result;
    }
}
