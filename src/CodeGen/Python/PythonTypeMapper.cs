/*
 * Maps .NET types to Python type-annotation text from one lookup table, recursing into arrays,
 * list-like generics and dictionaries and falling back to the CLR type name. IsSimpleType and
 * IsKnownType answer from the same table, and the bracket and separator getters return the same
 * pieces GetAnnotation writes inline, such as "list[" and ", ".
 */
using System;
using System.Collections.Generic;
using Microsoft.OpenApi.Models;
using Attributes;

namespace CodeGen.Python;

/// <summary>
/// Python 类型约定实现
/// </summary>
internal class PythonTypeMapper : TypeMapper
{
    /// <summary>
    /// Each entry pairs a Python name with a scalar flag; void, byte[] and object are the only
    /// non-scalar entries.
    /// </summary>
    private readonly Dictionary<Type, TypeMapping> _typeMapping;

    public PythonTypeMapper()
    {
        _typeMapping = InitializeTypeMapping();
    }

    private Dictionary<Type, TypeMapping> InitializeTypeMapping()
    {
        return new Dictionary<Type, TypeMapping>
        {
            // 基础类型
            { typeof(void), new TypeMapping("None", false) },
            { typeof(string), new TypeMapping("str", true) },
            { typeof(int), new TypeMapping("int", true) },
            { typeof(int?), new TypeMapping("int", true) },
            { typeof(long), new TypeMapping("int", true) },
            { typeof(long?), new TypeMapping("int", true) },
            { typeof(float), new TypeMapping("float", true) },
            { typeof(float?), new TypeMapping("float", true) },
            { typeof(double), new TypeMapping("float", true) },
            { typeof(double?), new TypeMapping("float", true) },
            { typeof(decimal), new TypeMapping("Decimal", true) },
            { typeof(decimal?), new TypeMapping("Decimal", true) },
            { typeof(bool), new TypeMapping("bool", true) },
            { typeof(bool?), new TypeMapping("bool", true) },

            // 日期时间类型
            { typeof(DateTime), new TypeMapping("datetime", true) },
            { typeof(DateTime?), new TypeMapping("datetime", true) },
            { typeof(DateTimeOffset), new TypeMapping("datetime", true) },
            { typeof(DateTimeOffset?), new TypeMapping("datetime", true) },

            // 其他常用类型
            { typeof(Guid), new TypeMapping("str", true) },
            { typeof(Guid?), new TypeMapping("str", true) },
            { typeof(byte[]), new TypeMapping("bytes", false) },
            { typeof(object), new TypeMapping("Any", false) }
        };
    }

    public string GetAnnotation(Type type)
    {
        // 处理可空类型
        var underlyingType = Nullable.GetUnderlyingType(type) ?? type;
        // Nullable wrappers are stripped before any lookup, so int? yields "int", not an optional
        // form.
        if (_typeMapping.TryGetValue(underlyingType, out var underlyingTypeInfo))
        {
            return underlyingTypeInfo.GetName();
        }

        // 直接映射
        if (_typeMapping.TryGetValue(type, out var typeInfo))
        {
            return typeInfo.GetName();
        }

        // 处理数组类型
        if (type.IsArray && type.GetElementType() != null)
        {
            // 递归处理数组元素类型，支持嵌套数组
            var elementType = type.GetElementType()!;
            // byte[] is caught by the table as "bytes" before reaching here; other arrays recurse,
            // so int[][] gives "list[list[int]]".
            return $"list[{GetAnnotation(elementType)}]";
        }

        // 处理泛型类型
        if (type.IsGenericType)
        {
            // Only the exact generic definitions below are matched; other generics such as
            // IList<T> or HashSet<T> fall through to the CLR name at the end.
            var genericTypeDefinition = type.GetGenericTypeDefinition();
            
            // 处理集合类型
            if (genericTypeDefinition == typeof(List<>) || 
                genericTypeDefinition == typeof(IEnumerable<>) ||
                genericTypeDefinition == typeof(ICollection<>))
            {
                var genericType = type.GetGenericArguments()[0];
                return $"list[{GetAnnotation(genericType)}]";
            }
            
            // 处理字典类型
            if (genericTypeDefinition == typeof(Dictionary<,>) || 
                genericTypeDefinition == typeof(IDictionary<,>))
            {
                // Key and value recurse separately, so Dictionary<string, List<int>> gives
                // "dict[str, list[int]]".
                var keyTypeName = GetAnnotation(type.GetGenericArguments()[0]);
                var valueTypeName = GetAnnotation(type.GetGenericArguments()[1]);
                return $"dict[{keyTypeName}, {valueTypeName}]";
            }
        }

        // 处理自定义类型
        return type.Name;
    }

    public string GetNoneAnnotation()
    {
        return "None";
    }

    public string GetAnyAnnotation()
    {
        return "Any";
    }

    public bool IsSimpleType(Type type)
    {
        // Returns the table's scalar flag, so string is simple but byte[] and object are not; any
        // type missing from the table, including collections, is not simple.
        var underlyingType = Nullable.GetUnderlyingType(type) ?? type;
        if (_typeMapping.TryGetValue(underlyingType, out var underlyingTypeInfo))
        {
            return underlyingTypeInfo.IsScalar();
        }
        return _typeMapping.TryGetValue(type, out var typeInfo) && typeInfo.IsScalar();
    }

    public bool IsKnownType(Type type)
    {
        var underlyingType = Nullable.GetUnderlyingType(type) ?? type;
        // Known means present in the table regardless of the scalar flag, so object and byte[]
        // count but int[] and List<int> do not.
        return _typeMapping.ContainsKey(underlyingType) || _typeMapping.ContainsKey(type);
    }

    public bool IsNumericType(Type type)
    {
        var underlyingType = Nullable.GetUnderlyingType(type) ?? type;
        // Only these five types and their nullable forms count; short, byte or uint return false.
        return underlyingType == typeof(int) || 
               underlyingType == typeof(long) || 
               underlyingType == typeof(float) || 
               underlyingType == typeof(double) || 
               underlyingType == typeof(decimal);
    }

    public bool IsDateType(Type type)
    {
        var underlyingType = Nullable.GetUnderlyingType(type) ?? type;
        return underlyingType == typeof(DateTime) || 
               underlyingType == typeof(DateTimeOffset);
    }

    public (string, string) GetListBrackets()
    {
        return ("list[", "]");
    }

    public (string, string) GetDictBrackets()
    {
        return ("dict[", "]");
    }

    public string GetItemSeparator()
    {
        return ", ";
    }

    public (string, string) GetSequenceBrackets()
    {
        // Plain brackets, distinct from the "list[" prefix used for annotations.
        return ("[", "]");
    }

    /// <summary>
    /// Python 类型信息
    /// </summary>
    private class TypeMapping
    {
        /// <summary>
        /// Immutable pair set once in the constructor; GetName supplies the annotation text and
        /// IsScalar backs IsSimpleType.
        /// </summary>
        private readonly string _typeName;
        private readonly bool _isScalar;

        public TypeMapping(string typeName, bool isScalar)
        {
            _typeName = typeName;
            _isScalar = isScalar;
        }

        /// <summary>
        /// Python 类型名称
        /// </summary>
        public string GetName()
        {
            return _typeName;
        }

        public bool IsScalar()
        {
            return _isScalar;
        }
    }
}
