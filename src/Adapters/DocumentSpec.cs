using System.Collections.Generic;
using Attributes;
using CodeGen.Support;

namespace Adapters
{
    /// <summary>
    /// One generated file: the type it is named after (OutputPath), the folder it goes to
    /// (TargetPath), its file name without extension, its entries and the imports its writers
    /// asked for.
    /// </summary>
    internal class DocumentSpec
    {
        public DocumentSpec(string defaultFileName)
        {
            DefaultFileName = defaultFileName;
            FileName = defaultFileName;
        }

        public string DefaultFileName { get; }

        public string OutputPath { get; set; }

        public string TargetPath { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// The type this file declares, when a host added it.
        /// </summary>
        public BaseServiceDeclaration? Declaration { get; set; }

        public List<SummaryVersion> Entries { get; } = new();

        /// <summary>
        /// Plain import lines, e.g. "import os".
        /// </summary>
        public List<string> Imports { get; } = new();

        /// <summary>
        /// Generated types this file refers to; each is imported from its own file.
        /// </summary>
        public List<BaseServiceDeclaration> References { get; } = new();

        /// <summary>
        /// Set for a file written for a custom type; entries then have the custom type placeholder
        /// filled with this name.
        /// </summary>
        public string? CustomTypeName { get; set; }

        public string GetContextName() => Declaration?.Name ?? OutputPath;

        public bool IsCustomFile() => CustomTypeName != null;

        public SummaryVersion AddEntry(SummaryVersion entry)
        {
            entry.Document = this;
            Entries.Add(entry);
            return entry;
        }
    }
}
