using System.Collections.Generic;
using Attributes;
using ClientGenerator.Models;

namespace ClientGenerator.Core;

internal interface ISnakeCaseConverter
{
    string ToSnakeCase(string name);
}

internal interface IMethodSignatureGenerator
{
    string BuildMethodSignature(OperationModel operation, ClientSettings options, string? methodNameOverride = null);
}

internal interface IHttpCallGenerator
{
    string RenderMethodBodyWithResult(OperationModel operation, ClientSettings options, bool inheritsBaseService);
}

internal interface IMethodNamingResolver
{
    Dictionary<OperationModel, string> AssignMethodNames(List<OperationModel> operations, ClientSettings options);

    string AvoidReturnTypeClash(string name, IEnumerable<OperationModel> operations);
}

/// <summary>
/// Names the client classes and their methods, applying a configured method naming rule.
/// </summary>
internal interface IMethodNamingService
{
    string ResolveClassName(string path, ClientSettings options);

    string GetOperationName(OperationModel operation, string groupName, ClientSettings options);

    string GetEffectiveName(OperationModel operation, HashSet<string> existingNames, string groupName, List<OperationModel> operations, ClientSettings options);
}

internal interface IImportManager
{
    bool NeedsCustomModelImport(IEnumerable<OperationModel> operations, ClientSettings model);

    bool NeedsDataclassImport(IEnumerable<OperationModel> operations, ClientSettings model);
}

internal interface IClientCodeGenerator
{
    List<string> BuildInitParameters(ClientSettings options, bool includeSyncClient = false);

    string BuildInitBody(ClientSettings options);

    string BuildSuperInitBody(ClientSettings options);

    string BuildBaseUrlFromEnvFunction(string baseUrlEnvVar);

    string FormatTimeout(TimeoutSettings? timeout);

    string BuildAuthHeadersMethod(ClientSettings options);
}

internal interface ErrorRenderer
{
    string WriteExecuteRequest(ClientSettings options);

    string WriteStatusBranches(ErrorHandlingPolicy policy, string indent);
}

internal interface IHelperMethodGenerator
{
    string WriteExecuteWithRetry(ClientSettings options);
}

internal interface IPathRenderer
{
    string RenderPath(OperationModel operation, ClientSettings model, CodeContext context);
}

internal interface IImportCollector
{
    void AddImport(string import, string? symbol = null);

    string BuildImportBlock();

    void Reset();
}

internal interface IDocumentationGenerator
{
    string BuildOperationDoc(OperationModel operation, GeneratorOptions options, CodeContext context);

    string BuildServiceDoc(ServiceInfo service, GeneratorOptions options, string? frameworkSpecificInfo = null);
}

internal interface IMetadataProvider
{
}

/// <summary>
/// Base of the client code emitters.
/// </summary>
internal abstract class ClientGeneratorBase
{
}

internal enum ParameterLocation
{
    Path,
    Query,
    Header,
    Body
}

/// <summary>
/// What the URL and documentation writers know of the operation being rendered.
/// </summary>
internal class CodeContext
{
    public bool BaseUrl { get; set; }

    public List<ParameterModel> QueryParameters { get; set; } = new();

    public int RequiredOptionsCount { get; set; }

    /// <summary>
    /// True when the operation has more query parameters than the options object threshold.
    /// </summary>
    public bool UsesOptionsObject { get; set; }
}

internal static class ParameterNameAssigner
{
    /// <summary>
    /// Sets the Python name of a parameter from its specification name; running it again keeps the
    /// name already set, so a name the signature made unique stays.
    /// </summary>
    public static void SanitizeParameterName(ParameterModel parameter, INamingService namingService)
    {
        parameter.SanitizedName ??= namingService.ToParameterName(parameter.Name);
    }
}
