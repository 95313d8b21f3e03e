/*
 * Merges type comment generator extensions into a FieldSpec. ApplyAll checks its arguments and
 * then walks the extensions. Each one not yet recorded in the spec's
 * TypeCommentGeneratorExtensions list is applied and then recorded, so repeat calls skip it. Apply
 * runs each optional callback with the type and hands the results to the spec.
 */
using System;
using System.Collections.Generic;
using Attributes;
using CodeGen.Models;

namespace Adapters
{
    internal class TypeConfigurationApplier : ITypeConfigurationApplier
    {
        public void ApplyAll(Type type, FieldSpec typeConfiguration,
            List<ITypeCommentGeneratorExtension> alternativeComments)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (typeConfiguration == null)
            {
                throw new ArgumentNullException("typeConfiguration");
            }

            // A null extension list does nothing, whereas a null type or spec throws.
            if (alternativeComments == null)
            {
                return;
            }

            foreach (ITypeCommentGeneratorExtension alternativeComment in alternativeComments)
            {
                // The check relies on the list's equality test, so an extension already recorded
                // is not applied twice. It is recorded only after Apply returns.
                if (!typeConfiguration.TypeCommentGeneratorExtensions.Contains(alternativeComment))
                {
                    Apply(type, typeConfiguration, alternativeComment);
                    typeConfiguration.TypeCommentGeneratorExtensions.Add(alternativeComment);
                }
            }
        }

        private void Apply(Type type, FieldSpec typeConfiguration,
            ITypeCommentGeneratorExtension alternativeComment)
        {
            // A missing single-value callback passes null to the spec's setter.
            typeConfiguration.Customized(alternativeComment.CustomizedCallback?.Invoke(type));
            // A missing list callback, or one that returns null, adds nothing. Results are
            // appended to the spec's existing lists.
            typeConfiguration.GetUsings()
                .AddRange(alternativeComment.UsingsCallback?.Invoke(type) ?? Array.Empty<string>());
            typeConfiguration.GetTags().AddRange(alternativeComment.TagsCallback?.Invoke(type) ?? Array.Empty<string>());

            typeConfiguration.VersionAdded(alternativeComment.VersionAddedCallback?.Invoke(type));
            typeConfiguration.VersionChanged(alternativeComment.VersionChangedCallback?.Invoke(type));
            typeConfiguration.VersionDeprecated(alternativeComment.VersionDeprecatedCallback?.Invoke(type));
            // Versions are added to the existing collection, not put in its place.
            typeConfiguration.Versions.AddRange(alternativeComment.VersionCollectionCallback?.Invoke(type) ??
                                                Array.Empty<SummaryVersion>());

            typeConfiguration.VersionRemoved(alternativeComment.VersionRemovedCallback?.Invoke(type));
        }
    }
}
