using System;
using System.Collections.Generic;
using Adapters;

namespace CodeGen.Support
{
    /// <summary>
    /// A type that a generated file declares; files that use it import it from that file.
    /// </summary>
    internal class BaseServiceDeclaration
    {
        public BaseServiceDeclaration(string name, DocumentSpec document)
        {
            Name = name;
            Document = document;
        }

        /// <summary>
        /// The Python name; the naming options may change it before the files are rendered.
        /// </summary>
        public string Name { get; set; }

        public DocumentSpec Document { get; }
    }

    /// <summary>
    /// The declaration a host hands back for a class or model it added.
    /// </summary>
    internal class ServiceReference : BaseServiceDeclaration
    {
        public ServiceReference(string name, DocumentSpec document) : base(name, document)
        {
        }
    }

    /// <summary>
    /// State of one client rendering pass.
    /// </summary>
    internal class RenderContext
    {
    }

    /// <summary>
    /// Records what each placeholder of a template stands for: a type name, a CLR type, a generated
    /// model, or a type info.
    /// </summary>
    internal interface IAnnotationWriter
    {
        void Set(string placeholder, object type);

        void AddTypeReference(string placeholder, object type);
    }

    internal interface ICodeWriter<T>
    {
        /// <summary>
        /// A plain import line, e.g. "import os".
        /// </summary>
        T AddImport(string import);

        /// <summary>
        /// Imports a generated type from its file.
        /// </summary>
        T AddImport(BaseServiceDeclaration model);

        T AppendLine(string text);

        T AppendTemplate(string template, Action<IAnnotationWriter> annotations);
    }

    internal interface ISyncWriter : ICodeWriter<ISyncWriter>
    {
    }

    internal interface IAsyncWriter : ICodeWriter<IAsyncWriter>
    {
    }
}
