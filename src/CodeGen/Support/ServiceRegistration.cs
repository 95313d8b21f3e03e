/*
 * Registers the generator's services with a SimpleServiceProvider, as interface-to-implementation
 * pairs plus factory lambdas for services whose constructors need specific arguments. The
 * factories resolve their dependencies through the provider argument a, and every service they
 * fetch is registered in this same method. The no-options entry point delegates with null options.
 */
namespace CodeGen.Support
{
    using System.Collections.Generic;
    using ClientGenerator;
    using ClientGenerator.Core;
    using CodeGen.Models;
    using CodeGen.Python;
    
    internal static class ServiceRegistration
    {
        public static void RegisterServices(SimpleServiceProvider.ServiceProvider services)
        {
            // Passing null here means the OptionsBag factory below supplies a new default
            // OptionsBag.
            RegisterServicesWithOptions(services, null);
        }
        
        public static void RegisterServicesWithOptions(SimpleServiceProvider.ServiceProvider services, OptionsBag options)
        {
            // The factory substitutes a new OptionsBag when options is null, and otherwise returns
            // the instance given here.
            services.Add<OptionsBag>(a => options ?? new OptionsBag());
            services.Add<IFieldTypeRenderer, FieldTypeRenderer>();
            services.Add<IClassRenderer, ClassRenderer>();
            services.Add<IEnumRenderer, EnumRenderer>();
            services.Add<IRenderPipeline, RenderPipeline>();
            services.Add<IDecoratorScanner, DecoratorScanner>();
            services.Add<IImportCollector, ImportCollector>();
            services.Add<IConfigSource, ConfigSource>();
            // IModelContext is a ValidatorSet holding eight validator instances in this list
            // order, covering required, type, range, pattern, length, default, alias and
            // description rules.
            services.Add<IModelContext>(a => new ValidatorSet(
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
            services.Add<IStringFormatter, StringFormatter>();
            services.Add<IIdentifierSanitizer, IdentifierSanitizer>();
            services.Add<IFieldNameResolver, FieldNameResolver>();
            services.Add<IAnnotationBuilder, AnnotationBuilder>();
            services.Add<ITypeAliasResolver, TypeAliasResolver>();
            services.Add<IDefaultValueProvider, DefaultValueProvider>();
            // These four factories form one chain: the default-value resolver is built from config
            // and the default-value provider, then feeds both the ConstraintRenderer registered as
            // IAliasResolver and the ValueRenderer registered as IAnnotationSource. FieldRenderer
            // combines those two with config and the annotation resolver.
            services.Add<IDefaultValueResolver>(a => new DefaultValueRenderer(a.Get<IConfigSource>(), a.Get<IDefaultValueProvider>()));
            services.Add<IAliasResolver>(a => new ConstraintRenderer(a.Get<IConfigSource>(), a.Get<IDefaultValueResolver>()));
            services.Add<IAnnotationSource>(a => new ValueRenderer(a.Get<IDefaultValueResolver>()));
            services.Add<IAnnotationResolver, AnnotationResolver>();
            services.Add<IFieldRenderer>(a => new FieldRenderer(a.Get<IConfigSource>(), a.Get<IAliasResolver>(), a.Get<IAnnotationSource>(), a.Get<IAnnotationResolver>()));
            services.Add<IModelBuilder, ModelBuilder>();
            services.Add<IValidatorRule, ValidatorRule>();
            services.Add<IUnionRenderer, UnionRenderer>();
            services.Add<IPathResolver, PathResolver>();
            services.Add<ITypeAliasProvider, TypeAliasProvider>();
            services.Add<IRefResolver, RefResolver>();
            services.Add<IImportResolver, FileImportResolver>();
            services.Add<IClassHeaderRenderer, ClassHeaderRenderer>();
            services.Add<IModelValidator, ModelValidator>();
            services.Add<ITypeVarCollector, TypeVarCollector>();
            services.Add<IDocstringFormatter, DocstringFormatter>();
            services.Add<IModelConfigRenderer, ModelConfigRenderer>();
            // The assembler is given two parts, ExtraFieldsPart then FieldPart, each built from
            // the same config, model context and enum renderer. AssemblerSteps wraps that context
            // with the parts, and ModelAssembler receives the same context again along with the
            // steps.
            services.Add<IModelAssembler>(a =>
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
            services.Add<IEnumValidator, EnumValidator>();
            services.Add<IModelNamer, ModelNamer>();
            services.Add<IStringFieldRenderer, StringFieldRenderer>();
            services.Add<IRootModelRenderer, RootModelRenderer>();
            services.Add<IFieldCollector, FieldCollector>();
            services.Add<IUnionCollector, UnionCollector>();
        }
    }
}
