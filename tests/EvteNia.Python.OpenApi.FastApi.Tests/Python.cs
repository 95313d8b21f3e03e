using System;
using System.Diagnostics;
using System.IO;
using EvteNia.Python.OpenApi.FastApi;
using EvteNia.Python.OpenApi.FastApi.Options.Fluent;
using Xunit;

namespace EvteNia.Python.OpenApi.FastApi.Tests;

/// <summary>
/// Generates packages into temporary folders and runs Python scripts against them, with httpx
/// from Debian's python3-httpx on the path.
/// </summary>
internal static class Python
{
    public static readonly string PetStore = Path.Combine(AppContext.BaseDirectory, "../../../../../examples/PetStore/petstore.yaml");

    public static string Generate(string spec, Action<IOpenApiFastApiFluentOptions> options = null)
    {
        var output = Path.Combine(Path.GetTempPath(), "pyclient-" + Guid.NewGuid().ToString("N"));
        OpenApiPythonFastApiGeneration.Setup(spec, output, options).Execute();
        return output;
    }

    public static string Spec(string yaml)
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".yaml");
        File.WriteAllText(path, yaml);
        return path;
    }

    /// <summary>
    /// Runs the script with the package folder first on sys.path; the script's output is returned,
    /// and a failing script fails the test with its error output.
    /// </summary>
    public static string Run(string package, string script)
    {
        var file = Path.Combine(package, "check_" + Guid.NewGuid().ToString("N") + ".py");
        File.WriteAllText(file, "import sys, asyncio, json\nsys.path.append('/usr/lib/python3/dist-packages')\nimport httpx\n" + script);
        var start = new ProcessStartInfo("python3", $"\"{file}\"") { WorkingDirectory = package, RedirectStandardOutput = true, RedirectStandardError = true };
        using var process = Process.Start(start)!;
        var output = process.StandardOutput.ReadToEnd();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, error + output);
        return output;
    }

    /// <summary>
    /// Python that records each request in `sent` and answers from `replies`, a dict from
    /// "METHOD path" to (status, json body) or to a list of them, answered in turn; `client` and
    /// `sync_client` send through it.
    /// </summary>
    public static string MockTransport(string replies) => "replies = " + replies + @"
sent = []
def handler(request):
    sent.append(request)
    reply = replies.get(request.method + ' ' + request.url.path, (404, None))
    status, body = reply.pop(0) if isinstance(reply, list) else reply
    return httpx.Response(status, json=body) if body is not None else httpx.Response(status)
client = httpx.AsyncClient(transport=httpx.MockTransport(handler))
sync_client = httpx.Client(transport=httpx.MockTransport(handler))
";
}
