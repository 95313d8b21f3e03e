using System.Text;

namespace CodeGen;

/// <summary>
/// Turns arbitrary names into Python identifier text.
/// </summary>
internal static class TextUtils
{
    /// <summary>
    /// Drops a leading "@" and turns dots into underscores: "@odata.nextLink" gives
    /// "odata_nextLink".
    /// </summary>
    public static string NormalizeSymbols(string name)
    {
        return name.TrimStart('@').Replace('.', '_');
    }

    /// <summary>
    /// Replaces every character that cannot stand in an identifier by an underscore.
    /// </summary>
    public static string ReplaceInvalidChars(string name)
    {
        return CleanIdentifier(name, '_');
    }

    /// <summary>
    /// Prefixes an underscore to a name that starts with a digit: "2fa" gives "_2fa".
    /// </summary>
    public static string CleanIdentifier(string name)
    {
        return name.Length > 0 && char.IsDigit(name[0]) ? "_" + name : name;
    }

    public static string CleanIdentifier(string name, char replacement)
    {
        return CleanIdentifier(name, replacement.ToString());
    }

    /// <summary>
    /// Replaces every character that cannot stand in an identifier by the replacement.
    /// </summary>
    public static string CleanIdentifier(string name, string replacement)
    {
        var result = new StringBuilder();
        foreach (var character in name)
        {
            if (char.IsLetterOrDigit(character) || character == '_')
            {
                result.Append(character);
            }
            else
            {
                result.Append(replacement);
            }
        }

        return result.ToString();
    }
}
