/*
 * Formats Python import lines and module paths, turning slash-separated paths into dotted module
 * names.
 */
using System;
using System.IO;
using System.Linq;
using Attributes;

namespace CodeGen.Python;

internal class PythonImportWriter : IImportFormatter
{
    public string FormatImport(ImportStatement import)
    {
        // Both slash kinds become dots and apostrophes are removed; collapsing repeated dots and
        // trimming the ends then turns "./models/user" into "models.user".
        var module = import.Path.Replace("/", ".").Replace("\\", ".").Replace("'", "");
        while (module.Contains(".."))
        {
            module = module.Replace("..", ".");
        }

        module = module.Trim('.');

        // With neither Items nor Names, a bare "import module" is emitted.
        if (import.Items == null || import.Items.Count == 0)
        {
            if (import.Names == null || import.Names.Count == 0)
            {
                return "import " + module;
            }
        }

        // Items, when there are any, take precedence over Names. Plain names get no alias.
        var items = import.Items is { Count: > 0 } ? import.Items : import.Names
            .Select(name => new ImportItem { Name = name, Alias = null })
            .ToList();

        // An alias is appended with "as", e.g. Name Foo with Alias F gives "from m import Foo as
        // F".
        var names = items.Select(item => item.Alias == null ? item.Name : item.Name + " as " + item.Alias);
        return "from " + module + " import " + string.Join(", ", names);
    }

    public string FormatModulePath(string basePath, string directory, string fileName)
    {
        // Example: directory "api/v1" with "user" gives "api.v1.user"; an empty directory yields
        // just the file name.
        var module = directory.Replace(Path.DirectorySeparatorChar, '.').Replace('/', '.').Replace('\\', '.');
        module = module.Trim('.');
        if (!string.IsNullOrEmpty(module))
        {
            return module + "." + fileName;
        }

        return fileName;
    }

    public string GetFileExtension(Type type)
    {
        return ".py";
    }

    public string GetPreamble(string fileName)
    {
        return string.Empty;
    }
}
