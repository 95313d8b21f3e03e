/*
 * Immutable record of a service's CLR type, friendly name, category and output path, set once by
 * the internal constructor and exposed through read-only properties.
 */
using System;

namespace Attributes
{
    internal class ServiceDescriptor
    {
        internal ServiceDescriptor(Type clrType, string friendlyName, string category, string outputPath)
        {
            ClrType = clrType;
            FriendlyName = friendlyName;
            Category = category;
            OutputPath = outputPath;
        }

        public Type ClrType { get; }

        public string FriendlyName { get; }

        public string Category { get; }

        public string OutputPath { get; }
    }
}
