namespace CodeGen.Support
{
    using System.Collections.Generic;
    using ClientGenerator;
    using ClientGenerator.Core;
    using CodeGen.Models;
    using CodeGen.Python;
    
    internal static class ServiceRegistration
    {
        public static void RegisterServices(SimpleServiceProvider.ServiceProvider cqm)
        {
            RegisterServicesWithOptions(cqm, null);
        }
        
        /// <summary>
        /// A null options bag is replaced by defaults, so OptionsBag always resolves to an
        /// instance.
        /// </summary>
        public static void RegisterServicesWithOptions(SimpleServiceProvider.ServiceProvider cqm, OptionsBag options)
        {
            cqm.Add<OptionsBag>(a => options ?? new OptionsBag());
            cqm.Add<IFieldTypeRenderer, FieldTypeRenderer>();
            cqm.Add<IClassRenderer, ClassRenderer>();
            cqm.Add<IEnumRenderer, EnumRenderer>();
            cqm.Add<IRenderPipeline, RenderPipeline>();
            cqm.Add<IDecoratorScanner, DecoratorScanner>();
            cqm.Add<IImportCollector, ImportCollector2>();
            cqm.Add<IConfigSource, ConfigSource>();
            // Validators run in list order, so required and type checks come before ranges,
            // defaults and aliases.
            cqm.Add<IModelContext>(a => new ValidatorSet(
                new List<IValidator>
                {
                    new RequiredValidator(),
                    new TypeValidator(),
                    new RangeValidator(),
                    new PatternValidator(),
                    new LengthValidator(),
                    new DefaultValidator(),
                    new AliasValidator(),
                    new DescriptionValidator()
                }));
            cqm.Add<IStringFormatter, StringFormatter>();
            cqm.Add<IIdentifierSanitizer, IdentifierSanitizer>();
            cqm.Add<IFieldNameResolver, FieldNameResolver>();
            cqm.Add<IAnnotationBuilder, AnnotationBuilder>();
            cqm.Add<ITypeAliasResolver, TypeAliasResolver>();
            cqm.Add<IDefaultValueProvider, DefaultValueProvider>();
            // These factories are wired by hand because each needs services resolved from the
            // provider; their order here follows their dependencies.
            cqm.Add<IDefaultValueResolver>(a => new DefaultValueRenderer(a.Get<IConfigSource>(), a.Get<IDefaultValueProvider>()));
            cqm.Add<IAliasResolver>(a => new ConstraintRenderer(a.Get<IConfigSource>(), a.Get<IDefaultValueResolver>()));
            cqm.Add<IAnnotationSource>(a => new ValueRenderer(a.Get<IDefaultValueResolver>()));
            cqm.Add<IAnnotationResolver, AnnotationResolver>();
            cqm.Add<IFieldRenderer>(a => new FieldRenderer(a.Get<IConfigSource>(), a.Get<IAliasResolver>(), a.Get<IAnnotationSource>(), a.Get<IAnnotationResolver>()));
            cqm.Add<IModelBuilder, ModelBuilder>();
            cqm.Add<IValidatorRule, ValidatorRule>();
            cqm.Add<IUnionRenderer, UnionRenderer>();
            cqm.Add<IPathResolver, PathResolver>();
            cqm.Add<ITypeAliasProvider, TypeAliasProvider>();
            cqm.Add<IRefResolver, RefResolver>();
            cqm.Add<IImportResolver, ImportResolver2>();
            cqm.Add<IClassHeaderRenderer, ClassHeaderRenderer>();
            cqm.Add<IModelValidator, ModelValidator>();
            cqm.Add<ITypeVarCollector, TypeVarCollector>();
            cqm.Add<IDocstringFormatter, DocstringFormatter2>();
            cqm.Add<IModelConfigRenderer, ModelConfigRenderer>();
            // The extra-fields part is listed before the field part, and both share the same
            // context, config and enum renderer.
            cqm.Add<IModelAssembler>(a =>
            {
                var context = a.Get<IModelContext>();
                var config = a.Get<IConfigSource>();
                var enumRenderer = a.Get<IEnumRenderer>();
                var parts = new List<IModelPart>
                {
                    new ExtraFieldsPart(config, context, enumRenderer),
                    new FieldPart(config, context, enumRenderer)
                };
                var steps = new AssemblerSteps(context, parts);
                return new ModelAssembler(context, steps);
            });
            cqm.Add<IEnumValidator, EnumValidator>();
            cqm.Add<IModelNamer, ModelNamer>();
            cqm.Add<IStringFieldRenderer, StringFieldRenderer>();
            cqm.Add<IRootModelRenderer, RootModelRenderer>();
            cqm.Add<IFieldCollector, FieldCollector>();
            cqm.Add<IUnionCollector, UnionCollector>();
        }
    }
}
