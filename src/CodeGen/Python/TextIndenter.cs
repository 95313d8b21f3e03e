/*
 * Python indentation support: four spaces per level, LF line endings, and ReindentText, which
 * injects type variables and then indents a snippet one level unless it already starts indented.
 */
using System.Collections.Generic;
using System.Linq;
using Attributes;
using CodeGen.Support;

namespace CodeGen.Python;

internal class TextIndenter : IIndenter
{
    private readonly TypeVarInjector typeVarInjector;

    public TextIndenter()
    {
        typeVarInjector = new TypeVarInjector();
    }

    public string IndentString(int level)
    {
        return new string(' ', level * 4);
    }

    public string ReindentText(string text, bool preserveIndent)
    {
        text = typeVarInjector.InjectTypeVars(text);
        text = text.Replace("\r\n", "\n");

        // With preserveIndent, only type-variable injection and CRLF to LF conversion are applied.
        if (!preserveIndent)
        {
            var lines = text.Split('\n');
            var firstLine = lines.FirstOrDefault(line => !string.IsNullOrWhiteSpace(line));
            if (firstLine != null && firstLine.Length > 0)
            {
                // If the first non-blank line starts with a space or tab, the whole text is taken
                // as indented and returned unchanged.
                if (firstLine[0] == ' ' || firstLine[0] == '\t')
                {
                    return text;
                }
            }

            var result = new List<string>();
            var isFirst = true;
            foreach (var line in lines)
            {
                // Blank lines are kept as they are, without added indentation.
                if (string.IsNullOrWhiteSpace(line))
                {
                    result.Add(line);
                }
                else if (isFirst)
                {
                    result.Add("    " + line);
                    isFirst = false;
                }
                else
                {
                    // Leading width counts a space as 1 and a tab as 4, so a tab followed by two
                    // spaces has width 6.
                    var width = 0;
                    foreach (var ch in line)
                    {
                        if (ch == ' ')
                        {
                            width++;
                        }
                        else if (ch == '\t')
                        {
                            width += 4;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Lines at width 8 or more are left alone; shallower ones get four more
                    // spaces, so width 4 becomes 8.
                    if (width >= 8)
                    {
                        result.Add(line);
                    }
                    else
                    {
                        result.Add("    " + line);
                    }
                }
            }

            text = string.Join("\n", result);
        }

        return text;
    }

    public string NewLine()
    {
        return "\n";
    }
}
