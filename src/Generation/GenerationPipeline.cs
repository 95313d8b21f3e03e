/*
 * Builds generation runs in two shapes: a task that writes to a destination and a step that
 * returns the files as a GenerationResult. Both shapes go through Render. Render makes a fresh
 * ServiceProvider on each call, then applies the default registrations, the services action, one
 * document per .NET type for runs made from types, the naming rules, and finally renders each host
 * document to a relative path. Runs made from types start from the host that
 * PydanticModelCreator.CreateEmptyModel returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Adapters;
using Attributes;
using CodeGen.Python;
using CodeGen.Support;
using Contracts;
using CodeGen.Models;
using EvteNia.Core.Options.Fluent;
using SimpleServiceProvider;

namespace Generation
{
    internal interface IGenerationTask
    {
        void Generate();
    }

    /// <summary>
    /// Returned by the factories that take no destination; the files come back through the out
    /// parameter instead of being written.
    /// </summary>
    internal interface IGenerationStep
    {
        void ExecuteWithResult(out GenerationResult result);
    }

    /// <summary>
    /// The files a run produces, by path relative to the destination ("models/pet.py").
    /// </summary>
    internal class GenerationResult
    {
        public GenerationResult(Dictionary<string, string> files)
        {
            Files = files;
        }

        /// <summary>
        /// Keys come from Render and use forward slashes, with no leading or trailing slash and
        /// ".py" appended.
        /// </summary>
        public Dictionary<string, string> Files { get; }
    }

    /// <summary>
    /// Renders the files of a host: the configure action runs at once against the pipeline's
    /// options; at generation the services action registers the language services, the naming
    /// options name every file, and each file is rendered by the template renderer.
    /// </summary>
    internal class GenerationPipeline : IGenerationTask, IGenerationStep
    {
        private readonly HostContext host;
        private readonly List<Type> types;
        /// <summary>
        /// Set only by the factories that return IGenerationTask; the others pass null.
        /// </summary>
        private readonly string? destinationPath;
        /// <summary>
        /// Invoked in Render after RegisterServices and before AddTypeDocuments, so
        /// AddTypeDocuments reads the ITypeNameResolver as this action left it.
        /// </summary>
        private readonly Action<ServiceProvider>? services;
        /// <summary>
        /// One instance serves the configure action, naming, logging, the IOutputSettings and
        /// IFileHeaderGenerator registrations, and OutputWriter.
        /// </summary>
        private readonly GenerationOptions options = new();

        private GenerationPipeline(HostContext host, List<Type> types, string? destinationPath, Action<IOptions>? configure, Action<ServiceProvider>? services)
        {
            this.host = host;
            this.types = types;
            this.destinationPath = destinationPath;
            this.services = services;
            // The configure action runs once, here, so the options are fixed before any Render.
            // Without a configure action the defaults hold, such as Overwrite = Always.
            configure?.Invoke(options);
        }

        public static IGenerationTask Setup(IGeneratorHost host, string destinationPath, Action<IOptions> configure, Action<ServiceProvider> services)
        {
            // The cast throws InvalidCastException for a host that is not a HostContext.
            return Create((HostContext)host, destinationPath, configure, services);
        }

        public static IGenerationStep Setup(IGeneratorHost host, Action<IOptions> configure, Action<ServiceProvider> services)
        {
            return Create((HostContext)host, configure, services);
        }

        public static IGenerationTask Create(HostContext host, string target, Action<IOptions> optionsAction, Action<ServiceProvider> services)
        {
            return new GenerationPipeline(host, new List<Type>(), target, optionsAction, services);
        }

        public static IGenerationStep Create(HostContext host, Action<IOptions> optionsAction, Action<ServiceProvider> services)
        {
            return new GenerationPipeline(host, new List<Type>(), null, optionsAction, services);
        }

        public static IGenerationTask Create(IEnumerable<Type> types, string target, Action<IOptions> optionsAction, Action<ServiceProvider> services)
        {
            // The types are copied to a list once, so a lazy sequence is enumerated a single time.
            var typeList = types.ToList();
            return new GenerationPipeline((HostContext)PydanticModelCreator.CreateEmptyModel(), typeList, target, optionsAction, services);
        }

        public static IGenerationStep Create(IEnumerable<Type> types, Action<IOptions> optionsAction, Action<ServiceProvider> services)
        {
            var typeList = types.ToList();
            return new GenerationPipeline((HostContext)PydanticModelCreator.CreateEmptyModel(), typeList, null, optionsAction, services);
        }

        public void Generate()
        {
            var files = Render();
            options.Log($"Writing {files.Count} files to {destinationPath}", true);
            // Every file is rendered before OutputWriter cleans or writes anything, so an
            // exception while rendering leaves the destination untouched.
            new OutputWriter(options).Write(destinationPath!, files);
        }

        public void ExecuteWithResult(out GenerationResult result)
        {
            // Renders only: no file is written, and the clean and overwrite settings play no part.
            result = new GenerationResult(Render());
        }

        /// <summary>
        /// One file per .NET type, named after the Python name of its type once clashing names are
        /// made distinct; its entry can name every type of the run through its placeholder.
        /// </summary>
        private void AddTypeDocuments(ServiceProvider provider, TypeRegistry registry)
        {
            // Set before any GetName call, so names come from the resolver the services action
            // left in the provider.
            registry.NameResolver = provider.Get<ITypeNameResolver>();
            provider.Get<IAmbiguousTypeResolver>().TryResolve(null);
            var snakeCaseConverter = new ClientGenerator.SnakeCaseConverter();
            // OutputPath keeps the registry name and TargetPath starts empty, so unless a path
            // rule changes it, the file lands at the destination root.
            var declarations = types.Select(type => registry.GetName(type))
                .Select(name => new ServiceReference(name, new DocumentSpec(snakeCaseConverter.ToSnakeCase(name)) { OutputPath = name, TargetPath = string.Empty }))
                .ToList();
            // Indexes types and declarations in step, which holds because the Select above keeps
            // the order and count of types.
            for (var index = 0; index < types.Count; index++)
            {
                var document = declarations[index].Document;
                document.Declaration = declarations[index];
                var entry = document.AddEntry(new SummaryVersion { ClrType = types[index] });
                // Each entry gets one requirement per type of the run, with the placeholder number
                // equal to the type's index. With three types, every entry carries three
                // requirements, built from 0, 1 and 2.
                entry.Requirements.AddRange(declarations.Select((declaration, number) => new TypeRequirement(TypeServices.Placeholder(number), declaration)));
                host.Documents.Add(document);
            }
        }

        private Dictionary<string, string> Render()
        {
            var provider = new ServiceProvider();
            var registry = RegisterServices(provider);
            services?.Invoke(provider);
            if (types.Count > 0)
            {
                AddTypeDocuments(provider, registry);
            }

            // Runs after the type documents are added, so the naming rules see them too.
            options.ApplyNaming(host.Documents);
            var renderer = provider.Get<ITemplateRenderer>();
            var files = new Dictionary<string, string>();
            foreach (var document in host.Documents)
            {
                // For example, TargetPath "\models\" with FileName "pet" gives "models/pet.py",
                // while an empty TargetPath gives "pet.py".
                var path = string.IsNullOrEmpty(document.TargetPath) ? document.FileName + ".py" : document.TargetPath.Replace('\\', '/').Trim('/') + "/" + document.FileName + ".py";
                options.Log("Rendering " + path, true);
                // When two documents share a path, only the later rendering is kept, because the
                // indexer overwrites.
                files[path] = renderer.Render(document);
            }

            return files;
        }

        /// <summary>
        /// The language-independent services of a run; the services action may replace any of them.
        /// Returns the run's type registry.
        /// </summary>
        private TypeRegistry RegisterServices(ServiceProvider provider)
        {
            var registry = new TypeRegistry(types);
            // One registry stands behind six service types, so they all share its state.
            provider.Add<TypeRegistry>(registry);
            provider.Add<IKnownTypeRegistry>(registry);
            provider.Add<ITypeCollector>(registry);
            provider.Add<ITypeNamespaceHelper>(registry);
            provider.Add<ITypeNameProvider>(registry);
            provider.Add<ISourceFileAdditionalContentRetriever>(registry);
            provider.Add<IOutputSettings>(options);
            provider.Add<IFileHeaderGenerator>(options);
            provider.Add<ITemplateRenderer, TemplateRenderer>();
            provider.Add<IEntryRenderer, EntryRenderer>();
            provider.Add<IImportStatementGenerator, ImportStatementGenerator>();
            provider.Add<IAmbiguousTypeResolver, AmbiguousTypeResolver>();
            return registry;
        }
    }
}
