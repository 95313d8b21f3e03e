using System.Collections.Generic;
using System.Linq;
using System.Text;
using Attributes;
using CodeGen.Support;

namespace Adapters
{
    /// <summary>
    /// Writes the imports a file's writers asked for: the plain lines, then one line for each
    /// generated type it refers to, from the file that declares it.
    /// </summary>
    internal class ImportStatementGenerator : IImportStatementGenerator
    {
        private readonly IImportFormatter importFormatter;

        public ImportStatementGenerator(IImportFormatter importFormatter)
        {
            this.importFormatter = importFormatter;
        }

        public string Generate(DocumentSpec sourceFileMeta)
        {
            var lines = new List<string>(sourceFileMeta.Imports);
            foreach (var reference in sourceFileMeta.References.Where(reference => reference.Document != sourceFileMeta))
            {
                lines.Add(importFormatter.FormatImport(new ImportStatement
                {
                    Path = importFormatter.FormatModulePath(string.Empty, reference.Document.TargetPath ?? string.Empty, reference.Document.FileName),
                    Names = new List<string> { reference.Name }
                }));
            }

            var builder = new StringBuilder();
            foreach (var line in ImportResolver.MergeImportLines(lines))
            {
                builder.AppendLine(line);
            }

            return builder.ToString();
        }
    }
}
