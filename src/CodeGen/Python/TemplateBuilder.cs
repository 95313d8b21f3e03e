/*
 * Holds a type template and the requirements an annotation callback declares, then builds a
 * TypeTemplate from both; Configure must run with a non-blank template before Build.
 */
using System;
using System.Collections.Generic;
using Attributes;
using CodeGen.Support;
using Contracts;
using Implementations;

namespace CodeGen.Python;

internal class TemplateBuilder : ITemplateBuilder
{
    private string typeTemplate;

    /// <summary>
    /// Starts empty, so Build works without a callback; a later Configure with a callback replaces
    /// the list rather than adding to it.
    /// </summary>
    private List<TypeRequirement> requirements = new List<TypeRequirement>();

    public void Configure(string typeTemplate, Action<IAnnotationWriter> setOptions)
    {
        if (string.IsNullOrWhiteSpace(typeTemplate))
        {
            throw new ArgumentNullException(nameof(typeTemplate));
        }

        this.typeTemplate = typeTemplate;

        if (setOptions != null)
        {
            var collector = new AnnotationCollector();
            setOptions.Invoke(collector);
            requirements = new List<TypeRequirement>(collector.GetRequirements());
        }
    }

    public ITypeTemplate Build()
    {
        // Build throws instead of creating a template with no text.
        if (string.IsNullOrWhiteSpace(typeTemplate))
        {
            throw new InvalidOperationException("Type template must be set before building");
        }

        return new TypeTemplate(typeTemplate, requirements);
    }
}
