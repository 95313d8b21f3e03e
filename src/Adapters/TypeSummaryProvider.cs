/*
 * Derives a namespace string for a type from the collected summary entries. It finds the one entry
 * matching the type, then gathers the entries that share its Key and Category. If all of them
 * share the target's Group, the file namespace is returned alone; otherwise the target's Group is
 * put in front of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Attributes;

namespace Adapters
{
    internal class TypeSummaryProvider : ITypeSummaryProvider
    {
        private readonly ISummaryEntryCollector _summaryEntryCollector;
        private readonly ISourceFileTypeNamespaceHelper _sourceFileTypeNamespaceHelper;

        public TypeSummaryProvider(
            ISummaryEntryCollector summaryEntryCollector,
            ISourceFileTypeNamespaceHelper sourceFileTypeNamespaceHelper)
        {
            _summaryEntryCollector = summaryEntryCollector;
            _sourceFileTypeNamespaceHelper = sourceFileTypeNamespaceHelper;
        }

        public string GetSummary(Type type)
        {
            List<SummaryEntry> summaryEntries =
                _summaryEntryCollector.GetEntries();

            // SingleOrDefault throws InvalidOperationException when more than one entry matches.
            // When none matches, the method returns an empty string.
            SummaryEntry? targetEntry = summaryEntries
                .SingleOrDefault(entry => CoreExtensions.IsAssignableTo(entry.SubjectType, type));

            if (targetEntry == null)
            {
                return string.Empty;
            }

            List<SummaryEntry> grouped = _summaryEntryCollector.GetEntries()
                .Where(entry =>
                    entry.Key.Equals(targetEntry.Key)
                    && entry.Category.Equals(targetEntry.Category))
                .ToList();

            string fileNamespace = _sourceFileTypeNamespaceHelper.GetNamespace(type);

            // For example, two related entries with groups "A" and "B" and a namespace ns give
            // "Ans". The group is joined to the namespace with no separator.
            if (grouped.Where(entry => entry.Group == targetEntry.Group).ToList().Count == grouped.Count)
            {
                return fileNamespace;
            }
            return targetEntry.Group + fileNamespace;
        }
    }
}
