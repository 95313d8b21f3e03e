/*
 * Produces the full text of a generated source file from a DocumentSpec. It first renders every
 * entry into a body buffer, applying the custom type name substitution and the optional
 * post-processor. If the ambiguous type resolver renames anything, the body is thrown away and
 * rendered once more with the new names. It then writes the header, the imports for additional
 * types, any further imports found in the rendered body and the spec's import statements, and
 * finally the body. The renderer's state is reset at the start of each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Attributes;

namespace Adapters
{
    internal class TemplateRenderer : ITemplateRenderer
    {
        private readonly IImportStatementGenerator _importStatementGenerator;
        private readonly IEntryRenderer _entryRenderer;
        private readonly IAmbiguousTypeResolver _ambiguousTypeResolver;
        private readonly ISourceFileAdditionalContentRetriever _additionalContentRetriever;
        private readonly IImportResolver _importResolver;
        private readonly RendererBase _renderer;
        private readonly IContentPostProcessor? _contentPostProcessor;
        private readonly IOutputSettings _outputSettings;
        private readonly IFileHeaderGenerator _fileHeaderGenerator;
        private readonly IKnownTypeRegistry _knownTypeRegistry;

        public TemplateRenderer(
            IImportStatementGenerator importStatementGenerator,
            IEntryRenderer entryRenderer,
            IAmbiguousTypeResolver ambiguousTypeResolver,
            ISourceFileAdditionalContentRetriever additionalContentRetriever,
            IImportResolver importResolver,
            RendererBase renderer,
            IOutputSettings outputSettings,
            IFileHeaderGenerator fileHeaderGenerator,
            IKnownTypeRegistry knownTypeRegistry)
        {
            _importStatementGenerator = importStatementGenerator;
            _entryRenderer = entryRenderer;
            _ambiguousTypeResolver = ambiguousTypeResolver;
            _additionalContentRetriever = additionalContentRetriever;
            _importResolver = importResolver;
            _renderer = renderer;
            // Post-processing happens only when the injected renderer also implements
            // IContentPostProcessor. Otherwise this field is null and that step is skipped.
            _contentPostProcessor = renderer as IContentPostProcessor;
            _outputSettings = outputSettings;
            _fileHeaderGenerator = fileHeaderGenerator;
            _knownTypeRegistry = knownTypeRegistry;
        }

        public string Render(DocumentSpec sourceFileMeta)
        {
            _renderer.ResetState();
            StringBuilder output = new StringBuilder();
            int entryCount = sourceFileMeta.Entries.Count;
            string contextName = sourceFileMeta.GetContextName() ?? string.Empty;
            List<Type> knownTypes = _knownTypeRegistry.GetKnownTypes();

            // The local function captures the variable output, not its value at this point.
            // Reassigning output before the second call therefore makes that call write into the
            // new builder.
            void AppendEntries()
            {
                // A blank line separates entries, but none follows the last one. Three entries
                // give: entry, blank, entry, blank, entry.
                int lastIndex = entryCount - 1;
                for (int index = 0; index < entryCount; index++)
                {
                    SummaryVersion entry = sourceFileMeta.Entries[index];
                    string content = _entryRenderer.Render(entry, true, true);
                    if (sourceFileMeta.IsCustomFile() && !string.IsNullOrEmpty(sourceFileMeta.CustomTypeName))
                    {
                        // The placeholder is replaced only for custom files with a non-empty
                        // CustomTypeName.
                        content = content.Replace("$EvteNia.CustomFile.TypeName", sourceFileMeta.CustomTypeName);
                    }

                    if (_contentPostProcessor != null)
                    {
                        content = _contentPostProcessor.Process(content, contextName, knownTypes);
                    }

                    output.AppendLine(content);
                    if (lastIndex > index)
                    {
                        output.AppendLine();
                    }
                }
            }

            AppendEntries();
            // Null means no type is held back from disambiguation. There is only one re-render,
            // and its result is not checked for clashes again.
            if (_ambiguousTypeResolver.TryResolve(null))
            {
                output = new StringBuilder();
                AppendEntries();
            }

            StringBuilder stringBuilder = new StringBuilder();
            if (_outputSettings.IncludeFileHeader())
            {
                string headerContext = sourceFileMeta.GetContextName() ?? string.Empty;
                string header = _fileHeaderGenerator.Generate(headerContext);
                // The blank line after the header is written only when a non-empty header was
                // written.
                if (!string.IsNullOrEmpty(header))
                {
                    stringBuilder.AppendLine(header);
                    if (_outputSettings.AddBlankLineAfterHeader())
                    {
                        stringBuilder.AppendLine();
                    }
                }
            }

            List<Type> additionalTypes = _additionalContentRetriever.GetAdditionalTypes();
            List<string> imports = _importResolver.GetImports(additionalTypes);
            bool hasImports = imports.Any();
            // These imports depend only on the additional types, not on the body, so they are
            // written first.
            foreach (string import in imports)
            {
                stringBuilder.AppendLine(import);
            }

            string body = output.ToString();
            // Imports found in the rendered body are checked only against the list from the
            // additional types. Any that list already contains are skipped.
            foreach (string import in _importResolver.GetImports(body))
            {
                if (!imports.Contains(import))
                {
                    stringBuilder.AppendLine(import);
                    hasImports = true;
                }
            }

            string importStatements = _importStatementGenerator.Generate(sourceFileMeta);
            bool hasImportStatements = !string.IsNullOrEmpty(importStatements);
            if (hasImportStatements)
            {
                // Append, not AppendLine, so the generator's text is written exactly as returned.
                stringBuilder.Append(importStatements);
            }

            // The separating blank line appears only when something import-related was written and
            // the setting allows it.
            if ((hasImports || hasImportStatements) && _outputSettings.AddBlankLineAfterImports())
            {
                stringBuilder.AppendLine();
            }

            stringBuilder.Append(output);
            return stringBuilder.ToString();
        }
    }
}
