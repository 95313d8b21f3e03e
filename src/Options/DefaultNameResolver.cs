/*
 * Builds Python identifiers from the first item of ReservedWords.SanitizeName's result;
 * IsReservedName never reports any name as reserved.
 */
using Adapters;
using CodeGen.Support;

namespace Options;

internal class DefaultNameResolver : INameResolver
{
    public string ToPythonIdentifier(string name)
    {
        return ReservedWords.SanitizeName(name).Item1;
    }

    public bool IsReservedName(string name)
    {
        return false;
    }
}
