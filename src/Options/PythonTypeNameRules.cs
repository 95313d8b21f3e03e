/*
 * Lookup tables that relate Python type names to CLR types and to generated model names.
 * IsBuiltinTypeName and GetBuiltinClrType cover the same 22 names; the second returns each name's
 * CLR type, with containers and typing constructs collapsing to object. MapBrowserTypeToPython
 * turns browser binary and form type names into Python annotations. IsTypingGenericName and
 * GetTypingModelName share 9 capitalised typing names and give each a Model-suffixed name.
 * Matching is exact and case-sensitive, and null or empty input yields false or null.
 */
using System;
using Abstractions;

namespace Options;

internal class PythonTypeNameRules : IBuiltinTypeRules
{
    public bool IsBuiltinTypeName(string baseName)
    {
        if (string.IsNullOrEmpty(baseName))
        {
            return false;
        }

        // Type, Any, Union, Optional and Callable are also accepted by IsTypingGenericName, so
        // these names count both as builtin and as typing generics.
        return baseName switch
        {
            "str" => true,
            "int" => true,
            "float" => true,
            "bool" => true,
            "bytes" => true,
            "bytearray" => true,
            "list" => true,
            "dict" => true,
            "set" => true,
            "frozenset" => true,
            "tuple" => true,
            "Any" => true,
            "None" => true,
            "Union" => true,
            "Optional" => true,
            "Callable" => true,
            "Type" => true,
            "datetime" => true,
            "date" => true,
            "time" => true,
            "timedelta" => true,
            "Decimal" => true,
            _ => false
        };
    }

    public Type? GetBuiltinClrType(string baseName)
    {
        if (string.IsNullOrEmpty(baseName))
        {
            return null;
        }

        // Several Python names share a CLR type: float becomes double, date and datetime become
        // DateTime, time and timedelta become TimeSpan, and bytes and bytearray become byte[]. The
        // mapping therefore can't be reversed uniquely. Unlisted names give null, while listed
        // containers give object.
        return baseName switch
        {
            "str" => typeof(string),
            "int" => typeof(int),
            "float" => typeof(double),
            "bool" => typeof(bool),
            "bytes" => typeof(byte[]),
            "bytearray" => typeof(byte[]),
            "Any" => typeof(object),
            "None" => typeof(void),
            "datetime" => typeof(DateTime),
            "date" => typeof(DateTime),
            "time" => typeof(TimeSpan),
            "timedelta" => typeof(TimeSpan),
            "Decimal" => typeof(decimal),
            "list" => typeof(object),
            "dict" => typeof(object),
            "set" => typeof(object),
            "frozenset" => typeof(object),
            "tuple" => typeof(object),
            "Union" => typeof(object),
            "Optional" => typeof(object),
            "Callable" => typeof(object),
            "Type" => typeof(object),
            _ => null
        };
    }

    /// <summary>
    /// Returns the appropriate Python type for a given browser type name, or null to use the default.
    /// </summary>
    public string? MapBrowserTypeToPython(string formatHint)
    {
        // A null or empty hint returns null, just like an unrecognised name.
        if (string.IsNullOrEmpty(formatHint))
        {
            return null;
        }

        return formatHint switch
        {
            "Blob" => "bytes",
            "ArrayBuffer" => "bytes",
            "File" => "bytes",
            "FormData" => "dict[str, Any]",
            _ => null
        };
    }

    public bool IsTypingGenericName(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return false;
        }

        // Only the capitalised typing forms match; lowercase list, dict or set return false here.
        return typeName switch
        {
            "List" => true,
            "Dict" => true,
            "Set" => true,
            "Type" => true,
            "Any" => true,
            "Tuple" => true,
            "Callable" => true,
            "Optional" => true,
            "Union" => true,
            _ => false
        };
    }

    public string? GetTypingModelName(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }

        // Each recognised name gets the Model suffix, for example List gives ListModel. This table
        // holds the same names as IsTypingGenericName, so every name accepted there has a model
        // name here.
        return typeName switch
        {
            "List" => "ListModel",
            "Dict" => "DictModel",
            "Set" => "SetModel",
            "Type" => "TypeModel",
            "Any" => "AnyModel",
            "Tuple" => "TupleModel",
            "Callable" => "CallableModel",
            "Optional" => "OptionalModel",
            "Union" => "UnionModel",
            _ => null
        };
    }
}
