namespace CodeGen.Models
{
    using System;
    using System.Collections.Generic;
    using Attributes;
    using ClientGenerator;
    using CodeGen.Python;
    using CodeGen.Support;
    using Contracts;

    /// <summary>
    /// Keeps the files of a generation run. Each Add method creates one file, named after the type
    /// in snake_case, and returns the host so calls can be chained.
    /// </summary>
    internal abstract class ModelBase<T> : HostContext where T : class
    {
        private readonly SnakeCaseConverter snakeCaseConverter = new();

        protected ModelBase(List<FieldSpec> fields, List<DocumentSpec> documents, string name)
        {
            Fields = fields;
            Documents = documents;
            Name = name;
        }

        public List<FieldSpec> Fields { get; }

        public List<DocumentSpec> Documents { get; }

        public string Name { get; }

        protected abstract T CreateModel(List<FieldSpec> fields, List<DocumentSpec> documents, string name);

        public T AddModel(string typeName, out ServiceReference reference)
        {
            reference = Declare(typeName, typeName);
            reference.Document.AddEntry(new SummaryVersion());
            return (T)(object)this;
        }

        public T AddClass(string name, Action<ISyncServiceHandle> configure)
        {
            return AddClass(name, configure, out _);
        }

        /// <summary>
        /// The file starts with the class header, which the host writes from the reference so that
        /// renaming the class or its base reaches it.
        /// </summary>
        public T AddClass(string name, Action<ISyncServiceHandle> configure, out ServiceReference reference)
        {
            reference = Declare(name, name);
            configure(new ClassConfigurator(reference));
            return (T)(object)this;
        }

        /// <summary>
        /// The name is the file name; the writer's Configure call names the class it holds.
        /// </summary>
        public T AddAsyncClass(string name, Action<IAsyncServiceHandle> configure)
        {
            var reference = Declare(name, name);
            configure(new OutputConfigurator(reference.Document));
            reference.Name = reference.Document.OutputPath;
            return (T)(object)this;
        }

        private ServiceReference Declare(string fileName, string typeName)
        {
            var document = new DocumentSpec(snakeCaseConverter.ToSnakeCase(fileName)) { OutputPath = typeName, TargetPath = typeName };
            Documents.Add(document);
            var reference = new ServiceReference(typeName, document);
            document.Declaration = reference;
            return reference;
        }
    }
}
