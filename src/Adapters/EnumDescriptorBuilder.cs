/*
 * Builds an EnumInfo that lists an enum's members for code generation. One JSON flag, taken from
 * either the settings callback or the field spec, decides whether member values come out as
 * strings or as integers. If the spec supplies custom values, members come from its dictionary in
 * that order, with optional string overrides. Otherwise members come from Enum.GetValues. Each
 * entry records whether it is the last one.
 */
using System;
using System.Collections.Generic;
using Attributes;
using CodeGen.Models;

namespace Adapters
{
    internal class EnumDescriptorBuilder : IEnumDescriptorBuilder
    {
        private readonly ICodeGenerationSettings _settings;
        private readonly ITypeNameFormatter _typeNameFormatter;

        public EnumDescriptorBuilder(
            ICodeGenerationSettings settings,
            ITypeNameFormatter typeNameFormatter)
        {
            _settings = settings;
            _typeNameFormatter = typeNameFormatter;
        }

        public EnumInfo Build(Type type,
            FieldSpec? typeConfiguration)
        {
            // Either source can turn on string output. A missing callback counts as false.
            bool isTransportDataForJsonSerializer = (_settings.IsTransportDataForJsonSerializerCallback?.Invoke(type) ?? false) || typeConfiguration?.IsTransportDataForJsonSerializer == true;
            List<EnumValueInfo> enumDetails = new List<EnumValueInfo>();
            // Half the formatted type name length, using integer division: a 13-character name
            // gives 6. The member names play no part in it.
            int enumDetailsMaxKeyLength = _typeNameFormatter.Format(type).Length / 2;
            if (typeConfiguration?.GetIsCustomValue() == true)
            {
                Dictionary<string, int?> customEnumValues = typeConfiguration.GetCustomValues();
                int currentIndex = 0;
                foreach (KeyValuePair<string, int?> enumValuePair in customEnumValues)
                {
                    // With an empty dictionary the loop never runs, so no entry is marked last.
                    bool isLast = currentIndex == customEnumValues.Count - 1;
                    object val;
                    string customValueStr;
                    
                    // 尝试获取自定义值
                    if (isTransportDataForJsonSerializer &&
                        typeConfiguration.GetCustomValueStrings().TryGetValue(enumValuePair.Key, out customValueStr))
                    {
                        // 处理自定义值，可能需要去掉引号
                        if (!string.IsNullOrEmpty(customValueStr) && customValueStr.Length >= 2 &&
                            ((customValueStr.StartsWith("\"") && customValueStr.EndsWith("\"")) || 
                             (customValueStr.StartsWith("'") && customValueStr.EndsWith("'"))))
                        {
                            // Removes one pair of matching outer quotes, so "\"active\"" becomes
                            // active. The Length >= 2 check stops a lone quote character from
                            // counting as a pair, which would make Substring get a length of -1.
                            val = customValueStr.Substring(1, customValueStr.Length - 2);
                        }
                        else
                        {
                            // Any other string is kept unchanged, including an empty string.
                            val = customValueStr;
                        }
                    }
                    else
                    {
                        // 没有自定义值就使用枚举名称，非JSON序列化器直接使用数值
                        val = isTransportDataForJsonSerializer ? enumValuePair.Key : enumValuePair.Value;
                    }
                    
                    // In non-JSON mode, Value holds the dictionary's int?, so a null entry gives a
                    // null Value.
                    enumDetails.Add(new EnumValueInfo
                    {
                        Name = enumValuePair.Key,
                        Value = val,
                        IsLast = isLast
                    });
                    currentIndex++;
                }
            }
            else
            {
                // Enum.GetValues orders members by their underlying value, not by declaration
                // order.
                Array enumValues = Enum.GetValues(type);
                for (int i = 0; i < enumValues.Length; i++)
                {
                    object value = enumValues.GetValue(i);
                    bool isLast = i == enumValues.Length - 1;
                    string enumName = Enum.GetName(type, value);
                    // Convert.ToInt32 throws OverflowException for underlying values outside the
                    // Int32 range, such as a large long or uint.
                    object val = isTransportDataForJsonSerializer ? enumName : Convert.ToInt32(value);
                    enumDetails.Add(new EnumValueInfo
                    {
                        Name = enumName,
                        Value = val,
                        IsLast = isLast
                    });
                }
            }

            return new EnumInfo
            {
                EnumType = type,
                Values = enumDetails,
                MaxKeyLength = enumDetailsMaxKeyLength,
                IsTransportDataForJsonSerializer = isTransportDataForJsonSerializer
            };
        }
    }
}
