/*
 * Turns a string-keyed dictionary into UTF-8 JSON bytes and back, keeping each value's CLR kind so
 * that it reads back as the same type. Write hands the root to WriteValue, which tags each value
 * with its kind and recurses through WriteEntries for dictionaries and storables and directly for
 * list items. Read parses the bytes and hands the root element to ReadValue, which mirrors that
 * recursion through ReadEntries. FindType resolves any saved "c" type name, and the classes
 * involved share no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace IXBERO.Storage
{
    /// <summary>
    /// The file format of Storage: JSON in which every value but null is an object
    /// {"t": kind, "v": value} and, for a storable or a non-plain list or dictionary, "c": its CLR
    /// type name. Kinds: string, bool, int, long (JSON numbers); float, double, decimal (invariant
    /// text, so each reads back as the same type and value); dict (object); list (array);
    /// storable (its ToStorage() as an object).
    /// </summary>
    internal static class StorageFormat
    {
        public static byte[] Write(Dictionary<string, object> root)
        {
            using (var stream = new MemoryStream())
            {
                // The writer has to be disposed, which flushes its buffer, before ToArray runs;
                // otherwise the returned bytes could be cut short.
                using (var writer = new Utf8JsonWriter(stream))
                {
                    WriteValue(writer, root);
                }
                return stream.ToArray();
            }
        }

        public static Dictionary<string, object> Read(byte[] json)
        {
            using (var document = JsonDocument.Parse(json))
            {
                // A root written from a plain Dictionary<string, object> carries no "c", so it
                // reads back as a new Dictionary<string, object> and the cast holds.
                return (Dictionary<string, object>)ReadValue(document.RootElement);
            }
        }

        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            // Every non-null value, including each nested one, becomes an object with "t" and "v",
            // so ReadValue can always dispatch on "t".
            writer.WriteStartObject();
            var type = value.GetType();
            if (value is string s)
            {
                writer.WriteString("t", "string");
                writer.WriteString("v", s);
            }
            else if (value is bool b)
            {
                writer.WriteString("t", "bool");
                writer.WriteBoolean("v", b);
            }
            else if (value is int i)
            {
                writer.WriteString("t", "int");
                writer.WriteNumber("v", i);
            }
            else if (value is long l)
            {
                writer.WriteString("t", "long");
                writer.WriteNumber("v", l);
            }
            else if (value is float f)
            {
                writer.WriteString("t", "float");
                // "R" keeps enough digits to read back the same float. Writing it as a string
                // keeps the kind, which a bare JSON number would lose.
                writer.WriteString("v", f.ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is double d)
            {
                writer.WriteString("t", "double");
                writer.WriteString("v", d.ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is decimal m)
            {
                writer.WriteString("t", "decimal");
                // The default decimal text keeps the scale, so 1.50m is written as "1.50" and
                // reads back as 1.50m.
                writer.WriteString("v", m.ToString(CultureInfo.InvariantCulture));
            }
            else if (value is IStorable storable)
            {
                writer.WriteString("t", "storable");
                writer.WriteString("c", type.FullName);
                writer.WritePropertyName("v");
                var fields = storable.ToStorage();
                // A ToStorage result that is not a non-generic IDictionary is copied into a
                // Dictionary<string, object>, so WriteEntries can enumerate it.
                WriteEntries(writer, fields as IDictionary ?? new Dictionary<string, object>(fields));
            }
            else if (value is IDictionary dictionary)
            {
                writer.WriteString("t", "dict");
                // Leaving out "c" for the plain type matches ReadValue, which builds a
                // Dictionary<string, object> when "c" is absent.
                if (type != typeof(Dictionary<string, object>))
                {
                    writer.WriteString("c", type.FullName);
                }
                writer.WritePropertyName("v");
                WriteEntries(writer, dictionary);
            }
            else if (value is IList list && !type.IsArray)
            {
                writer.WriteString("t", "list");
                if (type != typeof(List<object>))
                {
                    writer.WriteString("c", type.FullName);
                }
                writer.WriteStartArray("v");
                foreach (var item in list)
                {
                    WriteValue(writer, item);
                }
                writer.WriteEndArray();
            }
            else
            {
                throw new NotSupportedException("Storage cannot save a value of type " + type);
            }
            writer.WriteEndObject();
        }

        private static void WriteEntries(Utf8JsonWriter writer, IDictionary dictionary)
        {
            writer.WriteStartObject();
            foreach (DictionaryEntry entry in dictionary)
            {
                // Keys are written as invariant text, so an int key 42 becomes the name "42".
                // ReadEntries converts it back using the dictionary's key type.
                writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                WriteValue(writer, entry.Value);
            }
            writer.WriteEndObject();
        }

        private static object ReadValue(JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            // GetProperty throws if "v" or "t" is missing, so a malformed element fails here
            // instead of yielding a default.
            var value = element.GetProperty("v");
            JsonElement typeName;
            // "c" is resolved before the switch, and only the storable, dict and list cases use
            // the result.
            var type = element.TryGetProperty("c", out typeName) ? FindType(typeName.GetString()) : null;
            switch (element.GetProperty("t").GetString())
            {
                case "string":
                    return value.GetString();
                case "bool":
                    return value.GetBoolean();
                case "int":
                    return value.GetInt32();
                case "long":
                    return value.GetInt64();
                case "float":
                    return float.Parse(value.GetString(), CultureInfo.InvariantCulture);
                case "double":
                    return double.Parse(value.GetString(), CultureInfo.InvariantCulture);
                case "decimal":
                    return decimal.Parse(value.GetString(), CultureInfo.InvariantCulture);
                case "storable":
                    // The value true lets Activator use a non-public parameterless constructor.
                    // FromStorage runs only after every field has been read.
                    var storable = (IStorable)Activator.CreateInstance(type, true);
                    var fields = new Dictionary<string, object>();
                    ReadEntries(value, fields, typeof(string));
                    storable.FromStorage(fields);
                    return storable;
                case "dict":
                    var dictionary = type == null
                        ? new Dictionary<string, object>()
                        : (IDictionary)Activator.CreateInstance(type, true);
                    // The first generic argument gives the key type, so Dictionary<int, string>
                    // reads its keys as int. A non-generic dictionary type keeps string keys.
                    var keyType = type != null && type.IsGenericType ? type.GetGenericArguments()[0] : typeof(string);
                    ReadEntries(value, dictionary, keyType);
                    return dictionary;
                case "list":
                    // Items are added as boxed objects through IList.Add, so a List<int> gets back
                    // the ints that were saved as "int" values.
                    var list = type == null ? new List<object>() : (IList)Activator.CreateInstance(type, true);
                    foreach (var item in value.EnumerateArray())
                    {
                        list.Add(ReadValue(item));
                    }
                    return list;
                default:
                    throw new FormatException("Unknown storage value kind in " + element);
            }
        }

        private static void ReadEntries(JsonElement value, IDictionary into, Type keyType)
        {
            foreach (var property in value.EnumerateObject())
            {
                var key = keyType == typeof(string)
                    ? property.Name
                    : Convert.ChangeType(property.Name, keyType, CultureInfo.InvariantCulture);
                // Keys are set through the indexer, so if the JSON has duplicate names the last
                // one wins.
                into[key] = ReadValue(property.Value);
            }
        }

        /// <summary>
        /// A type by its full name, looked up in every loaded assembly.
        /// </summary>
        private static Type FindType(string name)
        {
            // Type.GetType with a bare full name only searches the calling assembly and the core
            // library, so the loop below covers types defined in other assemblies.
            var type = Type.GetType(name);
            if (type != null)
            {
                return type;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            throw new FormatException("Storage cannot find the type " + name);
        }
    }
}
