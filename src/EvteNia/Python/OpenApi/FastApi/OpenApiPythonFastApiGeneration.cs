/*
 * Builds a Python FastApi generator from an OpenApi source. Each entry point first runs the
 * caller's option action against a throwaway options object, so FastApi and OpenApi settings are
 * filled in before the specification is read. It then hands the read specification to
 * GenerationPipeline with a configure callback that applies default naming and replays the same
 * action on the real options. A second callback registers FastApiSettings, copied from those
 * settings, and the FastApi targets. Setup wraps the result with a destination path, while
 * SetupIsolatedGeneration returns a step without one.
 */
using Adapters;
using Attributes;
using CodeGen.Support;
using Generation;
using EvteNia.Core.Options.Fluent;
using EvteNia.Python.OpenApi.FastApi.Options.Fluent;
using Options;
using System;

// ReSharper disable once CheckNamespace
namespace EvteNia.Python.OpenApi.FastApi
{
    /// <summary>
    /// Class for creating Python FastApi code from OpenApi descriptions.
    /// </summary>
    public static class OpenApiPythonFastApiGeneration
    {
        /// <summary>
        /// Set up Python Fastapi code generation using the supplied OpenApi file.
        /// </summary>
        /// <param name="openApiSource">Source of the OpenApi file to use.</param>
        /// <param name="destinationPath">Path where to save the generated project.</param>
        /// <param name="optionsAction">Optional configuration actions for OpenApi Python Fastapi generation.</param>
        /// <returns>Interface for executing code generation.</returns>
        public static IOpenApiPythonFastApiGenerator Setup(string openApiSource, string destinationPath, Action<IOpenApiFastApiFluentOptions>? optionsAction = null)
        {
            // Both objects are shared by every closure below, so values written by the first
            // option run are still visible when the specification is read and when services are
            // configured.
            FastApiOptions fastApiOptions = new();
            OpenApiOptions openApiOptions = new();

            if (optionsAction != null)
            {
                IOptions? options = null;
                // Captures the options object that GenerationPipeline passes to the callback,
                // using an empty Pydantic model; if the callback is not invoked here, options
                // stays null and the FastApiFluentOptions constructor throws
                // ArgumentNullException.
                GenerationPipeline.Setup(PydanticModelCreator.CreateEmptyModel(), capturedOptions => options = capturedOptions, null);
                IOpenApiFastApiFluentOptions optionsClass = new FastApiFluentOptions(options, fastApiOptions, openApiOptions);
                optionsAction(optionsClass);
            }

            Action<IOptions> configureAction = clientOptionsBuilder => BuildPythonFastApiOptions(optionsAction, clientOptionsBuilder, fastApiOptions, openApiOptions);
            SpecificationLoader reader = new();
            // Assigned after the first option run and before reader.Read receives openApiOptions.
            openApiOptions.AllowAdditionalProperties = true;
            return new GenerationTaskWrapper(GenerationPipeline.Setup(reader.Read(openApiSource, fastApiOptions, openApiOptions), destinationPath, configureAction,
                                                                            serviceProvider => ConfigurePythonFastApiServices(serviceProvider, fastApiOptions)),
                                                    destinationPath);
        }

        /// <summary>
        /// Follows the same sequence as Setup, without a destination path, and returns an
        /// IGenerationStep.
        /// </summary>
        internal static IGenerationStep SetupIsolatedGeneration(string openApiSource, Action<IOpenApiFastApiFluentOptions>? optionsAction = null)
        {
            FastApiOptions fastApiOptions = new();
            OpenApiOptions openApiOptions = new();

            if (optionsAction != null)
            {
                IOptions? options = null;
                GenerationPipeline.Setup(PydanticModelCreator.CreateEmptyModel(), capturedOptions => options = capturedOptions, null);
                IOpenApiFastApiFluentOptions optionsClass = new FastApiFluentOptions(options, fastApiOptions, openApiOptions);
                optionsAction(optionsClass);
            }

            Action<IOptions> configureAction = clientOptionsBuilder => BuildPythonFastApiOptions(optionsAction, clientOptionsBuilder, fastApiOptions, openApiOptions);
            SpecificationLoader reader = new();
            openApiOptions.AllowAdditionalProperties = true;
            return new GenerationStepWrapper(GenerationPipeline.Setup(reader.Read(openApiSource, fastApiOptions, openApiOptions), configureAction, serviceProvider => ConfigurePythonFastApiServices(serviceProvider, fastApiOptions)));
        }

        /// <summary>
        /// FastApiSettings copies PydanticModels, CamelCaseAliases and FastApiValidation by value at the
        /// time the services are configured.
        /// </summary>
        private static void ConfigurePythonFastApiServices(SimpleServiceProvider.ServiceProvider serviceProvider, FastApiOptions fastApiOptions)
        {
            // IsStrict takes its value from FastApiValidation.
            serviceProvider.Add<FastApiSettings>(new FastApiSettings
            {
                PydanticModels = fastApiOptions.PydanticModels,
                CamelCaseAliases = fastApiOptions.CamelCaseAliases,
                IsStrict = fastApiOptions.FastApiValidation
            });
            FastApiServices.ConfigureTargets(serviceProvider);
        }

        private static void BuildPythonFastApiOptions(Action<IOpenApiFastApiFluentOptions>? optionsAction, IOptions clientOptionsBuilder, FastApiOptions fastApiOptions, OpenApiOptions openApiOptions)
        {
            // Type names ending in Service, such as PetService, map to the services path, and any
            // other name, such as Pet, maps to models; this runs before the caller's action is
            // replayed.
            clientOptionsBuilder.WithNaming(languageOptionsBuilder => languageOptionsBuilder.Paths(namingContext => namingContext.TypeName.EndsWith("Service") ? "services" : "models"));
            if (optionsAction != null)
            {
                // Replays the caller's action, now on the pipeline's real options, so a supplied
                // action runs twice in total.
                FastApiFluentOptions fluentOptions = new(clientOptionsBuilder, fastApiOptions, openApiOptions);
                optionsAction(fluentOptions);
            }
        }
    }
}
