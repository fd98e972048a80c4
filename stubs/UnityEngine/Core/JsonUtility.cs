// Stand-in for Unity's JsonUtility (UnityEngine): fills the fields Unity serializes from a JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                return (T)Read(doc.RootElement, typeof(T), default(T));
            }
        }

        private static object Read(JsonElement e, Type type, object current)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    return type == typeof(string) ? e.GetString() : current;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return type == typeof(bool) ? e.GetBoolean() : current;
                case JsonValueKind.Number:
                    if (type.IsEnum)
                    {
                        return Enum.ToObject(type, e.GetInt64());
                    }
                    return type.IsPrimitive && type != typeof(bool) && type != typeof(char)
                        ? Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture)
                        : current;
                case JsonValueKind.Array:
                    return ReadArray(e, type, current);
                case JsonValueKind.Object:
                    // Because of this check, calling FromJson with a T derived from Object returns
                    // null here, as the root read gives back the default value, while Unity throws
                    // an ArgumentException for such types.
                    if (type.IsPrimitive || type == typeof(string) || type.IsArray || typeof(Object).IsAssignableFrom(type))
                    {
                        return current;
                    }
                    object target = current ?? Activator.CreateInstance(type, true);
                    for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            JsonElement value;
                            // A field whose type is a custom class or struct is filled here
                            // whether or not that type carries [Serializable], while Unity's
                            // serializer skips such fields unless their type has that attribute.
                            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !e.TryGetProperty(f.Name, out value))
                            {
                                continue;
                            }
                            f.SetValue(target, Read(value, f.FieldType, f.GetValue(target)));
                        }
                    }
                    return target;
                default:
                    return current;
            }
        }

        private static object ReadArray(JsonElement e, Type type, object current)
        {
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element == null)
            {
                return current;
            }
            List<object> items = new List<object>();
            foreach (JsonElement item in e.EnumerateArray())
            {
                object def = element.IsValueType ? Activator.CreateInstance(element) : null;
                items.Add(Read(item, element, def));
            }
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    a.SetValue(items[i], i);
                }
                return a;
            }
            IList list = (IList)Activator.CreateInstance(type);
            foreach (object item in items)
            {
                list.Add(item);
            }
            return list;
        }
    }
}
