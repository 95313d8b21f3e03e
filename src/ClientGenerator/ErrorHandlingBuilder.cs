/*
 * Builds an ErrorHandlingPolicy through fluent calls, each of which maps status codes to one
 * action and returns the builder for chaining.
 */
using ClientGenerator.Models;
using EvteNia.Http.Shared.Options.Fluent.Capabilities;

namespace ClientGenerator;

/// <summary>
/// Collects the status actions of WithErrorHandling; a code listed twice keeps its last action.
/// </summary>
internal class ErrorHandlingBuilder : IErrorHandlingBuilder
{
    /// <summary>
    /// Build returns this instance, not a copy, so later calls still change the policy it handed
    /// out.
    /// </summary>
    private readonly ErrorHandlingPolicy policy = new() { FailedResponseHandling = ErrorHandlingMode.Throw };

    public IErrorHandlingBuilder ReturnNullFor(params int[] statusCodes) => Set(statusCodes, StatusAction.Ignore);

    public IErrorHandlingBuilder ReturnErrorFor(params int[] statusCodes) => Set(statusCodes, StatusAction.Json);

    public IErrorHandlingBuilder ThrowFor(params int[] statusCodes) => Set(statusCodes, StatusAction.Raise);

    public ErrorHandlingPolicy Build() => policy;

    private IErrorHandlingBuilder Set(int[] statusCodes, StatusAction action)
    {
        foreach (var statusCode in statusCodes)
        {
            // Example: ThrowFor(404, 500) then ReturnNullFor(404) leaves 404 as Ignore and 500 as
            // Raise.
            policy.StatusActions[statusCode] = action;
        }

        return this;
    }
}
