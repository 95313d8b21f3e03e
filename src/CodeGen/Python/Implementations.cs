/*
 * Provides the writers that append code to a DocumentSpec, plus small holders for annotations,
 * templates and a file name. DocumentWriter carries the shared logic, and AsyncWriter and
 * SyncWriter only fix which writer interface the chained calls return. Each appended line is built
 * through TemplateBuilder and stored as one entry, while imports go to the file's import or
 * reference list.
 */
using System;
using System.Collections.Generic;
using Attributes;
using CodeGen.Python;
using CodeGen.Support;
using Contracts;
using Adapters;

namespace Implementations
{
    /// <summary>
    /// Writes into a file: every appended text becomes one entry of the file.
    /// </summary>
    internal abstract class DocumentWriter<T> : ICodeWriter<T> where T : class
    {
        private readonly DocumentSpec document;

        protected DocumentWriter(DocumentSpec document)
        {
            this.document = document;
        }

        public T AddImport(string import)
        {
            if (!document.Imports.Contains(import))
            {
                document.Imports.Add(import);
            }

            // The double cast compiles for any T and succeeds because each subclass implements the
            // T it names; a subclass that did not would fail here at run time.
            return (T)(object)this;
        }

        public T AddImport(BaseServiceDeclaration model)
        {
            // Contains uses Equals, which BaseServiceDeclaration does not override, so only the
            // same instance is skipped; two declarations with one name are both kept.
            if (!document.References.Contains(model))
            {
                document.References.Add(model);
            }

            return (T)(object)this;
        }

        public T AppendLine(string text)
        {
            return AppendTemplate(text, null);
        }

        public T AppendTemplate(string template, Action<IAnnotationWriter> annotations)
        {
            var builder = new TemplateBuilder();
            builder.Configure(template, annotations);
            document.AddEntry(new SummaryVersion { Template = builder.Build() });
            return (T)(object)this;
        }
    }

    internal class AsyncWriter : DocumentWriter<IAsyncWriter>, IAsyncWriter
    {
        public AsyncWriter(DocumentSpec document) : base(document)
        {
        }
    }

    internal class SyncWriter : DocumentWriter<ISyncWriter>, ISyncWriter
    {
        public SyncWriter(DocumentSpec document) : base(document)
        {
        }
    }

    internal class AsyncReader : IAsyncReader
    {
        private readonly DocumentSpec document;

        public AsyncReader(DocumentSpec document)
        {
            this.document = document;
        }

        public string FileName => document.FileName;
    }

    internal class AnnotationCollector : IAnnotationWriter
    {
        private readonly List<TypeRequirement> requirements = new();

        public void Set(string placeholder, object type)
        {
            requirements.Add(new TypeRequirement(placeholder, type));
        }

        /// <summary>
        /// AddTypeReference is the same as Set; repeated placeholders are all kept, in call order.
        /// </summary>
        public void AddTypeReference(string placeholder, object type)
        {
            Set(placeholder, type);
        }

        public IEnumerable<TypeRequirement> GetRequirements() => requirements;
    }

    internal class TypeTemplate : ITypeTemplate
    {
        public TypeTemplate(string text, List<TypeRequirement> requirements)
        {
            Text = text;
            Requirements = requirements;
        }

        public string Text { get; }

        /// <summary>
        /// Exposes the caller's list as given, without a copy.
        /// </summary>
        public IReadOnlyList<TypeRequirement> Requirements { get; }
    }
}
