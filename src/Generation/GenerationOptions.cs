using System;
using System.Collections.Generic;
using EvteNia.Core.Options.Fluent;

namespace Generation
{
    /// <summary>
    /// The generic options of a pipeline: naming rules, file management and diagnostics, and the
    /// output layout of every file.
    /// </summary>
    internal class GenerationOptions : IOptions, INamingBuilder, IFileManagementBuilder, IDiagnosticsBuilder, IOutputSettings, IFileHeaderGenerator
    {
        private readonly List<Func<INamingContext, string>> typeRules = new();
        private readonly List<Func<INamingContext, string>> pathRules = new();
        private readonly List<Func<INamingContext, string>> fileNameRules = new();
        private bool verbose;
        private Action<string>? logger;

        public bool CleansDestination { get; private set; }

        public List<string> DirectoriesToClean { get; } = new();

        public OverwriteMode Overwrite { get; private set; } = OverwriteMode.Always;

        public IOptions WithNaming(Action<INamingBuilder> configure)
        {
            configure(this);
            return this;
        }

        public IOptions WithFileManagement(Action<IFileManagementBuilder> configure)
        {
            configure(this);
            return this;
        }

        public IOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure)
        {
            configure(this);
            return this;
        }

        public INamingBuilder Types(Func<INamingContext, string> transformer)
        {
            typeRules.Add(transformer);
            return this;
        }

        public INamingBuilder Paths(Func<INamingContext, string> transformer)
        {
            pathRules.Add(transformer);
            return this;
        }

        public INamingBuilder FileNames(Func<INamingContext, string> transformer)
        {
            fileNameRules.Add(transformer);
            return this;
        }

        public IFileManagementBuilder CleanDestination()
        {
            CleansDestination = true;
            return this;
        }

        public IFileManagementBuilder CleanDirectories(params string[] directories)
        {
            DirectoriesToClean.AddRange(directories);
            return this;
        }

        public IFileManagementBuilder AlwaysOverwrite()
        {
            Overwrite = OverwriteMode.Always;
            return this;
        }

        public IFileManagementBuilder OnlyWhenModelChanged()
        {
            Overwrite = OverwriteMode.WhenChanged;
            return this;
        }

        public IFileManagementBuilder OnlyWhenNew()
        {
            Overwrite = OverwriteMode.WhenNew;
            return this;
        }

        public IDiagnosticsBuilder Verbose()
        {
            verbose = true;
            return this;
        }

        public IDiagnosticsBuilder WithLogger(Action<string> logger)
        {
            this.logger = logger;
            return this;
        }

        /// <summary>
        /// Detail messages reach the logger only in verbose mode.
        /// </summary>
        public void Log(string message, bool detail = false)
        {
            if (!detail || verbose)
            {
                logger?.Invoke(message);
            }
        }

        /// <summary>
        /// Runs the path rules, then the file name rules, then the type rules over every file, each
        /// rule seeing what the rules before it gave.
        /// </summary>
        public void ApplyNaming(List<DocumentSpec> documents)
        {
            foreach (var document in documents)
            {
                var context = new NamingContext(document);
                foreach (var rule in pathRules)
                {
                    document.TargetPath = rule(context);
                }

                foreach (var rule in fileNameRules)
                {
                    document.FileName = rule(context);
                }

                foreach (var rule in typeRules)
                {
                    if (document.Declaration != null)
                    {
                        document.Declaration.Name = rule(context);
                    }
                }

                Log($"Named {context.TypeName} as {context.Path}/{context.FileName}", true);
            }
        }

        public bool IncludeFileHeader() => true;

        public bool AddBlankLineAfterHeader() => true;

        public bool AddBlankLineAfterImports() => true;

        public bool IsJsonConverterEnabled() => false;

        public string Generate(string contextName) => $"# {contextName}: generated code, do not edit.";

        private class NamingContext : INamingContext
        {
            private readonly DocumentSpec document;

            public NamingContext(DocumentSpec document)
            {
                this.document = document;
            }

            public string TypeName => document.Declaration?.Name ?? document.OutputPath;

            public string FileName => document.FileName;

            public string Path => document.TargetPath;
        }
    }

    internal enum OverwriteMode
    {
        Always,
        WhenChanged,
        WhenNew
    }
}
