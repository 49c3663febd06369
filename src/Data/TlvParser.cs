/*
 * Fills a new object from a tag-length-value byte file by matching each one-byte tag to properties
 * marked with that TlvField number. It first builds a map from tag number to properties by
 * reflection, then walks the file reading a one-byte tag and a variable-length length. Each
 * matched value is written through the property's converter or a built-in rule for its type. Tag 0
 * and tags with no matching property are skipped, and any failure is wrapped in an
 * ApplicationException naming the target type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using eIDSigner.Shared.Attributes;
using eIDSigner.Shared.Data.Converters;
using eIDSigner.Shared.Extensions;

namespace eIDSigner.Shared.Data
{
    public class TlvParser
    {
        /// <summary>
        /// Wraps every failure, including index errors from truncated input, in one
        /// ApplicationException that keeps the cause as its inner exception.
        /// </summary>
        public static T Parse<T>(byte[] file) where T : new()
        {
            try
            {
                return ParseThrow<T>(file);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error parsing file: " + typeof (T).Name, e);
            }
        }

        private static T ParseThrow<T>(byte[] file) where T : new()
        {
            // Only public properties are returned here, so a TlvField on a field or a non-public
            // property is never filled.
            var fields = typeof (T).GetProperties();

            // A set per tag lets several properties share one tag number, and each of them
            // receives the value.
            var idToFieldInfoMap = new Dictionary<int, HashSet<PropertyInfo>>();

            foreach (var field in fields)
            {
                var tlvField = field.GetCustomAttribute<TlvField>();
                if (tlvField != null)
                {
                    var id = tlvField.Value;
                    HashSet<PropertyInfo> value;
                    if (!idToFieldInfoMap.TryGetValue(id, out value))
                    {
                        value = new HashSet<PropertyInfo>();
                        idToFieldInfoMap.Add(id, value);
                    }
                    value.Add(field);
                }
            }

            // Properties whose tag never appears keep whatever T's parameterless constructor gave
            // them.
            var obj = new T();

            var i = 0;
            // Stops before the last byte because a tag needs at least one length byte after it, so
            // a lone trailing byte is ignored.
            while (i < file.Length - 1)
            {
                var tag = file[i];
                i++;

                var lengthByte = file[i];
                // Each length byte adds seven bits, most significant first, while the high bit
                // marks another byte to follow: 0x81 0x05 gives (1 << 7) + 5 = 133. Continuation
                // bytes that run past the end throw on indexing.
                var length = lengthByte & 0x7F;
                while ((lengthByte & 0x80) == 0x80)
                {
                    i++;
                    lengthByte = file[i];

                    length = (length << 7) + (lengthByte & 0x7F);
                }

                // Step over last length byte
                i++;

                // A length that overflows to a negative value would move the reader backwards.
                if (length < 0)
                {
                    throw new ApplicationException("Invalid field length for tag: " + tag);
                }

                if (tag == 0)
                {
                    i += length;
                    continue;
                }

                if (!idToFieldInfoMap.ContainsKey(tag))
                {
                    i += length;
                    continue;
                }

                // The end is checked only for fields that are actually filled. Skipped tags can jump
                // i past the end, which simply ends the loop.
                if (i > file.Length || length > file.Length - i)
                {
                    throw new ApplicationException("Invalid field length for tag: " + tag);
                }

                foreach (var fieldInfo in idToFieldInfoMap[tag])
                {
                    // A new array per property, so properties sharing a tag never share one
                    // buffer.
                    var data = new byte[length];

                    var fieldType = fieldInfo.PropertyType;
                    var convertData = fieldInfo.GetCustomAttribute<ConvertData>();
                    object convertedValue = null;

                    Array.Copy(file, i, data, 0, length);

                    if (convertData != null)
                    {
                        // A new converter is created for every value; a type that is not an
                        // IDataConvertor leaves convertedValue null, and that null is still
                        // written to the property.
                        var convertor = Activator.CreateInstance(convertData.Value) as IDataConvertor;
                        if (convertor != null)
                        {
                            convertedValue = convertor.Convert(data);
                        }
                    }
                    else if (fieldType == typeof (string))
                    {
                        convertedValue = data.Convert();
                    }
                    else if (fieldType == typeof (bool))
                    {
                        // The tag's presence alone means true; its bytes are not read.
                        convertedValue = true;
                    }
                    else if (fieldType == typeof (byte[]))
                    {
                        convertedValue = data;
                    }
                    else if (fieldType == typeof (DateTime))
                    {
                        // File format is assumed to be UTF8
                        var dateTimeStr = data.Convert();
                        // Positions are fixed and the separators are never checked; text shorter
                        // than ten characters or with non-digits in those spots throws.
                        var day = int.Parse(dateTimeStr.Substring(0, 2));
                        var month = int.Parse(dateTimeStr.Substring(3, 2));
                        var year = int.Parse(dateTimeStr.Substring(6, 4));
                        convertedValue = new DateTime(year, month, day);
                    }
                    else
                    {
                        // Any other property type without ConvertData aborts the whole parse.
                        throw new ApplicationException("Unsupported field type: " + fieldType.Name);
                    }

                    fieldInfo.SetValue(obj, convertedValue, null);
                }

                // Moves past the value once, after every property for this tag has been set.
                i += length;
            }
            return obj;
        }
    }
}
