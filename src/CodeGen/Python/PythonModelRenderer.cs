/*
 * Turns class, field and enum descriptions into Python source for pydantic models, protocols,
 * ABC-based classes and enums, and records which imports that text needs. RenderClassHeader stores
 * the class name and the type variables parsed from its declared name. RenderBaseList and
 * RenderFieldLine read that state, so the header must be rendered first. Render calls set
 * need-flags that GetImportLines and GetTypeVarLines later turn into import and TypeVar lines, so
 * those two only reflect what was rendered before they are called. ResetState clears all of this
 * state, including the injected typing tracker.
 */
namespace CodeGen.Python
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Attributes;
    using CodeGen.Support;
    
    internal class PythonModelRenderer : RendererBase
    {
        private readonly TypeMapper typeMapper;
        private readonly CommentRenderer commentRenderer;
        private readonly TypingImportTracker typingTracker;
        private readonly FastApiSettings settings;
        /// <summary>
        /// Each need-flag is set by a render call that emitted the matching construct and is read
        /// by GetImportLines. The flags stay set until ResetState, so they accumulate across every
        /// class rendered in between.
        /// </summary>
        private bool needsOptional;
        private bool needsAny;
        private bool needsField;
        private bool needsGeneric;
        private bool needsProtocol;
        private bool needsBaseModel;
        private bool needsConfigDict;
        private bool needsTypeVar;
        private bool needsAbstractMethod;
        private bool needsAbc;
        private bool needsDataclass;
        /// <summary>
        /// Set by RenderClassHeader for abstract classes that are not interfaces, and read by
        /// RenderBaseList to put ABC in front of the bases.
        /// </summary>
        private bool isAbstract;
        private string currentClassName;  // Track class name to detect self-references
        private bool hasSelfReference;  // Track if we have self-references
        /// <summary>
        /// Replaced, not merged, by each RenderClassHeader call, so only the latest header's type
        /// variables remain for RenderBaseList and GetTypeVarLines.
        /// </summary>
        private System.Collections.Generic.List<string> typeVarNames = new System.Collections.Generic.List<string>();  // Track TypeVar names for current class
        
        public PythonModelRenderer(TypeMapper typeMapper, CommentRenderer commentRenderer, TypingImportTracker typingTracker, FastApiSettings settings)
        {
            this.typeMapper = typeMapper ?? throw new System.ArgumentNullException(nameof(typeMapper));
            this.commentRenderer = commentRenderer ?? throw new System.ArgumentNullException(nameof(commentRenderer));
            this.typingTracker = typingTracker ?? throw new System.ArgumentNullException(nameof(typingTracker));
            // Only settings may be null, in which case a default FastApiSettings is used; the
            // other three dependencies throw ArgumentNullException instead.
            this.settings = settings ?? new FastApiSettings();
        }
        
        /// <summary>
        /// Produces 'class Name' with any bracketed type-parameter suffix stripped. Only a
        /// non-generic, non-interface enum gets its base and colon here, as 'class Color(Enum):';
        /// every other header is left open for RenderBaseList to finish.
        /// </summary>
        public string RenderClassHeader(ClassInfo context)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("class ");
            
            // Check if this is a Generic class
            var className = context.DeclaredName ?? context.Name;
            // RenderFieldLine's self-reference check uses this Name, not the DeclaredName shown in
            // the header text.
            this.currentClassName = context.Name;  // Store original class name
            this.typeVarNames.Clear();  // Reset TypeVar tracking for new class
            
            // Extract TypeVar names from generic class
            var bracketPos = className.IndexOf('[');
            // Parsing spans from the first '[' to the last ']', so 'Pair[K, V]' yields type
            // variables K and V and the name 'Pair'. Without a ']' after the '[' the name is kept
            // whole and no type variables are taken.
            if (bracketPos >= 0)
            {
                var endBracket = className.LastIndexOf(']');
                if (endBracket > bracketPos)
                {
                    var typeVarsString = className.Substring(bracketPos + 1, endBracket - bracketPos - 1);
                    // Blank entries are dropped, so 'Box[]' still becomes 'Box' but leaves the
                    // list empty and sets no flags.
                    this.typeVarNames = typeVarsString.Split(',')
                        .Select(tv => tv.Trim())
                        .Where(tv => !string.IsNullOrEmpty(tv))
                        .ToList();
                    
                    // Remove the [T] part from class name
                    className = className.Substring(0, bracketPos);
                    
                    if (this.typeVarNames.Any())
                    {
                        this.needsTypeVar = true;
                        // When IsInterface is set no Generic import is requested here; RenderBaseList
                        // may still request it for data-model interfaces.
                        if (!context.IsInterface)
                        {
                            this.needsGeneric = true;  // Need Generic import
                        }
                    }
                }
            }
            
            sb.Append(className);
            
            // Check for ABC
            this.isAbstract = context.IsAbstract && !context.IsInterface;
            
            // Only in this case is the header closed with a colon here. Otherwise the returned
            // text is the bare 'class Name', and the bases and colon come from RenderBaseList.
            if (!context.IsInterface && !this.typeVarNames.Any() && context.IsEnum)
            {
                sb.Append("(Enum)");
                sb.Append(":");  // Add colon for enum classes without TypeVars
            }
            
            return sb.ToString();
        }
        
        /// <summary>
        /// Builds the parenthesized base list plus the trailing colon that completes the header
        /// from RenderClassHeader, using the type variables that call stored. A null Type falls
        /// back to IsClass to decide whether the descriptor is an interface.
        /// </summary>
        public string RenderBaseList(TypeDescriptor context)
        {
            var type = context.Type;
            bool isInterface;
            if (type == null)
            {
                isInterface = !context.IsClass;
            }
            else
            {
                isInterface = type.IsInterface;
            }
            var hasTypeVars = this.typeVarNames.Any();
            
            if (isInterface)
            {
                var baseClasses = new List<string>();
                
                // Check if we should use Protocol or BaseModel
                var isDataModel = this.settings.PydanticModels;
                
                // Without PydanticModels an interface becomes a typing Protocol, and the Protocol
                // import is flagged even when an explicit base or interface is also listed.
                if (!isDataModel)
                {
                    this.needsProtocol = true;  // Need Protocol import
                }
                
                // Add inheritance if specified
                if (!string.IsNullOrEmpty(context.BaseTypeName))
                {
                    baseClasses.Add(context.BaseTypeName);
                }
                
                // Add implements if any
                if (context.InterfaceNames != null && context.InterfaceNames.Any())
                {
                    baseClasses.AddRange(context.InterfaceNames);
                }
                
                // Add BaseModel for data interfaces (IModel pattern)
                if (isDataModel)
                {
                    // BaseModel and Generic are added only when no base or interface name was
                    // given, so a data interface with explicit bases relies on them alone. Base
                    // 'Entity' gives '(Entity):', while no bases with type variable T gives
                    // '(BaseModel, Generic[T]):'.
                    if (!baseClasses.Any())
                    {
                        baseClasses.Insert(0, "BaseModel");
                        this.needsBaseModel = true;
                        
                        // Add Generic to BaseModel if interface has TypeVars
                        if (hasTypeVars)
                        {
                            baseClasses.Add($"Generic[{string.Join(", ", this.typeVarNames)}]");
                            this.needsGeneric = true;  // Need Generic import
                        }
                    }
                }
                
                // Add Protocol for non-data interfaces
                else if (hasTypeVars)
                {
                    // For protocols the type variables go on Protocol itself, as in
                    // '(Protocol[T]):'. A protocol with base 'Base' and no type variables renders
                    // '(Base, Protocol):'.
                    baseClasses.Add($"Protocol[{string.Join(", ", this.typeVarNames)}]");
                }
                else
                {
                    baseClasses.Add("Protocol");
                }
                
                // The interface list cannot be empty here, because each branch above adds at least
                // one entry when no bases were given.
                return $"({string.Join(", ", baseClasses)}):";
            }
            
            // Default base class for regular classes
            var baseList = new List<string>();
            
            // Add ABC if this is an abstract class
            if (this.isAbstract)
            {
                // ABC always comes first, so an abstract class with type variable T and no base
                // renders '(ABC, Generic[T]):'.
                baseList.Add("ABC");
                this.needsAbc = true;
            }
            
            // An explicit base replaces Generic[...], so type variables are not listed when the
            // class has a base name.
            if (!string.IsNullOrEmpty(context.BaseTypeName))
            {
                baseList.Add(context.BaseTypeName);
            }
            else if (hasTypeVars)
            {
                baseList.Add($"Generic[{string.Join(", ", this.typeVarNames)}]");
            }
            
            // Add implements if any
            if (context.InterfaceNames != null && context.InterfaceNames.Any())
            {
                baseList.AddRange(context.InterfaceNames);
            }
            
            if (baseList.Any())
            {
                return $"({string.Join(", ", baseList)}):";
            }
            
            // A class with no bases, interfaces or ABC gets just the colon, giving 'class Name:'.
            return ":";
        }
        
        /// <summary>
        /// Returns the field's text: comment lines, a multi-line description block, 'name: Type',
        /// an optional default or Field(...) assignment, and a one-line description comment at the
        /// end; it also sets the import flags the line needs. For example, an optional int field
        /// 'page_size' with no alias, needing no sanitizing, with camel-case aliases and pydantic
        /// models on, renders "page_size: Optional[int] = Field(default=None, alias='pageSize')".
        /// </summary>
        public string RenderFieldLine(FieldInfo context)
        {
            var builder = new System.Text.StringBuilder();
            
            // Render property comments
            if (context.Comments != null && context.Comments.Any())
            {
                foreach (var comment in context.Comments)
                {
                    builder.AppendLine(comment);
                }
            }
            
            // Render property description from schema
            string inlineComment = null;
            var hasInlineComment = false;
            if (context.Constraints != null && !string.IsNullOrWhiteSpace(context.Constraints.Description))
            {
                // A formatted description counts as inline only when it starts with two spaces and
                // '#' and has no line break. It is then held back and appended after the type and
                // default; otherwise it is written on its own line above the field.
                inlineComment = this.commentRenderer.FormatComment(context.Constraints.Description, context.Name);
                
                // Check if it's an inline comment
                hasInlineComment = inlineComment.StartsWith("  #") && !inlineComment.Contains('\n');
                
                if (!hasInlineComment && !string.IsNullOrEmpty(inlineComment))
                {
                    builder.AppendLine(inlineComment);
                }
            }
            
            // Render property name
            var (propertyName, hadSpecialChars) = ReservedWords.SanitizeName(context.Name);
            // A name made valid before it got here still differs from its JSON name, the alias.
            hadSpecialChars |= context.Alias != null && context.Alias != propertyName;
            
            builder.Append(propertyName);
            builder.Append(": ");
            
            // Render type
            var typeName = context.TypeName;

            // Handle collection type mapping if needed
            if (context.CollectionType != null && context.ElementTypeNames != null &&
                TypeNameResolver.IsCollectionType(context.CollectionType))
            {
                // With a collection type and element names, TypeName is replaced by text built
                // from those names, using Python list[ ] and dict[ ] brackets and ', ' between
                // elements.
                typeName = TypeNameResolver.FormatCollectionType(context.CollectionType, context.ElementTypeNames,
                    ("list[", "]"),
                    ("dict[", "]"),
                    null, ", ");
            }

            if (context.IsOptional)
            {
                // The Optional import is flagged for every optional field, including ones whose
                // type already starts with 'Optional['.
                this.needsOptional = true;  // Need Optional import
            }
            
            var typeNameForCheck = typeName;
            // Text from '= Field(' on is cut off before the Any check, so 'int =
            // Field(description="Any value")' does not flag Any. A '= Field(' that is absent or at
            // position 0 leaves the string whole.
            if (typeName?.IndexOf("= Field(") is int fieldPos && fieldPos > 0)
            {
                typeNameForCheck = typeName.Substring(0, fieldPos);
            }
            
            // Check for Any in the actual type, not in Field() calls
            if (typeNameForCheck?.Contains("Any") is true)
            {
                this.needsAny = true;  // Need Any import
            }
            
            // Check if type contains self-reference (will need postponed annotations)
            bool hasSelfReference = !string.IsNullOrEmpty(this.currentClassName) && 
                                   !string.IsNullOrEmpty(typeName) && 
                                   typeName.Contains(this.currentClassName);
            // This is a substring test on the whole type text, Field call included. With class
            // Node, both 'list[Node]' and 'Optional[NodeList]' match, which makes GetImportLines
            // add 'from __future__ import annotations'.
            if (hasSelfReference)
            {
                this.hasSelfReference = true;  // Mark that we have self-references
            }
            
            // Avoids nesting Optional[Optional[...]] when the type text already starts with
            // 'Optional['.
            bool alreadyOptional = typeName?.StartsWith("Optional[") ?? false;
            if (context.IsOptional && !alreadyOptional)
            {
                builder.Append($"Optional[{typeName}]");
            }
            else
            {
                builder.Append(typeName);
            }
            
            // Check if the type already carries a Field() call
            var hasField = typeName?.Contains("= Field(") ?? false;
            
            // Check if we need alias - Python is case sensitive
            var camelCaseName = this.settings.CamelCaseAliases ? this.ToCamelCase(propertyName) : null;
            // An alias is due only when camel-casing changes the name: 'page_size' gives
            // 'pageSize', while 'name' stays equal and needs none.
            var hasActualTransformation = this.settings.CamelCaseAliases && camelCaseName != propertyName;
            
            // Handle field constraints
            if (hasField && this.settings.PydanticModels)
            {
                this.needsField = true;  // Need Field import for constraints
            }
            
            if ((hadSpecialChars || hasActualTransformation) && !hasField && this.settings.PydanticModels)
            {
                this.needsField = true;  // Need Field import
                if (hasActualTransformation)
                {
                    // Camel-case aliases also flag ConfigDict, matching the model_config line
                    // RenderModelConfig emits under the same two settings.
                    this.needsConfigDict = true;
                }
                
                string aliasValue;
                if (hadSpecialChars)
                {
                    // Names changed by sanitizing, or carrying a differing Alias, use that Alias,
                    // or failing that ProcessAliasNaming of the raw name. Otherwise the camel-case
                    // name is the alias.
                    aliasValue = context.Alias ?? this.ProcessAliasNaming(context.Name);
                }
                else
                {
                    aliasValue = camelCaseName;
                }
                
                // Pydantic treats default=... as a required field, so only optional fields get
                // default=None.
                var defaultParam = context.IsOptional ? "default=None" : "default=...";
                // Backslashes and single quotes are escaped because the alias sits inside a
                // single-quoted Python string.
                builder.Append($" = Field({defaultParam}, alias='{aliasValue.Replace("\\", "\\\\").Replace("'", "\\'")}')");
            }
            else if (context.IsOptional && !hasField)
            {
                // Optional fields without a Field call default to None. This also covers fields
                // whose alias was skipped because PydanticModels is off.
                builder.Append(" = None");
            }
            else if (context.HasDefault)
            {
                // Check for type-specific default values
                var typeSpecificDefault = !string.IsNullOrEmpty(typeName) 
                    ? this.GetDefaultValue(typeName, context) 
                    : null;
                // GetDefaultValue's literal wins, and DefaultKind is consulted only for types it
                // does not know. For example, class name 'Address' with DefaultKind.Instance
                // becomes ' = Address()'.
                if (typeSpecificDefault != null)
                {
                    builder.Append($" = {typeSpecificDefault}");
                }
                else
                {
                    // Kinds not listed here, such as None, add nothing and leave a bare
                    // annotation.
                    switch (context.DefaultKind)
                    {
                        case DefaultKind.Instance:
                            builder.Append($" = {typeName}()");
                            break;
                        case DefaultKind.EmptyList:
                            builder.Append(" = []");
                            break;
                        case DefaultKind.EmptyDict:
                            builder.Append(" = {}");
                            break;
                        case DefaultKind.Value:
                            // DefaultValue is written as-is, so it has to already be valid Python
                            // literal text.
                            builder.Append($" = {context.DefaultValue}");
                            break;
                    }
                }
            }
            
            // Add inline comment at the end if it exists
            if (hasInlineComment && !string.IsNullOrEmpty(inlineComment))
            {
                // Inline descriptions end the line, after any default.
                builder.Append(inlineComment);
            }
            
            return builder.ToString();
        }
        
        /// <summary>
        /// Wraps unconditionally and sets no import flag, unlike RenderFieldLine.
        /// </summary>
        public string WrapOptional(string type)
        {
            return $"Optional[{type}]";
        }
        
        public string RenderStringList(ValueListInfo context)
        {
            // Values are inserted verbatim between brackets with ', ', so "'a'" and "'b'" give
            // "['a', 'b']". An empty list gives an empty string, not '[]'.
            if (!context.GetValues().Any())
            {
                return string.Empty;
            }
            
            var builder = new System.Text.StringBuilder("[");
            for (int i = 0; i < context.GetValues().Count; i++)
            {
                builder.Append(context.GetValues()[i]);
                if (i < context.GetValues().Count - 1)
                {
                    builder.Append(", ");
                }
            }
            builder.Append("]");
            return builder.ToString();
        }
        
        public string RenderTypeReference(TypeReferenceInfo reference)
        {
            if (!reference.HasArguments())
            {
                // A reference without arguments is just its name, or an empty string when the name
                // is null.
                return reference.GetName() ?? string.Empty;
            }
            
            var builder = new System.Text.StringBuilder();
            builder.Append(reference.GetName());
            builder.Append("[");
            for (int i = 0; i < reference.GetArguments().Count; i++)
            {
                TypeArgumentInfo argument = reference.GetArguments()[i];
                // Named arguments are written by name whether or not they are type parameters.
                // Others recurse into their first nested reference, falling back to the argument's
                // name when there is none, so dict with argument str and a nested list[int]
                // reference renders 'dict[str, list[int]]'.
                if (argument.IsNamed() && argument.IsParameter())
                {
                    builder.Append(argument.GetName());
                }
                else if (argument != null && argument.IsNamed() && !argument.IsParameter())
                {
                    builder.Append(argument.GetName());
                }
                else
                {
                    builder.Append(argument.GetReferences().Count > 0 ? this.RenderTypeReference(argument.GetReferences()[0]) : argument.GetName());
                }
                
                if (i < reference.GetArguments().Count - 1)
                {
                    builder.Append(", ");
                }
            }
            builder.Append("]");
            return builder.ToString();
        }
        
        public string RenderEnumMember(EnumMemberInfo member)
        {
            // The member name goes through AvoidReservedWords, but the quoted fallback value uses
            // the raw name, so a string member with no value keeps its original spelling inside
            // the quotes.
            var name = this.AvoidReservedWords(member.GetName());
            
            string enumValue;
            if (member.IsString())
            {
                // String enum - wrap in quotes
                var strValue = member.GetValue()?.ToString() ?? member.GetName();
                // String values are placed between double quotes without escaping, and non-string
                // members with no value become 0.
                enumValue = $"\"{strValue}\"";
            }
            else
            {
                // Integer enum
                enumValue = member.GetValue()?.ToString() ?? "0";
            }
            
            return $"{name} = {enumValue}";
        }
        
        public string RenderEnumMembers(EnumInfo context)
        {
            var builder = new System.Text.StringBuilder();
            var indent = this.RenderIndent(1);
            
            builder.AppendLine();
            
            // The output starts with a newline so members land below the header. An enum with no
            // values gets an indented 'pass' so the class body is not empty.
            if (context.Values == null || context.Values.Count == 0)
            {
                builder.Append(indent);
                builder.AppendLine("pass");
                return builder.ToString();
            }
            
            // Render enum members
            for (int i = 0; i < context.Values.Count; i++)
            {
                EnumValueInfo value = context.Values[i];
                var name = this.AvoidReservedWords(value.Name);
                
                // Generate value based on IsStringEnum
                string enumValue;
                // This flag picks quoted string values; otherwise values are written bare with 0
                // for a missing value. Members A=1 and B with no value render '    A = 1' and '
                // B = 0'.
                if (context.IsTransportDataForJsonSerializer)
                {
                    // String enum - wrap in quotes
                    var strValue = value.Value?.ToString() ?? value.Name;
                    enumValue = $"\"{strValue}\"";
                }
                else
                {
                    // Integer enum
                    enumValue = value.Value?.ToString() ?? "0";
                }
                
                builder.Append(indent);
                builder.AppendLine($"{name} = {enumValue}");
            }
            
            return builder.ToString();
        }
        
        public string RenderBlankLine(bool isOnlyClassesInModule)
        {
            // Always empty; the argument is not read.
            return string.Empty;
        }
        
        public string RenderModelConfig()
        {
            // The config line is emitted only when both settings are on, and starts with a newline
            // so it follows the previous line of the class body.
            if (this.settings.CamelCaseAliases && this.settings.PydanticModels)
            {
                this.needsConfigDict = true;
                return "\n" + this.RenderIndent(1) + "model_config = ConfigDict(populate_by_name=True)";
            }
            return string.Empty;
        }
        
        public string RenderEmptyPreamble()
        {
            return string.Empty;
        }
        
        public string RenderPassStatement()
        {
            return this.RenderIndent(1) + "pass";
        }
        
        public string[] GetEnumImports(ClassInfo context)
        {
            var lines = new List<string>();
            
            if (context.IsEnum)
            {
                // Only the enum import is returned here, as a plain line, not through the typing
                // tracker.
                lines.Add("from enum import Enum");
            }
            
            return lines.ToArray();
        }
        
        /// <summary>
        /// Matches by substring for either case of list and dict, so 'Optional[list[int]]' is
        /// EmptyList. Any other non-empty type, even 'int', is Instance, and empty text is None.
        /// </summary>
        public DefaultKind ClassifyDefaultKind(string propertyType)
        {
            // Determine the initialization strategy based on the type
            if (string.IsNullOrEmpty(propertyType))
            {
                return DefaultKind.None;
            }
            
            // For collection types, use default empty collection
            if (propertyType.Contains("list[") || propertyType.Contains("List["))
            {
                return DefaultKind.EmptyList;
            }
            
            if (propertyType.Contains("dict[") || propertyType.Contains("Dict["))
            {
                return DefaultKind.EmptyDict;
            }
            
            return DefaultKind.Instance;
        }
        
        private string RenderIndent(int indent)
        {
            return new string(' ', indent * 4);
        }
        
        private string GetDefaultValue(string typeName, FieldInfo context)
        {
            // Exact names map to literals, for example 'int' to 0 and 'bool' to False. Types
            // containing list[ or dict[ get empty literals, so 'dict[str, int]' gives '{}'.
            // Optional fields get None before any of these checks, and other types return null so
            // the caller falls back to DefaultKind.
            if (string.IsNullOrEmpty(typeName))
                return null;
            
            // For optional types, always use None as default
            if (context.IsOptional)
                return "None";
            
            // Python primitive defaults
            if (typeName == "bool")
                return "False";
            if (typeName == "int")
                return "0";
            if (typeName == "float")
                return "0.0";
            if (typeName == "str")
                return "\"\"";
            if (typeName == "list")
                return "[]";
            if (typeName == "dict")
                return "{}";
            if (typeName == "datetime")
                return "datetime.now()";
            
            // Collections
            if (typeName.Contains("list[") || typeName.Contains("List["))
                return "[]";
            if (typeName.Contains("dict[") || typeName.Contains("Dict["))
                return "{}";
            
            return null;
        }
        
        private string AvoidReservedWords(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            
            var result = name;
            // Both overloads of TextUtils.CleanIdentifier are applied, first with a string and then with a
            // char replacement.
            result = TextUtils.CleanIdentifier(result, "_");
            result = TextUtils.CleanIdentifier(result, '_');
            
            // Check for Python reserved word conflicts
            if (ReservedWords.IsReservedName(result))
            {
                // The reserved check runs on the cleaned name, and a match gets one trailing
                // underscore.
                return result + "_";
            }
            
            return result;
        }
        
        /// <summary>
        /// Converts snake_case names to camelCase; names without underscores are returned unchanged.
        /// </summary>
        private string ToCamelCase(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;
            
            // Names without an underscore are returned as-is, so 'PageSize' keeps its capital P.
            if (!input.Contains('_'))
                return input;
            
            // Empty pieces from leading, trailing or doubled underscores are skipped; the first
            // remaining piece is lowercased and later ones are capitalized, so '__page_SIZE' gives
            // 'pageSize'.
            var words = input.Split('_');
            var result = new System.Text.StringBuilder();
            
            for (int i = 0; i < words.Length; i++)
            {
                var word = words[i];
                if (string.IsNullOrEmpty(word))
                    continue;
                    
                if (result.Length == 0)
                {
                    // First word is always lowercase
                    result.Append(word.ToLowerInvariant());
                }
                else
                {
                    // Subsequent words are PascalCase
                    result.Append(char.ToUpperInvariant(word[0]));
                    if (word.Length > 1)
                    {
                        result.Append(word.Substring(1).ToLowerInvariant());
                    }
                }
            }
            
            return result.ToString();
        }
        
        /// <summary>
        /// Processes special naming conventions for JSON Schema aliases.
        /// </summary>
        private string ProcessAliasNaming(string input)
        {
            // Every underscore becomes a dot, so 'odata_nextLink' gives '@odata.nextLink' and
            // 'odata_next_link' gives '@odata.next.link'. Only the exact names ref, schema and id
            // get a '$' prefix; any other name is its own alias.
            if (input.StartsWith("odata_"))
            {
                // Convert odata_nextLink to @odata.nextLink
                var converted = input.Replace("_", ".");
                return "@" + converted;
            }
            
            // Handle common alias patterns
            if (input == "ref")
                return "$ref";  // JSON Schema reference
            if (input == "schema")
                return "$schema";
            if (input == "id" && !input.Contains("_"))
                return "$id";
                
            return input;
        }
        
        public bool IsIgnoredType(Type type)
        {
            // No type is ever ignored by this renderer.
            return false;
        }
        
        public string[] GetImportLines()
        {
            // Returns the future, pydantic, abc and dataclass import lines. Typing names are sent
            // to the injected TypingImportTracker instead, so no typing import line appears in
            // this array.
            var lines = new List<string>();
            // Future annotations import goes first
            if (this.hasSelfReference)
            {
                // Python only accepts a __future__ import before other statements, which is why it
                // leads the list.
                lines.Add("from __future__ import annotations");
            }
            if (this.needsOptional)
            {
                this.typingTracker.AddTypingName("Optional");
            }
            if (this.needsAny)
            {
                this.typingTracker.AddTypingName("Any");
            }
            if (this.needsGeneric)
            {
                this.typingTracker.AddTypingName("Generic");
            }
            if (this.needsProtocol)
            {
                this.typingTracker.AddTypingName("Protocol");
            }
            if (this.needsTypeVar)
            {
                this.typingTracker.AddTypingName("TypeVar");
            }
            
            // Add pydantic imports
            var pydanticImports = new List<string>();
            // Names follow a fixed order, so a module needing all three gets 'from pydantic import
            // BaseModel, ConfigDict, Field'.
            if (this.needsBaseModel)
            {
                pydanticImports.Add("BaseModel");
            }
            if (this.needsConfigDict)
            {
                pydanticImports.Add("ConfigDict");
            }
            if (this.needsField)
            {
                pydanticImports.Add("Field");
            }
            
            if (pydanticImports.Any())
            {
                lines.Add($"from pydantic import {string.Join(", ", pydanticImports)}");
            }
            
            // Add ABC imports
            var abcImports = new List<string>();
            if (this.needsAbc)
            {
                abcImports.Add("ABC");
            }
            if (this.needsAbstractMethod)
            {
                abcImports.Add("abstractmethod");
            }
            if (abcImports.Any())
            {
                lines.Add($"from abc import {string.Join(", ", abcImports)}");
            }
            
            // Add dataclass import
            if (this.needsDataclass)
            {
                lines.Add("from dataclasses import dataclass");
            }
            
            return lines.ToArray();
        }
        
        public string ScanDecorators(string methodName, Type type, List<Type> interfaceTypes)
        {
            // The text is scanned by substring for '@abstractmethod' and '@dataclass' to flag
            // their imports, and is returned unchanged; type and interfaceTypes are not read.
            if (!string.IsNullOrEmpty(methodName))
            {
                // Track if we need ABC import for abstract methods
                if (methodName.Contains("@abstractmethod"))
                {
                    this.needsAbstractMethod = true;
                }
                
                // Track if we need dataclass import
                if (methodName.Contains("@dataclass"))
                {
                    this.needsDataclass = true;
                }
            }
            
            return methodName;
        }
        
        public void ResetState()
        {
            // Every need-flag and the per-class state go back to their starting values, while
            // settings and the injected dependencies are kept.
            this.needsOptional = false;
            this.needsAbstractMethod = false;
            this.needsAbc = false;
            this.needsDataclass = false;
            this.needsAny = false;
            this.needsField = false;
            this.needsGeneric = false;
            this.needsProtocol = false;
            this.needsBaseModel = false;
            this.needsConfigDict = false;
            this.needsTypeVar = false;
            this.isAbstract = false;
            this.typeVarNames.Clear();
            this.currentClassName = null;
            this.hasSelfReference = false;
            // Clearing the injected tracker also drops typing names that were added to it from
            // elsewhere.
            this.typingTracker.ClearTypingNames();
        }
        
        /// <summary>
        /// Gets the TypeVar declarations that should be generated as module-level declarations
        /// </summary>
        public string[] GetTypeVarLines()
        {
            // Only the latest header's type variables are returned, so 'Page[T]' gives "T =
            // TypeVar('T')". needsTypeVar can stay set after a later non-generic header, but the
            // empty list then yields no lines.
            if (!this.needsTypeVar || !this.typeVarNames.Any())
            {
                return Array.Empty<string>();
            }
            
            // Return the TypeVar declarations
            return this.typeVarNames.Select(tv => $"{tv} = TypeVar('{tv}')").ToArray();
        }
    }
}
