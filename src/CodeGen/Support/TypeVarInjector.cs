namespace CodeGen.Support
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// Processes generated Python code to declare the TypeVars used in Generic[] and Protocol[] bases
    /// </summary>
    internal class TypeVarInjector
    {
        private static readonly Regex GenericPattern = new Regex(@"(Generic|Protocol)\[([^\]]+)\]", RegexOptions.Compiled);
        
        public string InjectTypeVars(string source)
        {
            if (string.IsNullOrEmpty(source))
                return source;
                
            // Find all Generic[T1, T2, ...] or Protocol[T1, T2, ...] declarations
            var matches = GenericPattern.Matches(source);
            var typeVars = new HashSet<string>();
            
            foreach (Match match in matches)
            {
                var typeList = match.Groups[2].Value;
                // Only names starting with an uppercase letter count, so a lowercase or
                // builtin-looking argument is never declared.
                var types = typeList.Split(',').Select(t => t.Trim()).Where(t => !string.IsNullOrEmpty(t) && char.IsUpper(t[0]));
                foreach (var type in types)
                {
                    typeVars.Add(type);
                }
            }
            
            if (!typeVars.Any())
                return source;
                
            // Generate TypeVar declarations
            var typeVarDeclarations = new StringBuilder();
            foreach (var typeVar in typeVars.OrderBy(tv => tv))
            {
                typeVarDeclarations.AppendLine($"{typeVar} = TypeVar('{typeVar}')");
            }
            
            // Insert after imports but before class definitions
            var lines = source.Split('\n');
            var result = new StringBuilder();
            bool hasInserted = false;
            bool pastImports = false;
            
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                
                // Set once the import section has ended
                if (!pastImports && !string.IsNullOrWhiteSpace(line) && 
                    !line.TrimStart().StartsWith("from ") && !line.TrimStart().StartsWith("import "))
                {
                    pastImports = true;
                }
                
                // Insert TypeVars after imports, before first class definition or its decorators
                if (!hasInserted && pastImports && (line.TrimStart().StartsWith("class ") || line.TrimStart().StartsWith("@")))
                {
                    result.AppendLine();
                    result.Append(typeVarDeclarations.ToString());
                    result.AppendLine();
                    hasInserted = true;
                }
                
                result.AppendLine(line);
            }
            
            return result.ToString();
        }
    }
}
