/*
 * Declares service interfaces and the classes that implement them. None of the types has members,
 * so their only structure lies in the constructor parameters, which form two chains. On the field
 * side, the config and the default value provider feed DefaultValueRenderer, which feeds
 * ConstraintRenderer and ValueRenderer, and those two feed FieldRenderer. On the model side, the
 * validators feed ValidatorSet, which with EnumRenderer feeds the model parts, then
 * AssemblerSteps, then ModelAssembler.
 */
namespace CodeGen.Support
{
    using System.Collections.Generic;

    // Services that ServiceRegistration names and no renderer calls.

    internal interface IFieldTypeRenderer
    {
    }

    internal class FieldTypeRenderer : IFieldTypeRenderer
    {
    }

    internal interface IClassRenderer
    {
    }

    internal class ClassRenderer : IClassRenderer
    {
    }

    internal interface IEnumRenderer
    {
    }

    /// <summary>
    /// EnumRenderer is needed by both model parts, ExtraFieldsPart and FieldPart.
    /// </summary>
    internal class EnumRenderer : IEnumRenderer
    {
    }

    internal interface IRenderPipeline
    {
    }

    internal class RenderPipeline : IRenderPipeline
    {
    }

    internal interface IDecoratorScanner
    {
    }

    internal class DecoratorScanner : IDecoratorScanner
    {
    }

    /// <summary>
    /// IConfigSource is a constructor parameter of five classes here: DefaultValueRenderer,
    /// ConstraintRenderer, FieldRenderer, ExtraFieldsPart and FieldPart. ConfigSource, its
    /// implementation, has to be available before any of them can be built.
    /// </summary>
    internal interface IConfigSource
    {
    }

    internal class ConfigSource : IConfigSource
    {
    }

    internal interface IStringFormatter
    {
    }

    internal class StringFormatter : IStringFormatter
    {
    }

    internal interface IIdentifierSanitizer
    {
    }

    internal class IdentifierSanitizer : IIdentifierSanitizer
    {
    }

    internal interface IFieldNameResolver
    {
    }

    internal class FieldNameResolver : IFieldNameResolver
    {
    }

    internal interface IAnnotationBuilder
    {
    }

    internal class AnnotationBuilder : IAnnotationBuilder
    {
    }

    internal interface ITypeAliasResolver
    {
    }

    internal class TypeAliasResolver : ITypeAliasResolver
    {
    }

    /// <summary>
    /// Among these constructors only DefaultValueRenderer takes IDefaultValueProvider, which makes
    /// it the first link of the field chain.
    /// </summary>
    internal interface IDefaultValueProvider
    {
    }

    internal class DefaultValueProvider : IDefaultValueProvider
    {
    }

    internal interface IAnnotationResolver
    {
    }

    internal class AnnotationResolver : IAnnotationResolver
    {
    }

    internal interface IModelBuilder
    {
    }

    internal class ModelBuilder : IModelBuilder
    {
    }

    internal interface IValidatorRule
    {
    }

    internal class ValidatorRule : IValidatorRule
    {
    }

    internal interface IUnionRenderer
    {
    }

    internal class UnionRenderer : IUnionRenderer
    {
    }

    internal interface IPathResolver
    {
    }

    internal class PathResolver : IPathResolver
    {
    }

    internal interface ITypeAliasProvider
    {
    }

    internal class TypeAliasProvider : ITypeAliasProvider
    {
    }

    internal interface IRefResolver
    {
    }

    internal class RefResolver : IRefResolver
    {
    }

    internal interface IClassHeaderRenderer
    {
    }

    internal class ClassHeaderRenderer : IClassHeaderRenderer
    {
    }

    internal interface IModelValidator
    {
    }

    internal class ModelValidator : IModelValidator
    {
    }

    internal interface ITypeVarCollector
    {
    }

    internal class TypeVarCollector : ITypeVarCollector
    {
    }

    internal interface IModelConfigRenderer
    {
    }

    internal class ModelConfigRenderer : IModelConfigRenderer
    {
    }

    internal interface IEnumValidator
    {
    }

    internal class EnumValidator : IEnumValidator
    {
    }

    internal interface IModelNamer
    {
    }

    internal class ModelNamer : IModelNamer
    {
    }

    internal interface IStringFieldRenderer
    {
    }

    internal class StringFieldRenderer : IStringFieldRenderer
    {
    }

    internal interface IRootModelRenderer
    {
    }

    internal class RootModelRenderer : IRootModelRenderer
    {
    }

    internal interface IFieldCollector
    {
    }

    internal class FieldCollector : IFieldCollector
    {
    }

    internal interface IUnionCollector
    {
    }

    internal class UnionCollector : IUnionCollector
    {
    }

    internal interface IDocstringFormatter
    {
    }

    internal interface IModelContext
    {
    }

    internal interface IValidator
    {
    }

    /// <summary>
    /// ValidatorSet implements IModelContext rather than IValidator. It is the context that both
    /// model parts, AssemblerSteps and ModelAssembler take.
    /// </summary>
    internal class ValidatorSet : IModelContext
    {
        /// <summary>
        /// The validators arrive as one List&lt;IValidator&gt;, so a container has to supply the
        /// list. The eight IValidator classes below are the candidates for it.
        /// </summary>
        public ValidatorSet(List<IValidator> validators)
        {
        }
    }

    internal class RequiredValidator : IValidator
    {
    }

    internal class TypeValidator : IValidator
    {
    }

    internal class RangeValidator : IValidator
    {
    }

    internal class PatternValidator : IValidator
    {
    }

    internal class LengthValidator : IValidator
    {
    }

    internal class DefaultValidator : IValidator
    {
    }

    internal class AliasValidator : IValidator
    {
    }

    internal class DescriptionValidator : IValidator
    {
    }

    internal interface IDefaultValueResolver
    {
    }

    /// <summary>
    /// DefaultValueRenderer is the one IDefaultValueResolver implementation in this file. Both
    /// ConstraintRenderer and ValueRenderer take that interface.
    /// </summary>
    internal class DefaultValueRenderer : IDefaultValueResolver
    {
        public DefaultValueRenderer(IConfigSource config, IDefaultValueProvider defaultValueProvider)
        {
        }
    }

    internal interface IAliasResolver
    {
    }

    /// <summary>
    /// ConstraintRenderer stands behind IAliasResolver, which FieldRenderer's second parameter
    /// names, so FieldRenderer sits above DefaultValueRenderer in the chain.
    /// </summary>
    internal class ConstraintRenderer : IAliasResolver
    {
        public ConstraintRenderer(IConfigSource config, IDefaultValueResolver defaultValueResolver)
        {
        }
    }

    internal interface IAnnotationSource
    {
    }

    /// <summary>
    /// ValueRenderer implements IAnnotationSource, FieldRenderer's third parameter. It needs only
    /// the default value resolver, not the config.
    /// </summary>
    internal class ValueRenderer : IAnnotationSource
    {
        public ValueRenderer(IDefaultValueResolver defaultValueResolver)
        {
        }
    }

    internal interface IFieldRenderer
    {
    }

    internal class FieldRenderer : IFieldRenderer
    {
        /// <summary>
        /// This is the top of the field chain: its four parameters pull in the config,
        /// ConstraintRenderer, ValueRenderer and AnnotationResolver.
        /// </summary>
        public FieldRenderer(IConfigSource config, IAliasResolver aliasResolver, IAnnotationSource annotationSource, IAnnotationResolver annotationResolver)
        {
        }
    }

    internal interface IModelPart
    {
    }

    /// <summary>
    /// ExtraFieldsPart and FieldPart have the same three parameters and both implement IModelPart,
    /// so they can sit side by side in the list that AssemblerSteps takes.
    /// </summary>
    internal class ExtraFieldsPart : IModelPart
    {
        public ExtraFieldsPart(IConfigSource config, IModelContext context, IEnumRenderer enumRenderer)
        {
        }
    }

    internal class FieldPart : IModelPart
    {
        public FieldPart(IConfigSource config, IModelContext context, IEnumRenderer enumRenderer)
        {
        }
    }

    internal class AssemblerSteps
    {
        /// <summary>
        /// Takes the parts as a List&lt;IModelPart&gt;, so the parts have to be built before the
        /// steps.
        /// </summary>
        public AssemblerSteps(IModelContext context, List<IModelPart> parts)
        {
        }
    }

    internal interface IModelAssembler
    {
    }

    internal class ModelAssembler : IModelAssembler
    {
        /// <summary>
        /// This is the end of the model chain. It takes IModelContext directly as well as through
        /// AssemblerSteps.
        /// </summary>
        public ModelAssembler(IModelContext context, AssemblerSteps steps)
        {
        }
    }
}
