using System;
using System.Linq;
using System.Text;
using Attributes;

namespace CodeGen.Python;

internal class DocstringFormatter : CommentRenderer
{
    public string FormatComment(string comment, string indent)
    {
        if (string.IsNullOrWhiteSpace(comment))
        {
            return string.Empty;
        }

        // Splitting on all three newline forms gives one entry per line even with mixed endings;
        // whitespace-only lines are dropped before the rest are trimmed.
        var lines = comment.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None)
            .Where(line => !string.IsNullOrWhiteSpace(line))
            .Select(line => line.Trim())
            .ToArray();

        if (lines.Length == 0)
        {
            return string.Empty;
        }

        if (lines.Length == 1)
        {
            // A single remaining line becomes an inline comment, e.g. "x" yields "  # x".
            return "  # " + lines[0];
        }

        var sb = new StringBuilder();
        foreach (var line in lines)
        {
            sb.AppendLine("# " + line);
        }

        // Only the final line break is trimmed, so a two-line comment "a\nb" yields "# a", a
        // newline, then "# b".
        return sb.ToString().TrimEnd('\r', '\n');
    }

    public string ToDocstring(string comment)
    {
        if (string.IsNullOrWhiteSpace(comment))
        {
            return string.Empty;
        }

        // Unlike FormatComment, blank lines are kept as empty docstring lines; each line is only
        // trimmed.
        var lines = comment.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        if (lines.Length == 1)
        {
            // A one-line comment stays on one line, e.g. "Id" becomes """Id""".
            return "\"\"\"" + comment.Trim() + "\"\"\"";
        }

        var sb = new StringBuilder();
        sb.AppendLine("\"\"\"");
        foreach (var line in lines)
        {
            var trimmed = line.Trim();
            sb.AppendLine(trimmed);
        }

        sb.Append("\"\"\"");
        return sb.ToString();
    }
}
