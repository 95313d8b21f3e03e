/*
 * Finds custom types that end up with the same generated name and has the name provider give them
 * distinct names. TryResolve takes the types from the type collector, drops duplicates and any
 * type that CoreExtensions.IsAssignableTo matches against an accepted service type, and then
 * groups the remaining names. Each name used more than once has its types passed to Disambiguate.
 * If any clash was handled, the collector is reset and true is returned so the caller knows that
 * output built with the old names is stale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Attributes;

namespace Adapters
{
    internal class AmbiguousTypeResolver : IAmbiguousTypeResolver
    {
        private readonly ITypeCollector _typeCollector;
        private readonly ITypeNameProvider _typeNameProvider;
        private readonly ITypeNamespaceHelper _typeNamespaceHelper;

        public AmbiguousTypeResolver(
            ITypeCollector typeCollector,
            ITypeNameProvider typeNameProvider,
            ITypeNamespaceHelper typeNamespaceHelper)
        {
            _typeCollector = typeCollector;
            _typeNameProvider = typeNameProvider;
            _typeNamespaceHelper = typeNamespaceHelper;
        }

        public bool TryResolve(Type microServiceType)
        {
            List<Type> serviceTypes = _typeNamespaceHelper.GetAcceptedTypes();
            List<Type> customTypes = _typeCollector
                .GetTypes()
                .Distinct(new TypeEqualityComparer())
                .Where(type => !serviceTypes.Any(serviceType => CoreExtensions.IsAssignableTo(serviceType, type)))
                .ToList();

            // Keeps only names produced by two or more types. For example, if three types map to
            // "Order" and one maps to "Item", groupNames is ["Order"].
            List<string> groupNames = customTypes
                .Select(type => _typeNameProvider.GetName(type))
                .GroupBy(groupName => groupName, groupName => groupName)
                .Where(groupNameGroup => groupNameGroup.Count() > 1)
                .Select(groupNameGroup => groupNameGroup.Key)
                .ToList();

            if (groupNames.Any())
            {
                foreach (string groupName in groupNames)
                {
                    // When microServiceType is given, types it matches are left out of the set
                    // passed to Disambiguate. A null argument includes every type that has the
                    // clashing name.
                    List<Type> groupTypes = customTypes
                        .Where(type =>
                            (microServiceType == null ||
                             !CoreExtensions.IsAssignableTo(microServiceType, type)) &&
                            _typeNameProvider.GetName(type) == groupName)
                        .ToList();

                    _typeNameProvider.Disambiguate(groupTypes);
                }

                // Reset runs only after at least one rename. TemplateRenderer.Render reacts to the
                // true result by rendering its entries again.
                _typeCollector.Reset();
                return true;
            }

            return false;
        }
    }
}
