using System;
using CodeGen.Support;

namespace CodeGen.Emission
{
    internal interface IFieldWriter
    {
        void EmitFieldDeclaration(IFieldContext context, IFieldEmitter emitter);
    }

    /// <summary>
    /// The field a field writer declares; Fallback writes it the plain way.
    /// </summary>
    internal interface IFieldContext
    {
        string? Alias { get; }

        Action? Fallback { get; }

        object? FieldType { get; }

        FieldConstraints GetConstraints();

        string GetFieldName();

        bool IsRequired();
    }

    internal interface IFieldEmitter
    {
        /// <summary>
        /// Writes "name: declaration", where typeReferences says what the placeholders in the
        /// declaration stand for.
        /// </summary>
        void WriteField(string name, string declaration, Action<IAnnotationWriter> typeReferences, bool isOptional, bool hasDefault, string? comment, string? defaultValue);
    }

    /// <summary>
    /// The constraints and documentation of a field's schema.
    /// </summary>
    internal class FieldConstraints
    {
        public string? Description { get; set; }

        public int? MinLength { get; set; }

        public int? MaxLength { get; set; }

        public string? Pattern { get; set; }

        public decimal? Minimum { get; set; }

        public decimal? Maximum { get; set; }

        public bool? ExclusiveMinimum { get; set; }

        public bool? ExclusiveMaximum { get; set; }

        public int? MinItems { get; set; }

        public int? MaxItems { get; set; }

        public object? Example { get; set; }

        public bool Deprecated { get; set; }
    }
}
